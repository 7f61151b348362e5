namespace LanvaVan.Renteria
{
    /// <summary>
    /// Protocol of the USB interface IF030 (full-speed USB). Register layout as the other USB
    /// interfaces use it: control register 0 (IFXXX_CTRL0_BITS), memory access timeout in
    /// register 1 (unit 100 ms), processor type number in registers 6 (low) and 7 (high), which
    /// DriverIO.GetProcessorType reads as well.
    /// </summary>
    public class IF030 : EcoUsbProtocol
    {
        public IF030(DriverIO driver)
            : base(driver)
        {
        }

        public override short OFFSET_CONTROL
        {
            get { return 0; }
        }

        protected override short OFFSET_ID
        {
            get { return 6; }
        }

        protected override short USB_OFFSET_TIMEOUT
        {
            get { return 1; }
        }

        /// <summary>
        /// Bytes per memory transfer: one full-speed bulk packet.
        /// </summary>
        protected override short USB_FIFO_SIZE
        {
            get { return 64; }
        }

        /// <summary>
        /// Memory address holding the pointer to the AST entry table.
        /// </summary>
        public override int EntryAddress
        {
            get { return 0x100; }
        }

        /// <summary>
        /// The processor type number the interface reports (see DriverIO.GetProcessorType).
        /// </summary>
        public override short IDCode
        {
            get { return 6030; }
        }

        public override short ReadIDCode()
        {
            return (short)((this.ReadSingleRegister(this.OFFSET_ID + 1) << 8) + this.ReadSingleRegister(this.OFFSET_ID));
        }

        /// <summary>
        /// Memory accesses wait at most 2 s once the interface is known.
        /// </summary>
        public override void SetInitialTimeout()
        {
            this.MemoryAccessTimeOut = 2000;
        }
    }
}
