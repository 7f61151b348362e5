namespace LanvaVan.Maths.Fourier
{
    /// <summary>
    /// Indicates if it concerns a complex fouriertransform.
    /// </summary>
    public enum FourierDirection
    {
        /// <summary>
        /// Forward 
        /// </summary>
        Forward = 1,
        /// <summary>
        /// Backward = Reverse Transform
        /// </summary>
        Backward = -1
    }
}
