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
		InOut,
		/// <summary>NONE: no direction; such parameters are left out of signal linking.</summary>
		NONE,
		/// <summary>Programming: the value is used to program the device (e.g. dark/reference spectrum).</summary>
		Programming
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
		Dynamic = 8,
		///<summary>An input parameter (tree views show it with the input image).</summary>
		Input = 16,
		///<summary>A parameter that only reads a value from a linked source, e.g. for export.</summary>
		Observer = 32,
		///<summary>A parameter that sets up the command itself.</summary>
		CommandParameter = 64,
		///<summary>A signal that is exported but not shown (so it carries the Signal flag).</summary>
		ExportAsHidden = Signal | 128,
		///<summary>A parameter used when programming the device.</summary>
		Programming = 256,
		///<summary>A set-up option of the command.</summary>
		SetUpOption = 512,
		///<summary>A plain value parameter.</summary>
		Value = 1024,
		///<summary>A parameter that is ignored when presenting results.</summary>
		Ignored = 2048,
		///<summary>A signal whose value is a list (so it carries the Signal flag).</summary>
		List = Signal | 4096,
		///<summary>An optional parameter.</summary>
		Optional = 8192,
		///<summary>A parameter whose value is a double (also offered as a selector).</summary>
		Double = 16384,
		///<summary>A parameter whose value is a list of doubles.</summary>
		DoubleList = 32768,
		///<summary>An output parameter (a list value gets the dynamic style).</summary>
		Output = 65536,
		///<summary>A parameter backed by a property buffer, shown on the instrument display.</summary>
		PropertyBuffer = 131072,
		///<summary>A parameter that refers to a signal.</summary>
		SIGNAL_REFERENCE = 262144,
		///<summary>A constant that a signal parameter may take, e.g. a window boundary.</summary>
		SignalConstant = 524288,
		///<summary>A parameter whose value is an array of doubles.</summary>
		DoubleArray = 1048576,
		///<summary>A dynamic parameter that is left out when dynamic parameters are reloaded.</summary>
		Opposite = 2097152,
		///<summary>A signal created by the signal builder (so it carries the Signal flag).</summary>
		SignalBuilder = Signal | 4194304,
		///<summary>A parameter whose value is a string.</summary>
		String = 8388608,
		///<summary>A temperature parameter.</summary>
		Temperature = 16777216,
		///<summary>A parameter entered in units by the user.</summary>
		Units = 33554432,
		///<summary>An output of the signal windower.</summary>
		WindowedOutput = 67108864,
		///<summary>A parameter the command cannot do without.</summary>
		Mandatory = 134217728
	}
}
