/*
 * Declares an object exposing a model of unspecified type that can be read and replaced.
 */
namespace LanvaVan.Utils.Collections.Tree
{
	public interface ITreeMap
	{
		object Model { get; set; }
	}
}
