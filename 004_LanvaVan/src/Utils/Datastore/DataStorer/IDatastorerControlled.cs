using System.Collections;

namespace LanvaVan.Utils.Datastore.DataStorer
{
	///<summary>Objects that are able to be auto stored by a Datastorer object. </summary>
  public interface IDatastorerControlled
  {
		///<summary>Get's the default storage object.</summary>
    object DefaultDataStore { get;}
		///<summary>Get's or set's the current storage data.</summary>
    object DataStore { get; set;}
		///<summary>Event launched when a value has changed to the datastore.</summary>
    event SettingChangedEventHandler SettingChanged;

    /// <summary>
    /// Applies a table of stored settings to this object, keyed as in its DataStore.
    /// </summary>
    void ApplySettingsTable(IDictionary table);
  }
}
