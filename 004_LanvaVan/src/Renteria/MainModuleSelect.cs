/*
 * Holds which interface, PrimaryEI or SecondaryEI, is active and raises SelectionChanged when the
 * selection is replaced by a different value. DetermineActiveEI is a separate static rule that
 * picks the interface from the operating mode and current range.
 */
using System;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    ///summary
    /// Helper class to hide the HRenteriaModule selection and 
    /// to encapsule the corresponing calculations
    public class MainModuleSelect
    {
        public delegate void ModuleSelectEventHandler(object sender, ModuleSelectEventArg e);
        public event ModuleSelectEventHandler SelectionChanged;
        
        private ActiveEI _selection;

        public MainModuleSelect(ActiveEI selection)
        {
            _selection = selection;
        }
        
        public ActiveEI Selection
        {
            get { return _selection; }
            set 
            {
                // Assigning the value already held raises no event.
                if (_selection != value)
                {
                    _selection = value;
                    OnRaisModuleSelectEvent(value);
                }
            }
        }
        
        protected virtual void OnRaisModuleSelectEvent(ActiveEI selection)
        {
            // With no subscribers, the new selection is stored without notification.
            if (SelectionChanged != null)
                SelectionChanged(this, new ModuleSelectEventArg(selection));
        }

        public static ActiveEI DetermineActiveEI(Mode mode, CurrentRange cr)
        {
            // Example: Constant_Power in any range, or any mode with CR06A_5A, gives SecondaryEI;
            // every combination not listed below keeps PrimaryEI.
            ActiveEI active = ActiveEI.PrimaryEI;

            if( (mode == Mode.Constant_Power) 
                || (mode == Mode.Constant_Resistance) 
                || (cr == CurrentRange.CR07A_500mA) 
                || (cr == CurrentRange.CR06A_5A) 
                || (cr == CurrentRange.CR03_50A) )
            {
                active = ActiveEI.SecondaryEI;
            }

            return active;
        }
    }

    public class ModuleSelectEventArg : EventArgs
    {
        private readonly ActiveEI _index;

        public ModuleSelectEventArg(ActiveEI selection)
        {
            _index = selection;
        }

        public ActiveEI Selection
        {
            get { return _index; }
        }
    }
}
