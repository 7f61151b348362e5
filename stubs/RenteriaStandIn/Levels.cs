// Stand-in for the embedded level objects of the fast chrono methods (and of the procedures built
// on levels: positive feedback, current interrupt): a levels container holds its levels in order
// and runs them a number of times; a level item holds its duration and interval, a setpoint level
// also the EI and the setpoint it sets at its start; a monitor of an item samples the EI sampler's
// properties at the item's interval into its property buffer container, after the points already
// there (the levels of a container share one container). Monitors of a scan generator or of a
// buffer store only keep their values. A high-speed levels container runs its levels as a levels
// container does while its ADC750 converts (Adc750.cs).
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        // Creation: group 0 (levels container 27, level item 25, short level 26) and group 12
        // (short setpoint level 1, high-speed levels container 6, monitors of the ADC164 2, a scan
        // generator 3, a buffer store 8).
        private const short LevelsContainerCreate = 27, LevelItemCreate = 25, LevelShortCreate = 26;
        private const short LevelShortSetpointCreate = 1, MonitorAdc164Create = 2, MonitorScangenCreate = 3, MonitorBufferStoreCreate = 8;

        // Level values (ELevelsContainer, ELevelItem, ELevelShortSetpoint, ELevelBase): get 23/set 24.
        private const int LevelDuration = 1, LevelPolltime = 2, LevelMonitor = 3, LevelAddLevel = 10, LevelClear = 11,
            LevelRepeats = 12, LevelNrOfTimestamps = 14, LevelTimestampPointer = 17, LevelEiSetpoint = 52, LevelRelease = 202;
        // Function handler parameter of a setpoint level: its setpoint.
        private const int LevelSetpoint = 0;
        // Monitor values (EMonitorBase, EMonitorAdc164): get 28/set 29.
        private const int MonitorBuffer = 51, MonitorNrOfPoints = 53, MonitorRelease = 202;

        private void AddLevelFunctions()
        {
            AddCreate(0, LevelsContainerCreate, 0);
            AddCreate(0, LevelItemCreate, 0);
            AddCreate(0, LevelShortCreate, 0);
            AddGetSet(0, 23, 24);
            AddCreate(12, LevelShortSetpointCreate, 0);
            AddCreate(12, MonitorAdc164Create, 0);
            AddCreate(12, MonitorScangenCreate, 0);
            AddCreate(12, MonitorBufferStoreCreate, 0);
            AddGetSet(0, 28, 29);
        }

        private static bool IsLevel(EmbeddedObject o)
        {
            return (o.Group == 0 && (o.CreateFunction == LevelsContainerCreate || o.CreateFunction == LevelItemCreate || o.CreateFunction == LevelShortCreate))
                || (o.Group == 12 && (o.CreateFunction == LevelShortSetpointCreate || o.CreateFunction == HighSpeedLevelsCreate));
        }

        private static bool IsLevelsContainer(EmbeddedObject o)
        {
            return (o.Group == 0 && o.CreateFunction == LevelsContainerCreate) || (o.Group == 12 && o.CreateFunction == HighSpeedLevelsCreate);
        }

        private static bool IsMonitor(EmbeddedObject o)
        {
            return o.Group == 12 && (o.CreateFunction == MonitorAdc164Create || o.CreateFunction == MonitorScangenCreate || o.CreateFunction == MonitorBufferStoreCreate);
        }

        /// <summary>Values a level or monitor computes: a level's command state (done once run),
        /// no level times recorded; the release of either.</summary>
        private bool GetLevelValue(EmbeddedObject o, int index, ref byte[] value)
        {
            if (IsLevel(o))
            {
                if (index != LevelNrOfTimestamps && index != LevelTimestampPointer)
                    return GetRunStateValue(o, index, ref value);
                value = new byte[8];
                return true;
            }
            if (IsMonitor(o))
            {
                if (index == MonitorRelease)
                    Release(o.Handle);
                else
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>An embedded object run as a function handler: its command state (done once run),
        /// not executing, its release.</summary>
        private bool GetRunStateValue(EmbeddedObject o, int index, ref byte[] value)
        {
            if (index == HandlerCommandState)
                value = Pad(BitConverter.GetBytes(o.Values.ContainsKey(-HandlerCommandState) ? CommandStateEmbeddedDone : 0));
            else if (index == HandlerIsExecuting)
                value = new byte[8];
            else if (index == LevelRelease)
                Release(o.Handle);
            else
                return false;
            return true;
        }

        private bool SetLevelValue(EmbeddedObject o, int index, byte[] value)
        {
            if (!IsLevel(o) || (index != LevelAddLevel && index != LevelClear))
                return false;
            if (index == LevelClear)
                o.Items.Clear();
            else
                o.Items.Add(BitConverter.ToInt32(value, 0));
            return true;
        }

        /// <summary>Runs a root level the sequencer starts, its time from 0.</summary>
        private void RunLevels(EmbeddedObject root)
        {
            foreach (EmbeddedObject o in _objects.Values)
                if (IsMonitor(o))
                    o.Values.Remove(MonitorNrOfPoints);
            double time = 0;
            RunLevel(root, ref time);
        }

        /// <summary>Runs a level inside a container: its list of get/set values before, the
        /// level, its list after (the sequencer does this for the root).</summary>
        private void RunNestedLevel(EmbeddedObject level, ref double time)
        {
            ExecuteList(Find(level.IntValue(HandlerPreList)));
            RunLevel(level, ref time);
            ExecuteList(Find(level.IntValue(HandlerPostList)));
        }

        /// <summary>Runs a level: a container its levels, Repeats times (at least once); an item sets
        /// its setpoint (a setpoint level) and lets its monitor sample for its duration.</summary>
        private void RunLevel(EmbeddedObject level, ref double time)
        {
            if (IsLevelsContainer(level))
            {
                if (level.Group == 12)
                    HighSpeedStart(level);
                long repeats = Math.Max(1, level.IntValue(LevelRepeats));
                for (long r = 0; r < repeats; r++)
                    foreach (int handle in level.Items.ToArray())
                    {
                        EmbeddedObject child = Find(handle);
                        if (child != null)
                            RunNestedLevel(child, ref time);
                    }
                if (level.Group == 12)
                    _highSpeedAdc = null;
            }
            else
            {
                if (level.Group == 12 && level.CreateFunction == LevelShortSetpointCreate)
                {
                    // The setpoint level sets its EI setpoint to its parameter 0.
                    EmbeddedObject setpoint = Find(level.IntValue(LevelEiSetpoint));
                    if (setpoint != null)
                        SetSetpoint(setpoint.Handle, Number(level, LevelSetpoint));
                }
                double duration = level.DoubleValue(LevelDuration);
                double interval = (uint)level.IntValue(LevelPolltime) * 1e-6;
                EmbeddedObject monitor = Find(level.IntValue(LevelMonitor));
                double sampled = 0;
                if (monitor != null && monitor.Group == 12 && monitor.CreateFunction == MonitorAdc164Create && interval > 0)
                {
                    int points = (int)Math.Floor(duration / interval + 1e-9);
                    for (int i = 1; i <= points; i++, sampled += interval)
                    {
                        IntegrateCell(interval);
                        Monitor(monitor, time + i * interval);
                    }
                }
                IntegrateCell(duration - sampled);
                HighSpeedConvert(duration);
                time += duration;
            }
            level.Values[-HandlerCommandState] = new byte[8];
        }

        /// <summary>One sample of a monitor into its property buffer container, after the points there.</summary>
        private void Monitor(EmbeddedObject monitor, double time)
        {
            monitor.Values[MonitorNrOfPoints] = Pad(BitConverter.GetBytes(monitor.IntValue(MonitorNrOfPoints) + 1));
            AppendSample(Find(monitor.IntValue(MonitorBuffer)), time);
        }

        /// <summary>One sample of the dummy cell as the EI drives it now into each property buffer
        /// of a collection, after the points there.</summary>
        private void AppendSample(EmbeddedObject collection, double time)
        {
            if (collection == null)
                return;
            double potential, current;
            CellState(out potential, out current);
            foreach (int handle in collection.Items)
            {
                EmbeddedObject propertyBuffer = Find(handle);
                EmbeddedObject buffer = propertyBuffer == null ? null : Find(propertyBuffer.IntValue(BufferParameter));
                EmbeddedObject property = propertyBuffer == null ? null : Find(propertyBuffer.IntValue(BufferProperty));
                int size = propertyBuffer == null ? 0 : (int)propertyBuffer.IntValue(BufferElementSize);
                if (buffer == null || property == null || size <= 0)
                    continue;
                int count = (int)propertyBuffer.IntValue(BufferCount);
                if ((count + 1) * size > buffer.Buffer.Length)
                    continue;
                byte[] element = IntegratorElement(property, -1) ?? ElementOf(property, potential, current, (long)Math.Round(time * 1e6));
                if (element != null)
                    Array.Copy(element, 0, buffer.Buffer, count * size, Math.Min(size, element.Length));
                buffer.MarkWritten((count + 1) * size);
                propertyBuffer.Values[BufferCount] = Pad(BitConverter.GetBytes(count + 1));
            }
        }
    }
}
