/*
 * Holds equivalent-circuit elements for impedance fitting. An abstract base keeps a list of named
 * fit parameters, lazily created in and out connections, and text or tree-node formatting. Two
 * concrete diffusion elements compute a complex value per frequency and its derivatives with
 * respect to one fit parameter. GetElements follows each element's out connections recursively to
 * gather every reachable element. The derivative methods return zero for a parameter the element
 * does not own, so a caller can ask every element about every parameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    #region Base Class
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public abstract class xElement
    {
        /// <summary>
        /// Bit flags that can be combined. All is zero, meaning no flag is set, so both parameters
        /// and error percentages are printed.
        /// </summary>
        [System.Flags]
        public enum TextFormatFlags
        {
            All = 0,
            NoParams = 1,
            NoError = 2,
        }

        protected xElement() { }
        protected xElement(string circuitDescription) : this()
        {
            CircuitDescription = circuitDescription;
        }
        #region fields
        private Connection _inConnection;
        private Connection _outConnection;
        /// <summary>
        /// Backing field for CircuitDescription. GetValueText reads it directly, so any prefix set
        /// here also appears in value text.
        /// </summary>
        protected string _circuitDescription;
        #endregion
        #region properties
        [Browsable(false)]
        public string Name { get; set; }
        [Browsable(false)]
        public string CircuitDescription
        {
            get
            {
                return _circuitDescription;
            }
            internal set
            {
                _circuitDescription = value;
            }
        }

        #region abstract methods
        public abstract Maths.Complex GetDZAdmittance(Maths.Fit.FitParameter p, double frequency);
        public abstract Maths.Complex GetDZImpedance(Maths.Fit.FitParameter p, double frequency);
        public abstract Maths.Complex GetZ(double frequency);
        #endregion

        #region fit param
        /// <summary>
        /// Holds each parameter that this element owns. Concrete constructors add their parameters
        /// here, and the typed properties in subclasses find them again by name.
        /// </summary>
        private List<Maths.Fit.FitParameter> _fitParameters = new List<LanvaVan.Maths.Fit.FitParameter>();

        [Browsable(false)]
        public List<LanvaVan.Maths.Fit.FitParameter> FitParameters 
        {
            get
            {
                return _fitParameters;
            }
            private set
            {
                _fitParameters = value;
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name that returns the first match, or -1 when
        /// none exists. The subclass properties pass this result straight to the list indexer, so
        /// the named parameter must exist, which their constructors ensure.
        /// </summary>
        public int FitParameterIndex(string key)
        {
            for (int i = 0; i < FitParameters.Count; i++)
                if (FitParameters[i].Name.Equals(key))
                    return i;
            return -1;
        }
        #endregion
        #region connection
        [Browsable(false)]
        public Connection OutConnection
        {
            get {
                // Reading the property when no connection exists creates one through the setter
                // and stores it, so the getter never returns null and repeated reads return the
                // same instance.
                return (_outConnection == null) ? OutConnection = new Connection() : _outConnection;
            }
            set
            {
                _outConnection = value;
            }
        }

        [Browsable(false)]
        public Connection InConnection
        {
            get
            {
                // Same lazy creation as OutConnection: the first read stores a new Connection.
                return (_inConnection == null) ? (InConnection = new Connection()) : _inConnection;
            }
            set
            {
                _inConnection = value;
            }
        }
        #endregion

        #endregion
        #region methods

        #region base methods
        /// <summary>
        /// Starts from the element's string form and, unless NoParams is set, appends " name=value"
        /// for each parameter. It also appends the error percentage to three decimals unless
        /// NoError is set, and " (fixed)" for fixed parameters. Example for a Warburg with Flags
        /// All: "W Y0=&lt;value&gt; 1.234%".
        /// </summary>
        public virtual string GetNodeText(TextFormatFlags flags)
        {
            string text = GetStringRepresentation();
            if ((flags & TextFormatFlags.NoParams)!=TextFormatFlags.NoParams)
            {
                foreach (var fp in FitParameters)
                {
                    text += string.Format(" {0}={1}", fp.Name, fp);
                    if ((flags & TextFormatFlags. NoError) != TextFormatFlags.NoError)
                        text += " " + fp.EstimatedError.ToString("0.000") + "%";
                    if (fp.Fixed)
                        text += " (fixed)";
                }
            }
            return text;
        }

        public virtual string GetValueText(TextFormatFlags flags)
        {
            string txt = string.Empty;
            if ((flags & TextFormatFlags.NoParams) != TextFormatFlags.NoParams)
            {
                // Wraps the parameter list in angle brackets after the description. Example:
                // "W<Y0=<value> 0.500% (fixed)>".
                txt += _circuitDescription + "<";
                foreach (var fp in FitParameters)
                {
                    // A space goes before every parameter except the first, which is detected by
                    // the text still ending in the opening '<'.
                    if (txt[txt.Length - 1] != '<')
                        txt += " ";
                    txt += string.Format("{0}={1}", fp.Name, fp);
                    if ((flags & TextFormatFlags. NoError) != TextFormatFlags.NoError)
                        txt += " " + fp.EstimatedError.ToString("0.000") + "%";
                    if (fp.Fixed)
                        txt += " (fixed)";
                }
                txt += ">";
            }
            return txt;
        }

        public virtual System.Windows.Forms.TreeNode GetNode(TextFormatFlags flags)
        {
            var node = new System.Windows.Forms.TreeNode(GetNodeText(flags));
            // The tag points back to this element so code handling the tree node can recover it.
            node.Tag = this;
            return node;
        }
        public virtual bool IsRelevantDerivative(Maths.Fit.FitParameter p)
        {
            // List.Contains compares with the parameter's Equals, so only parameters held in this
            // element's own list count as relevant.
            return FitParameters.Contains(p);
        }
        #endregion

        #region as string methods
        public virtual string GetStringRepresentation()
        {
            return CircuitDescription;
        }
        public virtual string GetValueRepresentation()
        {
            return GetValueText(TextFormatFlags.All);
        }

        /// <summary>
        /// Returns this element first, followed by the elements reachable through the out
        /// connections, depth first. Each recursion level removes duplicates, so a shared
        /// downstream element appears only once.
        /// </summary>
        public virtual List<xElement> GetElements()
        {
            List<xElement> lst = new List<xElement>();
            lst.Add(this);
            foreach (xElement el in OutConnection.OutElements)
            {
               lst.AddRange(el.GetElements());
            }
            MakeDistinct(lst);
            return lst;
        }

        /// <summary>
        /// Walks from the end toward index 1 and keeps the last occurrence of each element,
        /// removing earlier copies. Index 0, which is the element itself when called from
        /// GetElements, is never examined.
        /// </summary>
        internal static void MakeDistinct(List<xElement> list)
        {
            var seen = new List<xElement>();
            for(int i=list.Count-1;i>0;i--)
            {
                if (seen.Contains(list[i]))
                    list.RemoveAt(i);
                else
                    seen.Add(list[i]);
            }
        }
        #endregion
 
        #endregion
    }
    #endregion
    #region Warburg
    [Serializable]
    class Warburg : xElement
    {
        public Warburg() : base("W")
        {
            // One parameter, Y0, with a starting value of 0.0001.
            FitParameters.Add(new Maths.Fit.FitParameter("Y0",0.0001, "Mho*s^(1/2)",1e-20,double.PositiveInfinity,1e-12,1e12));
        }
        public Maths.Fit.FitParameter Y0
        {
            get {
                return FitParameters[FitParameterIndex("Y0")];
            }
            private set
            {
                FitParameters[FitParameterIndex("Y0")] = value;
            }
        }

        public override Maths.Complex GetZ(double frequency)
        {
            // Value is Y0·sqrt(w/2)·(1+i), where w is the angular frequency. Example: w = 2 and Y0
            // = 1e-4 give sqrt(1) = 1, so the result is (1e-4, 1e-4).
            double sqrt = Y0.Value * Math.Sqrt(Maths.Trigonometry.ToAngularFrequency(frequency) / 2);
            return new Maths.Complex(sqrt, sqrt);
        }

        /// <summary>
        /// GetZ is linear in Y0, so its derivative with respect to Y0 is sqrt(w/2)·(1+i), which
        /// does not depend on Y0.
        /// </summary>
        public override Maths.Complex GetDZAdmittance(Maths.Fit.FitParameter p, double frequency)
        {
            if (IsRelevantDerivative(p))
            {
                double sqrt = Math.Sqrt(Maths.Trigonometry.ToAngularFrequency(frequency) / 2);
                return new Maths.Complex(sqrt, sqrt);
            }
            return Maths.Complex.Zero;
        }

        public override Maths.Complex GetDZImpedance(Maths.Fit.FitParameter p, double frequency)
        {
            if (IsRelevantDerivative(p))
            {
                double localdy0 = 0;
                if (Y0.Value != 0)
                {
                    // The reciprocal of GetZ is (1−i)/(2·Y0·sqrt(w/2)), and 2·sqrt(w/2) equals
                    // sqrt(2w). Differentiating with respect to Y0 gives −(1−i)/(Y0²·sqrt(2w)),
                    // which produces the (d, −d) pair returned below.
                    localdy0 = -1 / (Math.Pow(Y0.Value, 2.0) * Math.Sqrt(Maths.Trigonometry.ToAngularFrequency(frequency) * 2.0));
                }
                else
                {
                    // With Y0 at zero the reciprocal is undefined, so the largest double is
                    // returned in both parts.
                    localdy0 = double.MaxValue;
                }
                return new Maths.Complex(localdy0, -localdy0);
            }
            return Maths.Complex.Zero;
        }
    }
    #endregion
    #region Tanh Diffusion
    [Serializable]
    class TanhDiffusion : xElement
    {
        /// <summary>
        /// ln(double.MaxValue) is about 709.78, so this limit is about 699.78. Keeping arguments
        /// below it stops Math.Sinh and Math.Cosh from overflowing, because they grow like e^arg/2.
        /// </summary>
        private readonly double _maxLogArgument = Math.Log(double.MaxValue) - 10.0;
        public TanhDiffusion() : base("T")
        {
            FitParameters.Add(new Maths.Fit.FitParameter("Y0", 0.001, "Mho*s^(1/2)",1e-20,double.PositiveInfinity,1e-15,1000));
            FitParameters.Add(new Maths.Fit.FitParameter("B", 0.1, "s^(1/2)", 1e-20, double.PositiveInfinity, 1e-6, 1000));
            B.Format = "{0:0.000} {1}";
        }

        public Maths.Fit.FitParameter B
        {
            get
            {
                return FitParameters[FitParameterIndex("B")];
            }
            set
            {
                FitParameters[FitParameterIndex("B")] = value;
            }
        }

        public Maths.Fit.FitParameter Y0
        {
            get
            {
                return FitParameters[FitParameterIndex("Y0")];
            }
            set
            {
                FitParameters[FitParameterIndex("Y0")] = value;
            }
        }

        public override Maths.Complex GetZ(double frequency)
        {
            double max = _maxLogArgument;
            // Value is Y0·sqrt(w/2)·[(sinh a − sin a) + i(sinh a + sin a)]/(cosh a + cos a), with
            // a = B·sqrt(2w). Example: w = 2 and B = 0.1 give a = 0.2.
            double y0sqrt = Y0.Value * Math.Sqrt(Maths.Trigonometry.ToAngularFrequency(frequency) / 2.0);
            double arg = B.Value * Math.Sqrt(2.0 * Maths.Trigonometry.ToAngularFrequency(frequency));
            double real, imag;
            if (Math.Abs(arg) < max)
            {
                real = (Math.Sinh(arg) - Math.Sin(arg)) / (Math.Cosh(arg) + Math.Cos(arg));
                imag = (Math.Sinh(arg) + Math.Sin(arg)) / (Math.Cosh(arg) + Math.Cos(arg));
            }
            else
            {
                // For a large |a| both ratios tend to 1 as the hyperbolic terms dominate, so the
                // value reduces to the Warburg form Y0·sqrt(w/2)·(1+i) without evaluating
                // hyperbolic functions that would overflow.
                real = 1.0d;
                imag = 1.0d;
            }
            return new Maths.Complex(y0sqrt * real, y0sqrt * imag);
        }

        public override Maths.Complex GetDZAdmittance(Maths.Fit.FitParameter p, double frequency)
        {
            if (IsRelevantDerivative(p))
            {
                double w = Maths.Trigonometry.ToAngularFrequency(frequency); ;
                double localdy0, localq1, B1, B2, B3, d;
                // Derivative with respect to B, split into three ranges of d = B·sqrt(2w). Above
                // 10 it is zero. Below 0.1 it uses the series terms Y0·(B·w)² and Y0·w. Between
                // them it uses the closed form 2·Y0·w·[sinh d·sin d + i(1 + cosh d·cos d)]/(cosh d
                // + cos d)².
                if (p == B)
                {
                    localdy0 = 0;
                    d = B.Value * Math.Sqrt(2.0 * w);
                    B3 = 0;
                    B2 = 0;
                    if (d > 10.0)
                    {
                        localdy0 = 0;
                    }
                    else if (d < 0.1)
                    {
                        localdy0 = 1;
                        B3 = Y0.Value * Math.Pow(B.Value * w, 2.0);
                        B2 = Y0.Value * w;
                    }
                    else
                    {
                        localdy0 = 2.0 * Y0.Value * w;
                        double denominatorsquared = Math.Cosh(d) + Math.Cos(d);
                        denominatorsquared *= denominatorsquared;
                        B3 = Math.Sinh(d) * Math.Sin(d) / denominatorsquared;
                        B2 = (1.0 + Math.Cosh(d) * Math.Cos(d)) / denominatorsquared;
                    }
                    return new Maths.Complex(localdy0 * B3, localdy0 * B2);
                }
                else
                {
                    // Derivative with respect to Y0, equal to GetZ divided by Y0 in each range.
                    // For B1 above 10 it is sqrt(w/2)·(1+i). For B1 below 0.1 it uses the series
                    // terms B³w²/3 and B·w. Between them it uses the full tanh ratios.
                    localdy0 = 0.0;
                    B1 = B.Value * Math.Sqrt(2.0 * w);
                    B3 = 0.0;
                    B2 = 0.0;
                    if (B1 > 10.0)
                    {
                        localdy0 = Math.Sqrt(w / 2.0);
                        B3 = 1.0;
                        B2 = 1.0;
                    }
                    else if (B1 < 0.1)
                    {
                        localdy0 = 1.0;
                        B3 = Math.Pow(B.Value, 3.0) * w * w / 3.0;
                        // This recomputes the angular frequency, which equals w.
                        B2 = B.Value * Maths.Trigonometry.ToAngularFrequency(frequency);
                    }
                    else
                    {
                        localdy0 = Math.Sqrt(w / 2.0);
                        localq1 = Math.Cosh(B1) + Math.Cos(B1);
                        B3 = (Math.Sinh(B1) - Math.Sin(B1)) / localq1;
                        B2 = (Math.Sinh(B1) + Math.Sin(B1)) / localq1;
                    }
                    return new Maths.Complex(localdy0 * B3, localdy0 * B2);
                }
            }
            else
                return Maths.Complex.Zero;

        }

        /// <summary>
        /// Derivatives of the reciprocal of GetZ. Both branches need Y0 to be nonzero. When Y0 is
        /// zero, control falls through to the return of double.MaxValue in both parts.
        /// </summary>
        public override Maths.Complex GetDZImpedance(Maths.Fit.FitParameter p, double frequency)
        {
            double localdy0;
            double w = Maths.Trigonometry.ToAngularFrequency(frequency);
            if (IsRelevantDerivative(p))
            {
                if (p == B)
                {
                    double limit = _maxLogArgument;
                    if (Y0.Value != 0.0)
                    {
                        // The B derivative carries the factor 2/Y0 and uses denominators in cosh a
                        // − cos a. Beyond +limit it is taken as zero, and beyond −limit as (−1,
                        // 1).
                        localdy0 = 2 / (Y0.Value);
                        double arg = B.Value * Math.Sqrt(2.0 * w);
                        double real = 0, imaginary = 0;
                        if (arg > limit)
                        {
                            real = 0;
                            imaginary = 0;
                        }
                        else if (arg < (-limit))
                        {
                            real = -1;
                            imaginary = 1;
                        }
                        else
                        {
                            double denominatorSquared = Math.Cosh(arg) - Math.Cos(arg);
                            denominatorSquared *= denominatorSquared;
                            real = (1 - Math.Cosh(arg) * Math.Cos(arg)) / denominatorSquared;
                            imaginary = Math.Sinh(arg) * Math.Sin(arg) / denominatorSquared;
                        }
                        return new Maths.Complex(localdy0 * real, localdy0 * imaginary);
                    }
                }
                else
                {
                    double limit = _maxLogArgument;
                    if (Y0.Value != 0.0)
                    {
                        // The Y0 derivative carries the factor −1/(sqrt(2w)·Y0²). Its bounded
                        // values are (1, −1) above the limit and (−1, 1) below the negative limit.
                        // The middle range divides the tanh-style ratios by cosh a − cos a.
                        localdy0 = -1 / (Math.Sqrt(w * 2) * Y0.Value * Y0.Value);
                        double arg = B.Value * Math.Sqrt(2.0 * w);
                        double real = 0.0, imaginary = 0.0;
                        if (arg > limit)
                        {
                            real = 1.0;
                            imaginary = -1.0;
                        }
                        else if (arg < (-limit))
                        {
                            real = -1.0;
                            imaginary = 1.0;
                        }
                        else
                        {
                            double denominatorSquared = Math.Cosh(arg) - Math.Cos(arg);
                            real = (Math.Sinh(arg) - Math.Sin(arg)) / denominatorSquared;
                            imaginary = -(Math.Sinh(arg) + Math.Sin(arg)) / denominatorSquared;
                        }
                        return new Maths.Complex(localdy0 * real, localdy0 * imaginary);
                    }
                }
                return new Maths.Complex(Double.MaxValue, Double.MaxValue);
            }
            else
            {
                return Maths.Complex.Zero;
            }
        }
    }
    #endregion
}
