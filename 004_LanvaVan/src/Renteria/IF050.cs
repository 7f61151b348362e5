namespace LanvaVan.Renteria
{
    /// <summary>
    /// Protocol of the USB interface IF050 (high-speed USB, IF040 registers).
    /// </summary>
    public class IF050 : IF040
    {
        public IF050(DriverIO driver)
            : base(driver)
        {
        }

        public override short IDCode
        {
            get { return 6050; }
        }
    }
}
