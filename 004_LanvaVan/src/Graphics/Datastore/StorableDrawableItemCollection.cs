/*
 * Holds a serializable snapshot of user-placed drawables so a DrawableCollection can be stored and
 * restored. The constructor converts each IPlotDrawable to a StorableDrawableItem and keeps only
 * some of them, and ApplyTo clears the target and re-adds each stored item through AddNew.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils;

namespace LanvaVan.Graphics.Datastore
{
    [Serializable ()]
    public class StorableDrawableItemCollection
    {
        /// <summary>
        /// Stays null after the parameterless constructor, and ApplyTo then leaves the target
        /// empty.
        /// </summary>
        public StorableDrawableItem[] Collection;

        public StorableDrawableItemCollection () { }

        public StorableDrawableItemCollection (DrawableCollection drawableCollection)
        {
            
            List<StorableDrawableItem> items = new List<StorableDrawableItem> ();
            foreach (IPlotDrawable drawable in drawableCollection)
            {
                StorableDrawableItem item = new StorableDrawableItem (drawable);
                // Items with any other name, and items whose type is Unspecified, are dropped.
                if (drawable.Name == "UserItem" && item.Type != DrawableCollection.DrawableType.Unspecified)
                {
                    items.Add (item);
                }
            }

            int count = items.Count;
            Collection = new StorableDrawableItem[count];
            int i = 0;
            foreach (StorableDrawableItem it in items)
            {
                Collection [i++] = it;
            }
            
        }

        public void ApplyTo (DrawableCollection drawableCollection)
        {
            // Clearing happens before the null check, so applying an empty snapshot still removes
            // the existing drawables.
            drawableCollection.Clear ();
            if (Collection == null) return;

            foreach (StorableDrawableItem it in Collection)
            {
                // The stored location picks the AddNew overload. A NaN XYZ position uses the 2D
                // location. A Z of exactly 0.0 becomes an XYPosition built from the XYZ index, X
                // and Y. Any other Z keeps the 3D position.
                if (XYZPosition.IsNaN (it.LocationXYZ))
                {
                    drawableCollection.AddNew (it.Type, it.LocationXY, it.Name, it.Text, it.TextFont.GetColor (), it.TextFont.GetFont (), it.Angle, it.Length);
                }
                else
                if (it.LocationXYZ.Z == 0.0)
                {
                    drawableCollection.AddNew (it.Type, new XYPosition (it.LocationXYZ.Index, it.LocationXYZ.X, it.LocationXYZ.Y), it.Name, it.Text, it.TextFont.GetColor (), it.TextFont.GetFont (), it.Angle, it.Length);
                }
                else
                {
                    drawableCollection.AddNew (it.Type, it.LocationXYZ, it.Name, it.Text, it.TextFont.GetColor (), it.TextFont.GetFont (), it.Angle, it.Length);
                }
            }
        }
        
    }
}
