namespace LanvaVan.Renteria
{
    /// <summary>
    /// Protocol of the USB interface IF040: the IF030 registers over high-speed USB.
    /// </summary>
    public class IF040 : IF030
    {
        public IF040(DriverIO driver)
            : base(driver)
        {
        }

        /// <summary>
        /// Bytes per memory transfer: one high-speed bulk packet.
        /// </summary>
        protected override short USB_FIFO_SIZE
        {
            get { return 512; }
        }

        public override short IDCode
        {
            get { return 6040; }
        }
    }
}
