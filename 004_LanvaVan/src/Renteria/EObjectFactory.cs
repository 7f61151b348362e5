/*
 * Creates embedded-side objects and wraps their handles in managed objects. The objects are raw,
 * calculated, time and sum properties, parameters, property buffers and collections, segment items
 * and DAC setpoints. Each method that talks to the embedded side packs its inputs into an object
 * array and calls FunctionCallLayer.CallEmbeddedFunction with a factory type and a function id. It
 * then reads the handle and the status back from array slots that the call overwrites. Failure
 * handling differs from method to method: some throw ApkException, some return null or 0, and some
 * wrap the handle without checking it.
 */
using System;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public sealed class EObjectFactory
    {
        private EObjectFactory()
        {
            // Prevents unwanted instanciation
        }

        /// <summary>
        /// Passes the same fcl to the wrapper, so later calls on the ERawProperty go through the
        /// layer that created it. A failed creation throws before the wrapper is constructed.
        /// </summary>
        public static ERawProperty CreateERawProperty(FunctionCallLayer fcl)
        {
            return new ERawProperty(CreateERawPropertyHandle(fcl), fcl);
        }

        internal static int CreateERawPropertyHandle(FunctionCallLayer fcl)
        {
            int handle = (int)ID_EI_ID.ID_INVALID;
            EmbRetVal error = EmbRetVal.E_DEFAULT_INIT;

            // The array holds boxed copies, so the call never updates the locals handle and error.
            // Results are read from parameters[0] (handle) and parameters[1] (status).
            object[] parameters = new object[] { handle, (int)error };

            fcl.CallEmbeddedFunction(
                                    (int)ID_EI_TYPE.ET_EOBJ_FACTORY,
                                    (int)EI_FCT_FACTORY.EI_FIFUNC_CREATE_RAWPROPERTY,
                                    ref parameters);
            // Any status other than S_OK throws, and the exception carries that status.
            if (Convert.ToInt32(parameters[1]) != (int)EmbRetVal.S_OK)
                throw new ApkException("Could not create ERawPropertyHandle", (EmbRetVal)Convert.ToInt32(parameters[1]));

            return Convert.ToInt32(parameters[0]);
        }

        /// <summary>
        /// The voltage variant uses EC_LIN_VOLT with both multiplier and offset. Like the current
        /// variant, it goes through the six-slot overload, which returns null instead of throwing
        /// on failure.
        /// </summary>
        public static ECalcProperty CreateECalcVoltageProperty(ERawProperty eRawproperty, float multiplier, float offset,
                                                           bool bArray, FunctionCallLayer fcl)
        {
            return CreateECalcProperty(eRawproperty, multiplier, offset, bArray, (int)CalcType.EC_LIN_VOLT, fcl);
        }

        /// <summary>
        /// Uses EC_IFIX with the offset fixed at 0.
        /// </summary>
        public static ECalcProperty CreateECalcCurrentProperty(ERawProperty eRawproperty, float multiplier, bool bArray,
                                                                FunctionCallLayer fcl)
        {
            return CreateECalcProperty(eRawproperty, multiplier, 0.0F, bArray, (int)CalcType.EC_IFIX, fcl);
        }

        /// <summary>
        /// Uses the ten-slot overload with no range object and a calibration factor of 1.0. The
        /// Handle of calcCurrent and integrator is read unconditionally, so both must be non-null.
        /// </summary>
        public static ECalcProperty CreateECalcIntegratedCurrentProperty(
            ERawProperty eRawproperty,
            float multiplier,
            bool bArray,
            ECalcProperty calcCurrent,
            EObjectBase integrator,
            FunctionCallLayer fcl)
        {
            return CreateECalcProperty(eRawproperty, multiplier, 0.0F, bArray, (int)CalcType.EC_ICAL_PROP_CURRENT,
                calcCurrent, integrator, null, 1.0F, fcl);
        }

        /// <summary>
        /// Like the integrated-current variant but with EC_QMEAS_PROP_CURRENT, a current-range
        /// object and the caller's calibration factor. If getCurrentRange is null, handle 0 is sent
        /// in its place.
        /// </summary>
        public static ECalcProperty CreateECalcQMeasProperty(ERawProperty eRawproperty,
                                                            float multiplier,
                                                            bool bArray,
                                                            ECalcProperty calcCurrent,
                                                            EObjectBase integrator,
                                                            EObjectBase getCurrentRange,
                                                            float calibrationFactor,
                                                            FunctionCallLayer fcl)
        {
            return CreateECalcProperty(eRawproperty, multiplier, 0.0F, bArray, (int)CalcType.EC_QMEAS_PROP_CURRENT,
                    calcCurrent, integrator, getCurrentRange, calibrationFactor, fcl);
        }

        /// <summary>
        /// Builds a ten-slot array: raw handle, multiplier, offset, array count, type, current,
        /// integrator, range, calibration factor and status. The status comes back in slot 9 and
        /// the new handle in slot 0. A non-S_OK status leaves handle at 0, so the method returns
        /// null.
        /// </summary>
        private static ECalcProperty CreateECalcProperty(ERawProperty eRawproperty,
                                                            float multiplier, float offset, bool bArray, int typeProperty,
                                                            ECalcProperty calcCurrent, EObjectBase integrator, EObjectBase getCurrentRange,
                                                            float calibrationFactor,
                                                            FunctionCallLayer fcl)
        {
            int handle = 0;
            int nbArray = 0;
            EmbRetVal error = EmbRetVal.E_DEFAULT_INIT;

            // A true bArray always throws ApkException, so only scalar properties get created and
            // nbArray is always sent as 0.
            if (bArray)
            {
                nbArray = 1;
                throw new ApkException("bArray!");
            }

            // A null raw property is sent as handle 0.
            int hndlRaw = 0;
            if (eRawproperty != null)
                hndlRaw = eRawproperty.Handle;

            int hndlRange = 0;
            if (getCurrentRange != null)
                hndlRange = getCurrentRange.Handle;

            // calcCurrent.Handle and integrator.Handle are read without null checks. A null
            // argument throws NullReferenceException, and a type that keeps the base Handle throws
            // ApkException.
            object[] parameters = new object[] {
                hndlRaw, multiplier, offset, nbArray, typeProperty, calcCurrent.Handle, integrator.Handle, hndlRange,calibrationFactor, (int)error};

            fcl.CallEmbeddedFunction(
                (int)ID_EI_TYPE.ET_EOBJ_FACTORY,
                (int)EI_FCT_FACTORY.EI_FIFUNC_CREATE_CALCPROP,
                ref parameters);

            if (Convert.ToInt32(parameters[9]) == (int)EmbRetVal.S_OK)
            {
                handle = Convert.ToInt32(parameters[0]);
            }

            if (handle == 0)
                return null;

            return new ECalcProperty(handle, fcl);
        }

        /// <summary>
        /// Treats a handle of 0 from CreateEProperty as failure and returns null.
        /// </summary>
        private static ECalcProperty CreateECalcProperty(ERawProperty eRawproperty, float multiplier, float offset,
                                                         bool bArray, int typeProperty, FunctionCallLayer fcl)
        {
            int handle = CreateEProperty(eRawproperty, multiplier, offset, bArray, typeProperty, fcl);
            if (handle == 0)
                return null;
            else
                return new ECalcProperty(handle, fcl);
        }

        /// <summary>
        /// A time property needs no raw source. It returns null when handle creation yields 0.
        /// </summary>
        public static ETimeProperty CreateETimeProperty(FunctionCallLayer fcl)
        {
            int hndl = CreateETimePropertyHandle(fcl);
            if (hndl == 0)
                return null;

            return new ETimeProperty(hndl, fcl);
        }

        /// <summary>
        /// Sends EC_TIME with a null raw property and zero multiplier and offset.
        /// </summary>
        public static int CreateETimePropertyHandle(FunctionCallLayer fcl)
        {
            return CreateEProperty(null, 0.0F, 0.0F, false, (int)CalcType.EC_TIME, fcl);
        }

        /// <summary>
        /// Six-slot variant of the calculated-property call: raw handle, multiplier, offset, array
        /// count, type and status. It compares the status in slot 5 with the literal 0, returns
        /// slot 0 on a match and returns 0 otherwise.
        /// </summary>
        private static int CreateEProperty(ERawProperty eRawProperty,
                                            float multiplier,
                                            float offset,
                                            bool bArray,
                                            int typeProperty,
                                            FunctionCallLayer fcl)
        {
            int nbArray = 0;
            EmbRetVal error = EmbRetVal.E_DEFAULT_INIT;

            if (bArray)
            {
                nbArray = 1;
                throw new ApkException("bArray!");
            }

            int hndlRaw = 0;
            if (eRawProperty != null)
                hndlRaw = eRawProperty.Handle;

            object[] parameters = new object[] { hndlRaw, multiplier, offset, nbArray,
                                                typeProperty, (int)error };

            fcl.CallEmbeddedFunction(
                (int)ID_EI_TYPE.ET_EOBJ_FACTORY,
                (int)EI_FCT_FACTORY.EI_FIFUNC_CREATE_CALCPROP,
                ref parameters);

            if (Convert.ToInt32(parameters[5]) == 0)
                return Convert.ToInt32(parameters[0]);

            return 0;
        }

        /// <summary>
        /// Unlike the other creators, this wraps the handle without checking it, so a failed
        /// creation gives an ECalcProperty with handle 0.
        /// </summary>
        public static ECalcProperty CreateECalcQCalcProperty(ECalcProperty eCurrentProperty, ETimeProperty eTimeProperty,
                                                            bool bArray, FunctionCallLayer fcl)
        {
            return new ECalcProperty(CreateECalcQCalcPropertyHndl(eCurrentProperty, eTimeProperty, bArray, fcl), fcl);
        }


        private static int CreateECalcQCalcPropertyHndl(ECalcProperty eCurrentProperty, ETimeProperty eTimeProperty,
                                                        bool bArray, FunctionCallLayer fcl)
        {
            int hdndlNew = 0;
            int nbArray = 0;
            EmbRetVal error = EmbRetVal.E_DEFAULT_INIT;
            float offset = 0.0F;

            if (bArray)
            {
                nbArray = 1;
                throw new ApkException("bArray!");
            }

            int hndlCurr = 0;
            hndlCurr = eCurrentProperty.Handle;

            int hndlTime = 0;
            hndlTime = eTimeProperty.Handle;

            // Uses the same CREATE_CALCPROP function, but slot 0 carries the current-property
            // handle and slot 1 the time-property handle in place of the raw handle and
            // multiplier. Both input properties must be non-null because their Handle is read
            // directly.
            object[] parameters = new object[] { hndlCurr, hndlTime, offset, nbArray, 
                                                (int)CalcType.EC_QCALC_PROP_CURRENT,  (int)error };

            fcl.CallEmbeddedFunction(
                (int)ID_EI_TYPE.ET_EOBJ_FACTORY,
                (int)EI_FCT_FACTORY.EI_FIFUNC_CREATE_CALCPROP,
                ref parameters);

            if (Convert.ToInt32(parameters[5]) == 0)
                return Convert.ToInt32(parameters[0]);

            return 0;
        }

        /// <summary>
        /// Sends the DAC164 module id in slot 3. The new setpoint handle comes back in slot 4, and
        /// a value of 0 throws. eRawproperty and eCalcProperty are dereferenced, so neither may be
        /// null.
        /// </summary>
        public static int CreateDacSetpoint(int handleDac,
                                            ERawProperty eRawproperty, ECalcProperty eCalcProperty, FunctionCallLayer fcl)
        {
            int module = (int)RenteriaModuleConvert.ToADKEmbeddedID(RenteriaModule.DAC164);
            int newSP = 0;

            object[] parameters = new object[] { handleDac, eRawproperty.Handle, eCalcProperty.Handle,
                                                module, newSP };

            fcl.CallEmbeddedFunction(
                (int)ID_EI_TYPE.ET_EOBJ_FACTORY,
                (int)EI_FCT_FACTORY.EI_FIFUNC_CREATE_DAC_SP,
                ref parameters);
            if (Convert.ToInt32(parameters[4]) == 0)
                throw new ApkException("CreateDacSetpoint == 0");

            return Convert.ToInt32(parameters[4]);
        }

        /// <summary>
        /// Creates a sum property with zeroed inputs and EC_LIN_SUM_PROP. A slot 5 status of 0
        /// returns the wrapped slot 0 handle, and any other status returns null. Note that this
        /// constructor takes fcl before the handle.
        /// </summary>
        public static ECalcSumProperty CreateECalcSumProperty(FunctionCallLayer fcl)
        {
            int handleProperty = 0;
            float multiplier = 0;
            float offset = 0;
            int nbArray = 0;
            int typeProperty = (int)CalcType.EC_LIN_SUM_PROP;
            EmbRetVal error = EmbRetVal.E_DEFAULT_INIT;

            object[] parameters = new object[] { handleProperty, multiplier, offset, nbArray,
                                                        typeProperty, (int)error };

            fcl.CallEmbeddedFunction(
                (int)ID_EI_TYPE.ET_EOBJ_FACTORY,
                (int)EI_FCT_FACTORY.EI_FIFUNC_CREATE_CALCPROP,
                ref parameters);

            if (Convert.ToInt32(parameters[5]) == 0)
                return new ECalcSumProperty(fcl, Convert.ToInt32(parameters[0]));

            return null;
        }

        public static EParameter CreateCalcPropertyParameter(ECalcProperty p, FunctionCallLayer fcl)
        {
            return new EParameter(CreatePropertyEParameter(p, fcl), fcl);
        }

        /// <summary>
        /// Slot 0 sends the property handle and slot 1 receives the new parameter handle.
        /// </summary>
        private static int CreatePropertyEParameter(ECalcProperty p, FunctionCallLayer fcl)
        {
            int propertyHandle = p.Handle;
            int parameterHandle = 0;

            object[] parameters = new object[] { propertyHandle, parameterHandle } ;
            fcl.CallEmbeddedFunction((int)ID_EI_TYPE.ET_EOBJ_FACTORY, (int)EI_FCT_FACTORY.EI_FIFUNC_CREATE_PROP_EPAR, ref parameters);
            
            // The assignment inside the condition stores the returned handle and tests it in one
            // step. A result of 0 throws.
            if((parameterHandle = Convert.ToInt32(parameters[1])) == 0)
                throw new ApkException("EObjectFactory.CreatePropertyEParameter returns null.");
            
            return parameterHandle;
        }

        /// <summary>
        /// Uses a single slot that starts at 0 and is overwritten with the new handle. A result of
        /// 0 throws.
        /// </summary>
        public static EParameter CreateSetpointParameter(FunctionCallLayer fcl)
        {
            int parameterHandle = 0;

            object[] parameters = new object[] { parameterHandle };

            fcl.CallEmbeddedFunction((int)ID_EI_TYPE.ET_EOBJ_FACTORY, 
                (int)EI_FCT_FACTORY.EI_FIFUNC_CREATE_SP_EPAR, ref parameters);

            parameterHandle = Convert.ToInt32(parameters[0]);

            if (parameterHandle == 0)
                throw new ApkException("EObjectFactory.CreateSetpointParameter returns null.");

            return new EParameter(parameterHandle, fcl);
        }

        /// <summary>
        /// The returned handle is wrapped without any check; CreateEPropertyBufferCollection below
        /// does the same.
        /// </summary>
        public static EPropertyBuffer CreateEPropertyBuffer(FunctionCallLayer fcl)
        {
            int propbufHandle = 0;

            object[] parameters = new object[] { propbufHandle };

            fcl.CallEmbeddedFunction((int)ID_EI_TYPE.ET_EOBJ_FACTORY,
                (int)EI_FCT_FACTORY.EI_FIFUNC_CREATE_PROPBUF, ref parameters);

            return new EPropertyBuffer(fcl, Convert.ToInt32(parameters[0]));
        }

        public static EPropertyBufferCollection CreateEPropertyBufferCollection(FunctionCallLayer fcl)
        {
            int propbufCollectionHandle = 0;

            object[] parameters = new object[] { propbufCollectionHandle };

            fcl.CallEmbeddedFunction((int)ID_EI_TYPE.ET_EOBJ_FACTORY,
                (int)EI_FCT_FACTORY.EI_FIFUNC_CREATE_PROPBUFCOL, ref parameters);

            return new EPropertyBufferCollection(fcl, Convert.ToInt32(parameters[0]));
        }

        /// <summary>
        /// Goes to ET_EPARAM_FACTORY instead of the object factory. The type is sent in slot 0, the
        /// handle comes back in slot 1 and the status in slot 2, and a non-S_OK status throws.
        /// </summary>
        public static EParameter CreateEParameter(EParameterType type, FunctionCallLayer fcl)
        {
            int handle = 0;
            EmbRetVal error = EmbRetVal.E_DEFAULT_INIT;

            object[] parameters = new object[] { (int)type, handle, (int)error };
            fcl.CallEmbeddedFunction((int)ID_EI_TYPE.ET_EPARAM_FACTORY,
                (int)EI_FCT_PARAM.EI_FIFUNC_CREATEEPARAM, ref parameters);

            if (Convert.ToInt32(parameters[2]) != (int)EmbRetVal.S_OK)
                throw new ApkException("EObjectFactory.CreateEParameter failed.");
            
            handle = Convert.ToInt32(parameters[1]);

            return new EParameter(handle, fcl);
        }

        /// <summary>
        /// Wraps whatever handle CreateESampleSegmentItemHandle returns, including 0.
        /// </summary>
        public static ESampleSegmentItem CreateESampleSegmentItem(FunctionCallLayer fcl)
        {
            int handle = CreateESampleSegmentItemHandle(fcl);

            return new ESampleSegmentItem(fcl, handle);
        }

        internal static int CreateESampleSegmentItemHandle(FunctionCallLayer fcl)
        {
            int handle = 0;

            object[] parameters = new object[] { handle };

            fcl.CallEmbeddedFunction((int)ID_EI_TYPE.ET_EOBJ_FACTORY, 
                (int)EI_FCT_FACTORY.EI_FIFUNC_CREATE_SEGMENTITEM, ref parameters);

            return Convert.ToInt32(parameters[0]);
        }
    }
}
