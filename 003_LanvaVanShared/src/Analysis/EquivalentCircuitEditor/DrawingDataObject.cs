/*
 * Packages a private copy of a list of shapes as a read-only clipboard object that offers two
 * formats: the serializable shape list and a bitmap picture of it. The constructor clones the
 * shapes, turns them black and renders them. Rendering runs in two passes: CalculateBounds draws
 * the shapes once only to measure them, then CreateBitmap draws them again, shifted so the
 * measured area starts at pixel (0,0). Lookups by Type and every SetData overload throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
  internal class DrawingDataObject : IDataObject
  {
    private readonly List<Shape> _clipboard;
    private RenderTargetBitmap _bitmap;

    public DrawingDataObject(List<Shape> clipboard)
    {
      // Cloning keeps the recolouring below away from the caller's shapes, and this clone is the
      // list handed out for the serializable format.
      _clipboard = Utils.SerializeHelper.Clone(clipboard);
      // This runs before CreateBitmap so the bitmap shows the shapes in black.
      _clipboard.ForEach(shape => shape.Color = Colors.Black);

      CreateBitmap();
    }

    private void CreateBitmap()
    {
      var bounds = CalculateBounds();

      // Shifting by the negative bounds origin puts the bounds' top-left at the bitmap origin;
      // bounds at (48, 98) draw their corner at (0, 0).
      var visual = new DrawingVisual
      {
        Transform = new TranslateTransform(-bounds.X, -bounds.Y)
      };
      var context = visual.RenderOpen();
      // A guideline at 0.5 on each axis is pushed around all drawing; the Pop below must match
      // this push before Close.
      var gl = new GuidelineSet(new double[] { 0.5 }, new double[] { 0.5 });
      context.PushGuidelineSet(gl);
      // Filling the whole bounds with white gives the picture an opaque background instead of a
      // transparent one.
      context.DrawRectangle(Brushes.White, null, bounds);

      _clipboard.ForEach(shape => shape.OnRender(context));

      context.Pop();
      context.Close();

      // The size is truncated to whole pixels at 96 DPI, where one unit is one pixel, so a width
      // of 120.7 gives 120 pixels.
      _bitmap = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, 96d, 96d, PixelFormats.Pbgra32);
      _bitmap.Render(visual);
    }

    /// <summary>
    /// Renders into a throwaway visual only to read ContentBounds, then grows it by 2 on every
    /// side; a 100x50 extent at (50, 100) becomes 104x54 at (48, 98).
    /// </summary>
    private Rect CalculateBounds()
    {
      var visual = new DrawingVisual();
      var context = visual.RenderOpen();
      _clipboard.ForEach(shape => shape.OnRender(context));
      context.Close();

      var bounds = visual.ContentBounds;
      bounds.Inflate(2, 2);
      return bounds;
    }

    #region IDataObject Members

    public object GetData(string format, bool autoConvert)
    {
      // autoConvert is ignored, since only the two stored formats exist.
      return GetData(format);
    }

    public object GetData(Type format)
    {
      throw new NotSupportedException();
    }

    public object GetData(string format)
    {
      // The stored clone and bitmap are returned themselves. Any other format gives null, in line
      // with GetDataPresent and GetFormats.
      if (format == DataFormats.Serializable) return _clipboard;
      if (format == DataFormats.Bitmap) return _bitmap;

      return null;
    }

    public bool GetDataPresent(string format, bool autoConvert)
    {
      return GetDataPresent(format);
    }

    public bool GetDataPresent(Type format)
    {
      throw new NotSupportedException();
    }

    public bool GetDataPresent(string format)
    {
      return (format == DataFormats.Bitmap || format == DataFormats.Serializable);
    }

    public string[] GetFormats(bool autoConvert)
    {
      return GetFormats();
    }

    public string[] GetFormats()
    {
      return new[] { DataFormats.Bitmap, DataFormats.Serializable };
    }

    public void SetData(string format, object data, bool autoConvert)
    {
      // Every SetData overload throws, so the object's contents stay as the constructor made them.
      throw new NotSupportedException();
    }

    public void SetData(Type format, object data)
    {
      throw new NotSupportedException();
    }

    public void SetData(string format, object data)
    {
      throw new NotSupportedException();
    }

    public void SetData(object data)
    {
      throw new NotSupportedException();
    }

    #endregion
  }
}
