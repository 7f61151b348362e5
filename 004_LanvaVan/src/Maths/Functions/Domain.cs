using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Maths.Functions
{
    /// <summary>
    /// Represents the base class for all domain classes of type Tin
    /// Any data type can be used as long as one can evaluate membership of
    /// a subset of this data type within the inherited classes.
    /// </summary>
    [Serializable]
    public class Domain<Tin> : IDomain<Tin>
    {
        /// <summary>
        /// When set, the membership of this node is inverted before its subdomains are applied.
        /// </summary>
        protected bool _inverse;
        /// <summary>
        /// Subdomains are combined with this node's membership in list order, using each
        /// subdomain's own Operator.
        /// </summary>
        private List<Domain<Tin>> _subDomains = new List<Domain<Tin>>();
        /// <summary>
        /// A subdomain's operator says how it merges into its parent. A root keeps None.
        /// </summary>
        private DomainOperator _operator = DomainOperator.None;
        
        #region ctors

        public Domain()
        {
        } 

        public Domain(Domain<Tin> domain)
        {
            // The wrapped domain is added with operator None, which IsElementOf treats as a union
            // and which the Inverse setter rejects.
            this.SubDomains.Add(domain);
        } 

        #endregion ctors
 
        #region Manipulation Members

       /// <summary>
        /// Creates a deep copy of this (Sub)Domain; its algorithm depends on the domain type.
        /// </summary>
        public virtual Domain<Tin> Clone()
        {
            // The base type cannot copy itself, so every binary operator fails unless the left
            // operand is a derived type that overrides Clone.
            throw new Exception("Not implemented yet");
        } //   Clone
        #endregion

        #region Properties

        internal List<Domain<Tin>> SubDomains
        {
            get { return _subDomains; }
            set { _subDomains = value; }
        }

        /// <summary>
        /// Using this method implies a deep copy of (Sub)Domain Tin
        /// An empty (Sub)Domain can not be set to non-empty and vice versa
        /// Use the factory to create a new (Sub)Domain
        /// </summary>
        public virtual bool IsEmpty
        {
            get
            {
                // An inverted node with no subdomains is the complement of an empty set, so it is
                // not empty.
                return (_subDomains.Count == 0) && !_inverse;
            }
            set
            {
                // Any assigned value empties the domain; assigning false does not make it
                // non-empty.
                _subDomains.Clear();
                _inverse = false;
            }
        } //   IsEmpty

        internal bool Inverse
        {
            get { return _inverse; }
            set
            {
                _inverse = value;
                // Changing inversion also rewrites each subdomain's operator and throws if a
                // subdomain still has None. The setter is reached even when the value does not
                // change.
                foreach (var subDomain in this.SubDomains)
                {
                    switch (subDomain.Operator)
                    {
                        case (DomainOperator.None):
                            {
                                throw new Exception("Invalid operator for subdomain");
                            } 
                        case (DomainOperator.Exclusive):
                            {
                                // Exclusive and Union are swapped so that the subdomains keep
                                // acting on the inverted base set.
                                subDomain.Operator = DomainOperator.Union;
                                break;
                            }
                        case (DomainOperator.Union):
                            {
                                subDomain.Operator = DomainOperator.Exclusive;
                                break;
                            }
                        case (DomainOperator.InterSection):
                            {
                                subDomain.Operator = DomainOperator.Union;
                                // An intersection turns into a union with an inverted subdomain,
                                // and that inversion rewrites the subdomain's own children in
                                // turn.
                                subDomain.Inverse = (!subDomain.Inverse);
                                break;
                            }
                    }
                } //   foreach
            }
        }

        internal DomainOperator Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }

        #endregion Properties

        #region Unary Operators

        public static Domain<Tin> operator !(Domain<Tin> domain)
        {
            // The clone is negated, and the operand is never changed.
            Domain<Tin> returnDomain = domain.Clone();
            returnDomain.Inverse = (!returnDomain.Inverse);
            return returnDomain;
        } //   Operator !

        public static Domain<Tin> operator +(Domain<Tin> domain)
        {
            return new Domain<Tin>(domain);
        } 
        #endregion Unary Operators

        #region BinaryOperators

        #region Union Methods

        public static Domain<Tin> operator +(Domain<Tin> domainA, Domain<Tin> domainB)
        {
            // Both operands are cloned so that the result shares no nodes with either input; the
            // operator is then set on the copy only.
            Domain<Tin> returnDomain = domainA.Clone();
            var domainCopy = domainB.Clone();
            domainCopy.Operator = DomainOperator.Union;
            returnDomain.SubDomains.Add(domainCopy);
            return returnDomain;
        } //   Operator+

        /// <summary>
        /// Adding an empty domain changes nothing, so a clone of the left side is returned.
        /// </summary>
        public static Domain<Tin> operator +(Domain<Tin> domainA, DomainEmpty<Tin> Empty)
        {
            return domainA.Clone();
        }

        public static Domain<Tin> operator +(Domain<Tin> domainA, Tin[] list)
        {
            Domain<Tin> returnDomain = domainA.Clone();
            // A plain array is wrapped as a collection domain so it can join the subdomain tree.
            Domain<Tin> domainB = new DomainCollection<Tin>(list);
            domainB.Operator = DomainOperator.Union;
            returnDomain.SubDomains.Add(domainB);
            return returnDomain;
        } //   Operator+

        public static Domain<Tin> operator |(Domain<Tin> domainA, Domain<Tin> domainB)
        {
            return domainA + domainB;
        }

        public static Domain<Tin> operator |(Domain<Tin> domainA, DomainEmpty<Tin> Empty)
        {
            return domainA.Clone();
        }

        public static Domain<Tin> operator |(Domain<Tin> domainA, Tin[] list)
        {
            return domainA + list;
        }

        #endregion Union Methods

        #region Minus Methods

        public static Domain<Tin> operator -(Domain<Tin> domainA, Domain<Tin> domainB)
        {
            Domain<Tin> returnDomain = domainA.Clone();
            var domainCopy = domainB.Clone();
            domainCopy.Operator = DomainOperator.Exclusive;
            returnDomain.SubDomains.Add(domainCopy);
            return returnDomain;
        } //   Operator-

        public static Domain<Tin> operator -(Domain<Tin> domainA, DomainEmpty<Tin> Empty)
        {
            return domainA.Clone();
        }

        public static Domain<Tin> operator -(Domain<Tin> domainA, Tin[] list)
        {
            Domain<Tin> returnDomain = domainA.Clone();
            Domain<Tin> domainB = new DomainCollection<Tin>(list);
            domainB.Operator = DomainOperator.Exclusive;
            returnDomain.SubDomains.Add(domainB);
            return returnDomain;
        } //   Operator-

        #endregion Minus Methods

        #region And Methods

        public static Domain<Tin> operator &(Domain<Tin> domain1, Domain<Tin> domain2)
        {
            Domain<Tin> returnDomain = domain1.Clone();
            var domainCopy = domain2.Clone();
            domainCopy.Operator = DomainOperator.InterSection;
            returnDomain.SubDomains.Add(domainCopy);
            return returnDomain;
        } //   Operator&

        public static Domain<Tin> operator &(Domain<Tin> domain1, Tin[] list)
        {
            Domain<Tin> returnDomain = domain1.Clone();
            Domain<Tin> domainB = new DomainCollection<Tin>(list);
            domainB.Operator = DomainOperator.InterSection;
            returnDomain.SubDomains.Add(domainB);
            return returnDomain;
        } //   Operator&

        /// <summary>
        /// Anything intersected with the empty domain is empty, whatever the left side is.
        /// </summary>
        public static DomainEmpty<Tin> operator &(Domain<Tin> domainA, DomainEmpty<Tin> Empty)
        {
            return new DomainEmpty<Tin>();
        }

        #endregion And Methods

        #region ExclusiveOr Methods

        public static Domain<Tin> operator ^(Domain<Tin> domainA, Domain<Tin> domainB)
        {
            Domain<Tin> returnDomain = domainA.Clone();
            var domainCopy = domainB.Clone();
            domainCopy.Operator = DomainOperator.ExclusiveOr;
            returnDomain.SubDomains.Add(domainCopy);
            return returnDomain;
        } //   Operator^

        public static Domain<Tin> operator ^(Domain<Tin> domainA, Tin[] list)
        {
            Domain<Tin> returnDomain = domainA.Clone();
            Domain<Tin> domainB = new DomainCollection<Tin>(list);
            domainB.Operator = DomainOperator.ExclusiveOr;
            returnDomain.SubDomains.Add(domainB);
            return returnDomain;
        } //   Operator^

        public static Domain<Tin> operator ^(Domain<Tin> domainA, DomainEmpty<Tin> Empty)
        {
            return domainA.Clone();
        }

        #endregion ExclusiveOr Methods

        #region IsElement Members

        /// <summary>
        /// Returns true if the given element is a member of the present
        /// (sub)domain. Method to be overridden in inheriting classes, the
        /// default always return false.
        /// </summary>
        public virtual bool IsElement(Tin value)
        {
            return false;
        } //   IsElement

        /// <summary>
        /// Returns true if the given element is a member of the (sub)domain,
        /// taking inversion and the subdomains into account.
        /// </summary>
        public bool IsElementOf(Tin value)
        {
            // walk over all subdomains and handle inversion and operators
            bool isMember = IsElement(value);
            // Inversion is applied to this node's own membership before any subdomain is combined.
            if (this.Inverse)
            {
                isMember = !isMember;
            }
            // Subdomains are applied left to right with no precedence, so (A ∪ B) ∩ C and A ∪ (B ∩
            // C) depend on the order they were added.
            for (int j = 0; j < this.SubDomains.Count; j++)
            {
                // Each subdomain is evaluated in full, including its inversion and children,
                // before being combined.
                bool isSubMember = this.SubDomains[j].IsElementOf(value);
                switch (this.SubDomains[j].Operator)
                {
                    case (DomainOperator.None):
                    case (DomainOperator.Union):
                        {
                            isMember = isMember || (isSubMember);
                            break;
                        }
                    case (DomainOperator.InterSection):
                        {
                            isMember = isMember && (isSubMember);
                            break;
                        }
                    case (DomainOperator.Exclusive):
                        {
                            // Exclusive removes a member only when both sides contain it, and
                            // otherwise leaves the result unchanged.
                            if (isMember && (isSubMember))
                            {
                                isMember = false;
                            }
                            break;
                        }
                    case (DomainOperator.ExclusiveOr):
                        {
                            isMember = isMember ^ (isSubMember);
                            break;
                        }
                }
            }
            return isMember;
        }

        #endregion IsElement

        #endregion BinaryOperators

        #region ToString Members

        // returns the member of this (sub)domain in string format

        protected virtual string PrintMembers()
        {
            return string.Empty;
        } //   PrintMembers

        // returns the string representation of this (sub)domain

        public override string ToString()
        {    
            // The empty check comes first, so an empty domain prints only the empty-set symbol.
            if (this.IsEmpty)
            {
                return Symbols.MathCollectionEmpty;
            }
            string returnString = string.Empty;
            if (this.Inverse)
            {
                returnString += "!";
            }
            returnString += PrintMembers();
            foreach (Domain<Tin> subdomain in this.SubDomains)
            {
                // Subdomains are printed recursively in list order, each preceded by its operator
                // symbol.
                returnString += " " + OperatorToString(subdomain.Operator) + " " + subdomain;
            }
            return returnString;
        } //   ToString

        protected string OperatorToString(DomainOperator op)
        {
            switch (op)
            {
                case (DomainOperator.InterSection):
                    {
                        return Symbols.MathCollectionIntersection;
                    }
                case (DomainOperator.Union):
                    {
                        return Symbols.MathCollectionUnion;
                    }
                case (DomainOperator.Exclusive):
                    {
                        return Symbols.MathCollectionMinus;
                    }
                case (DomainOperator.ExclusiveOr):
                    {
                        return "^";
                    }
            }
            // None and unknown operators print as an empty symbol.
            return string.Empty;
        }  //   OperatorToString

        #endregion

    } //   class Domain<Tin>

    /// <summary>
    /// Represents a domain that can be expressed as a rangeSingle, i.e. Tin has to be defined as:
    ///  - StartInDouble inside rangeSingle
    ///  - EndInDouble inside rangeSingle
    ///  - StartInDouble exclusive ]StartInDouble,EndInDouble]
    ///  - EndInDouble exclusive [StartInDouble,EndInDouble[
    /// </summary>
    [Serializable]
    public class DomainRange<Tin> : Domain<Tin>
       where Tin : IComparable
    {
        #region private members

        private Tin _start;
        private Tin _end;
        private bool _startInclusive;
        private bool _endInclusive;

        #endregion private members

        #region constructors 

        /// <summary>
        /// By default start and end inclusive.
        /// </summary>
        /// <param name="start"></param>
        public DomainRange(Tin start, Tin end)
            : this(start, end, true, true)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="start">start</param>
        /// <param name="end">end</param>
        /// <param name="startInclusive">
        /// If 'true' then start is included; default is 'true'
        /// </param>
        /// <param name="endInclusive">
        /// If 'true' then end is included; default is 'true'
        /// </param>
        public DomainRange(Tin start, Tin end, bool startInclusive, bool endInclusive)
        {
            // Reversed bounds are swapped, so Start never exceeds End. The inclusive flags stay on
            // their positions and do not move with the values.
            if (start.CompareTo(end) > 0)
            {
                Start = end;
                End = start;
            }
            else
            {
                Start = start;
                End = end;
            }
            StartInclusive = startInclusive;
            EndInclusive = endInclusive;
        } //  ctor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="start">start</param>
        /// <param name="end">end</param>
        /// <param name="startInclusive">
        /// If 'true' then start is included; default is 'true'
        /// </param>
        /// <param name="endInclusive">
        /// If 'true' then end is included; default is 'true'
        /// </param>
        public DomainRange(Tin start, Tin end, bool startInclusive, bool endInclusive,
            bool inverse, DomainOperator oper)
            : this(start, end, startInclusive, endInclusive)
        {
            // The backing field is set directly so that the Inverse setter does not rewrite
            // subdomain operators here.
            this._inverse = inverse;
            this.Operator = oper;
        } //   ctor
        #endregion constructors 
        #region properties 

        public Tin Start
        {
            get { return _start; }
            set { _start = value; }
        } //   Start

        public Tin End
        {
            get { return _end; }
            set { _end = value; }
        } //   End

        public bool StartInclusive
        {
            get { return _startInclusive; }
            set { _startInclusive = value; }
        } //   StartInclusive

        public bool EndInclusive
        {
            get { return _endInclusive; }
            set { _endInclusive = value; }
        } //   EndInclusive

        #endregion Properties

        #region overriden methods 

        /// <summary>
        /// Returns true if the given element is a valid member of this (sub)domain.
        /// @See Domain.IsElement
        /// </summary>
        public override bool IsElement(Tin value)
        {
            if (StartInclusive)
            {
                // An inclusive start admits values equal to it; an exclusive start also rejects
                // equality.
                if (value.CompareTo(this._start) < 0) return false;
            }
            else
            {
                if (value.CompareTo(this._start) <= 0) return false;
            }
            if (EndInclusive)
            {
                if (value.CompareTo(this._end) > 0) return false;
            }
            else
            {
                if (value.CompareTo(this._end) >= 0) return false;
            }
            return true;       
        } //   IsElement

        /// <summary>
        /// Returns a new DomainRange with the same bounds, inversion, operator and subdomains.
        /// @See Domain.Clone
        /// </summary>
        /// <returns></returns>
        public override Domain<Tin> Clone()
        {
            // The subdomain list and its items are cloned, so the copy shares no nodes with the
            // original.
            return new DomainRange<Tin>(this._start, this._end, StartInclusive, EndInclusive, this.Inverse, this.Operator) 
                      { SubDomains = this.SubDomains.Select(subDomain => subDomain.Clone()).ToList() };
        } //   Clone

        // returns the members of the (sub)domain

        protected override string PrintMembers()
        {
            // A range like <a,a> with both ends open contains nothing and prints as the empty
            // symbol.
            if (this.Start.Equals(this.End) 
                && !this.StartInclusive 
                && !this.EndInclusive
                && this.SubDomains.Count == 0)
            {
                return Symbols.MathCollectionEmpty;
            }

            string returnString;
            if (this.StartInclusive)
                returnString = "[";
            else
                returnString = "<";
            returnString += string.Format("{0},{1}", this._start, this._end);
            if (this.EndInclusive)
                returnString += "]";
            else
                returnString += ">";
            return returnString;
        } //   PrintMembers

        #endregion

        #region Unary Operators 

        public static DomainRange<Tin> operator !(DomainRange<Tin> domain)
        {
           // The cast relies on Clone returning a DomainRange, which the override above always
           // does.
           return (DomainRange<Tin>)!domain.Clone();
        } //   operator !

        #endregion UnaryOperators 
        #region BinaryOperators

        #region Union Operators 
        public static DomainRange<Tin> operator +(DomainRange<Tin> domainA, DomainRange<Tin> domainB)
        {
          // The bounds are merged directly only for plain ranges that are neither inverted nor
          // nested. Everything else falls back to the general subdomain tree.
          if (!domainA.Inverse && !domainB.Inverse && domainA.SubDomains.Count==0 && domainB.SubDomains.Count == 0)
          {
              //required sequence of start/end domains
              DomainRange<Tin> returnDomain = (DomainRange<Tin>)domainA.Clone();

              // Test sequences: 
              //    domainA  |---|
              //    domainB  |-----|
              //    return   |-----|

              if (returnDomain.Start.CompareTo(domainB.Start) <= 0)
              {
                  // If A covers B, A is returned, with a shared endpoint included when either
                  // range includes it.
                  if (returnDomain.End.CompareTo(domainB.End) >= 0)
                  {
                      if (returnDomain.Start.CompareTo(domainB.Start) == 0) returnDomain.StartInclusive |= domainB.StartInclusive;
                      if (returnDomain.End.CompareTo(domainB.End) == 0) returnDomain.EndInclusive |= domainB.EndInclusive;
                      return returnDomain;
                  }
              }
              // Test sequences:
              //    domainA    |---|
              //    domainB  |-----|
              //    return   |-----|
              if (domainB.Start.CompareTo(returnDomain.Start) <= 0)
              {
                  if (domainB.End.CompareTo(returnDomain.End) >= 0) //equal start as there should be no gap
                  {
                      returnDomain.StartInclusive = domainB.StartInclusive || (returnDomain.Start.CompareTo(domainB.Start) == 0 && returnDomain.StartInclusive);
                      returnDomain.EndInclusive = domainB.EndInclusive || (returnDomain.End.CompareTo(domainB.End) == 0 && returnDomain.EndInclusive);
                      returnDomain.Start = domainB.Start;
                      returnDomain.End = domainB.End;
                      return returnDomain;
                  }
              }
              // Test sequences: 
              //    domainA  |---|
              //    domainB      |-----|
              //    return   |---------|
              if (returnDomain.End.CompareTo(domainB.Start) > 0
                  || (returnDomain.End.CompareTo(domainB.Start) == 0 && (returnDomain.EndInclusive || domainB.StartInclusive)))
              {
                  // For overlap on the right, A's end is extended. For A = [1,3] and B = [2,5] the
                  // result is [1,5].
                  if (returnDomain.End.CompareTo(domainB.End) <= 0)
                  {
                      returnDomain.End = domainB.End;
                      returnDomain.EndInclusive = domainB.EndInclusive;
                      return returnDomain;
                  }
              }
              // Test sequences: 
              //    domainA    |---|
              //    domainB  |-----|
              //    return   |-----|
              if (domainB.End.CompareTo(returnDomain.Start) > 0
                  || (domainB.End.CompareTo(returnDomain.Start) == 0 && (domainB.EndInclusive || returnDomain.StartInclusive)))
              {
                  if (domainB.End.CompareTo(returnDomain.End) <= 0)
                  {
                      // For overlap on the left, the start moves to B's. For A = [2,5] and B =
                      // [1,3] the result is [1,5].
                      returnDomain.Start = domainB.Start;
                      returnDomain.StartInclusive = domainB.StartInclusive;
                      return returnDomain;
                  }
              }
          }


            // Ranges that do not touch are kept as a union subdomain of a clone of A.
            return (DomainRange<Tin>)((Domain<Tin>)domainA + domainB);
        } //   Operator+

        public static DomainRange<Tin> operator |(DomainRange<Tin> domainA, DomainRange<Tin> domainB)
        {
            return domainA + domainB;
        } //   Operator | 
        #endregion Union Operators 
        #region EmptyOperator

        public override bool IsEmpty
        {
            get
            {
                // A range is empty when it is an open interval of zero width with nothing added
                // and no inversion.
                return this.Start.Equals(this.End) 
                    && _startInclusive==false 
                    && _endInclusive==false
                    && this.SubDomains.Count == 0 
                    && this.Inverse==false;
            }
           set
            {
                this._startInclusive = false;
                this._endInclusive = false;
                // The bounds are reset to default values with both ends open, which matches the
                // emptiness test in the getter.
                this._start = default(Tin);
                this._end = default(Tin);
                this._inverse = false;
            }
        } //   IsEmpty
        #endregion EmptyOperator 
        #region And Operators 

        public static DomainRange<Tin> operator &(DomainRange<Tin> domainA, DomainRange<Tin> domainB)
        {
            if (!domainA.Inverse && !domainB.Inverse
                && domainA.SubDomains.Count == 0 && domainB.SubDomains.Count == 0)
            {
                //required sequence of start/end domains
                DomainRange<Tin> returnDomain = (DomainRange<Tin>)domainA.Clone();

                // Test sequences: 
                //    domainA  |---|
                //    domainB  |-----|
                //    return   |---|
                 if (returnDomain.Start.CompareTo(domainB.Start) <= 0)
                 {
                     if (returnDomain.End.CompareTo(domainB.End) >= 0)
                     {
                         // If A covers B, the intersection is B; a shared endpoint is
                         // included only when both ranges include it.
                         returnDomain.StartInclusive = domainB.StartInclusive && (returnDomain.StartInclusive || returnDomain.Start.CompareTo(domainB.Start) < 0);
                         returnDomain.EndInclusive = domainB.EndInclusive && (returnDomain.EndInclusive || returnDomain.End.CompareTo(domainB.End) > 0);
                         returnDomain.Start = domainB.Start;
                         returnDomain.End = domainB.End;
                         return returnDomain;
                     }
                 }
                // Test sequences:
                //    domainA    |---|
                //    domainB  |-----|
                //    return     |---|
                if (domainB.Start.CompareTo(returnDomain.Start) <= 0)
                {
                    if (domainB.End.CompareTo(returnDomain.End) >= 0) 
                    {
                        returnDomain.StartInclusive &= domainB.StartInclusive || domainB.Start.CompareTo(returnDomain.Start) < 0;
                        returnDomain.EndInclusive &= domainB.EndInclusive || domainB.End.CompareTo(returnDomain.End) > 0;
                        return returnDomain;
                    }
                }
                // Test sequences: 
                //    domainA  |---|
                //    domainB      |-----|
                //    return       |-|
                if (returnDomain.End.CompareTo(domainB.Start) >= 0)
                {
                    if (returnDomain.End.CompareTo(domainB.End) <= 0)
                    {
                        // For partial overlap, the later start is kept. For A = [1,3] and B =
                        // [2,5] the result is [2,3].
                        returnDomain.Start = domainB.Start;
                        returnDomain.StartInclusive = domainB.StartInclusive;
                        return returnDomain;
                    }
                }
                // Test sequences: 
                //    domainA    |---|
                //    domainB  |-----|
                //    return     |-|
                if (domainB.End.CompareTo(returnDomain.Start) >= 0)
                {
                    if (domainB.End.CompareTo(returnDomain.End) <= 0)
                    {
                      returnDomain.End = domainB.End;
                      returnDomain.EndInclusive = domainB.EndInclusive;
                      return returnDomain;
                    }
                }
            }
            return (DomainRange<Tin>)((Domain<Tin>)domainA & domainB); 
        } //   Operator&
        #endregion And Operators 
        #region Minus Operators 

        public static DomainRange<Tin> operator -(DomainRange<Tin> domainA, DomainRange<Tin> domainB)
        {
            if (!domainA.Inverse && !domainB.Inverse && 
                domainA.SubDomains.Count == 0 && domainB.SubDomains.Count == 0)
            {
                //required sequence of start/end domains
                DomainRange<Tin> returnDomain = (DomainRange<Tin>)domainA.Clone();

                // Test sequences: 
                //    domainA  |---|
                //    domainB  |-----|
                //    return   |-|
                if (returnDomain.Start.CompareTo(domainB.Start) <= 0)
                {
                    // These nested conditions cut the overlapped end off A, and the new end's
                    // inclusive flag is flipped from B's start.
                    if (returnDomain.End.CompareTo(domainB.Start) >= 0)
                    {
                        if (returnDomain.End.CompareTo(domainB.End) <= 0)
                        {
                            returnDomain.EndInclusive = !domainB.StartInclusive && (returnDomain.EndInclusive || returnDomain.End.CompareTo(domainB.Start) > 0);
                            returnDomain.End = domainB.Start;
                        }
                    }
                }
                // Test sequences:
                //    domainA    |---|
                //    domainB  |-----|
                //    return          |-|
                if (returnDomain.Start.CompareTo(domainB.Start) >= 0)
                {
                    if (returnDomain.End.CompareTo(domainB.End) >= 0)
                    {
                        if (returnDomain.End.CompareTo(domainB.Start) >= 0)
                        {
                            // The start is moved past B's end and its inclusive flag is flipped
                            // from B's end.
                            returnDomain.StartInclusive = !domainB.EndInclusive && (returnDomain.StartInclusive || returnDomain.Start.CompareTo(domainB.End) < 0);
                            returnDomain.Start = domainB.End;
                        }
                    }
                }
                // Test sequences: 
                //    domainA  |---|
                //    domainB      |-----|
                //    return   |---|
                if (returnDomain.End.CompareTo(domainB.Start) < 0)
                {
                    return returnDomain; 
                }
                
                // Test sequences: 
                //    domainA    |---|
                //    domainB  |-----|
                //    return              |---|
                if (returnDomain.Start.CompareTo(domainB.End) > 0)
                {
                    return returnDomain;
                }
                // Test sequences: 
                //    domainA    |---|
                //    domainB  |---------|
                //    return        empty
                if (returnDomain.Start.CompareTo(domainB.Start) > 0)
                {
                    // A lies strictly inside B, so the whole range is removed and marked empty.
                    if (returnDomain.End.CompareTo(domainB.End) < 0)
                    {
                        returnDomain.IsEmpty = true;
                    }
                }
                // B lies strictly inside A, which one range cannot hold, so B is kept as an
                // exclusive subdomain of A.
                if (returnDomain.Start.CompareTo(domainB.Start) < 0 && returnDomain.End.CompareTo(domainB.End) > 0)
                {
                    return (DomainRange<Tin>)((Domain<Tin>)domainA - (Domain<Tin>)domainB);
                }
               return returnDomain;
            }

            return (DomainRange<Tin>)((Domain<Tin>)domainA - (Domain<Tin>)domainB);
        } //   Operator-
        #endregion Minus Operators 
        #region ExclusiveOr Operators 

        public static DomainRange<Tin> operator ^(DomainRange<Tin> domainA, DomainRange<Tin> domainB)
        {
            // No direct merge exists for exclusive-or, so the general subdomain tree is always
            // used.
            return (DomainRange<Tin>)((Domain<Tin>)domainA ^ (Domain<Tin>)domainB);
        } //   Operator^

        #endregion ExclusiveOr Operators 

        #endregion BinaryOperators

     } //   class DomainRange<Tin>
}
