using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// Interface to be implemented by Parameter classes.
	/// </summary>
	/// <remarks>
	/// The enclosing class of a parameter will take
	/// care of the linking and direction.
	/// </remarks>
	[TypeConverter(typeof(ExpandableNullObjectConverter))]
	public interface IParameter
	{
		///<summary>Gets or sets the value. Implementors of this interface may change 
		/// the actual value that is set.
		///</summary>
		object Value{get;set;}

		///<summary>Gets or sets the value and casts to Int32</summary>
		int ValueAsInt{get;set;}
		///<summary>Gets or sets the value and casts to Double</summary>
		double ValueAsDouble{get;set;}
		///<summary>Gets or sets the value and casts to String</summary>
		string ValueAsString{get;set;}
		///<summary>Gets or sets the value and casts to Boolean</summary>
		bool ValueAsBoolean{get;set;}

		/// <summary>
		/// Finds the command parameters, within the given command, that use this parameter.
		/// </summary>
		List<ICommandParameter> FindReferencedCommandParameters(IExecCommand c);
		/// <summary>
		/// Raised when Value changes; the value stored may differ from the one that was set.
		/// </summary>
		event ValueChangeEventHandler ValueChanged;
	}

	///<summary>
	/// Interface to be implemented by Parameter classes.
	/// </summary>
	/// <remarks>
	/// The enclosing class of a parameter will take
	/// care of the linking and direction.
	/// </remarks>
	public interface IParameter<T> : IParameter
	{
		///<summary>Gets or sets the value.</summary>
		T ValueAsT{get;set;}
	}

	///<summary>IParameterDirection specifies the desired direction of a parameter.</summary>
	public enum IParameterDirection
	{
		/// <summary>
		/// In: the value is given to the command.
		/// </summary>
		In,
		/// <summary>
		/// Out: the command produces the value.
		/// </summary>
		Out,
		/// <summary>
		/// InOut: the value is read in and then written back.
		/// </summary>
		InOut
	}

	///<summary>ParameterType specifies the type of parameter</summary>
	[Flags]
	public enum ParameterType
	{
		///<summary>No specific parameter type</summary>
		None = 0,
		///<summary>A signal parameter eg a Channel.</summary>
		Signal = 1,
		///<summary>A result parameter.</summary>
		Result = 2,
		///<summary>A drawable parameter, provides extra provider for drawing objects on a graph, see ISupportPaint.</summary>
		Drawable = 4,
		///<summary>A dynamically created parameter. For parameters owned by the procedure editor.</summary>
		Dynamic = 8
	}
}
