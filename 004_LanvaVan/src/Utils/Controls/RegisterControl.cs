using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// Shows a byte as its eight bits, most significant bit on the left, one BitControl each.
	/// </summary>
	public class RegisterControl : UserControl
	{
		private const int BitCount = 8;
		private readonly BitControl[] _bits = new BitControl[BitCount];
		private readonly TableLayoutPanel _panel;

		public RegisterControl()
		{
			_panel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = BitCount, RowCount = 1 };
			for (int i = 0; i < BitCount; i++)
			{
				_panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / BitCount));
				_bits[i] = new BitControl { Dock = DockStyle.Fill, Margin = new Padding(1) };
				_panel.Controls.Add(_bits[i], i, 0);
			}
			Controls.Add(_panel);
		}

		/// <summary>
		/// Gets or sets the byte shown.
		/// </summary>
		[Category("Behavior")]
		public byte Value
		{
			get
			{
				int value = 0;
				for (int i = 0; i < BitCount; i++)
				{
					if (_bits[i].BitValue)
					{
						value |= 1 << (BitCount - 1 - i);
					}
				}
				return (byte)value;
			}
			set
			{
				for (int i = 0; i < BitCount; i++)
				{
					_bits[i].BitValue = (value & (1 << (BitCount - 1 - i))) != 0;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether clicking a bit toggles it.
		/// </summary>
		[Category("Behavior")]
		public bool AutoChangeBitValue
		{
			get { return _bits[0].AutoChangeBitValue; }
			set
			{
				foreach (BitControl bit in _bits)
				{
					bit.AutoChangeBitValue = value;
				}
			}
		}
	}
}
