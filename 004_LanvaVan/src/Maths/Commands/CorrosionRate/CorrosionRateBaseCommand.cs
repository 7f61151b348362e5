/*
 * Base for a corrosion-rate analysis command. It takes two input signals (InputX and InputY) and
 * configuration values, places two anodic and two cathodic marker points on the curve, and
 * publishes the observed zero crossing, an index range and the derived corrosion values as command
 * parameters. Every value lives in CommandParameters13 under a key from ParameterNames, and the
 * properties are typed views over those entries. OnStart first rebuilds SelectedPoints from the
 * dynamic "X n"/"Y n" parameters, then finds the zero crossing and sorts the points to either side
 * of it. For this to work, those parameters must exist first, through AddXandYParameters,
 * UpdateXandYCommandParameters or the deserialization hook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using LanvaVan.Graphics;
using LanvaVan.Graphics.Settings;
using LanvaVan.Maths.Commands.Fit;
using LanvaVan.Overall;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;

namespace LanvaVan.Maths.Commands.CorrosionRate
{
	[Serializable]
	public abstract class CorrosionRateBaseCommand : ExecCommandBase, IRerunableExecCommand, IEditable
	{
		#region ParameterNames

		/// <summary>
		/// Lookup keys for CommandParameters13. A constant's value can differ from its own name, as
		/// IndexBegin maps to "BeginIndex", so always pass the constant and not a typed string.
		/// </summary>
		public class ParameterNames
		{
			public const string InputX = "InputX";
			public const string InputY = "InputY";
			public const string SurfaceArea = "SurfaceArea";
			public const string IndexBegin = "BeginIndex";
			public const string IndexEnd = "EndIndex";
			public const string EquivalentWeight = "EquivalentWeight";
			public const string Density = "Density";
			public const string NrOfSignificants = "NrOfSignificants";
			public const string SelectedPointX = "X";
			public const string SelectedPointY = "Y";
			public const string PCathodic1 = "PCathodic1";
			public const string PCathodic2 = "PCathodic2";
			public const string PAnodic1 = "PAnodic1";
			public const string PAnodic2 = "PAnodic2";
			public const string UserDefinedPoints = "UserDefinedPoints";
			public const string FitFunction = "FitFunction";
			public const string SlopeCrossing = "SlopeCrossing";
			public const string ECorrosionObs = "ECorrosionObs";
			public const string PolarizationResistance = "PolarizationResistance";
			public const string I_Corrosion = "I_Corrosion";
			public const string iCorrosion = "iCorrosion";
			public const string CorrosionRate = "CorrosionRate";
			public const string NumberOfIterations = "NumberOfIterations";
			/// <summary>
			/// A static field rather than a const, because its value is built from Symbols at run
			/// time.
			/// </summary>
			public static string ChiSquare = Symbols.Chi + Symbols.Power2;
		}

		#endregion

		/// <summary>
		/// Points picked in the editor. OnStart rebuilds this list from the "X n"/"Y n" parameters
		/// before using it.
		/// </summary>
		private readonly List<XYPosition> _selectedPoints = new List<XYPosition>();
		/// <summary>
		/// NaN means no user-defined marker is shown; OnStart checks for this with
		/// XYPosition.IsNaN.
		/// </summary>
		private XYPosition _editPosition = XYPosition.NaN;
		/// <summary>
		/// Used only in CalculateCorrosionRateAndICorrosion as a multiplier of iCorrosion.
		/// </summary>
		protected const double _corrosionRateFactor = 3270.6446388643085;

		/// <summary>
		/// Registers every parameter with its default value. Results start as NaN, SurfaceArea and
		/// Density start at 10, EquivalentWeight starts at 5, and there are 5 significant digits.
		/// </summary>
		public CorrosionRateBaseCommand()
		{
			CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.InputX, new ParameterObject(new List<Double>()), IParameterDirection.In, ParameterType.Signal));
			CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.InputY, new ParameterObject(new List<Double>()), IParameterDirection.In, ParameterType.Signal));

			CommandParameters13.Add(new CommandParameter(ParameterNames.PCathodic1, "PointCathodic1", new ParameterObject(new ResultPoint(XYZPosition.NaN, String.Empty, PointAppearance.ArrowUpText)), IParameterDirection.In, ParameterType.Drawable));
			CommandParameters13.Add(new CommandParameter(ParameterNames.PCathodic2, "PointCathodic2", new ParameterObject(new ResultPoint(XYZPosition.NaN, String.Empty, PointAppearance.ArrowUpText)), IParameterDirection.In, ParameterType.Drawable));
			CommandParameters13.Add(new CommandParameter(ParameterNames.PAnodic1, "PointAnodic1", new ParameterObject(new ResultPoint(XYZPosition.NaN, String.Empty, PointAppearance.ArrowUpText)), IParameterDirection.In, ParameterType.Drawable));
			CommandParameters13.Add(new CommandParameter(ParameterNames.PAnodic2, "PointAnodic2", new ParameterObject(new ResultPoint(XYZPosition.NaN, String.Empty, PointAppearance.ArrowUpText)), IParameterDirection.In, ParameterType.Drawable));
			CommandParameters13.Add(new CommandParameter(ParameterNames.UserDefinedPoints, ParameterNames.UserDefinedPoints, new ParameterObject(new List<ResultPoint>()), IParameterDirection.In, ParameterType.Drawable));
			CommandParameters13.Add(new CommandParameter(ParameterNames.ECorrosionObs, "ECorrosionObserved", new ParameterObject(Double.NaN), IParameterDirection.Out, ParameterType.Result));
			CommandParameters13.Add(new CommandParameter(ParameterNames.I_Corrosion, ParameterNames.I_Corrosion, new ParameterObject(Double.NaN), IParameterDirection.Out, ParameterType.Result));
			CommandParameters13.Add(new CommandParameter(ParameterNames.iCorrosion, ParameterNames.iCorrosion, new ParameterObject(Double.NaN), IParameterDirection.Out, ParameterType.Result));
			CommandParameters13.Add(new CommandParameter(ParameterNames.CorrosionRate, ParameterNames.CorrosionRate, new ParameterObject(Double.NaN), IParameterDirection.Out, ParameterType.Result));
			CommandParameters13.Add(new CommandParameter(ParameterNames.PolarizationResistance, ParameterNames.PolarizationResistance, new ParameterObject(Double.NaN), IParameterDirection.Out, ParameterType.Result));
			CommandParameters13.Add(new CommandParameter(ParameterNames.SurfaceArea, ParameterNames.SurfaceArea, new ParameterObject(10.0), IParameterDirection.In, ParameterType.None));
			CommandParameters13.Add(new CommandParameter(ParameterNames.EquivalentWeight, ParameterNames.EquivalentWeight, new ParameterObject(5.0), IParameterDirection.In, ParameterType.None));
			CommandParameters13.Add(new CommandParameter(ParameterNames.Density, ParameterNames.Density, new ParameterObject(10.0), IParameterDirection.In, ParameterType.None));

			CommandParameters13.Add(new CommandParameter(ParameterNames.IndexBegin, "IndexBegin", new ParameterObject( 0), IParameterDirection.InOut, ParameterType.None));
			CommandParameters13.Add(new CommandParameter(ParameterNames.IndexEnd, "IndexEnd", new ParameterObject(0), IParameterDirection.InOut, ParameterType.None));
			CommandParameters13.Add(new CommandParameter(ParameterNames.NrOfSignificants, ParameterNames.NrOfSignificants, new ParameterObject(5), IParameterDirection.In, ParameterType.None));

			CommandParameters13.Add(new CommandParameter(ParameterNames.SlopeCrossing, ParameterNames.SlopeCrossing, new ParameterObject(new ResultPoint(XYZPosition.NaN, String.Empty, PointAppearance.ArrowDownText)), IParameterDirection.Out, ParameterType.Drawable));


			// Runs after all Add calls, so that each registered parameter gets this command as its
			// parent.
			CommandParameters13.SetParent(this);
			CommandParameters13[ParameterNames.InputX].CopyUnitWhenLinking = true;
			CommandParameters13[ParameterNames.InputY].CopyUnitWhenLinking = true;

			// Both the 2D and 3D plot tables get a LogarithmicAbsolute Y axis.
			GeneralSettingsTable = new GeneralSettingsTable();
			GeneralSettingsTable.NPlotSettingsTable2D = new NPlotSettingsTable2D();
			((NPlotSettingsTable2D) GeneralSettingsTable.NPlotSettingsTable2D).Axis_Y.AxisType = AxisType.LogarithmicAbsolute;
			GeneralSettingsTable.NPlotSettingsTable3D = new NPlotSettingsTable3D();
			((NPlotSettingsTable3D) GeneralSettingsTable.NPlotSettingsTable3D).Axis_Y.AxisType = AxisType.LogarithmicAbsolute;
		}

		protected override void OnStart(object[] args)
		{
			base.OnStart(args);
			// The count is read before Clear, because the loop needs it to know how many "X i"/"Y
			// i" pairs to read back.
			int nPoints = SelectedPoints.Count;
			SelectedPoints.Clear();
			for (int i = 1; i <= nPoints; i++)
			{
				string sX = "X " + i;
				string sY = "Y " + i;
				// A pair whose lookup or conversion throws one of the four caught exception types
				// is skipped. SelectedPoints can then end up shorter than before, and later points
				// do not move to fill the gap.
				try
				{
					ICommandParameter pX = CommandParameters13[sX];
					ICommandParameter pY = CommandParameters13[sY];
					XYPosition p = new XYPosition(-1, pX.ValueAsDouble, pY.ValueAsDouble);
					SelectedPoints.Add(p);
				}
				catch (ArgumentException)
				{
				}
				catch (FormatException)
				{
				}
				catch (InvalidCastException)
				{
				}
				catch (OverflowException)
				{
				}
			}

			List<double> abscissa = new List<double>(InputX.Cast<double>());
			List<double> ordinate = new List<double>(InputY.Cast<double>());
			// The zero crossing is found before the points are classified, because it is the
			// dividing line between anodic and cathodic points.
			ECorrosionObserved = DetermineZeroCrossing(abscissa, ordinate);

			if (_selectedPoints != null)
			{
				// Each selected point is replaced by the position found by
				// Trigonometry.FindCoordinatesClosestToX on the input curve. The Index of that
				// result is what IndexBegin and IndexEnd take from it later.
				var selectedPoint = (from point in _selectedPoints select Trigonometry.FindCoordinatesClosestToX(InputX, InputY, point)).ToList();
				// Points right of the crossing are anodic and points left of it are cathodic. A
				// point exactly on the crossing goes in neither list. If ECorrosionObserved is
				// NaN, both comparisons are false, so no marker is updated and each keeps its
				// previous value.
				var anodicPoints = (from point in selectedPoint where point.X > ECorrosionObserved select point).ToList();
				var cathodicPoints = (from point in selectedPoint where point.X < ECorrosionObserved select point).ToList();
				// Only the first two points on each side are used. Any extra points are ignored,
				// and a side with no points keeps its old markers.
				if (anodicPoints.Count > 0)
				{
					PointAnodic1.Point = (XYZPosition)anodicPoints[0];
				}
				if (anodicPoints.Count > 1)
				{
					PointAnodic2.Point = (XYZPosition)anodicPoints[1];
				}
				if (cathodicPoints.Count > 0)
				{
					PointCathodic1.Point = (XYZPosition)cathodicPoints[0];
				}
				if (cathodicPoints.Count > 1)
				{
					PointCathodic2.Point = (XYZPosition)cathodicPoints[1];
				}
			}
			// Orders each pair so that Point1 has the smaller X. A NaN X makes the comparison
			// false, so that pair is left as is.
			if (PointAnodic1.Point.X > PointAnodic2.Point.X)
			{
				XYZPosition pos = PointAnodic1.Point;
				PointAnodic1.Point = PointAnodic2.Point;
				PointAnodic2.Point = pos;
			}
			if (PointCathodic1.Point.X > PointCathodic2.Point.X)
			{
				XYZPosition pos = PointCathodic1.Point;
				PointCathodic1.Point = PointCathodic2.Point;
				PointCathodic2.Point = pos;
			}

			// The range runs from the left marker of whichever pair starts further left to the
			// right marker of the other pair. For example, with cathodic X at -0.6 and -0.5 and
			// anodic X at -0.3 and -0.2, the else branch runs and the range spans from
			// PointCathodic1 to PointAnodic2.
			if (PointAnodic1.Point.X < PointCathodic1.Point.X)
			{
				IndexBegin = PointAnodic1.Point.Index;
				IndexEnd = PointCathodic2.Point.Index;
			}
			else
			{
				IndexBegin = PointCathodic1.Point.Index;
				IndexEnd = PointAnodic2.Point.Index;
			}

			// Cleared on every run, so at most one user-defined marker exists at a time.
			UserDefinedPoints.Clear();
			if (!XYPosition.IsNaN(EditPosition))
			{
				double d1 = Round.RoundSignificant(EditPosition.X, NrOfSignificants);
				double d2 = Round.RoundSignificant(EditPosition.Y, NrOfSignificants);
				// The label uses the rounded coordinates, formatted with the current culture's
				// number format.
				ResultPoint rPoint = new ResultPoint((XYZPosition)EditPosition, string.Format("{0},{1}", d1, d2), PointAppearance.ArrowTextVisibleText);
				UserDefinedPoints.Add(rPoint);
			}
		}

		/// <summary>
		/// Returns the interpolated abscissa at the first sample whose sign differs from the sign
		/// of the first ordinate. It returns NaN for null input, fewer than two samples, or no sign
		/// change.
		/// </summary>
		private static double DetermineZeroCrossing(List<double> abscissa, List<double> ordinate)
		{
			if (abscissa == null || ordinate == null)
			{
				return Double.NaN;
			}
			if (abscissa.Count < 2 || ordinate.Count < 2)
			{
				return Double.NaN;
			}
			// Every sample is compared with the first sample's sign, not with its neighbour's. A
			// leading 0 therefore makes the first non-zero sample count as the crossing.
			int prevSign = Math.Sign(ordinate[0]);
			// At i = 0 the signs always match, so i - 1 is never read out of range.
			for (int i = 0; i < abscissa.Count; i++)
			{
				if (prevSign != Math.Sign(ordinate[i]))
				{
					// Arguments go ordinate first and then abscissa for each neighbouring sample,
					// with 0 as the target. For example, with x = [-0.4, -0.3] and y = [-1e-6,
					// 1e-6], a straight-line interpolation gives -0.35.
					return Interpolation.Linear(ordinate[i - 1], abscissa[i - 1], ordinate[i], abscissa[i], 0);
				}
			}
			return Double.NaN;
		}

		#region Properties

		public override EnumCommandType Type
		{
			get { return EnumCommandType.Math; }
		}

		[Category("Data")]
		public IList InputX
		{
			get { return (IList)CommandParameters13[ParameterNames.InputX].Value; }
			set { CommandParameters13[ParameterNames.InputX].Value = value; }
		}

		[Category("Data")]
		public IList InputY
		{
			get { return (IList)CommandParameters13[ParameterNames.InputY].Value; }
			set { CommandParameters13[ParameterNames.InputY].Value = value; }
		}

		[Category("Configuration")]
		public int NrOfSignificants
		{
			get { return CommandParameters13[ParameterNames.NrOfSignificants].ValueAsInt; }
			set { CommandParameters13[ParameterNames.NrOfSignificants].Value = value; }
		}

		[Category("Graphical result")]
		public ResultPoint PointCathodic1
		{
			get { return (ResultPoint)CommandParameters13[ParameterNames.PCathodic1].Value; }
			set { CommandParameters13[ParameterNames.PCathodic1].Value = value; }
		}
		[Category("Graphical result")]
		public ResultPoint PointCathodic2
		{
			get { return (ResultPoint)CommandParameters13[ParameterNames.PCathodic2].Value; }
			set { CommandParameters13[ParameterNames.PCathodic2].Value = value; }
		}
		[Category("Graphical result")]
		public ResultPoint PointAnodic1
		{
			get { return (ResultPoint)CommandParameters13[ParameterNames.PAnodic1].Value; }
			set { CommandParameters13[ParameterNames.PAnodic1].Value = value; }
		}
		[Category("Graphical result")]
		public ResultPoint PointAnodic2
		{
			get { return (ResultPoint)CommandParameters13[ParameterNames.PAnodic2].Value; }
			set { CommandParameters13[ParameterNames.PAnodic2].Value = value; }
		}

		
		/// <summary>
		/// The list is edited in place through the custom editor and has no setter. Changes reach
		/// the "X n"/"Y n" parameters only through UpdateXandYCommandParameters.
		/// </summary>
		[Editor(typeof(XYPositionEditorEx), typeof(UITypeEditor))]
		public List<XYPosition> SelectedPoints
		{
			get { return _selectedPoints; }
		}

		[Category("Graphical result")]
		public ResultPoint SlopeCrossing
		{
			get { return (ResultPoint)(CommandParameters13[ParameterNames.SlopeCrossing].Value); }
			set { CommandParameters13[ParameterNames.SlopeCrossing].Value = value; }
		}

		[Category("Graphical result")]
		public List<ResultPoint> UserDefinedPoints
		{
			get { return (List<ResultPoint>)CommandParameters13[ParameterNames.UserDefinedPoints].Value; }
			private set { CommandParameters13[ParameterNames.UserDefinedPoints].Value = value; }
		}

		[Browsable(false)]
		public XYPosition EditPosition
		{
			get { return _editPosition; }
			set { _editPosition = value; }
		}

		[Category("Result")]
		public double ECorrosionObserved
		{
			get { return CommandParameters13[ParameterNames.ECorrosionObs].ValueAsDouble; }
			set { CommandParameters13[ParameterNames.ECorrosionObs].Value = value; }
		}

		/// <summary>
		/// Setting this value recomputes I_Corrosion and CorrosionRate. Changing SurfaceArea,
		/// EquivalentWeight or Density alone leaves those results unchanged until iCorrosion is set
		/// again.
		/// </summary>
		[Category("Result")]
		public double iCorrosion
		{
			get { return CommandParameters13[ParameterNames.iCorrosion].ValueAsDouble; }
			set
			{
				CommandParameters13[ParameterNames.iCorrosion].Value = value;
				CalculateCorrosionRateAndICorrosion();
			}
		}

		/// <summary>
		/// A zero SurfaceArea makes both results NaN. A zero Density still sets I_Corrosion but
		/// makes CorrosionRate NaN. For example, with iCorrosion = 1e-6, SurfaceArea = 10, Density
		/// = 10 and EquivalentWeight = 5, I_Corrosion is 1e-7 and CorrosionRate is 1e-6 × 3270.64 ×
		/// 5 / 100, or about 1.635e-4.
		/// </summary>
		public void CalculateCorrosionRateAndICorrosion()
		{
			if (SurfaceArea == 0)
			{
				I_Corrosion = Double.NaN;
				CorrosionRate = Double.NaN;
				return;
			}

			I_Corrosion = iCorrosion / SurfaceArea;

			if (Density == 0)
			{
				CorrosionRate = Double.NaN;
				return;
			}

			CorrosionRate = iCorrosion * _corrosionRateFactor * EquivalentWeight / (SurfaceArea * Density);
		}

		[Category("Result")]
		public double I_Corrosion
		{
			get { return CommandParameters13[ParameterNames.I_Corrosion].ValueAsDouble; }
			set { CommandParameters13[ParameterNames.I_Corrosion].Value = value; }
		}

		[Category("Result")]
		public double CorrosionRate
		{
			get { return CommandParameters13[ParameterNames.CorrosionRate].ValueAsDouble; }
			set { CommandParameters13[ParameterNames.CorrosionRate].Value = value; }
		}

		[Category("Result")]
		public double PolarizationResistance
		{
			get { return CommandParameters13[ParameterNames.PolarizationResistance].ValueAsDouble; }
			set { CommandParameters13[ParameterNames.PolarizationResistance].Value = value; }
		}

		/// <summary>
		/// Written by OnStart from the marker indices. It is InOut, so the value is both published
		/// and accepted as input.
		/// </summary>
		public int IndexBegin
		{
			get { return CommandParameters13[ParameterNames.IndexBegin].ValueAsInt; }
			set { CommandParameters13[ParameterNames.IndexBegin].Value = value; }
		}
		public int IndexEnd
		{
			get { return CommandParameters13[ParameterNames.IndexEnd].ValueAsInt; }
			set { CommandParameters13[ParameterNames.IndexEnd].Value = value; }
		}

		[Category("Configuration")]
		public double SurfaceArea
		{
			get { return CommandParameters13[ParameterNames.SurfaceArea].ValueAsDouble; }
			set { CommandParameters13[ParameterNames.SurfaceArea].Value = value; }
		}

		[Category("Configuration")]
		public double EquivalentWeight
		{
			get { return CommandParameters13[ParameterNames.EquivalentWeight].ValueAsDouble; }
			set { CommandParameters13[ParameterNames.EquivalentWeight].Value = value; }
		}

		[Category("Configuration")]
		public double Density
		{
			get { return CommandParameters13[ParameterNames.Density].ValueAsDouble; }
			set { CommandParameters13[ParameterNames.Density].Value = value; }
		}

		#endregion

		/// <summary>
		/// The matching parameters are copied with ToList before any removal, so the parameter
		/// collection is not changed while it is being enumerated. They are removed first because
		/// AddXandYParameters skips keys that already exist, and without this step their old values
		/// would stay.
		/// </summary>
		public void UpdateXandYCommandParameters()
		{
			foreach (ICommandParameter parameter in (from ICommandParameter p in CommandParameters13 where p.Name.StartsWith("X ") || p.Name.StartsWith("Y ") select p).ToList())
			{
				CommandParameters13.Remove(parameter);
			}
			AddXandYParameters();
		}

		/// <summary>
		/// Numbers the parameters from 1 in SelectedPoints order, the same scheme OnStart reads
		/// back. An existing key keeps its current value, so this method only fills in missing
		/// pairs.
		/// </summary>
		public void AddXandYParameters()
		{
			int i = 1;
			foreach (XYPosition pos in SelectedPoints)
			{
				string sX = "X " + i;
				if (!CommandParameters13.Contains(sX))
				{
					CommandParameters13.Add(new CommandParameter(this, sX, sX, new ParameterObject(pos.X), IParameterDirection.In, string.Empty, ParameterType.Signal));
				}
				string sY = "Y " + i;
				if (!CommandParameters13.Contains(sY))
				{
					CommandParameters13.Add(new CommandParameter(this, sY, sY, new ParameterObject(pos.Y), IParameterDirection.In, string.Empty, ParameterType.Signal));
				}
				i++;
			}
		}

		/// <summary>
		/// Each call creates a new editor control bound to this command.
		/// </summary>
		public IAnalysisEditor GetAnalysisEditor()
		{
			return new CorrosionRateEditorControl(this);
		}
		
		/// <summary>
		/// Runs after deserialization to add any "X n"/"Y n" parameters that are missing for the
		/// restored selected points, so that OnStart can find them.
		/// </summary>
		[OnDeserialized]
		private void Repair(StreamingContext context)
		{
			AddXandYParameters();
		}
	}
}
