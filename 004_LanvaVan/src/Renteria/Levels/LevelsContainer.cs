using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Levels
{
	/// <summary>
	/// Container of different types of levels.
	/// </summary>
	[Serializable]
	public class LevelsContainer : LevelBase, IDeserializationCallback
	{
		#region Parameter names

		/// <summary>Holds the names of some parameters</summary>
		public class ParameterNames
		{
			/// <summary>Name of the levelcount parameter</summary>
			public const string Levelcount = "Levelcount";
			/// <summary>name of the corrected time parameter</summary>
			public const string Correctedtime = "Corrected time";
			/// <summary>Name of the Index parameter</summary>
			public const string Index = "Index";
		}
		#endregion

		#region Constructors and de-constructor
		/// <summary>
		///  Create a <c>LevelsContainer</c>. 
		/// </summary>
		public LevelsContainer()
		{

			// Three output data arrays are registered: level count, corrected time in seconds, and
			// index. They are declared as signals, so they are filled during execution rather than
			// set by the user.
			this.CommandParameters13.Add(new CommandParameterDataArray(
				ParameterNames.Levelcount,
				new ParameterObject(new List<int>()),
				IParameterDirection.Out, "", ParameterType.Signal));
			this.CommandParameters13.Add(new CommandParameterDataArray(
				ParameterNames.Correctedtime,
				new ParameterObject(new List<double>()),
				IParameterDirection.Out, "s", ParameterType.Signal));
			this.CommandParameters13.Add(new CommandParameterDataArray(
				ParameterNames.Index,
				new ParameterObject(new List<int>()),
				IParameterDirection.Out, "", ParameterType.Signal));
			// SetParent runs after all three Adds so that every parameter, not just some of them,
			// gets this container as its parent.
			this.CommandParameters13.SetParent(this);

			this.Name = this.LocalizedText = "LevelsContainer";
 
			// Subscribing here covers collections built in the constructor. A collection assigned
			// later is rewired by the Commands setter, and a deserialized one by
			// OnDeserialization.
			SubscribeToCommandCollectionEvents(Commands);
		}
		#endregion

		#region LevelBase overrides
		/// <summary>
		///	Marks ApkParameters as non-browsable.
		/// </summary>
		/// <param name="propertiesToHide"></param>
		protected override void GetPropertiesToHide(List<string> propertiesToHide)
		{
			propertiesToHide.Add("LevelsTimestamps");
			propertiesToHide.Add("DataArrays");
			propertiesToHide.Add("HPropertybuffer");
			base.GetPropertiesToHide(propertiesToHide);
		}

		/// <summary>
		/// Creates ELevelsContainer.
		/// </summary>
		/// <param name="fcl"></param>
		/// <returns></returns>
		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return new ELevelsContainer(fcl);
		}

		/// <summary>
		/// Add levels
		/// </summary>
		/// <param name="fcl"></param>
		protected override void CreateSubComponents(FunctionCallLayer fcl)
		{
			// Each child's embedded object must exist before base.CreateSubComponents runs. It is
			// added to the embedded container in the same order as Levels, and that order decides
			// how timestamps are indexed.
			foreach (LevelBase level in Levels)
			{
				level.CreateOrAddRefEmbObject(fcl);
				ELevelsContainer.Levels.Add(level.ELevelBase);
			}
			base.CreateSubComponents(fcl);
		}

		/// <summary>
		/// Update the behavior of the embedded level container.
		/// </summary>
		public override void SyncHostToEmbedded()
		{
			// This reads the Repeats getter and writes the value back through the setter. When
			// connected, that pushes _repeats to the embedded container before the children are
			// synced.
			Repeats = _repeats;
			// set recording of the level times in the EmbeddedLevelContainer
            ELevelsContainer.RecordLevelTimes = false;
			ELevelsContainer.IsRootlevel = IsRootLevel;

			foreach (LevelBase l in Levels)
				l.SyncHostToEmbedded();

			base.SyncHostToEmbedded ();
		}

		/// <summary>
		/// Copy calculated values and results to local fields.
		/// Do: Services.ELevel[0].SyncEmbeddedToHost() 
		/// to exec this funcion
		/// </summary>
		public override void SyncEmbeddedToHost()
		{
			foreach (LevelBase l in Levels)
				l.SyncEmbeddedToHost();

			// move result arrays from embedded level container to host level container.
			if (ELevelsContainer.RecordLevelTimes)
			{
				// The timestamps are replaced only when recording was enabled. Otherwise the
				// previous array, or null, is kept.
				_levelTimestamps = ELevelsContainer.GetLevelTimestamps();
			}
			
			base.SyncEmbeddedToHost();
		}

        #endregion

        #region Host data objects
        /// <summary>
		/// Array with all level timestamps. The size
		/// of the array is calculated by a formula, before the
		/// levels are running. This formula can be visualized 
		/// with EcoScope (tab named "LevelsTimestamps" ). 
		/// If after execution the length of this array is NOT equal
		/// to the length caclulated by the formula of the 
		/// LevelsTimestamps tab in EcoScope, this is a bug.
		/// </summary>
		public long[] LevelsTimestamps
		{
			get
			{
				// A null field is reported as an empty array, so callers can check Length without
				// testing for null.
				if (_levelTimestamps == null)
				return new long[0];
				
				return _levelTimestamps;
			}
		}

		/// <summary>
		/// Array with all level timestamps. The size
		/// of the array is calculated by a formula, before 
		/// the measurement has started.
		/// </summary>
		[NonSerialized]
		protected long[] _levelTimestamps;

		/// <summary>
		/// Array with current level timestamps
		/// </summary>
		public long[] GetLevelItemTimestamps(int isCalledxTimes)
		{
			List<long> levelItemTimestamps = new List<long>(0);

			long[] timestamps = LevelsTimestamps;
			if (timestamps.Length != 0)
			{
				int t = 0;
				// The timestamps are laid out as one entry per child level per pass, across all
				// passes. With isCalledxTimes 2, Repeats 3 and 4 children, t runs from 0 to 23.
				// Only the entries at LevelItem positions are copied. If the array holds fewer
				// entries than that layout needs, timestamps[t] throws.
				int isCalledAndRepeatedxTimes = isCalledxTimes * Repeats;
				for (int r = 0; r < isCalledAndRepeatedxTimes; r++)
					foreach (LevelBase child in Levels)
					{
						if (child is LevelItem)
							levelItemTimestamps.Add(timestamps[t]);
						t++;
					}
			}
			return levelItemTimestamps.ToArray();
		}

		/// <summary>
		/// Handles consecutive container
		/// </summary>
		protected virtual List<long> CollectLevelTimes(LevelBase level, int isCalledxTimes)
		{
			List<long> timestamps = new List<long>();

			LevelsContainer container = level as LevelsContainer;
			if (container != null)
			{
				timestamps.AddRange(container.GetLevelItemTimestamps(isCalledxTimes));
				// Nested containers run once per repeat of their parent. The call count multiplies
				// as the recursion goes down, for example 2 calls times 3 repeats gives 6.
				isCalledxTimes *= container.Repeats;
				foreach (LevelBase l in container.Levels)
				{
					timestamps.AddRange(CollectLevelTimes(l, isCalledxTimes));
				}
			}
			return timestamps;
		}
		#endregion
		protected override void ReleaseSubComponents()
		{
			foreach (LevelBase level in Levels)
				level.ReleaseConnection();
			base.ReleaseSubComponents();
		}

		#region Properties
		/// <summary>
		/// The embedded levels container
		/// </summary>
		[Browsable(false)]
		internal ELevelsContainer ELevelsContainer
		{
			get { return this.EObjectBase as ELevelsContainer; }
		}

		/// <summary>
		/// The list of levels
		/// </summary>
		public List<LevelBase> Levels
		{
			get
			{
				List<LevelBase> levels = new List<LevelBase>();
				// This list is built fresh on every call from Commands, so it holds only the
				// LevelBase entries. Adding to the returned list does not change the container.
				foreach (ICommand command in this.Commands)
				{
					if (command is LevelBase)
						levels.Add(command as LevelBase);
				}
				return levels;
			}
		}

		/// <summary>
		/// Returns the total number of levels of all sub levels, including itself.
		/// The optional parameter 'factor' can be used to
		/// specyfy the number of repeats of all sublevels.
		/// </summary>
		/// <param name="factor">Repeats of all sublevels.</param>
		public int GetTotalNrOfLevels(int factor = 1)
		{
			// only those who count for the index (no containers)
			int nrOfNestedLevels = Levels.Where(child => !(child is LevelsContainer)).Count();

			// recursive iteration
			int total =
				factor * Repeats * nrOfNestedLevels +
				Levels.OfType<LevelsContainer>().Sum(child => child.GetTotalNrOfLevels(factor * Repeats));
			// Only non-container children count at this level; containers add their own totals.
			// For example, factor 1, Repeats 2 and 3 items gives 6, plus each child container's
			// total computed with factor 2.
			return total;
		}

		/// <summary>
		/// The host level container
		/// </summary>
		[Editor(typeof(LevelCollectionUITypeEditorHelper), typeof(System.Drawing.Design.UITypeEditor))]
		public override CommandCollection Commands
		{
			get
			{
				return base.Commands;
			}
			set
			{
				// The handlers are detached from the old collection before it is replaced, so that
				// collection no longer raises into this container. A null value leaves the
				// container with no subscriptions.
				UnsubscribeToCommandCollectionEvents(base.Commands);

				base.Commands = value;

				if (value != null)
				{
					SubscribeToCommandCollectionEvents(base.Commands);
				}
			}
		}

		/// <summary>
		/// Subscribes to the events of the give CommandCollection.
		/// </summary>
		/// <param name="levels">The <see cref="CommandCollection"/> to subscribe to.</param>
		private void SubscribeToCommandCollectionEvents(CommandCollection levels)
		{
			// A handler is attached once for each call. Calling this twice without an unsubscribe
			// in between would make each event fire twice.
			levels.InsertBefore += new CollectionChangeEventhandler(Levels_InsertBeforeHandler);
			levels.InsertComplete += new CollectionChangeEventhandler(Levels_InsertHandler);
			levels.Set += new CollectionChangeEventhandler(Levels_SetHandler);
		}

		/// <summary>
		/// Unsubscribes from the events of the give CommandCollection.
		/// </summary>
		/// <param name="levels">The <see cref="CommandCollection"/> to unsubscribe to.</param>
		private void UnsubscribeToCommandCollectionEvents(CommandCollection levels)
		{
			levels.InsertBefore -= new CollectionChangeEventhandler(Levels_InsertBeforeHandler);
			levels.InsertComplete -= new CollectionChangeEventhandler(Levels_InsertHandler);
			levels.Set -= new CollectionChangeEventhandler(Levels_SetHandler);
		}

		// Responsible for performing actions when a LevelItem is added to one of the level collections
		protected virtual void OnLevelItemAdded(LevelItem item)
		{
			// Items added to a container have their monitor type forced to none, even if it was
			// set earlier, for example Sample in LevelShortSetpoint.
			if (item != null)
				item.LevelMonitorType = Renteria.Monitors.MonitorBase.LevelMonitorType.none;
		}

		/// <summary>
		/// Checks the add level is possible for this globalLevel type
		/// </summary>
		internal virtual bool CanAddLevel(LevelBase item)
		{
			if (item == null)
				return false; // in that case do not add item

			// A container is never allowed to contain itself. Only direct self-insertion is
			// rejected; a deeper cycle is not checked here.
			if (item.Equals(this))
				return false;

			return true;
		}

		private void Levels_InsertBeforeHandler(object sender, CollectionEventArgs e)
		{
			// Throwing in InsertBefore stops the insert before the collection changes. Values that
			// are not LevelBase pass through without this check.
			if (e.Value is LevelBase && !CanAddLevel(e.Value as LevelBase))
				throw new ArgumentException(string.Format("Cannot add {0} to {1}", e.Value, this.Text));
		}

		private void Levels_SetHandler(object sender, CollectionEventArgs e)
		{
			OnLevelItemAdded(e.Value as LevelItem);
		}

		private void Levels_InsertHandler(object sender, CollectionEventArgs e)
		{
			OnLevelItemAdded(e.Value as LevelItem);
		}

		private int _repeats = 1;

		/// <summary>
		/// Number of levels to loop
		/// </summary>
		public virtual int Repeats
		{
			set
			{
				_repeats = value;
				// When connected, the embedded container holds the current value. The setter
				// pushes the new value to it, and the getter reads it back and overwrites the
				// local copy.
				if (IsConnected)
				{
					this.ELevelsContainer.Repeats = _repeats;
				}
			}
			get 
			{
				if (IsConnected)
				{
					_repeats = ELevelsContainer.Repeats;
				}
				return _repeats;
			}
		}

		/// <summary>
		/// Calculated number of points to acquire in total for this globalLevel
		/// This returns 0 for LevelsContainer
		/// </summary>
		public override int CalculatedNrOfPoints
		{
			get
			{
				// A container acquires no points of its own; its children carry them.
				return 0;
			}
		}

		/// <summary>
		/// Duration of global 
		/// </summary>
		[ReadOnly(true)]
		public override double Duration
		{
			get
			{
				double totalDuration = 0;
				foreach (LevelBase l in Levels)
				{
					totalDuration += l.Duration;
				}
				// Each pass runs every child once, so the sum of the child durations is multiplied
				// by Repeats. For example, children of 2 s and 3 s with Repeats 4 give 20 s.
				totalDuration *= Repeats;

				return totalDuration;
			}
			set
			{
				// Duration is derived from the children and cannot be set, so any assignment
				// throws. This includes any serializer or property grid that tries to write it.
				throw new ApkException("Cannot set the duration of a level container.");
			}
		}
		#endregion

		public override double GetEstimatedDuration()
		{
			return 0.0;
		}
       
		public override double GetTotalEstimatedDuration()
		{
			// The container adds no time of its own. Only IExecCommand children count, and their
			// sum is multiplied by Repeats.
			return GetEstimatedDuration() + Repeats * ( from LanvaVan.Utils.Sequencer.IExecCommand child in Commands.OfType<LanvaVan.Utils.Sequencer.IExecCommand>()
								where child is LanvaVan.Utils.Sequencer.IExecCommand
																					select child.GetTotalEstimatedDuration() ).Sum();
		}

		#region XCommandBase members

		/// <summary>
		/// Prepares all levels of this container.
		/// </summary>
		public override void OnPrepare(object[] args)
		{
			foreach (LevelBase l in Levels)
				l.Prepare(args);
			base.OnPrepare(args);
		}

		/// <summary>
		/// Completes all levels of this container.
		/// </summary>
		protected override void OnComplete(object[] args)
		{
			foreach (LevelBase l in Levels)
				l.Complete(args);
			base.OnComplete(args);
		}

		#endregion

		#region IDeserializationCallback members

		/// <summary>
		/// Recreates all on deserialization missing parameters and objects.
		/// </summary>
		/// <param name="sender"></param>
		public virtual void OnDeserialization(Object sender)
		{
		    // Unsubscribing first keeps the handlers from being attached twice if this callback
		    // runs after the constructor or the Commands setter has already subscribed.
		    UnsubscribeToCommandCollectionEvents(Commands);
		    SubscribeToCommandCollectionEvents(Commands);
            // There may be some hidden indexers in the level collection from an old measurement, that can cause problems when new levels are added or removed.
            // Remove them.
            this.RemoveHiddenMathParserIndexers("Index");
		}

		#endregion
	}
}
