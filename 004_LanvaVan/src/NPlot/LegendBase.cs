using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// Base of the legends: a box listing every plot shown in the legend, each with a sample of
	/// its line or marker and its label.
	/// </summary>
	public abstract class LegendBase : ControlOnNPlot
	{
		public enum BorderType
		{
			None = 0,
			Line = 1,
			Shadow = 2
		}

		protected LegendBase()
		{
			Font = new Font(new FontFamily("Arial"), 10, FontStyle.Regular, GraphicsUnit.Pixel);
			TextColor = Color.Black;
			BackgroundColor = Color.White;
			BorderColor = Color.Black;
			BorderStyle = BorderType.Shadow;
			Visible = true;
		}

		public bool Visible { get; set; }

		public Font Font { get; set; }

		public Color TextColor { get; set; }

		public Color BackgroundColor { get; set; }

		public Color BorderColor { get; set; }

		public BorderType BorderStyle { get; set; }

		/// <summary>
		/// Shift of the legend from its attachment point, in pixels.
		/// </summary>
		public int XOffset { get; set; }

		public int YOffset { get; set; }

		private const int LineLength = 20;
		private const int Gap = 4;

		/// <summary>
		/// The plots of the list that are shown in the legend.
		/// </summary>
		protected static List<IPlot> LegendPlots(IEnumerable drawables)
		{
			var plots = new List<IPlot>();
			if (drawables == null)
				return plots;
			foreach (object o in drawables)
			{
				var p = o as IPlot;
				if (p != null && p.ShowInLegend)
					plots.Add(p);
			}
			return plots;
		}

		/// <summary>
		/// Size of the legend box for these plots (empty when none is shown).
		/// </summary>
		public Size GetBoundingSize(System.Drawing.Graphics g, IEnumerable drawables)
		{
			var plots = LegendPlots(drawables);
			if (plots.Count == 0)
				return Size.Empty;
			float width = 0.0f;
			float lineHeight = Font.GetHeight(g);
			foreach (IPlot p in plots)
			{
				SizeF s = g.MeasureString(p.Label ?? string.Empty, Font);
				width = Math.Max(width, s.Width);
				lineHeight = Math.Max(lineHeight, s.Height);
			}
			int w = (int)Math.Ceiling(Gap + LineLength + Gap + width + Gap);
			int h = (int)Math.Ceiling(Gap + plots.Count * lineHeight + Gap);
			return new Size(w, h);
		}

		/// <summary>
		/// Draws the legend box with its top left corner at position; returns the box.
		/// </summary>
		protected Rectangle DrawAt(System.Drawing.Graphics g, IEnumerable drawables, Point position)
		{
			var plots = LegendPlots(drawables);
			Size size = GetBoundingSize(g, drawables);
			if (size.IsEmpty)
				return Rectangle.Empty;

			var box = new Rectangle(position, size);
			if (BorderStyle == BorderType.Shadow)
			{
				using (var shadow = new SolidBrush(Color.Gray))
					g.FillRectangle(shadow, box.X + 3, box.Y + 3, box.Width, box.Height);
			}
			using (var back = new SolidBrush(BackgroundColor))
				g.FillRectangle(back, box);
			if (BorderStyle != BorderType.None)
			{
				using (var pen = new Pen(BorderColor))
					g.DrawRectangle(pen, box);
			}

			float lineHeight = (size.Height - 2 * Gap) / (float)plots.Count;
			using (var brush = new SolidBrush(TextColor))
			{
				for (int i = 0; i < plots.Count; ++i)
				{
					int top = (int)(box.Y + Gap + i * lineHeight);
					var sample = new Rectangle(box.X + Gap, top + 2, LineLength, (int)lineHeight - 4);
					plots[i].DrawInLegend(g, sample);
					g.DrawString(plots[i].Label ?? string.Empty, Font, brush, box.X + Gap + LineLength + Gap, top);
				}
			}
			if (BorderStyle == BorderType.Shadow)
				box = new Rectangle(box.X, box.Y, box.Width + 3, box.Height + 3);
			return box;
		}
	}

	/// <summary>
	/// Legend of the 2D surface, attached to a corner of the plot area, inside or outside each
	/// edge.
	/// </summary>
	public class Legend2D : LegendBase
	{
		public enum Placement
		{
			Inside = 0,
			Outside = 1
		}

		public Legend2D()
		{
			_xAttach = PlotSurface.XAxisPosition.Top;
			_yAttach = PlotSurface.YAxisPosition.Right;
			HorizontalEdgePlacement = Placement.Inside;
			VerticalEdgePlacement = Placement.Outside;
		}

		private PlotSurface.XAxisPosition _xAttach;
		private PlotSurface.YAxisPosition _yAttach;

		/// <summary>
		/// Inside or outside the top/bottom edge of the plot area.
		/// </summary>
		public Placement HorizontalEdgePlacement { get; set; }

		/// <summary>
		/// Inside or outside the left/right edge of the plot area.
		/// </summary>
		public Placement VerticalEdgePlacement { get; set; }

		/// <summary>
		/// The corner of the plot area the legend goes to: top or bottom (the X axis side) and left
		/// or right (the Y axis side).
		/// </summary>
		public void AttachTo(PlotSurface.XAxisPosition xAxisPosition, PlotSurface.YAxisPosition yAxisPosition)
		{
			_xAttach = xAxisPosition;
			_yAttach = yAxisPosition;
		}

		public PlotSurface.XAxisPosition XAttach
		{
			get { return _xAttach; }
		}

		public PlotSurface.YAxisPosition YAttach
		{
			get { return _yAttach; }
		}

		/// <summary>
		/// Room the legend takes left (negative) or right (positive) of the plot area when it is
		/// placed outside; 0 inside.
		/// </summary>
		internal int OutsideWidth(System.Drawing.Graphics g, IEnumerable drawables)
		{
			if (!Visible || VerticalEdgePlacement != Placement.Outside)
				return 0;
			Size size = GetBoundingSize(g, drawables);
			if (size.IsEmpty)
				return 0;
			if (_yAttach == PlotSurface.YAxisPosition.Left)
				return -(size.Width - XOffset);
			return size.Width + XOffset;
		}

		/// <summary>
		/// Top left corner of the legend for the given plot area.
		/// </summary>
		public Point Position(System.Drawing.Graphics g, IEnumerable drawables, Rectangle plotArea)
		{
			Size size = GetBoundingSize(g, drawables);
			int x, y;
			if (_yAttach == PlotSurface.YAxisPosition.Left)
				x = VerticalEdgePlacement == Placement.Inside ? plotArea.Left : plotArea.Left - size.Width;
			else
				x = VerticalEdgePlacement == Placement.Inside ? plotArea.Right - size.Width : plotArea.Right;
			if (_xAttach == PlotSurface.XAxisPosition.Top)
				y = HorizontalEdgePlacement == Placement.Inside ? plotArea.Top : plotArea.Top - size.Height;
			else
				y = HorizontalEdgePlacement == Placement.Inside ? plotArea.Bottom - size.Height : plotArea.Bottom;
			return new Point(x + XOffset, y + YOffset);
		}

		/// <summary>
		/// Draws the legend for the plots in drawables beside the plot area.
		/// </summary>
		public Rectangle Draw(System.Drawing.Graphics g, IEnumerable drawables, Rectangle plotArea)
		{
			if (!Visible)
				return Rectangle.Empty;
			return DrawAt(g, drawables, Position(g, drawables, plotArea));
		}
	}
}
