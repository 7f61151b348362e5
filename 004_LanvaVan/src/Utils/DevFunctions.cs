/*
 * Helpers for locating items inside a WinForms PropertyGrid, found by walking up to the root and
 * then searching down.
 */
using System;
using System.Windows.Forms;

namespace LanvaVan.Utils {
    public class DevFunctions {
        public static GridItem GetRootGridItem(PropertyGrid propertyGrid) {
            GridItem parent = propertyGrid.SelectedGridItem;
            
            // Climbs from the selected item through its parents to the root, so an item must be
            // selected.
            while (parent.GridItemType != GridItemType.Root)
                parent = parent.Parent;
            return parent;
        }

        public static GridItem FindGridItem(PropertyGrid propertyGrid, string label) {
            return FindGridItem(GetRootGridItem(propertyGrid).GridItems, label);
        }

        /// <summary>
        /// Depth-first search: each item is checked before its children. It returns the first
        /// exact, case-sensitive label match, or null when nothing matches.
        /// </summary>
        private static GridItem FindGridItem(GridItemCollection gridItems, string label) {
            foreach (GridItem gridItem in gridItems) {
                if (gridItem.Label.Equals(label))
                    return gridItem;
                else {
                    GridItem result = FindGridItem(gridItem.GridItems, label);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }
    }
}
