/*
 * Sets the electrochemical interface according to a given Instrument.
 */
namespace LanvaVan.Renteria
{
    public interface ISetElectroChemicalInterface
    {
        void SetElectroChemicalInterface(Instrument instrument);
    }
}
