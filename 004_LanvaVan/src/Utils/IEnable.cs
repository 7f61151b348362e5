namespace LanvaVan.Utils
{
    public interface IEnable
    {
         #region Public methods and properties

        /// <summary>
        /// Enable a software object that uses this interface
        /// </summary>
        bool Enabled { get; set; }

         #endregion
    }
}
