/*
 * Keeps one shared set of view data elements and view data groups, loaded lazily from XML. A file
 * name with no Assembly is read as a path; with an Assembly set, it is a manifest resource name. A
 * missing or unreadable result becomes an empty list. The static helpers search the loaded element
 * tree by key, create missing groups, apply view data recursively to command trees and build
 * indented tooltip text from the elements marked for the summary.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;

using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ViewData
{
	public class ViewDataElementHelper
	{
		/// <summary>
		/// Single shared instance; the static helpers always work on it.
		/// </summary>
		private static readonly ViewDataElementHelper _instance = new ViewDataElementHelper();
		string _fileName = "";
		Assembly _assembly;

		List<ViewDataElement> _viewData;
		List<ViewDataGroup> _viewDataGroup;


		public static ViewDataElementHelper Instance { get { return _instance; } }
		public Assembly Assembly { get => _assembly; set => _assembly = value; }
		public string FileName { get => _fileName; set => _fileName = value; }
		public string FileNameGroup { get; set; } = "";
		public List<ViewDataElement> ViewData
		{
			get
			{
				// Both getters trigger loading of both lists, so FileName, FileNameGroup and
				// Assembly must be set before first access.
				LoadOrCreateCollections();
				return _viewData;
			}
			set
			{
				_viewData = value;
			}
		}

		public List<ViewDataGroup> ViewDataGroups
		{
			get
			{
				LoadOrCreateCollections();
				return _viewDataGroup;
			}
			set
			{
				_viewDataGroup = value;
			}
		}
		private void LoadOrCreateCollections()
		{
			if (_viewData == null)
			{
				// With Assembly null the name is a file path; otherwise it is looked up as an
				// embedded resource of that assembly.
				if (!String.IsNullOrEmpty(_fileName) && Assembly == null)
				{
					_viewData = XmlSerialize.Load(_fileName, typeof(List<ViewDataElement>)) as List<ViewDataElement>;
				}
				else if (!String.IsNullOrEmpty(_fileName) && Assembly != null)
				{
					using (System.IO.Stream s = Assembly.GetManifestResourceStream(_fileName))
					{
						_viewData = XmlSerialize.Load(s, typeof(List<ViewDataElement>)) as List<ViewDataElement>;
					}

				}
				// A failed or non-list result becomes an empty list, so callers never get null
				// from the getters.
				if (_viewData == null) { _viewData = new List<ViewDataElement>(); }
			}
			if (_viewDataGroup == null)
			{
				if (!String.IsNullOrEmpty(FileNameGroup) && Assembly == null)
				{
					_viewDataGroup = XmlSerialize.Load(FileNameGroup, typeof(List<ViewDataGroup>)) as List<ViewDataGroup>;
				}
				else if (!String.IsNullOrEmpty(FileNameGroup) && Assembly != null)
				{

					using (System.IO.Stream s = Assembly.GetManifestResourceStream(FileNameGroup))
					{
						_viewDataGroup = XmlSerialize.Load(s, typeof(List<ViewDataGroup>)) as List<ViewDataGroup>;
					}
				}
				if (_viewDataGroup == null) { _viewDataGroup = new List<ViewDataGroup>(); }
				// Groups are kept sorted by order after loading, and FindOrCreateViewDataGroup
				// re-sorts after each add.
				_viewDataGroup.Sort(LanvaVan.Shared.ViewData.ViewDataGroup.CompareByOrder);
			}
		}
		public void SaveViewData()
		{
			// Both lists are written to the file names even when they were read from an assembly
			// resource.
			XmlSerialize.Save(_fileName, _viewData);
			XmlSerialize.Save(FileNameGroup, _viewDataGroup);
		}
		/// <summary>
		/// Reads again the same way as the first load, from disk or from Assembly, and replaces a
		/// null result with an empty list.
		/// </summary>
		public void ReloadViewData()
		{
			_viewData = null;
			_viewDataGroup = null;
			LoadOrCreateCollections();
		}
		public static ViewDataGroup FindOrCreateViewDataGroup(string groupKey)
		{
			// Linear search by GroupID; a missing key creates a ClassViewDataGroup that stays in
			// the shared list.
			foreach (ViewDataGroup dataGroup in ViewDataElementHelper.Instance.ViewDataGroups)
			{
				if (dataGroup.GroupID == groupKey)
					return dataGroup;
			}
			ClassViewDataGroup group = new ClassViewDataGroup(groupKey);
			ViewDataElementHelper.Instance.ViewDataGroups.Add(group);
			ViewDataElementHelper.Instance.ViewDataGroups.Sort(LanvaVan.Shared.ViewData.ViewDataGroup.CompareByOrder);
			return group;
		}
		public static ViewDataElement FindViewDataElement(string viewDataKey)
		{
			return FindViewDataElement(viewDataKey, Instance.ViewData);
		}
		private static ViewDataElement FindViewDataElement(string viewDataKey, List<ViewDataElement> elements)
		{
			if (elements == null)
				return null;
			if (viewDataKey == null)
				return null;
			// Depth-first search: each element is checked before its children, and the first match
			// in list order wins.
			foreach (ViewDataElement element in elements)
			{
				if (element.Key == viewDataKey)
					return element;
				ViewDataElement foundElement = FindViewDataElement(viewDataKey, element.SubViewDataElements);
				if (foundElement != null)
				{
					return foundElement;
				}
			}
			return null;
		}
		public static void ApplyViewData(ICommand command)
		{
			{
				// Text from the ViewDataID resource is set first; ViewDataElement.ApplyViewData
				// may then replace it with the element's RecourceID text.
				var resourceString = ViewDataElement.GetResourceString(command.ViewDataID);
				if (!string.IsNullOrEmpty(resourceString))
				{
					command.LocalizedText = resourceString;
				}
			}
			ViewDataElement vde = FindViewDataElement(command.ViewDataID);
			ViewDataElement.ApplyViewData(command, vde);
			// A command with no child list returns here, so its options are not processed either.
			if (command.Commands == null)
			{
				return;
			}
			foreach (ICommand childCommand in command.Commands)
			{
				ApplyViewData(childCommand);
			}
			if (command is LanvaVan.Renteria.IOptionSupport optionSupport && optionSupport.Options != null)
			{
				// Options and each OnAction option are handled like commands, with the same
				// recursion.
				ApplyViewData(optionSupport.Options);
				foreach (LanvaVan.Renteria.Options.HOption option in optionSupport.Options.OnAction)
				{
					ApplyViewData(option);
				}
			}
		}
		public static string BuildToolTip(ICommand command, int indentLevel)
		{
			if (command == null)
			{
				return string.Empty;
			}
			if (!String.IsNullOrEmpty(command.ViewDataID) && command.ViewDataID.Equals("HiddenMathParser"))
			{
				return string.Empty;
			}
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			// Disabled executable commands get a "(disabled)" marker, indented by indentLevel
			// spaces.
			if (command is IExecCommand execCommand1 && !execCommand1.Enabled )
				stringBuilder.AppendFormat("{0}(disabled) ", new string(' ', indentLevel));
			ViewDataElement vde = FindViewDataElement(command.ViewDataID);
			// Without a matching element only the disabled marker, if any, is returned and
			// children are skipped.
			if (vde != null)
			{
				stringBuilder.AppendFormat("{0}{1} ({2})",
					new string(' ', indentLevel),
					command.Text,
					ViewDataElement.GetResourceString(vde.RecourceID));
				// Only children flagged ShowInSummary are listed, in Order sequence, one per line
				// as "- label = value".
				foreach (ViewDataElement subElement in vde.SubViewDataElementsSorted)
				{
					if (subElement.ShowInSummary)
					{
						stringBuilder.AppendFormat("\n{0}- {1} = {2}",
							new string(' ', indentLevel),
							ViewDataElement.GetResourceString(subElement.RecourceID),
							ViewDataElement.GetFormattedValue(command, subElement));
					}
				}
				if (command.Commands != null)
				{
					foreach (ICommand childCommand in command.Commands)
					{
						// Children are indented one more space per level, and empty child tooltips
						// add no blank line.
						string childToolTips = BuildToolTip(childCommand, indentLevel + 1);
						if (!childToolTips.Equals(string.Empty))
							stringBuilder.AppendFormat("\n{0}", childToolTips);
					}
				}
			}
			return stringBuilder.ToString();
		}
	}
}
