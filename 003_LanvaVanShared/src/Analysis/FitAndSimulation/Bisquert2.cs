/*
 * Computes the impedance, admittance and analytic parameter derivatives of a fitted element built
 * from three parallel resistor–CPE branches and a length L. Each branch impedance comes from an R,
 * Q, N triple. The first two branches are combined in series and in parallel, and the third enters
 * through sinh and coth of a shared argument that also involves L. GetZ returns the admittance
 * 1/Z. The derivatives use the chain rule: the derivative of a branch impedance with respect to
 * its own R, Q or N, times the derivative of the total impedance with respect to that branch.
 * Every value is recomputed from the current parameter values on each call, and the parameters are
 * read by position, so the constructor's order is a contract with the accessors.
 */
using System;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    /// <summary>
    /// Define Bisquert 2 shape. This is a special Finite Bisquert Diffusion Model shape for DSSC analytically solved, 
    /// where only one time constant is supposed, 
    /// R3 represent the electron recombination process through the electrolyte and R1 and R2 are the diffusion resistances
    /// on both sides of the electode material. If R2 is large as compared to R1 the model tend to the Infinite Bisquert
    /// one. The mathematical expression is given form in the Bisquert Hlayers Section 16.17.8
    /// </summary>
    [Serializable]
    public class Bisquert2 : xElement
    {
        /// <summary>
        /// The ten parameters are added in the fixed order R1, Q1, N1, R2, Q2, N2, R3, Q3, N3, L,
        /// and the private accessors read them by index 0 to 9. Inserting, removing or reordering
        /// an Add therefore shifts every accessor, the impedance and all derivatives.
        /// </summary>
        public Bisquert2() : base("B2")
        {
            // Each R, Q, N triple starts at 500 Ω, 1e-6 and 1, which puts each branch's knee at ω
            // = 1/(R·Q) = 2000 rad/s, about 318 Hz.
            this.FitParameters.Add(new Maths.Fit.FitParameter("R1", 500, Utils.Symbols.Ohm, double.NegativeInfinity, double.PositiveInfinity, -1E12, 1E12));
            this.FitParameters.Add(new Maths.Fit.FitParameter("Q1", 1e-6, "Mho*s^N1", 0, double.PositiveInfinity, 0, 1E5));
            // N1, N2 and N3 get only 0 and 1 as their trailing limit values.
            this.FitParameters.Add(new Maths.Fit.FitParameter("N1", 1, string.Empty, 0, 1, 0, 1));
            this.FitParameters.Add(new Maths.Fit.FitParameter("R2", 500, Utils.Symbols.Ohm, double.NegativeInfinity, double.PositiveInfinity, -1E12, 1E12));
            this.FitParameters.Add(new Maths.Fit.FitParameter("Q2", 1e-6, "Mho*s^N2", 0, double.PositiveInfinity, 0, 1E5));
            this.FitParameters.Add(new Maths.Fit.FitParameter("N2", 1, string.Empty, 0, 1, 0, 1));
            this.FitParameters.Add(new Maths.Fit.FitParameter("R3", 500, Utils.Symbols.Ohm, double.NegativeInfinity, double.PositiveInfinity, -1E12, 1E12));
            this.FitParameters.Add(new Maths.Fit.FitParameter("Q3", 1e-6, "Mho*s^N3", 0, double.PositiveInfinity, 0, 1E5));
            this.FitParameters.Add(new Maths.Fit.FitParameter("N3", 1, string.Empty, 0, 1, 0, 1));
            // L starts as Fixed. GetDZMathematical has no case for "L", so a derivative requested
            // for it comes out as zero.
            this.FitParameters.Add(new Maths.Fit.FitParameter("L", 1, "m", 0, 10, 0, 10) { Fixed = true });
        }

        /// <summary>
        /// Each accessor returns the live Value with nothing cached, so a change to a FitParameter
        /// shows up in the very next evaluation.
        /// </summary>
        private double R1
        {
            get { return this.FitParameters[0].Value; }
        }

        private double Q1
        {
            get { return this.FitParameters[1].Value; }
        }

        private double N1
        {
            get { return this.FitParameters[2].Value; }
        }

        private double R2
        {
            get { return this.FitParameters[3].Value; }
        }

        private double Q2
        {
            get { return this.FitParameters[4].Value; }
        }

        private double N2
        {
            get { return this.FitParameters[5].Value; }
        }

        private double R3
        {
            get { return this.FitParameters[6].Value; }
        }

        private double Q3
        {
            get { return this.FitParameters[7].Value; }
        }

        private double N3
        {
            get { return this.FitParameters[8].Value; }
        }

        private double L
        {
            get { return this.FitParameters[9].Value; }
        }
        /// <summary>
        /// Return complex value of admittance.
        /// </summary>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public override Maths.Complex GetZ(double frequency)
        {
            // Despite the name, this is the admittance: the reciprocal of the impedance built by
            // GetZImpedanceMathematical.
            return 1/this.GetZImpedance(frequency);
        }

        /// <summary>
        /// This function return the derivative move to Admittance units
        /// </summary>
        /// <param name="p">the derivative parameter</param>
        /// <param name="frequency">the EIS frequency</param>
        /// <returns>Conplex value of the derivative toward the admittance</returns>
        public override Maths.Complex GetDZAdmittance(Maths.Fit.FitParameter p, double frequency)
        {
            // Analytic admittance derivative, consistent with the admittance that GetZ returns;
            // see GetDYMathematical for the −dZ/Z² step.
            return GetDYMathematical(p, frequency);
        }
        /// <summary>
        /// This function return the derivative in Impedance units
        /// </summary>
        /// <param name="p">the derivative parameter</param>
        /// <param name="frequency">the EIS frequency</param>
        /// <returns>Conplex value of the derivative toward the impedance</returns>
        public override Maths.Complex GetDZImpedance(Maths.Fit.FitParameter p, double frequency)
        {
            // Analytic impedance derivative obtained through the chain rule in GetDZMathematical,
            // with no finite-difference step.
            return GetDZMathematical(p, frequency);
        }

        /// <summary>
        /// Return the complex value of the impedance Z(Omega) at the given frequency.
        /// </summary>
        /// <param name="frequency"></param>
        /// <returns></returns>
        private Maths.Complex GetZImpedance(double frequency)
        {
            // All public impedance and admittance values pass through this call, so this is where
            // the complex-arithmetic form is selected.
            return GetZImpedanceMathematical(frequency);
        }

        /// <summary>
        ///  Mathematical transcription of Bisquert Equations as per shpecified in his XLS file.
        /// </summary>
        /// <param name="frequency"></param>
        /// <returns></returns>
        private Maths.Complex GetZImpedanceProcedural(double frequency)
        {
            double b1 = 2 * Math.PI * frequency;// angular frequency
            double l1 = 1 / Math.Pow(R1 * Q1, 1 / N1);//CPE1 knee angular frequency
            double g3 = 1 + 2 * Math.Cos(N1 * Math.PI / 2) * Math.Pow(b1 / l1, N1) + Math.Pow(b1 / l1, 2 * N1);
            double R1r_Eff_Res = R1 * (1 + Math.Cos(N1 * Math.PI / 2) * Math.Pow(b1 / l1, N1)) / g3;//Real part Re[Y_Eff]
            double R1jm_Eff_Res = -R1 * Math.Sin(N1 * Math.PI / 2) * Math.Pow(b1 / l1, N1) / g3;//Im part Im[Y_Eff]

            double l2 = 1 / Math.Pow(R2 * Q2, 1 / N2);//CPE2 knee angular frequency
            double g4 = 1 + 2 * Math.Cos(N2 * Math.PI / 2) * Math.Pow(b1 / l2, N2) + Math.Pow(b1 / l2, 2 * N2);
            double R2r_Eff_Res = R2 * (1 + Math.Cos(N2 * Math.PI / 2) * Math.Pow(b1 / l2, N2)) / g4;//Real part Re[Y_Eff]
            double R2jm_Eff_Res = -R2 * Math.Sin(N2 * Math.PI / 2) * Math.Pow(b1 / l2, N2) / g4;//Im part Im[Y_Eff]

            double l6 = 1 / Math.Pow(R3 * Q3, 1 / N3);//CPE3 knee angular frequency for CPE3
            double g6 = 1 + 2 * Math.Cos(N3 * Math.PI / 2) * Math.Pow(b1 / l6, N3) + Math.Pow(b1 / l6, 2 * N3);
            double R3r_Eff_Res = R3 * (1 + Math.Cos(N3 * Math.PI / 2) * Math.Pow(b1 / l6, N3)) / g6;//Real part Re[Y_Eff]
            double R3jm_Eff_Res = -R3 * Math.Sin(N3 * Math.PI / 2) * Math.Pow(b1 / l6, N3) / g6;//Im part Im[Y_Eff]

            double u4 = R1r_Eff_Res + R2r_Eff_Res;
            double v4 = R1jm_Eff_Res + R2jm_Eff_Res;
            double y1 = Math.Pow(Math.Pow(R1r_Eff_Res, 2) + Math.Pow(R1jm_Eff_Res, 2), 0.5);
            double z1 = Math.Pow(Math.Pow(R2r_Eff_Res, 2) + Math.Pow(R2jm_Eff_Res, 2), 0.5);
            double y3 = Math.Pow(Math.Pow(R3r_Eff_Res, 2) + Math.Pow(R3jm_Eff_Res, 2), 0.5);
            double x4 = Math.Pow(Math.Pow(u4, 2) + Math.Pow(v4, 2), 0.5);
            double p11 = L / Math.Pow(2, 0.5) * Math.Pow(x4 / y3 + (u4 * R3r_Eff_Res + v4 * R3jm_Eff_Res) / Math.Pow(y3, 2), 0.5);
            double j12 = L / Math.Pow(2, 0.5) * Math.Pow(Math.Abs(x4 / y3 - (u4 * R3r_Eff_Res + v4 * R3jm_Eff_Res) / Math.Pow(y3, 2)), 0.5);
            double e17 = (R2r_Eff_Res * Math.Pow(y1, 2) + R1r_Eff_Res * Math.Pow(z1, 2)) / Math.Pow(x4, 2);
            double f17 = (R2jm_Eff_Res * Math.Pow(y1, 2) + R1jm_Eff_Res * Math.Pow(z1, 2)) / Math.Pow(x4, 2);
            double i17 = p11 / (Math.Pow(p11, 2) + Math.Pow(j12, 2));
            double j18 = -j12 / (Math.Pow(p11, 2) + Math.Pow(j12, 2));
            double p17 = L * (e17 * i17 - f17 * j18);
            double s17 = L * (e17 * j18 + f17 * i17);
            double e18 = L * (u4 - 2 * e17);
            double f18 = L * (v4 - 2 * f17);
            double j17 = (e18) * i17 - (f18) * j18;
            double m17 = (e18) * j18 + (f18) * i17;
            double a18 = Math.Cosh(2 * p11) - Math.Cos(2 * j12);
            double d18 = j17 * Math.Sinh(2 * p11) + m17 * Math.Sin(2 * j12);
            double e10 = -j17 * Math.Sin(2 * j12) + m17 * Math.Sinh(2 * p11);
            double h18 = 4 * (p17 * Math.Sinh(p11) * Math.Cos(j12) + s17 * Math.Cosh(p11) * Math.Sin(j12));
            double k18 = 4 * (s17 * Math.Sinh(p11) * Math.Cos(j12) - p17 * Math.Cosh(p11) * Math.Sin(j12));
            double b14 = L * e17 + (h18 + d18) / a18;
            double f14 = L * f17 + (k18 + e10) / a18;
            return new Maths.Complex(b14, f14);
        }

        /// <summary>
        /// Impedance of a resistor r in parallel with a CPE of coefficient q and exponent n: Y =
        /// 1/r + q·(jω)^n with ω = 2πf, and Z = 1/Y. Example: r = 500, q = 1e-6, n = 1 at ω = 2000
        /// rad/s gives Y = 0.002 + 0.002j and Z = 250 − 250j.
        /// </summary>
        private static Maths.Complex Z_RQ(double r, double q, double n, double frequency)
        {
            // With r or q equal to zero, the CPE term is dropped and r comes back as a real value.
            // r = 0 gives a short and q = 0 gives a plain resistor, and 1/r is never evaluated
            // with r = 0.
            if (r == 0 || q == 0)
            {
                return (Maths.Complex)r;
            }
            // jω in rad/s. It is raised to the real power n with the ^ operator of Maths.Complex,
            // so n = 1 leaves it as jω.
            Maths.Complex zStep1 = new Maths.Complex(0, 2 * Math.PI * frequency);
            Maths.Complex zStep2 = zStep1 ^ n;
            Maths.Complex zStep3 = q * zStep2;
            Maths.Complex zStep4 = 1 / r + zStep3;
            return 1 / zStep4;
        }

        /// <summary>
        ///  Mathematical transcription of Bisquert Equations as per shpecified in his XLS file
        /// </summary>
        /// <param name="frequency"></param>
        /// <returns></returns>
        private Maths.Complex GetZImpedanceMathematical(double frequency)
        {
            // z1 and z2 are the two side branches. zWsRaw is the third branch, which enters only
            // through zWs.
            Maths.Complex z1 = Z_RQ(this.R1, this.Q1, this.N1, frequency);
            Maths.Complex z2 = Z_RQ(this.R2, this.Q2, this.N2, frequency);
            Maths.Complex zWsRaw = Z_RQ(this.R3, this.Q3, this.N3, frequency);

            // zWs = sqrt(z3/(z1+z2)), and L/zWs is the argument of both sinh and coth below. The
            // derivative helpers build the same argument as L·sqrt((z1+z2)/z3).
            Maths.Complex zWs = (zWsRaw / (z1 + z2)) ^ 0.5;

            // zRts is z1 and z2 in parallel, z1·z2/(z1+z2). With z1 = z2 = z it is z/2.
            Maths.Complex zRts = (z1 * z2) / (z1 + z2);
            Maths.Complex zWs1 = zWs * (2 / Maths.Complex.Sinh(this.L / zWs));

            Maths.Complex zRtsWs1 = L + zWs1;
            // First term: zRts·(L + 2·zWs/sinh(L/zWs)).
            Maths.Complex result = zRts * zRtsWs1;

            // Second term: zWs·(z1²+z2²)/(z1+z2)·coth(L/zWs). With z1 = z2 = z the middle factor
            // reduces to z. Both terms are symmetric in z1 and z2, which is why dZdX1 and dZdX2
            // mirror each other.
            Maths.Complex z1z2 = (z1 ^ 2) + (z2 ^ 2);
            Maths.Complex z1z2zs = z1z2 / (z1 + z2);
            Maths.Complex coth = Maths.Complex.Coth(this.L / zWs);
            Maths.Complex z1z2zscoth = z1z2zs * coth;

            return result + zWs * z1z2zscoth;
        }

        private Maths.Complex GetDYProcedural(Maths.Fit.FitParameter p, double frequency)
        {
            if (this.IsRelevantDerivative(p))
            {
                double h = p.Value / 1E6;
                Maths.Complex v0 = GetZ(frequency);
                p.Value += h;
                Maths.Complex vh = GetZ(frequency);
                p.Value -= h;

                return (vh - v0) / h;
            }

            return Maths.Complex.Zero;
        }

        private Maths.Complex GetDZProcedural(Maths.Fit.FitParameter p, double frequency)
        {
            if (this.IsRelevantDerivative(p))
            {
                double h = p.Value / 1E6;
                Maths.Complex v0 = GetZImpedance(frequency);
                p.Value += h;
                Maths.Complex vh = GetZImpedance(frequency);
                p.Value -= h;

                return (vh - v0) / h;
            }

            return Maths.Complex.Zero;
        }

        /// <summary>
        /// Because Z = 1/Y, dZ/dY = −1/Y² = −Z². The R, Q and N helpers below multiply this by
        /// dY/dr, dY/dq or dY/dn respectively.
        /// </summary>
        private static Maths.Complex dZdY_RQ(double r, double q, double n, double frequency)
        {
            Maths.Complex zRQ = Z_RQ(r, q, n, frequency);
            return -1 * (zRQ ^ 2);
        }

        private static Maths.Complex dZdR_RQ(double r, double q, double n, double frequency)
        {
            if (r == 0)
            {
                return dZdY_RQ(r, q, n, frequency) * Double.MinValue;
            }
            else
            {
                // dY/dr = −1/r², so dZ/dr = (−Z²)·(−1/r²) = Z²/r². Example: r = 500 and Z = 250 −
                // 250j give Z² = −125000j, so the result is −0.5j.
                return dZdY_RQ(r, q, n, frequency) * -1 / (r * r);
            }
        }

        /// <summary>
        /// dY/dq = (jω)^n, giving dZ/dq = −Z²·(jω)^n. jω is rebuilt here the same way Z_RQ builds
        /// it.
        /// </summary>
        private static Maths.Complex dZdQ_RQ(double r, double q, double n, double frequency)
        {
            Maths.Complex zStep1 = new Maths.Complex(0, 2 * Math.PI * frequency);
            Maths.Complex zStep2 = zStep1 ^ n;
            return dZdY_RQ(r, q, n, frequency) * zStep2;
        }

        /// <summary>
        /// Since d(a^n)/dn = a^n·ln a, dY/dn = q·(jω)^n·ln(jω). The result is therefore
        /// −Z²·q·ln(jω)·(jω)^n, using the complex logarithm from Maths.Complex.
        /// </summary>
        private static Maths.Complex dZdN_RQ(double r, double q, double n, double frequency)
        {
            Maths.Complex zStep1 = new Maths.Complex(0, 2 * Math.PI * frequency);
            Maths.Complex zStep2 = zStep1 ^ n;
            Maths.Complex zStep3 = dZdY_RQ(r, q, n, frequency) * q;
            Maths.Complex zStep4 = zStep3 * Maths.Complex.Log(zStep1);
            return zStep4 * zStep2;
        }

        /// <summary>
        /// Used by GetDZMathematical as the factor ∂Z/∂z1 for R1, Q1 and N1. It has the prefactor
        /// L/(z1+z2)² and a bracket of a z2² term plus terms in the sinh and coth of the shared
        /// argument.
        /// </summary>
        private Maths.Complex dZdX1(double frequency)
        {
            Maths.Complex z1 = Z_RQ(this.R1, this.Q1, this.N1, frequency);
            Maths.Complex z2 = Z_RQ(this.R2, this.Q2, this.N2, frequency);
            Maths.Complex zWsRaw = Z_RQ(this.R3, this.Q3, this.N3, frequency);

            // This zWs is the reciprocal of the one in GetZImpedanceMathematical, so L·zWs here
            // equals L/zWs there. The two definitions must be changed together.
            Maths.Complex zWs = ((z1 + z2) / zWsRaw) ^ 0.5;

            Maths.Complex b46 = L / ((z1 + z2) ^ 2);
            Maths.Complex c46 = L * (zWs);
            Maths.Complex d46 = (z2 ^ 2);

            Maths.Complex coth = Maths.Complex.Coth(c46);
            Maths.Complex sinh = Maths.Complex.Sinh(c46);
            Maths.Complex sinh2 = Maths.Complex.Sinh(c46) ^ 2;

            // The returned value is b46 multiplied by the sum d46 + e46 − f46 + g46. e46 divides
            // by c·sinh(c) and f46 divides by 2·sinh²(c), so both depend on sinh of the shared
            // argument being nonzero.
            Maths.Complex e46 = ((2 * (z2 ^ 2)) - (z1 * z2 * (1 + (c46 * coth)))) / (c46 * sinh);
            Maths.Complex f46 = ((z1 ^ 2) + (z2 ^ 2)) / (2 * sinh2);
            Maths.Complex g46 = (((z1 ^ 2) + (4 * z1 * z2) - (3 * (z2 ^ 2))) * coth) / (2 * c46);

            return b46 * (d46 + e46 - f46 + g46);
        }

        /// <summary>
        /// Mirror of dZdX1 with z1 and z2 exchanged, and the factor ∂Z/∂z2 for R2, Q2 and N2. d49
        /// uses z1², e49 starts from 2·z1², and g49's polynomial −3z1² + 4z1z2 + z2² is the
        /// reversed form of the one in dZdX1.
        /// </summary>
        private Maths.Complex dZdX2(double frequency)
        {
            Maths.Complex z1 = Z_RQ(this.R1, this.Q1, this.N1, frequency);
            Maths.Complex z2 = Z_RQ(this.R2, this.Q2, this.N2, frequency);
            Maths.Complex zWsRaw = Z_RQ(this.R3, this.Q3, this.N3, frequency);

            Maths.Complex zWs = ((z1 + z2) / zWsRaw) ^ 0.5;

            Maths.Complex b49 = L / ((z1 + z2) ^ 2);
            Maths.Complex c49 = L * (zWs);
            Maths.Complex d49 = (z1 ^ 2);

            Maths.Complex coth = Maths.Complex.Coth(c49);
            Maths.Complex sinh = Maths.Complex.Sinh(c49);
            Maths.Complex sinh2 = Maths.Complex.Sinh(c49) ^ 2;

            Maths.Complex e49 = ((2 * (z1 ^ 2)) - (z1 * z2 * (1 + (c49 * coth)))) / (c49 * sinh);
            Maths.Complex f49 = ((z1 ^ 2) + (z2 ^ 2)) / (2 * sinh2);
            Maths.Complex g49 = (((-3 * (z1 ^ 2)) + (4 * z1 * z2) + (z2 ^ 2)) * coth) / (2 * c49);


            return b49 * (d49 + e49 - f49 + g49);
        }

        /// <summary>
        /// Factor ∂Z/∂z3 for R3, Q3 and N3. z3 enters Z only through the argument
        /// L·sqrt((z1+z2)/z3), so there is no standalone z1² or z2² term. The prefactor becomes
        /// L/(2·(z1+z2)·z3).
        /// </summary>
        private Maths.Complex dZdX3(double frequency)
        {
            Maths.Complex z1 = Z_RQ(this.R1, this.Q1, this.N1, frequency);
            Maths.Complex z2 = Z_RQ(this.R2, this.Q2, this.N2, frequency);
            Maths.Complex zWsRaw = Z_RQ(this.R3, this.Q3, this.N3, frequency);

            Maths.Complex zWs = ((z1 + z2) / zWsRaw) ^ 0.5;

            Maths.Complex b52 = L / (2 * (z1 + z2) * zWsRaw);
            Maths.Complex c52 = L * (zWs);

            Maths.Complex coth = Maths.Complex.Coth(c52);
            Maths.Complex sinh = Maths.Complex.Sinh(c52);
            Maths.Complex sinh2 = Maths.Complex.Sinh(c52) ^ 2;

            Maths.Complex e52 = 2 * z1 * z2 * (1 + (c52 * coth)) / (c52 * sinh);
            // f52 combines the 1/sinh² and coth/c contributions, both weighted by z1² + z2².
            Maths.Complex f52 = ((z1 ^ 2) + (z2 ^ 2)) * ((1 / sinh2) + (coth / c52));

            return b52 * (e52 + f52);
        }

        /// <summary>
        /// Chain rule: the derivative of the named parameter's branch impedance times ∂Z/∂(that
        /// branch). For example, "Q2" gives dZdQ_RQ(R2, Q2, N2)·dZdX2. Parameters are matched by
        /// name, so renaming one in the constructor without updating this switch silently yields
        /// zero.
        /// </summary>
        private Maths.Complex GetDZMathematical(Maths.Fit.FitParameter p, double frequency)
        {
            if (this.IsRelevantDerivative(p))
            {
                switch (p.Name)
                {
                    case "R1": return dZdR_RQ(this.R1, this.Q1, this.N1, frequency) * dZdX1(frequency);
                    case "Q1": return dZdQ_RQ(this.R1, this.Q1, this.N1, frequency) * dZdX1(frequency);
                    case "N1": return dZdN_RQ(this.R1, this.Q1, this.N1, frequency) * dZdX1(frequency);
                    case "R2": return dZdR_RQ(this.R2, this.Q2, this.N2, frequency) * dZdX2(frequency);
                    case "Q2": return dZdQ_RQ(this.R2, this.Q2, this.N2, frequency) * dZdX2(frequency);
                    case "N2": return dZdN_RQ(this.R2, this.Q2, this.N2, frequency) * dZdX2(frequency);
                    case "R3": return dZdR_RQ(this.R3, this.Q3, this.N3, frequency) * dZdX3(frequency);
                    case "Q3": return dZdQ_RQ(this.R3, this.Q3, this.N3, frequency) * dZdX3(frequency);
                    case "N3": return dZdN_RQ(this.R3, this.Q3, this.N3, frequency) * dZdX3(frequency);
                    // "L" and any name not listed land here and contribute a zero derivative.
                    default: return Maths.Complex.Zero;
                }
            }

            // Zero is also returned whenever IsRelevantDerivative rejects p.
            return Maths.Complex.Zero;

        }

        /// <summary>
        /// Since Y = 1/Z, dY/dp = −(dZ/dp)/Z². The impedance is recomputed here, so Z and dZ always
        /// come from the same parameter values.
        /// </summary>
        private Maths.Complex GetDYMathematical(Maths.Fit.FitParameter p, double frequency)
        {
            if (this.IsRelevantDerivative(p))
            {
                Maths.Complex z = GetZImpedanceMathematical(frequency);
                Maths.Complex dZ = GetDZMathematical(p, frequency);
                // Example: with Z = 250 − 250j, Z² = −125000j, so the returned value is dZ
                // multiplied by 1/(125000j) = −8e-6j.
                return (-1/(z^2)) * dZ;
            }

            return Maths.Complex.Zero;
        }

    }
}
