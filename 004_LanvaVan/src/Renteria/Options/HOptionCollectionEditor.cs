using System;
using System.ComponentModel.Design;

namespace LanvaVan.Renteria.Options
{
  /// <summary>
  /// Collection editor of an option list; new items are the option kinds that can be made
  /// without a module or card.
  /// </summary>
  public class HOptionCollectionEditor : CollectionEditor
  {
    private readonly Type[] _types;

    public HOptionCollectionEditor(Type type)
      : base(type)
    {
      _types = new Type[]
      {
        typeof (HOptionCutoffOnCalculatedProperty),
        typeof (HOptionCounter),
        typeof (HOptionFunctionHandler),
        typeof (HOptionList),
        typeof (HOptionGetSetValues),
        typeof (HOptionGetSetValuesDelay),
        typeof (HOptionGetSetValuesPulse)
      };
    }

    protected override Type[] CreateNewItemTypes()
    {
      return _types;
    }
  }
}
