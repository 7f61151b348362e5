/*
 * Works out where grid lines go on each axis and draws them across the 2D plot area. GridBase asks
 * an axis for its tick world positions and, for a Coarse grid, drops the minor ones. Grid2D maps
 * those positions to pixels and draws full-height lines for the x ticks and full-width lines for
 * the y ticks. Minor lines use the dotted pen and major lines the solid one.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// Base of the grids: lines through the large ticks (Coarse) or through all ticks (Fine).
	/// </summary>
	public abstract class GridBase
	{
		public enum GridType
		{
			None = 0,
			Coarse = 1,
			Fine = 2
		}

		protected GridBase(GridType type)
		{
			Type = type;
			MajorGridPen = new Pen(Color.LightGray);
			MinorGridPen = new Pen(Color.LightGray) { DashStyle = DashStyle.Dot };
		}

		public GridType Type { get; set; }

		public Pen MajorGridPen { get; set; }

		public Pen MinorGridPen { get; set; }

		/// <summary>
		/// The world values grid lines go through, for one axis.
		/// </summary>
		protected void GridPositions(Axis axis, Point physicalMin, Point physicalMax, out List<double> major, out List<double> minor)
		{
			major = new List<double>();
			minor = new List<double>();
			// No lines for a missing axis, GridType.None, a non-finite end or a zero-width world
			// range; both lists are then empty.
			if (axis == null || Type == GridType.None || !Utils.IsFinite(axis.WorldMin) || !Utils.IsFinite(axis.WorldMax) || axis.WorldMin == axis.WorldMax)
				return;
			axis.WorldTickPositions(physicalMin, physicalMax, out major, out minor);
			// Coarse keeps only the major positions; Fine keeps both.
			if (Type != GridType.Fine)
				minor = new List<double>();
		}
	}

	/// <summary>
	/// Grid of the 2D surface, drawn across the plot area.
	/// </summary>
	public class Grid2D : GridBase
	{
		public Grid2D(GridType type)
			: base(type)
		{
		}

		public void Draw(System.Drawing.Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
		{
			List<double> major, minor;
			if (xAxis != null && yAxis != null)
			{
				GridPositions(xAxis.Axis, xAxis.PhysicalMin, xAxis.PhysicalMax, out major, out minor);
				float top = yAxis.PhysicalMax.Y, bottom = yAxis.PhysicalMin.Y;
				// Minor lines are drawn first, so the major lines are painted over them where they
				// coincide.
				foreach (double v in minor)
				{
					float x = xAxis.WorldToPhysical(v, true).X;
					Utils.DrawLine(g, MinorGridPen, x, top, x, bottom);
				}
				foreach (double v in major)
				{
					float x = xAxis.WorldToPhysical(v, true).X;
					Utils.DrawLine(g, MajorGridPen, x, top, x, bottom);
				}

				GridPositions(yAxis.Axis, yAxis.PhysicalMin, yAxis.PhysicalMax, out major, out minor);
				float left = xAxis.PhysicalMin.X, right = xAxis.PhysicalMax.X;
				foreach (double v in minor)
				{
					float y = yAxis.WorldToPhysical(v, true).Y;
					Utils.DrawLine(g, MinorGridPen, left, y, right, y);
				}
				foreach (double v in major)
				{
					float y = yAxis.WorldToPhysical(v, true).Y;
					Utils.DrawLine(g, MajorGridPen, left, y, right, y);
				}
			}
		}
	}
}
