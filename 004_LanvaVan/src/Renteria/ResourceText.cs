/*
 * Turns role strings into display text for the UI. GetDisplayName picks a path from the role's
 * form: derivative mark, external calculated property, dotted path, module role or plain resource
 * key. The derivative and dotted paths call back into GetDisplayName for their parts. Names come
 * from the Resource string table. External property names and units come from the default
 * instrument's calculated properties when an instrument is present.
 */
using System;
using System.Linq;
using System.Text;

using LanvaVan.Renteria;

using LanvaVan.Properties;





namespace LanvaVan.Renteria
{
    public class ResourceText
    {

        #region private part

        private static string GetModuleDisplayName(string role)
        {
            // Expects at least two underscore parts, with a numeric second part. For example,
            // "X_2" gets index 3. When the first part equals the BipotArray module role's text,
            // index 0 becomes 2.
            string[] roles = role.Split(new string[] { "_" }, StringSplitOptions.None);
            string r = roles[0];
            int i = Convert.ToInt32(roles[1]);
            i++; // make it 1 based
            if (r.Equals(ModuleRole.BipotArray.ToString()))
            {
                i++; // skip reference electrode
            }               
            // A prefix with no translation is logged and shown as is, so the result is still
            // "prefix(n)".
            r = Resource.ResourceManager.GetString(r);
            if (r == null)
            {
                Console.WriteLine("ResourceText.GetModuleDisplayName(): No translation for {0}", roles[0]);
                r = roles[0];
            }
            r = string.Format("{0}({1})", r, i);

            return r;
        }


        private static string GetSplitDisplayName(string role)
        {
           // Each segment is resolved on its own through GetDisplayName. Only segments that
           // resolve to an empty string are dropped; unknown ones come back prefixed with '!'.
           return string.Join(".", role.Split('.').Select(s=>GetDisplayName(s)).Where(s=> !string.IsNullOrEmpty(s)));
        }


        private static string GetExternalDisplayName (string role)
        {
            string[] roles = role.Split(new string[] { "." }, StringSplitOptions.None);
            string s = GetDisplayName(roles[0]);

            // Segments after the first are looked up as calculated properties under the first
            // segment. A segment with no matching HCalcExternalProperty is skipped, so only names
            // that are found are appended.
            for (int i = 1; i < roles.Length; i++)
            {
                // Without a default instance or instrument, the whole role falls back to plain
                // dotted resolution.
                if (TheRenteria.DefaultInstance == null || TheRenteria.DefaultInstance.GetInstrument() ==null)
                {
                    return GetSplitDisplayName(role);
                }
                HCalcExternalProperty p = TheRenteria.DefaultInstance.GetInstrument().Signals.CalcProperties.FindPropertyByRole(roles[0], roles[i]) as HCalcExternalProperty;
                if (p != null)
                {
                    s = string.Format("{0}.{1}", s, p != null ? p.DisplayName : "No name");
                }
            }

            return s;
        }


        public static string GetExternalDisplayUnit(string role)
        {
            string[] roles = role.Split(new string[] { "." }, StringSplitOptions.None);

            // Returns the unit of the first segment that matches a calculated property. A role
            // with no dot, no instrument or no match gives an empty string.
            for (int i = 1; i < roles.Length; i++)
            {
                
                if (TheRenteria.DefaultInstance == null || TheRenteria.DefaultInstance.GetInstrument() ==null)
                {
                    return string.Empty;
                }
                HCalcExternalProperty p = TheRenteria.DefaultInstance.GetInstrument().Signals.CalcProperties.FindPropertyByRole(roles[0], roles[i]) as HCalcExternalProperty;
                if (p != null)
                {
                    return p.Unit;
                }
            }
            return string.Empty;
        }




        #endregion //private part


        /// <param name="roleUri">
        /// modul role like "Comp1_Pot_Pot" 
        /// or regular role uri "EObject.System.Voltage.uV"
        /// </param>
        public static string GetDisplayName(string roleUri)
        {
            // The order of checks matters. A derivative mark wins over everything, and any other
            // dotted role is split before the underscore test, so module parts inside a dotted
            // role are still resolved segment by segment.
            if (roleUri.Contains("'" ))
            {
                return GetDerivativeDisplayName(roleUri);
            }
            else if (roleUri.Contains(".CalcExternal"))
            {
                return GetExternalDisplayName(roleUri);
            }
            else if (roleUri.Contains("."))
            {
                return GetSplitDisplayName(roleUri);
            }
            else if (roleUri.Contains("_")) //Modul
            {
                return GetModuleDisplayName(roleUri);
            }
            else
            {
                string s = Resource.ResourceManager.GetString(roleUri);
                if (s != null) return s;

                // The '!' prefix marks a key that has no translation.
                return string.Format("!{0}", roleUri);
            }
            
        }

        private static  string GetDerivativeDisplayName(string roleUri)
        {
            // Only the text before the first apostrophe is resolved.
            string s = GetDisplayName(roleUri.Split('\'')[0]);

            string[] ss = s.Split('.');
            // For example, a base name that resolves to "a.b.c" becomes "b.a.c", giving
            // "db.a.c/dt". Names with one or two parts keep their order.
            if (ss.Length > 2)
            {
                // make the suffix lookup derivative pretty
                s = ss[1] + "." + ss[0] + "." + string.Join(".", ss.Skip(2));
            }

            return string.Format("d{0}/dt", s);
        }

        public static string GetDisplayName(HEIObjectBase heiObject)
        {
            return GetDisplayName(heiObject.RoleUri);
        }

        public static string GetDisplayName(SystemSignal signal)
        {
            return GetDisplayName(signal.ToString());
        }


        public static string GetValidationStringGeneral_NoRenteriaConnection()
        {
            return Resource.ValidationStringGeneral_NoRenteriaConnection;
        }




    }
}
