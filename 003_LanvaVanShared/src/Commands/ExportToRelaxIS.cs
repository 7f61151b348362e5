/*
 * Exports impedance data as a tab-delimited text file with a metadata header, reusing the base
 * export command's filename, folder, file mode and data parameters. The constructor adds eleven
 * observer parameters, and each one backs a read-only string property tagged with the Metadata
 * category. When the base command starts, its WriteFile call dispatches to the override here. That
 * override uses reflection over the tagged properties to build the header, hands three data
 * columns to an ASCII signal writer, and merges the writer's result messages into this command's
 * list.
 */
using System.ComponentModel;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq;

namespace LanvaVan.Shared.Commands
{
  #region ExportToRelaxIS

  [Serializable]
  public class ExportToRelaxIS : ExportToZViewCommand
  {
    // CommandParams
    public new class RelaxISParameterNames : ExportToZViewCommand.ParameterNames
    {
      public const string Temperature = "Temperature";
      public const string DcVoltage = "DC Voltage";
      public const string DcCurrent = "DC Current";
      public const string AcVoltage = "AC Voltage";
      public const string Time = "Time";
      public const string Harmonic = "Harmonic";
      public const string Concentration = "Concentration";
      /// <summary>
      /// The parameter name has no number, but the matching property is FreeVariable1. The metadata
      /// line uses the parameter name, for example "Free Variable=3".
      /// </summary>
      public const string FreeVariable1 = "Free Variable";
      public const string FreeVariable2 = "Free Variable 2";
      public const string Area = "Area";
      public const string Thickness = "Thickness";
    }

    /// <summary>
    /// The base constructor runs first, so the base parameters and the result list already exist
    /// before these eleven are added.
    /// </summary>
    public ExportToRelaxIS()
    {
      // The chained assignment gives Name, ViewDataID and LocalizedText the same string.
      LocalizedText = ViewDataID = Name = "ExportToRelaxIS";
      // The first argument is the name used as the lookup key and written into the metadata line.
      // The second must equal the property name, because WriteFile matches parameters to
      // properties by PropertyName.
      CommandParameters13.Add(new CommandParameter("Temperature", "Temperature", new ParameterObject(), IParameterDirection.In, ParameterType.Observer));
      CommandParameters13.Add(new CommandParameter("DC Voltage", "DcVoltage", new ParameterObject(), IParameterDirection.In, ParameterType.Observer));
      CommandParameters13.Add(new CommandParameter("DC Current", "DcCurrent", new ParameterObject(), IParameterDirection.In, ParameterType.Observer));
      CommandParameters13.Add(new CommandParameter("AC Voltage", "AcVoltage", new ParameterObject(), IParameterDirection.In, ParameterType.Observer));
      CommandParameters13.Add(new CommandParameter("Time", "Time", new ParameterObject(), IParameterDirection.In, ParameterType.Observer));
      CommandParameters13.Add(new CommandParameter("Harmonic", "Harmonic", new ParameterObject(), IParameterDirection.In, ParameterType.Observer));
      CommandParameters13.Add(new CommandParameter("Concentration", "Concentration", new ParameterObject(), IParameterDirection.In, ParameterType.Observer));
      CommandParameters13.Add(new CommandParameter("Free Variable", "FreeVariable1", new ParameterObject(), IParameterDirection.In, ParameterType.Observer));
      CommandParameters13.Add(new CommandParameter("Free Variable 2", "FreeVariable2", new ParameterObject(), IParameterDirection.In, ParameterType.Observer));
      CommandParameters13.Add(new CommandParameter("Area", "Area", new ParameterObject(), IParameterDirection.In, ParameterType.Observer));
      CommandParameters13.Add(new CommandParameter("Thickness", "Thickness", new ParameterObject(), IParameterDirection.In, ParameterType.Observer));

      // SetParent is called again after the additions so the new parameters also get this command
      // as their parent.
      CommandParameters13.SetParent(this);
    }

    /// <summary>
    /// WriteFile's reflection filter looks for the Metadata category. A property without it is
    /// never written to the header, whatever its value.
    /// </summary>
    [Description("Temperature.")]
    [Category("Metadata")]
    public string Temperature
    {
      get { return CommandParameters13[RelaxISParameterNames.Temperature].ValueAsString; }
    }

    [Description("DC voltage.")]
    [Category("Metadata")]
    public string DcVoltage
    {
      get { return CommandParameters13[RelaxISParameterNames.DcVoltage].ValueAsString; }
    }

    [Description("DC current.")]
    [Category("Metadata")]
    public string DcCurrent
    {
      get { return CommandParameters13[RelaxISParameterNames.DcCurrent].ValueAsString; }
    }

    [Description("AC voltage.")]
    [Category("Metadata")]
    public string AcVoltage
    {
      get { return CommandParameters13[RelaxISParameterNames.AcVoltage].ValueAsString; }
    }

    [Description("Time.")]
    [Category("Metadata")]
    public string Time
    {
      get { return CommandParameters13[RelaxISParameterNames.Time].ValueAsString; }
    }

    [Description("Harmonic.")]
    [Category("Metadata")]
    public string Harmonic
    {
      get { return CommandParameters13[RelaxISParameterNames.Harmonic].ValueAsString; }
    }

    [Description("Concentration.")]
    [Category("Metadata")]
    public string Concentration
    {
      get { return CommandParameters13[RelaxISParameterNames.Concentration].ValueAsString; }
    }

    [Description("Free data.")]
    [Category("Metadata")]
    public string FreeVariable1
    {
      get { return CommandParameters13[RelaxISParameterNames.FreeVariable1].ValueAsString; }
    }

    [Description("Free data.")]
    [Category("Metadata")]
    public string FreeVariable2
    {
      get { return CommandParameters13[RelaxISParameterNames.FreeVariable2].ValueAsString; }
    }

    [Description("Area.")]
    [Category("Metadata")]
    public string Area
    {
      get { return CommandParameters13[RelaxISParameterNames.Area].ValueAsString; }
    }

    [Description("Thickness.")]
    [Category("Metadata")]
    public string Thickness
    {
      get { return CommandParameters13[RelaxISParameterNames.Thickness].ValueAsString; }
    }

    // ----------------------------------------------------------------
    // Members
    // ----------------------------------------------------------------
    protected override void WriteFile()
    {
      MathSignalAsciiWriter writer = new MathSignalAsciiWriter();
      writer.Filename = MathSignalAsciiWriter.Filepath(Foldername, Filename);
      // The three signals are frequency, real part and negated imaginary part, in the order of the
      // column header written below.
      writer.NumberOfSignals = 3;
      writer.Delimiter = DelimiterType.Tab;
      writer.WriteColumnHeaders = false;
      writer.FileMode = FileMode;

      // Writing metadata
      string metaDataString = "Nova RelaxIS Export" + Environment.NewLine;
      metaDataString += "BEGINMETADATA" + Environment.NewLine;

      // GetProperties returns the runtime type's public properties, inherited ones included.
      // Reflection does not guarantee their order, so the order of metadata lines follows whatever
      // it yields.
      var properties = GetType().GetProperties();
      foreach (var prop in properties)
      {
        // The attribute's constructor argument renders with surrounding quotes through ToString,
        // which is why the comparison uses a quoted literal. The base class's Data and
        // Configuration properties fail this test.
        var queryAttributesCategory = prop.CustomAttributes
          .FirstOrDefault(attr => attr.AttributeType == typeof(CategoryAttribute)
            && attr.ConstructorArguments.Count > 0
            && attr.ConstructorArguments[0].ToString().Equals(@"""Metadata"""));

        if (queryAttributesCategory != null)
        {
          CommandParameter parameter = CommandParameters13.CommandParameters<CommandParameter>()
            .FirstOrDefault(cmd => cmd.PropertyName == prop.Name);
          // A tagged property is written only when a parameter with the same PropertyName exists
          // and FindAllReferencingCommandParameters returns more than one entry for it; otherwise
          // its line is left out.
          if (parameter != null && CommandModel.FindAllReferencingCommandParameters(this, parameter).Count > 1)
          {
            // The line uses the parameter's name rather than the property name. For example,
            // DcVoltage holding 0.5 yields "DC Voltage=0.5".
            metaDataString += string.Format("{0}={1}{2}", parameter.Name, prop.GetValue(this), Environment.NewLine);
          }
        }
      }
      metaDataString += "ENDMETADATA" + Environment.NewLine;

      // Writing datapoints
      metaDataString += "BEGINDATA" + Environment.NewLine;
      metaDataString += "Frequency (Hz)" + "\t" + "Z' (Ω)" + "\t" + "Z\" (Ω)";

      writer.Remarks = metaDataString;
      writer.FooterRemarks = "ENDDATA";

      try
      {
        // OfType<double> keeps only elements boxed as double, so values of any other type, and
        // nulls, are dropped from that column.
        writer.CommandParameters13[writer.SignalNames[0]].Value = Frequency.OfType<double>().ToList();
        writer.CommandParameters13[writer.SignalNames[1]].Value = H_Real.OfType<double>().ToList();
        // The third column holds the negated imaginary part, so -12.5 is written as 12.5.
        writer.CommandParameters13[writer.SignalNames[2]].Value = H_Imaginary.OfType<double>().Select(h => (-1) * h).ToList();

        writer.Start();
      }
      catch (Exception ex)
      {
        // An exception from filling the columns or from Start becomes an Error entry instead of
        // propagating. The writer's own entries are still merged below.
        ResultInfo.Add(new ResultInfo(LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error, ex.Message, this));
      }
      // The writer's entries are re-sourced to this command and appended, both after success and
      // after a caught exception.
      writer.ResultInfo.ForEach(ri => ri.Source = this);
      ResultInfo.AddRange(writer.ResultInfo);
    }
  }

  #endregion
}
