/*
 * Host-side proxy for one sequencer object that lives on the embedded side and is reached through
 * a FunctionCallLayer. The constructor registers the object kind and the asynchronous indices,
 * then creates the embedded sequencer and keeps its nonzero handle. ReleaseEmbeddedObjects frees
 * that handle again. Between creation and release, every command and query is a GetValue or
 * SetValue on one of the numeric indices below. Start also records a host-read time stamp, which
 * becomes the reference for the raw embedded time stamps.
 */
using System;

using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Apk
{
    public class ESequencer : EmbObjectBase
    {
        /// <summary>
        /// Each constant selects a slot on the embedded object. Commands such as Stop use a Get
        /// index with an argument, and Start writes a Set index.
        /// </summary>
        private const int index_State = 1;
        private const int index_TimeStamp = 21;

        private const int index_AddFunction = 30;
        private const int index_Get_Clear = 31;
        private const int index_Set_Start = 32;
        private const int index_Get_Stop = 33;
        private const int index_Get_Pause = 34;
        private const int index_Get_Hold = 35;
        private const int index_Get_Continue = 36;


        private const int index_Get_ActiveFunctionhandler = 37;
        private const int index_Get_Abort = 38;

        private const int index_Get_ActiveBackgroundFunctionhandler = 39;

        public const int index_getset_RepeatCount = 40;
        public const int index_getset_CommandCount = 41;
        public const int index_getset_IterationsLeft = 42;
        public const int index_get_loopTimestamp = 44;

        EmbeddedTimeStamp _timeStampRefpoint;

        #region Create+Release

        /// <summary>
        /// procedureCount is forwarded unchanged to the embedded create call; HSequencer passes its
        /// procedure list count minus one.
        /// </summary>
        internal ESequencer(FunctionCallLayer fcl, int procedureCount)
            : base(fcl)
        {
            // Object specific setup like Getter, Setter, Releaser.
            // (must be setup before the next function will be executed)
            this.InitializeIndices(
                6, // Set here the object kind, specified in given proc file
                index_Get_Pause, index_Get_Hold); // To these defined indices, the asynchrone commands must be setup here

            // Object creation function.
            _handle = this.CreateEmbeddedSequencer(procedureCount);
        }

        private int CreateEmbeddedSequencer(int procedureCount)
        {
            int handle = 0;
            // Arguments travel by ref: the call writes the new handle back into args[0]. That slot
            // is boxed as object, so it is converted back to int.
            object[] args = new object[] { handle, procedureCount };
            this._fcl.CallEmbeddedFunction(FGH.Sequencer.GroupId, FGH.Sequencer.FunctionId.CreateSequencer, ref args);

            handle = Convert.ToInt32(args[0]);
            // A zero handle means creation failed; it is never stored as _handle, and the
            // constructor ends with ApkException.
            if (handle == 0)
            {
                throw new ApkException("CreateEmbeddedSequencer returned null");
            }
            else
            {
                return handle;
            }
        }

        private void ReleaseEmbeddedSequencer()
        {
            object[] args = new object[] { this.Handle };
            this._fcl.CallEmbeddedFunction(FGH.Sequencer.GroupId, FGH.Sequencer.FunctionId.Release, ref args);
        }

        #endregion Create+Release

        protected override void ReleaseEmbeddedObjects()
        {
            // If the release call throws, the error is only traced. _handle and m_Disposed then
            // keep their old values, and no exception reaches the caller.
            try
            {
                this.ReleaseEmbeddedSequencer();
                this._handle = 0;

                this.m_Disposed = true;
            }
            catch (Exception ex)
            {
                EcoTrace.TraceError("ESequencer.ReleaseEmbeddedObjects {0}", ex.Message);
            }
        }


        public void AddFunctionHandler(EFunctionHandler aFunctionHandler, int procedureNumber)
        {
            // The embedded side receives the handle and the procedure number as a pair, so the
            // handler joins that procedure.
            this.SetValue(ESequencer.index_AddFunction, new EmbValue(aFunctionHandler.Handle, procedureNumber));
        }

        public void AddBGFunctionHandler(EFunctionHandler aFunctionHandler)
        {
            // Uses the same index as AddFunctionHandler, but sends the handle alone without a
            // procedure number.
            this.SetValue(ESequencer.index_AddFunction, new EmbValue(aFunctionHandler.Handle));
        }

        void Clear()
        {
            this.GetValue(ESequencer.index_Get_Clear);
        }

        public void Start()
        {
            // The reference time stamp is read from the AST group before the start command is
            // written. TimeStampRefpoint is null until the first Start.
            _timeStampRefpoint = new EmbeddedTimeStamp(this._fcl.GetValue(FGH.AST.GroupId, FGH.AST.FunctionId.Ast_GetValue, 0, 2).Int64Value);
            this.SetValue(ESequencer.index_Set_Start, 1);
        }

        public void Stop()
        {
            // Stop, Abort and AbortTotal all use the stop index; only the CommandState value
            // passed as argument tells them apart.
            this.GetValue(ESequencer.index_Get_Stop, new EmbValue(Convert.ToInt32(CommandState.Stopped)));
        }

        public void Abort()
        {
            this.GetValue(ESequencer.index_Get_Stop, new EmbValue(Convert.ToInt32(CommandState.Aborted)));
        }

        public void AbortTotal()
        {
            this.GetValue(ESequencer.index_Get_Stop, new EmbValue(Convert.ToInt32(CommandState.TotalAborted)));
        }

        public void Pause()
        {
            this.GetValue(ESequencer.index_Get_Pause);
        }

        public void Hold()
        {
            this.GetValue(ESequencer.index_Get_Hold);
        }

        public void Continue()
        {
            this.GetValue(ESequencer.index_Get_Continue);
        }

        public int ActiveEmbeddedFunctionHandlerHandle()
        {
            return this.GetValue(ESequencer.index_Get_ActiveFunctionhandler).intVal;
        }

        public int ActiveEmbeddedBackgroundFunctionHandlerHandle()
        {
            return this.GetValue(ESequencer.index_Get_ActiveBackgroundFunctionhandler).intVal;
        }

        public SequenceState SequencerState
        {
            get
            {
                // The embedded value is cast directly to SequenceState, so the embedded numbering
                // must match the enum.
                return (SequenceState)this.GetValue(ESequencer.index_State).intVal;
            }
        }

        internal void SetSequencerState(SequenceState state)
        {
            this.SetValue(ESequencer.index_State, (int)state);
        }

        public uint TimeStampEmbedded
        {
            get
            {
                // Raw 32-bit embedded time; HSequencer converts it to a DateTime relative to
                // TimeStampRefpoint.
                return this.GetValue(ESequencer.index_TimeStamp).uint32;
            }
        }

        public EmbeddedTimeStamp TimeStampRefpoint
        {
            get
            {
                // Held only on the host and set by Start; it is never read from the embedded side.
                return this._timeStampRefpoint;
            }
        }

        #region EmbeddedFunctionHandler Create + Release
        private int CreateEmbeddedFunctionHandler(int functionID)
        {
            int handle = 0;
            EmbRetVal returnValue = EmbRetVal.E_DEFAULT_INIT;

            // Slot order is function id, handle, return code; the call fills args[1] and args[2].
            object[] args = new object[] { functionID, handle, (int)returnValue };

            this._fcl.CallEmbeddedFunction(FGH.FunctionHandler.GroupId, FGH.FunctionHandler.FunctionId.CreateFunctionHandler, ref args);


            int ret = Convert.ToInt32(args[2]);
            returnValue = (EmbRetVal)(UInt32)ret;
            // The return code is checked before the handle, so a failed call throws with its
            // EmbRetVal no matter what was written into args[1].
            if (ret != (int)EmbRetVal.S_OK)
            {
                throw ApkException.CreateException("CreateEmbeddedFunctionHandler", returnValue);
            }
            handle = Convert.ToInt32(args[1]);
            if (handle == 0)
            {
                throw new ApkException("CreateEmbeddedObject returned null");
            }
            else
            {
                return handle;
            }
        }
        #endregion EmbeddedFunctionHandlerCreate + Release
    }
}
