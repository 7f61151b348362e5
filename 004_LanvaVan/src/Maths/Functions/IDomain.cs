/*
 * A domain answers membership tests, and IDomainSupport exposes one as a property.
 */
namespace LanvaVan.Maths.Functions
{
    public interface IDomainSupport<Tin>
    {
        IDomain<Tin> Domain
        {
            get;
        }
    }

	public interface IDomain<Tin> 
	{
        bool IsElementOf(Tin value);
	}
}
