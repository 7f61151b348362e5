using System;
using System.Collections.Generic;
using System.Drawing;
using LanvaVan.NPlot.P3D.Transform3D;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// An axis: its world range and how it is drawn. Where it sits on the page is given to Draw as
	/// its two physical ends (see PhysicalAxis). Derived axes decide the mapping (linear, log,
	/// square root) and the tick positions.
	/// </summary>
	public abstract class Axis : ICloneable
	{
		#region Constructors

		protected Axis()
		{
			Init();
		}

		/// <summary>
		/// Copies the settings of a (null means none).
		/// </summary>
		protected Axis(Axis a)
		{
			Init();
			if (a != null)
				DoClone(a, this);
		}

		protected Axis(double worldMin, double worldMax)
		{
			Init();
			WorldMin = worldMin;
			WorldMax = worldMax;
		}

		private void Init()
		{
			_worldMin = double.NaN;
			_worldMax = double.NaN;
			Label = string.Empty;
			Unit = string.Empty;
			var family = new FontFamily("Arial");
			LabelFont = new Font(family, 12, FontStyle.Regular, GraphicsUnit.Pixel);
			TickTextFont = new Font(family, 10, FontStyle.Regular, GraphicsUnit.Pixel);
			LabelColor = Color.Black;
			TickTextColor = Color.Black;
			AxisColor = Color.Black;
			LargeTickSize = 6;
			SmallTickSize = 3;
			TicksAngle = (float)(Math.PI / 2.0);
			NumberFormatter = new NumberFormatter();
		}

		/// <summary>
		/// Copies every setting of b into a.
		/// </summary>
		protected static void DoClone(Axis b, Axis a)
		{
			a._worldMin = b._worldMin;
			a._worldMax = b._worldMax;
			a.Reversed = b.Reversed;
			a.Hidden = b.Hidden;
			a.Position = b.Position;
			a.Label = b.Label;
			a.Unit = b.Unit;
			a.LabelFont = b.LabelFont;
			a.LabelColor = b.LabelColor;
			a.TickTextFont = b.TickTextFont;
			a.TickTextColor = b.TickTextColor;
			a.TickTextNextToAxis = b.TickTextNextToAxis;
			a.AxisColor = b.AxisColor;
			a.LargeTickSize = b.LargeTickSize;
			a.SmallTickSize = b.SmallTickSize;
			a.TicksAngle = b.TicksAngle;
			a.TicksLabelAngle = b.TicksLabelAngle;
			a.FlipTicksLabel = b.FlipTicksLabel;
			a.CalculateLabelOffsetWithoutRotation = b.CalculateLabelOffsetWithoutRotation;
			a.NumberFormatter = b.NumberFormatter;
			a._absolute = b._absolute;
		}

		public abstract object Clone();

		#endregion

		#region World range

		private double _worldMin;
		private double _worldMax;

		/// <summary>
		/// Set by the axes that plot magnitudes (LogAbsAxis, SquareRootAbsAxis, ...).
		/// </summary>
		protected bool _absolute;

		public virtual double WorldMin
		{
			get { return _worldMin; }
			set { _worldMin = value; }
		}

		public virtual double WorldMax
		{
			get { return _worldMax; }
			set { _worldMax = value; }
		}

		public double WorldLength
		{
			get { return Math.Abs(WorldMax - WorldMin); }
		}

		/// <summary>
		/// True when negative values are drawn at the place of their magnitude.
		/// </summary>
		public bool IsAbsolute
		{
			get { return _absolute; }
		}

		/// <summary>
		/// Draws WorldMax at the physical min end.
		/// </summary>
		public bool Reversed { get; set; }

		/// <summary>
		/// Which edge of the 3D plot box the axis is drawn on.
		/// </summary>
		public enum AxisPosition
		{
			/// <summary>At the min ends of the other two axes.</summary>
			Minimum = 0,
			/// <summary>At the max end of the next axis, the min end of the other.</summary>
			Maximum = 1,
			/// <summary>At the min end of the next axis, the max end of the other.</summary>
			MaximumAlternate = 2
		}

		public AxisPosition Position { get; set; }

		/// <summary>
		/// A hidden axis still maps values but draws nothing.
		/// </summary>
		public bool Hidden { get; set; }

		/// <summary>
		/// Widens the range by percent of its length at each end; a zero length is widened by 1 %
		/// of its value (or by 1 when it is 0).
		/// </summary>
		public virtual void IncreaseRange(double percent)
		{
			double range = WorldMax - WorldMin;
			if (!Utils.DoubleAlmostEquals(range, 0.0))
			{
				range *= percent;
				WorldMax = WorldMax + range;
				WorldMin = WorldMin - range;
			}
			else
			{
				double d = Math.Abs(WorldMax) * 0.01;
				if (d == 0.0)
					d = 1.0;
				WorldMax = WorldMax + d;
				WorldMin = WorldMin - d;
			}
		}

		/// <summary>
		/// Forgets the world range (both ends NaN); the settings stay.
		/// </summary>
		public void Reset()
		{
			_worldMin = double.NaN;
			_worldMax = double.NaN;
		}

		/// <summary>
		/// A world value written as the axis writes its tick text.
		/// </summary>
		public virtual string FormatValue(double value)
		{
			return TickText(value);
		}

		/// <summary>
		/// Widens this axis to the least range holding its own and a's range. NaN ends are ignored.
		/// </summary>
		public void LUB(Axis a)
		{
			if (a == null)
				return;
			if (!double.IsNaN(a.WorldMin) && (double.IsNaN(WorldMin) || a.WorldMin < WorldMin))
				WorldMin = a.WorldMin;
			if (!double.IsNaN(a.WorldMax) && (double.IsNaN(WorldMax) || a.WorldMax > WorldMax))
				WorldMax = a.WorldMax;
		}

		#endregion

		#region Appearance

		public string Label { get; set; }

		/// <summary>
		/// Unit of the world values.
		/// </summary>
		public string Unit { get; set; }

		public Font LabelFont { get; set; }

		public Color LabelColor { get; set; }

		public Font TickTextFont { get; set; }

		public Color TickTextColor { get; set; }

		/// <summary>
		/// 3D only: tick text is written beside the axis line instead of at the tick ends.
		/// </summary>
		public bool TickTextNextToAxis { get; set; }

		public Color AxisColor { get; set; }

		public int LargeTickSize { get; set; }

		public int SmallTickSize { get; set; }

		/// <summary>
		/// Direction of the ticks, in radians clockwise from the direction min end to max end;
		/// the plot surface sets it so the ticks point away from the plot area.
		/// </summary>
		public float TicksAngle { get; set; }

		/// <summary>
		/// Rotation of the tick text in degrees.
		/// </summary>
		public float TicksLabelAngle { get; set; }

		/// <summary>
		/// Turns the tick text by another 180 degrees.
		/// </summary>
		public bool FlipTicksLabel { get; set; }

		/// <summary>
		/// The axis label is placed as if the tick text were not rotated.
		/// </summary>
		public bool CalculateLabelOffsetWithoutRotation { get; set; }

		public NumberFormatter NumberFormatter { get; set; }

		#endregion

		#region Mapping

		/// <summary>
		/// Proportion (0 at WorldMin, 1 at WorldMax) of a world value; linear here.
		/// </summary>
		protected virtual double WorldToProportion(double coord)
		{
			return (coord - WorldMin) / (WorldMax - WorldMin);
		}

		/// <summary>
		/// World value at a proportion of the range; linear here.
		/// </summary>
		protected virtual double CalculateWorldFromProportional(float prop)
		{
			return WorldMin + prop * (WorldMax - WorldMin);
		}

		private double ClippedProportion(double coord, bool clip)
		{
			double prop = WorldToProportion(coord);
			if (clip)
			{
				if (prop < 0.0) prop = 0.0;
				if (prop > 1.0) prop = 1.0;
			}
			if (Reversed)
				prop = 1.0 - prop;
			return prop;
		}

		/// <summary>
		/// Maps a world value onto the line between the two physical ends.
		/// </summary>
		public virtual PointF WorldToPhysical(double coord, PointF physicalMin, PointF physicalMax, bool clip)
		{
			double prop = ClippedProportion(coord, clip);
			return new PointF(
				(float)(physicalMin.X + prop * (physicalMax.X - physicalMin.X)),
				(float)(physicalMin.Y + prop * (physicalMax.Y - physicalMin.Y)));
		}

		/// <summary>
		/// Maps a world value between two 3D ends; only the flagged coordinates move, the others
		/// keep physicalMin's.
		/// </summary>
		public virtual PointD3D WorldToPhysical3D(double coord, PointD3D physicalMin, PointD3D physicalMax, bool clip, bool isX, bool isY, bool isZ)
		{
			double prop = ClippedProportion(coord, clip);
			return new PointD3D(
				isX ? physicalMin.X + prop * (physicalMax.X - physicalMin.X) : physicalMin.X,
				isY ? physicalMin.Y + prop * (physicalMax.Y - physicalMin.Y) : physicalMin.Y,
				isZ ? physicalMin.Z + prop * (physicalMax.Z - physicalMin.Z) : physicalMin.Z);
		}

		/// <summary>
		/// The world value at a physical point, projected onto the axis line.
		/// </summary>
		public virtual double PhysicalToWorld(PointF p, PointF physicalMin, PointF physicalMax, bool clip)
		{
			double dx = physicalMax.X - physicalMin.X;
			double dy = physicalMax.Y - physicalMin.Y;
			double len2 = dx * dx + dy * dy;
			if (len2 == 0.0)
				return WorldMin;
			double prop = ((p.X - physicalMin.X) * dx + (p.Y - physicalMin.Y) * dy) / len2;
			if (clip)
			{
				if (prop < 0.0) prop = 0.0;
				if (prop > 1.0) prop = 1.0;
			}
			if (Reversed)
				prop = 1.0 - prop;
			return CalculateWorldFromProportional((float)prop);
		}

		#endregion

		#region Ticks

		/// <summary>
		/// Large ticks (with text) and small ticks of the current range.
		/// </summary>
		internal void WorldTickPositions(Point physicalMin, Point physicalMax, out List<double> largeTickPositions, out List<double> smallTickPositions)
		{
			WorldTickPositions_FirstPass(physicalMin, physicalMax, out largeTickPositions, out smallTickPositions);
			if (largeTickPositions == null)
				largeTickPositions = new List<double>();
			WorldTickPositions_SecondPass(physicalMin, physicalMax, largeTickPositions, ref smallTickPositions);
			if (smallTickPositions == null)
				smallTickPositions = new List<double>();
		}

		internal abstract void WorldTickPositions_FirstPass(Point physicalMin, Point physicalMax, out List<double> largeTickPositions, out List<double> smallTickPositions);

		internal virtual void WorldTickPositions_SecondPass(Point physicalMin, Point physicalMax, List<double> largeTickPositions, ref List<double> smallTickPositions)
		{
			if (smallTickPositions == null)
				smallTickPositions = new List<double>();
		}

		/// <summary>
		/// The text of a large tick.
		/// </summary>
		protected virtual string TickText(double world)
		{
			return NumberFormatter != null ? NumberFormatter.Format(world) : world.ToString();
		}

		/// <summary>
		/// Unit vector from the min end to the max end, and the tick direction.
		/// </summary>
		private void Directions(PointF physicalMin, PointF physicalMax, out double dx, out double dy, out double tx, out double ty)
		{
			dx = physicalMax.X - physicalMin.X;
			dy = physicalMax.Y - physicalMin.Y;
			double len = Math.Sqrt(dx * dx + dy * dy);
			if (len == 0.0)
			{
				dx = 1.0;
				dy = 0.0;
			}
			else
			{
				dx /= len;
				dy /= len;
			}
			double c = Math.Cos(TicksAngle);
			double s = Math.Sin(TicksAngle);
			tx = dx * c - dy * s;
			ty = dx * s + dy * c;
		}

		/// <summary>
		/// Offset of the axis label when there is no tick text: just past the large ticks.
		/// </summary>
		protected object getDefaultLabelOffset(Point physicalMin, Point physicalMax)
		{
			double dx, dy, tx, ty;
			Directions(physicalMin, physicalMax, out dx, out dy, out tx, out ty);
			return new Point((int)Math.Round(tx * (LargeTickSize + 2)), (int)Math.Round(ty * (LargeTickSize + 2)));
		}

		/// <summary>
		/// Keeps the longer of the two label offsets and the union of the boxes.
		/// </summary>
		protected static void UpdateOffsetAndBounds(ref object labelOffset, ref object boundingBox, Point tickLabelOffset, Rectangle tickBounds)
		{
			if (labelOffset == null)
			{
				labelOffset = tickLabelOffset;
			}
			else
			{
				Point old = (Point)labelOffset;
				if ((long)tickLabelOffset.X * tickLabelOffset.X + (long)tickLabelOffset.Y * tickLabelOffset.Y >
					(long)old.X * old.X + (long)old.Y * old.Y)
				{
					labelOffset = tickLabelOffset;
				}
			}

			if (boundingBox == null)
				boundingBox = tickBounds;
			else
				boundingBox = Rectangle.Union((Rectangle)boundingBox, tickBounds);
		}

		/// <summary>
		/// Size of a text turned by angle degrees.
		/// </summary>
		private static SizeF RotatedSize(SizeF size, double angle)
		{
			double a = angle * Math.PI / 180.0;
			double c = Math.Abs(Math.Cos(a));
			double s = Math.Abs(Math.Sin(a));
			return new SizeF((float)(size.Width * c + size.Height * s), (float)(size.Width * s + size.Height * c));
		}

		/// <summary>
		/// Writes text centred on center, turned by angle degrees.
		/// </summary>
		private static void DrawCenteredText(System.Drawing.Graphics g, string text, Font font, Brush brush, PointF center, float angle)
		{
			if (!Utils.IsFinite(center.X) || !Utils.IsFinite(center.Y))
				return;
			var state = g.Save();
			try
			{
				g.TranslateTransform(center.X, center.Y);
				if (angle != 0.0f)
					g.RotateTransform(angle);
				using (var format = new StringFormat())
				{
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Center;
					g.DrawString(text, font, brush, 0.0f, 0.0f, format);
				}
			}
			finally
			{
				g.Restore(state);
			}
		}

		/// <summary>
		/// Draws one tick at a world value, with its text beyond the tick end.
		/// </summary>
		/// <param name="labelOffset">[out] offset from the tick foot to the far side of its text.</param>
		/// <param name="boundingBox">[out] box of the tick and its text.</param>
		protected void DrawTick(System.Drawing.Graphics g, double w, float size, string text, Point textOffset, Point axisPhysMin, Point axisPhysMax, out Point labelOffset, out Rectangle boundingBox)
		{
			double dx, dy, tx, ty;
			Directions(axisPhysMin, axisPhysMax, out dx, out dy, out tx, out ty);

			PointF foot = WorldToPhysical(w, axisPhysMin, axisPhysMax, true);
			PointF end = new PointF((float)(foot.X + tx * size), (float)(foot.Y + ty * size));

			using (var pen = new Pen(AxisColor))
			{
				Utils.DrawLine(g, pen, foot, end);
			}

			boundingBox = Rectangle.FromLTRB(
				(int)Math.Floor(Math.Min(foot.X, end.X)), (int)Math.Floor(Math.Min(foot.Y, end.Y)),
				(int)Math.Ceiling(Math.Max(foot.X, end.X)) + 1, (int)Math.Ceiling(Math.Max(foot.Y, end.Y)) + 1);
			labelOffset = new Point((int)Math.Round(end.X - foot.X), (int)Math.Round(end.Y - foot.Y));

			if (string.IsNullOrEmpty(text))
				return;

			float angle = TicksLabelAngle + (FlipTicksLabel ? 180.0f : 0.0f);
			SizeF textSize = g.MeasureString(text, TickTextFont);
			SizeF turned = RotatedSize(textSize, angle);
			// Half extent of the turned text along the tick direction.
			double half = Math.Abs(tx) * turned.Width / 2.0 + Math.Abs(ty) * turned.Height / 2.0;
			const double gap = 2.0;
			PointF center = new PointF(
				(float)(end.X + tx * (gap + half)) + textOffset.X,
				(float)(end.Y + ty * (gap + half)) + textOffset.Y);

			using (var brush = new SolidBrush(TickTextColor))
			{
				DrawCenteredText(g, text, TickTextFont, brush, center, angle);
			}

			var textBox = new Rectangle(
				(int)(center.X - turned.Width / 2.0f), (int)(center.Y - turned.Height / 2.0f),
				(int)Math.Ceiling(turned.Width), (int)Math.Ceiling(turned.Height));
			boundingBox = Rectangle.Union(boundingBox, textBox);

			double far = half;
			if (CalculateLabelOffsetWithoutRotation)
				far = Math.Abs(tx) * textSize.Width / 2.0 + Math.Abs(ty) * textSize.Height / 2.0;
			labelOffset = new Point(
				(int)Math.Round(end.X + tx * (gap + half + far) - foot.X),
				(int)Math.Round(end.Y + ty * (gap + half + far) - foot.Y));
		}

		/// <summary>
		/// Draws all ticks with their text.
		/// </summary>
		/// <param name="labelOffset">[out] Point: where the axis label goes, relative to the axis line.</param>
		/// <param name="boundingBox">[out] Rectangle (or null): box of all ticks.</param>
		protected virtual void DrawTicks(System.Drawing.Graphics g, Point physicalMin, Point physicalMax, out object labelOffset, out object boundingBox)
		{
			labelOffset = getDefaultLabelOffset(physicalMin, physicalMax);
			boundingBox = null;

			List<double> largeTickPositions, smallTickPositions;
			WorldTickPositions(physicalMin, physicalMax, out largeTickPositions, out smallTickPositions);

			Point point;
			Rectangle bounds;
			for (int i = 0; i < largeTickPositions.Count; ++i)
			{
				DrawTick(g, largeTickPositions[i], LargeTickSize, TickText(largeTickPositions[i]), new Point(0, 0), physicalMin, physicalMax, out point, out bounds);
				UpdateOffsetAndBounds(ref labelOffset, ref boundingBox, point, bounds);
			}
			for (int i = 0; i < smallTickPositions.Count; ++i)
			{
				DrawTick(g, smallTickPositions[i], SmallTickSize, string.Empty, new Point(0, 0), physicalMin, physicalMax, out point, out bounds);
			}
		}

		/// <summary>
		/// Draws the axis line, ticks, tick text and label between the two physical ends.
		/// </summary>
		public virtual void Draw(System.Drawing.Graphics g, Point physicalMin, Point physicalMax, out Rectangle boundingBox)
		{
			DrawAxis(g, physicalMin, physicalMax, out boundingBox, false, null, 0.0, 0.0, 0.0);
		}

		/// <summary>
		/// Draw and Draw3D: the axis line, the ticks (2D or 3D ones) and the label.
		/// </summary>
		private void DrawAxis(System.Drawing.Graphics g, Point physicalMin, Point physicalMax, out Rectangle boundingBox, bool in3D, ITransform3D transform, double xWorldLocation, double yWorldLocation, double zWorldLocation)
		{
			boundingBox = Rectangle.Empty;
			if (Hidden)
				return;

			using (var pen = new Pen(AxisColor))
			{
				Utils.DrawLine(g, pen, physicalMin, physicalMax);
			}
			boundingBox = Rectangle.FromLTRB(
				Math.Min(physicalMin.X, physicalMax.X), Math.Min(physicalMin.Y, physicalMax.Y),
				Math.Max(physicalMin.X, physicalMax.X) + 1, Math.Max(physicalMin.Y, physicalMax.Y) + 1);

			object labelOffset = null;
			object ticksBox = null;
			if (Utils.IsFinite(WorldMin) && Utils.IsFinite(WorldMax) && WorldMin != WorldMax)
			{
				if (in3D)
					DrawTicks3D(g, physicalMin, physicalMax, out labelOffset, out ticksBox, transform, xWorldLocation, yWorldLocation, zWorldLocation);
				else
					DrawTicks(g, physicalMin, physicalMax, out labelOffset, out ticksBox);
			}
			if (labelOffset == null)
				labelOffset = getDefaultLabelOffset(physicalMin, physicalMax);
			if (ticksBox != null)
				boundingBox = Rectangle.Union(boundingBox, (Rectangle)ticksBox);

			Rectangle labelBox = DrawLabel(g, (Point)labelOffset, physicalMin, physicalMax);
			if (labelBox != Rectangle.Empty)
				boundingBox = Rectangle.Union(boundingBox, labelBox);
		}

		/// <summary>
		/// Writes the label along the axis, beyond labelOffset.
		/// </summary>
		protected Rectangle DrawLabel(System.Drawing.Graphics g, Point labelOffset, Point physicalMin, Point physicalMax)
		{
			if (string.IsNullOrEmpty(Label))
				return Rectangle.Empty;

			double dx, dy, tx, ty;
			Directions(physicalMin, physicalMax, out dx, out dy, out tx, out ty);

			// Text runs along the axis and is kept readable (never upside down).
			float angle = (float)(Math.Atan2(dy, dx) * 180.0 / Math.PI);
			if (angle > 90.0f || angle <= -90.0f)
				angle += 180.0f;

			SizeF size = g.MeasureString(Label, LabelFont);
			SizeF turned = RotatedSize(size, angle);
			double half = Math.Abs(tx) * turned.Width / 2.0 + Math.Abs(ty) * turned.Height / 2.0;
			const double gap = 2.0;

			PointF mid = new PointF((physicalMin.X + physicalMax.X) / 2.0f, (physicalMin.Y + physicalMax.Y) / 2.0f);
			// Only the part of the offset across the axis counts.
			double across = labelOffset.X * tx + labelOffset.Y * ty;
			PointF center = new PointF(
				(float)(mid.X + tx * (across + gap + half)),
				(float)(mid.Y + ty * (across + gap + half)));

			using (var brush = new SolidBrush(LabelColor))
			{
				DrawCenteredText(g, Label, LabelFont, brush, center, angle);
			}

			return new Rectangle(
				(int)(center.X - turned.Width / 2.0f), (int)(center.Y - turned.Height / 2.0f),
				(int)Math.Ceiling(turned.Width), (int)Math.Ceiling(turned.Height));
		}

		#endregion

		#region 3D

		/// <summary>
		/// Draws the axis in a 3D plot. The axis runs through the world point (x, y, z) whose NaN
		/// coordinate is the one this axis carries; physicalMin/Max are its projected ends.
		/// </summary>
		public virtual void Draw3D(System.Drawing.Graphics g, Point physicalMin, Point physicalMax, out Rectangle boundingBox, ITransform3D transform, double xWorldLocation, double yWorldLocation, double zWorldLocation)
		{
			DrawAxis(g, physicalMin, physicalMax, out boundingBox, true, transform, xWorldLocation, yWorldLocation, zWorldLocation);
		}

		protected virtual void DrawTicks3D(System.Drawing.Graphics g, Point physicalMin, Point physicalMax, out object labelOffset, out object boundingBox, ITransform3D transform, double xWorldLocation, double yWorldLocation, double zWorldLocation)
		{
			labelOffset = new Point(0, 0);
			boundingBox = null;

			List<double> largeTickPositions, smallTickPositions;
			WorldTickPositions(physicalMin, physicalMax, out largeTickPositions, out smallTickPositions);

			Point point;
			Rectangle bounds;
			for (int i = 0; i < largeTickPositions.Count; ++i)
			{
				DrawTick3D(g, largeTickPositions[i], LargeTickSize, TickText(largeTickPositions[i]), new Point(0, 0), physicalMin, physicalMax, out point, out bounds, transform, xWorldLocation, yWorldLocation, zWorldLocation);
				UpdateOffsetAndBounds(ref labelOffset, ref boundingBox, point, bounds);
			}
			for (int i = 0; i < smallTickPositions.Count; ++i)
			{
				DrawTick3D(g, smallTickPositions[i], SmallTickSize, string.Empty, new Point(0, 0), physicalMin, physicalMax, out point, out bounds, transform, xWorldLocation, yWorldLocation, zWorldLocation);
			}
		}

		/// <summary>
		/// Draws one tick of a 3D axis. The tick foot is the projection of the world point; with
		/// TickTextNextToAxis the text sits at the foot instead of past the tick end.
		/// </summary>
		protected void DrawTick3D(System.Drawing.Graphics g, double w, float size, string text, Point textOffset, Point axisPhysMin, Point axisPhysMax, out Point labelOffset, out Rectangle boundingBox, ITransform3D transform, double xWorldLocation, double yWorldLocation, double zWorldLocation)
		{
			if (transform == null)
			{
				DrawTick(g, w, size, text, textOffset, axisPhysMin, axisPhysMax, out labelOffset, out boundingBox);
				return;
			}

			var world = new PointD3D(
				double.IsNaN(xWorldLocation) ? w : xWorldLocation,
				double.IsNaN(yWorldLocation) ? w : yWorldLocation,
				double.IsNaN(zWorldLocation) ? w : zWorldLocation);
			Point foot = transform.WorldToPhysical2D(world, P3D.AxisProjectionType.None);

			double dx, dy, tx, ty;
			Directions(axisPhysMin, axisPhysMax, out dx, out dy, out tx, out ty);
			PointF end = new PointF((float)(foot.X + tx * size), (float)(foot.Y + ty * size));
			using (var pen = new Pen(AxisColor))
			{
				Utils.DrawLine(g, pen, foot, end);
			}
			boundingBox = Rectangle.FromLTRB(
				(int)Math.Min(foot.X, end.X), (int)Math.Min(foot.Y, end.Y),
				(int)Math.Max(foot.X, end.X) + 1, (int)Math.Max(foot.Y, end.Y) + 1);
			labelOffset = new Point((int)(end.X - foot.X), (int)(end.Y - foot.Y));

			if (string.IsNullOrEmpty(text))
				return;

			SizeF textSize = g.MeasureString(text, TickTextFont);
			double half = Math.Abs(tx) * textSize.Width / 2.0 + Math.Abs(ty) * textSize.Height / 2.0;
			PointF anchor = TickTextNextToAxis ? new PointF(foot.X, foot.Y) : end;
			PointF center = new PointF(
				(float)(anchor.X + tx * (2.0 + half)) + textOffset.X,
				(float)(anchor.Y + ty * (2.0 + half)) + textOffset.Y);
			using (var brush = new SolidBrush(TickTextColor))
			{
				DrawCenteredText(g, text, TickTextFont, brush, center, 0.0f);
			}
			var textBox = new Rectangle((int)(center.X - textSize.Width / 2), (int)(center.Y - textSize.Height / 2),
				(int)Math.Ceiling(textSize.Width), (int)Math.Ceiling(textSize.Height));
			boundingBox = Rectangle.Union(boundingBox, textBox);
			labelOffset = new Point((int)(center.X + tx * half - foot.X), (int)(center.Y + ty * half - foot.Y));
		}

		#endregion
	}
}
