/*
 * Holds a named group with a sort position, in a form that can be serialized, plus a subclass
 * whose ID can be set in its constructor. Groups can be sorted by Order through CompareByOrder.
 */
using System;
using System.ComponentModel;

namespace LanvaVan.Shared.ViewData
{
    /// <summary>
    /// XmlInclude lets XmlSerializer read and write ClassViewDataGroup instances where
    /// ViewDataGroup is the declared type.
    /// </summary>
    [Serializable] [System.Xml.Serialization.XmlInclude(typeof (ClassViewDataGroup))]
    public class ViewDataGroup
    {
        protected string _groupid = "GroupUnInitialized";
        private int _order;
        [System.Xml.Serialization.XmlAttribute] [ReadOnly(true)]
        public string GroupID
        {
            get { return _groupid; }
            set { _groupid = value; }
        }
        public int Order
        {
            get { return _order; }
            set { _order = value; }
        }
        /// <summary>
        /// Fits Comparison&lt;ViewDataGroup&gt;, so lists sort ascending by Order: Order 3 against
        /// Order 1 gives a positive result, putting 1 first.
        /// </summary>
        public static int CompareByOrder(ViewDataGroup group1,ViewDataGroup group2)
        {
            return group1.Order.CompareTo(group2.Order);
        }

    }

    [Serializable]
    public class ClassViewDataGroup : ViewDataGroup
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances.
        /// </summary>
        public ClassViewDataGroup()
        {
        }

        public ClassViewDataGroup(string groupid)
        {
            _groupid = groupid;
        }
    }
}
