namespace LanvaVan.Maths.LinearAlgebra
{
    using System;

    /// <summary>Thrown when a system of equations is solved with a singular (or rank deficient) matrix.</summary>
    [Serializable]
    public class SingularMatrixException : Exception
    {
        public SingularMatrixException()
            : base("Matrix is singular.")
        {
        }
    }
}
