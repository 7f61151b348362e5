namespace LanvaVan.Renteria
{
    /// <summary>
    /// Protocol of the USB interface IF041, a revision of the IF040.
    /// </summary>
    public class IF041 : IF040
    {
        public IF041(DriverIO driver)
            : base(driver)
        {
        }

        public override short IDCode
        {
            get { return 6041; }
        }
    }
}
