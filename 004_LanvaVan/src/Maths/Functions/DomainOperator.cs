/*
 * Domain set operators, where Union is 7, ExclusiveOr is 6 and None is -1.
 */
namespace LanvaVan.Maths.Functions
{
    public enum DomainOperator
    {
        None = -1,
        Union = 1 + 2 + 4,
        InterSection = 1,
        Exclusive = 2,
        ExclusiveOr = 1 + 2 + 4 - 1
    }
}
