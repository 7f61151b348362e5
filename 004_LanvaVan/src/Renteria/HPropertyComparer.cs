/*
 * Orders properties by one integer rank, where a lower rank sorts first. The rank is the sum of a
 * name rank, a role rank and the provider module's index times five.
 */
namespace LanvaVan.Renteria
{
    using System.Collections.Generic;

    public class HPropertyComparer<T> : IComparer<T> where T : HProperty
    {


        private static int Rank(HProperty p)
        {
            // Example: a property whose name contains the Potential signal text, whose RoleUri
            // contains "Fra" and whose provider is module index 2 ranks 1 + 600 + 10 = 611.
            return RankName(p) + RankWE(p);
        }

        private static int RankModuleIndex(HProperty p, int rank)
        {

            HRenteriaModuleBase module = p.PropertyProvider as HRenteriaModuleBase;
            if (module != null)
            {
                // Only providers that are HRenteriaModuleBase add to the rank; other providers,
                // and a null provider, leave it unchanged.
                rank += module.Index * 5;
            }
            return rank;
        }

        private static int RankWE(HProperty p)
        {
            // A RoleUri that matches none of the substrings keeps 1000, which places it after all
            // of them except "Time".
            int rank = 1000;
            // These checks are not exclusive, so the last substring that matches wins; a RoleUri
            // containing both "EI_" and "Time" gets 1200.
            if (p.RoleUri.Contains("EI_")) { rank = 0; }
            if (p.RoleUri.Contains("BipotArray")) { rank = 100; }
            if (p.RoleUri.Contains("Eqcm")) { rank = 400; }
            if (p.RoleUri.Contains("External")) { rank = 500; }
            if (p.RoleUri.Contains("Fra")) { rank = 600; }
            if (p.RoleUri.Contains("pX1000")) { rank = 700; }
            if (p.RoleUri.Contains("Integrator")) { rank = 800; }
            if (p.RoleUri.Contains("Time")) { rank = 1200; }
            return RankModuleIndex(p, rank);
        }

        private static int RankName(HProperty p)
        {
            int rank = 0;
            // Unlike the role checks, this chain stops at the first match, so a name containing
            // both the Current text and "1" ranks 0.
            if (p.Name.Contains(SystemSignal.Current.ToString()))
            {
                // we want current first, so do not add to rank
            }
            else if(p.Name.Contains(SystemSignal.Potential.ToString()))
            {
                rank += 1;
            }
            else if(p.Name.Contains("Power"))
            {
                rank += 2;
            }
            else if (p.Name.Contains("Resistance"))
            {
                rank += 3;
            }
            else if(p.Name.Contains("Charge"))
            {
                rank += 4;
            }
            else if(p.Name.Contains("1"))
            {
                rank += 20;
            }
            else if(p.Name.Contains("2"))
            {
                rank += 21;
            }
            else
            {
                rank += 25;
            }
            return rank;
        }

        public int Compare(T x, T y)
        {
            int rankX = Rank(x);
            int rankY = Rank(y);
            // Equal ranks compare as 0, so the order of tied properties is left to the sort that
            // uses this comparer.
            return rankX.CompareTo(rankY);
        }
    }
}
