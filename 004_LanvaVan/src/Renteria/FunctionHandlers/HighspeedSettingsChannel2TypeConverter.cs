
namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// TypeConverter to use a custom list of Channel2HighspeedSettings items supported
    /// in conjunction with LinearScan or CyclicVoltammetry.
    /// </summary>
    internal class HighspeedSettingsChannel2TypeConverter : HighspeedChannel2TypeConverter
    {
        /// <summary>
        /// Determines if the specified object with context is supported or not.
        /// </summary>
        /// <param name="instance">The instance of the object to check to supported.</param>
        /// <returns>True if context is supported and False otherwise.</returns>
        protected override bool SupportContextInstance(object instance)
        {
            // CVLinearScanAdcHs is accepted here and any other instance is left to the base
            // converter, so the standard contexts keep working.
            if (instance is CVLinearScanAdcHs)
                return true;
            else
                return base.SupportContextInstance(instance);
        }

        public override System.Type GetHighSpeedAdcType(object instance)
        {
            if (instance is CVLinearScanAdcHs)
            {
                // HAdc10M maps to Adc10M and any other non-null fast converter maps to Adc750. A
                // null converter falls through to the base implementation.
                if (((CVLinearScanAdcHs)instance).HighSpeedAdc is HAdc10M)
                    return typeof(Adc10M);
                else if (((CVLinearScanAdcHs)instance).HighSpeedAdc != null)
                    return typeof(Adc750);
            }
            return base.GetHighSpeedAdcType(instance);
        }
    }
}
