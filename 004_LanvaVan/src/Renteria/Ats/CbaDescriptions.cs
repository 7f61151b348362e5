/*
 * Supplies display labels for eight trim DAC channels, lettered A to H in channel order. A fresh
 * array is built on every call, so a caller may change its copy without affecting others.
 */
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;

namespace LanvaVan.Renteria.Ats
{
    public class CbaDescriptions
    {
        public static string[] TrimdacDescriptions()
        {
            return new string[] {
	                        "[A] CA_Offset",
	                        "[B] Not Used",
	                        "[C] Not Used",
	                        "[D] Not Used",
	                        "[E] Not Used",
	                        "[F] Current limit",
	                        "[G] lOverloadlevel 100mA",
	                        "[H] lOverloadLevel"};
        }
    }
}
