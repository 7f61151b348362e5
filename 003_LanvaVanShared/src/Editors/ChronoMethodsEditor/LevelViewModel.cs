/*
 * Wraps a LevelBase tree in an editable tree of view models that mirrors the model's levels, steps
 * and loop containers. Edits stay in the view model until Apply writes them back, recursively
 * rebuilding each container's child commands. Only the root holds the InstrumentSimulator, and
 * only the root's IsHighspeed flag counts. Children reach both through Parent. To work out the
 * instrument state at a level, the pre and post get/set lists of the tree are replayed in order on
 * a cloned simulator. That state feeds Mode and the get/set editor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Levels;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Shared.Editors.AutolabControlEditor;
using LanvaVan.Utils;
using WBSetPoint = LanvaVan.Renteria.SetpointReference;

namespace LanvaVan.Shared.Editors.ChronoMethodsEditor
{
	internal class LevelViewModel : INotifyPropertyChanged
	{
		#region fields
		private bool _selected;
		private string _text;
		private bool _highspeed;
		private bool _sample;
		private readonly InstrumentSimulator _simulator;
		private double _duration;
		private double _intervalTime;
		private List< GetSetValue > _preAutolabControl;
		private List< GetSetValue > _postAutolabControl;
		private readonly HighSpeedAdcSettings _highspeedSettings;
		#endregion

		#region construction
		/// <summary>
		/// The type checks below are independent, so one model can set several flags. CanAdd* flags
		/// stay false when ViewDataID is null. Children are built recursively with Parent set, so
		/// they get their simulator and highspeed flag from the root.
		/// </summary>
		public LevelViewModel( LevelBase model )
		{
			Model = model;

			Text = model.Text;

			var highspeed = model as HighspeedLevelsContainer;

			if( highspeed != null )
			{
				IsHighspeed = true;
				HighspeedAdcAvailable = highspeed.HighSpeedAdc != null;
				IntervalTime = highspeed.SampleTime;

				if( highspeed.HighSpeedAdcSettings != null )
				{
					_highspeedSettings = highspeed.HighSpeedAdcSettings.Clone();
				}
			}

			var level = model as LevelShort;

			if( level != null )
			{
				IsLevel = true;

				Duration = level.Duration;
				IntervalTime = level.Polltime;
				Sample = level.Sample;
			}

			var step = model as LevelShortSetpoint;

			if( step != null )
			{
				IsStep = true;

				Setpoint = step.Setpoint;

				// A step's reference is relative only when its "Setpoint" command parameter is
				// ReferencePotential. Apply writes it back as ReferencePotential or
				// OpenCircuitPotential.
				var setpoint = (HSetpointParameter)( ( (CommandHParameter)step.CommandParameters13[ "Setpoint" ] ).HParameter );
				SetpointRelativeToRef = setpoint.RelativeTo == WBSetPoint.ReferencePotential;
			}

			var loop = model as LevelsContainer;

			if( loop != null )
			{
				IsRecurrentSteps = true;
				Repeats = loop.Repeats;

				if( loop is RecordLevelsContainer )
				{
					Sample = true;
				}
			}

			// Null model lists become empty lists here. Apply turns empty lists back into null.
			_preAutolabControl = model.PreGetSetValues != null ? model.PreGetSetValues.Clone() : new List< GetSetValue >();
			_postAutolabControl = model.PostGetSetValues != null ? model.PostGetSetValues.Clone() : new List< GetSetValue >();

			if( model.ViewDataID != null )
			{
				if( model.ViewDataID.StartsWith( "Highspeed" ) )
				{
					CanAddLevel = false;
					CanAddRecurrentSteps = true;
					CanAddRecurrentStepsUnsampled = false;
				}
				else
				{
					CanAddLevel = true;
					CanAddRecurrentSteps = true;
					CanAddRecurrentStepsUnsampled = true;
				}
			}

			SubLevels = new ObservableCollection< LevelViewModel >();

			var container = model as LevelsContainer;

			if( container != null )
			{
				foreach( LevelBase child in container.Levels )
				{
					SubLevels.Add( new LevelViewModel( child ) { Parent = this } );
				}
			}
		}

		public LevelViewModel( LevelBase model, InstrumentSimulator simulator )
			: this( model )
		{
			_simulator = simulator;
		}
		#endregion

		#region properties
		private LevelBase Model { get; }

		/// <summary>
		/// Walks up to the root, because only the root was built with a simulator.
		/// </summary>
		private InstrumentSimulator Simulator
		{
			get
			{
				if( Parent != null )
				{
					return Parent.Simulator;
				}

				return _simulator;
			}
		}

		/// <summary>
		/// Replays everything up to and including this level's pre list and its children on a
		/// cloned simulator, then reads the interface's "Mode". The shared simulator is left
		/// untouched.
		/// </summary>
		public Mode Mode
		{
			get
			{
				var simulator = Simulator.Clone();
				SimulatePrePost( FindRoot(), this, simulator, true );
				return (Mode)( simulator.GetSetValue_Get( simulator.Instrument.ElectrochemicalInterface, "Mode" ).Value );
			}
		}

		public ObservableCollection< LevelViewModel > SubLevels { get; }

		public bool NoSubLevels
		{
			get
			{
				return SubLevels == null || SubLevels.Count == 0;
			}
		}

		public LevelViewModel Parent { get; private set; }

		public string Text
		{
			get
			{
				return _text;
			}

			set
			{
				if( _text != value )
				{
					_text = value;
					OnPropertyChanged( nameof( Text ) );
				}
			}
		}

		/// <summary>
		/// Order matters: step 0, level 1, highspeed or recording container 2, anything else 3.
		/// </summary>
		public int LevelType
		{
			get
			{
				if( IsStep )
				{
					return 0;
				}

				if( IsLevel )
				{
					return 1;
				}

				if( IsHighspeed || ( Model is RecordLevelsContainer ) )
				{
					return 2;
				}

				return 3;
			}
		}

		public bool IsHighspeed
		{
			get
			{
				if( Parent != null )
				{
					return Parent.IsHighspeed;
				}

				return _highspeed;
			}

			private set
			{
				_highspeed = value;
			}
		}

		public bool HighspeedAdcAvailable { get; private set; }

		public bool IsLevel { get; }

		public bool IsFastLevel
		{
			get
			{
				return IsLevel && !IsHighspeed;
			}
		}

		public double Duration
		{
			get
			{
				return _duration;
			}

			set
			{
				if( _duration != value )
				{
					if( value < 0 )
					{
						throw new ArgumentOutOfRangeException( "Duration must be 0 or larger." );
					}

					_duration = value;
					OnPropertyChanged( nameof( Duration ) );
					OnPropertyChanged( nameof( EstimatedNumberOfPoints ) );
				}
			}
		}

		public double IntervalTime
		{
			get
			{
				return _intervalTime;
			}

			set
			{
				if( _intervalTime != value )
				{
					if( value < 0 )
					{
						throw new ArgumentOutOfRangeException( "Interval time must be 0 or larger." );
					}

					_intervalTime = value;
					OnPropertyChanged( nameof( IntervalTime ) );
					OnPropertyChanged( nameof( EstimatedNumberOfPoints ) );
				}
			}
		}

		public bool Sample
		{
			get
			{
				return _sample;
			}

			set
			{
				if( _sample != value )
				{
					_sample = value;
					OnPropertyChanged( nameof( Sample ) );
					OnPropertyChanged( nameof( EstimatedNumberOfPoints ) );
				}
			}
		}

		/// <summary>
		/// Example: Duration 10 and IntervalTime 0.3 give floor(33.3) = 33. It is 0 when not
		/// sampling or when the interval is 0, which avoids dividing by zero.
		/// </summary>
		public int EstimatedNumberOfPoints
		{
			get
			{
				if( Sample && ( IntervalTime != 0 ) )
				{
					return (int)Math.Floor( Duration / IntervalTime );
				}

				return 0;
			}
		}

		public bool IsStep { get; }

		public double Setpoint { get; set; }

		/// <summary>
		/// Recomputes Mode on every read, so it costs a full simulation each time.
		/// </summary>
		public bool ShowSetpointReference
		{
			get
			{
				return Mode == Mode.Zra;
			}
		}

		public bool SetpointRelativeToRef { get; set; }

		public bool IsRecurrentSteps { get; }

		public int Repeats { get; set; }

		private int Depth
		{
			get
			{
				int depth = 0;

				for( LevelViewModel parent = Parent; parent != null; parent = parent.Parent )
				{
					depth++;
				}

				return depth;
			}
		}

		/// <summary>
		/// Indents 16 units per ancestor, so a level at depth 2 gets a left margin of 32.
		/// </summary>
		public Thickness Margin
		{
			get
			{
				return new Thickness( Depth * 16, 0, 0, 0 );
			}
		}

		public bool IsSelected
		{
			get
			{
				return _selected;
			}

			set
			{
				if( _selected != value )
				{
					_selected = value;
					OnPropertyChanged( nameof( IsSelected ) );
				}
			}
		}

		public bool CanAddLevel { get; private set; }

		public bool CanAddRecurrentSteps { get; private set; }

		public bool CanAddRecurrentStepsUnsampled { get; private set; }

		/// <summary>
		/// Depth-1 items can only move within the root, so they are blocked at the first position.
		/// Deeper items can always move, because at the edge they leave their container.
		/// </summary>
		public bool CanMoveUp
		{
			get
			{
				return ( Depth > 1 ) || ( Parent.SubLevels.First() != this );
			}
		}

		public bool CanMoveDown
		{
			get
			{
				return ( Depth > 1 ) || ( Parent.SubLevels.Last() != this );
			}
		}
		#endregion

		#region implementation
		/// <summary>
		/// Depth-first replay in execution order: each visited level applies its pre list, then its
		/// children, then its post list. Returns true as soon as 'to' is reached, which stops the
		/// walk. With simulatePre false it stops before 'to' applies anything. With simulatePre
		/// true it includes 'to''s pre list and all its children, but not its post list. Earlier
		/// siblings and their subtrees are replayed in full.
		/// </summary>
		private static bool SimulatePrePost( LevelViewModel from, LevelViewModel to, InstrumentSimulator simulator, bool simulatePre )
		{
			if( !simulatePre && ( from == to ) )
			{
				return true;
			}

			foreach( GetSetValue gsv in from._preAutolabControl )
			{
				simulator.SimulateGetSetValue( gsv );
			}

			foreach( LevelViewModel child in from.SubLevels )
			{
				if( SimulatePrePost( child, to, simulator, simulatePre ) )
				{
					return true;
				}
			}

			if( from == to )
			{
				return true;
			}

			foreach( GetSetValue gsv in from._postAutolabControl )
			{
				simulator.SimulateGetSetValue( gsv );
			}

			return false;
		}

		/// <summary>
		/// Editing the pre list starts from the state just before it. Editing the post list starts
		/// from the state after the pre list and the children. The list itself is handed to the
		/// editor, so confirmed changes land in this level.
		/// </summary>
		public void EditAutolabControl( Window owner, bool editPre )
		{
			LevelViewModel root = this;

			while( root.Parent != null )
			{
				root = root.Parent;
			}

			InstrumentSimulator simulator = Simulator.Clone();
			SimulatePrePost( root, this, simulator, !editPre );

			List< GetSetValue > pre = editPre ? _preAutolabControl : _postAutolabControl;
			var autolabControlVM = new AutolabControlViewModel( simulator, pre );
			var autolabControlEditor = new AutolabControlEditor.AutolabControlEditor() { DataContext = autolabControlVM, Owner = owner };

			bool? result = autolabControlEditor.ShowDialog();

			if( result == true )
			{
				autolabControlVM.Apply();

				OnPropertyChanged( nameof( Mode ) );
				OnPropertyChanged( nameof( ShowSetpointReference ) );
			}
		}

		/// <summary>
		/// New steps and levels inherit this container's Sample flag.
		/// </summary>
		public void AddStep( string text )
		{
			LevelViewModel step = new LevelViewModel( new LevelShortSetpoint() { Text = text } );

			step.Parent = this;
			step.IsSelected = true;
			step.Sample = Sample;

			SubLevels.Add( step );

			OnPropertyChanged( nameof( NoSubLevels ) );
		}

		public void AddLevel( string text )
		{
			LevelViewModel level = new LevelViewModel( new LevelShort() { Text = text } );

			level.Parent = this;
			level.IsSelected = true;
			level.Sample = Sample;

			SubLevels.Add( level );

			OnPropertyChanged( nameof( NoSubLevels ) );
		}

		/// <summary>
		/// Under the root ViewDataIDs "HighspeedLevelsContainer" or "HighspeedLevelsContainerGalv"
		/// a plain container is created. Otherwise a RecordLevelsContainer is created, which the
		/// constructor marks as sampled.
		/// </summary>
		public void AddRecurrentSteps( string text )
		{
			LevelViewModel parent = this;

			while( parent.Parent != null )
			{
				parent = parent.Parent;
			}

			LevelsContainer loop;

			if( ( parent.Model.ViewDataID == "HighspeedLevelsContainer" ) || ( parent.Model.ViewDataID == "HighspeedLevelsContainerGalv" ) )
			{
				loop = new LevelsContainer();
			}
			else
			{
				loop = new RecordLevelsContainer();
			}

			loop.Text = text;

			LevelViewModel steps = new LevelViewModel( loop );

			steps.Parent = this;
			steps.IsSelected = true;

			SubLevels.Add( steps );

			OnPropertyChanged( nameof( NoSubLevels ) );
		}

		public void AddRecurrentStepsUnsampled( string text )
		{
			LevelViewModel step = new LevelViewModel( new LevelsContainer() { Text = text } );

			step.Parent = this;
			step.IsSelected = true;

			SubLevels.Add( step );

			OnPropertyChanged( nameof( NoSubLevels ) );
		}

		/// <summary>
		/// Moves selection before removal. It picks the next entry in pre-order among levels no
		/// deeper than this one, falling back to the previous one. Example: root with A (holding
		/// A1) and B; removing A1 gives candidates A, A1, B, so B is selected.
		/// </summary>
		internal void RemoveFromParent()
		{
			List< LevelViewModel > candidates = FindRoot().GetFlatList().Where( candidate => candidate.Depth <= Depth ).ToList();

			int index = candidates.IndexOf( this );

			if( index + 1 < candidates.Count )
			{
				candidates[ index + 1 ].IsSelected = true;
			}
			else if( index - 1 >= 0 )
			{
				candidates[ index - 1 ].IsSelected = true;
			}

			if( Parent != null )
			{
				Parent.SubLevels.Remove( this );

				Parent.OnPropertyChanged( nameof( NoSubLevels ) );
			}
		}

		/// <summary>
		/// Recursively copies the view state on top of a cloned model, so unapplied edits carry
		/// over to the copy.
		/// </summary>
		private LevelViewModel Clone()
		{
			// Clone the model
			LevelViewModel result = new LevelViewModel( Model.Clone() );

			// Copy more settings
			result.Text = Text;
			result.Setpoint = Setpoint;
			result.SetpointRelativeToRef = SetpointRelativeToRef;
			result.Duration = Duration;
			result.Sample = Sample;
			result.IntervalTime = IntervalTime;
			result.Repeats = Repeats;
			result._preAutolabControl = _preAutolabControl.Clone();
			result._postAutolabControl = _postAutolabControl.Clone();

			// Copy sub levels.
			foreach( LevelViewModel sub in SubLevels )
			{
				LevelViewModel subClone = sub.Clone();
				subClone.Parent = result;
				result.SubLevels.Add( subClone );
			}

			return result;
		}

		/// <summary>
		/// The copy is appended at the end of the parent's list, not next to the original.
		/// </summary>
		public void Duplicate()
		{
			LevelViewModel clone = Clone();
			clone.IsSelected = true;
			clone.Parent = Parent;
			Parent.SubLevels.Add( clone );
			Parent.OnPropertyChanged( nameof( NoSubLevels ) );
		}

		private LevelViewModel FindRoot()
		{
			if( Parent == null )
			{
				return this;
			}

			return Parent.FindRoot();
		}

		/// <summary>
		/// Pre-order traversal that excludes this level itself.
		/// </summary>
		private IEnumerable< LevelViewModel > GetFlatList()
		{
			foreach( LevelViewModel sub in SubLevels )
			{
				yield return sub;

				foreach( LevelViewModel level in sub.GetFlatList() )
				{
					yield return level;
				}
			}
		}

		/// <summary>
		/// If the predecessor is a loop container, this level becomes its last child. Otherwise it
		/// swaps with the predecessor. When already first, a level below depth 1 leaves its
		/// container and is inserted just before it in the grandparent. Non-container levels take
		/// the new parent's Sample flag.
		/// </summary>
		public void MoveUp()
		{
			int index = Parent.SubLevels.IndexOf( this );

			if( index > 0 )
			{
				var predecessor = Parent.SubLevels[ index - 1 ];

				if( predecessor.IsRecurrentSteps )
				{
					Parent.SubLevels.Remove( this );
					Parent = predecessor;
					predecessor.SubLevels.Add( this );

					if( !IsRecurrentSteps )
					{
						Sample = predecessor.Sample;
					}
				}
				else
				{
					Parent.SubLevels.Remove( this );
					Parent.SubLevels.Insert( index - 1, this );
				}
			}
			else if( Depth > 1 )
			{
				// The grandparent's index of the old parent is read before anything moves, so the
				// insert lands just before the old parent.
				index = Parent.Parent.SubLevels.IndexOf( Parent );
				Parent.SubLevels.Remove( this );
				Parent = Parent.Parent;
				Parent.SubLevels.Insert( index, this );

				if( !IsRecurrentSteps )
				{
					Sample = Parent.Sample;
				}
			}
		}

		/// <summary>
		/// Mirror of MoveUp. It enters a following loop container as its first child, or it leaves
		/// its container and is inserted just after it.
		/// </summary>
		public void MoveDown()
		{
			int index = Parent.SubLevels.IndexOf( this );

			if( index + 1 < Parent.SubLevels.Count() )
			{
				var successor = Parent.SubLevels[ index + 1 ];

				if( successor.IsRecurrentSteps )
				{
					Parent.SubLevels.Remove( this );
					Parent = successor;
					successor.SubLevels.Insert( 0, this );

					if( !IsRecurrentSteps )
					{
						Sample = successor.Sample;
					}
				}
				else
				{
					Parent.SubLevels.Remove( this );
					Parent.SubLevels.Insert( index + 1, this );
				}
			}
			else if( Depth > 1 )
			{
				index = Parent.Parent.SubLevels.IndexOf( Parent );
				Parent.SubLevels.Remove( this );
				Parent = Parent.Parent;
				Parent.SubLevels.Insert( index + 1, this );

				if( !IsRecurrentSteps )
				{
					Sample = Parent.Sample;
				}
			}
		}

		/// <summary>
		/// Writes this level's edits into its model, then rebuilds a container's children from
		/// SubLevels. This makes reordering, additions and removals take effect. Each child is
		/// applied after being attached.
		/// </summary>
		public void Apply()
		{
			// Copy settings from ourselves to the model.
			Model.Text = Text;

			var highspeed = Model as HighspeedLevelsContainer;

			// Highspeed interval and ADC settings are written back only when the container has a
			// high speed ADC.
			if( ( highspeed != null ) && ( highspeed.HighSpeedAdc != null ) )
			{
				highspeed.SampleTime = IntervalTime;
				highspeed.HighSpeedAdcSettings = _highspeedSettings;
			}

			var level = Model as LevelShort;

			if( level != null )
			{
				level.Duration = Duration;
				level.Polltime = IntervalTime;
				level.Sample = Sample;
			}

			var step = Model as LevelShortSetpoint;

			if( step != null )
			{
				step.Setpoint = Setpoint;

				var setpoint = (HSetpointParameter)( (CommandHParameter)step.CommandParameters13[ "Setpoint" ] ).HParameter;
				setpoint.RelativeTo = SetpointRelativeToRef ? WBSetPoint.ReferencePotential : WBSetPoint.OpenCircuitPotential;
			}

			var loop = Model as LevelsContainer;

			if( loop != null )
			{
				loop.Repeats = Repeats;
			}

			Model.PreGetSetValues = ( _preAutolabControl.Count > 0 ) ? _preAutolabControl : null;
			Model.PostGetSetValues = ( _postAutolabControl.Count > 0 ) ? _postAutolabControl : null;

			// Apply sub levels
			var parent = Model as LevelsContainer;

			// Old children are removed from Commands first, and the current SubLevels are added in
			// their displayed order.
			if( parent != null )
			{
				// Remove all sub levels from the parent
				foreach( LevelBase sub in parent.Levels )
				{
					parent.Commands.Remove( sub );
				}

				// Apply levels.
				foreach( LevelViewModel sub in SubLevels )
				{
					sub.Model.Parent = parent;
					parent.Commands.Add( sub.Model );
					sub.Apply();
				}
			}
		}

		/// <summary>
		/// Only the two gain channel selectors are taken from the dialog. It is a Windows Forms
		/// dialog, hence the DialogResult check.
		/// </summary>
		public void EditHighspeedSettings()
		{
			if( _highspeedSettings != null )
			{
				var editor = new HighSpeedAdcSettingsEditor();
				editor.HighSpeedAdcSettings = _highspeedSettings;

				if( editor.ShowDialog() == System.Windows.Forms.DialogResult.OK )
				{
					// Update the high speed settings.
					_highspeedSettings.SetGainChannel1Selector( (GainChannelSelector)editor.GainChannel1Selector );
					_highspeedSettings.SetGainChannel2Selector( (GainChannelSelector)editor.GainChannel2Selector );
				}
			}
		}
		#endregion

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged( string property )
		{
			if( PropertyChanged != null )
			{
				PropertyChanged( this, new PropertyChangedEventArgs( property ) );
			}
		}
		#endregion
	}
}
