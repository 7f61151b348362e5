/*
 * Per-channel object that ImpedanceAnalyzerDSGS creates for both its X and Y channels and hands to
 * the channel calculations during sampling; its DC bias offset reads as zero, in line with those
 * calculations passing BNC-biased values through unchanged.
 */
using System;
using LanvaVan.Maths;

namespace LanvaVan.Renteria.FIA.DSGS
{
    class ImpedanceChannelDSGS : ImpedanceChannel
    {
        #region DCBiasOffset
        /// <summary>
        /// Reads as zero for every channel, so an offset correction taken from it has no effect.
        /// </summary>
        public double DCBiasOffset
        {
            get { return 0; }
            set { throw new NotImplementedException(); }
        }
        #endregion

        #region Gain

        public double Gain
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        #endregion
        #region Overload_Occured

        public bool Overload_Occured
        {
            get { throw new NotImplementedException(); }
        }
        #endregion

        #region GainReset

        public void GainReset()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region GainPredict

        public double GainPredict(double expectedBncVoltage, double preferedResolution)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region GainLastOverload

        public double GainLastOverload
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }
        #endregion

        #region GainLastUnderload

        public double GainLastUnderload
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }
        #endregion

        #region GainMinimum

        public double GainMinimum
        {
            get { throw new NotImplementedException(); }
        }
        #endregion

        #region GainMaximum

        public double GainMaximum
        {
            get { throw new NotImplementedException(); }
        }
        #endregion

    }
}
