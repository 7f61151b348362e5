namespace LanvaVan.Maths.Functions
{
    /// <summary>
    /// A function y = f(x) that can also give x for a given y.
    /// </summary>
    public interface IFunctionReverse<Tin, Tout>
    {
        /// <summary>
        /// The input x for which the function gives y.
        /// </summary>
        Tin Reverse(Tout y);
    }
}
