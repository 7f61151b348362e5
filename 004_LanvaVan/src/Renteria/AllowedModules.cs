/*
 * Builds several parallel lists of submodules for each main hardware module from the module
 * database, and saves them to an XML file. Modules3 holds the main modules. Entry i of Modules1,
 * Modules2, Modules4 and Modules5 belongs to the main module at index i of Modules3, so these
 * lists must grow in step. MakeDefaultContent fills the lists through the AddModuleToList
 * overloads, which append a new row to all five lists the first time a main module is seen. The
 * Get methods look up a main module's index and return that row, and Save pads rows before
 * serializing the whole object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public class AllowedModules
    {
        /// <summary>
        /// Target of Save; the folder comes from EcoEnvironment and is shared by all users.
        /// </summary>
        private readonly string _fullFileName = System.IO.Path.Combine(EcoEnvironment.GetAllUsersApplicationDataFolder(), "HWA.xml");

        /// <summary>
        /// Starts with five empty lists, so every getter returns null until Initialize adds main
        /// modules.
        /// </summary>
        public AllowedModules()
        {
            Modules1 = new List<SubModule>();
            Modules2 = new List<SubModule>();
            Modules3 = new List<RenteriaModule>();
            Modules4 = new List<SubModule>();
            Modules5 = new List<SubModule>();
        }

        /// <summary>
        /// Only appends, because nothing clears the lists first; a second call adds each submodule
        /// a second time to rows that already exist.
        /// </summary>
        public void Initialize()
        {
            MakeDefaultContent();
        }

        /// <summary>
        /// Adds one submodule under each of several main modules by repeating the single-entry
        /// overload.
        /// </summary>
        private void AddModuleToList(IList<SubModule> listToUse, IList<RenteriaModule> mainModules, RenteriaModule subModule)
        {
            foreach (RenteriaModule mainModule in mainModules)
            {
                this.AddModuleToList(listToUse, mainModule, subModule);
            }
        }

        private void AddModuleToList(IList<SubModule> listToUse, RenteriaModule mainModule, IList<RenteriaModule> subModules)
        {
            foreach (RenteriaModule subModule in subModules)
            {
                this.AddModuleToList(listToUse, mainModule, subModule);
            }
        }

        /// <summary>
        /// The index found in Modules3 is applied to listToUse, which only works because
        /// AddEntryToLocalLists grows every list together; a list out of step would put the
        /// submodule in the wrong row or throw ArgumentOutOfRangeException. Duplicate submodules
        /// are not filtered.
        /// </summary>
        private void AddModuleToList(IList<SubModule> listToUse, RenteriaModule mainModule, RenteriaModule subModule)
        {
            if (!this.Modules3.Contains(mainModule))
            {
                this.AddEntryToLocalLists(mainModule);
            }
            int index = this.Modules3.IndexOf(mainModule);
            listToUse[index].Add(subModule);
        }

        /// <summary>
        /// Appends the main module and one empty row to each of the four SubModule lists, keeping
        /// index i aligned across all five.
        /// </summary>
        private void AddEntryToLocalLists(RenteriaModule newEntry)
        {
            this.Modules3.Add(newEntry);
            this.Modules1.Add(new SubModule());
            this.Modules4.Add(new SubModule());
            this.Modules2.Add(new SubModule());
            this.Modules5.Add(new SubModule());
        }

        /// <summary>
        /// For each main module, Modules1 collects on-board, required and not-allowed modules
        /// together, Modules4 gets on-board plus required, and Modules2 gets not-allowed only;
        /// Modules5 keeps its empty row.
        /// </summary>
        private void MakeDefaultContent()
        {
            foreach (RenteriaModule mainModule in LanvaVan.Renteria.AutolabHardware.ModuleDataBase.MainModules)
            {
                this.AddModuleToList(this.Modules4, mainModule, LanvaVan.Renteria.AutolabHardware.ModuleDataBase.OnBoardModules(mainModule));
                this.AddModuleToList(this.Modules1, mainModule, LanvaVan.Renteria.AutolabHardware.ModuleDataBase.OnBoardModules(mainModule));
                this.AddModuleToList(this.Modules4, mainModule, LanvaVan.Renteria.AutolabHardware.ModuleDataBase.RequiredModules(mainModule));
                this.AddModuleToList(this.Modules1, mainModule, LanvaVan.Renteria.AutolabHardware.ModuleDataBase.RequiredModules(mainModule));
                this.AddModuleToList(this.Modules2, mainModule, LanvaVan.Renteria.AutolabHardware.ModuleDataBase.NotAllowedModules(mainModule));
                this.AddModuleToList(this.Modules1, mainModule, LanvaVan.Renteria.AutolabHardware.ModuleDataBase.NotAllowedModules(mainModule));
            }
        }

        /// <summary>
        /// Returns the stored row itself, not a copy, so a caller's changes alter this object's
        /// state; returns null when the main module is unknown.
        /// </summary>
        public List<RenteriaModule> GetDisabledModules(RenteriaModule main)
        {
            int rIndex = -1;
            if (this.Modules3 != null) rIndex = this.Modules3.IndexOf(main);
            return rIndex < 0 ? null : this.Modules1[rIndex];
        }

        public List<RenteriaModule> GetForbiddenModules(RenteriaModule main)
        {
            int rIndex = -1;
            if (this.Modules3 != null) rIndex = this.Modules3.IndexOf(main);
            return rIndex < 0 ? null : this.Modules2[rIndex];
        }

        public List<RenteriaModule> GetObligatoryModules(RenteriaModule main)
        {
            int rIndex = -1;
            if (this.Modules3 != null) rIndex = this.Modules3.IndexOf(main);
            return rIndex < 0 ? null : this.Modules4[rIndex];
        }

        public List<RenteriaModule> GetHiddenModules(RenteriaModule main)
        {
            int rIndex = -1;
            if (this.Modules3 != null) rIndex = this.Modules3.IndexOf(main);
            return rIndex < 0 ? null : this.Modules5[rIndex];
        }

        /// <summary>
        /// Adds empty rows to Modules1, Modules4 and Modules2 until each has as many as Modules3,
        /// then writes the whole object, including all five lists, to the XML file.
        /// </summary>
        public void Save()
        {
            if (this.Modules3 != null)
            {
                int count = this.Modules3.Count;
                while (this.Modules1.Count < count)
                {
                    this.Modules1.Add(new SubModule());
                }
                while (this.Modules4.Count < count)
                {
                    this.Modules4.Add(new SubModule());
                }
                while (this.Modules2.Count < count)
                {
                    this.Modules2.Add(new SubModule());
                }
            }
            LanvaVan.Utils.XmlSerialize.Save(this._fullFileName, this);
        }

        [Description("Disabled modules")]
        public List<SubModule> Modules1 { get; set; }

        [Description("Not-available modules")]
        public List<SubModule> Modules2 { get; set; }

        [Description("Main modules")]
        public List<RenteriaModule> Modules3 { get; set; }

        [Description("Fixed (available) modules")]
        public List<SubModule> Modules4 { get; set; }

        [Description("Hidden modules")]
        public List<SubModule> Modules5 { get; set; }
    }
}
