/*
 * Defines a sequencer math command that finds peaks in a Y-over-X signal and publishes each peak's
 * measurements as output parameters. All settings, inputs and results live in CommandParameters13.
 * The constructor registers them, and typed properties keyed by ParameterNames read and write
 * them. OnStart builds a fresh PeakCollection from the inputs and replays the kept selections from
 * SelectionData. It then runs one new search with the current settings, records it on success,
 * applies the X-range and size filters and fills the per-peak result lists. SelectionData and
 * SelectedPoints therefore carry state from one run to the next, and OnStart itself edits both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Maths.Commands.PeakSearch
{
  /// <summary>
  /// Applies Peak search on the signal.
  /// </summary>
  [Serializable]
  public class PeakSearchCommand : ExecCommandBase, IRerunableExecCommand, IEditable
  {
    /// <summary>
    /// Keys for entries in CommandParameters13. The simulator looks up InputX and InputY by the
    /// same literal strings, so renaming a value here breaks those lookups too.
    /// </summary>
    public class ParameterNames
    {
      public const string BaseType = "BaseType";
      public const string PeakType = "PeakType";
      public const string InputX = "InputX";
      public const string InputY = "InputY";
      public const string WindowNrOfPoints = "WindowNrOfPoints";
      public const string MinimumHeight = "MinimumHeight";
      public const string MinimumWidth = "MinimumWidth";
      public const string StartX = "StartX";
      public const string EndX = "EndX";
      public const string PeakCollection = "PeakCollection";
      public const string SearchMode = "SearchMode";
      public const string SelectedPoints = "SelectedPoints";
      public const string SelectionData = "SelectionData";
      public const string NrOfSignificants = "NrOfSignificants";
      public const string PlotFunctions = "PlotFunctions";
      public const string PlotFreeDraws = "PlotFreeDraws";
      public const string PlotPoints = "PlotPoints";
      public const string Index = "Index";
      public const string Position = "Position";
      public const string BaseStart = "BaseStart";
      public const string BaseEnd = "BaseEnd";
      public const string Height = "Height";
      public const string Area = "Area";
      public const string WidthHalfHeight = "WidthHalfHeight";
      public const string Derivative = "Derivative";
      public const string TopHalfTopDifference = "TopHalfTopDifference";
    }

    /// <summary>
    /// Each typed property below reads the entry added here under the same key, so a property and
    /// its registration must be kept in step.
    /// </summary>
    public PeakSearchCommand()
    {
      this.Name = "PeakSearchCommand";
      this.ViewDataID = this.Name;

      //setup command parameters
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.BaseType, ParameterNames.BaseType, new ParameterObject(Peak.BaseType.LinearCurveCursor)));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.PeakType, ParameterNames.PeakType, new ParameterObject(AutoPeakType.Forward)));
      // InputX and InputY are declared In with type Signal under the display names DataAbscissa
      // and DataOrdinate, and both start as empty lists.
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.InputX, "DataAbscissa", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.InputY, "DataOrdinate", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
      // Defaults are a 24-point window, a minimum height of 1e-7 and a minimum width of 0.015. The
      // window goes to every AutoFindPeaks call in OnStart, and the two minimums go to
      // FilterOnMinimumSizes.
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.WindowNrOfPoints, ParameterNames.WindowNrOfPoints, new ParameterObject(24)));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.MinimumHeight, ParameterNames.MinimumHeight, new ParameterObject(0.0000001)));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.MinimumWidth, ParameterNames.MinimumWidth, new ParameterObject(0.015)));
      // StartX and EndX default to NaN and are handed unchanged to FilterOnStartAndEndX.
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.StartX, ParameterNames.StartX, new ParameterObject(double.NaN)));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.EndX, ParameterNames.EndX, new ParameterObject(double.NaN)));
      // Automatic is the default mode; in it OnStart discards every stored selection and any
      // pending SelectedPoints before searching.
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.SearchMode, ParameterNames.SearchMode, new ParameterObject(Mode.Automatic)));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.SelectedPoints, ParameterNames.SelectedPoints, new ParameterObject(new List<XYPosition>())));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.SelectionData, ParameterNames.SelectionData, new ParameterObject(new List<SelectionInformation>())));
      // OnStart replaces this collection on every run that has ordinate data, so this default
      // instance lasts only until the first such run.
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.PeakCollection, ParameterNames.PeakCollection, new ParameterObject(new PeakCollection()), IParameterDirection.Out));
      // NrOfSignificants, default 5, sets the rounding of every value written by
      // GenerateResultCommandParameters.
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.NrOfSignificants, ParameterNames.NrOfSignificants, new ParameterObject(5), IParameterDirection.In, ParameterType.None));

      // The plot outputs are typed Drawable, apart from the Signal outputs below that carry one
      // value per peak.
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.PlotFunctions, ParameterNames.PlotFunctions, new ParameterObject(new List<ResultFunction<double>>()), IParameterDirection.Out, ParameterType.Drawable));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.PlotFreeDraws, ParameterNames.PlotFreeDraws, new ParameterObject(new List<ResultFreeDraw>()), IParameterDirection.Out, ParameterType.Drawable));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.PlotPoints, ParameterNames.PlotPoints, new ParameterObject(new List<ResultPoint>()), IParameterDirection.Out, ParameterType.Drawable));
      // Each Signal output gets one entry per peak in PeakCollection order, so position i in any
      // of these lists refers to the same peak.
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.Index, ParameterNames.Index, new ParameterObject(new List<Int32>()), IParameterDirection.Out, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.Position, ParameterNames.Position, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.Height, ParameterNames.Height, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.Area, ParameterNames.Area, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.BaseStart, ParameterNames.BaseStart, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.BaseEnd, ParameterNames.BaseEnd, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.WidthHalfHeight, ParameterNames.WidthHalfHeight, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.TopHalfTopDifference, ParameterNames.TopHalfTopDifference, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.Derivative, ParameterNames.Derivative, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));

      // The flag is set on the two inputs only; the outputs keep its default.
      this.CommandParameters13[ParameterNames.InputX].CopyUnitWhenLinking = true;
      this.CommandParameters13[ParameterNames.InputY].CopyUnitWhenLinking = true;

      //register parent
      this.CommandParameters13.SetParent(this);
    }

    /// <summary>
    /// Kept in a plain field rather than in CommandParameters13, so it is not part of the parameter
    /// set behind the other properties. It starts as XYPosition.NaN and is hidden from property
    /// grids by Browsable(false).
    /// </summary>
    private XYPosition _editPosition = XYPosition.NaN;
    [Browsable(false)]
    public XYPosition EditPosition
    {
      get => this._editPosition;
      set => this._editPosition = value;
    }

    #region properties

    [Description("Baseline type.")]
    [Category("Configuration")]
    [TypeConverter(typeof(AutoBaseTypeTypeConverter))]
    public Peak.BaseType BaseType
    {
      // Enums are stored as Int32 through ValueAsInt and cast back, so the numeric values of
      // Peak.BaseType decide which member an existing parameter value reads back as.
      get => (Peak.BaseType)this.CommandParameters13[ParameterNames.BaseType].Parameter.ValueAsInt;
      set => this.CommandParameters13[ParameterNames.BaseType].Parameter.ValueAsInt = (Int32)(value);
    }

    [Description("Peak type (forward, reverse)")]
    [Category("Configuration")]
    [TypeConverter(typeof(AutoPeakTypeTypeConverter))]
    public AutoPeakType PeakType
    {
      // Forward is stored as 1 and Reverse as -1. OnStart maps Forward to Sign.Positive and any
      // other value to Sign.Negative.
      get => (AutoPeakType)this.CommandParameters13[ParameterNames.PeakType].Parameter.ValueAsInt;
      set => this.CommandParameters13[ParameterNames.PeakType].Parameter.ValueAsInt = (Int32)(value);
    }

    [Description("DataAbscissa")]
    [Category("Data")]
    public System.Collections.IList DataAbscissa
    {
      // Read with as, so a stored value that isn't an IList yields null instead of throwing.
      get => this.CommandParameters13[ParameterNames.InputX].Parameter.Value as System.Collections.IList;
      set => this.CommandParameters13[ParameterNames.InputX].Parameter.Value = value;
    }

    [Description("DataOrdinate")]
    [Category("Data")]
    public System.Collections.IList DataOrdinate
    {
      // A null result here makes OnStart return before any search, result update or call to
      // base.OnStart.
      get => this.CommandParameters13[ParameterNames.InputY].Parameter.Value as System.Collections.IList;
      set => this.CommandParameters13[ParameterNames.InputY].Parameter.Value = value;
    }

    [Description("Number of points for determining peak")]
    [Category("Configuration")]
    public System.Int32 WindowNrOfPoints
    {
      // Passed as the window size to every AutoFindPeaks call, both when replaying stored
      // selections and in the new search.
      get => this.CommandParameters13[ParameterNames.WindowNrOfPoints].Parameter.ValueAsInt;
      set => this.CommandParameters13[ParameterNames.WindowNrOfPoints].Parameter.ValueAsInt = (Int32)(value);
    }

    [Description("Minimum height to accept as peak")]
    [Category("Configuration")]
    public System.Double MinimumHeight
    {
      // Used together with MinimumWidth by FilterOnMinimumSizes, which runs after all searches and
      // after the X-range filter.
      get => this.CommandParameters13[ParameterNames.MinimumHeight].Parameter.ValueAsDouble;
      set => this.CommandParameters13[ParameterNames.MinimumHeight].Parameter.ValueAsDouble = (Double)(value);
    }


    [Description("Minimum width to accept as peak")]
    [Category("Configuration")]
    public System.Double MinimumWidth
    {
      get => this.CommandParameters13[ParameterNames.MinimumWidth].Parameter.ValueAsDouble;
      set => this.CommandParameters13[ParameterNames.MinimumWidth].Parameter.ValueAsDouble = (Double)(value);
    }

    [Description("Peak must be behind this X value")]
    [Category("Configuration")]
    [TypeConverter(typeof(DoubleLimitTypeConverter))]
    public System.Double StartX
    {
      // StartX and EndX are applied together in one FilterOnStartAndEndX call once the searches
      // are done.
      get => this.CommandParameters13[ParameterNames.StartX].Parameter.ValueAsDouble;
      set => this.CommandParameters13[ParameterNames.StartX].Parameter.ValueAsDouble = (Double)(value);
    }

    [Description("Peak must be before this X value")]
    [Category("Configuration")]
    [TypeConverter(typeof(DoubleLimitTypeConverter))]
    public System.Double EndX
    {
      get => this.CommandParameters13[ParameterNames.EndX].Parameter.ValueAsDouble;
      set => this.CommandParameters13[ParameterNames.EndX].Parameter.ValueAsDouble = (Double)(value);
    }

    [Description("Search mode")]
    [Category("Configuration")]
    public Mode SearchMode
    {
      // Unlike the enums above, SearchMode is kept as a boxed Mode in Value rather than as an int,
      // so the cast needs a Mode object to be stored there.
      get => (Mode)this.CommandParameters13[ParameterNames.SearchMode].Parameter.Value;
      set => this.CommandParameters13[ParameterNames.SearchMode].Parameter.Value = value;
    }

    [Description("Selected points")]
    [Category("Configuration")]
    public List<XYPosition> SelectedPoints
    {
      // Returns the live list, not a copy. OnStart clears it in Automatic mode and after any
      // successful search.
      get => ((List<XYPosition>)(this.CommandParameters13[ParameterNames.SelectedPoints].Parameter.Value));
      set => this.CommandParameters13[ParameterNames.SelectedPoints].Parameter.Value = value;
    }

    [Description("Selection data")]
    [Category("Configuration")]
    public List<SelectionInformation> SelectionData
    {
      // Live list of earlier selections. OnStart removes entries from it and appends at most one
      // entry per run.
      get => ((List<SelectionInformation>)(this.CommandParameters13[ParameterNames.SelectionData].Parameter.Value));
      set => this.CommandParameters13[ParameterNames.SelectionData].Parameter.Value = value;
    }

    [Description("PeakCollection")]
    [Category("Result")]
    public PeakCollection PeakCollection
    {
      // Replaced by OnStart with a new collection built from DataOrdinate and DataAbscissa.
      get => this.CommandParameters13[ParameterNames.PeakCollection].Parameter.Value as PeakCollection;
      set => this.CommandParameters13[ParameterNames.PeakCollection].Parameter.Value = value;
    }

    [Category("Configuration")]
    public Int32 NrOfSignificants
    {
      // Reads through CommandParameter.ValueAsInt and writes through Value, whereas the other
      // scalar settings go through Parameter.
      get => (Int32)this.CommandParameters13[ParameterNames.NrOfSignificants].ValueAsInt;
      set => this.CommandParameters13[ParameterNames.NrOfSignificants].Value = value;
    }

    [Description("Peak function drawables.")]
    [Category("Graphical result")]
    public List<ResultFunction<double>> PlotFunctions
    {
      // Direct cast: if a list of another type is stored in this parameter, the getter throws
      // InvalidCastException.
      get => (List<ResultFunction<double>>)this.CommandParameters13[ParameterNames.PlotFunctions].Value;
      set => this.CommandParameters13[ParameterNames.PlotFunctions].Value = value;
    }

    [Description("Peak line drawables.")]
    [Category("Graphical result")]
    public List<ResultFreeDraw> PlotFreeDraws
    {
      get => (List<ResultFreeDraw>)this.CommandParameters13[ParameterNames.PlotFreeDraws].Value;
      set => this.CommandParameters13[ParameterNames.PlotFreeDraws].Value = value;
    }

    [Description("Peak point drawables.")]
    [Category("Graphical result")]
    public List<ResultPoint> PlotPoints
    {
      get => (List<ResultPoint>)this.CommandParameters13[ParameterNames.PlotPoints].Value;
      set => this.CommandParameters13[ParameterNames.PlotPoints].Value = value;
    }

    [Description("Index.")]
    [Category("Result")]
    public List<System.Int32> Index
    {
      // Among the per-peak lists, Index alone reads with as, so a mismatched value gives null here
      // rather than an exception.
      get => this.CommandParameters13[ParameterNames.Index].Value as List<System.Int32>;
      set => this.CommandParameters13[ParameterNames.Index].Value = value;
    }

    [Description("Position.")]
    [Category("Result")]
    public List<System.Double> Position
    {
      get => (List<System.Double>)this.CommandParameters13[ParameterNames.Position].Value;
      set => this.CommandParameters13[ParameterNames.Position].Value = value;
    }

    [Description("Start baseline.")]
    [Category("Result")]
    public List<System.Double> BaseStart
    {
      get => (List<System.Double>)this.CommandParameters13[ParameterNames.BaseStart].Value;
      set => this.CommandParameters13[ParameterNames.BaseStart].Value = value;
    }

    [Description("End baseline.")]
    [Category("Result")]
    public List<System.Double> BaseEnd
    {
      get => (List<System.Double>)this.CommandParameters13[ParameterNames.BaseEnd].Value;
      set => this.CommandParameters13[ParameterNames.BaseEnd].Value = value;
    }

    [Description("Peak height.")]
    [Category("Result")]
    public List<System.Double> Height
    {
      get => (List<System.Double>)this.CommandParameters13[ParameterNames.Height].Value;
      set => this.CommandParameters13[ParameterNames.Height].Value = value;
    }

    [Description("Peak area.")]
    [Category("Result")]
    public List<System.Double> Area
    {
      get => (List<System.Double>)this.CommandParameters13[ParameterNames.Area].Value;
      set => this.CommandParameters13[ParameterNames.Area].Value = value;
    }

    [Description("Peak width at half height.")]
    [Category("Result")]
    public List<System.Double> WidthHalfHeight
    {
      get => (List<System.Double>)this.CommandParameters13[ParameterNames.WidthHalfHeight].Value;
      set => this.CommandParameters13[ParameterNames.WidthHalfHeight].Value = value;
    }

    [Description("Derivative.")]
    [Category("Result")]
    public List<System.Double> Derivative
    {
      get => (List<System.Double>)this.CommandParameters13[ParameterNames.Derivative].Value;
      set => this.CommandParameters13[ParameterNames.Derivative].Value = value;
    }

    [Description("Difference between Top & Top/2.")]
    [Category("Result")]
    public List<System.Double> TopHalfTopDifference
    {
      // Filled from each peak's TopHalfTopDifferenceX value.
      get => (List<System.Double>)this.CommandParameters13[ParameterNames.TopHalfTopDifference].Value;
      set => this.CommandParameters13[ParameterNames.TopHalfTopDifference].Value = value;
    }

    #endregion properties

    /// <summary>
    /// Also stored in each SelectionInformation, where OnStart uses it to decide which stored
    /// selections survive a run.
    /// </summary>
    public enum Mode
    {
      Automatic,
      Manual
    }

    /// <summary>
    /// These explicit values are what ValueAsInt holds for PeakType, so changing them changes how
    /// an existing parameter value reads back.
    /// </summary>
    public enum AutoPeakType
    {
      Reverse = -1,
      Forward = 1
    }

    public class AutoPeakTypeTypeConverter : EnumTypeConverter<AutoPeakType>
    {
      /// <summary>
      /// Adds the localized Forward and Reverse labels to the base map. Dictionary.Add throws
      /// ArgumentException if either label is already a key, including when both labels are the
      /// same text.
      /// </summary>
      protected override Dictionary<string, AutoPeakType> GetDictionary()
      {
        Dictionary<string, AutoPeakType> dictionary = base.GetDictionary();
        dictionary.Add(Properties.Resource.Forward, AutoPeakType.Forward);
        dictionary.Add(Properties.Resource.Reverse, AutoPeakType.Reverse);
        return dictionary;
      }
    }

    #region IExecCommand Members

    public override EnumCommandType Type => EnumCommandType.Math;

    /// <summary>
    /// Works in a fixed order: prune SelectionData for the current mode, replay what remains into a
    /// fresh PeakCollection, run one new search, filter, then publish the results. base.OnStart
    /// runs only at the end.
    /// </summary>
    protected override void OnStart(Object[] args)
    {
      if (this.DataOrdinate == null)
        return;

      // Note the argument order: ordinate first, abscissa second. Every search and filter below
      // works on this one collection.
      this.PeakCollection = new PeakCollection(this.DataOrdinate, this.DataAbscissa);

      // In Automatic mode, manual selections and any pending SelectedPoints are dropped.
      if (this.SearchMode == Mode.Automatic)
      {
        // Iterates from the end so that RemoveAt doesn't shift entries that have not been checked
        // yet.
        for (Int32 i = this.SelectionData.Count - 1; i >= 0; i--)
          if (this.SelectionData[i].SearchMode == Mode.Manual)
            this.SelectionData.RemoveAt(i);
        this.SelectedPoints.Clear();
      }

      // Automatic entries are removed in either mode. A list [Auto, Manual, Auto] therefore ends
      // as [] in Automatic mode and as [Manual] in Manual mode.
      for (Int32 i = this.SelectionData.Count - 1; i >= 0; i--)
        if (this.SelectionData[i].SearchMode == Mode.Automatic)
          this.SelectionData.RemoveAt(i);

      // Prepare peaks
      var toClear = new List<Int32>();
      // Replays each kept selection with its own peak type, base type and points. Failed replays
      // are only noted here, because removing them inside the loop would shift i.
      for (Int32 i = 0; i < this.SelectionData.Count; i++)
      {
        Maths.Sign peakType = (SelectionData[i].PeakType == AutoPeakType.Forward ? Maths.Sign.Positive : Maths.Sign.Negative);

        bool ok = false;
        if (this.SelectionData[i].SearchMode == Mode.Automatic)
        {
          // This branch always uses LinearTangent and the command's current WindowNrOfPoints, not
          // the entry's stored BaseType or window.
          ok = this.PeakCollection.AutoFindPeaks(this.WindowNrOfPoints,
                                                 peakType,
                                                 Peak.BaseType.LinearTangent);
        }
        else
        {
          ok = this.PeakCollection.ManualFindPeak(peakType,
                                                  this.SelectionData[i].BaseType,
                                                  this.SelectionData[i].SelectedPoints.ToArray());
        }
        if (!ok)
          toClear.Add(i);
      }
      // Removes failed replays back to front. With toClear = [0, 2], index 2 goes first so that
      // index 0 still names the right entry.
      for (Int32 i = toClear.Count - 1; i >= 0; i--)
        SelectionData.RemoveAt(toClear[i]);

      // Search new peaks
      bool foundPeaks = false;
      // The new search uses the command's current PeakType. In Automatic mode BaseType is ignored
      // and LinearTangent is used.
      Maths.Sign pType = (this.PeakType == AutoPeakType.Forward ? Maths.Sign.Positive : Maths.Sign.Negative);
      if (this.SearchMode == Mode.Automatic)
      {
        foundPeaks = this.PeakCollection.AutoFindPeaks(this.WindowNrOfPoints,
                                                       pType,
                                                       Peak.BaseType.LinearTangent);
      }
      else
      {
        // The manual search works from the points currently in SelectedPoints, using the chosen
        // BaseType.
        foundPeaks = this.PeakCollection.ManualFindPeak(pType,
                                                        this.BaseType,
                                                        this.SelectedPoints.ToArray());
      }
      // Only a successful search is recorded. The entry keeps a copy of SelectedPoints, because
      // the list is cleared just after, and stores PeakCollection.Count at that moment as its
      // Index.
      if (foundPeaks)
      {
        SelectionData.Add(new SelectionInformation(this.SearchMode,
                                                   this.BaseType,
                                                   this.PeakType,
                                                   this.WindowNrOfPoints,
                                                   new List<XYPosition>(this.SelectedPoints),
                                                   this.PeakCollection.Count));
        // Clearing here means the next manual run starts with no points selected.
        this.SelectedPoints.Clear();
      }

      // Filter
      foreach (Int32 s in this.PeakCollection.FilterOnStartAndEndX(this.StartX, this.EndX))
        if (s < SelectionData.Count && SelectionData[s].SearchMode == Mode.Manual)
          SelectionData.RemoveAt(s);

      // Like the X-range filter above, this filter yields Int32 indices. An index removes a
      // SelectionData entry only when it is within the list and that entry is manual; automatic
      // entries and out-of-range indices are left alone.
      foreach (Int32 s in this.PeakCollection.FilterOnMinimumSizes(this.MinimumHeight, this.MinimumWidth))
        if (s < SelectionData.Count && SelectionData[s].SearchMode == Mode.Manual)
          SelectionData.RemoveAt(s);

      // Results are generated from the collection as it stands after both filters.
      GenerateResultCommandParameters(true);

      base.OnStart(args);
    }

    /// <summary>
    /// Adds one entry per peak to each of the nine Signal lists. clear chooses between replacing
    /// and appending, and the call in OnStart passes true.
    /// </summary>
    private void GenerateResultCommandParameters(Boolean clear)
    {
      if (clear)
      {
        this.Index.Clear();
        this.Position.Clear();
        this.BaseStart.Clear();
        this.BaseEnd.Clear();
        this.Height.Clear();
        this.Area.Clear();
        this.WidthHalfHeight.Clear();
        this.Derivative.Clear();
        this.TopHalfTopDifference.Clear();
      }

      // Peak numbers are 1-based: three peaks give Index [1, 2, 3].
      Int32 index = 1;
      foreach (Peak p in this.PeakCollection)
      {
        this.Index.Add(index++);
        // Each value goes through Round.RoundSignificant with NrOfSignificants, so the lists hold
        // rounded numbers while the Peak objects themselves are not changed here.
        this.Position.Add(Round.RoundSignificant(p.Position, this.NrOfSignificants));
        this.BaseStart.Add(Round.RoundSignificant(p.BaseStart, this.NrOfSignificants));
        this.BaseEnd.Add(Round.RoundSignificant(p.BaseEnd, this.NrOfSignificants));
        this.Height.Add(Round.RoundSignificant(p.Height, this.NrOfSignificants));
        this.Area.Add(Round.RoundSignificant(p.Area, this.NrOfSignificants));
        this.WidthHalfHeight.Add(Round.RoundSignificant(p.WidthHalfHeight, this.NrOfSignificants));
        this.Derivative.Add(Round.RoundSignificant(p.Derivative, this.NrOfSignificants));
        this.TopHalfTopDifference.Add(Round.RoundSignificant(p.TopHalfTopDifferenceX, this.NrOfSignificants));
      }
    }

    /// <summary>
    /// Gets the <see cref="IAnalysisEditor"/> control for the <see cref="PeakSearchCommand"/>.
    /// </summary>
    /// <returns>The <see cref="IAnalysisEditor"/> control.</returns>
    public IAnalysisEditor GetAnalysisEditor()
    {
      // Returns a new editor control bound to this command on every call.
      return new Overall.PeakSearchEditorControl(this);
    }

    public override SimulatorBase GetSimulator()
    {
      // Supplies the simulator that checks the input links and reports large inputs.
      return new PeakSearchSimulator(this);
    }

    #endregion IExecCommand Members
  }
}
