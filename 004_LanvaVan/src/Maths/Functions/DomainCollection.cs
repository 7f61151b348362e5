/*
 * Represents a domain as an explicit list of members on top of Domain<Tin>, which supplies the
 * Inverse flag, the Operator and the SubDomains. The set operators work directly on the member
 * lists when both operands are plain lists, meaning neither is inverted and neither has
 * sub-domains. Otherwise they hand the work to the matching Domain<Tin> operator and cast its
 * result back. The fast paths build their result on a Clone of the left operand, so neither
 * operand is changed.
 */
namespace LanvaVan.Maths.Functions
{
    using System.Collections.Generic;
    using LanvaVan.Utils;

    [System.Serializable]
    public class DomainCollection<Tin> : Domain<Tin>
    {
        /// <summary>
        /// Members may hold duplicates when built through the constructors, since AddRange does not
        /// check for them; the union operators only add values that are missing.
        /// </summary>
        private List<Tin> _members = new List<Tin>();

        public DomainCollection()
        {
        }

        public DomainCollection(params Tin[] members)
        {
            Members.AddRange(members);
        }

        /// <summary>
        /// Used by Clone to carry Inverse and Operator over to the copy.
        /// </summary>
        public DomainCollection(bool inverse, DomainOperator oper, params Tin[] members)
        {
            Members.AddRange(members);
            this._inverse = inverse;
            Operator = oper;
        }

        public List<Tin> Members
        {
            get
            {
                return _members;
            }

            set
            {
                _members = value;
            }
        }

        /// <summary>
        /// Linear search by Equals over the Members list only; a null value throws
        /// NullReferenceException when Tin is a reference type.
        /// </summary>
        public override bool IsElement(Tin value)
        {
            foreach (Tin member in Members)
            {
                if (value.Equals(member))
                {
                    return true;
                }
            }

            return false;
        }

        public override Domain<Tin> Clone()
        {
            // Members are copied into a new array and sub-domains are cloned, so the copy shares
            // no nodes with this one.
            DomainCollection<Tin> clone = new DomainCollection<Tin>(Inverse, Operator, Members.ToArray())
                                              {
                                                  SubDomains =
                                                      SubDomains.ConvertAll(subDomain => subDomain.Clone())
                                              };
            return clone;
        }

        protected override string PrintMembers()
        {
            // Returning early keeps the Remove below from cutting off the opening brace when
            // nothing was appended.
            if (Members.Count == 0)
            {
                return Symbols.MathCollectionEmpty;
            }

            string str = "{";
            foreach (Tin member in Members)
            {
                str += string.Format("{0},", member);
            }

            // Drops the trailing comma: members 1, 2 and 3 give "{1,2,3," and then "{1,2,3}".
            str = str.Remove(str.Length - 1);
            str += "}";
            return str;
        }

        public override bool IsEmpty
        {
            get
            {
                // An inverted empty list stands for every value, so it is not empty; sub-domains
                // may also hold members.
                return Members.Count == 0 && SubDomains.Count == 0 && !this.Inverse;
            }

            set
            {
                Members.Clear();
                Inverse = false;
            }
        }

        /// <summary>
        /// Negates a clone through the Domain&lt;Tin&gt; operator, since Clone returns the base
        /// type, and casts the result back.
        /// </summary>
        public static DomainCollection<Tin> operator !(DomainCollection<Tin> domain)
        {
            return (DomainCollection<Tin>)!domain.Clone();
        }

        public static DomainCollection<Tin> operator +(DomainCollection<Tin> domainA, DomainCollection<Tin> domainB)
        {
            // Plain union: {1,2} + {2,3} gives {1,2,3}, because members of domainB that are
            // already present are skipped.
            if (!domainA.Inverse && !domainB.Inverse && domainA.SubDomains.Count == 0 && domainB.SubDomains.Count == 0)
            {
                DomainCollection<Tin> sum = (DomainCollection<Tin>)domainA.Clone();
                foreach (Tin member in domainB.Members)
                {
                    if (!sum.Members.Contains(member))
                    {
                        sum.Members.Add(member);
                    }
                }

                return sum;
            }

            // Casting domainB to Domain<Tin> selects the base operator instead of this one, which
            // would otherwise call itself forever.
            return (DomainCollection<Tin>)(domainA + (Domain<Tin>)domainB);
        }

        public static DomainCollection<Tin> operator +(DomainCollection<Tin> domainA, Tin[] list)
        {
            if (!domainA.Inverse && domainA.SubDomains.Count == 0)
            {
                DomainCollection<Tin> sum = (DomainCollection<Tin>)domainA.Clone();
                foreach (Tin member in list)
                {
                    if (!sum.Members.Contains(member))
                    {
                        sum.Members.Add(member);
                    }
                }

                return sum;
            }

            // Wraps the array so the collection-to-collection operator above handles it; because
            // domainA is inverted or has sub-domains, that operator passes on to the base.
            return (DomainCollection<Tin>)(domainA + new DomainCollection<Tin>(list));
        }

        /// <summary>
        /// The | operators give the same union as +.
        /// </summary>
        public static DomainCollection<Tin> operator |(DomainCollection<Tin> domainA, DomainCollection<Tin> domainB)
        {
            return domainA + domainB;
        }

        public static DomainCollection<Tin> operator |(DomainCollection<Tin> domainA, Tin[] list)
        {
            return domainA + list;
        }

        public static DomainCollection<Tin> operator -(DomainCollection<Tin> domainA, DomainCollection<Tin> domainB)
        {
            if (!domainA.Inverse && !domainB.Inverse && domainA.SubDomains.Count == 0 && domainB.SubDomains.Count == 0)
            {
                DomainCollection<Tin> min = (DomainCollection<Tin>)domainA.Clone();
                foreach (Tin member in domainB.Members)
                {
                    // Contains then Remove deletes one occurrence, so a value listed twice in
                    // domainA stays once: {1,1,2} - {1} gives {1,2}.
                    if (min.Members.Contains(member))
                    {
                        min.Members.Remove(member);
                    }
                }

                return min;
            }

            return (DomainCollection<Tin>)(domainA - (Domain<Tin>)domainB);
        }

        public static DomainCollection<Tin> operator -(DomainCollection<Tin> domainA, Tin[] list)
        {
            if (!domainA.Inverse && domainA.SubDomains.Count == 0)
            {
                DomainCollection<Tin> min = (DomainCollection<Tin>)domainA.Clone();
                foreach (Tin member in list)
                {
                    if (min.Members.Contains(member))
                    {
                        min.Members.Remove(member);
                    }
                }

                return min;
            }

            return (DomainCollection<Tin>)(domainA - new DomainCollection<Tin>(list));
        }

        public static DomainCollection<Tin> operator &(DomainCollection<Tin> domainA, DomainCollection<Tin> domainB)
        {
            if (!domainA.Inverse && !domainB.Inverse && domainA.SubDomains.Count == 0 && domainB.SubDomains.Count == 0)
            {
                DomainCollection<Tin> and = (DomainCollection<Tin>)domainA.Clone();
                // Iterates domainA's list while removing from the clone's separate list, so the
                // loop is not disturbed: {1,2,3} & {2,4} gives {2}.
                foreach (Tin member in domainA.Members)
                {
                    if (!domainB.Members.Contains(member))
                    {
                        and.Members.Remove(member);
                    }
                }

                return and;
            }

            // A plain list intersected with an inverted plain list keeps the members the inverted
            // one does not list: {1,2,3} with an inverted {2} gives {1,3}.
            if (!domainA.Inverse && domainB.Inverse && domainA.SubDomains.Count == 0 && domainB.SubDomains.Count == 0)
            {
                return domainA - domainB.Members.ToArray();
            }

            // Mirror case, with the inverted operand on the left.
            if (domainA.Inverse && !domainB.Inverse && domainA.SubDomains.Count == 0 && domainB.SubDomains.Count == 0)
            {
                return domainB - domainA.Members.ToArray();
            }

            // Two inverted lists, or any sub-domains, fall through to the base operator.
            return (DomainCollection<Tin>)(domainA & (Domain<Tin>)domainB);
        }

        public static DomainCollection<Tin> operator ^(DomainCollection<Tin> domainA, DomainCollection<Tin> domainB)
        {
            if (!domainA.Inverse && !domainB.Inverse && domainA.SubDomains.Count == 0 && domainB.SubDomains.Count == 0)
            {
                DomainCollection<Tin> xor = (DomainCollection<Tin>)domainA.Clone();
                foreach (Tin member in domainB.Members)
                {
                    // Toggles each member of domainB: {1,2} ^ {2,3} removes 2 and adds 3, giving
                    // {1,3}.
                    if (xor.Members.Contains(member))
                    {
                        xor.Members.Remove(member);
                    }
                    else
                    {
                        xor.Members.Add(member);
                    }
                }

                return xor;
            }

            return (DomainCollection<Tin>)(domainA ^ (Domain<Tin>)domainB);
        }
    }
}
