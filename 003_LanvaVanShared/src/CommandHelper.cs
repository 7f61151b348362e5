/*
 * Static helpers that work on command trees by recursing through Parent and Commands. They find
 * ancestors, gather commands or names, and check the tree's parent links and buffer parameters,
 * logging problems to the console. They also link signal parameters between commands, estimate or
 * trim memory use, and read system memory figures.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Maths.Generators;
using LanvaVan.Shared.Windower;
using System.Xml.Serialization;
using System.Management;
using System.Linq;

namespace LanvaVan.Shared
{
  public class CommandHelper
  {

    /// <summary>
    /// Returns the command itself if it is an ExtendedSequence, or else the nearest
    /// ExtendedSequence above it. Returns null when the command is null or no ancestor matches.
    /// </summary>
    public static ExtendedSequence GetExtendedSequence(IExecCommand command)
    {
      if (command == null)
        return null;
      if (command is ExtendedSequence)
        return command as ExtendedSequence;
      else if (command.Parent == null)
        return null;
      else if (command.Parent is ExtendedSequence)
        return command.Parent as ExtendedSequence;
      else
        return GetExtendedSequence(command.Parent);
    }

    /// <summary>
    /// Follows Parent upward until it reaches a command with no parent, and returns that command.
    /// </summary>
    public static IExecCommand GetCommandRoot(IExecCommand command)
    {
      if (command == null)
        return null;
      else if (command.Parent == null)
        return command;
      else
        return GetCommandRoot(command.Parent);
    }

    /// <summary>
    /// Collects depth-first in pre-order, including the start command. IsInstanceOfType also
    /// matches subclasses and implemented interfaces; for example, if the root and one grandchild
    /// match, the result is [root, grandchild].
    /// </summary>
    public static CommandCollection CollectCommands(ICommand command, Type commandType)
    {
      CommandCollection list = new CommandCollection();
      if (commandType.IsInstanceOfType(command))
        list.Add(command);
      foreach (ICommand child in command.Commands)
      {
        foreach (ICommand childChild in CollectCommands(child, commandType))
        {
          list.Add(childChild);
        }
      }
      return list;
    }

    /// <summary>
    /// Adds names in pre-order and skips any name already in the list, including names that were
    /// there before the call.
    /// </summary>
    public static void CollectCommandNames(ICommand rootCommand, IList<string> names)
    {
      if (!names.Contains(rootCommand.Name))
        names.Add(rootCommand.Name);
      foreach (ICommand child in rootCommand.Commands)
      {
        CollectCommandNames(child, names);
      }
    }

    static bool CheckIntegrity(ISampleSegmentItem item)
    {
      bool isOk = true;
      if (item.Property == null)
      {
        Console.WriteLine("ISampleSegmentItem with RawProperty==null");
        isOk = false;
      }
      return isOk;
    }
    /// <summary>
    /// A sampler fails if it has no parent or if any segment item has no Property. Every item is
    /// still checked, so each missing property gets logged.
    /// </summary>
    static bool CheckIntegrity(HEISampler sampler)
    {
      bool isOk = true;
      if (sampler.Parent == null)
        isOk = false;
      foreach (ISampleSegment segment in sampler.SampleSegments)
      {
        foreach (ISampleSegmentItem item in segment.Items)
        {
          if (!CheckIntegrity(item))
            isOk = false;
        }
      }
      return isOk;
    }
    /// <summary>
    /// Any command other than an ExtendedSequence must have a Parent. The command's sampler, if it
    /// has one, and all IExecCommand children are checked recursively, while other children are
    /// skipped. An exception while checking is logged and makes the result false.
    /// </summary>
    public static bool CheckIntegrity(IExecCommand command)
    {
      bool isOk = true;
      try
      {
        if (!(command is ExtendedSequence))
        {
          if (command.Parent == null)
          {
            isOk = false;
          }
        }
        if (command is IGlobalSamplerSupport)
          if (((IGlobalSamplerSupport)command).Sampler != null)
            if (!CheckIntegrity(((IGlobalSamplerSupport)command).Sampler))
              isOk = false;
        foreach (ICommand childCommand in command.Commands)
        {
          if (childCommand is IExecCommand)
            if (!CheckIntegrity(childCommand as IExecCommand))
              isOk = false;
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine("CheckIntegrity {0} exception {1}", command.Text, ex.Message);
        isOk = false;
      }
      return isOk;
    }
    /// <summary>
    /// A null parameter fails at once without logging. For a wrapped buffer parameter the three
    /// comparisons are made in order, and only the first mismatch is reported. A signal parameter
    /// also fails when its source parameter fails or is null.
    /// </summary>
    public static bool CheckIntegrity(ICommandParameter cp)
    {
      bool isOk = true;
      if (cp == null)
        return false;
      if (cp.Parent == null)
      {
        Console.WriteLine(string.Format("CheckIntegrity.Command parameter {0} parent==null", cp.Name));
        isOk = false;
      }
      if (cp is CommandHParameter)
      {
        CommandHParameter hcp = cp as CommandHParameter;
        if (hcp.HParameter is HBufferParameterBase)
        {
          HBufferParameterBase hbpb = hcp.HParameter as HBufferParameterBase;
          IParameter innerParameter = hbpb.InnerParameterObject;
          IParameter wrapperParameter = hcp.Parameter;
          if (!innerParameter.Equals(wrapperParameter))
          {
            Console.WriteLine("Error 1 in checking {0}", hcp.Text);
            isOk = false;
          }
          else if (!innerParameter.Value.Equals(wrapperParameter.Value))
          {
            Console.WriteLine("Error 2 in checking {0}", hcp.Text);
            isOk = false;
          }
          else if (!hbpb.InnerParameterObject.Value.Equals(hbpb.Value))
          {
            Console.WriteLine("   Error 3 in checking {0}.{1}", hcp.Parent.Text, hcp.Text);
            isOk = false;
          }
        }
      }
      if (cp is SignalCommandParameter)
      {
        if (!CheckIntegrity((cp as SignalCommandParameter).SourceParameter))
          isOk = false;
      }
      return isOk;
    }

    /// <summary>
    /// The count comes from the value as a list, but buffer parameters use ElementsAvailable
    /// instead. For example, a list of 1000 entries with 250 available gives an index array of 250.
    /// </summary>
    static List<int> CreateIndexArray(ICommandParameter cp)
    {
      int nDataPoints = ((System.Collections.IList)cp.Value).Count;
      HBufferParameterBase hbufferParameter = cp.Parameter as HBufferParameterBase;
      if (hbufferParameter != null)
        nDataPoints = hbufferParameter.ElementsAvailable;
      return SignalGenerator.CreateIndexArray(nDataPoints);
    }

    static void SwapSignals(ref ICommandParameter x, ref ICommandParameter y)
    {
      ICommandParameter temp;
      temp = x;
      x = y;
      y = temp;
    }

    /// <summary>
    /// Converts each SystemSignal to its name and searches the command's parameters for any of
    /// those names.
    /// </summary>
    static ICommandParameter FindSignal(IExecCommand command, params SystemSignal[] systemSignals)
    {
      List<string> signalNames = new List<string>();
      foreach (SystemSignal sysSig in systemSignals)
        signalNames.Add(sysSig.ToString());
      return command.CommandParameters13.FindSignal(signalNames);
    }

    /// <summary>
    /// Works on a copy, so parameter.AutoLink is not changed. When there are several candidates
    /// including "SetpointApplied", the command family decides whether it is removed: it is dropped
    /// unless the matching calculated signal is also listed. For example,
    /// ["SetpointApplied","Potential"] on a constant-power sweep without "EI_0.CalcPower" becomes
    /// ["Potential"]; other command types keep the list as it is.
    /// </summary>
    public static List<string> FilterParameterAutoLink(IExecCommand commandToCheck, ICommandParameter parameter)
    {
      List<string> searchStrings = new List<string>(parameter.AutoLink);
      if (searchStrings.Count > 1)
      {
        if (searchStrings.Contains("SetpointApplied"))
        {
          if (commandToCheck is FHCyclicVoltammetryConstantResistance || commandToCheck is FHLinearSweepConstantResistance)
          {
            if (!searchStrings.Contains("EI_0.CalcResistance"))
              searchStrings.Remove("SetpointApplied");
          }
          else if (commandToCheck is FHCyclicVoltammetryConstantPower || commandToCheck is FHLinearSweepConstantPower)
          {
            if (!searchStrings.Contains("EI_0.CalcPower"))
              searchStrings.Remove("SetpointApplied");
          }
          else if (commandToCheck is FHCyclicVoltammetryGalvanostatic || commandToCheck is FHLinearSweepGalvanostatic)
          {
            if (!searchStrings.Contains("EI_0.CalcCurrent"))
              searchStrings.Remove("SetpointApplied");
          }
          else if (commandToCheck is FHCyclicVoltammetry2)
          {
            if (!searchStrings.Contains("EI_0.CalcPotential"))
              searchStrings.Remove("SetpointApplied");
          }

        }
      }
      return searchStrings;
    }

    /// <summary>
    /// Returns true only if every parameter that needs auto-linking can find a signal in "to". An
    /// empty names list means all parameters are considered, and a parameter without AutoLink
    /// candidates makes the result false.
    /// </summary>
    public static bool CanAutoLinkParameters(IExecCommand from, IExecCommand to, params string[] names)
    {
      foreach (ICommandParameter cp in from.CommandParameters13)
      {
        if (cp.AutoLinkNeeded)
        {
          if (names.Length == 0 || names.Contains(cp.Name))
          {
            if (cp.AutoLink != null)
            {
              List<string> searchStrings = FilterParameterAutoLink(to, cp);
              ICommandParameter found = to.CommandParameters13.FindSignal(searchStrings);
              if (found == null)
                return false;
            }
            else
              return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Loops over a copied list, so the loop does not read the live collection while links are
    /// made.
    /// </summary>
    public static void AutoLinkParameters(IExecCommand from, IExecCommand to)
    {
      foreach (ICommandParameter cp in from.CommandParameters13.ToList<ICommandParameter>())
      {
        if (cp.AutoLinkNeeded)
        {
          if (cp.AutoLink != null)
          {
            IExecCommand searchCommand = to;
            ICommandParameter found = searchCommand.CommandParameters13.FindSignal(cp.AutoLink);
            // Follows windowed parameters back to their source, tracking the command that owns
            // each one; the loop stops at a non-windowed parameter or null.
            while (found is WindowedSignalCommandParameter)
            {
              found = (found as WindowedSignalCommandParameter).SourceParameter;
              if (found != null)
                searchCommand = found.Parent;
            }
            // When the source is built by a SignalBuilderCommand, the last FHCyclicVoltammetry2
            // among its providers becomes the command used for filtering.
            if (found != null)
              if (found.Parent is SignalBuilderCommand)
              {
                SignalBuilderCommand sbc = found.Parent as SignalBuilderCommand;
                foreach (ICommand child in sbc.Providers)
                {
                  if (child is FHCyclicVoltammetry2)
                    searchCommand = child as FHCyclicVoltammetry2;
                }
              }
            // searchCommand only chooses the filtering rule; the final lookup always searches
            // "to".
            List<string> searchStrings = FilterParameterAutoLink(searchCommand, cp);
            ICommandParameter foundInLoop = to.CommandParameters13.FindSignal(searchStrings);
            if (foundInLoop != null)
              cp.LinkTo(foundInLoop);
          }
        }
      }
    }

    /// <summary>
    /// Reads the Win32_OperatingSystem WMI class, which reports its memory figures in kilobytes.
    /// The GC total is divided by 1024 so it is in the same unit. If there are several instances,
    /// the last one's values are kept.
    /// </summary>
    public static void GetSystemMemoryInformation(out ulong vfree, out ulong vtotal, out ulong gcused)
    {
      ulong pfree = 0;
      ulong ptotal = 0;
      vfree = 0;
      vtotal = 0;
      gcused = 0;
      ManagementClass mclass;
      try
      {
        mclass = new ManagementClass("Win32_OperatingSystem");
      }
      catch (NotImplementedException)
      {
        // No WMI (Mono): the system figures stay 0, only the GC figure is given.
        gcused = (ulong)GC.GetTotalMemory(false) / 1024;
        return;
      }
      foreach (ManagementObject mo in mclass.GetInstances())
      {
        pfree = (ulong)mo.Properties["FreePhysicalMemory"].Value;
        ptotal = (ulong)mo.Properties["TotalVisibleMemorySize"].Value;
        vfree = (ulong)mo.Properties["FreeVirtualMemory"].Value;
        vtotal = (ulong)mo.Properties["TotalVirtualMemorySize"].Value;
        gcused = (ulong)GC.GetTotalMemory(false) / 1024;
      }
    }

    /// <summary>
    /// Each command starts at 4000, or 500,000 if it will run and has an enumerable-valued
    /// parameter that is not Out. Children's estimates are added, and a repeat multiplies the total
    /// by NrOfRepeats. For example, a repeat of 10 with two 4000 children gives (4000+8000)*10 =
    /// 120,000.
    /// </summary>
    public static ulong GetEstimatedMemoryUsage(IExecCommand command)
    {
      ulong memUsage = 4 * 1000;
      if (command.WillBeExecuted())
        foreach (ICommandParameter cp in command.CommandParameters13.CommandParametersValue<System.Collections.IEnumerable>())
        {
          if (cp.Direction != IParameterDirection.Out)
          {
            memUsage = 500 * 1000;
            break;
          }
        }
      foreach (IExecCommand child in command.Commands)
      {
        memUsage += GetEstimatedMemoryUsage(child);
      }

      if (command is ExecCommandRepeat2)
        memUsage *= Convert.ToUInt64((command as ExecCommandRepeat2).NrOfRepeats);

      return memUsage;
    }

    /// <summary>
    /// Calls TrimBuffer(0) on every property buffer that has array data, in this command and all of
    /// its descendants.
    /// </summary>
    public static void Strip(ICommand command)
    {
      if (command is IPropertyBufferSupport)
      {
        foreach (HPropertyBufferContainer hpbc in (command as IPropertyBufferSupport).PropertyBufferContainers)
        {
          foreach (HPropertyBuffer hpb in hpbc.HPropertyBufferCollection)
          {
            if (hpb.BufferParameter != null)
              if (hpb.BufferParameter.ValueAsArray != null)
                hpb.BufferParameter.TrimBuffer(0);
          }
        }
      }
      foreach (ICommand childCommand in command.Commands)
      {
        Strip(childCommand);
      }
    }
  }
}
