/*
 * Concrete hard-sync handler whose embedded side is an EFHHardSyncSystat created on the given
 * function call layer. It also provides a SimFHHardSyncSystat for simulation. Its parameters and
 * names come from FHHardSync, with its own names set afterward.
 */
using System;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FunctionHandlers;

namespace LanvaVan.Renteria.Synchronization
{
  [Serializable]
  public class FHHardSyncSystat : FHHardSync, LanvaVan.Utils.Sequencer.Simulation.ISimulatable
  {
    #region Constructor

    public FHHardSyncSystat()
    {
      Name = ViewDataID = LocalizedText = "FHHardSyncSystat";
    }

    #endregion

    #region Protected Methods

    protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
    {
      return new EFHHardSyncSystat(fcl);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Each call returns a new simulator bound to this handler.
    /// </summary>
    public LanvaVan.Utils.Sequencer.Simulation.SimulatorBase GetSimulator()
    {
      return new LanvaVan.Renteria.Simulation.SimFHHardSyncSystat(this);
    }

    #endregion
  }
}
