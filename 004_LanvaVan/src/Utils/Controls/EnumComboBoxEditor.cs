/*
 * Shows a list of text/value pairs in a combo box where the user can only pick from the list, and
 * maps the chosen text back to its stored value. An EnumTypeConverter can supply those pairs from
 * a type's standard values. Add, Insert and assigning a converter change only _listItemValues and
 * set _refillRequired. ReFillCombobox copies the keys into Items on Refresh or before a selection
 * is set, so an item's position in Items matches its position in _listItemValues and SelectedIndex
 * indexes both. An optional default pair is selected when SelectedItemValue is given a value that
 * no other pair holds. EnumTypeConverter caches the type's TypeConverter and builds a string-keyed
 * dictionary from its standard values or from a supplied collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
    /// <summary>
    /// PropertyGrid editor for Enum. Shows only items with supported conversion
    /// </summary>
    public class EnumComboBoxEditor : ComboBox
    {
        /// <summary>
        /// Holds the display text and value of each item; its order sets the item indexes, and its
        /// keys are the texts shown in the combo.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> _listItemValues = new List<KeyValuePair<string, object>>();
        private readonly ToolTip _toolTip;
        private EnumTypeConverter _enumTypeConverter;
        /// <summary>
        /// Starts true so the first Refresh or selection fills Items, even if nothing has been
        /// added since construction.
        /// </summary>
        private bool _refillRequired = true;
        /// <summary>
        /// Composite format applied to each converter string: "{0}" leaves the text unchanged,
        /// while "Mode: {0}" shows an enum member Fast as "Mode: Fast".
        /// </summary>
        private string _formatString = "{0}";
        private string _toolTipText;
        /// <summary>
        /// Stays default(KeyValuePair), with null key and value, until SetDefaultItem finds a
        /// match; comparisons against it use struct equality of key and value.
        /// </summary>
        private KeyValuePair<string, object> _defaultKvp;
        private IContainer components;

        public EnumComboBoxEditor()
        {
            InitializeComponent();

            // DropDownList blocks typed text, so the selection is either one of the filled items
            // or none.
            DropDownStyle = ComboBoxStyle.DropDownList;
            BackColor = Color.FromKnownColor(KnownColor.Control);
            FlatStyle = FlatStyle.Popup;
            _toolTip = new ToolTip();
        }

        public override void Refresh()
        {
            // The refill runs before base.Refresh so the repaint shows the current pairs.
            ReFillCombobox();
            base.Refresh();
        }

        private void ReFillCombobox()
        {
            // When nothing changed, Items is not cleared, so the current selection stays.
            if (_refillRequired)
            {
                Items.Clear();
                foreach (KeyValuePair<string, object> kvp in _listItemValues)
                {
                    Items.Add(kvp.Key);
                }
                _refillRequired = false;
            }
        }

        public string ItemFormatString
        {
            get
            {
                return _formatString;
            }
            set
            {
                // Only marks a refill; texts already in the list keep the old format, so set this
                // before assigning EnumTypeConverter.
                _formatString = value;
                _refillRequired = true;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EnumTypeConverter EnumTypeConverter
        {
            get
            {
                return _enumTypeConverter;
            }
            set
            {
                // Removes the previous converter's entries by rebuilding their texts with the
                // current ItemFormatString; for a text that is not found, FindKeyValuePair returns
                // the empty pair.
                if (_enumTypeConverter != null)
                {
                    foreach (string enumString in EnumTypeConverter.GetItems().Keys)
                    {
                        string formattedString = string.Format(ItemFormatString, enumString);
                        _listItemValues.Remove(FindKeyValuePair(formattedString));
                    }
                }
                _enumTypeConverter = value;
                if (EnumTypeConverter != null)
                {
                    // Converter items are appended after any items already added, so items added
                    // earlier keep the lower indexes.
                    foreach (KeyValuePair<string, object> kvp in EnumTypeConverter.GetItems())
                    {
                        Add(string.Format(ItemFormatString, kvp.Key), kvp.Value);
                    }
                }
                _refillRequired = true;
            }
        }

        /// <summary>
        /// Also marks the new item as default; the default is looked up by text, so when texts
        /// repeat the first one wins.
        /// </summary>
        public void Add(string itemText, object value, bool defaultItem)
        {
            Add(itemText, value);
            if (defaultItem)
            {
                SetDefaultItem(itemText);
            }
        }

        public void Add(string itemText, object value)
        {
            _listItemValues.Add(new KeyValuePair<string, object>(itemText, value));
            _refillRequired = true;
        }

        public void Insert(int index, string itemText, object value, bool defaultItem)
        {
            Insert(index, itemText, value);
            if (defaultItem)
            {
                SetDefaultItem(itemText);
            }
        }

        public void Insert(int index, string itemText, object value)
        {
            // The index is into the pair list, so it also becomes the item's position in Items
            // after the next refill.
            _listItemValues.Insert(index, new KeyValuePair<string, object>(itemText, value));
            _refillRequired = true;
        }

        private KeyValuePair<string, object> SelectedKeyValuePair
        {
            get
            {
                // Needs a selection: with SelectedIndex at -1, the list indexer throws
                // ArgumentOutOfRangeException.
                return _listItemValues[SelectedIndex];
            }
            set
            {
                // Refilling first makes the index taken from the pair list valid in Items; a pair
                // that is not in the list gives -1, which clears the selection.
                ReFillCombobox();
                SelectedIndex = _listItemValues.IndexOf(value);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedItemValue
        {
            get
            {
                return SelectedKeyValuePair.Value;
            }
            set
            {
                ReFillCombobox();
                // Example: with ("(Auto)", X) as default and ("X", X) as an ordinary item, setting
                // X selects "X" because the lookup skips the default. A value held by no pair
                // selects "(Auto)". With no default set, IndexOf receives the empty pair, returns
                // -1 and the selection is cleared.
                KeyValuePair<string, object> kvp = FindKeyValuePair(value);
                SelectedIndex = _listItemValues.IndexOf(kvp.Equals(default(KeyValuePair<string, object>)) ? _defaultKvp : kvp);
            }
        }

        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // The range check covers the -1 raised when the selection is cleared; the tooltip
            // repeats the selected text, or is removed when null.
            ToolTipText = SelectedIndex >= 0 && SelectedIndex < _listItemValues.Count ? SelectedKeyValuePair.Key : null;
        }

        private string ToolTipText
        {
            get { return _toolTipText; }
            set
            {
                _toolTipText = value;
                _toolTip.SetToolTip(this, value);
            }
        }

        private KeyValuePair<string, object> FindKeyValuePair(object value)
        {
            foreach (KeyValuePair<string, object> kvp in _listItemValues)
            {
                // Returns the first pair whose value matches, skipping the default pair so it
                // cannot hide an ordinary item with the same value.
                if (kvp.Value.Equals(value) && (!kvp.Equals(_defaultKvp)))
                {
                    return kvp;
                }
            }
            // The empty pair means no match; callers compare against default(KeyValuePair) rather
            // than null.
            return new KeyValuePair<string, object>();
        }

        private KeyValuePair<string, object> FindKeyValuePair(string itemText)
        {
            foreach (KeyValuePair<string, object> kvp in _listItemValues)
            {
                // Case-sensitive ordinal comparison on the displayed text.
                if (kvp.Key.Equals(itemText))
                {
                    return kvp;
                }
            }
            return new KeyValuePair<string, object>();
        }

        public void SelectDefaultItem()
        {
            // Goes through SelectedKeyValuePair so Items is refilled before the index is set.
            SelectedKeyValuePair = _defaultKvp;
        }

        public void SetDefaultItem(string stringItem)
        {
            // An unknown text leaves the empty pair as the default, and selecting it later selects
            // nothing.
            _defaultKvp = FindKeyValuePair(stringItem);
        }

        public bool IsDefaultItem(KeyValuePair<string, object> kvp)
        {
            return kvp.Equals(_defaultKvp);
        }

        public bool IsDefaultItemSelected()
        {
            // Throws, as SelectedKeyValuePair does, when nothing is selected.
            return IsDefaultItem(SelectedKeyValuePair);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }

    /// <summary>
    /// Wrapper class for a System.Type, providing convenient access to standard values
    /// </summary>
    public class EnumTypeConverter
    {
        /// <summary>
        /// Created on the first read of TypeConverter and reused after that.
        /// </summary>
        private TypeConverter _tc;
        /// <summary>
        /// When null, the converter's standard values are used; SetStandardItems can supply a
        /// smaller list.
        /// </summary>
        private ICollection _standardItems;

        internal EnumTypeConverter(System.Type type)
        {
            Type = type;
        }

        public System.Type Type { get; }

        public TypeConverter TypeConverter
        {
            get
            {
                if (_tc == null)
                {
                    _tc = TypeDescriptor.GetConverter(Type);
                }

                return _tc;
            }
        }

        public void SetStandardItems(ICollection standardItems)
        {
            // Passing null goes back to the converter's standard values.
            _standardItems = standardItems;
        }

        private ICollection GetStandardItems()
        {
            ICollection items = _standardItems;

            if (items == null)
            {
                items = TypeConverter.GetStandardValues();
            }

            return items;
        }

        public Dictionary<string, object> GetItems()
        {
            Dictionary<string, object> items = new Dictionary<string, object>();

            foreach (object item in GetStandardItems())
            {
                // Keyed by the converter's string form; if two items convert to the same string,
                // Dictionary.Add throws ArgumentException.
                items.Add(TypeConverter.ConvertToString(item), item);
            }

            return items;
        }

        public object ConvertFromString(string valueString)
        {
            return TypeConverter.ConvertFromString(valueString);
        }

        public string ConvertToString(object value)
        {
            return TypeConverter.ConvertToString(value);
        }
    }
}
