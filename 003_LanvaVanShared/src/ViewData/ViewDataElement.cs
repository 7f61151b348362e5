/*
 * Describes how a command and its parameters and properties are labelled and shown, as a tree of
 * elements loaded from XML. Elements carry a resource key, an order, a format string and display
 * flags, with typed children for parameters and properties. The static helpers look up localized
 * text, format a parameter or property value of a command as a string, and copy names, texts and
 * units from an element onto a command and its parameters.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Shared;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Shared.ViewData
{
	/// <summary>
	/// The XmlInclude attributes let the serializer read and write the three derived element types
	/// inside SubViewDataElements lists.
	/// </summary>
	[Serializable()]
	[XmlInclude(typeof(LanvaVan.Shared.ViewData.ClassViewDataElement))]
	[XmlInclude(typeof(LanvaVan.Shared.ViewData.ParameterViewDataElement))]
	[XmlInclude(typeof(LanvaVan.Shared.ViewData.PropertyViewDataElement))]
	public class ViewDataElement
	{
		private string _formatString = string.Empty;
		private string _recourceID;
		private string _key;
		private int _order;
		private bool _readOnly;
		private bool _showInSummary;
		private ViewMode _viewMode = ViewMode.Normal;
		/// <summary>
		/// Records that the child list has been sorted once by SubViewDataElementsSorted.
		/// </summary>
		private bool _isSorted = false;
		System.Collections.Generic.List<ViewDataElement> _subViewDataElements = new System.Collections.Generic.List<ViewDataElement>();

		public System.Collections.Generic.List<ViewDataElement> SubViewDataElements
		{
			get
			{
				return _subViewDataElements;
			}
			set
			{
				_subViewDataElements = value;
			}
		}

		public ViewDataElement FindSubElement(string name)
		{
			// Parameter children are searched first, so a parameter and a property with the same
			// name resolve to the parameter.
			var subElement = FindParameterSubElement(name);
			if (subElement != null)
			{
				return subElement;
			}
			return FindPropertySubElement(name);
		}
		public ParameterViewDataElement FindParameterSubElement(string parameterName)
		{
			// Only children of the requested type are checked, and the first one whose name
			// matches is returned.
			foreach (ParameterViewDataElement viewDataElement in GetSubViewDataElements<ParameterViewDataElement>())
			{
				if (viewDataElement.ParameterName.Equals(parameterName))
					return viewDataElement;
			}
			return null;
		}

		public PropertyViewDataElement FindPropertySubElement(string propertyName)
		{
			foreach (PropertyViewDataElement viewDataElement in GetSubViewDataElements<PropertyViewDataElement>())
			{
				if (viewDataElement.PropertyName.Equals(propertyName))
					return viewDataElement;
			}
			return null;
		}

		public System.Collections.Generic.IEnumerable<T> GetSubViewDataElements<T>() where T : ViewDataElement
		{
			foreach (ViewDataElement viewDataElement in SubViewDataElements)
			{
				// Filtering is lazy: children are tested while the caller enumerates.
				if (viewDataElement is T)
					yield return (T)viewDataElement;
			}
		}

		/// <summary>
		/// Not serialized, since it returns the same list as SubViewDataElements.
		/// </summary>
		[XmlIgnore]
		public System.Collections.Generic.List<ViewDataElement> SubViewDataElementsSorted
		{
			get
			{
				if (!_isSorted)
				{
					// Sorts the stored list in place by Order on first access; later calls return
					// it without sorting again. List.Sort is not stable, so children with equal
					// Order may change places.
					_subViewDataElements.Sort(CompareByOrder);
					_isSorted = true;
				}
				return _subViewDataElements;
			}
		}

		[XmlAttribute()]
		public virtual string Key
		{
			set
			{
				_key = value;
			}
			get
			{
				return _key;
			}
		}
		public virtual string RecourceID
		{
			set
			{
				_recourceID = value;
			}
			get
			{
				return _recourceID;
			}
		}
		public int Order
		{
			set
			{
				_order = value;
			}
			get
			{
				return _order;
			}
		}
		public ViewMode ViewMode
		{
			set
			{
				_viewMode = value;
			}
			get
			{
				return _viewMode;
			}
		}
		public bool ShowInSummary
		{
			set
			{
				_showInSummary = value;
			}
			get
			{
				return _showInSummary;
			}
		}
		public bool ReadOnly
		{
			set
			{
				_readOnly = value;
			}
			get
			{
				return _readOnly;
			}
		}
		public string FormatString
		{
			set
			{
				_formatString = value;
			}
			get
			{
				return _formatString;
			}
		}
		/// <summary>
		/// Ermittelt den String aus den gegebenen Resourcen.
		/// </summary>
		/// <param name="key">Der Resource-Schlüssel</param>
		/// <returns>Einen lokalen String.</returns>
		public static string GetResourceString(string key)
		{
			// A null key yields null instead of a lookup; ResourceManager.GetString also returns
			// null for a missing key.
			if (key == null) return null;
			return LanvaVan.Shared.ViewData.Resources.ResourceManager.GetString(key);
		}
		/// <summary>
		/// Ermittelt den Description-Text aus den gegebenen Resourcen.
		/// </summary>
		/// <param name="key">Der Resource-Schlüssel</param>
		/// <returns>Einen lokalen String.</returns>
		public static string GetResourceDescription(string key)
		{
			if (key == null) return null;
			return LanvaVan.Shared.ViewData.Descriptions.ResourceManager.GetString(key);
		}
		/// <summary>
		/// Gibt den Wert des Properties formatiert als String zurück.
		/// </summary>
		/// <param name="command">Der Kommandos aksiv ist.</param>
		/// <param name="vde">Die Viewdaten</param>
		public static string GetFormattedValue(ICommand command, ViewDataElement vde)
		{
			if (vde == null)
			{
				// Placeholder strings such as "null?" are returned instead of throwing, so callers
				// can put the result straight into text.
				return "null?";
			}
			object propertyValue = null;
			string propertyName = string.Empty;
			var paramVDE = vde as ParameterViewDataElement;
			if (paramVDE != null)
			{
				propertyName = paramVDE.ParameterName;
				// For a parameter element, the parameter's value is taken and the lookup target
				// switches to the parameter's parent command.
				if (command.CommandParameters13.Contains(paramVDE.ParameterName))
				{
					var parameter = command.CommandParameters13[paramVDE.ParameterName];
					propertyValue = parameter.Value;
					// The TypeDescriptor lookup below then runs on this parent, so a property of
					// the same name on the parent replaces the parameter value.
					command = parameter.Parent;
				}
			}
			var class_vde = vde as PropertyViewDataElement;
			if (class_vde != null)
			{
				// A property element only supplies the name; its value comes from the command's
				// property of that name.
				propertyName = class_vde.PropertyName;
			} ;
			if (string.IsNullOrEmpty(propertyName))
			{
				return "no property found?";
			}
			var property = TypeDescriptor.GetProperties(command)[propertyName];
			if (property != null)
			{
				propertyValue = property.GetValue(command);
			}
			if (propertyValue == null)
			{
				return "null?";
			}
			if (!string.IsNullOrEmpty(vde.FormatString))
			{
				// A non-empty format string wins over any converter: with "{0:F2}" and a value of
				// 1.234 the result is "1.23".
				return string.Format(vde.FormatString, propertyValue);
			}
			TypeConverter converter = null;
			if (property != null)
			{
				converter = property.Converter;
			}
			else
			{
				// Without a property descriptor, as for a parameter value, the converter comes
				// from the runtime type of the value.
				converter = TypeDescriptor.GetConverter(propertyValue);
			}
			if (converter == null)
			{
				return "no converter?";
			}
			return converter.ConvertTo(propertyValue, typeof(System.String)) as System.String;
		}
		/// <summary>
		/// Übernimmt die Anzeige-Parameter von der ViewDataElement-Objekt in das Kommando.
		/// </summary>
		/// <param name="command">Das Kommando.</param>
		/// <param name="vde">Die Anzeige-Parameter.</param>
		public static void ApplyViewData(ICommand command, ViewDataElement vde)
		{
			if (vde == null)
			{
				return;
			}
			if (command == null)
			{
				return;
			}
			// Name and ViewDataID both take the element key, so a later FindViewDataElement on the
			// command finds this element again.
			command.Name = vde.Key;
			command.ViewDataID = vde.Key;
			var localizedText = GetResourceString(vde.RecourceID);
			// Existing localized text is kept when the resource lookup yields null.
			if (localizedText != null)
			{
				command.LocalizedText = localizedText;
			}
			foreach (ViewDataElement subVde in vde.SubViewDataElements)
			{
				var subVdePV = subVde as ParameterViewDataElement;
				// Only parameter children whose name is a parameter of the command are applied;
				// property children are ignored here.
				if (subVdePV != null && subVdePV.ParameterName != null && command.CommandParameters13.Contains(subVdePV.ParameterName))
				{
					ICommandParameter commandParam = command.CommandParameters13[subVdePV.ParameterName];
					if (commandParam != null)
					{
						var text = GetResourceString(subVdePV.RecourceID);
						if (text != null)
						{
							commandParam.Text = text;
						}
						// An empty unit leaves the unit already on the parameter in place.
						if (!string.IsNullOrEmpty(subVdePV.Unit))
						{
							commandParam.Unit = subVdePV.Unit;
						}
					}
				}
			}
		}

		public static int CompareByOrder(ViewDataElement element1, ViewDataElement element2)
		{
			// Compares Order values ascending: Order 1 against Order 3 gives a negative result, so
			// the element with 1 sorts first.
			return System.Collections.Comparer.Default.Compare(element1.Order, element2.Order);
		}
	}
}
