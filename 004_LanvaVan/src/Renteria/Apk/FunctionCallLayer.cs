using System;
using System.ComponentModel;
using System.Collections.Generic;

using LanvaVan.Utils;
using System.Threading.Tasks;
using System.Threading;

// ReSharper disable CheckNamespace
namespace LanvaVan.Renteria.Apk
	// ReSharper restore CheckNamespace
{
	/// <summary>
	/// Responsible for inter-process communication between the PC and device.
	/// The PC is the master. Calling functions.
	/// </summary>
	/// <remarks>
	/// !!! Please take great care with the interface !!!
	/// Because this FunctionCallLayer is used on the desktop and phone and
	/// moving is taking place a lot!
	/// </remarks>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class FunctionCallLayer : EObjectBase
	{
		/// <summary>
		/// Guards the writing and reading of a function block.
		/// </summary>
		private readonly Object _criticalSection = new Object();

		/// <summary>
		/// For the getting and setting time of polltime
		/// </summary>
		private readonly Object _lockTimeout = new Object();

		/// <summary>
		/// Serializes whole calls, including the timeout check. _criticalSection guards only one
		/// write-wait-read of a function block, so the poll task, which takes only the inner lock,
		/// can still reach the device while a caller holds this one.
		/// </summary>
		private readonly Object _outerCriticalSection = new Object();

		/// <summary>
		/// Maximum time to wait for the embedded application to boot.
		/// </summary>
		private const int BootTimeoutMilliseconds = 5000;
		private DataTransferLayer _dtl;
		private int _functionBlockStartAddress;
		private int _functionBlockSize;
		private int _handle;
		private bool _initialized;
		private DateTime _lastTimeout;
		private readonly Stack<short> _pollTimeStack = new Stack<short>();
		private readonly Stack<int> _functionTimeOutStack = new Stack<int>();
		private bool _timeout;
		private int? _currentFunctionTimeOut = null;
		private Task _timeOutTask;
		private bool cancelRequest;

		/// <summary>
		/// Initializes the function call layer. Needs the DTL to do its work.
		/// </summary>
		/// <param name="dtl">DataTransferLayer for communicating with the ASM.</param>
		public void InitializeFunctionCallLayer(DataTransferLayer dtl)
		{
			// The data transfer layer must already be initialized, because the entry table is read
			// through it straight away.
			if (!dtl.IsInitialized)
			{
				throw new ArgumentException("DataTransferLayer isn't initialized.");
			}
			_dtl = dtl;
			// Balanced by the Release in DeInitializeFunctionCallLayer.
			_dtl.AddRef();

			int address = _dtl.ASTEntryAddress;
			// The word at the AST entry address is the base of the entry table. Its fields are
			// 32-bit ints at the ASTEntryTable byte offsets, e.g. the error code at base + 4.
			int fblockEntry = BitConverter.ToInt32(_dtl.RetrieveDataBlock(address, 4), 0);
			DateTime start = DateTime.Now;
			// Waits for the status word to equal ASTStatus.OK. After 5000 ms it throws
			// USBTimeoutException.
			while (_dtl.AstStatus != (int)ASTStatus.OK)
			{
				if ((DateTime.Now - start).TotalMilliseconds > BootTimeoutMilliseconds)
				{
					throw new USBTimeoutException("Timeout while waiting for embedded application to boot.");
				}
			}
			int bootError = BitConverter.ToInt32(_dtl.RetrieveDataBlock(fblockEntry + (int)ASTEntryTable.ErrorCode, 4), 0);
			// A nonzero boot error aborts before any function block address is read, so
			// _initialized stays false.
			if (bootError != 0)
			{
				throw new ApkException("Embedded application error " + bootError);
			}
			_functionBlockStartAddress = BitConverter.ToInt32(_dtl.RetrieveDataBlock(fblockEntry + (int)ASTEntryTable.FunctionBlockAddress, 4), 0);
			_functionBlockSize= BitConverter.ToInt32(_dtl.RetrieveDataBlock(fblockEntry + (int)ASTEntryTable.MaxBytes, 4), 0);
			_handle = BitConverter.ToInt32(_dtl.RetrieveDataBlock(fblockEntry + (int)ASTEntryTable.GfhHandle, 4), 0);
			// Set last. Every call path checks this flag, so a throw above leaves the layer
			// refusing calls.
			_initialized = true;
		}

		/// <summary>
		/// Deinitializes the function call layer.
		/// </summary>
		public void DeInitializeFunctionCallLayer()
		{
			try
			{
				// Task.Wait wraps a task exception in an AggregateException. It is only logged
				// here, so the data transfer layer is still released.
				this.KillTimeOutTaskIfStillRunning();
			}
			catch (System.Exception scan)
			{
				Console.WriteLine("Exception in WaitTimeoutThread during LanvaVan.Renteria.Apk.FunctionCallLayer.Release exception:{0}", (scan.InnerException ?? scan).Message);
			}


			if (_dtl != null)
			{
				_dtl.Release();
			}
			_dtl = null;
			_initialized = false;
		}

		/// <summary>
		/// Test if the FunctionCallLayer is initialized.
		/// </summary>
		public bool IsInitialized
		{
			get
			{
				return _initialized;
			}
		}

		/// <summary>
		/// Release the current layer
		/// </summary>
		/// <param name="disposing">The disposing</param>
		protected override void OnFinalRelease(bool disposing)
		{
			if (!m_Disposed)
			{
				// Only an explicit dispose deinitializes. On the finalizer path the layer is just
				// marked disposed.
				if (disposing)
				{
					this.DeInitializeFunctionCallLayer();
				}
			}
			m_Disposed = true;
		}

		/// <summary>
		/// Checks the time of one poll, if it has time-outed, this method throws a TimeOutException
		/// </summary>
		private void CheckTimeout()
		{
			lock (_lockTimeout)
			{
				// While a timeout is outstanding, every locked call fails fast with the time
				// blocked so far instead of sending another function block.
				if (_timeout)
				{
					throw new USBTimeoutException(DateTime.Now - _lastTimeout);
				}
				else
					this.KillTimeOutTaskIfStillRunning();
			}
		}


		/// <summary>
		/// Enters the time-out
		/// </summary>
		private void EnterTimeout()
		{
			lock (_lockTimeout)
			{
				// The blocked state is cleared only by the poll task through LeaveTimeout, not by
				// later callers.
				_timeout = true;
				_lastTimeout = DateTime.Now;

				// May already have allocated task.
				KillTimeOutTaskIfStillRunning();

				// The task repeatedly probes the device until it answers, fails three times, or
				// cancelRequest is set.
				_timeOutTask = Task.Factory.StartNew(WaitTimeoutThread);
			}
		}

		/// <summary>
		/// Leaves the time-out
		/// </summary>
		private void LeaveTimeout()
		{
			lock (_lockTimeout)
			{
				_timeout = false;
			}
		}


		/// <summary>
		/// Terminates the time out task if still running or not assigned.
		/// </summary>
		/// <seealso cref="cancelRequest"/>
		private void KillTimeOutTaskIfStillRunning()
		{
			if (null != _timeOutTask)
			{
				try
				{
					// In the listed states the task is asked to stop and awaited. The finally
					// block then resets cancelRequest and drops the task in every case.
					switch (_timeOutTask.Status)
					{
						case TaskStatus.Running:
						case TaskStatus.RanToCompletion:
						case TaskStatus.Canceled:
						case TaskStatus.Faulted:
							cancelRequest = true;					
							// Rethrows, wrapped, any exception the task ended with.
							_timeOutTask.Wait();
							return;
					}
				}
				finally
				{
					cancelRequest = false;
					_timeOutTask.Dispose();
					_timeOutTask = null;
				}
			}

		}

		/// <summary>
		/// Thread that waits for a timeout.
		/// </summary>
		private void WaitTimeoutThread()
		{

			// Up to 3 retries on errors other than USB timeouts.
			bool releaseFlag = false;
			// The third failure that is not a USB timeout ends the loop and is rethrown. USB
			// timeouts never count, so they retry until success or cancelRequest.
			int retryCount = 3;
			Exception exceptionE = null;

			try
			{
				while (!releaseFlag && !cancelRequest)
				{
					try
					{
						short pt = 0;
						EmbRetVal rv = EmbRetVal.E_DEFAULT_INIT;
						object[] lParameters = new object[]{this._handle, pt, (int)rv};

						// NOTE!!! don't use CallEmbeddedFunction because the timeout is checked there
						this.CallEmbeddedFunctionNonLocked(1, 1, ref lParameters);
						rv = (EmbRetVal)Convert.ToInt32(lParameters[2]);
						if (rv != EmbRetVal.S_OK)
						{
							throw ApkException.CreateException(string.Format("FCL.GetPolltime returns {0:x}.", rv), rv);
						}

						releaseFlag = true;
					}
					catch (USBTimeoutException)
					{ }
					catch (Exception exc)
					{
						// if a non timeout occurred, just exit
						if (--retryCount == 0)
						{
							exceptionE = exc;
							releaseFlag = true;
						}
					}

					Thread.Sleep(1);
				}

			}
			finally
			{
				// Runs however the loop ends, so a failed or cancelled probe still clears the
				// blocked state.
				LeaveTimeout();
			}

			if (exceptionE != null)
			{
				throw exceptionE;
			}
		}

		/// <summary>
		/// The total amount of time that communication is blocked by the device.
		/// </summary>
		public TimeSpan BlockedTime
		{
			get
			{
				// Zero while not blocked. Otherwise it is the time since EnterTimeout.
				if (_timeout)
				{
					return (DateTime.Now - _lastTimeout);
				}
				return new TimeSpan();
			}
		}


		/// <summary>
		/// Writes a function call to the Embedded FunctionCallLayer and waits for results.
		/// </summary>
		/// <param name="functionBlock">A function call object.</param>
		/// <returns>Zero on success, otherwise an error code.</returns>
		private int FlushFunctionBlock(FunctionBlock functionBlock)
		{
			byte[] fblockBuffer = functionBlock.GetBytes();
			// The block sits at the end of the shared area, e.g. start 0x1000, size 0x400 and a
			// 0x40-byte block give address 0x13C0.
			int fblockAddress = _functionBlockStartAddress + _functionBlockSize - fblockBuffer.Length;
			// Read before sending, so WaitOnFinishFlag compares against the value the flag had
			// before this call.
			byte finishFlag = _dtl.GetFinishFlag();
			_dtl.SendDataBlock(fblockAddress, fblockBuffer);
			_dtl.WaitOnFinishFlag(finishFlag);
			// The device writes its results over the same range, so it is read back with the same
			// address and length.
			fblockBuffer = _dtl.RetrieveDataBlock(fblockAddress, fblockBuffer.Length);
			return functionBlock.SetBytes(fblockBuffer);
		}

		/// <summary>
		/// Calls an embedded function without checking the time-out state.
		/// </summary>
		/// <param name="groupID">ID of function group to call.</param>
		/// <param name="functionID">ID of function to call.</param>
		/// <param name="args">Array of arguments, replaced by the results.</param>
		internal void CallEmbeddedFunctionNonLocked(short groupID, short functionID, ref object[] args)
		{
			if (!_initialized)
			{
				throw new AccessViolationException("FunctionCallLayer not initialized.");
			}
			// Negative IDs are rejected before the lock is taken and before anything is sent.
			if ((groupID < 0) || (functionID < 0))
			{
				throw new ArgumentException("Group ID or Function ID not valid.");
			}

			lock (_criticalSection)
			{
				FunctionBlock functionBlock = new FunctionBlock();
				functionBlock.AddFunctionHeader(functionID, groupID);
				// Arguments go out in array order and are matched by position. Callers must supply
				// exactly the firmware's slots, including those that only receive results.
				foreach (object arg in args)
				{
					functionBlock.AddArgument(arg, false);
				}

				// Flush the function block
				int flushFunctionBlockError = this.FlushFunctionBlock(functionBlock);
				// Process potential flushFunctionBlock error.
				if (flushFunctionBlockError != 0)
				{
					// -3, -7 and -8 get their own messages. Any other code is reinterpreted
					// through its unsigned bits, e.g. -1 becomes 0xFFFFFFFF, E_DEFAULT_INIT.
					switch (flushFunctionBlockError)
					{
						case -3:
							throw new ApkException("FlushFunctionBlock failed: Invalid magic nr.");
						case -7:
							throw new ApkException("FlushFunctionBlock failed: Invalid trigger.");
						case -8:
							throw new ApkException("FlushFunctionBlock failed: Invalid group or function ID.");
					}
					throw ApkException.CreateException("FlushFunctionBlock failed.", (EmbRetVal)(uint)flushFunctionBlockError);
				}
				// Place results in args.
				args = functionBlock.GetArgumentsOfFunction(0);
			}
		}

		/// <summary>
		/// Calls an embedded function.
		/// You need to know the exact number and type of parameters.
		/// </summary>
		/// <param name="groupID">ID of function group to call.</param>
		/// <param name="functionID">ID of function to call.</param>
		/// <param name="poArgs">Array of arguments, replaced by the results.</param>
		public virtual void CallEmbeddedFunction(short groupID, short functionID, ref object[] poArgs)
		{
			lock (_outerCriticalSection)
			{
				// Checked inside the outer lock, so no caller starts a block while the poll task
				// is probing.
				CheckTimeout();

				try
				{
					CallEmbeddedFunctionNonLocked(groupID, functionID, ref poArgs);
				}
				catch (USBTimeoutException)
				{
					// Only a USB timeout enters the blocked state. Other exceptions pass through
					// without changing it.
					EnterTimeout();
					throw;
				}
			}
		}

        public void PushFunctionTimeOut(int msec)
        {
            // Saves the effective timeout. On first use that value is fetched from the data
            // transfer layer.
            _functionTimeOutStack.Push(this.FunctionTimeOut);
            this.FunctionTimeOut = msec;
        }

        public void PopFunctionTimeOut()
        {
            // Popping an empty stack does nothing, unlike PopPollTime, which throws.
            if (_functionTimeOutStack.Count > 0)
            {
                this.FunctionTimeOut = _functionTimeOutStack.Pop();
            }
        }

		/// <summary>
		/// Description.; Get set the FunctionTimeOut
		/// </summary>
		public int FunctionTimeOut
		{
			get
			{
				if (!_initialized)
				{
					throw new AccessViolationException("FunctionCallLayer not initialized.");
				}
                // Cached from the data transfer layer on first read. Later reads return the cache
                // without asking it.
                if (_currentFunctionTimeOut == null)
                    _currentFunctionTimeOut = _dtl.MemoryAccessTimeOut;
				return _currentFunctionTimeOut.Value;
			}
			set
			{
				if (!_initialized)
				{
					throw new AccessViolationException("FunctionCallLayer not initialized.");
				}
                // Writes through to the data transfer layer only when the value differs from the
                // cache.
                if (_currentFunctionTimeOut == null || _currentFunctionTimeOut.Value != value)
                {
                    _dtl.MemoryAccessTimeOut = value;
                    _currentFunctionTimeOut = value;
                }
			}
		}

		#region PollTime
		/// <summary>
		/// Saves the current poll time and sets a new one.
		/// </summary>
		/// <param name="msec">The new poll time in ms.</param>
		public void PushPollTime(short msec)
		{
			// save old pt
			short oldPt = this.PollTime;
			// Reading PollTime is itself a device call, so a push costs a get and a set round
			// trip.
			_pollTimeStack.Push(oldPt);

			// TDebug
			#region TDebug
			string debugString = string.Format("[{0:x}] PushPollTime({1}) ->{2}", Thread.CurrentThread.ManagedThreadId, msec, this.GetPollTimeStack());

			// Used only to pick the trace indentation.
			int intHandle = this._handle;

			debugString = string.Format("{0}[{1:x}]-{2}", EcoTrace.GetIndent(intHandle, true),
				this.GetHashCode(), debugString);

			EcoTrace.TraceVerbose(debugString, null, "PushPollTime");
			#endregion

			// set new time
			this.PollTime = msec;
		}

		/// <summary>
		/// Restores the last saved poll time.
		/// </summary>
		/// <returns>The restored poll time in ms.</returns>
		public short PopPollTime()
		{
			// Popping without a matching push throws.
			if (_pollTimeStack.Count == 0)
			{
				throw new Exception("Errrrr..");
			}
			short result = _pollTimeStack.Pop();

			// TDebug
			#region TDebug
			string debugString = string.Format("[{0:x}] PopPollTime()  {1}<- {2}", Thread.CurrentThread.ManagedThreadId, result, this.GetPollTimeStack());

			int intHandle = this._handle;

			debugString = string.Format("{0}[{1:x}]-{2}", EcoTrace.GetIndent(intHandle, true),
				this.GetHashCode(), debugString);

			EcoTrace.TraceVerbose(debugString, null, "PopPollTime");
			#endregion

			// set new time
			this.PollTime = result;

			return result;
		}

		/// <summary>
		/// Description. // poll time in ms
		/// </summary>
		public short PollTime
		{
			get
			{
				short pt = 0;
				EmbRetVal rv = EmbRetVal.E_DEFAULT_INIT;
				object[] lParameters = new object[]{this._handle, pt, (int)rv};

				// Group 1, function 1 reads and function 0 writes the poll time. The slots are
				// handle, poll time and return code.
				this.CallEmbeddedFunction(1, 1, ref lParameters);
				rv = (EmbRetVal)Convert.ToInt32(lParameters[2]);
				if (rv != EmbRetVal.S_OK)
				{
					throw ApkException.CreateException(string.Format("FCL.GetPolltime returns {0:x}.", rv), rv);
				}

				return Convert.ToInt16(lParameters[1]);
			}
			set
			{
				short pt = value;
				EmbRetVal rv = EmbRetVal.E_DEFAULT_INIT;
				object[] lParameters = new object[]{this._handle, pt, (int)rv};

				this.CallEmbeddedFunction(1, 0, ref lParameters);
				rv = (EmbRetVal)Convert.ToInt32(lParameters[2]);
				if (rv != EmbRetVal.S_OK)
				{
					throw ApkException.CreateException(string.Format("FCL.SetPolltime returns {0:x}.", rv), rv);
				}
			}
		}
		#endregion



		#region new value storage

		private string GetPollTimeStack()
		{
			// Lists the count, then the entries from the top, e.g. "(#2)|50|10|" after pushing 10
			// and then 50.
			string result = string.Format("(#{0})|", _pollTimeStack.Count);
			foreach (short pt in _pollTimeStack)
			{
				result += pt.ToString();
				result += "|";
			}
			return result;
		}

		/// <summary>
		/// Gets a value from the embedded storage. Index is the number of the object. See the c++ enum's defined in the files
		/// LanvaVan.Function.Types.FunctionBlockClass and LanvaVan.Function.Types.ValueHandles.
		/// </summary>
		/// <remarks>
		/// Uses an EmbValue structure which uses the Unions concept from C.
		/// </remarks>
		internal EmbValue GetValue(short groupId, short functionIndexGetValue, int handle, int valueIndex, EmbValue argument)
		{
			EmbRetVal rv = EmbRetVal.E_DEFAULT_INIT;
			// The slots are handle, index, value bytes and return code. The value comes back in
			// slot 2 and the code in slot 3.
			object[] lParameters = new object[]{handle, valueIndex, argument.allBytes, (int)rv};

			this.CallEmbeddedFunction(groupId, functionIndexGetValue, ref lParameters);
			rv = (EmbRetVal)Convert.ToInt32(lParameters[3]);
			if (rv != EmbRetVal.S_OK)
			{
				throw ApkException.CreateException(string.Format("GetValue({0},{1},{2},{3},{4}) returns {5:x} ({6}).", groupId, functionIndexGetValue, handle, valueIndex, argument, rv, rv), rv);
			}
			// The reply bytes are parsed into argument, which is what is returned.
			argument.Parse(lParameters[2]);
			return argument;
		}

		internal EmbValue GetValue(short groupId, short functionIndexGetValue, int handle, int valueIndex)
		{
			// Sends an EmbValue built from 0 as the input value.
			return this.GetValue(groupId, functionIndexGetValue, handle, valueIndex, new EmbValue(0));
		}

		internal EmbRetVal SetValue(short groupId, short functionIndexSetValue, int handle, int valueIndex, EmbValue e)
		{
			EmbRetVal rv = EmbRetVal.E_DEFAULT_INIT;
			object[] lParameters = new object[]{handle, valueIndex, e.allBytes, (int)rv};

			this.CallEmbeddedFunction(groupId, functionIndexSetValue, ref lParameters);
			rv = (EmbRetVal)Convert.ToInt32(lParameters[3]);
			if (rv != EmbRetVal.S_OK)
			{
				throw ApkException.CreateException(string.Format("SetValue({0},{1},{2},{3},{4}) returns {5:x} ({6}).", groupId, functionIndexSetValue, handle, valueIndex, e, rv, rv), rv);
			}
			// Always S_OK here, since any other code has already thrown.
			return rv;
		}

		
		#endregion

		internal DataTransferLayer GetDataTransferLayer()
		{
			return _dtl;
		}

		/// <summary>
		/// Only for debugging communication.
		/// </summary>
		/// <param name="testString">The string to send.</param>
		/// <returns>The string returned by the device.</returns>
		public string TestString(string testString)
		{
			string retvalue = new string('-', 100);
			int rv = -1;
			object[] lParameters = new object[]{rv, testString, retvalue};

			this.CallEmbeddedFunction(1, 9, ref lParameters);
			// Unlike the poll time calls, the return code here is in slot 0.
			rv = Convert.ToInt32(lParameters[0]);
			if (rv != 0)
			{
				throw new ApkException("TestString returned " + rv);
			}

			return Convert.ToString(lParameters[2]);
		}
	}
}
