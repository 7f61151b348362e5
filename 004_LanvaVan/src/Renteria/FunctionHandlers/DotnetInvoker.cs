/*
 * Holds the reflection-based command handlers for objects. DotnetCast forwards its Instance input
 * to ReturnValue, and DotnetInvokerStatic invokes a public static member. DotnetInvoker narrows
 * that to public instance members of an object linked into Instance, and DotnetCreator turns
 * Instance into an output filled with a newly allocated object. Type lookup runs through
 * GetTypeOfClass, which follows links to the producing command's parameters without running it;
 * GetAssembly and GetMethods build on that. Each handler does its work in ActOnCommandInHold2,
 * then calls the base step, then Done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.FunctionHandlers
{
    [Serializable]
    public class DotnetCast : DotnetClass
    {
        public DotnetCast()
        {
            Name = ViewDataID = LocalizedText = "DotnetCast";

            CommandParameters13.Add(new CommandParameter("Instance", "Instance", new ParameterObject(null), IParameterDirection.In, ParameterType.None));
            CommandParameters13.Add(new CommandParameter("ReturnValue", "ReturnValue", new ParameterObject(null), IParameterDirection.Out, ParameterType.None));
            CommandParameters13.SetParent(this);
        }

        internal object Instance
        {
            get { return CommandParameters13["Instance"].Value; }
            set { CommandParameters13["Instance"].Value = value; }
        }

        internal Object ReturnValue
        {
            get { return CommandParameters13["ReturnValue"].Value; }
            set { CommandParameters13["ReturnValue"].Value = value; }
        }

        public override void ActOnCommandInHold2()
        {
            // The same reference is handed to ReturnValue; no conversion or type check is made
            // here.
            ReturnValue = Instance;
            base.ActOnCommandInHold2();
            Done();
        }
    }

    [Serializable]
    public class DotnetInvoker : DotnetInvokerStatic
    {
        public DotnetInvoker()
        {
            Name = ViewDataID = LocalizedText = "DotnetInvoker";
            CommandParameters13.SetParent(this);
            BindingFlags = BindingFlags.Instance | BindingFlags.Public;
            // Instance is marked to be filled from a linked parameter named "Instance", so an
            // upstream creator or invoker can supply the target object.
            CommandParameters13["Instance"].AutoLinkNeeded = true;
            CommandParameters13["Instance"].AutoLink.Add("Instance");
        }

        internal override Assembly GetAssembly()
        {
            Type type = GetTypeOfClass();
            // An unresolved type gives a null assembly rather than an exception.
            if (type == null) return null;
            return type.Assembly;
        }

        /// <summary>
        /// The type is resolved without running anything: first from the last output linked to
        /// Instance (a creator's Instance or an invoker's ReturnValue), then from that output's
        /// value. With no such output, the local Instance is used. Null means the type is unknown.
        /// (Taking a non-output here found this invoker's own Instance and recursed without end.)
        /// </summary>
        internal override Type GetTypeOfClass()
        {
            // Only Out parameters that reference Instance are kept; an empty list falls back to
            // the runtime type of the locally held value, or null when that is null too.
            var parameters = CommandModel.FindAllReferencingCommandParameters(this, CommandParameters13["Instance"]).FindAll(p => p.Direction == IParameterDirection.Out);
            if (parameters.Count == 0)
            {
                if (Instance != null)
                {
                    return Instance.GetType();
                }
            }
            else
            {
                // An InvalidOperationException raised while resolving is swallowed, and the method
                // falls through to null.
                try
                {
                    ICommandParameter parameter = parameters.LastOrDefault(p => p.Direction == IParameterDirection.Out);
                    if (parameter == null) return null;
                    if (parameter.Parent != null)
                    {
                        // A DotnetClass owner is asked for the type it declares for that
                        // parameter, which works before any value exists; otherwise the current
                        // value's runtime type is used.
                        if (parameter.Parent is DotnetClass)
                        {
                            return (parameter.Parent as DotnetClass).GetTypeOfClass(parameter);
                        }
                    }
                    if (parameter.Value != null)
                    {
                        return parameter.Value.GetType();
                    }
                }
                catch (System.InvalidOperationException)
                {
                    // Ignore
                }
            }
            return null;
        }
    }

    [Serializable]
    public class DotnetCreator : DotnetInvokerStatic
    {
        public DotnetCreator()
        {
            Name = ViewDataID = LocalizedText = "DotnetCreator";
            CommandParameters13.SetParent(this);
            // Unlike the invoker, Instance is an output here, because this command produces the
            // object that later commands link to.
            CommandParameters13["Instance"].Direction = IParameterDirection.Out;
            BindingFlags = BindingFlags.Instance | BindingFlags.Public;
        }

        public override List<MemberInfo> GetMethods()
        {
            List<MemberInfo> memberinfo = new List<MemberInfo>();
            Type act = GetTypeOfClass();
            // The constructors of the resolved type are the callable members; with no resolvable
            // type the list stays empty.
            if (act != null)
                memberinfo.AddRange(act.GetConstructors(BindingFlags));
            return memberinfo;
        }

        protected override void InvokeMethod(object instance)
        {
            // The object is allocated without running any constructor. The new
            // object is assigned before the base call, so the base invoke runs on it.
            Instance = FormatterServices.GetUninitializedObject(GetTypeOfClass());
            // If the type can't be resolved, GetUninitializedObject receives null and throws
            // ArgumentNullException before anything is invoked.
            base.InvokeMethod(Instance);
        }
    }

    [Serializable]
    public class DotnetInvokerStatic : DotnetInvokable
    {
        public DotnetInvokerStatic()
        {
            Name = ViewDataID = LocalizedText = "DotnetInvokerStatic";
            CommandParameters13.SetParent(this);
            // Static public binding is the default here; DotnetInvoker and DotnetCreator replace
            // it with instance binding in their own constructors, which run after this one.
            BindingFlags = BindingFlags.Static | BindingFlags.Public;
        }

        public override void ActOnCommandInHold2()
        {
            // The member is invoked first, so its results are in place before the base step runs
            // and Done reports completion.
            InvokeMethod(Instance);
            base.ActOnCommandInHold2();
            Done();
        }
    }
}
