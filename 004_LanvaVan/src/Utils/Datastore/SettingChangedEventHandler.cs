namespace LanvaVan.Utils.Datastore
{
  ///<summary>Event handler for setting changed events.</summary>
  public delegate void SettingChangedEventHandler(object sender, KeyValueEventArgs e);
}
