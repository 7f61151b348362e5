/*
 * Writes a sequence of frequencies and the matching real and imaginary impedance values to a
 * space-delimited text file that starts with a fixed Z60W header block. Configuration lives in
 * named command parameters that the properties read and write. Starting the command calls the
 * virtual WriteFile, which subclasses override to write other layouts. Exceptions raised while
 * filling or running the ASCII writer, plus the writer's own messages, are collected in the
 * ResultInfo list. The deserialization hook recreates that list and adds the FileMode and
 * Foldername parameters when stored data lacks them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Runtime.Serialization;

namespace LanvaVan.Shared.Commands
{
  #region ExportToZViewCommand

  /// <summary>
  /// Export a sequence of frequencies (and corresponding H data) to a file writable and readable for ZView2.
  /// </summary>
  [Serializable]
  public class ExportToZViewCommand : ExecCommandBase, IResultInfoSupport
  {
    // CommandParams
    public new class ParameterNames
    {
      public const string Filename = "Filename";
      public const string Foldername = "Foldername";
      public const string Frequency = "Frequency";
      public const string H_Real = "H_Real";
      public const string H_Imaginary = "H_Imaginary";
      public const string FileMode = "FileMode";
    }

    public ExportToZViewCommand()
    {
      // The list is created first, so ResultInfo is not null after construction. OnDeserialized
      // handles the case where it comes back null.
      _resultInfo = new List<ResultInfo>();

      LocalizedText = ViewDataID = Name = "ExportToZViewCommand";
      // Filename and Foldername default to empty strings, and FileMode defaults to Overwrite.
      CommandParameters13.Add(new CommandParameter(ParameterNames.Filename, ParameterNames.Filename, new ParameterObject(string.Empty), IParameterDirection.In, ParameterType.Value));
      CommandParameters13.Add(new CommandParameter(ParameterNames.Foldername, ParameterNames.Foldername, new ParameterObject(string.Empty), IParameterDirection.In, ParameterType.Value));
      // The data inputs start as empty lists. With no frequencies, WriteFile fails at Min and
      // records an error instead of writing rows.
      CommandParameters13.Add(new CommandParameter(ParameterNames.Frequency, ParameterNames.Frequency, new ParameterObject(new List<double>()), IParameterDirection.In, "Hz", ParameterType.Observer));
      CommandParameters13.Add(new CommandParameter(ParameterNames.H_Real, ParameterNames.H_Real, new ParameterObject(new List<double>()), IParameterDirection.In, Symbols.Ohm, ParameterType.Observer));
      CommandParameters13.Add(new CommandParameter(ParameterNames.H_Imaginary, ParameterNames.H_Imaginary, new ParameterObject(new List<double>()), IParameterDirection.In, Symbols.Ohm, ParameterType.Observer));
      CommandParameters13.Add(new CommandParameter(ParameterNames.FileMode, ParameterNames.FileMode, new ParameterObject(AsciiFileMode.Overwrite), IParameterDirection.In, ParameterType.Value));
      
      // SetParent runs after all the additions so each parameter gets this command as its parent.
      CommandParameters13.SetParent(this);
    }

    [Description("Filename of the export.")]
    [Category("Configuration")]
    [Editor(typeof(FileSelectOutputEditor), typeof(UITypeEditor))]
    public string Filename
    {
      get { return CommandParameters13[ParameterNames.Filename].Parameter.ValueAsString; }
      set { CommandParameters13[ParameterNames.Filename].Parameter.ValueAsString = value; }
    }

    [Description("Folder of the export.")]
    [Category("Configuration")]
    [Editor(typeof(FileSelectOutputEditor), typeof(UITypeEditor))]
    public string Foldername
    {
      get { return CommandParameters13[ParameterNames.Foldername].Parameter.ValueAsString; }
      set { CommandParameters13[ParameterNames.Foldername].Parameter.ValueAsString = value; }
    }

    [Description("The frequencies to write.")]
    [Category("Data")]
    public IEnumerable Frequency
    {
      // The value is returned through "as IEnumerable". If the stored value is not enumerable,
      // this gives null, and the later OfType call throws inside WriteFile's try block.
      get { return CommandParameters13[ParameterNames.Frequency].Parameter.Value as IEnumerable; }
      set { CommandParameters13[ParameterNames.Frequency].Parameter.Value = value; }
    }

    [Description("The real impedance to write.")]
    [Category("Data")]
    public IEnumerable H_Real
    {
      get { return CommandParameters13[ParameterNames.H_Real].Value as IEnumerable; }
      set { CommandParameters13[ParameterNames.H_Real].Value = value; }
    }

    [Description("The imaginary impedance to write.")]
    [Category("Data")]
    public IEnumerable H_Imaginary
    {
      get { return CommandParameters13[ParameterNames.H_Imaginary].Value as IEnumerable; }
      set { CommandParameters13[ParameterNames.H_Imaginary].Value = value; }
    }

    [Description("File mode")]
    [Category("Configuration")]
    public AsciiFileMode FileMode
    {
      // The direct cast throws if the stored value is not an AsciiFileMode.
      get { return (AsciiFileMode) CommandParameters13[ParameterNames.FileMode].Parameter.Value; }
      set { CommandParameters13[ParameterNames.FileMode].Parameter.Value = value; }
    }

    #region IExecCommand Members

    public override EnumCommandType Type
    {
      get { return EnumCommandType.Generator; }
    }

    protected override void OnStart(object[] args)
    {
      // The base start logic runs before the file is written. Because WriteFile is virtual, a
      // subclass override replaces the whole file layout.
      base.OnStart(args);
      WriteFile();
    }
    #endregion

    // ----------------------------------------------------------------
    // Members
    // ----------------------------------------------------------------
    
    protected virtual void WriteFile()
    {
      // The file has nine columns with no column headers; all header text comes from Remarks.
      MathSignalAsciiWriter writer = new MathSignalAsciiWriter
                                       {
                                         Filename = MathSignalAsciiWriter.Filepath(Foldername, Filename),
                                         NumberOfSignals = 9,
                                         Delimiter = DelimiterType.Space,
                                         WriteColumnHeaders = false,
                                         FileMode = FileMode
                                       };
      try
      {
        // This count of double elements sizes both the zero column and the count line in the
        // header.
        int numFrequencies = Frequency.OfType<double>().Count();
        // One list of zeros, for example 40 zeros for 40 frequencies, is assigned to all six
        // unused columns, so they share the same instance.
        List<double> allZeroList = new List<double>(new double[numFrequencies]);

        // The header consists of a quoted version line, seven empty quoted lines, a line with the
        // frequency range, the point count, and a quoted column-title line.
        writer.Remarks = @"""Z60W Data File: Version 1.1""" + Environment.NewLine +
                         @"""""" + Environment.NewLine +
                         @"""""" + Environment.NewLine +
                         @"""""" + Environment.NewLine +
                         @"""""" + Environment.NewLine +
                         @"""""" + Environment.NewLine +
                         @"""""" + Environment.NewLine +
                         @"""""" + Environment.NewLine +
                         string.Format(System.Globalization.CultureInfo.InvariantCulture, "0,2,0,1,{0},{1}", Frequency.OfType<double>().Min(), Frequency.OfType<double>().Max()) + Environment.NewLine +
                         numFrequencies +
                         Environment.NewLine +
                         @"""  Freq (Hz)    Ampl     Bias   Time(Sec)   Z'(a)    Z''(b)    GD   Err   Range""";

        // Column 0 holds the frequencies, column 4 the real part, and column 5 the negated
        // imaginary part. Columns 1–3 and 6–8 hold zeros.
        writer.CommandParameters13[writer.SignalNames[0]].Value = Frequency.OfType<double>().ToList();
        writer.CommandParameters13[writer.SignalNames[1]].Value = allZeroList; 
        writer.CommandParameters13[writer.SignalNames[2]].Value = allZeroList; 
        writer.CommandParameters13[writer.SignalNames[3]].Value = allZeroList; 
        writer.CommandParameters13[writer.SignalNames[4]].Value = H_Real.OfType<double>().ToList();
        // The imaginary part is negated, so -3.2 is written as 3.2.
        writer.CommandParameters13[writer.SignalNames[5]].Value = H_Imaginary.OfType<double>().Select(h => (-1) * h).ToList();
        writer.CommandParameters13[writer.SignalNames[6]].Value = allZeroList;
        writer.CommandParameters13[writer.SignalNames[7]].Value = allZeroList;
        writer.CommandParameters13[writer.SignalNames[8]].Value = allZeroList;

        writer.Start();
      }
      catch (Exception ex)
      {
        // A failure while filling the columns or writing becomes an Error entry tagged with this
        // command, and the exception does not propagate.
        ResultInfo.Add(new ResultInfo(LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error, ex.Message, this));
      }
      // The writer's messages are re-sourced to this command and appended whether or not an
      // exception was caught.
      writer.ResultInfo.ForEach(ri => ri.Source = this);
      ResultInfo.AddRange(writer.ResultInfo);      
    }

    #region Simulation

    public override SimulatorBase GetSimulator()
    {
      // The simulator is built around this command instance.
      return new ExportToZViewSimulator(this);
    }
    #endregion

    #region IResultInfoSupport Members

    /// <summary>
    /// Each call returns the same list instance, and WriteFile and subclasses append to it
    /// directly.
    /// </summary>
    public List<ResultInfo> ResultInfo
    {
      get { return _resultInfo; }
    }
    private List<ResultInfo> _resultInfo;
    #endregion

    #region ISerializable Member
    [OnDeserialized]
    void OnDeserialized(StreamingContext context)
    {
      // If the list field comes back null after deserialization, a new empty list replaces it.
      if (_resultInfo == null)
        _resultInfo = new System.Collections.Generic.List<LanvaVan.Utils.Sequencer.ResultInfo>();
      // A stored command without FileMode gets the parameter added with the Overwrite default, the
      // same as the constructor.
      if (!CommandParameters13.Contains(ParameterNames.FileMode))
        CommandParameters13.Add(new CommandParameter(ParameterNames.FileMode, ParameterNames.FileMode, new ParameterObject(AsciiFileMode.Overwrite), IParameterDirection.In, ParameterType.Value));

      if (!CommandParameters13.Contains(ParameterNames.Foldername))
      {
        // The setter on the next line replaces this initial value with an empty string, matching
        // the constructor's default for the folder.
        CommandParameters13.Add(new CommandParameter(ParameterNames.Foldername, ParameterNames.Foldername, new ParameterObject(AsciiFileMode.Overwrite), IParameterDirection.In, ParameterType.Value));
        Foldername = "";
        CommandParameters13[ParameterNames.Foldername].Parent = this;
      }

      // The parent is set on every deserialization, whether FileMode was just added or loaded from
      // stored data.
      CommandParameters13[ParameterNames.FileMode].Parent = this;
    }
    #endregion
  }
  #endregion
}
