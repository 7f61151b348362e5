/*
 * Abstract hard-sync function handler that defines three input command parameters and typed
 * properties over them. Abortable and AbortAfterTimeOut default to 0, and TimeLimit defaults to
 * 30. Each property reads and writes its parameter by the string key held in ParameterNames, so
 * the keys used in Add and in the indexers must stay identical. SetParent runs only after all
 * three parameters are added. Concrete subclasses supply the embedded object.
 */
using System;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Synchronization
{
  [Serializable]
  public abstract class FHHardSync : FunctionHandler
  {
    #region Constructor

    public FHHardSync()
    {
      // Subclasses overwrite these names in their own constructors, which run after this one.
      Name = ViewDataID = LocalizedText = "FHHardSync";

      CommandParameters13.Add(new CommandHParameter(ParameterNames.Abortable, "Abortable",
                                                    new HLongParameter(0),
                                                    IParameterDirection.In));
      CommandParameters13.Add(new CommandHParameter(ParameterNames.TimeLimit, "TimeLimit",
                                                    new HLongParameter(30),
                                                    IParameterDirection.In));
      CommandParameters13.Add(new CommandHParameter(ParameterNames.AbortAfterTimeOut, "AbortAfterTimeOut",
                                                    new HLongParameter(0),
                                                    IParameterDirection.In));
      CommandParameters13.SetParent(this);
    }

    #endregion

    #region Parameter Names

    /// <summary>
    /// These keys are both the names registered in the constructor and the indexer keys used by the
    /// properties; renaming one without the other makes the lookups fail to match.
    /// </summary>
    public class ParameterNames
    {
      public const string Abortable = "Abortable";
      public const string TimeLimit = "TimeLimit";
      public const string AbortAfterTimeOut = "AbortAfterTimeOut";
    }

    #endregion

    #region Properties

    [System.ComponentModel.TypeConverter(typeof(LanvaVan.Utils.BooleanTypeConverter))]
    public bool Abortable
    {
      get { return CommandParameters13[ParameterNames.Abortable].ValueAsBoolean; }
      set { CommandParameters13[ParameterNames.Abortable].Value = value; }
    }

    public int TimeLimit
    {
      get { return CommandParameters13[ParameterNames.TimeLimit].ValueAsInt; }
      set { CommandParameters13[ParameterNames.TimeLimit].Value = value; }
    }

    [System.ComponentModel.TypeConverter(typeof(LanvaVan.Utils.BooleanTypeConverter))]
    public bool AbortAfterTimeOut
    {
      get { return CommandParameters13[ParameterNames.AbortAfterTimeOut].ValueAsBoolean; }
      set { CommandParameters13[ParameterNames.AbortAfterTimeOut].Value = value; }
    }

    #endregion
  }
}
