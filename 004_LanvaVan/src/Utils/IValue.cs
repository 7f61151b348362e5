namespace LanvaVan.Utils
{
    public interface IValue
    {
        /// <summary>
        /// Gives the object's value as a double, for use in calculations.
        /// </summary>
        double ToDouble();
    }
}
