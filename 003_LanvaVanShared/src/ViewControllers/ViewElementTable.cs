using System;
using System.Collections;

namespace LanvaVan.Shared.ViewControllers
{
    /// <summary>
    /// Table mit den Lokalisationsnamen der Control.
    /// </summary>
    public class ViewElementTable : Hashtable
    {
        /// <summary>
        /// SubRoles enumarator
        /// </summary>
        public enum ViewElements
        {
            /// <summary>
            /// Baum des Protokolls
            /// </summary>
            ProcedureTreeview,
            /// <summary>
            /// PeldaDor-Controller 1
            /// </summary>
            PeldaDor1,
            /// <summary>
            /// PeldaDor-Controller 2
            /// </summary>
            PeldaDor2,
            /// <summary>
            /// PeldaDor-Controller 3
            /// </summary>
            PeldaDor3,
            /// <summary>
            /// PeldaDor-Controller 4
            /// </summary>
            PeldaDor4,
            /// <summary>
            /// Hand-Kontrolle
            /// </summary>
            ViewElementControl,
            /// <summary>
            /// Status-Label 1
            /// </summary>
            StatusLabel1,
            /// <summary>
            /// Status-Label 2
            /// </summary>
            StatusLabel2,
            /// <summary>
            /// PG-Display
            /// </summary>
            PGDisplay,
            /// <summary>
            /// RealtimeDisplay
            /// </summary>
            RealtimeDisplay,
            /// <summary>
            /// Steuerung der FIA-Pumpe
            /// </summary>
            FIAManualControl
        }

        /// <summary>
        /// Veruendet Role-String in passende ViewElements
        /// </summary>
        /// <param name="Role">Role-String</param>
        /// <returns>Passendes <see cref="ViewElements"/> wenn nicht gefunden Role-String</returns>
        public static object MapRole(string Role)
		{
			// Known role names map to ViewElements; unknown roles are returned unchanged as
			// strings, so callers must handle both types.
			switch (Role)
			{
				case "TreeView":
					return ViewElements.ProcedureTreeview;
				case "PlotController1":
					return ViewElements.PeldaDor1;
				case "PlotController2":
					return ViewElements.PeldaDor2;
				case "PlotController3":
					return ViewElements.PeldaDor3;
				case "PlotController4":
					return ViewElements.PeldaDor4;
				case "ManualControl":
					return ViewElements.ViewElementControl;
				case "Status1":
					return ViewElements.StatusLabel1;
				case "Status2":
					return ViewElements.StatusLabel2;
				case "PGDisplay":
					return ViewElements.PGDisplay;
				case "RealtimeDisplay":
					return ViewElements.RealtimeDisplay;
				case "FIAManualControl":
					return ViewElements.FIAManualControl;
				default:
					return Role;
			}
		}
	}
}
