/*
 * Carries a snapshot of a running sequence for monitor listeners: its state, plus the active and
 * background function handlers both as objects and as integer handles. It also holds the handlers
 * that were previously active or in the background, the repeat handlers still running, and the
 * previous and current procedure numbers. Each constructor fills only some fields; the rest keep
 * their defaults (null or 0) until they are set through the properties.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.FunctionHandlers;

namespace LanvaVan.Renteria
{
	public class SequenceMonitorEventArgs : EventArgs
	{
		private int _activeFunctionHandlerHandle;
		private int _backgroundFunctionHandlerHandle;
		private SequenceState _sequenceState;

		private FunctionHandler	_currentActiveFunctionHandler;
		private FunctionHandler _currentBackgroundFunctionHandler;
		private FunctionHandler _previousActiveFunctionHandler;
		private FunctionHandler _previousBackgroundFunctionHandler;

		/// <summary>
		/// Sets the active handler object but leaves ActiveFunctionHandlerHandle at 0.
		/// </summary>
		public SequenceMonitorEventArgs(SequenceState sequenceState, FunctionHandler currentActiveFunctionHandler)
		{
			_currentActiveFunctionHandler = currentActiveFunctionHandler;
			_sequenceState = sequenceState;
		}

		/// <summary>
		/// Sets the handle only; CurrentActiveFunctionHandler stays null.
		/// </summary>
		public SequenceMonitorEventArgs(SequenceState sequenceState, int activeFunctionHandlerHandle)
		{
			_sequenceState = sequenceState;
			_activeFunctionHandlerHandle = activeFunctionHandlerHandle;
		}

		public SequenceMonitorEventArgs() { }

		public SequenceState SequenceState
		{
			get { return _sequenceState; }
			set { _sequenceState = value; }
		}

		public int ActiveFunctionHandlerHandle
		{
			get { return _activeFunctionHandlerHandle; }
			set { _activeFunctionHandlerHandle = value; }
		}

		public int BackgroundFunctionHandlerHandle
		{
			get { return _backgroundFunctionHandlerHandle; }
			set { _backgroundFunctionHandlerHandle = value; }
		}

		public FunctionHandler CurrentActiveFunctionHandler
		{
			get { return _currentActiveFunctionHandler; }
			set { _currentActiveFunctionHandler = value; }
		}

		public FunctionHandler CurrentBackgroundFunctionHandler
		{
			get { return _currentBackgroundFunctionHandler; }
			set { _currentBackgroundFunctionHandler = value; }
		}

		public FunctionHandler PreviousActiveFunctionHandler
		{
			get { return _previousActiveFunctionHandler; }
			set { _previousActiveFunctionHandler = value; }
		}

		public FunctionHandler PreviousBackgroundFunctionHandler
		{
			get { return _previousBackgroundFunctionHandler; }
			set { _previousBackgroundFunctionHandler = value; }
		}

		public List<FunctionHandler> RunningRepeatHandlers { get; set; }
		public int PreviousProcedure { get; set; }
		public int CurrentProcedure { get; set; }
	}
}
