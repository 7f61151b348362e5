/*
 * Serializable snapshots of a Scangen's settings. The constructor that takes a Scangen copies its
 * properties into public fields, and RestoreSettings writes them back onto a Scangen. The
 * subclasses add the scan range, and for Scangen250 also the zero-crossing count and termination
 * mode. Each subclass writes its own fields before calling the base restore.
 */
using System;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
    [Serializable]
    public abstract class ScangenBaseStoreObject
    {
        /// <summary>
        /// Set only by the constructor; RestoreSettings does not use it.
        /// </summary>
        private string name = "";
        public Scangen.ScangenDirectionForced directionForced;
        public Boolean holdModeForced;
        public UInt16 upperLimit;
        public UInt16 lowerLimit;
        public UInt16 nrVerticesLoad;
        public Boolean outputSignal;
        public UInt16 downSlope;
        public UInt16 upSlope;
        
        /// <summary>
        /// Leaves every field at its type's default value.
        /// </summary>
        public ScangenBaseStoreObject()
        {
        }
        public ScangenBaseStoreObject(string name, Scangen scangen)
        {
            this.name = name;
            this.holdModeForced = scangen.HoldModeForced;
            this.lowerLimit = scangen.LowerLimit;
            this.upperLimit = scangen.UpperLimit;
            this.nrVerticesLoad = scangen.NrVerticesLoad;
            this.outputSignal = scangen.OutputSignal;
            this.downSlope = scangen.DownSlope; 
            this.upSlope = scangen.UpSlope;
        }

        public virtual void RestoreSettings(Scangen scangen)
        {
            // Restore writes the upper limit before the lower one, the reverse of the order in
            // which they were captured.
            scangen.HoldModeForced = this.holdModeForced;
            scangen.UpperLimit = this.upperLimit;
            scangen.LowerLimit = this.lowerLimit;
            scangen.NrVerticesLoad = this.nrVerticesLoad;
            scangen.OutputSignal = this.outputSignal;
       
            scangen.UpSlope = this.upSlope;
            scangen.DownSlope = this.downSlope;

        }

    }

    [Serializable]
    public class ScangenStoreObject : ScangenBaseStoreObject
    {
        public Scangen.ScangenRange scanRange;

        public ScangenStoreObject()
        {
        }
        public ScangenStoreObject(Scangen scangen)
            : base("Scangen", scangen)
        {
            // The range is the only field this subclass adds to the shared settings.
            this.scanRange = scangen.ScanRange;
        }

        public override void RestoreSettings(Scangen scangen)
        {
            // The range is restored before the shared settings.
            scangen.ScanRange = this.scanRange;
            base.RestoreSettings(scangen);
        }
    }

    [Serializable]
    public class Scangen250StoreObject : ScangenBaseStoreObject
    {
        public Scangen250.ScangenRange250 scanRange;
        public UInt16 nrZeroCrossingsLoad;
        public Scangen250.TerminationMode scanTerminationMode;
        
        public Scangen250StoreObject()
        {
        }
        /// <summary>
        /// Passes the name Scangen250 to the base constructor.
        /// </summary>
        public Scangen250StoreObject(Scangen250 scangen)
            : base("Scangen250", scangen)
        {
            this.scanRange = scangen.ScanRange;
            this.nrZeroCrossingsLoad = scangen.NrZeroCrossingsLoad;
            this.scanTerminationMode = scangen.ScanTerminationMode;
        }
        public override void RestoreSettings(Scangen scangen)
        {
            // The cast throws InvalidCastException if a plain Scangen is passed.
            Scangen250 sg250 = (Scangen250)scangen;
            sg250.ScanRange = scanRange;
            sg250.NrZeroCrossingsLoad = nrZeroCrossingsLoad;
            sg250.ScanTerminationMode = scanTerminationMode;
            base.RestoreSettings(scangen);
        }
    }
}
