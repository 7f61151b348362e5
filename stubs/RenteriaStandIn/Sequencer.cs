// Stand-in for the embedded sequencer and its function handlers: the sequencer keeps the function
// handlers added to it and, when started, runs them one after the other and reports itself idle;
// a function handler keeps its parameters by index and, when run, does its technique on the dummy
// cell at once and reports itself done (see Techniques.cs); a hold stops it (see Hold.cs).
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        // Sequencer values (ESequencer.index_...) and function handler values (EFunctionHandler.Value_index_...).
        private const int SequencerState = 1, SequencerAddFunction = 30, SequencerClear = 31, SequencerStart = 32,
            SequencerActiveFunctionHandler = 37, SequencerActiveBackgroundFunctionHandler = 39;
        private const int StateIdle = 0;
        private const int HandlerCommandState = 22, HandlerIsExecuting = 23, HandlerPreList = 25, HandlerPostList = 26, HandlerOwnList = 3;
        // Linked lists (LinkedListEmb) and get/set value objects (GetSetValueEmb).
        private const int ListAddEnd = 1, ListClear = 10;
        private const int GetSetTarget = 1, GetSetGetPointer = 2, GetSetSetPointer = 3, GetSetValueId = 4, GetSetValue = 5, GetSetExecute = 6, GetSetExecuteGetValue = 7, GetSetExecuteSetValue = 8;
        // The values by which an object tells its get and set functions (EEI and others).
        private const int FunctionPointerGetValue = 200, FunctionPointerSetValue = 201;
        private const int CommandStateEmbeddedDone = 4;

        private void AddSequencerFunctions()
        {
            // Sequencer (group 6): create (handle, procedure count), release, values set 34/get 35.
            AddCreate(6, 0, 0);
            AddRelease(6, 1);
            AddGetSet(6, 35, 34);
            // Function handlers: create (function id, handle, result), parameter get (handler,
            // index, parameter, result) and set, start (handler, result), release, interrupt
            // (handler, state, result), shut down (handler, result), values set 36/get 37.
            Add(6, 11, a =>
            {
                EmbeddedObject fh = Create(6, 11);
                fh.FunctionId = (int)a.Int(0);
                // A get/set values handler brings its own list of get/set values.
                if (fh.FunctionId == FunctionGetSetValues)
                    fh.Values[HandlerOwnList] = Pad(BitConverter.GetBytes(Create(0, 22).Handle));
                a.SetInt(1, fh.Handle);
                return Result(a, 2, S_OK);
            });
            Add(6, 12, a =>
            {
                EmbeddedObject fh = Find(a.Int(0));
                if (fh == null)
                    return Result(a, 3, E_NOINTERFACE);
                int index = (int)a.Int(1);
                int handle;
                if (!fh.Parameters.TryGetValue(index, out handle) || Find(handle) == null)
                {
                    handle = Create(9, 0).Handle;
                    fh.Parameters[index] = handle;
                }
                a.SetInt(2, handle);
                return Result(a, 3, S_OK);
            });
            Add(6, 13, a =>
            {
                EmbeddedObject fh = Find(a.Int(0));
                if (fh == null)
                    return Result(a, 3, E_NOINTERFACE);
                fh.Parameters[(int)a.Int(1)] = (int)a.Int(2);
                return Result(a, 3, S_OK);
            });
            Add(6, 14, a =>
            {
                EmbeddedObject fh = Find(a.Int(0));
                if (fh != null)
                    RunFunctionHandler(fh);
                a.SetInt(1, fh == null ? 1 : 0);
                return 0;
            });
            AddRelease(6, 17);
            Add(6, 5, a => Result(a, 2, S_OK));
            Add(6, 32, a => { a.SetInt(1, 0); return 0; });
            AddGetSet(6, 37, 36);

            // Options (group 19): created with (handle) by 1 and 9..14, parameters get 5 and set
            // 6 as for function handlers, values get 7/set 8; the automatic current ranging
            // takes part in the pulse measurement (see Options.cs), the others in none.
            foreach (short create in new short[] { 1, 9, 10, 11, 12, 13, 14 })
                AddCreate(19, create, 0);
            Add(19, 5, _functions[Key(6, 12)]);
            Add(19, 6, _functions[Key(6, 13)]);
            AddGetSet(19, 7, 8);
            // Linked lists of get/set values (group 0: create 22, values get 20/set 21) and
            // their property elements (group 6: create 38, release 39, values set 40/get 41).
            AddCreate(0, 22, 0);
            AddGetSet(0, 20, 21);
            AddCreate(6, 38, 0);
            AddRelease(6, 39);
            AddGetSet(6, 41, 40);
            AddHoldFunctions();
        }

        private bool GetSequencerValue(EmbeddedObject o, int index, ref byte[] value)
        {
            if (GetHoldValue(o, index, ref value))
                return true;
            if (o.Group == 0 && o.CreateFunction == 19 && index == GetSetExecuteGetValue)
            {
                // "Execute get value": the target's value of the value id, kept as the object's value.
                EmbeddedObject target = Find(o.IntValue(GetSetTarget));
                value = new byte[8];
                if (target != null)
                    GetValue(target, (int)o.IntValue(GetSetValueId), ref value);
                o.Values[GetSetValue] = (byte[])value.Clone();
                return true;
            }
            if (o.Group != 6)
                return false;
            if (o.CreateFunction == 11 && index == HandlerIsExecuting)
                value = new byte[8];
            else if (o.CreateFunction == 11 && index == HandlerCommandState)
                value = Pad(BitConverter.GetBytes(o.Values.ContainsKey(-HandlerCommandState) ? CommandStateEmbeddedDone : 0));
            else if (o.CreateFunction == 0 && (index == SequencerActiveFunctionHandler || index == SequencerActiveBackgroundFunctionHandler))
                value = new byte[8];
            else if (o.CreateFunction == 0 && index == SequencerClear)
                o.Items.Clear();
            else
                return false;
            return true;
        }

        private bool SetSequencerValue(EmbeddedObject o, int index, byte[] value)
        {
            if (SetHoldValue(o, index))
                return true;
            if (o.Group == 0 && o.CreateFunction == 22 && (index == ListAddEnd || index == ListClear))
            {
                if (index == ListClear)
                    o.Items.Clear();
                else
                    o.Items.Add(BitConverter.ToInt32(value, 0));
                return true;
            }
            if (o.Group == 0 && o.CreateFunction == 19 && (index == GetSetExecute || index == GetSetExecuteSetValue))
            {
                ExecuteGetSetValue(o);
                return true;
            }
            if (o.Group != 6 || o.CreateFunction != 0)
                return false;
            if (index == SequencerAddFunction)
            {
                o.Items.Add(BitConverter.ToInt32(value, 0));
                return true;
            }
            if (index == SequencerStart)
            {
                RunSequencerFrom(o, 0);
                return true;
            }
            return false;
        }

        /// <summary>Runs a function handler: its list of get/set values before, its technique,
        /// its list after; then marks it done.</summary>
        private void RunFunctionHandler(EmbeddedObject fh)
        {
            ExecuteList(Find(fh.IntValue(HandlerPreList)));
            if (IsLevel(fh))
                RunLevels(fh);
            else if (IsPulseMeasurement(fh))
                RunPulseMeasurement(fh);
            else if (IsStripping(fh))
                RunStripping(fh);
            else if (IsLinearScan(fh))
                RunLinearScan(fh);
            else
                RunTechnique(fh);
            ExecuteList(Find(fh.IntValue(HandlerPostList)));
            fh.Values[-HandlerCommandState] = new byte[8];
        }

        /// <summary>Sets each get/set value of a linked list on its target.</summary>
        private void ExecuteList(EmbeddedObject list)
        {
            if (list == null)
                return;
            foreach (int handle in list.Items.ToArray())
            {
                EmbeddedObject getSetValue = Find(handle);
                if (getSetValue != null)
                    ExecuteGetSetValue(getSetValue);
            }
        }

        /// <summary>A get/set value object sets its value on its target's value id; one that may
        /// only read (the program cleared its set function, not its get function) reads it.</summary>
        private void ExecuteGetSetValue(EmbeddedObject getSetValue)
        {
            EmbeddedObject target = Find(getSetValue.IntValue(GetSetTarget));
            byte[] value;
            if (target != null && getSetValue.IntValue(GetSetGetPointer) != 0 && getSetValue.IntValue(GetSetSetPointer) == 0)
            {
                value = new byte[8];
                GetValue(target, (int)getSetValue.IntValue(GetSetValueId), ref value);
                getSetValue.Values[GetSetValue] = value;
            }
            else if (target != null && getSetValue.Values.TryGetValue(GetSetValue, out value))
                SetValue(target, (int)getSetValue.IntValue(GetSetValueId), (byte[])value.Clone());
        }

        /// <summary>The parameter object of a function handler's parameter index, or null.</summary>
        private EmbeddedObject Parameter(EmbeddedObject fh, int index)
        {
            int handle;
            return fh.Parameters.TryGetValue(index, out handle) ? Find(handle) : null;
        }
    }
}
