/*
 * Records one successful peak search so that PeakSearchCommand.OnStart can replay it on later
 * runs. It holds the mode, base type, peak direction, window size, selected points and the
 * PeakCollection count at the time it was recorded.
 */
using LanvaVan.Utils;
using System;
using System.Collections.Generic;

namespace LanvaVan.Maths.Commands.PeakSearch
{
  [Serializable]
  public struct SelectionInformation
  {
    public PeakSearchCommand.Mode SearchMode;
    public Peak.BaseType BaseType;
    public PeakSearchCommand.AutoPeakType PeakType;
    public Int32 WindowNrOfPoints;
    public List<XYPosition> SelectedPoints;
    public Int32 Index;

    public SelectionInformation(PeakSearchCommand.Mode searchMode,
                                 Peak.BaseType baseType,
                                 PeakSearchCommand.AutoPeakType peakType,
                                 Int32 windowNrOfPoints,
                                 List<XYPosition> selectedPoints,
                                 Int32 index)
    {
      SearchMode = searchMode;
      BaseType = baseType;
      PeakType = peakType;
      WindowNrOfPoints = windowNrOfPoints;
      SelectedPoints = selectedPoints;
      Index = index;
    }

    /// <summary>
    /// The struct is copied by value but SelectedPoints is a reference, so plain copies share one
    /// list. Clone gives the copy its own list with the same elements.
    /// </summary>
    internal SelectionInformation Clone()
    {
      return new SelectionInformation(SearchMode,
                                      BaseType,
                                      PeakType,
                                      WindowNrOfPoints,
                                      new List<XYPosition>(SelectedPoints),
                                      Index);
    }
  }
}
