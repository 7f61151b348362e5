/*
 * A command collection bound to its owning command, whose add hook does nothing.
 */
using System;


namespace LanvaVan.Scpi
{
	[Serializable]
	public class ScpiScriptCommandCollection : ScpiCommandCollection
	{
		public ScpiScriptCommandCollection(ScpiCommand owner):base(owner)
		{
		}
        protected override void OnAdd( ScpiCommand scpiCommand )
        {
        }
	}
}
