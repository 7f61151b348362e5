using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	///     One 7-segment character of a digital meter display. Value selects what is lit: 0 to 9
	///     the digits, 10 and up the letters (10 + the letter's place in the alphabet, so 14 is E
	///     and 27 is r), -2 the minus sign, and -1 (or a letter that has no 7-segment form) nothing.
	/// </summary>
	public class DVMDigit : Control
	{
		// Segment bits: top, top right, bottom right, bottom, bottom left, top left, middle.
		private const int A = 1, B = 2, C = 4, D = 8, E = 16, F = 32, G = 64;

		private static readonly int[] DigitSegments =
		{
			A | B | C | D | E | F, B | C, A | B | D | E | G, A | B | C | D | G, B | C | F | G,
			A | C | D | F | G, A | C | D | E | F | G, A | B | C, A | B | C | D | E | F | G, A | B | C | D | F | G
		};

		// A to Z; 0 where a letter has no 7-segment form.
		private static readonly int[] LetterSegments =
		{
			A | B | C | E | F | G, C | D | E | F | G, A | D | E | F, B | C | D | E | G, A | D | E | F | G,
			A | E | F | G, A | C | D | E | F, B | C | E | F | G, E | F, B | C | D | E, 0, D | E | F, 0,
			C | E | G, C | D | E | G, A | B | E | F | G, A | B | C | F | G, E | G, A | C | D | F | G,
			D | E | F | G, B | C | D | E | F, C | D | E, 0, 0, B | C | D | F | G, A | B | D | E | G
		};

		private int _value = -1;
		private int _ledWidth = 10;
		private int _ledSpace = 2;
		private Color _activatedColor = Color.Red;
		private bool _showInactiveLedSegments = true;

		public DVMDigit()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
		}

		[Category("Behavior")]
		public int Value
		{
			get { return _value; }
			set
			{
				_value = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the thickness of a segment in pixels.
		/// </summary>
		[Category("Appearance")]
		public int LedWidth
		{
			get { return _ledWidth; }
			set
			{
				_ledWidth = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the gap between neighbouring segments in pixels.
		/// </summary>
		[Category("Appearance")]
		public int LedSpace
		{
			get { return _ledSpace; }
			set
			{
				_ledSpace = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		public Color ActivatedColor
		{
			get { return _activatedColor; }
			set
			{
				_activatedColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets whether unlit segments are drawn in ForeColor (otherwise they are not drawn).
		/// </summary>
		[Category("Appearance")]
		public bool ShowInactiveLedSegments
		{
			get { return _showInactiveLedSegments; }
			set
			{
				_showInactiveLedSegments = value;
				Invalidate();
			}
		}

		private int GetSegments()
		{
			if (_value == -2)
			{
				return G;
			}
			if (_value >= 0 && _value <= 9)
			{
				return DigitSegments[_value];
			}
			if (_value >= 10 && _value < 10 + LetterSegments.Length)
			{
				return LetterSegments[_value - 10];
			}
			return 0;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle content = new Rectangle(Padding.Left, Padding.Top,
				Width - Padding.Horizontal, Height - Padding.Vertical);
			int w = _ledWidth;
			int s = _ledSpace;
			int middle = content.Top + content.Height / 2;
			int horizontalLength = content.Width - 2 * (w + s);
			int upperLength = middle - content.Top - w / 2 - 2 * s;
			int lowerLength = content.Bottom - middle - w / 2 - 2 * s;

			Rectangle[] segments =
			{
				new Rectangle(content.Left + w + s, content.Top, horizontalLength, w),
				new Rectangle(content.Right - w, content.Top + s + w / 2, w, upperLength),
				new Rectangle(content.Right - w, middle + s, w, lowerLength),
				new Rectangle(content.Left + w + s, content.Bottom - w, horizontalLength, w),
				new Rectangle(content.Left, middle + s, w, lowerLength),
				new Rectangle(content.Left, content.Top + s + w / 2, w, upperLength),
				new Rectangle(content.Left + w + s, middle - w / 2, horizontalLength, w)
			};

			int lit = GetSegments();
			using (Brush activeBrush = new SolidBrush(_activatedColor))
			using (Brush inactiveBrush = new SolidBrush(ForeColor))
			{
				for (int i = 0; i < segments.Length; i++)
				{
					if ((lit & (1 << i)) != 0)
					{
						e.Graphics.FillRectangle(activeBrush, segments[i]);
					}
					else if (_showInactiveLedSegments)
					{
						e.Graphics.FillRectangle(inactiveBrush, segments[i]);
					}
				}
			}
		}
	}
}
