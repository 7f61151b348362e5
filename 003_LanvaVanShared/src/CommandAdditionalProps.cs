/*
 * Walks a command tree and gives suitable commands extra pre- and post-condition values taken from
 * the HEI's GetSetValue descriptor. The walk goes from AddProperties into AddPrePostConditions for
 * each node, and GetAndPrepare fills each value in write mode. Only FHRefDetermination and
 * CVLinearScan commands that implement IPrePostConditions are changed.
 */
using System.Collections.Generic;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared
{
  public class CommandAdditionalProps
  {
    /// <summary>
    /// The sequence's direct children are processed, and each child handles its own subtree, so the
    /// sequence object itself gets no conditions.
    /// </summary>
    public static void AddProperties(ExecCommandBase sequence, HEI hei)
    {
      foreach (ICommand command in sequence.Commands)
      {
        AddProperties(command as IExecCommand, hei);
      }
    }

		/// <summary>
		/// Works depth-first: a node's conditions are added before its children are visited.
		/// </summary>
		public static void AddProperties(IExecCommand command, HEI hei)
		{
			AddPrePostConditions(command, hei);
			foreach (ICommand child in command.Commands)
			{
				AddProperties(child as IExecCommand, hei);
			}
		}

		/// <summary>
		/// Returns without changes when hei is null or the command does not implement
		/// IPrePostConditions; the condition lists are created on first use.
		/// </summary>
		public static void AddPrePostConditions(IExecCommand command, HEI hei)
		{
			if (hei == null)
				return;
			IPrePostConditions prePostConditions = command as IPrePostConditions;
			if (prePostConditions == null)
				return;
			GetSetValue getSetvalue;
			// A reference determination gets one pre-condition that writes "Cell" as Off before it
			// runs.
			if (command is FHRefDetermination)
			{
				GetSetValueDescriptor descriptor = hei.GetGetSetValueDescriptor();
				if (prePostConditions.PreGetSetValues == null)
					prePostConditions.PreGetSetValues = new List<GetSetValue>();
				getSetvalue = GetAndPrepare(descriptor, "Cell", OnOff.Off);
				if (getSetvalue != null)
					prePostConditions.PreGetSetValues.Add(getSetvalue);
      }
      else if(command is CVLinearScan)
      {
        GetSetValueDescriptor descriptor = hei.GetGetSetValueDescriptor();
        if (prePostConditions.PreGetSetValues == null)
          prePostConditions.PreGetSetValues = new List<GetSetValue>();
        if (prePostConditions.PostGetSetValues == null)
          prePostConditions.PostGetSetValues = new List<GetSetValue>();
        // E_Scangen is set only when the descriptor supports it, switched On as a pre-condition
        // and Off as a post-condition around the scan.
        if (hei.GetGetSetValueDescriptor().GetSupportValueNames().Contains("E_Scangen"))
        {
          getSetvalue = GetAndPrepare(descriptor, "E_Scangen", OnOff.On);
          if (getSetvalue != null)
            prePostConditions.PreGetSetValues.Add(getSetvalue);
          getSetvalue = GetAndPrepare(descriptor, "E_Scangen", OnOff.Off);
          if (getSetvalue != null)
            prePostConditions.PostGetSetValues.Add(getSetvalue);
        }
      }
		}

		static void SwapSignals(ref ICommandParameter x, ref ICommandParameter y)
		{
			ICommandParameter temp;
			temp = x;
			x = y;
			y = temp;
		}

    /// <summary>
    /// Looks up the value by name, sets it to write mode and assigns the typed value that will be
    /// written.
    /// </summary>
    static GetSetValue GetAndPrepare<T>(GetSetValueDescriptor gsValueDescriptor, string name, T value)
    {
      GetSetValue<T> gsValue = gsValueDescriptor.GetSetValues()[name] as GetSetValue<T>;
			gsValue.ReadWriteMode = GetSetValue.EnumReadWriteMode.Write;
			gsValue.ValueT = value;
			return gsValue;
		}
	}

}
