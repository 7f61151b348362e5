/*
 * Reads columns of numbers from a text file and publishes each column as a list-of-doubles output
 * parameter of a sequencer command. The command's settings live in its CommandParameters13
 * collection, and the properties read and write through it. Changing the column count rebuilds the
 * dynamic "Column n" output parameters and the parallel _signalNames list. At start, ReadSignals
 * parses the file with the chosen delimiter and number culture and writes each parsed series into
 * the output with the same index. FilenameSimulator reports a missing file during validation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using LanvaVan.Maths.Generators;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

namespace LanvaVan.Maths.Commands.Generators
{
	[Serializable]
	[MainParameter( MathSignalAsciiReader.ParameterNames.Filename )]
	public class MathSignalAsciiReader : ExecCommandBase, IResultInfoSupport
	{
		public class ParameterNames
		{
			public const string Filename = "Filename";
			public const string SkipNrOfLines = "SkipNrOfLines";
			public const string NumberOfSignals = "NumberOfSignals";
			public const string Delimiter = "Delimiter";
			public const string DecimalSeparator = "DecimalSeparator";
		}

		/// <summary>
		/// Maps the delimiter setting to the character used to split each line; Space and any value
		/// not listed both give a single space.
		/// </summary>
		public static char DelimiterTypeToCharacter( DelimiterType type )
		{
			switch( type )
			{
				case DelimiterType.Colon:
					return ':';
				case DelimiterType.Semicolon:
					return ';';
				case DelimiterType.Tab:
					return '\t';
				case DelimiterType.Comma:
					return ',';
				case DelimiterType.Space:
				default:
					return ' ';
			}
		}

		/// <summary>
		/// Dot gives the en-US culture and Comma gives nl-NL, whose decimal separator is a comma;
		/// any other value returns null. Passing false builds the culture with its default
		/// settings, not the current user's overrides, so parsing does not depend on the machine's
		/// regional settings.
		/// </summary>
		public static IFormatProvider DecimalSeparatorToFormatProvider( DecimalSeparator type )
		{
			IFormatProvider format = null; // empty provider
			switch( type )
			{
				case DecimalSeparator.Dot:
					format = new CultureInfo( "en-US", false );
					break;
				case DecimalSeparator.Comma:
					format = new CultureInfo( "nl-NL", false );
					break;
			}
			return format;
		}

		readonly List<ResultInfo> _resultInfo = new List<ResultInfo>();
		protected List<string> _signalNames;

		public MathSignalAsciiReader()
		{
			Name = "MathAsciiSignalReader";
			ViewDataID = Name;

			// Filename is flagged as a Result parameter, and OnDeserialized puts that flag back on
			// commands loaded without it.
			CommandParameters13.Add( new CommandParameter( ParameterNames.Filename, ParameterNames.Filename,
				new ParameterObject( "" ), ParameterType.Result ) );
			CommandParameters13.Add( new CommandParameter( ParameterNames.SkipNrOfLines, ParameterNames.SkipNrOfLines,
				new ParameterObject( 2 ) ) );
			CommandParameters13.Add( new CommandParameter( ParameterNames.NumberOfSignals, ParameterNames.NumberOfSignals,
				new ParameterObject( 0 ),
				IParameterDirection.In, ParameterType.None ) );
			CommandParameters13.Add( new CommandParameter( ParameterNames.Delimiter, ParameterNames.Delimiter,
				new ParameterObject( DelimiterType.Space ),
				IParameterDirection.In, ParameterType.None ) );
			CommandParameters13.Add( new CommandParameter( ParameterNames.DecimalSeparator, ParameterNames.DecimalSeparator,
				new ParameterObject( DecimalSeparator.Dot ),
				IParameterDirection.In, ParameterType.None ) );
			CommandParameters13.SetParent( this );

			_signalNames = new List<string>();
			// NumberOfSignals is stored as 0 at this point, so setting it to 2 runs SetNrOfSignals
			// from 0 to 2 and creates "Column 1" and "Column 2".
			NumberOfSignals = 2;
		}

		public List<string> SignalNames
		{
			get { return _signalNames; }
			set { _signalNames = value; }
		}

		protected override void OnStart( object[] args )
		{
			// When the file is missing, the error is recorded in ResultInfo and nothing is read,
			// but base.OnStart still runs on both paths.
			if( !File.Exists( Filename ) )
			{
				var fileDoesNotExist = string.Format( Properties.Resource.FileDoesNotExistSpecified, Filename );
				ResultInfo.Add( new ResultInfo( LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error, fileDoesNotExist, this ) );
			}
			else
			{
				ReadSignals();
			}
			base.OnStart( args );
		}

		/// <summary>
		/// Series are assigned in file order, so the first parsed column goes to _signalNames[0],
		/// the second to _signalNames[1], and so on.
		/// </summary>
		protected virtual void ReadSignals()
		{
			List<List<double>> data;
			char delimiter = DelimiterTypeToCharacter( Delimiter );
			IFormatProvider format = DecimalSeparatorToFormatProvider( DecimalSeparator );
			SignalGenerator.GetSignalListFromAsciiFile( Filename, SkipNrOfLines, NumberOfSignals, delimiter, out data, format );

			int counter = 0;
			foreach( var dataSeries in data )
			{
				CommandParameters13[_signalNames[counter++]].Parameter.Value = dataSeries;
			}
		}

		[Description( "Filename." )]
		[Category( "Configuration" )]
		[Editor( typeof(FileOrNewFileSelectionEditor), typeof(UITypeEditor) )]
		public string Filename
		{
			get { return CommandParameters13[ParameterNames.Filename].Parameter.ValueAsString; }
			set
			{
				CommandParameters13[ParameterNames.Filename].Parameter.ValueAsString = value;
				// Runs after every assignment, including deserialization-free construction paths;
				// derived readers can override it, and the base does nothing.
				OnFilenameChanged();
			}
		}

		protected virtual void OnFilenameChanged()
		{
		}

		[Description( "Skip this number of lines." )]
		[Category( "Configuration" )]
		public int SkipNrOfLines
		{
			get { return CommandParameters13[ParameterNames.SkipNrOfLines].Parameter.ValueAsInt; }
			set { CommandParameters13[ParameterNames.SkipNrOfLines].Parameter.ValueAsInt = value; }
		}

		[Description( "Column delimiter" )]
		[Category( "Configuration" )]
		public virtual DelimiterType Delimiter
		{
			get { return (DelimiterType)CommandParameters13[ParameterNames.Delimiter].Parameter.Value; }
			set { CommandParameters13[ParameterNames.Delimiter].Parameter.Value = value; }
		}

		[Description( "Decimal separator" )]
		[Category( "Configuration" )]
		public virtual DecimalSeparator DecimalSeparator
		{
			get { return (DecimalSeparator)CommandParameters13[ParameterNames.DecimalSeparator].Parameter.Value; }
			set { CommandParameters13[ParameterNames.DecimalSeparator].Parameter.Value = value; }
		}

		[Description( "Number of columns." )]
		[Category( "Data" )]
		[Editor( typeof(MathSignalReaderEditor), typeof(UITypeEditor) )]
		public int NumberOfSignals
		{
			get { return CommandParameters13[ParameterNames.NumberOfSignals].Parameter.ValueAsInt; }
			set
			{
				// Values below 1 are ignored silently, so at least one output column always
				// remains.
				if( value < 1 )
					return;
				// SetNrOfSignals reads the old count from the stored value, so the new value may
				// only be stored after it returns.
				SetNrOfSignals( value );

				// needs to be set after deletion and adding of dynamic variables
				CommandParameters13[ParameterNames.NumberOfSignals].Parameter.Value = value;
			}
		}

		private void SetNrOfSignals( int newCount )
		{
			// _signalNames and the dynamic parameters share indexes, so both are trimmed or
			// extended at the same positions to stay aligned.
			int oldCount = NumberOfSignals;
			CommandParameters13 newArray = CommandParameters13.RemoveDynamic( this );

			// Alle signalnamen en -waarden verwijderen
			while( oldCount > newCount )
			{
				// Shrinking works from the end: going from 4 to 2 removes index 3, then index 2,
				// in both lists.
				newArray.RemoveAt( oldCount - 1 );
				_signalNames.RemoveAt( oldCount - 1 );
				--oldCount;
			}
			// Alle signalwaarden en signalnamen toevoegen
			while( oldCount < newCount )
			{
				// Names are 1-based, so growing from 2 to 3 adds "Column 3".
				_signalNames.Add( string.Format( "Column {0}", oldCount + 1 ) );
				newArray.Add( new CommandParameter( _signalNames.Last(), string.Empty,
					new ParameterObject( new List<double>() ), IParameterDirection.Out, ParameterType.Signal ) );
				++oldCount;
			}

			CommandParameters13.AddDynamic( this, newArray );
		}

		public override EnumCommandType Type
		{
			get { return EnumCommandType.Math; }
		}

		#region IResultInfoSupport Members

		public List<ResultInfo> ResultInfo
		{
			get { return _resultInfo; }
		}

		#endregion

		public override SimulatorBase GetSimulator()
		{
			return new FilenameSimulator( this, Filename, LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Warning );
		}

		[OnDeserialized]
		private void OnDeserialized( StreamingContext context )
		{
			// Uses a bitwise OR so any flags already on the parameter are kept.
			ICommandParameter filename = CommandParameters13[ParameterNames.Filename];
			// Make sure 'Filename' has a ParameterType of Result
			if( filename != null && !filename.ParameterType.HasFlag( ParameterType.Result ) )
				filename.ParameterType |= ParameterType.Result;
		}
	}

	/// <summary>
	/// Validates that a command's file exists, reporting at a level chosen by the caller; the
	/// two-argument constructor keeps Error, and the reader passes Warning.
	/// </summary>
	public class FilenameSimulator : SimulatorBase
	{
		private readonly string _filename;
		private readonly ResultInfo.ResultLevel _resultLevel = ResultInfo.ResultLevel.Error;

		public FilenameSimulator( IExecCommand command, string filename )
			: base( command )
		{
			_filename = filename;
		}

		public FilenameSimulator( IExecCommand command, string filename, ResultInfo.ResultLevel resultLevel )
			: this( command, filename )
		{
			_resultLevel = resultLevel;
		}

		public override void Validate( SimulatedData simulatorData, bool fix )
		{
			base.Validate( simulatorData, fix );
			OnValidate( simulatorData.ResultInfoList );
		}

		protected void OnValidate( List<ResultInfo> validationResults )
		{
			// A command already in the Done state is not flagged, so a missing file is only
			// reported before the command has run.
			if( !File.Exists( _filename ) && ExecCommand.CommandState != CommandState.Done )
			{
				validationResults.Add( new ResultInfo( _resultLevel, string.Format( Properties.Resource.FileDoesNotExist + " ({0})", _filename ), ExecCommand ) );
			}
		}
	}
}
