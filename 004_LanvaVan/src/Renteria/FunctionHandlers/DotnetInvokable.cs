using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// A .NET command that runs one member (chosen by MethodName) of the class: the member is
    /// found among GetMethods by its ToString text and invoked on Instance, with its arguments
    /// taken from the command parameters named after the member's parameters.
    /// </summary>
    [Serializable]
    public abstract class DotnetInvokable : DotnetClass
    {
        private string _methodName;
        private BindingFlags _bindingFlags;
        private List<string> _argumentNames = new List<string>();

        protected DotnetInvokable()
        {
            CommandParameters13.Add(new CommandParameter("Instance", "Instance", new ParameterObject(null), IParameterDirection.In, ParameterType.None));
        }

        /// <summary>
        /// Which members GetMethods lists.
        /// </summary>
        public BindingFlags BindingFlags
        {
            get { return _bindingFlags; }
            set { _bindingFlags = value; }
        }

        [Category("1. Setup")]
        public string MethodName
        {
            get { return _methodName; }
            set
            {
                if (_methodName != value)
                {
                    _methodName = value;
                    ReFillArgumentParameters();
                }
            }
        }

        /// <summary>
        /// The object on which the method is invoked.
        /// </summary>
        public virtual object Instance
        {
            get { return CommandParameters13["Instance"].Value; }
            protected set { CommandParameters13["Instance"].Value = value; }
        }

        public virtual List<MemberInfo> GetMethods()
        {
            List<MemberInfo> list = new List<MemberInfo>();
            Type type = GetTypeOfClass();
            if (type != null)
            {
                list.AddRange(type.GetMethods(BindingFlags));
            }
            return list;
        }

        internal override Type GetTypeOfClass(ICommandParameter cp)
        {
            if (cp.Name.Equals("ReturnValue"))
            {
                MethodInfo method = GetMethodBase() as MethodInfo;
                return method == null ? null : method.ReturnType;
            }
            return base.GetTypeOfClass(cp);
        }

        private MethodBase GetMethodBase()
        {
            string method = MethodName;
            if (string.IsNullOrWhiteSpace(method))
            {
                return null;
            }
            return GetMethods().Single(p => p.ToString().Equals(method)) as MethodBase;
        }

        /// <summary>
        /// One parameter per argument of the chosen method (out arguments as outputs) and a
        /// ReturnValue output when the method returns a value.
        /// </summary>
        private void ReFillArgumentParameters()
        {
            // Unlike GetMethodBase this does not throw while the type or the member is not known yet.
            string methodName = MethodName;
            MethodBase method = string.IsNullOrWhiteSpace(methodName) ? null : GetMethods().FirstOrDefault(p => p.ToString().Equals(methodName)) as MethodBase;
            if (method == null) return;

            foreach (string name in _argumentNames)
            {
                if (CommandParameters13.Contains(name)) CommandParameters13.Remove(CommandParameters13[name]);
            }
            _argumentNames.Clear();
            if (CommandParameters13.Contains("ReturnValue")) CommandParameters13.Remove(CommandParameters13["ReturnValue"]);

            foreach (ParameterInfo parameter in method.GetParameters())
            {
                object value = parameter.HasDefaultValue ? parameter.DefaultValue : null;
                CommandParameters13.Add(new CommandParameter(parameter.Name, parameter.Name, new ParameterObject(value), parameter.IsOut ? IParameterDirection.Out : IParameterDirection.In, ParameterType.None));
                _argumentNames.Add(parameter.Name);
            }
            MethodInfo methodInfo = method as MethodInfo;
            if (methodInfo != null && !methodInfo.ReturnType.Equals(typeof(void)))
            {
                CommandParameters13.Add(new CommandParameter("ReturnValue", "", new ParameterObject(null), IParameterDirection.Out, ParameterType.None));
            }
            CommandParameters13.SetParent(this);
        }

        public virtual void InvokeMethod()
        {
            InvokeMethod(Instance);
        }

        protected virtual void InvokeMethod(object instance)
        {
            MethodBase method = GetMethodBase();
            if (method == null) return;

            ParameterInfo[] parameters = method.GetParameters();
            object[] arguments = parameters.Select(p => CommandParameters13.Contains(p.Name) ? CommandParameters13[p.Name].Value : null).ToArray();
            object result = method.Invoke(instance, arguments);

            // Out and ref arguments are handed back through their parameters.
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].ParameterType.IsByRef && CommandParameters13.Contains(parameters[i].Name))
                {
                    CommandParameters13[parameters[i].Name].Value = arguments[i];
                }
            }
            if (method is MethodInfo && CommandParameters13.Contains("ReturnValue"))
            {
                CommandParameters13["ReturnValue"].Value = result;
            }
        }
    }
}
