using System;
using System.Drawing;

namespace LanvaVan.NPlot
{
	using Graphics = System.Drawing.Graphics;

	/// <summary>
	/// Simple 2or3D text item drawable.
	/// </summary>
	[Serializable]
	public class TextItem: Drawable 
	{
		#region Constructors
		
		/// <summary>
		/// 2D positions are held as 3D points so that both Draw overloads can share _start.
		/// </summary>
		public TextItem( PointD position, string text ) 
		{
			_start = position.ToPointD3D();
			Text = text;
		}
				
		public TextItem(PointD3D position, string text )
		{
			_start = position;
			Text = text;
		}
		#endregion

		#region Public Properties

		public PointD3D Start
		{
			get { return _start; }
			set { _start = value; }
		}
		
		#endregion
		
		#region Public Methods
		
		/// <summary>
		/// Draws the text on the graphics area provided according to the 
		/// measurements described by the axes information provided.
		/// </summary>
		public override Rectangle Draw( Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis )
		{
			// Translate into physical co-ordinates.
			PointF ptf1 = new Point(
				(int)xAxis.WorldToPhysical( _start.X, false ).X,
				(int)yAxis.WorldToPhysical( _start.Y, false ).Y );

			// The text is measured with the same font used to draw it, so the bounding box matches
			// the drawn text.
			SizeF size = g.MeasureString( Text, TextFont );
			
			g.DrawString( Text, TextFont, TextBrush, ptf1.X, ptf1.Y );
			
			// The position is the top left of the text. The width is truncated and then widened by
			// one pixel to cover the dropped fraction; the height is only truncated.
			_boundingBox = new Rectangle( 
				(int)ptf1.X,
				(int)ptf1.Y,
				1 + (int)size.Width,
				(int)size.Height );

			return _boundingBox;
		}

		/// <summary>
		/// Draws the text on the graphics area provided according to the 
		/// measurements described by the axes information provided.
		/// This interface overload is new for 3d plots and is experimental yet.
		/// </summary>
		public override Rectangle Draw( Graphics g, P3D.Transform3D.ITransform3D t, P3D.AxisProjectionType axisProjectionType, int projectionAlphaValue )
		{
			// Any projection other than None draws nothing and returns the box from the last draw.
			if (axisProjectionType != LanvaVan.NPlot.P3D.AxisProjectionType.None)
			{
				return _boundingBox;
			}

			// do nothing if point is not a number
			if (!Double.IsNaN(_start.X) && !Double.IsNaN(_start.Y) && !Double.IsNaN(_start.Z))
			{
				SizeF size = g.MeasureString( Text, TextFont );

				// The projection type can only be None at this point.
				Point ptf1 = t.WorldToPhysical2D(new PointD3D(_start.X, _start.Y, _start.Z), axisProjectionType);

				g.DrawString( Text, TextFont, TextBrush, ptf1.X, ptf1.Y );

				_boundingBox = new Rectangle( 
					ptf1.X,
					ptf1.Y,
					1 + (int)size.Width,
					(int)size.Height );
			}
			else
			{
				// A NaN coordinate draws nothing and clears the box so it takes no space.
				_boundingBox = Rectangle.Empty;  // return empty bounding box
			}
			return _boundingBox;
		}
		
		#endregion

		#region Private Data

		private PointD3D _start;

		#endregion
	}
}
