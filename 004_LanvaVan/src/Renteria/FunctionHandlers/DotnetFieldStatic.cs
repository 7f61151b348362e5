/*
 * Reads or writes a public static field of a .NET type through reflection and keeps the value in
 * the "ReturnValue" command parameter. The field is chosen by matching MethodName against the
 * string form of each field that GetMethods lists from the class type. Direction decides whether
 * InvokeMethod copies the field into that parameter or the parameter into the field, and it also
 * switches the parameter between Out and In. ActOnCommandInHold2 does the access first, then the
 * base step, then Done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.FunctionHandlers
{
	[Serializable]
	public class DotnetFieldStatic : DotnetInvokable
	{
		public enum DotnetFieldDirection
		{
			FieldGet,
			FieldSet
		}

		private DotnetFieldDirection _direction;

		public DotnetFieldStatic()
		{
			//基本属性定义
			ViewDataID = LocalizedText = Name = "DotnetFieldStatic";

			// The one "ReturnValue" parameter starts as Out with a null value, which matches
			// FieldGet, the default direction.
			CommandParameters13.Add(new CommandParameter("ReturnValue", "", new ParameterObject(null), IParameterDirection.Out, ParameterType.None));

			//上下级连接.
			CommandParameters13.SetParent(this);

			// GetMethods passes these flags to GetFields, so only public static fields can be
			// selected.
			BindingFlags =BindingFlags.Public|  BindingFlags.Static;
		}

		[System.ComponentModel.Category("1. Setup")]
		public DotnetFieldDirection Direction
		{
			get => _direction;
			set
			{
				// The parameter direction is rewritten only when the value really changes.
				// FieldSet turns the parameter into an In value, which InvokeMethod then writes
				// into the field.
				if (_direction != value)
				{
					_direction = value;
					CommandParameters13["ReturnValue"].Direction = value == DotnetFieldDirection.FieldGet ? IParameterDirection.Out : IParameterDirection.In;
				}
			}
		}

		[System.ComponentModel.Category("3. Results")]
		[System.ComponentModel.Description("The field value")]
		public object FieldValue
		{
			get { return CommandParameters13["ReturnValue"].Value; }
			set
			{
				// The old value is disposed only when a different object replaces it. Assigning
				// the same object keeps it alive.
				if (!ReferenceEquals(FieldValue, value)) (FieldValue as IDisposable)?.Dispose();
				if (!CommandParameters13.Contains("ReturnValue"))
				{
					throw new InvalidOperationException("Cannot set instance property with no commandparameter");
				}
				CommandParameters13["ReturnValue"].Value = value;
			}
		}

		private void ReFillCommandParameters()
		{
			var t = GetFieldType();
			IParameter o;
			//check some types
			if (t.Equals(typeof(string)))
			{
				o = new ParameterObject("");
			}
			else if (t.IsArray)
			{
				o = new ParameterObject(Activator.CreateInstance(t, 0));
			}
			else if (t.IsInterface || t.IsAbstract)
			{
				o = new ParameterObject(new object());
			}
			else if (IsExternalType(t))
			{
				o = new ParameterObject(new object());
			}
			else if (t.ContainsGenericParameters)
			{
				throw new NotSupportedException(string.Format("Generics are not supported ({0})", t));
			}
			else
			{
				o = new ParameterObject(Activator.CreateInstance(t, true));
			}
			CommandParameters13["ReturnValue"].Parameter = o;
		}

		private FieldInfo GetMethodBase()
		{
			var method = MethodName;
			// An empty or whitespace name means no field is selected. Callers then get null
			// instead of an exception.
			if (string.IsNullOrWhiteSpace(method))
			{
				return null;
			}
			// Single throws when no field, or more than one, has a string form equal to
			// MethodName.
			return GetMethods().Single(p => p.ToString().Equals(method)) as FieldInfo;
		}

		public override List<MemberInfo> GetMethods()
		{
			var list = new List<MemberInfo>();

			var type = GetTypeOfClass();
			if (type != null)
			{
				list.AddRange(type.GetFields(BindingFlags));
			}
			return list;
		}

		internal override Type GetTypeOfClass(ICommandParameter cp)
		{
			// The ReturnValue parameter takes the selected field's type. Every other parameter
			// takes the class type.
			if (cp.Name.Equals("ReturnValue"))
			{
				return GetFieldType();
			}
			return GetTypeOfClass();
		}

		protected Type GetFieldType()
		{
			var field = GetMethodBase();
			// Returns null when no field is selected.
			if (field != null && !field.FieldType.Equals(typeof(void)))
			{
				return field.FieldType;
			}
			return null;
		}

		public override void ActOnCommandInHold2()
		{
			InvokeMethod();
			base.ActOnCommandInHold2();
			//done
			Done();
		}

		public override void InvokeMethod()
		{
			// A static field has no target object, so the instance is null.
			InvokeMethod(null);
		}

		protected override void InvokeMethod(object instance)
		{
			var field = GetMethodBase();
			if (field != null)
			{
				if (Direction == DotnetFieldDirection.FieldGet)
				{
					// Static fields take no instance, so null is passed. Assigning FieldValue
					// first disposes the previous value if it is IDisposable and not the same object.
					FieldValue = field.GetValue(instance);
				}
				else
				{
					// In FieldSet mode the value held in the parameter is written into the static
					// field.
					field.SetValue(instance, FieldValue);
				}
			}
		}
	}
}
