/*
 * Write-only driver for a 9-bit trim DAC: reads are refused, and every write goes on with a fixed
 * 9-bit size and offset 0.
 */
using System.Linq;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Ats
{
    class LDD_TrimdacAD8842
        :
        LDD_TrimdacDigipot
    {

        public LDD_TrimdacAD8842 (FunctionCallLayer fcl) : base (fcl)
        {
        }

        protected override int BitSize
        {
            get
            {
                return 9;
            }
        }

        /// <summary>
        /// Reading from Trimdac AD8842 is NOT supported !
        /// </summary>
        public override int Read(out int data, int bitsize, int offset = 0)
        {
            throw new ApkExceptionHEIObjectNotSupported();
        }

        public override int Write(int data, int bitsize, int offset = 0)
        {
            // A bitsize of 0 stands for the default; any value other than 9 is rejected. The
            // offset argument is ignored.
            if (bitsize != 0 && bitsize != BitSize)
            {
                throw new ApkException("Illegal bit size");
            }

            return base.Write(data, BitSize, 0);
        }
    }
}
