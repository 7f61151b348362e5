/*
 * Models one setpoint register of an electrochemical interface. When connected, it forwards
 * actual, resulting and future values to its embedded EEISetpoint; when not, it keeps simulated
 * values computed locally through an IRawDataConvert. Actual and resulting values are linked by
 * the divide factor: resulting = actual / DividefactorForResulting. The simulation helpers ask the
 * owning HEISetpointControl how much this setpoint must contribute to reach a total, add the
 * parent HEI's simulated reference potential, scale back to the actual domain and compare with the
 * convertor's limits. EISetpointDescriptor and HEISetpointGetSetFutureValue expose FutureValue as
 * a named value whose limits come from the setpoint's minimum and maximum contribution.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Host-side setpoint; its owning control is whatever PropertyProvider is set to, normally by
    /// HEISetpointCollection.Add.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableNullObjectConverter))]
    public class HEISetpoint : HProperty, IGetSetValueDescriptor
    {
        internal enum OffsetRoleEnum
        {
            Not,
            Fixed,
            Free
        }

        /// <summary>
        /// Raw convertor form of the last value assigned to SetPoint_Actual, updated whether or not
        /// the setpoint is connected.
        /// </summary>
        private int m_RawSetpointValue;

        /// <summary>
        /// Raw counterpart of _simulatedSetpointValue; the setters of Simulated_RawSetpoint and
        /// Simulated_ActualSetPoint keep the two in step.
        /// </summary>
        private int m_SimulatedRawSetpointValue;

        /// <summary>
        /// Simulated actual output voltage. When a convertor exists it holds only values that
        /// survived a real-to-raw-to-real round trip.
        /// </summary>
        private double _simulatedSetpointValue;

        /// <summary>
        /// Divides an actual value to give its resulting contribution and multiplies a contribution
        /// to give the actual value; with factor 2, actual 4 V is a 2 V contribution.
        /// </summary>
        private double _dividefactorForResulting;

        /// <summary>
        /// The convertor is not serialized and is readonly, so instances from the deserialization
        /// or parameterless constructors keep it null, and members that call it unchecked need a
        /// convertor-built instance.
        /// </summary>
        [NonSerialized]
        private readonly IRawDataConvert _setpointConvertor;

        /// <summary>
        /// Must be set, together with its CalcProperty, before CreateDacSetpoint or
        /// ReleaseSubComponents run, since both dereference it.
        /// </summary>
        private HRawProperty _rawProperty;

        /// <summary>
        /// Cache of the future value; while connected, each read refreshes it from the embedded
        /// setpoint.
        /// </summary>
        private double _futureValue;

        private OffsetRoleEnum _offsetRole;

        private string _unit = string.Empty;

        /// <summary>
        /// Passes a null convertor and a divide factor of 0, so conversions and limits are not
        /// usable on such an instance until the factor is set; the convertor cannot be set later.
        /// </summary>
        protected HEISetpoint() : this("", 0, null, "")
        {
            // can only use this if Serialize()
        }

        /// <summary>
        /// Assigns through the properties, so Name, DividefactorForResulting and Unit take the same
        /// path as later edits.
        /// </summary>
        internal HEISetpoint(string name, double dividefactorForResulting, IRawDataConvert setpointConvertor, string unit)
        {
            Name = name;
            DividefactorForResulting = dividefactorForResulting;
            _setpointConvertor = setpointConvertor;
            Unit = unit;
        }

        /// <summary>
        /// Only the base constructor reads the serialization info; this class's own fields keep
        /// their defaults here.
        /// </summary>
        protected HEISetpoint(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // can only use this if Serialize()
        }

        /// <summary>
        /// Data specific for this setpoint
        /// </summary>
        public HRawProperty RawProperty
        {
            get
            {
                return _rawProperty;
            }

            set
            {
                _rawProperty = value;
            }
        }

        
        /// <summary>
        /// Get or set the unit for the calculated property.
        /// </summary>
        [Description("Get or set the unit for the calculated property.")]
        [Category("Configuration")]
        public string Unit
        {
            get
            {
                return _unit;
            }

            set
            {
                _unit = value;
            }
        }

        public HEISetpointControl HEISetpointControl
        {
            get
            {
                // Null when the provider is not an HEISetpointControl, for example before the
                // setpoint is added to a collection.
                return PropertyProvider as HEISetpointControl;
            }
        }

        public HEI HEI
        {
            get
            {
                // Throws NullReferenceException when the setpoint has no owning control.
                return HEISetpointControl.Parent;
            }
        }

        public EEISetpoint EEISetpoint
        {
            get
            {
                // Direct cast of the base embedded object, so it throws if that object is of
                // another type.
                return (EEISetpoint)EObjectBase;
            }
        }

        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            // Builds an embedded setpoint by name; CreateDacSetpoint is the alternative path that
            // binds it to raw and calc properties.
            return new EEISetpoint(Name, fcl);
        }

        /// <summary>
        /// Ensures the embedded raw and calc objects exist (create or add a reference), then has
        /// the factory create a DAC setpoint bound to the module handle and both objects. The
        /// returned handle is wrapped and connected, and the local wrapper reference is dropped
        /// right after, so its lifetime then rests on the reference held by the connection.
        /// </summary>
        internal void CreateDacSetpoint(FunctionCallLayer fcl)
        {
            RawProperty.CreateOrAddRefEmbObject(true, fcl);
            RawProperty.CalcProperty.CreateOrAddRefEmbObject(true, fcl);
            int emb = EObjectFactory.CreateDacSetpoint(RawProperty.HRenteriaModule.Handle,
                                                                  RawProperty.ERawProperty,
                                                                  RawProperty.CalcProperty.ECalcProperty,
                                                                  fcl);

            EEISetpoint eSetpoint = new EEISetpoint(emb, fcl);
            ConnectWithEmbObject(eSetpoint);
            eSetpoint.Release();
        }

        protected override void ReleaseSubComponents()
        {
            // Releases calc, then raw, then the base: the reverse of the order in which
            // CreateDacSetpoint brings them up.
            RawProperty.CalcProperty.ReleaseConnection();
            RawProperty.ReleaseConnection();
            base.ReleaseSubComponents();
        }

        /// <summary>
        /// Actual voltage on the output of the Setpoint.
        /// </summary>
        [Description("Actual voltage on the output of the Setpoint.")]
        [Category("Value")]
        public override double GetValue2()
        {
            // Reads the connected value, so it throws ApkExceptionNotConnected when disconnected.
            return SetPoint_Actual;
        }

        /// <summary>
        /// Actual voltage on the output of the Setpoint.
        /// </summary>
        [Description("Actual voltage on the output of the Setpoint.")]
        [Category("Value")]
        [Editor("LanvaVan.Renteria.Forms.TrackbarValueDropDownEditor", typeof(UITypeEditor))]
        public virtual double SetPoint_Actual
        {
            get
            {
                // There is no fallback to the simulated value; a disconnected read throws.
                if (IsConnected)
                {
                    return EEISetpoint.SetpointActual;
                }
                throw new ApkExceptionNotConnected();
            }
            set
            {
                // Computed before the connection check and needs a non-null convertor; the int
                // cast truncates toward zero. When disconnected, only this raw field changes.
                m_RawSetpointValue = (int)_setpointConvertor.RealToRawDataValue(value);
                if (IsConnected)
                {
                    EEISetpoint.SetpointActual = value;
                }
            }
        }

        /// <summary>
        /// Resulting voltage on input of SetpointControl sum-ampl.
        /// </summary>
        [Description("Resulting voltage on input of SetpointControl sum-ampl.")]
        [Category("Value")]
        public virtual double SetPoint_Resulting
        {
            get
            {
                if (IsConnected)
                {
                    return EEISetpoint.SetpointResulting;
                }
                throw new ApkExceptionNotConnected("HEISetpoint");
            }
            set
            {
                // A disconnected assignment is dropped; nothing is kept locally.
                if (IsConnected)
                {
                    EEISetpoint.SetpointResulting = value;
                }
            }
        }

        /// <summary>
        /// Divide factor of SetpointControl.
        /// </summary>
        [Description("Divide factor of SetpointControl.")]
        [Category("Value")]
        public double DividefactorForResulting
        {
            get
            {
                return _dividefactorForResulting;
            }

            set
            {
                _dividefactorForResulting = value;
            }
        }


        /// <summary>
        /// RawValue on output.
        /// </summary>
        [Description("RawValue on output.")]
        [Category("Value (Simulated)")]
        public int Simulated_RawSetpoint
        {
            get
            {
                return m_SimulatedRawSetpointValue;
            }
            set
            {
                m_SimulatedRawSetpointValue = value;
                // Needs a non-null convertor; the real value is always derived from the raw one,
                // never stored independently.
                _simulatedSetpointValue = _setpointConvertor.RawDataToRealValue(m_SimulatedRawSetpointValue);
            }
        }

        /// <summary>
        /// Actual voltage on output.
        /// </summary>
        [Description("Actual voltage on output.")]
        [Category("Value (Simulated)")]
        public virtual double Simulated_ActualSetPoint
        {
            get
            {
                return _simulatedSetpointValue;
            }
            set
            {
                // Stored first so that, without a convertor, the value is kept unchanged and the
                // raw field is left as it was.
                _simulatedSetpointValue = value;
                if (_setpointConvertor != null)
                {
                    // The round trip through the truncated raw value snaps the simulated value to
                    // a step the register can hold.
                    m_SimulatedRawSetpointValue = (int)_setpointConvertor.RealToRawDataValue(value);
                    _simulatedSetpointValue = _setpointConvertor.RawDataToRealValue(m_SimulatedRawSetpointValue);
                }
            }
        }

        /// <summary>
        /// Resulting voltage on input of SetpointControl sum-ampl.
        /// </summary>
        [Description("Resulting voltage on input of SetpointControl sum-ampl.")]
        [Category("Value (Simulated)")]
        public double Simulated_ResultingSetPoint
        {
            get
            {
                // Example: actual 3.0 with factor 1.5 gives a contribution of 2.0; a factor of 0
                // yields infinity or NaN rather than an exception.
                return Simulated_ActualSetPoint / _dividefactorForResulting;
            }
            set
            {
                // Goes through Simulated_ActualSetPoint, so the stored value is snapped and
                // reading this property back may differ slightly from what was assigned.
                Simulated_ActualSetPoint = value * _dividefactorForResulting;
            }
        }

        public virtual double Max_ActualSetpointValue
        {
            get
            {
                return Convert.ToDouble(_setpointConvertor.MaximumReal);
            }
        }
        public double Max_SetpointContribution
        {
            get
            {
                // Both limits are converted and the larger taken because a negative divide factor
                // swaps their order: limits 0..10 with factor -2 give contributions -5 and 0, so
                // the maximum is 0.
                return
                Math.Max(
                    FromActualSetpointValueToSetpointContribution(Max_ActualSetpointValue),
                    FromActualSetpointValueToSetpointContribution(Min_ActualSetpointValue)
                    );
            }
        }
        public double Min_SetpointContribution
        {
            get
            {
                // Same example as the maximum: limits 0..10 with factor -2 give a minimum
                // contribution of -5.
                return
                Math.Min(
                    FromActualSetpointValueToSetpointContribution(Max_ActualSetpointValue),
                    FromActualSetpointValueToSetpointContribution(Min_ActualSetpointValue)
                    );
            }
        }

        double FromActualSetpointValueToSetpointContribution(double actualSetpointValue)
        {
            return
            actualSetpointValue / DividefactorForResulting;
        }

        /// <summary>
        /// Inverse of FromActualSetpointValueToSetpointContribution: a contribution of 2 with
        /// factor 1.5 gives actual 3.
        /// </summary>
        double FromSetpointContributionToActualSetpointValue(double setpointContribution)
        {
            return
            setpointContribution * DividefactorForResulting;
        }

        public virtual double Min_ActualSetpointValue
        {
            get
            {
                return Convert.ToDouble(_setpointConvertor.MinimumReal);
            }
        }

        /// <summary>
        /// Can we apply resultingValue without fail? My questions: is it Simulated or Actual?!!!
        /// </summary>
        public bool CanApplyResultingValue(double resultingValue)
        {
            // Uses only simulated values; connection state is not consulted. Example: other
            // setpoints sum to 1.0 and 3.0 is required, so this one must contribute 2.0; reference
            // potential 0.5 gives 2.5, factor 2 gives 5.0, which passes for limits -10..10.
            HEISetpointControl spc = HEISetpointControl;
            HEI hei = spc.Parent;
            // The reference potential is added after the needed contribution is computed. The
            // result is scaled by the divide factor to compare against the output limits.
            double resulting = HEISetpointControl.Simulated_SetResultingSetpoint(this, resultingValue);
            resulting += hei.Simulated_ReferencePotential;

            resulting *= _dividefactorForResulting;
            // Both limits are inclusive.
            return resulting >= Min_ActualSetpointValue && resulting <= Max_ActualSetpointValue;
        }

        /// <summary>
        /// Is the resultingValue in percentage detected in the EI-cel (simulated). Simulated are the correct values, so simulate them first.
        /// </summary>
        /// <returns>The value difference in percentage. Zero if not different</returns>
        public double DifferenceInPercentageWithNearestPossibleValue(double resultingValue)
        {
            if (resultingValue.Equals(0))
            {
                // An exact zero returns 0 before the division below, so a zero request never
                // divides by zero.
                return 0;
            }
            double difference = DifferenceWithNearestPossibleValue(resultingValue);
            
            // Example: an absolute difference of 0.2 against a request of 4 gives 5 percent. A
            // negative request yields a negative percentage.
            return 100 * difference / resultingValue;
        }

        /// <summary>
        /// Is the resultingValue in absolute value detected in the EI-cel (simulated). Simulated are the correct values, so simulate them first.
        /// </summary>
        /// <returns>The value difference. Zero if not different</returns>
        public double DifferenceWithNearestPossibleValue(double resultingValue)
        {

            // Uses the same pipeline as CanApplyResultingValue, then measures how far the
            // actual-domain value lies outside the limits.
            double real_resulting = HEISetpointControl.Simulated_SetResultingSetpoint(this, resultingValue);

            HEI hei = HEISetpointControl.Parent;
            // Here the reference potential is added after the needed contribution is computed, as
            // in CanApplyResultingValue.
            real_resulting += hei.Simulated_ReferencePotential;
            real_resulting *= _dividefactorForResulting;
            // Stays 0 when the value is within the limits, including exactly on a limit.
            double difference = 0;
            if (real_resulting < Min_ActualSetpointValue)
            {
                difference = Min_ActualSetpointValue - real_resulting;
            }
            else if (real_resulting > Max_ActualSetpointValue)
            {
                difference = real_resulting - Max_ActualSetpointValue;
            }
            // Converts the overshoot back to the resulting domain: actual 12 against max 10 with
            // factor 2 gives 2, returned as 1.0.
            return difference / _dividefactorForResulting;
        }

        /// <summary>
        /// set Simulated_ActualSetpoint to avalue within the limits. Return the new round Simulated_ResultingSetpoint.
        /// </summary>
        public double RoundToNearestPossibleValue(double resultingValue)
        {
            // Only an out-of-range request changes the setpoint. A request within the limits
            // leaves Simulated_ActualSetPoint as it was.
            double real_resulting = HEISetpointControl.Simulated_SetResultingSetpoint(this, resultingValue);

            HEI hei = HEISetpointControl.Parent;
            real_resulting += hei.Simulated_ReferencePotential;
            real_resulting *= _dividefactorForResulting;
            if (real_resulting < Min_ActualSetpointValue)
            {
                // Subtracting the reference potential in actual units means that adding it back
                // lands exactly on the limit: min -10, reference 0.5, factor 2 gives actual -11.
                Simulated_ActualSetPoint = Min_ActualSetpointValue - hei.Simulated_ReferencePotential * _dividefactorForResulting;
            }
            else if (real_resulting > Max_ActualSetpointValue)
            {
                // Example: max 10, reference 0.5, factor 2 sets actual 9, which is a contribution
                // of 4.5.
                Simulated_ActualSetPoint = Max_ActualSetpointValue - hei.Simulated_ReferencePotential * _dividefactorForResulting;
            }

            // Returns the control's total over its active collection, not just this setpoint's
            // contribution.
            return HEISetpointControl.Simulated_ResultingSetpoint;
        }

        public IRawDataConvert SetpointConvertor
        {
            get
            {
                return _setpointConvertor;
            }
        }

        public override string ToString()
        {
            return String.Format("HEISetpoint({0})", Name);
        }

        protected override string GetRoleUri()
        {
            if (PropertyProvider != null)
            {
                // add an extra "#2" if this is a setpoint in the secondary setpointcontrol
                string suffix = String.Empty;
                // IsSecondarySetpoint is true only for setpoints held by the second collection
                // alone; a setpoint shared by both collections gets no suffix.
                if (HEISetpointControl!=null &&
                    HEISetpointControl.IsSecondarySetpoint(this))
                {
                    suffix = "#2"; // indicate that this setpoint is in the secondary setpointcontrol. This setpoint will be removed from the HEI-statemachine.
                }
                // Example: provider RoleUri "X.SetpointControl" and name "FastSetpoint" give
                // "X.SetpointControl.Setpoint.FastSetpoint", plus "#2" when secondary.
                return String.Format("{0}.{1}.{2}{3}", PropertyProvider.RoleUri, "Setpoint", Name, suffix);
            }
            else
            {
                // Without a provider the URI has no prefix, for example "Setpoint.FastSetpoint".
                return String.Format("{0}.{1}", "Setpoint", Name);
            }
        }

        #region Delta signal stuff

        public double FutureValue
        {
            get
            {
                if (IsConnected)
                {
                    _futureValue = EEISetpoint.FutureValue;
                }
                return _futureValue;

            }
            set
            {
                _futureValue = value;
                // Cached before forwarding, so the value survives while disconnected and is
                // returned by reads until a connection exists.
                if (IsConnected)
                {
                    EEISetpoint.FutureValue = _futureValue;
                }
            }
        }

        internal OffsetRoleEnum OffsetRole
        {
            get
            {
                return _offsetRole;
            }

            set
            {
                _offsetRole = value;
            }
        }

        #endregion

        #region IGetSetValueDescriptor Members

        public virtual GetSetValueDescriptor GetGetSetValueDescriptor()
        {
            // A new descriptor is built on every call, bound to this setpoint.
            return new EISetpointDescriptor(this);
        }

        
        #endregion

        /// <summary>
        /// Adds a single value, FutureSetpointContribution with id 1, to the values the base
        /// descriptor supplies.
        /// </summary>
        public class EISetpointDescriptor : GetSetValueDescriptor
        {
            private const int FutureSetpointContributionId = 1;

            public class ValueNames
            {
                public const string FutureSetpointContribution = "FutureSetpointContribution";

                internal static List<string> GetSupportValueNames()
                {
                    return
                        new List<string>()
                            {
                                FutureSetpointContribution
                            };
                }
            }

            public EISetpointDescriptor(HEISetpoint eiSetpoint)
                : base(eiSetpoint)
            {
            }

            private HEISetpoint HEISetpoint
            {
                get
                {
                    return Target as HEISetpoint;
                }
            }
            public override GetSetValues GetSetValues()
            {
                GetSetValues values = base.GetSetValues();
                // Starts at 0; the value object reaches the setpoint through its Target.
                values.Add(new HEISetpointGetSetFutureValue(HEISetpoint, FutureSetpointContributionId, ValueNames.FutureSetpointContribution, 0));
                return values;
            }

            public override int GetValueID(string name)
            {
                // String equality here is ordinal and case-sensitive; any other name gives -1.
                if (name == ValueNames.FutureSetpointContribution)
                    return FutureSetpointContributionId;
                return -1;
            }

            public override List<string> GetSupportValueNames()
            {
                return ValueNames.GetSupportValueNames();
            }
        }
    }

    [Serializable]
    public class HEISetpointGetSetFutureValue : GetSetValueDouble, LanvaVan.Utils.IValueLimitsSupport
    {
        internal HEISetpointGetSetFutureValue(HEISetpoint target, int valueId, string name, double value)
            : base(target, valueId, name, value)
        {
        }

        private HEISetpoint HEISetpoint
        {
            get
            {
                return Target as HEISetpoint;
            }
        }

        #region IValueLimitsSupport Members

        public ValueLimits GetValueLimits()
        {
            // A fresh limits object on each call; it reads the setpoint's limits on every access,
            // so they follow later changes to the convertor or divide factor.
            return new HEISetpointLimits(HEISetpoint);
        }
        protected override EmbValue ConvertFrom(double value)
        {
            // Passes straight to the base, with no scaling between this value and the embedded
            // one.
            return base.ConvertFrom(value);
        }
        protected override double ConvertTo(EmbValue e)
        {
            return base.ConvertTo(e);
        }

        /// <summary>
        /// Read-only limits in the contribution domain, taken from Min_SetpointContribution and
        /// Max_SetpointContribution.
        /// </summary>
        public class HEISetpointLimits : ValueLimits<double>
        {
            HEISetpoint _eiSetpoint;
            public HEISetpointLimits(HEISetpoint target)
            {
                HEISetpoint = target;
            }

            HEISetpoint HEISetpoint
            {
                get
                {
                    return _eiSetpoint;
                }
                set
                {
                    _eiSetpoint = value;
                }
            }
            public override double MaximumT
            {
                get
                {
                    return HEISetpoint.Max_SetpointContribution;
                }
                set
                {
                    throw new NotSupportedException("HEISetpointLimits.MaximumT");
                }
            }

            public override double MinimumT
            {
                get
                {
                    return HEISetpoint.Min_SetpointContribution;
                }
                set
                {
                    throw new NotSupportedException("HEISetpointLimits.MaximumT");
                }
            }

            public override bool SupportsValue(double value)
            {
                // Both bounds are inclusive; the base check runs only after the value lies within
                // them.
                if (value > MaximumT)
                    return false;
                if (value < MinimumT)
                    return false;
                return base.SupportsValue(value);
            }

            public double FixValue(double value, double percentageAllowed)
            {
                return ValueLimits<double>.FixValue(this, value, percentageAllowed);
            }
        }
        #endregion
    }
}
