using System;
using System.ComponentModel;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// An ICommand defines the behavior of a command 
	/// </summary>
	/// <remarks>
	/// Implementer of IExecCommand must have an empty constructor
	/// </remarks>
	[TypeConverter(typeof(ExpandableNullObjectConverter))]
	public interface ICommand : IUriSupport
	{
		/// <summary>
		/// Gets or sets the Name of the command
		/// </summary>
		string Name{ get; set;}

		/// <summary>
		/// Gets or sets the Text of the command
		/// </summary>
		string Text{ get;  set;}

		/// <summary>
		/// Gets or sets the localized text of the command
		/// </summary>
		string LocalizedText{ get; set;}

		/// <summary>
		/// Reserved
		/// </summary>
		event ValueChangeEventHandler TextChanged;

		/// <summary>
		/// Gets or sets the command's owner collection, if any
		/// </summary>
		CommandCollection Commands{ get; set;}

		/// <summary>
		/// Gets, sets the command parameters view (new version)
		/// </summary>
		CommandParameters13 CommandParameters13{ get;}

		/// <summary>
		/// Gets sets the full qualified name of the command
		/// full qualified name relative to its owner, separated with a dot-character. 
		/// 
		/// </summary>
		string FullyQualifiedName{ get; set;}

		/// <summary>
		/// After initializing the command this property is set to the corresponding 
		/// command type (see <see cref="EnumCommandType"/>
		/// </summary>
		EnumCommandType Type{ get;}

		/// <summary>
		/// Reserved
		/// </summary>
		string ViewDataID {get;set;}
	}
}
