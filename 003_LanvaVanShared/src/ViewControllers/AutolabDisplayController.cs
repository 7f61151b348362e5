/*
 * Puts calculated instrument properties onto boxed readouts of a manual-control panel and keeps
 * those readouts in step with value changes. Properties come either from a sampler or from the
 * property buffer containers of an executed command. The potential and current properties of the
 * instrument get no box of their own; the shared display updater polls them. Every other property
 * gets a box through IAutolabManualControl, an entry in a property-to-control table and a
 * ValueChanged subscription, so CalculatedPropertyChanged can find its box. Remove undoes this: it
 * hides the owned boxes, unsubscribes each registered property and resets the readouts to NaN.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using LanvaVan.Renteria;
using LanvaVan.Renteria.Forms;

using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

using LanvaVan.Utils.Controls;

namespace LanvaVan.Shared.ViewControllers
{
	/// <summary>
	/// Diese Klasse ist für das Anzeigen und Ändern von Autolab-Werten auf der gegebenen ICalculatedPropertiesDisplay zuständig.
	/// </summary>
	/// <remarks>Diese Klasse erzeugt auf einem ICalculatedPropertiesDisplay entsprechen BoxedDisplays für gegebene HCalculatedProperties.
	/// Wenn die Werte dieser Properties sich ändern werden automatisch diese angezeigte Werte auch geändert.</remarks>
	class AutolabDisplayController
	{
		readonly PGDisplayLcdHei _pgDisplay;
		/// <summary>
		/// Boxes created by ShowProperties; Remove hides each of them and empties the list.
		/// </summary>
		readonly List<BoxedDVMDisplay> _ownedBoxedDisplays = new List<BoxedDVMDisplay>();
		/// <summary>
		/// Maps each registered property to the control showing it; ShowProperties checks it before
		/// registering, and the change handler looks boxes up here by sender.
		/// </summary>
		readonly Dictionary<HCalcProperty, UserControl> _table;
		readonly Dictionary<Control, int> _hasBeenSet = new Dictionary<Control, int>();

		private IAutolabManualControl _autolabManualControl;

		public AutolabDisplayController(PGDisplayLcdHei pgDisplay, IAutolabManualControl autolabManualControl)
		{
			_pgDisplay = pgDisplay;
			// Sets the updater interval to 500 while this controller is active; Remove sets it
			// back to 1000.
			_pgDisplay.EIUpdater.IntervalTime = 500;
			_table = new Dictionary<HCalcProperty, UserControl>();
			AutolabManualControl = autolabManualControl;
		}
		public AutolabDisplayController(PGDisplayLcdHei pgDisplay, IAutolabManualControl autolabManualControl, HEISampler sampler) : this(pgDisplay, autolabManualControl)
		{
			var calcProperties = sampler.CollectCalcProperties();
			var calcPropertiesToShow = new List<HCalcProperty>();
			foreach (HCalcProperty calcProperty in calcProperties)
			{
				// Potential and current go only into the updater's poll list, without a box; both
				// lookups search the full sampler list on every iteration, and a property matching
				// neither is shown in a box.
				if (calcProperty.Equals(FindCalculatedProperty(_pgDisplay.HEI, SystemSignal.Potential, calcProperties))
					|| calcProperty.Equals(FindCalculatedProperty(_pgDisplay.HEI, SystemSignal.Current, calcProperties)))
				{
					// The updater list may already hold the property, so it is added only once.
					if (!_pgDisplay.EIUpdater.CalcProperties.Contains(calcProperty))
						_pgDisplay.EIUpdater.CalcProperties.Add(calcProperty);
				}
				else
					calcPropertiesToShow.Add(calcProperty);
			}
			ShowProperties(calcPropertiesToShow);
		}
		public void ShowProperties(IList<HCalcProperty> list)
		{
			foreach (HCalcProperty calcProperty in list)
			{
				// Properties already in the table are skipped, so repeated calls create no second
				// box and no second ValueChanged subscription.
				if (!_table.ContainsKey(calcProperty))
				{
					// Boxes start at NaN with four significant digits; if the manual control
					// returns null the property stays unregistered and a later call tries again.
					BoxedDVMDisplay box = GetOrCreateDisplay(calcProperty, calcProperty.Unit, double.NaN, 4);
					if (box != null)
					{
						RegisterCalcProperty(calcProperty, box);
						OwnedBoxedDisplays.Add(box);
					}
				}
			}
		}
		public void ShowPropertiesToShow(HEI ei, IExecCommand command)
		{
			List<HCalcProperty> list = CollectPropertiesToShow(command);	// coll. all props to be shown (list)
			List<HCalcProperty> result = new List<HCalcProperty>();
			foreach (HCalcProperty calcProperty in list)
			{
				// Same split as in the sampler constructor, but here potential and current are
				// only dropped and are not added to the updater.
				if (!calcProperty.Equals(FindCalculatedProperty(ei, SystemSignal.Potential, list))
					&& !calcProperty.Equals(FindCalculatedProperty(ei, SystemSignal.Current, list)))
				{
					result.Add(calcProperty);		// keep only the "pure" props in list; without the U and I
				}
			}
			ShowProperties(result);
		}
		public static List<HCalcProperty> CollectPropertiesToShow(IExecCommand command, HPropertyBufferContainer pbc)
		{
			List<HCalcProperty> retValue = new List<HCalcProperty>();
			foreach (CalculatedHostBuffer chb in pbc.CalculatedHostBuffers)
			{
				// A buffer counts only if it has a property, that property has an entry in the
				// parameter dictionary, and the entry's ParameterType has the PropertyBuffer bit
				// set; a value that combines PropertyBuffer with other flags still passes the mask
				// test.
				if (chb.HCalcProperty != null
					&& pbc.PropertyCommandParameterDictionary.ContainsKey(chb.HCalcProperty) &&
					(pbc.PropertyCommandParameterDictionary[chb.HCalcProperty].ParameterType
						& ParameterType.PropertyBuffer) == ParameterType.PropertyBuffer)
				{
					retValue.Add(chb.HCalcProperty);
				}
			}
			return retValue;
		}
		public static List<HCalcProperty> CollectPropertiesToShow(IExecCommand command)
		{
			List<HCalcProperty> retValue = new List<HCalcProperty>();
			// A command without property buffer support yields an empty list, so
			// ShowPropertiesToShow then shows nothing.
			if (!(command is IPropertyBufferSupport pbs))
			{
				return retValue;
			}
			foreach (HPropertyBufferContainer pbc in pbs.PropertyBufferContainers)
			{
				// Results of every container are concatenated in container order, without removing
				// duplicates.
				retValue.AddRange(CollectPropertiesToShow(command, pbc));
			}
			return retValue;
		}

		#region Private Functions

		List<BoxedDVMDisplay> OwnedBoxedDisplays
		{
			get { return _ownedBoxedDisplays; }
		}
		string GetBoxName(HCalcProperty cp)
		{
			return cp.GetDisplayName();
		}
		#endregion
		public IAutolabManualControl AutolabManualControl { get => _autolabManualControl; private set => _autolabManualControl = value; }

		public BoxedDVMDisplay GetOrCreateDisplay(HCalcProperty cp, string unit, double value, int nrOfSignificanDigits)
		{
			string name = GetBoxName(cp);
			// The box name is the property's display name, and the label is that name passed
			// through Symbols.ToLowerLatinOnly.
			string label = Symbols.ToLowerLatinOnly(name);
			return GetOrCreateDisplay(name, label, unit, value, nrOfSignificanDigits);
		}
		public BoxedDVMDisplay GetOrCreateDisplay(string name, string label, string unit, double value, int nrOfSignificanDigits)
		{
			return AutolabManualControl.ShowBoxedDisplay(name, label, unit, value, nrOfSignificanDigits);
		}
		public void RemoveDisplay(BoxedDVMDisplay display)
		{
			AutolabManualControl.HideBoxedDisplay(display);
		}
		public Button GetOrCreateButton(string name, string label)
		{
			return AutolabManualControl.ShowBoxedButton(name, label);
		}
		public void RemoveButton(string name)
		{
			AutolabManualControl.HideBoxedButton(name);
		}
		private void RegisterCalcProperty(HCalcProperty cp, UserControl control)
		{
			if (cp.IsConnected)
			{
				var value = cp.Value;
			}
			// The sampler constructor may already have put the property in the updater list, so it
			// is added only if absent.
			if (!_pgDisplay.EIUpdater.CalcProperties.Contains(cp))
			{
				_pgDisplay.EIUpdater.CalcProperties.Add(cp);
			}
			// The handler needs the table entry added by the next call to map the sender back to
			// its box.
			cp.ValueChanged += CalculatedPropertyChanged;
			RegisterDisplayBox(cp, control);
		}

		private void RegisterDisplayBox(HCalcProperty item, UserControl control)
		{
			// Dictionary.Add throws on a duplicate key, which is why ShowProperties checks the
			// table first.
			_table.Add(item, control);
		}

		public void Remove()
		{
			_pgDisplay.EIUpdater.IntervalTime = 1000;
			foreach (BoxedDVMDisplay boxedDisplay in OwnedBoxedDisplays)
			{
				// Hides every owned box before the subscriptions are dropped.
				AutolabManualControl.HideBoxedDisplay(boxedDisplay);
			}
			OwnedBoxedDisplays.Clear();
			foreach (var o in _table.Keys)
			{
				// Each unregistration also resets the display, and a final reset follows the loop.
				UnRegisterObject(o);
			}
			ResetDisplay();
		}
		private void UnRegisterObject(object o)
		{
			if (o is HCalcProperty)
			{
				UnRegisterCalcProperty((HCalcProperty)o);
			}
		}
		private void UnRegisterCalcProperty(HCalcProperty cp)
		{
			if (_pgDisplay.EIUpdater.CalcProperties.Contains(cp))
			{
				_pgDisplay.EIUpdater.CalcProperties.Remove(cp);
			}
			// Unsubscribing stops further updates from this property reaching its box.
			cp.ValueChanged -= CalculatedPropertyChanged;
			ResetDisplay();
		}
		private void CalculatedPropertyChanged(object sender, ValueChangeEventArgs e)
		{
			HCalcProperty cp = sender as HCalcProperty;
			// The sender must be a property registered through RegisterCalcProperty, since the
			// table has no entry for any other.
			UserControl control = _table[cp];
			SetUserControlValue(control, System.Convert.ToDouble(e.Value));
		}
		private void SetUserControlValue(UserControl control, double value)
		{
			// For a BoxedDVMDisplay the value reaches the PG display only when the control is its
			// current or potential display; any other box gets nothing, and the method returns
			// here.
			if (control is BoxedDVMDisplay)
			{
				if (_pgDisplay.CurrentDisplay.Equals(control))
				{
					_pgDisplay.Current = value;
				}
				else if (_pgDisplay.PotentialDisplay.Equals(control))
				{
					_pgDisplay.Potential = value;
				}
				return;
			}
			if (double.IsNaN(value))
			{
				((BoxedDVMDisplay)control).Value = value;

				if (_hasBeenSet.ContainsKey(control))
					_hasBeenSet.Remove(control);

				return;
			}

			if (!_hasBeenSet.ContainsKey(control))
			{
				_hasBeenSet.Add(control, 1);
				return;
			}

			if (_hasBeenSet[control]++ < 2)
				return;

			((BoxedDVMDisplay)control).Value = value;
		}
		public void ResetDisplay()
		{
			// Both main readouts are cleared first, then NaN is passed on to every registered
			// control.
			_pgDisplay.Potential = double.NaN;
			_pgDisplay.Current = double.NaN;
			foreach (UserControl control in _table.Values)
			{
				SetUserControlValue(control, double.NaN);
			}
		}
		private HCalcProperty FindCalculatedProperty(HRenteriaModuleBase autolabModule, SystemSignal signal, IList<HCalcProperty> list)
		{
			// The role URI is the module's RoleUri plus ".Calc" plus the enum name, so for a
			// module whose RoleUri is "M" and SystemSignal.Potential the search looks for
			// "M.CalcPotential"; null is returned when none matches.
			string uri = autolabModule.RoleUri + ".Calc" + signal;
			foreach (HCalcProperty calcProperty in list)
			{
				if (calcProperty.RoleUri.Equals(uri))
				{
					return calcProperty;
				}
			}
			return null;
		}
	}
}
