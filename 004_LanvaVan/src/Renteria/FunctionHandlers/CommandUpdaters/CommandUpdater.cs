using System;
using System.Collections.Generic;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;

namespace LanvaVan.Renteria.FunctionHandlers.CommandUpdaters
{
	/// <summary>
	/// Carries the values of a running function handler to its command parameters while it
	/// measures: every poll it reads the watched parameters (embedded parameters, the calculated
	/// host buffers behind data arrays) and raises <see cref="UpdateEvent"/>. It polls from the
	/// moment the handler runs until the handler ends.
	/// </summary>
	public class CommandUpdater : UpdaterBase
	{
		protected readonly FunctionHandler _functionHandler;

		/// <summary>
		/// The watched parameters of the function handler.
		/// </summary>
		protected readonly CommandParameters13 _subscribedParameters = new CommandParameters13();

		/// <summary>
		/// Names watched before the handler had a parameter with that name; connected as soon as
		/// the parameter appears.
		/// </summary>
		private readonly List<string> _parametersToConnect = new List<string>();

		private readonly List<OnLineReadCalculatedHostBuffer> _onLineReadHostBuffers = new List<OnLineReadCalculatedHostBuffer>();

		private readonly object _lock = new object();

		/// <summary>
		/// Raised after each poll with Reset false, and with Reset true when the watched values
		/// were cleared.
		/// </summary>
		public event EventHandler<ResetEventArgs> UpdateEvent;

		/// <param name="fh">The function handler whose parameters are updated.</param>
		/// <param name="polltime">Time between polls in ms.</param>
		public CommandUpdater(FunctionHandler fh, double polltime)
			: base(polltime)
		{
			_functionHandler = fh;
			if (_functionHandler != null)
				_functionHandler.CommandStateChanged += FunctionHandler_CommandStateChanged;
		}

		public FunctionHandler FunctionHandler
		{
			get { return _functionHandler; }
		}

		/// <summary>
		/// The calculated host buffers read into data array parameters on every poll.
		/// </summary>
		protected List<OnLineReadCalculatedHostBuffer> OnLineReadHostBuffers
		{
			get { return _onLineReadHostBuffers; }
		}

		/// <summary>
		/// Watches the parameter with this name; a name the handler does not have yet is connected
		/// when it appears.
		/// </summary>
		/// <summary>
		/// Name of the watched parameter that counts the measured points.
		/// </summary>
		public string Indexer { get; set; }

		public void AddParameterToWatch(string name)
		{
			lock (_lock)
			{
				if (!AddParameterToConnect(name) && !_parametersToConnect.Contains(name))
					_parametersToConnect.Add(name);
			}
		}

		/// <summary>
		/// Subscribes the handler's parameter with this name; false when it has none (yet).
		/// </summary>
		private bool AddParameterToConnect(string name)
		{
			if (_functionHandler == null || !_functionHandler.CommandParameters13.Contains(name))
				return false;
			ICommandParameter cp = _functionHandler.CommandParameters13[name];
			if (!_subscribedParameters.Contains(cp))
			{
				_subscribedParameters.Add(cp);
				CommandParameterDataArray dataArray = cp as CommandParameterDataArray;
				if (dataArray != null && Enabled)
					CreateOnlineReadHostBuffer(dataArray);
			}
			return true;
		}

		private void ConnectWaitingParameters()
		{
			lock (_lock)
			{
				_parametersToConnect.RemoveAll(AddParameterToConnect);
			}
		}

		/// <summary>
		/// Reads a data array parameter from the calculated host buffer of the handler's property
		/// buffers that fills it, if there is one and it is not read already.
		/// </summary>
		protected virtual void CreateOnlineReadHostBuffer(CommandParameterDataArray cp)
		{
			IPropertyBufferSupport support = _functionHandler as IPropertyBufferSupport;
			if (support == null)
				return;
			foreach (var container in support.PropertyBufferContainers)
			{
				CalculatedHostBuffer buffer = container.FindCalculatedHostBuffer(cp);
				if (buffer != null)
				{
					if (!ContainsCalculatedHostBuffer(buffer))
						OnLineReadHostBuffers.Add(new OnLineReadCalculatedHostBuffer(buffer, cp));
					return;
				}
			}
		}

		protected bool ContainsCalculatedHostBuffer(CalculatedHostBuffer buffer)
		{
			return OnLineReadHostBuffers.Exists(o => ReferenceEquals(o.CalculatedHostBuffer, buffer));
		}

		/// <summary>
		/// Reads every online buffer from where the previous read ended up to
		/// <paramref name="endIndex"/>; the buffer puts the new values into its list, which is the
		/// value of its parameter.
		/// </summary>
		protected void OnLineReadCalculatedHostBuffers(int endIndex)
		{
			foreach (OnLineReadCalculatedHostBuffer o in OnLineReadHostBuffers)
			{
				if (endIndex <= o.LastIndex)
					continue;
				o.OnLineRead(endIndex);
				o.LastIndex = o.OnlineReadData.EndIndex;
			}
		}

		/// <summary>
		/// Connects watched parameters and the online buffers of the data arrays before the first
		/// poll.
		/// </summary>
		public override void OnStart()
		{
			ConnectWaitingParameters();
			foreach (CommandParameterDataArray cp in _subscribedParameters.CommandParameters<CommandParameterDataArray>())
				CreateOnlineReadHostBuffer(cp);
			base.OnStart();
		}

		/// <summary>
		/// Reads the watched embedded parameters and reports the update.
		/// </summary>
		protected override void OnUpdate()
		{
			ConnectWaitingParameters();
			foreach (CommandHParameter chp in _subscribedParameters.CommandParameters<CommandHParameter>())
				chp.UpdateIfSubscribed();
			// The indexer parameter counts the points measured so far: the online buffers are read
			// up to it.
			ICommandParameter indexer = Indexer == null ? null : _subscribedParameters[Indexer];
			if (indexer != null && indexer.Value != null)
				OnLineReadCalculatedHostBuffers(Convert.ToInt32(indexer.Value));
			FireUpdateEvent(false);
		}

		/// <summary>
		/// Clears the values read so far, before the handler runs (again).
		/// </summary>
		public virtual void Reset()
		{
			foreach (OnLineReadCalculatedHostBuffer o in OnLineReadHostBuffers)
				o.Reset();
			OnLineReadHostBuffers.Clear();
			FireUpdateEvent(true);
		}

		protected void FireUpdateEvent(bool reset)
		{
			EventHandler<ResetEventArgs> handler = UpdateEvent;
			if (handler != null)
				handler(this, new ResetEventArgs(reset));
		}

		/// <summary>
		/// Polls while the handler runs; stops when it pauses or ends. When its embedded part is
		/// done, the points measured since the last poll (all of them, where it ended before the
		/// first poll) are read, before the handler acts on them.
		/// </summary>
		private void FunctionHandler_CommandStateChanged(object sender, CommandStateEventArgs e)
		{
			Enabled = e.CommandState == CommandState.Running;
			if (e.CommandState == CommandState.EmbeddedDone)
			{
				OnStart();
				OnUpdateEx();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _functionHandler != null)
				_functionHandler.CommandStateChanged -= FunctionHandler_CommandStateChanged;
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Arguments of <see cref="CommandUpdater.UpdateEvent"/>: Reset is true when the watched values
	/// were cleared, false for an update.
	/// </summary>
	public class ResetEventArgs : EventArgs
	{
		public ResetEventArgs(bool reset)
		{
			Reset = reset;
		}

		public bool Reset { get; private set; }
	}
}
