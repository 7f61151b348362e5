namespace LanvaVan.Utils
{
    public enum SI_Prefix : short
    {
        /// <summary>
        /// Each value is the power of ten; for example k = 3 means 10^3.
        /// </summary>
        y = -24, z = -21, a = -18, f = -15, p = -12, n = -9, µ = -6, m = -3, c = -2, d = -1,
        /// <summary>
        /// Member _ stands for no prefix, a factor of 10^0.
        /// </summary>
        _ = 0,  // that is not an identifier, its a prefix-value!
        da = 1, h = 2, k = 3, M = 6, G = 9, T = 12, P = 15, E = 18, Z = 21, Y = 24
    }
}
