namespace LanvaVan.Utils.Controls
{
	///<summary>Event handler for clicks on a current range.</summary>
	public delegate void CurrentRangeClickEventHandler(object sender, CurrentRangeClickEventArgs e);
}
