/*
 * Declares an obsolete accessor for a collection of data-array command parameters.
 */
using System;

namespace LanvaVan.Utils.Sequencer
{
	///<summary>Obsolete</summary>
  [Obsolete("IdataArray gaat weg", false)]
  public interface IDataArraySupport
  {
    CommandParameterCollection DataArrays { get;}
  }
}
