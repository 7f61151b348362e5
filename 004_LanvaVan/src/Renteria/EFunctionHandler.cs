/*
 * Wraps one function handler that lives on the embedded side and is addressed through an integer
 * handle. Every operation packs its arguments into an object array, passes it by reference to
 * FunctionCallLayer.CallEmbeddedFunction under object id 6 and the operation's index, then reads
 * results and a status code back from fixed slots of that array. The constructor creates the
 * embedded handler, and ReleaseEmbeddedObjects releases it and clears the handle. Typed properties
 * read and write single values through the base class GetValue and SetValue using the Value_index
 * constants.
 */
using System;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	public class EFunctionHandler: EmbObjectBase , IGetSetParameter
    {
        #region Constructor, indices, etc..

        /// <summary>
        /// Object id and function indices handed to CallEmbeddedFunction; the index decides which
        /// embedded operation runs, so these must match the embedded side exactly.
        /// </summary>
        private const int hObject_EFunctionHandler = 6;
        private const short index_Interrupt = 5;
        private const short index_CreateEFunctionHandler = 11;
        private const short index_GetParameter = 12;
        private const short index_SetParameter = 13;
        private const short index_StartExecution = 14;
        private const short index_ReleaseEFunctionHandler = 17;
        private const short index_ShutDown = 32;
        private const int index_ReleaseInterface = 36;
        private const int index_DumpData = 37;
        /// <summary>
        /// Value ids passed to the base GetValue and SetValue rather than to CallEmbeddedFunction
        /// directly.
        /// </summary>
        private const int Value_index_GetSet_Enabled = 20;
        private const int Value_Index_Get_TimeStamp = 21;
        private const int Value_Index_Get_CommandState = 22;
        private const int Value_index_Get_IsExecuting = 23;
        private const int Value_index_Get_FunctionId = 24;
        private const int Value_index_GetSet_PreLinkedList = 25;
        private const int Value_index_GetSet_PostLinkedList = 26;
        internal const int Value_index_Get_ReferencePotentialUsed = 27;
        internal const int Value_index_Get_OpenCircuitPotentialUsed = 28;
        private const int Value_index_Set_OnPreExecute = 30;
        private const int Value_index_Set_OnPostExecute = 31;
        protected const int Value_index_Get_FunctionpointerGetValue = 200;
        protected const int Value_index_Get_FunctionpointerSetValue = 201;
        internal const int Value_index_Get_Release = 202;
        internal const int Value_index_Get_Dump = 205;

        internal EFunctionHandler(int functionID, FunctionCallLayer fcl): base(fcl)
        {
            // Registers the object id and the release and dump indices with the base class before
            // any embedded call is made.
            InitializeIndices(hObject_EFunctionHandler, index_ReleaseInterface, index_DumpData);

            // With a function id of 0 no embedded handler is created here, so this object has no
            // handler of its own.
            if (functionID != 0)
                _handle = CreateEmbeddedFunctionHandler(functionID);
        }

        /// <summary>
        /// Asks the embedded side to create a handler for functionID and returns its handle,
        /// throwing on a failed status or on a zero handle.
        /// </summary>
        private int CreateEmbeddedFunctionHandler(int functionID)
        {
            int eFunctionHandlerHandle = 0;
            EmbRetVal embRetVal = EmbRetVal.E_DEFAULT_INIT;
            // Slot layout: 0 is the input id, 1 receives the new handle and 2 receives the status;
            // the initial values in slots 1 and 2 are only placeholders that the call overwrites.
            object[] param = { functionID, eFunctionHandlerHandle, (int)embRetVal };
            _fcl.CallEmbeddedFunction(hObject_EFunctionHandler, index_CreateEFunctionHandler, ref param);
            int returnValue = Convert.ToInt32(param[2]);
            embRetVal = (EmbRetVal)returnValue;
            // The status is checked before the handle is read, so a failed call never returns
            // whatever is left in slot 1. The {0:x} format shows the id in hex, so id 26 appears
            // as 1a.
            if (returnValue != (int)EmbRetVal.S_OK)
                throw ApkException.CreateException(string.Format("CreateEmbeddedFunctionHandler({0:x})", functionID), embRetVal);

            eFunctionHandlerHandle = Convert.ToInt32(param[1]);

            // A success status alone is not enough; a zero handle is also treated as a failed
            // creation.
            if (eFunctionHandlerHandle == 0)
                throw new ApkException(string.Format("CreateEmbeddedFunctionHandler({0:x}) returned null", functionID));

            return eFunctionHandlerHandle;
        }

        /// <summary>
        /// Releases all embedded objects created
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
            // Only a nonzero handle is released on the embedded side, but _handle is cleared
            // either way afterwards.
            if (Handle != 0)
                ReleaseEmbeddedFunctionHandler();

            _handle = 0;
        }

        private void ReleaseEmbeddedFunctionHandler()
        {
            // Only the handle is sent, and no status is read back, so a failed release raises
            // nothing here.
            object[] param = { Handle};
            _fcl.CallEmbeddedFunction(hObject_EFunctionHandler, index_ReleaseEFunctionHandler, ref param);
        }

        #endregion

        /// <summary>
        /// Get's a parameter with the given index from embedded of system
        /// </summary>
        /// <param name="index">index of the parameter to retrieve</param>
        /// <returns>The local object corresponding to the requested embedded object</returns>
        public EParameter GetParameter(int index)
        {
            // The returned EParameter gets the raw handle from the embedded side; a non-OK status
            // throws before the wrapper is built.
            return new EParameter(GetEmbeddedParameterHandle(index), _fcl);
        }

        /// <summary>
        /// Check if parameter available on firmware side
        /// </summary>
        /// <param name="index">index of the parameter to retrieve</param>
        /// <returns>true if parameter present in firmware</returns>
        public bool HasParameter(int index)
        {
            // Probes by actually fetching the parameter; a non-OK status throws from
            // GetEmbeddedParameterHandle instead of returning false.
            int eObjectContainer = GetEmbeddedParameterHandle(index);

            // The fetched parameter is released straight away, so HasParameter reports presence
            // without keeping the embedded handle.
            if (eObjectContainer != 0)
                EParameter.ReleaseEmbeddedParameter(_fcl, eObjectContainer);

            return eObjectContainer != 0;
        }

        /// <summary>
        /// Get's a parameter with the given index from embedded system
        /// </summary>
        /// <param name="parameterIndex">index of the parameter to retrieve</param>
        /// <returns>The handle of the requested embedded object</returns>
        private int GetEmbeddedParameterHandle(int parameterIndex)
        {
            int handle = Handle;
            int result = 0;
            EmbRetVal embRetVal = EmbRetVal.E_DEFAULT_INIT;
            // Slot layout: 0 handler handle, 1 parameter index, 2 receives the parameter handle, 3
            // receives the status.
            object[] param = { handle, parameterIndex, result, (int)embRetVal };
            _fcl.CallEmbeddedFunction(hObject_EFunctionHandler, index_GetParameter, ref param);
            embRetVal = (EmbRetVal)Convert.ToInt32(param[3]);
            if (embRetVal != EmbRetVal.S_OK)
                throw new ApkException(string.Format("{0}.SetENetParameter returns {1:x}\n{2}.", this, (int)embRetVal, embRetVal), embRetVal);
            result = Convert.ToInt32(param[2]);
            return result;
        }

        public void SetParameter(int index, EParameter ep)
        {
            // Passes only ep.Handle to the embedded side, so a null ep throws a
            // NullReferenceException before any call is made.
            SetENetParameter(index, ep.Handle);
        }

        private void SetENetParameter(int parameterIndex, int paramHandle)
        {
            int handle = Handle;
            EmbRetVal embRetVal= EmbRetVal.E_DEFAULT_INIT;
            // Slot layout: 0 handler handle, 1 parameter index, 2 parameter handle, 3 receives the
            // status.
            object[] param = { handle, parameterIndex, paramHandle, (int)embRetVal};
            _fcl.CallEmbeddedFunction(hObject_EFunctionHandler, index_SetParameter, ref param);
            embRetVal = (EmbRetVal)Convert.ToInt32(param[3]);
            if (embRetVal != EmbRetVal.S_OK)
                throw new ApkException(string.Format("{0}.SetENetParameter returns {1:x}\n{2}.", this, (int)embRetVal, embRetVal), embRetVal);
        }

        /// <summary>
        /// Interrupt handling
        /// </summary>
        /// <param name="state">interrupt state</param>
        public void Interrupt(LanvaVan.Utils.Sequencer.CommandState state)
        {
            int handle = Handle;
            EmbRetVal embRetVal = EmbRetVal.E_DEFAULT_INIT;
            // The command state is sent as its integer value; slot 2 receives the status.
            object[] param = { handle, (int)state, (int)embRetVal };
            _fcl.CallEmbeddedFunction(hObject_EFunctionHandler, index_Interrupt, ref param);
            embRetVal = (EmbRetVal)Convert.ToInt32(param[2]);
            if (embRetVal != EmbRetVal.S_OK)
                throw new ApkException(string.Format("{0}.Interrupt returns {1:x}\n{2}.", this, (int)embRetVal, embRetVal), embRetVal);
        }

        /// <summary>
        /// Method to start the measurement
        /// </summary>
        internal void Start()
        {
            // Runs the start operation through CallMethod, which throws if the embedded side
            // reports a nonzero result.
            CallMethod(index_StartExecution);
        }

        private void CallMethod(short functionId)
        {
            int handle = Handle;
            // The result slot is seeded with 1, so if the embedded call leaves it untouched the
            // call still counts as failed; only an explicit 0 is success.
            int dummyInt = 1;
            object[] param = { handle, dummyInt };
            _fcl.CallEmbeddedFunction(hObject_EFunctionHandler, functionId, ref param);
            dummyInt = Convert.ToInt32(param[1]);
            if (dummyInt != 0) //if return value != 0 something went wrong at C++ side
                throw new ApkException("Start returned  " + dummyInt);
        }

        #region Properties

        public bool IsExecuting
        {
            get
            {
                try
                {
                    // Reads the executing flag through the base GetValue.
                    return GetValue(Value_index_Get_IsExecuting).boolVal;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    // COM failures are written to the console with their hex error code and stack
                    // trace, then rethrown to the caller.
                    Console.WriteLine("Message - {0}", e.Message);
                    Console.WriteLine("Source - {0}", e.Source);
                    Console.WriteLine("ErrorCode - {0}", e.ErrorCode.ToString("x"));
                    Console.WriteLine("StackTrace - {0}", e.StackTrace);
                    throw e;
                }
            }
        }

        /// <summary>
        /// is enabled -can be disabled because of sequencer or closed potential measurement?
        /// </summary>
        public bool Enabled
        {
            get
            {
                // Both directions go through the same value id, so what Enabled reads is what was
                // last set on the embedded side.
                return GetValue(Value_index_GetSet_Enabled).boolVal;
            }
            set
            {
                SetValue(Value_index_GetSet_Enabled, value);
            }
        }

        /// <summary>
        /// Shut's down the firmware for this object
        /// </summary>
        public void ShutDown()
        {
            // Uses the same two-slot CallMethod convention as Start, with 0 meaning success.
            CallMethod(index_ShutDown);
        }

        #endregion

        public long TimeStampEmbedded2
        {
            get
            {
                // Reads the embedded timestamp as a 64-bit value.
                return GetValue(Value_Index_Get_TimeStamp).Int64Value;
            }
        }

        public int CommandState
        {
            get
            {
                // Only the getter talks to the embedded side; the value is the integer form of the
                // embedded command state.
                return GetValue(Value_Index_Get_CommandState).intVal;
            }
            set
            {
            }
        }

        /// <summary>
        /// Prints out the internal status of the function
        /// </summary>
        public virtual void DumpData()
        {
            // The value returned by this read is discarded; the read is made only for its effect
            // on the embedded side.
            GetValue(Value_index_Get_Dump);
        }

        #region implementation of IGetSetParameter

        /// <summary>
        /// Handle of the linked list of values handled before execution; it is read and written as
        /// a plain int through value id 25.
        /// </summary>
        internal int PreGetSetValuesHandle
        {
            get
            {
                return GetValue(Value_index_GetSet_PreLinkedList).intVal;
            }
            set
            {
                SetValue(Value_index_GetSet_PreLinkedList, value);
            }
        }

        /// <summary>
        /// Same as PreGetSetValuesHandle but for the list handled after execution, using value id
        /// 26.
        /// </summary>
        internal int PostGetSetValuesHandle
        {
            get
            {
                return GetValue(Value_index_GetSet_PostLinkedList).intVal;
            }
            set
            {
                SetValue(Value_index_GetSet_PostLinkedList, value);
            }
        }

#endregion
    }
}
