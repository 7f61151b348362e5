using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// Collection editor of a list of control values (GetSetValue): values are shown in a property
  /// grid, removed and reordered. The procedure editor replaces this editor by its instrument
  /// control dialog.
  /// </summary>
  public class GetSetValueCollectionEditorEx : CollectionEditor
  {
    public GetSetValueCollectionEditorEx()
      : this(typeof (List<GetSetValue>))
    {
    }

    public GetSetValueCollectionEditorEx(Type type)
      : base(type)
    {
    }
  }
}
