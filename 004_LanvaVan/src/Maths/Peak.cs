namespace LanvaVan.Maths
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	using LanvaVan.Maths.Functions;
	using LanvaVan.Utils;
	using LanvaVan.Properties;

	/// <summary>
	/// Summary description for Peak.
	/// </summary>
	[Serializable]
	public class Peak
	{
		#region Members

		/// <summary>
		/// Maps resource labels to BaseType values for display and parsing; Unknown gets no label
		/// here.
		/// </summary>
		public class BaseTypeTypeConverter : Utils.EnumTypeConverter<BaseType> 
		{
			/// <summary>
			/// Gets the dictionary that maps labels to baseline types.
			/// </summary>
			/// <returns>
			/// A new <see cref="Dictionary&lt;String, Enum&gt;"/> that maps constant labels to actual enum values.
			/// </returns>
			protected override Dictionary<string, BaseType> GetDictionary()
			{
				// Dictionary.Add throws on a duplicate key, so two resource labels with the same
				// text make this fail.
				Dictionary<string, BaseType> dict = base.GetDictionary();
				dict.Add(Resource.BaseType_Zerobase, BaseType.ZeroBase);
				dict.Add(Resource.BaseType_Exponential, BaseType.Exponential);
				dict.Add(Resource.BaseType_Polynomial, BaseType.Polynomial);
				dict.Add(Resource.BaseType_LinearTangent, BaseType.LinearTangent);
				dict.Add(Resource.BaseType_LinearCurveCursor, BaseType.LinearCurveCursor);
				dict.Add(Resource.BaseType_LinearFreeCursor, BaseType.LinearFreeCursor);
				dict.Add(Resource.BaseType_LinearFront, BaseType.LinearFront);
				dict.Add(Resource.BaseType_LinearRear, BaseType.LinearRear);
				dict.Add(Resource.BaseType_LinearFrontTangent, BaseType.LinearFrontTangent);
				dict.Add(Resource.BaseType_LinearRearTangent, BaseType.LinearRearTangent);
				return dict;
			}
		}

		#region BaseLine

		[TypeConverter(typeof(BaseTypeTypeConverter))]
		public enum BaseType
		{
			/// <summary>
			/// The BaseLineType setter has no case for Unknown, so setting it leaves BaseLine
			/// unchanged. ManualFindPeak rejects it.
			/// </summary>
			Unknown = -1,
			ZeroBase = 0,
			Exponential = 1,
			Polynomial = 2,
			LinearTangent = 3,
			LinearCurveCursor = 4,
			LinearFreeCursor = 5,
			LinearFront = 6,
			LinearRear = 7,
			LinearFrontTangent = 8,
			LinearRearTangent = 9
		}

		/// <summary>
		/// Every set of BaseLineType replaces this with a new instance, which drops any base points
		/// and coefficients it already held.
		/// </summary>
		public BaseLine BaseLine;

		#endregion

		/// <summary>
		/// Stays NaN until set. The PeakType setter accepts only Positive or Negative, so the
		/// property can never set it back to NaN.
		/// </summary>
		private Maths.Sign _type = Maths.Sign.NaN;

		private XYPosition _top = XYPosition.NaN;

		private BaseType _baseLineType = BaseType.LinearCurveCursor;

		/// <summary>
		/// Peak maximum with Y position at halfheight on left and right side
		/// </summary>
		public XYPosition HalfTop = XYPosition.NaN;
		/// <summary>
		/// Left side of the peak, Y position on halfheight with Y position from the halfTop line
		/// </summary>
		public XYPosition HalfTopLeft = XYPosition.NaN;
		/// <summary>
		/// Right side of the peak, Y position on halfheight with Y position from the halfTop line
		/// </summary>
		public XYPosition HalfTopRight = XYPosition.NaN;
		/// <summary>
		/// Left side of the peak, Y position on halfheight with Y position from the halfTop line
		/// </summary>
		public XYPosition FarHalfTopLeft = XYPosition.NaN;
		
		/// <summary>
		/// Right side of the peak, Y position on halfheight with Y position from the halfTop line
		/// </summary>
		public XYPosition FarHalfTopRight = XYPosition.NaN;

		/// <summary>
		/// IFunction for the half top line
		/// </summary>
		[NonSerialized]
		public Function<double, double> HalftopLineFunction;

		/// <summary>
		/// The drawn tag is used to determine if the peak has been drawn in a properties plotter.
		/// </summary>
		public bool Drawn;

        /// <summary>
        /// The peak was derived from a backward sweep
        /// </summary>
        public bool ReversedScan;

		private double _position = double.NaN;

		private double _height = double.NaN;

		private double _area = double.NaN;

		private double _widthHalfHeight = double.NaN;

		private double _derivative = double.NaN;

		private double _topHalfTopDifferenceX = double.NaN;

		private double _baseStart = double.NaN;

		private double _baseEnd = double.NaN;

		/// <summary>
		/// Index into the owning collection's dataset list. It is -1 until assigned, and
		/// FindProperties indexes with it directly.
		/// </summary>
		public int DatasetIndex = -1;

		#endregion

		#region Constructor

		public Peak(BaseType baselineType)
		{
			this.BaseLineType = baselineType;
		}

		/// <summary>
		/// Initializes a new instance of the Peak class.
		/// </summary>
		/// <param name="baselineType">Type of the baseline.</param>
		/// <param name="basepointList">The basepoints.</param>
		public Peak(BaseType baselineType, XYPosition[] basepointList)
		{
			// Sorted before the baseline receives them, so the order in which cursor points arrive
			// does not matter.
			Sort.QuickSort(ref basepointList);
			
			// Must come before SetBasePoints. Setting the type creates a fresh BaseLine, so points
			// given first would go to the discarded one.
			this.BaseLineType = baselineType;
			BaseLine.SetBasePoints(basepointList);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the type of the peak.
		/// </summary>
		/// <value>The type of the peak.</value>
		public Maths.Sign PeakType
		{
			get
			{
				return this._type;
			}
			set
			{
				if (value != Maths.Sign.Positive && value != Maths.Sign.Negative)
				{
					throw new ArgumentOutOfRangeException("Illegal peak type");
				}
				this._type = value;
			}
		}

		public XYPosition Top
		{
			get
			{
				return this._top;
			}
			set
			{
				this._top = value;
				// FindPeakType reads Top, so _top must be assigned first. If the type is still
				// unset and the baseline has no plot function and NaN ends, FindPeakType returns
				// NaN and the PeakType setter throws.
				this.PeakType = PeakCalculator.FindPeakType(this);
				this.Position = this._top.X;
			}
		}

		/// <summary>
		/// Gets or sets the type of the baseline.
		/// </summary>
		/// <value>The type of the baseline.</value>
		public BaseType BaseLineType
		{
			get
			{
				return this._baseLineType;
			}
			set
			{
				this._baseLineType = value;
				// The front and rear tangent types reuse the front and rear classes with Tangent
				// set.
				switch (this._baseLineType)
				{
					case BaseType.LinearTangent :
						this.BaseLine = new BaseLineLinearTangent();
						break;
					case BaseType.LinearCurveCursor :
						this.BaseLine = new BaseLineLinear();
						break;
					case BaseType.LinearFreeCursor :
						this.BaseLine = new BaseLineLinearFree();
						break;
					case BaseType.LinearFront :
						this.BaseLine = new BaseLineLinearFront();
						break;
					case BaseType.LinearFrontTangent :
						this.BaseLine = new BaseLineLinearFront();
						this.BaseLine.Tangent = true;
						break;
					case BaseType.LinearRear :
						this.BaseLine = new BaseLineLinearRear();
						break;
					case BaseType.LinearRearTangent :
						this.BaseLine = new BaseLineLinearRear();
						this.BaseLine.Tangent = true;
						break;
					case BaseType.ZeroBase :
						this.BaseLine = new BaseLineZero();
						break;
					case BaseType.Polynomial :
						this.BaseLine = new BaseLinePolynomial();
						break;
					case BaseType.Exponential :
						this.BaseLine = new BaseLineExponential();
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		/// <value>The position.</value>
		public double Position
		{
			get
			{
				return this._position;
			}
			set
			{
				this._position = value;
			}
		}

		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		/// <value>The height.</value>
		public double Height
		{
			get
			{
				return this._height;
			}
			set
			{
				this._height = value;
			}
		}

		/// <summary>
		/// Gets or sets the area.
		/// </summary>
		/// <value>The area.</value>
		public double Area
		{
			get
			{
				return this._area;
			}
			set
			{
				this._area = value;
			}
		}

		/// <summary>
		/// Gets or sets the width half height.
		/// </summary>
		/// <value>The width half height.</value>
		public double WidthHalfHeight
		{
			get
			{
				return this._widthHalfHeight;
			}
			set
			{
				this._widthHalfHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets the derivative.
		/// </summary>
		/// <value>The derivative.</value>
		public double Derivative
		{
			get
			{
				return this._derivative;
			}
			set
			{
				this._derivative = value;
			}
		}

		/// <summary>
		/// Gets or sets the top half top difference X.
		/// </summary>
		/// <value>The top half top difference X.</value>
		public double TopHalfTopDifferenceX
		{
			get
			{
				return this._topHalfTopDifferenceX;
			}
			set
			{
				this._topHalfTopDifferenceX = value;
			}
		}

		/// <summary>
		/// Gets or sets the X ccordinate of the baseline start point.
		/// </summary>
		/// <value>The base start.</value>
		public double BaseStart
		{
			get
			{
				return this._baseStart;
			}
			set
			{
				this._baseStart = value;
			}
		}

		/// <summary>
		/// Gets or sets the X coordinate of the the baseline end point.
		/// </summary>
		/// <value>The base end.</value>
		public double BaseEnd
		{
			get
			{
				return this._baseEnd;
			}
			set
			{
				this._baseEnd = value;
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Sets the peak properties.
		/// </summary>
		/// <param name="functionY">The function Y values.</param>
		/// <param name="functionX">The function X values.</param>
		public void SetPeakProperties(IList<double> functionY, IList<double> functionX)
		{
		    if (XYPosition.IsNaN(this.Top))
		    {
		        return;
		    }
			// Order matters here. HalfTop, Height and the far half-top points read Middle, the
			// half-top line needs both far points, and the half-height crossings need the line.
			// Example: Top.Y 10 and Middle.Y 2 give HalfTop.Y 6 and Height 8.
			BaseLine.Middle = PeakCalculator.GetBaseMiddle(this);
			this.HalfTop = PeakCalculator.GetHalfTop(this);
			this.FarHalfTopLeft = PeakCalculator.GetFarHalfTopLeft(this);
			this.FarHalfTopRight = PeakCalculator.GetFarHalfTopRight(this);
			PeakCalculator.SetHalftopLineFunction(this);
			this.HalfTopLeft = PeakCalculator.GetHalfTopLeft(functionY, functionX, this);
			this.HalfTopRight = PeakCalculator.GetHalfTopRight(functionY, functionX, this);
			this.Height = Top.Y - BaseLine.Middle.Y;
			// For ZeroBase, BaseStart, BaseEnd, Derivative and TopHalfTopDifferenceX keep their
			// previous values, which are NaN on a fresh peak.
			if (this.BaseLineType != BaseType.ZeroBase)
			{
				this.BaseStart = BaseLine.Left.X;
				this.BaseEnd = BaseLine.Right.X;
				this.Derivative = PeakCalculator.GetDerivative(functionY, functionX, this);
				// On a backward sweep the distance is taken to the right half-height crossing
				// instead of the left one.
				if (this.ReversedScan)
				{
					this.TopHalfTopDifferenceX = this.Top.X - this.HalfTopRight.X;
				}
				else
				{
					this.TopHalfTopDifferenceX = this.Top.X - this.HalfTopLeft.X;
				}
			}
			// Uses HalfTopLeft and HalfTopRight, so it must follow them. Front and rear baselines
			// leave both NaN.
			this.WidthHalfHeight = PeakCalculator.GetWidthHalfHeight(this);
			this.Area = PeakCalculator.GetPeakArea(functionY, functionX, this);
		}

		/// <summary>
		/// Determines whether the specified peak is equal.
		/// </summary>
		/// <param name="peak">The peak.</param>
		/// <returns>
		/// 	<c>true</c> if the specified peak is equal; otherwise, <c>false</c>.
		/// </returns>
		public bool IsEqual(Peak peak)
		{
			if (this.Area != peak.Area)
			{
				return false;
			}
			if (this.Derivative != peak.Derivative)
			{
				return false;
			}
			if (this.Position != peak.Position)
			{
				return false;
			}
			if (this.WidthHalfHeight != peak.WidthHalfHeight)
			{
				return false;
			}
			if (this.BaseStart != peak.BaseStart)
			{
				return false;
			}
			if (this.BaseEnd != peak.BaseEnd)
			{
				return false;
			}
			if (this.Height != peak.Height)
			{
				return false;
			}
			return true;
		}

		#endregion
	}
}
