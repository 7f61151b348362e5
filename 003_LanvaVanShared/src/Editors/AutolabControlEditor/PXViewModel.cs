/*
 * View model for one module's Mode and CellSetup settings, each of which keeps its enum private
 * and exposes two booleans suited to a pair of radio buttons. Reads and writes pass through the
 * base class, which puts the module display name and a dot in front of the name and forwards it to
 * the parent view model.
 */
using LanvaVan.Renteria;
using static LanvaVan.Renteria.PX1000;
using System;

namespace LanvaVan.Shared.Editors.AutolabControlEditor
{
    internal class PXViewModel : AutolabControlSubViewModel
    {
        public PXViewModel(HRenteriaModuleBase module, AutolabControlViewModel parent)
            : base(module, parent)
        {
        }

        #region Mode

        private ModepX1000 Mode
        {
            get
            {
                return GetValue<ModepX1000>("Mode");
            }
            set
            {
                SetValue("Mode", value);
            }
        }

        /// <summary>
        /// True when Mode is pH. A false value, as sent by a radio button being cleared, is
        /// ignored, so only the checked choice writes Mode.
        /// </summary>
        public Boolean ModePh
        {
            get
            {
                return Mode == ModepX1000.pH;
            }
            set
            {
                if (value)
                {
                    Mode = ModepX1000.pH;
                }
            }
        }

        public Boolean ModePx
        {
            get
            {
                return Mode == ModepX1000.pX;
            }
            set
            {
                if (value)
                {
                    Mode = ModepX1000.pX;
                }
            }
        }

        public Boolean ModeChanged
        {
            get
            {
                return IsChanged("Mode");
            }
        }
        #endregion

        #region CellSetup

        private ReferenceModepX1000 CellSetup
        {
            get
            {
                return GetValue<ReferenceModepX1000>("CellSetup");
            }
            set
            {
                SetValue("CellSetup", value);
            }
        }

        /// <summary>
        /// True when CellSetup is UNREF, while SameCellSetup is true for REF; as with the mode
        /// pair, only setting true writes the value.
        /// </summary>
        public Boolean SeparateCellSetup
        {
            get
            {
                return CellSetup == ReferenceModepX1000.UNREF;
            }
            set
            {
                if (value)
                {
                    CellSetup = ReferenceModepX1000.UNREF;
                }
            }
        }

        public Boolean SameCellSetup
        {
            get
            {
                return CellSetup == ReferenceModepX1000.REF;
            }
            set
            {
                if (value)
                {
                    CellSetup = ReferenceModepX1000.REF;
                }
            }
        }

        /// <summary>
        /// Forwards to the parent's IsChanged for this module's CellSetup, which covers both
        /// booleans of the pair.
        /// </summary>
        public Boolean CellSetupChanged
        {
            get
            {
                return IsChanged("CellSetup");
            }
        }

        #endregion
    }
}
