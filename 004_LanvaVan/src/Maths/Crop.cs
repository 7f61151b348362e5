/*
 * Copies an inclusive index range of a list into a new list, in a generic form and in an untyped
 * IList form that builds a List<object>; the input list itself is never modified.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Maths
{
    /// <summary>
    /// Changes array length.
    /// </summary>
    public class Crop
    {
        /// <summary>
        /// Cropping to given indices.
        /// </summary>
        public static List<T> Cropping<T>(List<T> list, int startIndex, int endIndex)
        {
            // Equal start and end indices pass this check and give a one-element result.
            if (endIndex < startIndex)
            {
                throw new Exception("Start index must be smaller than end index");
            }

            List<T> result = new List<T>();
            // An endIndex past the list is clipped at list.Count: a five-item list with start 3
            // and end 10 yields items 3 and 4.
            for (int i = startIndex; i <= endIndex && i < list.Count; i++)
            {
                result.Add(list[i]);
            }
            return result;
        }

        /// <summary>
        /// Cropping to given indices.
        /// </summary>
        public static System.Collections.IList Cropping(System.Collections.IList list, int startIndex, int endIndex)
        {
            if (endIndex < startIndex)
            {
                throw new Exception("Start index must be smaller than end index");
            }

            // The untyped form always builds a List<object>, whatever the element type of the
            // input.
            System.Collections.IList result = new System.Collections.Generic.List<object>();
            for (int i = startIndex; i <= endIndex && i < list.Count; i++)
            {
                result.Add(list[i]);
            }
            return result;
        }
    }
}
