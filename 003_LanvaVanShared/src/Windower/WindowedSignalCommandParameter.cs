#region Imports

using LanvaVan.Utils.Sequencer;
using System;

using Ch = LanvaVan.Utils;


#endregion

namespace LanvaVan.Shared.Windower
{
	/// <summary>
	/// This is the output parameter carrying a windowed slice of another step's signal. It keeps
	/// its source link across clone serialization.
	/// </summary>
	[Serializable]
	public class WindowedSignalCommandParameter : CommandParameter
	{
		#region private members

		/// <summary>
		/// Source command parameter
		/// </summary>
		private ICommandParameter _sourceParameter;

		/// <summary>
		/// Copy of source command parameter during serialization
		/// </summary>
		[NonSerialized]
		private ICommandParameter _sourceParameterNonSerialized;

		/// <summary>
		/// Hashcode of serialized part
		/// </summary>
		private int _hashCode;

		#endregion

		#region public members

		public WindowedSignalCommandParameter(ICommandParameter sourceparameter, IExecCommand parent, ParameterType type)
			: base(sourceparameter.Name, sourceparameter.PropertyName)
		{
			// Save parameter
			SourceParameter = sourceparameter;

			// Save parent command
			Parent = parent;

			// Save parameter type
			ParameterType = type;

			// The base constructor has already dereferenced sourceparameter, so a null source
			// throws before this check is reached.
			if (SourceParameter != null)
			{
				//get the type of the source Parameter
				Type parameterType = SourceParameter.Parameter.Value.GetType();

				//if the type is an array, then convert the type in a list of the type
				if (parameterType.IsArray == true)
				{
					// Arrays become List<T> of the same element type, so the output can grow as
					// windowed samples are added. For example, double[] becomes List<double>.
					parameterType = typeof(System.Collections.Generic.List<>).MakeGenericType(parameterType.GetElementType());
				}

				//When the "linkValue" function is called, the copy of the unit is set to true.
				CopyUnitWhenLinking = true;

				//set the unit field
				Unit = sourceparameter.Unit;

				Direction = IParameterDirection.Out;
				// The output value starts as a fresh empty instance of the source value's type.
				// This requires the source parameter's value to be non-null.
				SetNewIParameter(
					new ParameterObject(System.Activator.CreateInstance(parameterType) ?? new System.Collections.Generic.List<object>()));

				Text = SourceParameter.Text;

				if (sourceparameter.Parent != null)
				{
					// This assumes the source's Parent is an ICommand. Any other parent type makes
					// the cast throw.
					ViewData.ViewDataElement viewDataElement = ViewData.ViewDataElementHelper.FindViewDataElement(((ICommand)SourceParameter.Parent).ViewDataID);

					if (viewDataElement != null)
					{
						foreach (ViewData.ViewDataElement viewDataSubElement in viewDataElement.SubViewDataElements)
						{
							ViewData.ParameterViewDataElement parameterViewDataElement = viewDataSubElement as ViewData.ParameterViewDataElement;
							// A matching view-data entry overrides the text copied from the source
							// with its resource string. If several entries match, the last one
							// wins.
							if (parameterViewDataElement != null
								&& parameterViewDataElement.ParameterName.Equals(Name))
							{
								//get the Parameter from Resources on the Path
								Text = ViewData.ViewDataElement.GetResourceString(
									viewDataSubElement.RecourceID);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Source command parameter (Link related!)
		/// </summary>
		public ICommandParameter SourceParameter
		{
			get { return _sourceParameter; }
			set { _sourceParameter = value; }
		}

		[System.Runtime.Serialization.OnSerializing]
		private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
		{
			// Stream context clone is used when the command is copied manually (== edit )
			if (context.State == System.Runtime.Serialization.StreamingContextStates.Clone)
			{
				if (context.Context != null)
				{
					// When the command is copied my value linking process
					// SOURCE parameter is incuded within the context as a value
					// If source parameter is part of serialization exclude it
					// The value linking process will take care of the linking links
					if (context.Context is System.Collections.Generic.List<ICommandParameter>)
					{
						// The context list holds the parameters taking part in the copy. The link
						// is cut only when the source is copied and this parameter is not, so the
						// copy does not carry a private clone of the source.
						System.Collections.Generic.List<ICommandParameter> commands = context.Context as System.Collections.Generic.List<ICommandParameter>;
						// Only if the command is copied 
						if (SourceParameter != null
							&& commands.Contains(SourceParameter)
							&& !commands.Contains(this))
						{
							// Make a backup of source command
							_sourceParameterNonSerialized = SourceParameter;

							// Calculate the hashcode of source command before copy
							_hashCode = SourceParameter.GetHashCode();

							// Excluded SOURCE parameter from serailisation
							SourceParameter = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// OnSerialized - is called after serialisation
		/// </summary>
		/// <param name="context"></param>
		[System.Runtime.Serialization.OnSerialized]
		private void OnSerialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Stream context clone is used when the command is copied manually (== edit )
			if (context.State == System.Runtime.Serialization.StreamingContextStates.Clone)
			{
				// Restore the source command from backup
				if (_sourceParameterNonSerialized != null && SourceParameter == null)
				{
					// This restores the original link only on the instance being serialized. The
					// serialized stream keeps a null source, so the copy relies on OnDeserialized
					// to relink.
					SourceParameter = _sourceParameterNonSerialized;
					_sourceParameterNonSerialized = null;
				}
			}
		}

		/// <summary>
		/// OnDeserialized
		/// </summary>
		/// <param name="context"></param>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			if (context.State == System.Runtime.Serialization.StreamingContextStates.Clone)
			{
				if (context.Context != null)
				{                    
					// When the command is copied my value linking process
					// SOURCE parameter is incuded within the context as a value
					// If source parameter is part of serialization exclude it from serialisation
					// The value linking process will take care of the linking links
					if (context.Context is System.Collections.Generic.List<ICommandParameter>)
					{
						System.Collections.Generic.List<ICommandParameter> commands = context.Context as System.Collections.Generic.List<ICommandParameter>;
						// Only if the command is copied
						if (commands.Exists(p => p.GetHashCode() == _hashCode))
						{
							// Rebinds the link to the list entry whose hash code matches the one
							// recorded before copying. If none matches, the link stays null and
							// _hashCode keeps its value.
							SourceParameter = commands.Find(p => p.GetHashCode() == _hashCode);
							// Resetting the hash code stops a later deserialization from matching
							// and rebinding to a stale source.
							_hashCode = -1;
						}
					}
				}
			}
		}
		#endregion
	}
}
