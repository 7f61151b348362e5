/*
 * Evaluates and prints a polynomial whose coefficient list runs from the constant upward, so
 * Coefficients[i] multiplies x^i. The constructors and the Coefficients setter run Normalize to
 * strip trailing zero coefficients, because edits made through the list itself skip the setter.
 * The indexer and Order can grow the list with zero padding. Clone, GetDerivative and GetPrimitive
 * build Polynomial<Tin> results from the coefficients. Inputs become doubles for evaluation, and
 * results become Tout through the base ConvertTo helper.
 */
namespace LanvaVan.Maths.Functions
{
    using System;
    using System.Collections.Generic;
    using LanvaVan.Utils;

    [Serializable]
    public class Polynomial<Tin, Tout> : Function<Tin, Tout>
        where Tin : IConvertible
        where Tout : IConvertible
    {
        public Polynomial()
        {
            // Goes through the overriding setter, so Normalize runs on the empty list and leaves
            // it unchanged.
            Coefficients = new List<double>();
        }

        public Polynomial(Polynomial<Tin, Tout> polynomial)
            : this()
        {
            // Copy coefficients using AddRange, NOT reference: in this way
            // it is possible to change polynomial coeff. without changing calibration
            Coefficients.AddRange(polynomial.Coefficients);

            // Normalized as well, so any trailing zeros of the source are dropped from the copy.
            Normalize();
        }

        public Polynomial(params double[] coefficients)
            : this()
        {
            // AddRange bypasses the setter, hence the explicit Normalize: (1, 2, 0, 0) becomes 1 +
            // 2x.
            Coefficients.AddRange(coefficients);

            Normalize();
        }

        /// <summary>
        /// Gets or sets the coefficients
        /// </summary>
        public override List<double> Coefficients
        {
            get
            {
                return base.Coefficients;
            }

            set
            {
                // Stores the caller's list itself, so Normalize trims that same list in place; a
                // null list makes Normalize throw NullReferenceException.
                base.Coefficients = value;

                Normalize();
            }
        }

        /// <summary>
        /// Calculated the value at input Tin				
        /// </summary>
        public override Tout Value(Tin x)
        {
            return Value(Convert.ToDouble(x));
        }

        public virtual Tout Value(double x)
        {
            // NaN is converted and returned before the coefficient check, so it does not throw
            // even when no coefficients are set.
            if (double.IsNaN(x))
            {
                return ConvertTo(x);
            }

            // An empty list cannot be evaluated, because there is no constant term to start from.
            if (Coefficients.Count < 1)
            {
                throw new InvalidOperationException("Polynomial.Function not specified");
            }

            // Builds the powers of x by repeated multiplication: for (1, 2, 3) at x = 2, y goes 1,
            // then 1 + 2*2 = 5, then 5 + 3*4 = 17.
            double xn = 1;
            double y = Coefficients[0];
            for (int i = 1; i < Coefficients.Count; i++)
            {
                xn *= x;
                y += Coefficients[i] * xn;
            }

            return ConvertTo(y);
        }

        /// <summary>
        /// Writes the constant first, then the x term, then each nonzero higher term: (1, -2, 3)
        /// gives "y = 1 - 2x + 3x^2". An empty list gives an empty string, and a lone 0 gives "y =
        /// 0".
        /// </summary>
        public override string ToString(int nrOfSignificantDigits)
        {
            string str = string.Empty;
            if (Coefficients.Count > 0)
            {
                // A zero constant with further terms is left out, leaving just "y = " as a marker
                // that no term has been written yet.
                if (Coefficients[0] == 0 && Coefficients.Count > 1)
                {
                    str = "y = ";
                }
                else
                {
                    str = string.Format(
                        "y = {0}", Round.RoundSignificant(Coefficients[0], nrOfSignificantDigits));
                }
            }

            if (Coefficients.Count > 1)
            {
                // The x term then starts the text and replaces the marker; for example, (0, 1)
                // gives "y = x".
                if (Coefficients[0] == 0)
                {
                    if (Coefficients[1] == 1)
                    {
                        str = "y = x";
                    }
                    else if (Coefficients[1] == -1)
                    {
                        str = "y = -x";
                    }
                    else if (Coefficients[1] != 0)
                    {
                        str = string.Format(
                            "y = {0}x", Round.RoundSignificant(Coefficients[1], nrOfSignificantDigits));
                    }
                }
                else
                {
                    if (Coefficients[1] != 0)
                    {
                        if (Coefficients[1] == 1)
                        {
                            str += " + x";
                        }
                        else if (Coefficients[1] == -1)
                        {
                            str += " - x";
                        }
                        else if (Coefficients[1] < 0)
                        {
                            // The sign goes into the joiner and the magnitude is printed, so -2.5
                            // shows as " - 2.5x".
                            str += string.Format(
                                " - {0}x", Round.RoundSignificant(-Coefficients[1], nrOfSignificantDigits));
                        }
                        else
                        {
                            str += string.Format(
                                " + {0}x", Round.RoundSignificant(Coefficients[1], nrOfSignificantDigits));
                        }
                    }
                }
            }

            for (int i = 2; i < Coefficients.Count; i++)
            {
                if (Coefficients[i] != 0)
                {
                    // The text is still the bare marker, so this is the first term written and it
                    // gets no " + " or " - " joiner.
                    if (str == "y = ")
                    {
                        if (Coefficients[i] == 1)
                        {
                            str += string.Format(
                                " x^{1}", Round.RoundSignificant(Coefficients[i], nrOfSignificantDigits), i);
                        }
                        else if (Coefficients[i] == -1)
                        {
                            str += string.Format(
                                " -x^{1}",
                                Round.RoundSignificant(-Coefficients[i], nrOfSignificantDigits),
                                i);
                        }
                        else if (Coefficients[i] < 0)
                        {
                            str += string.Format(
                                " -{0}x^{1}",
                                Round.RoundSignificant(-Coefficients[i], nrOfSignificantDigits),
                                i);
                        }
                        else
                        {
                            str += string.Format(
                                " {0}x^{1}", Round.RoundSignificant(Coefficients[i], nrOfSignificantDigits), i);
                        }
                    }
                    else if (Coefficients[i] == 1)
                    {
                        // Unit coefficients print without a number, as " + x^2" rather than " +
                        // 1x^2".
                        str += string.Format(
                            " + x^{1}", Round.RoundSignificant(Coefficients[i], nrOfSignificantDigits), i);
                    }
                    else if (Coefficients[i] == -1)
                    {
                        str += string.Format(
                            " - x^{1}", Round.RoundSignificant(-Coefficients[i], nrOfSignificantDigits), i);
                    }
                    else if (Coefficients[i] < 0)
                    {
                        str += string.Format(
                            " - {0}x^{1}",
                            Round.RoundSignificant(-Coefficients[i], nrOfSignificantDigits),
                            i);
                    }
                    else
                    {
                        str += string.Format(
                            " + {0}x^{1}", Round.RoundSignificant(Coefficients[i], nrOfSignificantDigits), i);
                    }
                }
            }

            return str;
        }

        /// <summary>
        /// Same layout as the significant-digit version, except that each coefficient is formatted
        /// by double.ToString(format) instead of being rounded.
        /// </summary>
        public override string ToString(string format)
        {
            string str = string.Empty;
            if (Coefficients.Count > 0)
            {
                if (Coefficients[0] == 0 && Coefficients.Count > 1)
                {
                    str = "y = ";
                }
                else
                {
                    str = string.Format("y = {0}", Coefficients[0].ToString(format));
                }
            }

            if (Coefficients.Count > 1)
            {
                if (Coefficients[0] == 0)
                {
                    if (Coefficients[1] == 1)
                    {
                        str = "y = x";
                    }
                    else if (Coefficients[1] == -1)
                    {
                        str = "y = -x";
                    }
                    else if (Coefficients[1] != 0)
                    {
                        str = string.Format("y = {0}x", Coefficients[1].ToString(format));
                    }
                }
                else
                {
                    if (Coefficients[1] != 0)
                    {
                        if (Coefficients[1] == 1)
                        {
                            str += " + x";
                        }
                        else if (Coefficients[1] == -1)
                        {
                            str += " - x";
                        }
                        else if (Coefficients[1] < 0)
                        {
                            str += string.Format(" - {0}x", (-Coefficients[1]).ToString(format));
                        }
                        else
                        {
                            str += string.Format(" + {0}x", Coefficients[1].ToString(format));
                        }
                    }
                }
            }

            for (int i = 2; i < Coefficients.Count; i++)
            {
                if (Coefficients[i] != 0)
                {
                    if (str == "y = ")
                    {
                        if (Coefficients[i] == 1)
                        {
                            str += string.Format(" x^{1}", Coefficients[i].ToString(format), i);
                        }
                        else if (Coefficients[i] == -1)
                        {
                            str += string.Format(" -x^{1}", (-Coefficients[i]).ToString(format), i);
                        }
                        else if (Coefficients[i] < 0)
                        {
                            str += string.Format(" -{0}x^{1}", (-Coefficients[i]).ToString(format), i);
                        }
                        else
                        {
                            str += string.Format(" {0}x^{1}", Coefficients[i].ToString(format), i);
                        }
                    }
                    else if (Coefficients[i] == 1)
                    {
                        str += string.Format(" + x^{1}", Coefficients[i].ToString(format), i);
                    }
                    else if (Coefficients[i] == -1)
                    {
                        str += string.Format(" - x^{1}", (-Coefficients[i]).ToString(format), i);
                    }
                    else if (Coefficients[i] < 0)
                    {
                        str += string.Format(" - {0}x^{1}", (-Coefficients[i]).ToString(format), i);
                    }
                    else
                    {
                        str += string.Format(" + {0}x^{1}", Coefficients[i].ToString(format), i);
                    }
                }
            }

            return str;
        }

        #region Operators

        /// <summary>
        /// Accessor to coefficients.
        /// </summary>
        /// <param name="power">power.</param>
        /// <returns>Coefficients[power].</returns>
        public double this[int power]
        {
            get
            {
                if (power < 0)
                {
                    throw new ArgumentOutOfRangeException(
                        "power", power, "Power must not be negative.");
                }

                // Reading a power beyond the list returns 0, since the stripped trailing
                // coefficients are zero.
                return (power < Coefficients.Count) ? Coefficients[power] : 0;
            }

            set
            {
                if (power < 0)
                {
                    throw new ArgumentOutOfRangeException(
                        "power", power, "Power must not be negative.");
                }

                // Grows the list first: with (1, 2), setting this[4] = 7 pads to (1, 2, 0, 0, 0)
                // and then writes the last slot, giving (1, 2, 0, 0, 7).
                if (power >= Coefficients.Count)
                {
                    Order = power;
                }

                // The setter does not call Normalize, so assigning 0 to the top power leaves a
                // trailing zero in place.
                Coefficients[power] = value;
            }
        }

        public virtual Polynomial<Tin> Clone()
        {
            // Passes the live Coefficients list to the Polynomial<Tin> constructor.
            return new Polynomial<Tin>(Coefficients);
        }

        public Polynomial<Tin> GetDerivative()
        {
            Polynomial<Tin> df = Clone();
            if (df.Coefficients == null || df.Coefficients.Count == 0)
            {
                // An empty or missing list is returned as it is, with no derivative taken.
                return df;
            }

            // A constant differentiates to the zero constant, which keeps one coefficient rather
            // than leaving an empty list.
            if (Coefficients.Count == 1)
            {
                df.Coefficients[0] = 0;
                return df;
            }

            // Multiplies each coefficient by its power and then drops the constant: (5, 3, 2)
            // becomes (0, 3, 4) and then (3, 4), that is 3 + 4x.
            for (int i = 0; i < df.Coefficients.Count; i++)
            {
                df.Coefficients[i] *= (double)i;
            }

            df.Coefficients.RemoveAt(0);
            return df;
        }

        public Polynomial<Tin> GetPrimitive()
        {
            Polynomial<Tin> pf = Clone();
            if (pf.Coefficients == null || pf.Coefficients.Count == 0)
            {
                return pf;
            }

            // A lone zero constant returns the zero constant here.
            if (Coefficients.Count == 1 && Coefficients[0] == 0)
            {
                pf.Coefficients[0] = 0;
                return pf;
            }

            // Shifts every coefficient up one power with a zero constant, then divides by the new
            // power: (3, 4) becomes (0, 3, 4) and then (0, 3, 2), that is 3x + 2x^2; a lone
            // constant 5 becomes (0, 5), that is 5x.
            pf.Coefficients.Insert(0, 0);
            for (int i = 1; i < pf.Coefficients.Count; i++)
            {
                pf.Coefficients[i] /= (double)i;
            }

            return pf;
        }

        public virtual void Normalize()
        {
            // Walks down from the highest power and stops at the first nonzero one; index 0 is
            // never removed, so (0, 0, 0) becomes (0).
            for (int i = (Coefficients.Count - 1); i > 0; i--)
            {
                if (this[i] != 0)
                {
                    break;
                }

                Coefficients.RemoveAt(i);
            }
        }

        #endregion Operators

        #region properties

        public int Order
        {
            // avoid setting wrongly
            internal set
            {
                // Setting the current order does nothing, which also leaves the list reference
                // untouched.
                if (value == Coefficients.Count - 1)
                {
                    return;
                }

                // Copies the lower coefficients into a zeroed list of value + 1 entries, so
                // growing pads with zeros and shrinking drops the higher powers.
                List<double> newList = new List<double>(new double[value + 1]);
                for (int i = 0; i < Math.Min(newList.Count, Coefficients.Count); i++)
                {
                    newList[i] = Coefficients[i];
                }

                // Assigns through base and skips this class's setter, because Normalize would
                // strip the zero padding and the indexer's next write would then be out of range.
                base.Coefficients = newList;
            }

            get
            {
                // An empty list reports order -1.
                return (Coefficients.Count - 1);
            }
        }

        #endregion properties
    }
}
