using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
namespace LanvaVan.Shared.ExperimentMonitor
{
  /// <summary>
  /// Publishes per-scan Q+ and Q- charge values for a FunctionHandler that implements
  /// IScanRateSupport.
  /// </summary>
  public class QplusQminWrapper
  {
    #region members
    public const string QPlusParameterName = "QPlus";
    public const string QMinParameterName = "QMin";
    private bool _attached;
    #endregion

    #region event
    public event EventHandler QChanged;
    #endregion

    #region constructor
    /// <summary>
    /// Throws ArgumentException for any command that is not a FunctionHandler implementing
    /// IScanRateSupport.
    /// </summary>
    public QplusQminWrapper(IExecCommand command)
    {
      FunctionHandler = command as FunctionHandler;
      if (FunctionHandler == null || ScanRateSupport == null)
        throw new ArgumentException("QplusQminWrapper can only be used with FunctionHandler and IScanRateSupport.");
    }
    #endregion

    #region private properties
    /// <summary>
    /// Get the FunctionHandler property.
    /// </summary>
    private FunctionHandler FunctionHandler { get; }

    /// <summary>
    /// Get the ScanRateSupport property.
    /// </summary>
    private IScanRateSupport ScanRateSupport
    {
      get
      {
        return FunctionHandler as IScanRateSupport;
      }
    }

    /// <summary>
    /// Get the StopCrossCounter property.
    /// </summary>
    private string StopCrossCounter
    {
      // The stop cross counter parameter can appear under either of two names. An empty string is
      // returned when neither is present.
      get
      {
        if (FunctionHandler.CommandParameters13.Contains("Stop cross counter"))
          return "Stop cross counter";
        if (FunctionHandler.CommandParameters13.Contains("StopCrossCounter"))
          return "StopCrossCounter";

        return string.Empty;
      }
    }

    /// <summary>
    /// Get the ScanNumberCalculator property.
    /// </summary>
    private ScanNumberCalculator ScanNumberCalculator { get; set; }

    /// <summary>
    /// Get the QCalculator property.
    /// </summary>
    private QPlusQMinCalculator QCalculator { get; set; }


    #endregion

    #region public properties
    public double QPlus { get; private set; }
    public double QMin { get; private set; }
    #endregion

    #region public methods
    /// <summary>
    /// Watches the cross counter and subscribes to updates before adding the output parameters. The
    /// calculator is created only if the calc parameter already exists.
    /// </summary>
    public void Attach()
    {
      ScanNumberCalculator = new ScanNumberCalculator(FunctionHandler);
      FunctionHandler.CommandUpdater.AddParameterToWatch(StopCrossCounter);
      FunctionHandler.CommandUpdater.UpdateEvent += CommandUpdater_UpdateEvent;
      UpdateQplusQminParameters();

      //even if the EI0.CalcXX parameter does not exist, we attach, because we reset our lists, and add new values when the EI0.CalcXX parameters appear
      {
        if (FunctionHandler.CommandParameters13.Contains("EI_0.Calc" + default(SystemSignal)))
        {
          CommandParameterDataArray calcParameter = (CommandParameterDataArray)FunctionHandler.CommandParameters13["EI_0.Calc" + default(SystemSignal)];

          // Built from the interval time and the calc parameter's data list. No results are
          // computed here; they are produced only in the update handler.
          QCalculator = new QPlusQMinCalculator(ScanRateSupport.GetIntervalTime(), ((CommandParameter)calcParameter).Value as List<double>);

          //now if CommmandUpdater raises and event when the parameter is updated the result will be calculated
          //we attach to these parameters now (we should absolutely not calculate any results now, for example to count the points!!!)
          FunctionHandler.CommandUpdater.AddParameterToWatch("EI_0.Calc" + default(SystemSignal));//now at the start of the experiment if the parameter does not exist already, we are able to find this arrive as soon as possible see in CommandUpdater.AddParameterToConnect
          _attached = true;
        }
      }
    }

    /// <summary>
    /// Fills the QPlus and QMin lists with one entry per tau point. Each run of equal consecutive
    /// tau values shares a single CalcQ result.
    /// </summary>
    private void RecalculateQ()
    {
      if (!FunctionHandler.CommandParameters13.Contains(SystemSignal.TauArray.ToString()))
        return;

      List<int> tauValues = ((CommandParameter)(FunctionHandler.CommandParameters13[SystemSignal.TauArray.ToString()] as CommandParameterDataArray))?.Value as List<int>;
      if (tauValues == null || tauValues.Count == 0)
        return;

      List<double> QPlusList = (List<double>)FunctionHandler.CommandParameters13[QPlusParameterName].Value;
      List<double> QMinList = (List<double>)FunctionHandler.CommandParameters13[QMinParameterName].Value;

      //select the first item from the list of point
      int tau = tauValues.First();
      int tmpIndexStart = 0;
      int index = 0;

      //we are only looping through the unique crossing values
      foreach (int tauindex in tauValues)
      {
        if (tauindex != tau ||
            index == tauValues.Count - 1) //the end of the list must always be processed
        {
          // Example: tau values [1,1,2,2]. At index 2 the value changes, so CalcQ(0,2) fills
          // entries 0 and 1. At index 3, the last point, CalcQ(2,4) fills entries 2 and 3.
          int tmpIndexEnd = (tauindex != tau) ? index : index + 1;

          double[] results = QCalculator.CalcQ(tmpIndexStart, tmpIndexEnd);
          for (int i = tmpIndexStart; i < tmpIndexEnd; i++)
          {
            QPlusList.Add(results[0]);
            QMinList.Add(results[1]);
          }

          tmpIndexStart = tmpIndexEnd;
          tau = tauindex;
        }
        index++;
      }

      //a final point whose value differs from the previous one forms its own run
      if (tmpIndexStart < tauValues.Count)
      {
        double[] lastResults = QCalculator.CalcQ(tmpIndexStart, tauValues.Count);
        for (int i = tmpIndexStart; i < tauValues.Count; i++)
        {
          QPlusList.Add(lastResults[0]);
          QMinList.Add(lastResults[1]);
        }
      }
    }

    /// <summary>
    /// The final recalculation happens only when the calc parameter was present at Attach.
    /// </summary>
    public void Release()
    {
      if (_attached)
        RecalculateQ();

      FunctionHandler.CommandUpdater.UpdateEvent -= CommandUpdater_UpdateEvent;
      ScanNumberCalculator = null;
      QCalculator = null;
      _attached = false;
    }

    #region XAML

    /// <summary>
    /// The output parameters are added only once per handler. The presence of QPlus is taken to
    /// mean that QMin exists as well.
    /// </summary>
    private void UpdateQplusQminParameters()
    {
      if (FunctionHandler.CommandParameters13.Contains(QPlusParameterName))
        return;

      CommandParameters13 commandParameters = new CommandParameters13();
      commandParameters.Add(CreateCommandParameter(QPlusParameterName, "Q+"));
      commandParameters.Add(CreateCommandParameter(QMinParameterName, "Q-"));
      FunctionHandler.CommandParameters13.AddDynamic(FunctionHandler, commandParameters);
    }

    private ICommandParameter CreateCommandParameter(string name, string text)
    {
      var type = ParameterType.DoubleArray;
      return new CommandParameter(name, name,
        new ParameterObject(new List<double>()),
                                       IParameterDirection.Out,
                                       type) { Text = text };
    }
    #endregion //XAML
    #endregion


    #region private methods
    /// <summary>
    /// The results are only calculated here!!!
    /// The EI0.Calc0 is watched we only connect 
    /// to it, to receive signal when it does 
    /// get available.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CommandUpdater_UpdateEvent(object sender, ResetEventArgs e)
    {
      //this will be null in case the parametere EI0.Cac does not exist
      if (QCalculator == null)
        return;

      if (e.Reset)
        QCalculator.Reset();

      QCalculator.UpdateData();

      // Q values are published and the running sums reset only when ScanNumberCalculator reports
      // that a scan completed.
      if (ScanNumberCalculator.Calculate(FunctionHandler.CommandParameters13[StopCrossCounter].ValueAsInt))
      {
        QMin = QCalculator.QMin;
        QPlus = QCalculator.QPlus;
        QCalculator.ResetQ();

        OnQChanged(EventArgs.Empty);
      }
    }
    #endregion

    #region protected virtual methods
    private void OnQChanged(EventArgs e)
    {
      QChanged?.Invoke(this, e);
    }
    #endregion
  }
}
