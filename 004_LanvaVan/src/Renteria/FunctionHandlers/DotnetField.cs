/*
 * Provides the instance-field form of the static field handler. The constructor switches binding
 * to public instance members and marks Instance to be filled from a linked upstream "Instance"
 * parameter. GetTypeOfClass finds the field's owning type through whichever DotnetClass supplies
 * that link, and InvokeMethod passes the linked object to the inherited invoke.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.FunctionHandlers
{
    [Serializable]
    public class DotnetField :  DotnetFieldStatic
    {
        public DotnetField()
        {
            Name = ViewDataID = LocalizedText = "DotnetField";
            CommandParameters13.SetParent(this);
            BindingFlags = BindingFlags.Instance | BindingFlags.Public;
            CommandParameters13["Instance"].AutoLinkNeeded = true;
            CommandParameters13["Instance"].AutoLink.Add("Instance");
        }

		/// <summary>
		/// The object on which the method should be invoked.
		/// </summary>
		[Category("1. Setup")]
		[Description("The reference to the object")]
		public override object Instance
        {
			get { return CommandParameters13["Instance"].Value; }
			protected set { CommandParameters13["Instance"].Value = value; }
		}

        internal override Type GetTypeOfClass()
        {
            var parameters = CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13["Instance"]);
            // Of all providers linked to Instance, the last one whose owner is a DotnetClass and
            // whose direction is not Out is chosen; with no match the method returns null.
            ICommandParameter cp = parameters.LastOrDefault(p => p.Parent != null && (p.Parent as DotnetClass) != null && p.Direction != IParameterDirection.Out);
            return (cp == null || cp.Parent == null) ? null : (cp.Parent as DotnetClass).GetTypeOfClass(cp);
        }

        internal override Type GetTypeOfClass(ICommandParameter cp)
        {
            // A request for Instance resolves the owning class through the link, ReturnValue
            // resolves to the field's own type, and any other parameter name gives null.
            if (cp.Name.Equals("Instance"))
            {
                return GetTypeOfClass();            
            }
            else if (cp.Name.Equals("ReturnValue"))
            {
                return GetFieldType();
            }
            return null;
        }

        public override void InvokeMethod()
        {
            this.InvokeMethod(this.Instance);
        }
	}
}
