/*
 * Runs an FFT over the InputY samples and publishes the spectrum as three output signals: the real
 * parts, the imaginary parts and a frequency axis in Hz. OnStart zero-pads InputY to a
 * power-of-two length and passes it to Fourier.FFT_ForwardNotInverted. When Normalized is set, the
 * result goes through FftNormalize. When ShowDC is false, bin 0 is dropped. The frequency axis is
 * built from the spacing of InputX. All inputs and outputs live in CommandParameters13 under the
 * ParameterNames keys, and the properties read and write through it. Empty or missing inputs make
 * OnStart return before any output is replaced, so earlier results stay in place.
 */
namespace LanvaVan.Maths.Commands.Filters
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;

  using LanvaVan.Maths.Fourier;
  using LanvaVan.Utils.Sequencer;
  using LanvaVan.Utils.Sequencer.Simulation;

  [Serializable]
  public class MathFft : LanvaVan.Utils.Sequencer.ExecCommandBase, IRerunableExecCommand
  {
    public MathFft()
    {
      this.Name = this.LocalizedText = this.ViewDataID = "MathFft";

      // The two inputs are only read by OnStart. InputY supplies the FFT samples, and InputX is
      // used only to derive the frequency step.
      this.CommandParameters13.Add(new CommandParameter("InputX", "InputX", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter("InputY", "InputY", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));

      // Only the frequency axis output carries a unit, "Hz". The two result-part outputs are
      // created without one.
      this.CommandParameters13.Add(
        new CommandParameter(
          ParameterNames.FftResultX, 
          ParameterNames.FftResultX, 
          new ParameterObject(new List<double>()), 
          IParameterDirection.Out, 
          "Hz", 
          ParameterType.Signal));

      this.CommandParameters13.Add(
        new CommandParameter(
          ParameterNames.FftResultYReal, 
          ParameterNames.FftResultYReal, 
          new ParameterObject(new List<double>()), 
          IParameterDirection.Out, 
          ParameterType.Signal));

      this.CommandParameters13.Add(
        new CommandParameter(
          ParameterNames.FftResultYImaginary, 
          ParameterNames.FftResultYImaginary, 
          new ParameterObject(new List<double>()), 
          IParameterDirection.Out, 
          ParameterType.Signal));

      this.CommandParameters13.SetParent(this);
      
      // By default the DC bin is included and the spectrum is normalized.
      this.ShowDC = true;
      this.Normalized = true;            
    }

    public IList<double> InputX
    {
      get
      {
        // The "as" cast yields null when the stored value is not an IList<double>. OnStart treats
        // that the same as an empty input.
        return this.CommandParameters13["InputX"].Value as IList<double>;
      }

      set
      {
        this.CommandParameters13["InputX"].Value = value;
      }
    }

    public IList<double> InputY
    {
      get
      {
        return this.CommandParameters13["InputY"].Value as IList<double>;
      }

      set
      {
        this.CommandParameters13["InputY"].Value = value;
      }
    }
    
    public IList<double> FftResultX
    {
      get
      {
        return this.CommandParameters13[ParameterNames.FftResultX].Value as IList<double>;
      }

      private set
      {
        this.CommandParameters13[ParameterNames.FftResultX].Value = value;
      }
    }
    
    public IList<double> FftResultYReal
    {
      get
      {
        return this.CommandParameters13[ParameterNames.FftResultYReal].Value as IList<double>;
      }

      private set
      {
        this.CommandParameters13[ParameterNames.FftResultYReal].Value = value;
      }
    }
    
    public IList<double> FftResultYImaginary
    {
      get
      {
        return this.CommandParameters13[ParameterNames.FftResultYImaginary].Value as IList<double>;
      }

      private set
      {
        this.CommandParameters13[ParameterNames.FftResultYImaginary].Value = value;
      }
    }

    public bool ShowDC { get; set; }

    public bool Normalized { get; set; }

    protected override void OnStart(object[] args)
    {            
      base.OnStart(args);

      // Returning here leaves the three output parameters holding whatever they held before.
      if (this.InputX == null || this.InputX.Count == 0 || this.InputY == null || this.InputY.Count == 0)
      {
        return;
      }

      // Determine FFT length that is power of two.
      int length = 2;
      // The length starts at 2 and doubles until it reaches InputY.Count. For example, 5 samples
      // give 2, 4, 8 and the length is 8, while 1 sample still gives 2 because the loop body never
      // runs.
      for (; length < this.InputY.Count; length = length * 2) 
      {
      }

      double[] values = new double[length];
      // Positions past the end of InputY are filled with 0.0. With 5 samples and length 8,
      // values[5] to values[7] are zero.
      for (int i = 0; i < values.Length; i++)
      {
        if (i < this.InputY.Count)
        {
          values[i] = this.InputY[i];
        }
        else
        {
          values[i] = 0.0;
        }
      }

      Complex[] xResult = Fourier.FFT_ForwardNotInverted(values).ToArray();

      if (this.Normalized)
      {
        // FftNormalize is built with the result length, which equals the padded length.
        xResult = new FftNormalize(xResult.Length).Values(xResult).ToArray();
      }

      // This index selects whether bin 0 is copied. The same index is used below, so the X axis
      // stays aligned with the bins that were kept.
      int dcFrom = this.ShowDC ? 0 : 1;

      var fftResultYReal = new List<double>();
      var fftResultYImaginary = new List<double>();

      for (int i = dcFrom; i < xResult.Length; i++)
      {
        fftResultYReal.Add(xResult[i].Real);
        fftResultYImaginary.Add(xResult[i].Imaginary);
      }

      // This is the frequency step per bin: the number of InputX intervals divided by the InputX
      // span, then divided by the padded length. Ten InputX points from 0 to 0.9 give 9 / 0.9 =
      // 10, and with length 16 the step is 0.625.
      double samplingFrequency = (this.InputX.Count - 1) / (this.InputX.Max() - this.InputX.Min()) / length;

      var fftResultX = new List<double>();

      // Each bin keeps its own index even when DC is skipped, so with ShowDC false the first X
      // value is 1 * step, not 0.
      for (int i = dcFrom; i < xResult.Length; i++)
      {
        fftResultX.Add(i * samplingFrequency);
      }

      // Fresh lists are assigned on every successful run rather than modifying the previous ones.
      this.FftResultX = fftResultX;
      this.FftResultYReal = fftResultYReal;
      this.FftResultYImaginary = fftResultYImaginary;
    }

    public override EnumCommandType Type 
    {
      get 
      {
        return EnumCommandType.Math;
      }
    }

    /// <summary>
    /// These constants give the keys under which the parameters are stored in CommandParameters13.
    /// </summary>
    public class ParameterNames
    {
      public const string InputX = "InputX";
      public const string InputY = "InputY";
      public const string FftResultX = "FftResultX";
      public const string FftResultYReal = "FftResultYReal";
      public const string FftResultYImaginary = "FftResultYImaginary";
    }
  }
}
