using System.Drawing;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Embedded side of the pX and ECN modules (<see cref="HPxEcn"/>). Both live in the PxEcn group
	/// (group 25: create 18, get 16, set 17); the module index written after creation selects the
	/// board. The ECN uses the reference voltage, the pX keeps its pH calibration (temperature and
	/// up to ten points) in the module.
	/// </summary>
	public class PxEcn : ERenteriaModuleBase
	{
		internal const int Index_Get_Release = 1;
		internal const int Index_GetSet_ModuleIndex = 2;
		/// <summary>
		/// Reference voltage of the ECN input in V (double).
		/// </summary>
		internal const int Index_GetSet_ReferenceVoltage = 3;
		/// <summary>
		/// Temperature in °C at which the pH calibration was measured (float).
		/// </summary>
		internal const int Index_GetSet_CalibrationTemperature = 4;
		/// <summary>
		/// pH of calibration point i at 10 + i, its potential in V at 20 + i (floats); a point
		/// with a NaN pH is unused.
		/// </summary>
		internal const int Index_GetSet_CalibrationPointPh = 10;
		internal const int Index_GetSet_CalibrationPointPotential = 20;
		internal const int Index_Get_FunctionPointerGetValue = 200;
		internal const int Index_Get_FunctionPointerSetValue = 201;

		/// <summary>
		/// Number of calibration points the module holds.
		/// </summary>
		public const int CalibrationPointCount = 10;

		public PxEcn(int moduleIndex, FunctionCallLayer fcl)
			: base(fcl)
		{
			InitializeIndices(FGH.PxEcn.GroupId, (short)FGH.PxEcn.FunctionId.SetValue, (short)FGH.PxEcn.FunctionId.GetValue);
			_handle = CreateEmbeddedObject((short)FGH.PxEcn.FunctionId.Create);
			ModuleIndex = moduleIndex;
		}

		protected override void ReleaseEmbeddedObjects()
		{
			GetValue(Index_Get_Release);
		}

		/// <summary>
		/// Index of the module the embedded object drives (write only).
		/// </summary>
		public int ModuleIndex
		{
			set { SetValue(Index_GetSet_ModuleIndex, value); }
		}

		public float CalibrationTemperature
		{
			get { return GetValue(Index_GetSet_CalibrationTemperature).fltVal; }
			set { SetValue(Index_GetSet_CalibrationTemperature, new EmbValue(value)); }
		}

		/// <summary>
		/// Calibration point i: known pH (X) and measured potential in V (Y).
		/// </summary>
		public PointF GetCalibrationPoint(int i)
		{
			return new PointF(GetValue(Index_GetSet_CalibrationPointPh + i).fltVal,
				GetValue(Index_GetSet_CalibrationPointPotential + i).fltVal);
		}

		public void SetCalibrationPoint(int i, PointF point)
		{
			SetValue(Index_GetSet_CalibrationPointPh + i, new EmbValue(point.X));
			SetValue(Index_GetSet_CalibrationPointPotential + i, new EmbValue(point.Y));
		}

		public override int PointerToMyGetValueMethod
		{
			get { return GetValue(Index_Get_FunctionPointerGetValue).intVal; }
		}

		public override int PointerToMySetValueMethod
		{
			get { return GetValue(Index_Get_FunctionPointerSetValue).intVal; }
		}
	}
}
