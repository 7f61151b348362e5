/*
 * Describes one address entry as an address spec value, a read or write direction, a bit pattern
 * string and the inherited description. It renders these as a compact label and merges only the
 * address from another entry.
 */
using System;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Utils;
using System.Xml.Serialization;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    public class AutolabAddress : ModuleProperties
    {
        private IntSpecValue _address = new IntSpecValue();
        private ReadWrite _direction;
        private string _bitsCode = "xxxx xxxx";

        public AutolabAddress()
        {
        }

        public IntSpecValue Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public ReadWrite Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }
        public string BitsCode
        {
            get { return _bitsCode; }
            set { _bitsCode = value; }
        }

        /// <summary>
        /// Read gives "R" and any other direction gives "W". For example, Read with address 5 and
        /// the default bits code yields "R5(xxxx xxxx)(…)", with the description inside the last
        /// parentheses.
        /// </summary>
        public override string ToString()
        {
            string dir = "W";
            if (Direction.Equals(ReadWrite.Read)) dir = "R";
            return string.Format("{0}{1}({2})({3})", dir, Address.IntValue, BitsCode, Description);
        }
        
        public void Merge(AutolabAddress mergeAutolabAdress)
        {
            if (mergeAutolabAdress != null)
            {
                Address.Merge(mergeAutolabAdress.Address);
            }
        }

        /// <summary>
        /// A null or non-AutolabAddress argument becomes null through the cast and is ignored.
        /// Direction and BitsCode are never merged.
        /// </summary>
        public override void Merge(object mergeObject)
        {
            Merge(mergeObject as AutolabAddress);
        }
    }
}
