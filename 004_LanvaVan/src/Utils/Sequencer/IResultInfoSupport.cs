using System.Collections.Generic;

namespace LanvaVan.Utils.Sequencer
{
	///<summary>Provides result information.</summary>
	public interface IResultInfoSupport
	{
		///<summary>Gets the list of result information.</summary>
		List<ResultInfo> ResultInfo { get; }
	}
}
