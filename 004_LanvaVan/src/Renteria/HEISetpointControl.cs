/*
 * Groups an HEI's setpoints into two collections, one per ActiveEI slot, and sums them into a
 * resulting setpoint, both in simulation and on the connected EEISetpointControl. _activeEI
 * selects which collection the HEISetpointCollection property, and so the sum, set and reset
 * members, use. Setting a total works by subtracting the other setpoints' contributions and giving
 * the remainder to one setpoint, the fast setpoint by default. Connecting builds an
 * HCalcSumProperty bound to the embedded sum property; CreateEmbeddedSetpoints needs that
 * connection because it registers each setpoint with the embedded control and its sum property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Text;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
    [Serializable]
    [TypeConverter(typeof(HEISetpointControlConverter))]
    public class HEISetpointControl : HEIObjectBase
    {
        #region Memebers
        /// <summary>
        /// Owning HEI; null only via the protected constructor, which makes GetRoleUri throw.
        /// </summary>
        private readonly HEI _parent;
        
        /// <summary>
        /// Sum of all setpoints values combined.
        /// </summary>
        private HCalcSumProperty _sumProperty;
        #endregion

        /// <summary>
        /// Starts as the enum's default, whose integer value 0 selects the first collection.
        /// </summary>
        private ActiveEI _activeEI;

        public void ActiveEIChanged(object sender, ModuleSelectEventArg selection)
        {
            // Any selection whose integer is not 0 or 1 makes HEISetpointCollection throw
            // ArgumentOutOfRangeException on its next use.
            _activeEI = selection.Selection;
        }

        public void SetActiveEI(ActiveEI index)
        {
            _activeEI = index;
        }

        #region Constructors

        protected HEISetpointControl()
            : this(null)
        {
            // cannot use this...
        }
        
        /// <summary>
        /// Indexed by the integer value of ActiveEI.
        /// </summary>
        private readonly List<HEISetpointCollection> m_HEISetpointCollection = new List<HEISetpointCollection>();

        internal HEISetpointControl(HEI parent)
        {
            _parent = parent;
            // Exactly two collections, matching IsSecondarySetpoint's use of indexes 0 and 1.
            for (int i = 0; i < 2; i++)
            {
                m_HEISetpointCollection.Add(new HEISetpointCollection(this));
            }
        }
        #endregion


        #region Simulated
        /// <summary>
        /// Resulting voltage on output of SetpointControl sum-ampl.
        /// </summary>
        [Description("Resulting voltage on output of SetpointControl sum-ampl.")]
        [Category("Value (Simulated)")]
        public double Simulated_ResultingSetpoint
        {
            get
            {
                double resulting = 0;
                // Sums only the active collection: contributions 1.0 and 0.5 give 1.5.
                foreach (HEISetpoint setpoint in HEISetpointCollection)
                {
                    resulting += setpoint.Simulated_ResultingSetPoint;
                }

                return resulting;
            }
            set
            {
                // Example: total 1.5, of which the fast setpoint gives 1.0, with a target of 2.0;
                // the others give 0.5, so the fast setpoint is set to 1.5. A collection without a
                // FastSetpoint entry throws NullReferenceException.
                double RequiredSetpoint = Simulated_SetResultingSetpoint(value);
                HEISetpointCollection[SystemSignal.FastSetpoint].Simulated_ResultingSetPoint = RequiredSetpoint;
            }
        }

        public double Simulated_SetResultingSetpoint(HEISetpoint setpointToUse, double requiredSetpointValue)
        {
            // If setpointToUse is not in the active collection, its value is still subtracted from
            // a sum that never included it.
            double otherValue = Simulated_ResultingSetpoint - setpointToUse.Simulated_ResultingSetPoint;
            return requiredSetpointValue - otherValue;
        }

        public double Simulated_SetResultingSetpoint(double RequiredSetpoint)
        {
            return Simulated_SetResultingSetpoint(HEISetpointCollection[SystemSignal.FastSetpoint], RequiredSetpoint);
        }

        public double Simulated_SetResultingSetpoint(SystemSignal setpoint, double RequiredSetpoint)
        {
            return Simulated_SetResultingSetpoint(HEISetpointCollection[setpoint], RequiredSetpoint);
        }
        #endregion

        #region Actual

        /// <summary>
        /// Actual resulting setpoint on output.
        /// </summary>
        [Description("Actual resulting setpoint on output.")]
        [Category("Value")]
        public double Actual_ResultingSetpoint
        {
            get
            {
                // Reads the embedded control's resulting setpoint on each access; nothing is
                // cached here.
                if (IsConnected)
                {
                    return EEISetpointControl.GetSetpoint();
                }
                throw new ApkExceptionNotConnected("HEISetpointControl");
            }
            set
            {
                Actual_SetResultingSetpoint(value);
            }
        }

        /// <summary>
        /// ConvertsActual_ResultingSetpoint
        /// </summary>
        public void Actual_SetResultingSetpoint(HEISetpoint useSetpoint, double requiredSetpoint)
        {
            // Only the active collection is checked.
            if (!HEISetpointCollection.Contains(useSetpoint)) 
                 throw new ApkException("Setpoint not used");

            // Both reads go to the embedded objects and throw when disconnected. Example: total
            // 3.0, this setpoint 1.0, required 4.0 gives others 2.0, so this setpoint is set to
            // 2.0.
            double otherValue = Actual_ResultingSetpoint - useSetpoint.SetPoint_Resulting;
            double setpointToUse = requiredSetpoint - otherValue;
            useSetpoint.SetPoint_Resulting = setpointToUse;
        }

        /// <summary>
        /// ConvertsActual_ResultingSetpoint
        /// </summary>
        public void Actual_SetResultingSetpoint(double RequiredSetpoint)
        {
            // Throws "Setpoint not used" when the active collection has no FastSetpoint entry,
            // since the lookup then returns null.
            Actual_SetResultingSetpoint(HEISetpointCollection[SystemSignal.FastSetpoint], RequiredSetpoint);
        }

        #endregion

        #region sumProperty

        public HCalcSumProperty SumProperty
        {
            get
            {
                // Null until ConnectWithEmbObject has run.
                return _sumProperty;
            }
        }
        #endregion

        #region Setpoints static and dynamic

        [Description("Dynamic input of the E.I.")]
        [Category("Setpoints")]
        public HEISetpoint SetpointDynamic
        {
            get
            {
                // Null when the active collection has no setpoint named FastSetpoint.
                return HEISetpointCollection[SystemSignal.FastSetpoint];
            }
        }

        [Description("Static/offset input of the E.I.")]
        [Category("Setpoints")]
        public HEISetpoint SetpointStatic
        {
            get
            {
                // Null when the active collection has no setpoint named OffsetSetpoint.
                return HEISetpointCollection[SystemSignal.OffsetSetpoint];
            }
        }
        #endregion


        public void ResetAllSetpoints()
        {
            foreach (HEISetpoint setpoint in HEISetpointCollection)
            {
                setpoint.Simulated_ActualSetPoint = 0;
                // the simulated setpoint gets it's actual value through the Resulting_Setpoint

                // the FRA-dedicated setpoint is set by the FRA-driver, see HEISimulated.ApplyFRASetpoints
                if (!(setpoint is HEISetpointFra))
                {
                    // The SetPoint_Actual setter needs a convertor and only forwards when
                    // connected.
                    setpoint.SetPoint_Actual = 0;
                }
            }
        }

        public void ResetAllActualSetpoints()
        {
            foreach (HEISetpoint setpoint in HEISetpointCollection)
            {
                // Unlike ResetAllSetpoints, this also zeroes FRA setpoints and leaves the
                // simulated values alone.
                setpoint.SetPoint_Actual = 0;
            }
        }
        public void ResetAllSimulatedSetpoints()
        {
            foreach (HEISetpoint setpoint in HEISetpointCollection)
            {
                setpoint.Simulated_ActualSetPoint = 0;
            }
        }

        public ECalcSumProperty ECalcSumProperty
        {
            get
            {
                // The check comes first because EEISetpointControl is only valid while connected.
                if (!IsConnected)
                {
                    throw new ApkExceptionEObjectNotConnected("HEISetpointControl.ECalcSumProperty");
                }
                return EEISetpointControl.ECalcSumProperty;
            }
        }



        #region Object stuff


        public EEISetpointControl EEISetpointControl
        {
            get
            {
                return (EEISetpointControl) EObjectBase;
            }
        }

        public int ConnectWithEmbObject(EEISetpointControl anEEISetpointControl)
        {
            return ConnectWithEmbObject(anEEISetpointControl, true);
        }
        public override int ConnectWithEmbObject(EObjectBase eObject)
        {
            // Requires an EEISetpointControl; any other type becomes null, which the Release in
            // the next overload dereferences.
            return ConnectWithEmbObject(eObject as EEISetpointControl);
        }

        public int ConnectWithEmbObject(EEISetpointControl anEEISetpointControl, bool connectToEmbeddedSetpoints)
        {
            // The base connect must come first, because ECalcSumProperty below throws unless
            // connected.
            int result = base.ConnectWithEmbObject(anEEISetpointControl);
            // Drops the caller's reference after connecting, the same pattern
            // HEISetpoint.CreateDacSetpoint uses.
            anEEISetpointControl.Release();
            _sumProperty = new HCalcSumProperty("SumSetpoint_calc");
            _sumProperty.Unit = "V";
            var emb = ECalcSumProperty;
            _sumProperty.ConnectWithEmbObject(emb);
            // Drops the reference obtained from the getter once the sum property has connected to
            // it.
            emb.Release();

            return result;
        }

        public override int CreateTheEmbObject(FunctionCallLayer fcl)
        {
            // Always throws; this control's embedded object is attached only through
            // ConnectWithEmbObject.
            throw new ApkException(String.Format("Cannot CreateTheEmbObject() in {0}", this));
        }

        internal void CreateEmbeddedSetpoints(FunctionCallLayer fcl)
        {
            ActiveEI activeEI = ActiveEI.PrimaryEI;
            // The ActiveEI passed for each collection starts at PrimaryEI and advances by one per
            // collection.
            foreach (HEISetpointCollection collection in m_HEISetpointCollection)
            {
                foreach (HEISetpoint setpoint in collection)
                {
                    HRawProperty rawProperty = setpoint.RawProperty;
                    // Setpoints lacking a RawProperty or its CalcProperty are skipped and get no
                    // embedded object.
                    if (rawProperty != null)
                    {
                        HCalcProperty calcProperty = rawProperty.CalcProperty;
                        if (calcProperty != null)
                        {
                            // Order matters: the DAC setpoint must exist before it receives the
                            // control data, is registered with the control under its name, and has
                            // its calc property added to the sum.
                            setpoint.CreateDacSetpoint(fcl);
                            setpoint.EEISetpoint.SetEEISetpointControlData(EEISetpointControl);
                            EEISetpointControl.AddSetpoint(setpoint.Handle, setpoint.Name, activeEI);
                            ECalcSumProperty.AddCalcProperty(calcProperty.ECalcProperty, activeEI);
                        }
                    }
                }
                activeEI++;
            }
        }
        #endregion

        #region Object Methods

        protected override void ReleaseSubComponents()
        {
            foreach (HEISetpointCollection collection in m_HEISetpointCollection)
            {
                foreach (HEISetpoint setpoint in collection)
                {
                    // Covers both collections; a setpoint added to both is visited once per
                    // collection.
                    setpoint.ReleaseConnection();
                }
            }
            base.ReleaseSubComponents();
        }
        #endregion

        #region Collections

        [Editor(typeof(SetPointCollectionEditor), typeof(UITypeEditor))]
        public HEISetpointCollection HEISetpointCollection
        {
            get
            {
                // The collection for the currently active EI; see _activeEI for the valid range.
                return m_HEISetpointCollection[(int)_activeEI];
            }
        }

        public HEISetpointCollection GetSetpointCollection(ActiveEI activeEI) 
        {
            return m_HEISetpointCollection[(int)activeEI];
        }

        public void Add(HEISetpoint aHEISetpoint)
        {
            foreach (HEISetpointCollection collection in m_HEISetpointCollection)
            {
                // The same instance goes into both collections.
                collection.Add(aHEISetpoint);
            }
        }

        public void Add(HEISetpoint aHEISetpoint, ActiveEI aSelection)
        {
            // AllEI is handled before the integer cast, so it never reaches the indexer.
            if (aSelection == ActiveEI.AllEI)
            {
                Add(aHEISetpoint);
                return;
            }
            m_HEISetpointCollection[(int)aSelection].Add(aHEISetpoint);
        }
        #endregion

        public bool IsSecondarySetpoint(HEISetpoint setpoint)
        {
            // True only for a setpoint held by the second collection and not the first.
            return !m_HEISetpointCollection[0].Contains(setpoint) &&
                m_HEISetpointCollection[1].Contains(setpoint);
        }

        public IEnumerable<HEISetpoint> CollectAllSetpoints()
        {
            // Deferred query: the first collection's items come first, and it is re-evaluated on
            // each enumeration.
            var query = m_HEISetpointCollection
                .SelectMany(coll => coll.OfType<HEISetpoint>())
                .Distinct(); // subton-specific SCP's become single entity
            return query;
        }

        protected override string GetRoleUri()
        {
            if (_parent == null)
            {
                throw new NullReferenceException("SetpointControl parent == null");
            }
            // Example: parent RoleUri "X" gives "X.SetpointControl".
            return String.Format("{0}.{1}", _parent.RoleUri, "SetpointControl");
        }

        public HEI Parent
        {
            get
            {
                return _parent;
            }
        }
    }

    /// <summary>
    /// Lets property grids expand the control and show it as a single line.
    /// </summary>
    public class HEISetpointControlConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context,
           Type destinationType)
        {
            if (destinationType == typeof(HEISetpointControl))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context,
           CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && (value is HEISetpointControl))
            {
                StringBuilder sb = new StringBuilder();
                HEISetpointControl setpointControl = (HEISetpointControl)value;
                if (setpointControl.IsConnected)
                {
                    // Formats with the current culture and reads the embedded value, for example
                    // "1.5 Volt".
                    sb.AppendFormat("{0} Volt", setpointControl.Actual_ResultingSetpoint);
                }
                else
                {
                    sb.AppendFormat("Not connected");
                }
                return sb.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

}
