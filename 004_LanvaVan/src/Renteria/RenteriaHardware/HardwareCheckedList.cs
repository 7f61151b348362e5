/*
 * Shows the modules of a hardware setup as a checked list in which a line's check state mirrors
 * the module's availability. The control keeps a private controller derived from
 * HardwareListController. Every property and RefreshData are passed on to it, and the control
 * raises its ModuleProperties and ModuleChanged events again. The controller fills and clears the
 * list's items and listens to its ItemCheck and SelectedIndexChanged events. It turns user checks
 * into ChangeAvailability calls and then resets the check boxes from the modules. Its InUpdating
 * flag keeps the check changes made by that reset from being handled as user input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.RenteriaHardware
{
  /// <summary>
  /// Checked list of the modules of a hardware setup: a checked module is available. The list
  /// works through a HardwareListController, as the additional modules tree does. With AutoCheck,
  /// selecting a module checks it; with AlwaysSelection, the last checked module cannot be
  /// unchecked.
  /// </summary>
  public class HardwareCheckedList : CheckedListBox
  {
    /// <summary>
    /// Created once in the constructor; it holds the data source, the module lists and the flags
    /// that the public properties below read and write.
    /// </summary>
    private readonly CheckedListController _controller;

    public HardwareCheckedList()
    {
      // Passing this control lets the controller hook the list's ItemCheck and
      // SelectedIndexChanged events.
      _controller = new CheckedListController(this);
      // The controller's events are raised again with the controller's sender and arguments; the
      // null check leaves them unraised when nobody has subscribed.
      _controller.ModuleProperties += (sender, args) => ModuleProperties?.Invoke(sender, args);
      _controller.ModuleChanged += (sender, args) => ModuleChanged?.Invoke(sender, args);
    }

    public event ModuleEventHandler ModuleProperties;

    public event ModuleEventHandler ModuleChanged;

    /// <summary>
    /// Declared new, so the modules go to the controller, which fills the items itself, and the
    /// list box's own DataSource is not set by this property.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new RenteriaModules DataSource
    {
      get { return _controller.DataSource; }
      set { _controller.DataSource = value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<RenteriaModule> DisabledModules
    {
      // Reads go through the controller's Get methods, which return the lists held by its base;
      // writes set those lists directly.
      get { return _controller.GetDisabledModules(); }
      set { _controller.DisabledModules = value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<RenteriaModule> ForbiddenModules
    {
      get { return _controller.GetForbiddenModules(); }
      set { _controller.ForbiddenModules = value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<RenteriaModule> ObligatoryModules
    {
      get { return _controller.GetObligatoryModules(); }
      set { _controller.ObligatoryModules = value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<RenteriaModule> HiddenModules
    {
      get { return _controller.HiddenModules; }
      set { _controller.HiddenModules = value; }
    }

    public bool AllowMultiples
    {
      get { return _controller.AllowMultiples; }
      set { _controller.AllowMultiples = value; }
    }

    public bool AlwaysSelection
    {
      get { return _controller.AlwaysSelection; }
      set { _controller.AlwaysSelection = value; }
    }

    public bool AutoCheck
    {
      get { return _controller.AutoCheck; }
      set { _controller.AutoCheck = value; }
    }

    /// <summary>
    /// The module of the selected line, or null.
    /// </summary>
    [Browsable(false)]
    public RenteriaModuleProperties SelectedRenteriaModuleProperties
    {
      get { return _controller.SelectedItem; }
    }

    /// <summary>
    /// Rebuilds the lines from DataSource.
    /// </summary>
    public void RefreshData()
    {
      _controller.RefreshData();
    }

    /// <summary>
    /// Supplies the list box side of HardwareListController: the overrides below read the
    /// selection, clear and fill the items and set their check states.
    /// </summary>
    private class CheckedListController : HardwareListController
    {
      private bool _autoCheck;

      public CheckedListController(HardwareCheckedList control)
        : base(control)
      {
        List.ItemCheck += List_ItemCheck;
        List.SelectedIndexChanged += List_SelectedIndexChanged;
      }

      private HardwareCheckedList List
      {
        get { return (HardwareCheckedList) Control; }
      }

      public List<RenteriaModule> GetDisabledModules()
      {
        return DisabledModules;
      }

      public List<RenteriaModule> GetForbiddenModules()
      {
        return ForbiddenModules;
      }

      public List<RenteriaModule> GetObligatoryModules()
      {
        return ObligatoryModules;
      }

      /// <summary>
      /// Backed by this class's own field; List_SelectedIndexChanged reads it to decide whether
      /// selecting a line makes its module available.
      /// </summary>
      public override bool AutoCheck
      {
        get { return _autoCheck; }
        set { _autoCheck = value; }
      }

      public override RenteriaModuleProperties SelectedItem
      {
        // Null when nothing is selected or the selected item is not a RenteriaModuleProperties.
        get { return List.SelectedItem as RenteriaModuleProperties; }
        set { List.SelectedItem = value; }
      }

      protected override List<RenteriaModuleProperties> GetAllRenteriaModuleProperties()
      {
        // Items of other types are skipped, so the result holds only module lines, in display
        // order.
        return List.Items.OfType<RenteriaModuleProperties>().ToList();
      }

      protected override void ClearItems()
      {
        List.Items.Clear();
      }

      protected override void BuildUpUI(List<RenteriaModuleProperties> list)
      {
        foreach (RenteriaModuleProperties module in list)
          List.Items.Add(module);
      }

      protected override void SetItemChecked(RenteriaModuleProperties module, bool check)
      {
        // A module that is not in the list gives -1 and is ignored instead of throwing.
        int index = List.Items.IndexOf(module);
        if (index >= 0)
          List.SetItemChecked(index, check);
      }

      private void List_SelectedIndexChanged(object sender, EventArgs e)
      {
        // Selecting an unavailable module with AutoCheck on makes it available; only when that
        // change is accepted are the check boxes reset to match all modules.
        if (!InUpdating && AutoCheck && SelectedItem != null && !SelectedItem.Available.BoolValue)
        {
          if (ChangeAvailability(SelectedItem, true))
            UpdateCheckBoxes();
        }
        // Raised for every selection change, whether or not a module was made available.
        OnSelectedValueChanged(EventArgs.Empty);
      }

      /// <summary>
      /// A user check becomes an availability change; a refused change, or unchecking the last
      /// checked module with AlwaysSelection, keeps the old state.
      /// </summary>
      private void List_ItemCheck(object sender, ItemCheckEventArgs e)
      {
        // Check changes made by RefreshCheckBoxes arrive here while InUpdating is set and are not
        // treated as user input.
        if (InUpdating)
          return;
        RenteriaModuleProperties module = List.Items[e.Index] as RenteriaModuleProperties;
        if (module == null)
          return;
        bool isAvailable = e.NewValue == CheckState.Checked;
        // ItemCheck fires before the new state is applied, so CheckedIndices still counts the line
        // being unchecked: with one checked line, unchecking it gives a count of 1 and is
        // reverted.
        if (!isAvailable && AlwaysSelection && List.CheckedIndices.Count <= 1)
        {
          e.NewValue = e.CurrentValue;
          return;
        }
        // Setting NewValue back to CurrentValue cancels the change, so the box keeps showing the
        // module's availability.
        if (!ChangeAvailability(module, isAvailable))
        {
          e.NewValue = e.CurrentValue;
          return;
        }
        // Other lines may have changed with this one; they are set after this check completes.
        List.BeginInvoke(new Action(UpdateCheckBoxes));
      }

      private void UpdateCheckBoxes()
      {
        // A reset that is already running is not started again.
        if (InUpdating)
          return;
        // While set, List_ItemCheck ignores the check changes that RefreshCheckBoxes makes.
        InUpdating = true;
        RefreshCheckBoxes();
        InUpdating = false;
      }
    }
  }
}
