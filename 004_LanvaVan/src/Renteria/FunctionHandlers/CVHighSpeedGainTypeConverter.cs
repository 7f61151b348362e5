
namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// TypeConverter to use a custom list of HighspeedGains supported
    /// in conjunction with LinearScan or CyclicVoltammetry.
    /// </summary>
    /// <seealso cref="HighspeedGainTypeConverter"/>
    internal class CVHighSpeedGainTypeConverter : HighspeedGainTypeConverter
    {
        /// <summary>
        /// Determines if the specified object with context is supported or not.
        /// </summary>
        /// <param name="instance">The instance of the object to check to supported.</param>
        /// <returns>True if context is supported and False otherwise.</returns>
        protected override bool SupportContextInstance(object instance)
        {
            // CVLinearScanAdcHs is accepted here and every other instance is left to the base
            // converter's rules.
            if (instance is CVLinearScanAdcHs)
                return true;
            else
                return base.SupportContextInstance(instance);
        }

        protected override object GetHighSpeedAdc(object instance)
        {
            // This hands the scan's own fast converter to the base class, which uses it to build
            // the gain list.
            if (instance is CVLinearScanAdcHs)
                return ((CVLinearScanAdcHs)instance).HighSpeedAdc;
            else
                return base.GetHighSpeedAdc(instance);
        }
    }
}
