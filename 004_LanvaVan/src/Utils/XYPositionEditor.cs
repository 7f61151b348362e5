using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Utils
{
	/// <summary>
	/// Dialog that edits a list of positions in a table of X and Y values: rows can be changed,
	/// added and deleted. A row keeps the sample index of the position it came from; a new row
	/// has index -1. Positions holds the edited list after OK.
	/// </summary>
	public class XYPositionEditor : Form
	{
		private readonly DataGridView _grid;

		public XYPositionEditor()
		{
			Text = "Positions";
			ClientSize = new Size(320, 300);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;

			_grid = new DataGridView
			{
				Dock = DockStyle.Fill,
				AllowUserToAddRows = true,
				AllowUserToDeleteRows = true,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
				RowHeadersWidth = 24
			};
			_grid.Columns.Add("X", "X");
			_grid.Columns.Add("Y", "Y");
			_grid.CellValidating += Grid_CellValidating;

			Controls.Add(_grid);
			DialogButtons.AddOkCancel(this, out _, out _);
		}

		/// <summary>
		/// Gets the positions in the table, or sets the positions to show (null shows none).
		/// </summary>
		public List<XYPosition> Positions
		{
			get
			{
				List<XYPosition> positions = new List<XYPosition>();
				foreach (DataGridViewRow row in _grid.Rows)
				{
					if (row.IsNewRow)
					{
						continue;
					}
					double x = ToDouble(row.Cells[0].Value);
					double y = ToDouble(row.Cells[1].Value);
					int index = row.Tag is int ? (int)row.Tag : -1;
					positions.Add(new XYPosition(index, x, y));
				}
				return positions;
			}
			set
			{
				_grid.Rows.Clear();
				if (value == null)
				{
					return;
				}
				foreach (XYPosition position in value)
				{
					int rowIndex = _grid.Rows.Add(position.X, position.Y);
					_grid.Rows[rowIndex].Tag = position.Index;
				}
			}
		}

		private static double ToDouble(object cellValue)
		{
			if (cellValue == null)
			{
				return double.NaN;
			}
			if (cellValue is double)
			{
				return (double)cellValue;
			}
			double result;
			return double.TryParse(cellValue.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out result) ? result : double.NaN;
		}

		private void Grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			string text = Convert.ToString(e.FormattedValue);
			double value;
			if (!string.IsNullOrEmpty(text) && !double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
			{
				_grid.Rows[e.RowIndex].ErrorText = "Not a number";
				e.Cancel = true;
			}
			else
			{
				_grid.Rows[e.RowIndex].ErrorText = string.Empty;
			}
		}
	}
}
