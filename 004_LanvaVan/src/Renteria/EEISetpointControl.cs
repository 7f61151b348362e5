using System;
using System.Runtime.InteropServices;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Iterface to control the specific setpoints of an electrochemical interface.
    /// </summary>
    [ComVisible(false)]
    public class EEISetpointControl : EObjectBase
    {
        #region Fields

        private const int EmbeddedFunctionId = 18;

        private enum Method
        {
            Delete = 59,
            GetResultingSetpoint = 60,
            SetResultingSetpoint = 61,
            SetActualSetpoint = 63,
            GetSetpointActual = 65,
            ResetAllSetpoints = 68,
            ReleaseSetpoint = 70,
            RemoveAllSetpoints = 78,
            AddSetpoint = 81,
            GetECalcPropertySum = 86
        }

        private int _handle;

        private readonly FunctionCallLayer _fcl;

        private ECalcSumProperty _eCalcSumProperty;

        #endregion

        #region Constructors

        /// <summary>
        /// called from object-factory 
        /// </summary>
        internal EEISetpointControl(int handle, FunctionCallLayer fcl)
        {
            _fcl = fcl;
            _fcl.AddRef();

            _handle = handle;
        }

        #endregion

        #region Object Methods

        protected override void OnFinalRelease(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    // The sum property is released before the embedded object is deleted, and the
                    // FCL reference is dropped last.
                    if (_eCalcSumProperty != null)
                    {
                        try
                        {
                            _eCalcSumProperty.Release();
                        }
                        catch (Exception e)
                        {
                            EcoTrace.TraceError("{0}.OnFinalRelease 1 exception : {1}", this, e.Message);
                        }
                    }
                    _eCalcSumProperty = null;

                    if (_handle != 0)
                    {
                        try
                        {
                            // Delete is skipped when the FCL is no longer initialized, but the
                            // handle is still cleared.
                            if (_fcl.IsInitialized)
                            {
                                Delete();
                            }
                        }
                        catch (Exception e)
                        {
                            EcoTrace.TraceError("{0}.OnFinalRelease 2 exception : {1}", this, e.Message);
                        }
                    }
                    _handle = 0;

                    if (_fcl != null)
                    {
                        // This balances the AddRef from the constructor, so it must run exactly
                        // once, which m_Disposed guards.
                        _fcl.Release();
                    }
                }
                m_Disposed = true;
            }
        }

        /// <summary>
        /// Call 'delete' method of FCL to release object and memory in server.
        /// </summary>
        private void Delete()
        {
            // result we don't need.
            int result = -1;

            // The second slot is a placeholder output; its value is ignored.
            object[] parameters = { _handle, result };

            _fcl.CallEmbeddedFunction(
                EmbeddedFunctionId,
                (int)EEISetpointControl.Method.Delete, ref parameters);

            _handle = 0;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Get current resulting setpoint.
        /// </summary>
        internal double GetSetpoint()
        {
            object[] parameters = { _handle, 0.0, 0 };

            _fcl.CallEmbeddedFunction(EmbeddedFunctionId,
                                      (int)EEISetpointControl.Method.GetResultingSetpoint, ref parameters);

            // The status comes back as an int and is reinterpreted as unsigned, so codes with the
            // high bit set map correctly.
            EmbRetVal ret = (EmbRetVal)(uint)Convert.ToInt32(parameters[2]);
            if (ret != EmbRetVal.S_OK)
            {
                throw ApkException.CreateException("Error getting resulting setpoint of embedded EISetpointControl object.", ret);
            }

            return Convert.ToDouble(parameters[1]); // setpoint
        }

        /// <summary>
        /// Set/update the actual setpoint 
        /// </summary>
        internal void SetActualSetpoint(EEISetpoint sp, double voltage)
        {
            EmbRetVal embRetVal = EmbRetVal.E_DEFAULT_INIT;
            // This call is addressed by the setpoint's handle alone, not by the control's handle.
            object[] parameters = { sp.Handle, voltage, (int)embRetVal };

            _fcl.CallEmbeddedFunction(EmbeddedFunctionId, (int)EEISetpointControl.Method.SetActualSetpoint, ref parameters);

            int retVal = Convert.ToInt32(parameters[2]);
            embRetVal = (EmbRetVal)(uint)retVal;
            if (retVal != (int)EmbRetVal.S_OK)
            {
                throw ApkException.CreateException(String.Format("EEISetpointControl.SetActualSetpoint return {0:x}", embRetVal), embRetVal);
            }
        }

        /// <summary>
        /// set/update the setpoint <paramref name="sp"/> with the required resulting voltage on the ampl. sum input
        /// This method updated all resulting setpoints to match up the specified setpoint! 
        /// </summary>
        internal void SetResultingSetpoint(EEISetpoint sp, double voltage)
        {
            EmbRetVal embRetVal = EmbRetVal.E_DEFAULT_INIT;
            // The embedded side recomputes every resulting setpoint so that their sum matches the
            // given voltage for this setpoint.
            object[] parameters = { _handle, sp.Handle, voltage, (int)embRetVal };

            _fcl.CallEmbeddedFunction(EmbeddedFunctionId, (int)EEISetpointControl.Method.SetResultingSetpoint, ref parameters);

            int retVal = Convert.ToInt32(parameters[3]);
            embRetVal = (EmbRetVal)(uint)retVal;

            if (retVal != (int)EmbRetVal.S_OK)
            {
                throw ApkException.CreateException(String.Format("EEISetpointControl.ResetAllSetpoints return {0:x}", embRetVal), embRetVal);
            }
        }
        
        internal double GetActualSetpoint(EEISetpoint sp)
        {
            EmbRetVal embRetVal = EmbRetVal.E_DEFAULT_INIT;
            double setpointVoltage = 0.0;
            object[] parameters = { sp.Handle, setpointVoltage, (int)embRetVal };

            _fcl.CallEmbeddedFunction(EmbeddedFunctionId, (int)EEISetpointControl.Method.GetSetpointActual, ref parameters);

            int retVal = Convert.ToInt32(parameters[2]);
            embRetVal = (EmbRetVal)(uint)retVal;
            if (retVal != (int)EmbRetVal.S_OK)
            {
                throw ApkException.CreateException(String.Format("EEISetpointControl.GetResultingSetpoint return {0:x}", embRetVal), embRetVal);
            }

            return Convert.ToDouble(parameters[1]);
        }

        /// <summary>
        /// Every controller (analog or digital) has setpoints (tiny registers that hold the resulting EI-SetpointValue). This method resets all setpoints to zero.
        /// </summary>
        public void ResetSetpoints()
        {
            ResetAllSetpoints();
        }

        /// <summary>
        /// Every controller (analog or digital) has setpoints (tiny registers that hold the resulting EI-SetpointValue). This method resets all setpoints to zero.
        /// </summary>
        private void ResetAllSetpoints()
        {
            EmbRetVal embRetVal = EmbRetVal.E_DEFAULT_INIT;
            object[] parameters = { _handle, (int)embRetVal };

            _fcl.CallEmbeddedFunction(EmbeddedFunctionId, (int)EEISetpointControl.Method.ResetAllSetpoints, ref parameters);

            int retVal = Convert.ToInt32(parameters[1]);
            embRetVal = (EmbRetVal)(uint)retVal;
            if (retVal != (int)EmbRetVal.S_OK)
            {
                throw ApkException.CreateException(String.Format("EEISetpointControl.ResetAllSetpoints return {0:x}", embRetVal), embRetVal);
            }
        }

        /// <summary>
        /// Every controller (analog or digital) has setpoints (tiny registers that hold the resulting EI-SetpointValue). This method removes all setpoints.
        /// </summary>
        public void RemoveAllSetpoints()
        {
            EmbRetVal embRetVal = EmbRetVal.E_DEFAULT_INIT;
            object[] parameters = { _handle, (int)embRetVal };
            _fcl.CallEmbeddedFunction(EmbeddedFunctionId, (int)EEISetpointControl.Method.RemoveAllSetpoints, ref parameters);

            int retVal = Convert.ToInt32(parameters[1]);
            embRetVal = (EmbRetVal)(uint)retVal;
            if (retVal != (int)EmbRetVal.S_OK)
            {
                // Unlike the reset and get calls, this exception carries no EmbRetVal code.
                throw new ApkException(String.Format("EEISetpointControl.RemoveAllSetpoints return {0:x}", embRetVal));
            }
        }

        /// <summary>
        /// Every scan-cell has setpoints (tiny registers that hold the voltage) for maximum 2 EIs only. This method adds the EI setpoint of the specified cell.
        /// </summary>
        public void AddSetpoint(int setpointHandle, string propertyName, ActiveEI activeEI)
        {
            EmbRetVal embRetVal = EmbRetVal.E_DEFAULT_INIT;
            // The property name is converted to the embedded id before the call. The active EI
            // value selects which EI the setpoint belongs to.
            int propId = PropertyName.ConvertToEmbeddedId(propertyName);
            object[] parameters = { _handle, propId, setpointHandle, (int)activeEI, (int)embRetVal };

            _fcl.CallEmbeddedFunction(EmbeddedFunctionId, (int)EEISetpointControl.Method.AddSetpoint, ref parameters);

            int retVal = Convert.ToInt32(parameters[4]);
            embRetVal = (EmbRetVal)(uint)retVal;
            if (retVal != (int)EmbRetVal.S_OK)
            {
                throw new ApkException(String.Format("EEISetpointControl.AddSetpoint return {0:x}", embRetVal));
            }
        }

        /// <summary>
        /// Every controller (analog or digital) has setpoints (tiny registers that hold the resulting EI-SetpointValue). This method resets the setpoint identifies with the given handle to zero.
        /// </summary>
        public void ReleaseSetpoint(int setpointHandle)
        {
            EmbRetVal embRetVal = EmbRetVal.E_DEFAULT_INIT;
            object[] parameters = { setpointHandle, (int)embRetVal };

            _fcl.CallEmbeddedFunction(EmbeddedFunctionId, (int)EEISetpointControl.Method.ReleaseSetpoint, ref parameters);

            int retVal = Convert.ToInt32(parameters[1]);
            embRetVal = (EmbRetVal)(uint)retVal;
            if (retVal != (int)EmbRetVal.S_OK)
            {
                throw new ApkException(String.Format("EEISetpointControl.ReleaseSetpoint return {0:x}", embRetVal));
            }
        }

        /// <summary>
        /// Every controller (analog or digital) has setpoints (tiny registers that hold the resulting EI-SetpointValue). This method resets the given setpoint to zero.
        /// </summary>
        public void ReleaseSetpoint(EEISetpoint sp)
        {
            // A handle of zero means there is no embedded setpoint, so nothing is sent.
            if (sp.Handle == 0)
            {
                return;
            }
            ReleaseSetpoint(sp.Handle);
        }

        public ECalcSumProperty ECalcSumProperty
        {
            get
            {
                // The sum property is fetched once and cached, and released in OnFinalRelease. A
                // null result is not cached, so the call is retried on the next access.
                if (_eCalcSumProperty == null)
                {
                    _eCalcSumProperty = GetECalcSumProperty();
                }
                return _eCalcSumProperty;
            }
        }

        private ECalcSumProperty GetECalcSumProperty()
        {
            int handle = 0;
            object[] parameters = { _handle, handle };

            _fcl.CallEmbeddedFunction(EmbeddedFunctionId,
                                      (int)EEISetpointControl.Method.GetECalcPropertySum, ref parameters);

            // A returned handle of zero means the embedded side has no sum property, and null is
            // returned.
            if ((handle = Convert.ToInt32(parameters[1])) != 0)
            {
                return new ECalcSumProperty(_fcl, handle);
            }
            return null;
        }

        #endregion

        #region Attributes

        #endregion
    }
}
