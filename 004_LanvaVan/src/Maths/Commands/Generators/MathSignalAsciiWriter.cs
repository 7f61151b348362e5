/*
 * Writes the signals linked to a sequencer command into a delimited text file, with optional
 * remark lines, a column-header line and footer remarks. Settings live in CommandParameters13; the
 * column count rebuilds the dynamic "Column n" input parameters and the parallel _signalNames
 * list. OnStart gathers each column's values and header text, resolves the target path from
 * Foldername, Filename and the file mode, then hands everything to
 * SignalGenerator.WriteSignalListToAsciiFile. The resolved path is exposed as the CreatedFilename
 * result. MathSignalAsciiWriterSimulator checks links and the target path before a run.
 * AsciiFileModeTypeConverter supplies localized names for the file-mode setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using LanvaVan.Maths.Generators;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using Resource = LanvaVan.Properties.Resource;

namespace LanvaVan.Maths.Commands.Generators
{
	/// <summary>
	/// Adds the localized resource texts as display names for each file mode; Dictionary.Add throws
	/// if two of these texts are equal or already present in the base dictionary.
	/// </summary>
	public class AsciiFileModeTypeConverter : EnumTypeConverter<AsciiFileMode>
	{
		protected override Dictionary<string, AsciiFileMode> GetDictionary()
		{
			Dictionary<string, AsciiFileMode> dictionary = base.GetDictionary();
			dictionary.Add( Properties.Resource.AsciiFileMode_Overwrite, AsciiFileMode.Overwrite );
			dictionary.Add( Properties.Resource.AsciiFileMode_Append, AsciiFileMode.Append );
			dictionary.Add( Properties.Resource.AsciiFileMode_Unique, AsciiFileMode.Unique );
			return dictionary;
		}
	}

	[Serializable]
	[MainParameter( MathSignalAsciiWriter.ParameterNames.Filename )]
	public class MathSignalAsciiWriter : ExecCommandBase, IResultInfoSupport
	{
		public class ParameterNames
		{
			public const string Filename = "Filename";
			public const string Foldername = "Foldername";
			public const string CreatedFilename = "CreatedFilename";
			public const string NumberOfSignals = "NumberOfSignals";
			public const string Delimiter = "Delimiter";
			public const string DecimalSeparator = "DecimalSeparator";
			public const string FileMode = "FileMode";
			public const string Remarks = "Remarks";
			public const string WriteColumnHeaders = "WriteColumnHeaders";
		}

		protected List<string> _signalNames;

		public MathSignalAsciiWriter()
		{
			Name = "MathSignalAsciiWriter";
			ViewDataID = Name;
			CommandParameters13.Add( new CommandParameter( ParameterNames.Filename, ParameterNames.Filename,
				new ParameterObject( "" ), IParameterDirection.In, ParameterType.None ) );
			CommandParameters13.Add( new CommandParameter( ParameterNames.Foldername, ParameterNames.Foldername,
				new ParameterObject(""), IParameterDirection.In, ParameterType.None ) );
			// The literal "Filename" acts as the unset marker: OnStart and the simulator treat a
			// path equal to it as not specified.
			CommandParameters13.Add( new CommandParameter( ParameterNames.CreatedFilename, ParameterNames.CreatedFilename,
				new ParameterObject( "Filename" ), IParameterDirection.Out, ParameterType.Result ) );
			CommandParameters13.Add( new CommandParameter( ParameterNames.NumberOfSignals, ParameterNames.NumberOfSignals,
				new ParameterObject( 0 ),
				IParameterDirection.In, ParameterType.None ) );
			CommandParameters13.Add( new CommandParameter( ParameterNames.Delimiter, ParameterNames.Delimiter,
				new ParameterObject( DelimiterType.Tab ),
				IParameterDirection.In, ParameterType.None ) );
			CommandParameters13.Add( new CommandParameter( ParameterNames.DecimalSeparator, ParameterNames.DecimalSeparator,
				new ParameterObject( DecimalSeparator.Dot ),
				IParameterDirection.In, ParameterType.None ) );
			CommandParameters13.Add( new CommandParameter( ParameterNames.Remarks, ParameterNames.Remarks,
				new ParameterObject( "" ), IParameterDirection.InOut, ParameterType.Signal ) );
			CommandParameters13.Add( new CommandParameter( ParameterNames.FileMode, ParameterNames.FileMode,
				new ParameterObject( AsciiFileMode.Overwrite ), IParameterDirection.In, ParameterType.None ) );
			CommandParameters13.Add( new CommandParameter( ParameterNames.WriteColumnHeaders, ParameterNames.WriteColumnHeaders,
				new ParameterObject( true ), IParameterDirection.In, ParameterType.None ) );
			CommandParameters13.SetParent( this );

			_signalNames = new List<string>();
			// The stored count is 0 here, so this creates "Column 1" and "Column 2"; values below
			// 2 would be ignored by the setter.
			NumberOfSignals = 2;
		}

		public List<string> SignalNames
		{
			get { return _signalNames; }
			set { _signalNames = value; }
		}

		protected override void OnStart( object[] args )
		{
			char delimiter = MathSignalAsciiReader.DelimiterTypeToCharacter( Delimiter );
			IFormatProvider format = MathSignalAsciiReader.DecimalSeparatorToFormatProvider( DecimalSeparator );
			var data = new List<IList>();
			var columnHeadersString = string.Empty;

			for( int i = 0; i < NumberOfSignals; i++ )
			{
				// The header text defaults to the parameter's own text; when the parameter has a
				// parent, the text of the first referencing parameter with direction Out is used
				// instead.
				ICommandParameter command = CommandParameters13[_signalNames[i]];
				string columnName = command.Text;
				if( command.Parent != null )
				{
					foreach( var link in CommandModel.FindAllReferencingCommandParameters( command.Parent, command ) )
					{
						if( link.Direction == IParameterDirection.Out )
						{
							columnName = link.Text;
							break;
						}
					}
				}
				// A value that is not a list is wrapped in a one-element list, so a scalar input
				// is written as a single-row column.
				var list = command.Parameter.Value as IList;

				if( list == null )
				{
					list = new List<object>();
					var value = command.Parameter.Value;
					list.Add( value );
				}
				if( list != null )
				{
					// The delimiter goes before every name except the first, and a unit is added
					// in parentheses; for example, "Time" with unit "s" and "Force" with no unit,
					// tab-delimited, give "Time (s)\tForce".
					if( i > 0 )
						columnHeadersString += delimiter.ToString();
					if( string.IsNullOrEmpty( command.Unit ) )
						columnHeadersString += columnName;
					else
						columnHeadersString += string.Format( "{0} ({1})", columnName, command.Unit );
				}
				data.Add( list );
			}

			// Header lines are ordered: Remarks first, then the column-header line when
			// WriteColumnHeaders is on.
			var remarks = new List<string>();
			if( !string.IsNullOrEmpty( Remarks ) )
			{
				remarks.AddRange( new[] { Remarks } );
			}
			var footerRemarks = new List<string>();
			if( !string.IsNullOrEmpty( FooterRemarks ) )
			{
				footerRemarks.AddRange( new[] { FooterRemarks } );
			}
			if( WriteColumnHeaders )
				remarks.Add( columnHeadersString );

			bool appendData = false;
			// Overwrite and Append both use the plain resolved path and differ only in appendData;
			// Unique replaces the path with the result of CreateUniqueFileName.
			CreatedFilename = Filepath( Foldername, Filename );
			if( FileMode == AsciiFileMode.Append )
			{
				appendData = true;
			}
			else if( FileMode == AsciiFileMode.Unique )
			{
				CreatedFilename = FilePath.CreateUniqueFileName( Filepath( Foldername, Filename ) );
			}

			// An empty path or the unset marker records an error and skips writing, but
			// base.OnStart still runs.
			if( string.IsNullOrEmpty( CreatedFilename ) || CreatedFilename.Equals( "Filename" ) )
			{
				ResultInfo.Add( new ResultInfo( LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error, Resource.FileNotSpecified, this ) );
			}
			else
			{
				SignalGenerator.WriteSignalListToAsciiFile( CreatedFilename, remarks, delimiter, data, format, appendData, footerRemarks );
			}
			base.OnStart( args );
		}

		[Description( "File name" )]
		[Category( "Configuration" )]
		[Editor( typeof(FileAsciiSelectOutputEditor), typeof(UITypeEditor) )]
		public string Filename
		{
			get { return CommandParameters13[ParameterNames.Filename].Parameter.ValueAsString; }
			set
			{
				CommandParameters13[ParameterNames.Filename].Parameter.ValueAsString = value;
			}
		}

		/// <summary>
		/// Combines folder and file only when the file is a relative name and the folder is a
		/// rooted path. For example, "C:\data" with "out.txt" gives "C:\data\out.txt". In every
		/// other case the file is returned unchanged, for example a relative folder "data" with
		/// "out.txt" gives "out.txt", and an empty or null file is returned as is.
		/// </summary>
		public static string Filepath( string folder, string file )
		{
			if( string.IsNullOrEmpty( file ) )
				return file;

			if( Path.IsPathRooted( file ) )
				return file;

			if( string.IsNullOrEmpty( folder ) )
				return file;

			if( !Path.IsPathRooted( folder ) )
				return file;

			string fullFilePath = Path.Combine( folder, file );

			return fullFilePath;
		}


		[Description( "Folder" )]
		[Category( "Configuration" )]
		[Editor( typeof( FileAsciiSelectOutputEditor ), typeof( UITypeEditor ) )]
		public string Foldername
		{
			get { return CommandParameters13[ParameterNames.Foldername].Parameter.ValueAsString; }
			set
			{
				CommandParameters13[ParameterNames.Foldername].Parameter.ValueAsString = value;
			}
		}

		[Description( "Created file name" )]
		[Category( "Result" )]
		public string CreatedFilename
		{
			get { return CommandParameters13[ParameterNames.CreatedFilename].Parameter.ValueAsString; }
			private set { CommandParameters13[ParameterNames.CreatedFilename].Parameter.ValueAsString = value; }
		}

		[Description( "File mode" )]
		[Category( "Configuration" )]
		public AsciiFileMode FileMode
		{
			get { return (AsciiFileMode)CommandParameters13[ParameterNames.FileMode].Parameter.Value; }
			set { CommandParameters13[ParameterNames.FileMode].Parameter.Value = value; }
		}

		[Description( "Whether column headers should be written to the file or not." )]
		[Category( "Configuration" )]
		[TypeConverter( typeof(BooleanTypeConverter) )]
		public bool WriteColumnHeaders
		{
			// Reads and writes the command parameter's own value rather than going through
			// Parameter, unlike most other settings here.
			get { return CommandParameters13[ParameterNames.WriteColumnHeaders].ValueAsBoolean; }
			set { CommandParameters13[ParameterNames.WriteColumnHeaders].Value = value; }
		}

        [Editor(typeof(RemarksEditor), typeof(UITypeEditor)), TypeConverter(typeof(RemarksTypeConverter))]
        public string Remarks
        {
            get { return CommandParameters13[ParameterNames.Remarks].ValueAsString; }
            set { CommandParameters13[ParameterNames.Remarks].Value = value; }
        }

		[Editor( typeof( RemarksEditor ), typeof( UITypeEditor ) ), TypeConverter( typeof( RemarksTypeConverter ) )]
		public string FooterRemarks
		{
			// A plain auto-property that is not stored in CommandParameters13, so it is not among
			// the command's parameters and cannot be linked.
			get;
			set;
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

		[Description( "Number of columns" )]
		[Category( "Data" )]
		public int NumberOfSignals
		{
			get { return (int)CommandParameters13[ParameterNames.NumberOfSignals].Parameter.Value; }
			set
			{
				// Values below 2 are ignored, so the writer always keeps at least two columns; the
				// stored value is set after SetNrOfSignals because that method reads the old count
				// from it.
				if( value < 2 )
					return;
				SetNrOfSignals( value );

				// needs to be set after deletion and adding of dynamic variables
				CommandParameters13[ParameterNames.NumberOfSignals].Parameter.Value = value;
			}
		}

		private void SetNrOfSignals( int newCount )
		{
			int oldCount = NumberOfSignals;
			CommandParameters13 newArray = CommandParameters13.RemoveDynamic( this );

			// Alle signalnamen en -waarden verwijderen
			while( oldCount > newCount )
			{
				// Removal starts at the end and keeps _signalNames and the dynamic parameters
				// aligned: going from 4 to 2 removes index 3, then index 2.
				newArray.RemoveAt( oldCount - 1 );
				_signalNames.RemoveAt( oldCount - 1 );
				--oldCount;
			}
			// Alle signalwaarden en signalnamen toevoegen

			while( oldCount < newCount )
			{
				_signalNames.Add( string.Format( "Column {0}", oldCount + 1 ) );
				// Columns are inputs, and CopyUnitWhenLinking is set because OnStart writes each
				// parameter's Unit into the header.
				newArray.Add( new CommandParameter( _signalNames.Last(), string.Empty,
					new ParameterObject( new List<double>() ), IParameterDirection.In, ParameterType.Signal ) { CopyUnitWhenLinking = true } );
				++oldCount;
			}
			CommandParameters13.AddDynamic( this, newArray );
		}

		public override EnumCommandType Type
		{
			get { return EnumCommandType.Math; }
		}

		public override SimulatorBase GetSimulator()
		{
			// The path is resolved once, when the simulator is created, so later changes to
			// Foldername or Filename need a new simulator.
			return new MathSignalAsciiWriterSimulator( this, Filepath( Foldername, Filename ) );
		}

		#region IResultInfoSupport Members

		List<ResultInfo> _resultInfo = new List<ResultInfo>();

		public List<ResultInfo> ResultInfo
		{
			get { return _resultInfo; }
		}

		#endregion

		#region Serializing

		[OnDeserialized]
		private void OnDeserialized( StreamingContext context )
		{
			// Deserialization runs neither the constructor nor field initializers, so a stream
			// with no value for this field would leave it null.
			if( _resultInfo == null )
				_resultInfo = new List<ResultInfo>();
			// Parameters missing from the deserialized collection are added here, because
			// constructor code such as SetParent does not run.
			if( !CommandParameters13.Contains( ParameterNames.Foldername ) )
			{
				CommandParameters13.Add( new CommandParameter( ParameterNames.Foldername, ParameterNames.Foldername,
					new ParameterObject( AsciiFileMode.Overwrite ), IParameterDirection.In, ParameterType.None ) );
				// set property only after adding parameter to CommandParameters13
				Foldername = "";
				// add us as parent
				CommandParameters13[ParameterNames.Foldername].Parent = this;
			}

			if( !CommandParameters13.Contains( ParameterNames.Remarks ) )
			{
				CommandParameters13.Add( new CommandParameter( ParameterNames.Remarks, ParameterNames.Remarks,
					new ParameterObject( "" ), IParameterDirection.InOut, ParameterType.Signal ) );
				// set property only after adding parameter to CommandParameters13
				Remarks = "";
				// add us as parent
				CommandParameters13[ParameterNames.Remarks].Parent = this;
			}
		}

		#endregion
	}

	public class MathSignalAsciiWriterSimulator : SimulatorBase
	{
		private readonly string _filename;

		public MathSignalAsciiWriterSimulator( IExecCommand command, string filename )
			: base( command )
		{
			_filename = filename;
		}

		public override void Validate( SimulatedData simulatorData, bool fix )
		{
			// Each column must be linked, and the message uses the 1-based column number; this
			// runs before the base validation and the path checks.
			for( int i = 0; i < MathSignalAsciiWriterCommand.NumberOfSignals; i++ )
			{
				simulatorData.ResultInfoList.AddRange(
					ValidateCommandParameterIsLinked( ExecCommand.CommandParameters13[MathSignalAsciiWriterCommand.SignalNames[i]],
						string.Format( Resource.ColumnNotLinked, i + 1 ), fix ) );
			}
			base.Validate( simulatorData, fix );
			OnValidate( simulatorData.ResultInfoList );
		}

		protected void OnValidate( List<ResultInfo> validationResults )
		{
			// The checks below stop at the first problem found, so at most one path message is
			// added per validation.
			if( string.IsNullOrEmpty( _filename ) || _filename.Equals( "Filename" ) )
			{
				validationResults.Add( new ResultInfo( ResultInfo.ResultLevel.Warning, Resource.FileNotSpecified, ExecCommand ) );
				return;
			}

			// A relative name passes only if it contains just letters, digits and hyphens, for
			// example "run-01"; any rooted path passes this check.
			if( !Regex.IsMatch( _filename, "^[a-zA-Z0-9-]*$" ) && !Path.IsPathRooted( _filename ) )
			{
				validationResults.Add(
					new ResultInfo( ResultInfo.ResultLevel.Warning, Properties.Resource.ValidationString_InvalidFilename, ExecCommand ) );
				return;
			}

			// An existing file only gives a warning in Overwrite mode; Append and Unique modes
			// skip this message.
			if( File.Exists( _filename ) && MathSignalAsciiWriterCommand.FileMode == AsciiFileMode.Overwrite )
			{
				validationResults.Add( new ResultInfo( ResultInfo.ResultLevel.Warning, string.Format( Resource.FileExistsWillBeOverwritten, _filename ), ExecCommand ) );
				return;
			}
			try
			{
				// GetFullPath resolves a relative name against the current directory; a path it
				// cannot parse throws, and the exception is turned into an Error result below
				// instead of escaping.
				if( !Directory.Exists( Path.GetDirectoryName( Path.GetFullPath( _filename ) ) ) )
				{
					validationResults.Add(
						new ResultInfo( ResultInfo.ResultLevel.Error, Properties.Resource.ValidationString_InvalidDirectory, ExecCommand ) );
				}
			}
			catch( ArgumentException exception )
			{
				validationResults.Add( new ResultInfo( ResultInfo.ResultLevel.Error, exception.Message, ExecCommand ) );
			}
			catch( NotSupportedException exception )
			{
				validationResults.Add( new ResultInfo( ResultInfo.ResultLevel.Error, exception.Message, ExecCommand ) );
			}
		}

		private MathSignalAsciiWriter MathSignalAsciiWriterCommand
			{
			// The cast assumes the simulator was created for a MathSignalAsciiWriter, as
			// GetSimulator does.
			get { return (MathSignalAsciiWriter)ExecCommand; }
		}
	}
}
