/*
 * Evaluates a current property as a function of x, using a current range and an ECD flag stored on
 * the instance, so the same input converts differently depending on range and mode. The
 * constructor seeds both values. OnSample, called when a snapshot is taken, re-reads them from the
 * underlying property's hardware get-set values. Value always uses whatever was stored last, so
 * results before the first sample reflect the constructor arguments.
 */
using System;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    [Serializable]
    public class CurrentPropertyFunction : PropertyFunction, IASnapshot
    {
        private CurrentRange _currentRange = CurrentRange.CR19_1pA;
        private bool _ecdOn;

        public CurrentPropertyFunction(HCalcCurrentProperty currProperty, CurrentRange cr, bool ecdOn)
            : base(currProperty)
        {
            CurrentRange = cr;
            EcdOn = ecdOn;
        }

        public HCalcCurrentProperty HCalcCurrentProperty
        {
            // This is null when the wrapped property is not an HCalcCurrentProperty, and then
            // Value and sampling fail.
            get { return HProperty as HCalcCurrentProperty; }
        }

        public CurrentRange CurrentRange
        {
            get { return _currentRange; }
            private set { _currentRange = value; }
        }

        public bool EcdOn
        {
            get { return _ecdOn; }
            private set { _ecdOn = value; }
        }

        #region implementing abstract PropertyFunction members

        public override double Value(double x)
        {
            // Unlike the base lookup, the stored range and ECD flag select the conversion, not x
            // alone; the inherited Values method reaches this override too.
            return HCalcCurrentProperty.GetValue(x, CurrentRange, EcdOn);
        }
        #endregion

        #region sampling PropertyFunction parameters from Renteria
        private void SampleCurrentRangeAndEcd()
        {
            GetSetValue<CurrentRange> cr_GSV = this.HCalcCurrentProperty.HRawPropertyAdc164GetValue.GetSetValueObject
                                                   as GetSetValue<CurrentRange>;
            // Both connection checks run before any read, so a failure leaves CurrentRange and
            // EcdOn unchanged.
            if(!cr_GSV.IsConnected)
                throw new ImpedanceException("CurrentPropertyFunction" +
                                             " - GetSetValue<CurrentRange> not connected");

            GetSetValue<OperationMode> ecd_GSV = this.HCalcCurrentProperty.HRawPropertyAdc164GetValue.GetSetValueEcdMode
                                                     as GetSetValue<OperationMode>;

            // no ecd-gsv -> set EcdOn to false
            if(ecd_GSV != null && !ecd_GSV.IsConnected)
                throw new ImpedanceException("CurrentPropertyFunction" +
                                             " - GetSetValue<Mode> not connected");


            cr_GSV.Execute_GetValue();
            CurrentRange = cr_GSV.ValueT;

            // no ecd-gsv -> set EcdOn to false
            if(ecd_GSV != null)
            {
                ecd_GSV.Execute_GetValue();
                // Only Mode_ECD turns the flag on; any other operation mode clears it.
                EcdOn = ecd_GSV.ValueT == OperationMode.Mode_ECD;
            }
            else
                EcdOn = false;
        }
        #endregion

        #region - IASnapshot interface -
        public void OnSample(ImpedanceAnalyzer ia, ImpedanceCalculation snapshot)
        {
            SampleCurrentRangeAndEcd();
        }
        #endregion
    }
}
