/*
 * Creates rectangle-fill brushes from a brush type and one or two colors. The static Get overloads
 * narrow down in steps: a theme becomes its faint color, a single color is paired with white, and
 * the three-argument form switches on the type to build one of the nested brush classes. Solid
 * returns one cached SolidBrush for every rectangle. The gradient classes build a new
 * LinearGradientBrush sized to the given rectangle on each Get call.
 */
using System;

using System.Drawing;

using LanvaVan.NPlot;
using System.Drawing.Drawing2D;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
  public class NPlotRectangleBrushes : RectangleBrushes
  {
    /// <summary>
    /// Gets the new brush.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="theme">The theme.</param>
    /// <returns></returns>
    public static IRectangleBrush Get(BrushType type, Utils.Controls.Theme theme)
    {
      var faint = DefaultColors.GetFaintThemeColor(theme);
      return Get(type, faint);
    }

    /// <summary>
    /// Gets the new brush.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="color">The first color.</param>
    /// <returns></returns>
    public static IRectangleBrush Get(BrushType type, Color color)
    {
      return Get(type, color, Color.White);
    }

    /// <summary>
    /// Gets the new brush.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="color1">The first color.</param>
    /// <param name="color2">The second color.</param>
    /// <returns></returns>
    public static IRectangleBrush Get(BrushType type, Color color1, Color color2)
    {
      switch (type)
      {
        // None ignores both colors and fills white. Any type not listed throws ArgumentException.
        case BrushType.None:
          return new Solid(Color.White);
        case BrushType.Solid:
          return new Solid(color1);
        case BrushType.Horizontal:
          return new Horizontal(color1, color2);
        case BrushType.HorizontalCenterFade:
          return new HorizontalCenterFade(color1, color2);
        case BrushType.Vertical:
          return new Vertical(color1, color2);
        case BrushType.VerticalCenterFade:
          return new VerticalCenterFade(color1, color2);
        case BrushType.ForwardDiagonal:
          return new ForwardDiagonal(color1, color2);
        case BrushType.BackwardDiagonal:
          return new BackwardDiagonal(color1, color2);

        default:
          throw new ArgumentException("Brush type not supported");
      }
    }

    /// <summary>
    /// Base for the gradient brushes, holding start and end colors. The one-color constructor makes
    /// the end color white.
    /// </summary>
    public abstract class RectangleBrush : IRectangleBrush
    {
      private readonly System.Drawing.Color colour1_;

      private readonly System.Drawing.Color colour2_;

      public abstract Brush Get(Rectangle rectangle);

      public System.Drawing.Color Colour { get { return colour1_; } }

      public System.Drawing.Color Colour2 { get { return colour2_; } }

      public RectangleBrush(System.Drawing.Color c1)
          : this(c1, System.Drawing.Color.White)
      { }

      public RectangleBrush(System.Drawing.Color c1, System.Drawing.Color c2)
      {
        this.colour1_ = c1;

        this.colour2_ = c2;
      }
    }

    /// <summary>
    /// Builds its SolidBrush once and returns that same instance from every Get, so callers share
    /// it and must not dispose it. Colour2 reports the same color as Colour.
    /// </summary>
    public class Solid : IRectangleBrush
    {
      private readonly Brush brush_;

      public Solid(System.Drawing.Color c)
      {
        this.brush_ = new SolidBrush(c);

        this.Colour = c;
      }

      public Brush Get(Rectangle rectangle) { return brush_; }

      public System.Drawing.Color Colour { get; }

      System.Drawing.Color IRectangleBrush.Colour2 { get { return Colour; } }
    }

    public class Horizontal : RectangleBrush
    {
      public Horizontal(System.Drawing.Color c1)
          : base(c1) { }

      public Horizontal(System.Drawing.Color c1, System.Drawing.Color c2)
          : base(c1, c2) { }

      /// <summary>
      /// A new brush on each call, spanning the rectangle left to right from Colour to Colour2. The
      /// caller owns it.
      /// </summary>
      public override Brush Get(Rectangle rectangle)
      {
        return new LinearGradientBrush(rectangle, Colour, Colour2, LinearGradientMode.Horizontal);
      }
    }

    public class Vertical : RectangleBrush
    {
      public Vertical(System.Drawing.Color c1)
          : base(c1) { }

      public Vertical(System.Drawing.Color c1, System.Drawing.Color c2)
          : base(c1, c2) { }


      public override Brush Get(Rectangle rectangle)
      {
        // Same as Horizontal, but running top to bottom.
        return new LinearGradientBrush(rectangle, Colour, Colour2, LinearGradientMode.Vertical);
      }
    }

    public class HorizontalCenterFade : RectangleBrush
    {
      /// <summary>
      /// Blend factors give the share of Colour2 at each relative position: 0 at both edges, 0.9 at
      /// 40% and 60%, and 1 at the midpoint. With Colour blue and Colour2 white, the fill is blue
      /// at the left and right edges and almost white around the centre.
      /// </summary>
      private static readonly float[] _relativeIntensities = new float[] { 0f, 0.9f, 1f, 0.9f, 0f };
      private static readonly float[] _relativePositions = new float[] { 0.0f, 0.4f, 0.5f, 0.6f, 1.0f };
      private Blend _blend;
      public HorizontalCenterFade(System.Drawing.Color c1)
        : base(c1)
      {
        Init();
      }

      public HorizontalCenterFade(System.Drawing.Color c1, System.Drawing.Color c2)
        : base(c1, c2)
      {
        Init();
      }

      private void Init()
      {
        _blend = new Blend();
        _blend.Factors = _relativeIntensities;
        _blend.Positions = _relativePositions;
      }

      public override Brush Get(Rectangle rectangle)
      {
        return new LinearGradientBrush(rectangle, Colour, Colour2,
            LinearGradientMode.Horizontal)
        {
          Blend = _blend
        };
      }
    }

    public class VerticalCenterFade : RectangleBrush
    {
      /// <summary>
      /// Same blend as HorizontalCenterFade, applied top to bottom.
      /// </summary>
      private static readonly float[] _relativeIntensities = new float[] { 0f, 0.9f, 1f, 0.9f, 0f };
      private static readonly float[] _relativePositions = new float[] { 0.0f, 0.4f, 0.5f, 0.6f, 1.0f };
      private Blend _blend;
      public VerticalCenterFade(System.Drawing.Color c1)
        : base(c1)
      {
        Init();
      }

      public VerticalCenterFade(System.Drawing.Color c1, System.Drawing.Color c2)
        : base(c1, c2)
      {
        Init();
      }

      private void Init()
      {
        _blend = new Blend();
        _blend.Factors = _relativeIntensities;
        _blend.Positions = _relativePositions;
      }

      public override Brush Get(Rectangle rectangle)
      {
        return new LinearGradientBrush(rectangle, Colour, Colour2,
            LinearGradientMode.Vertical)
        {
          Blend = _blend
        };
      }
    }

    public class ForwardDiagonal : RectangleBrush
    {
      public ForwardDiagonal(System.Drawing.Color c1)
          : base(c1) { }

      public ForwardDiagonal(System.Drawing.Color c1, System.Drawing.Color c2)
          : base(c1, c2) { }

      public override Brush Get(Rectangle rectangle)
      {
        // Runs from the top-left corner to the bottom-right.
        return new LinearGradientBrush(rectangle, Colour, Colour2, LinearGradientMode.ForwardDiagonal);
      }
    }

    public class BackwardDiagonal : RectangleBrush
    {
      public BackwardDiagonal(System.Drawing.Color c1)
          : base(c1) { }

      public BackwardDiagonal(System.Drawing.Color c1, System.Drawing.Color c2)
          : base(c1, c2) { }

      public override Brush Get(Rectangle rectangle)
      {
        // Runs from the top-right corner to the bottom-left.
        return new LinearGradientBrush(rectangle, Colour, Colour2, LinearGradientMode.BackwardDiagonal);
      }
    }
  }
}
