/*
 * Declares one operation: setting a double voltage on an int channel.
 */
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    public interface IDAC
    {
        void SetDac(int channel, double voltage);
    }
}
