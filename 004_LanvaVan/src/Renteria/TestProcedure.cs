/*
 * Stores a procedure's excluded main modules as one comma-separated string of RenteriaModule names
 * and converts between that string and a list of enum values. Example: the list [M101, PGSTAT204]
 * becomes "M101,PGSTAT204", and parsing that string gives the same list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing.Design;

namespace LanvaVan.Renteria
{
public class TestProcedure
{
    private string _excludeModules = null;

    public string Procedure { get; set; }

    [Editor(typeof(MainModuleSelectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string ExcludedMainModules {
        get
        {
            // A null or empty value is normalized to "", so the getter never returns null.
            if (String.IsNullOrEmpty(_excludeModules))
              ExcludedMainModules = "";

            return _excludeModules;
        }
        set { _excludeModules = value; }
    }

    public List<RenteriaModule> GetExcludedMainModules()
    {
        return GetExcludedMainModules(ExcludedMainModules);
    }

    /// <summary>
    /// An empty or null string gives an empty list; any part that is not a RenteriaModule name
    /// makes Enum.Parse throw.
    /// </summary>
    public static List<RenteriaModule> GetExcludedMainModules(string sm) 
    {
        var l = new List<RenteriaModule>();
        
        if (String.IsNullOrEmpty(sm))
            return l;

        foreach (var s in sm.Split(','))
        {
            l.Add((RenteriaModule) Enum.Parse(typeof (RenteriaModule), s));    
        }

        return l;
    }

    public void SetExcludedMainModules(List<RenteriaModule> l)
    {
        ExcludedMainModules = ExcludedMainModulesToString(l);
    }

    public static string ExcludedMainModulesToString(List<RenteriaModule> l)
    {
        var s = "";

        for (int n = 0; n < l.Count(); n++)
        {
            s += l[n].ToString();
            // A comma goes between items but not after the last one; an empty list gives "".
            if (n != (l.Count() - 1))
                s += ",";
        }

        return s;
    }


}
}
