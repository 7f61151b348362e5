using System;

namespace LanvaVan.Utils.Sequencer
{
	///<summary>Allows fixing up after deserialization</summary>
	public interface IVersionFix
	{
		///<summary>The version as serialized</summary>
		///<param name="versionCreated">the version that created this object.</param>
		///<param name="versionModified">the version that modified this object.</param>
		///<param name="currentVersion">the version of this (current) sw</param>
		void FixVersion(Version versionCreated, Version versionModified, Version currentVersion);
	}
}
