/*
 * Declares a serializable SettingsTable subtype with no members, so all of its entries and lookups
 * come from the base.
 */
using System;
using System.IO.Ports;
using LanvaVan.Utils.Datastore;

namespace LanvaVan.Communication.External
{
    [Serializable()]
    class VelvivelStirrerSettings : SettingsTable
    {
        public VelvivelStirrerSettings()
        {

        }
    }
}
