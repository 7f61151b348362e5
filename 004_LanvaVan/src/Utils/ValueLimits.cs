namespace LanvaVan.Utils
{
    /// <summary>
    /// The limits on the values of one setting, of whatever type; see <see cref="ValueLimits{T}"/>.
    /// </summary>
    public abstract class ValueLimits
    {
        /// <summary>
        /// Says whether value is allowed by these limits.
        /// </summary>
        public abstract bool SupportsValue(object value);
    }
}
