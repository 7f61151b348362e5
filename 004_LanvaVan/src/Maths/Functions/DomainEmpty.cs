/*
 * Represents the empty set: both membership tests return false, IsEmpty always reads true and
 * ToString gives the empty-set symbol. The non-generic subclass fixes the input type to double and
 * adds an object overload.
 */
namespace LanvaVan.Maths.Functions
{
    using LanvaVan.Utils;

    [System.Serializable]
    public class DomainEmpty<Tin> : IDomain<Tin>
    {
        public override string ToString()
        {
            return Symbols.MathCollectionEmpty;
        }

        public bool IsEmpty
        {
            get
            {
                return true;
            }

            set
            {
                if (value)
                {
                    throw new System.Exception("Not allowed to change IsEmpty property");
                }
            }
        }

        public bool IsElementOf(Tin value)
        {
            return false;
        }
    }

    public class DomainEmpty : DomainEmpty<double>
    {
        public bool IsElementOf(object value)
        {
            return false;
        }
    }
}
