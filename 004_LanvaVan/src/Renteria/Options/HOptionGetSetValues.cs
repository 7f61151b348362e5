/*
 * Option that runs a list of get-set values on the embedded side. CreateSubComponents creates an
 * embedded object for each value the target supports and links their handles in a LinkedListEmb.
 * SyncHostToEmbedded syncs those values and passes the list handle to OptionGetSetValues, and
 * ReleaseSubComponents releases the values and the list. Chained on-action and no-action options
 * are created on the same function call layer. A UITypeEditor wrapper lets the list be edited in a
 * property grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Options;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.Options
{
  [System.Serializable]
  public class HOptionGetSetValues : HOption
  {
    #region Fields

    private IList<GetSetValue> _getSetValues;
    /// <summary>
    /// The embedded list is not serialized; CreateSubComponents builds it again.
    /// </summary>
    [System.NonSerialized]
    private LinkedListEmb _gsvLinkedList;

    #endregion

    #region Constructor

    public HOptionGetSetValues()
      : base("GetsetValuesOption")
    {
      GetSetValues = new List<GetSetValue>();
    }

    #endregion

    #region Set Get Parameters

    /// <summary>
    /// Gets the OptionGetSetValues
    /// </summary>
    public OptionGetSetValues OptionGetSetValues
    {
      get { return EObjectBase as OptionGetSetValues; }
    }

    #endregion

    #region Interface HOption

    protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
    {
      return new OptionGetSetValues(fcl);
    }

    protected override void CreateSubComponents(FunctionCallLayer fcl)
    {
      // Only values that pass GetSetValuesSupportedByTarget get embedded objects. The other values
      // get none and are skipped again at sync and release.
      if (GetSetValues != null)
      {
        _gsvLinkedList = new LinkedListEmb(fcl);

        IEnumerable<GetSetValue> gsvSupportedByTarget = GetSetValue.GetSetValuesSupportedByTarget(GetSetValues);
        foreach (GetSetValue gsv in gsvSupportedByTarget)
        {
          gsv.CreateOrAddRefEmbObject(fcl);
          _gsvLinkedList.Add(gsv.Handle);
        }
      }
      base.CreateSubComponents(fcl);
    }

    protected override void ReleaseSubComponents()
    {
      if (GetSetValues != null)
      {
        IEnumerable<GetSetValue> gsvSupportedByTarget = GetSetValue.GetSetValuesSupportedByTarget(GetSetValues);
        foreach (GetSetValue gsv in gsvSupportedByTarget)
        {
          gsv.ReleaseConnection();
        }

        // The list can be null if release runs without a prior create. Setting it to null makes a
        // later SyncHostToEmbedded send handle 0.
        if (_gsvLinkedList != null)
        {
          _gsvLinkedList.Clear();
          _gsvLinkedList.Release();
        }
        _gsvLinkedList = null;
      }

      base.ReleaseSubComponents();
    }

    /// <summary>
    /// The chained option gets its embedded object on this option's function call layer before its
    /// handle is advised, because AdviceOnAction passes that handle.
    /// </summary>
    protected override void CreateOrAddRefOnActionOption(HOption option)
    {
      option.CreateOrAddRefEmbObject(true, OptionGetSetValues.FunctionCallLayer);
      OptionGetSetValues.AdviceOnAction(option.EObjectBase as EmbObjectBase);
    }

    protected override void CreateOrAddRefOnNoActionOption(HOption option)
    {
      option.CreateOrAddRefEmbObject(true, OptionGetSetValues.FunctionCallLayer);
      OptionGetSetValues.AdviceOnNoAction(option.EObjectBase as EmbObjectBase);
    }


    public override void SyncHostToEmbedded()
    {
      // With no list created, handle 0 is sent to the embedded object.
      int gsvLinkedListHandle = 0;
      if (_gsvLinkedList != null)
      {
        IEnumerable<GetSetValue> gsvSupportedByTarget = GetSetValue.GetSetValuesSupportedByTarget(GetSetValues);
        foreach (GetSetValue gsv in gsvSupportedByTarget)
        {
          gsv.SyncHostToEmbedded();
        }
        gsvLinkedListHandle = _gsvLinkedList.Handle;
      }
      OptionGetSetValues.GetSetValueListHandle = gsvLinkedListHandle;

      base.SyncHostToEmbedded();
    }

    #endregion

    #region GetSetValues

    /// <summary>
    /// Contains the value of <see cref="GetSetValues"/>.
    /// </summary>
    public IList<GetSetValue> GetSetValues
    {
      get { return _getSetValues; }
      set { _getSetValues = value; }
    }

    /// <summary>
    /// A editable exemplare of list of <see cref="GetSetValues"/>.
    /// </summary>
    [Editor(typeof(HOptionGetSetValuesUITypeEditor), typeof(UITypeEditor))]
    [DisplayName("Renteria control")]
    public List<GetSetValue> GetSetValuesEditor
    {
      // Returns a copy, so a grid editor works on a new list, and its changes take effect only
      // when the setter assigns that list.
      get { return new List<GetSetValue>(GetSetValues); }
      set { GetSetValues = value; }
    }

    #endregion

    /// <summary>
    /// Adds every value's own estimate, including values the target does not support.
    /// </summary>
    public override double GetEstimatedDuration()
    {
      double estimatedDuration = base.GetEstimatedDuration();
      foreach (GetSetValue getSetValue in GetSetValues)
      {
        estimatedDuration += getSetValue.GetEstimatedDuration();
      }
      return estimatedDuration;
    }

    public override string ToString()
    {
      return "Renteria control";
    }

    /// <summary>
    /// Each value whose target has exactly the same runtime type as execCommand is pointed at
    /// execCommand before the base binding runs.
    /// </summary>
    internal override void BindOption(IOptionSupport execCommand)
    {
      foreach (GetSetValue gsv in GetSetValues)
        if (gsv.Target.GetType() == execCommand.GetType())
          gsv.Target = execCommand as HObjectBase;
      base.BindOption(execCommand);
    }

    /// <summary>
    /// Normally only GetSetValuesEditor is shown; the special key combination shows every property.
    /// </summary>
    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
      PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this, attributes, true);
      List<System.ComponentModel.PropertyDescriptor> list = new List<PropertyDescriptor>();
      if (EcoEnvironment.IsSpecialKeyCombination())
        return props;

      foreach (PropertyDescriptor prop in props)
      {
        if (prop.Name == "GetSetValuesEditor")
          list.Add(prop);
      }
      return new PropertyDescriptorCollection(list.ToArray());
    }
  }

  #region  class HOptionGetSetValuesUITypeEditor

  public class HOptionGetSetValuesUITypeEditor : UITypeEditor
  {
    public HOptionGetSetValuesUITypeEditor()
    {
      if (Editor == null)
        Editor = new GetSetValueCollectionEditorEx();
    }

    /// <summary>
    /// Shared by all instances; it is created by the first constructor call and can be replaced
    /// through the setter.
    /// </summary>
    public static UITypeEditor Editor { get; set; }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return Editor.GetEditStyle(context);
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      return Editor.EditValue(context, provider, value);
    }
  }

  #endregion
}
