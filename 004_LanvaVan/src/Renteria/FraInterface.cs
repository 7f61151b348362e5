/*
 * Invokes embedded functions of the FGH.GroupId.FRA2 group through a shared FunctionCallLayer,
 * choosing each function by its Int16 ID. Each typed method packs its inputs into an object array
 * and seeds output slots with -1 and a status slot with E_ERROR. It passes the array by ref,
 * converts the status slot back to EmbRetVal and throws ApkException unless it is S_OK. The layer
 * is reference-counted: the constructor calls AddRef and Dispose or the finalizer calls Release,
 * then clears the field. Call methods only before Dispose.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
    internal class FraInterface : IDisposable
    {
        /// <summary>
        /// Held for the wrapper's lifetime; a null layer is accepted and then never AddRef'd or
        /// Released.
        /// </summary>
        FunctionCallLayer _fcl = null;

        public FraInterface(FunctionCallLayer fcl)
        {
            _fcl = fcl;
            if (_fcl != null) 
            {
                _fcl.AddRef();
            }
        }
        /// <summary>
        /// Reaches the layer through the AST's communication object and reuses the main
        /// constructor, so the same AddRef applies.
        /// </summary>
        public FraInterface(AST ast) : this(ast.Communication.FunctionCallLayer) { }
        #region IDisposable implementation
        public void Dispose()
        {
            Dispose(true);
            // The release is already done, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }
        protected void Dispose(bool disposing)
        {
            // Clearing the field afterwards makes a repeated Dispose, or a later finalizer run,
            // release nothing, so the layer is released at most once per wrapper.
            if (_fcl != null) {
                _fcl.Release();
            }
            _fcl = null;
        }
        ~FraInterface()
        {
            Dispose(false);
        }
        #endregion

        public void CallFunction(int embHandle, Int16 functionID)
        {
            // The status slot starts as E_ERROR, so if the call leaves it unchanged the method
            // throws.
            EmbRetVal retVal = EmbRetVal.E_ERROR;

            // Slot layout: [0] handle in, [1] status out.
            object[] args = { embHandle, (int)retVal };
            _fcl.CallEmbeddedFunction(FGH.GroupId.FRA2, functionID, ref args);

            retVal = (EmbRetVal)Convert.ToInt32(args[1]);
            if (retVal != EmbRetVal.S_OK)
            { // -> throw exception
                throw new ApkException("CallFunction returned: " + retVal, retVal);
            }
        }

        public int GetHandle(Int16 functionID)
        {
            int iHandle = 0;

            EmbRetVal retVal = EmbRetVal.E_ERROR;

            object[] args = { iHandle, (int)retVal };
            _fcl.CallEmbeddedFunction(FGH.GroupId.FRA2, functionID, ref args);
            // The handle is read from slot 0 and the status from slot 1. Even with S_OK, a handle
            // of 0 is rejected below.
            iHandle = Convert.ToInt32(args[0]);
            retVal = (EmbRetVal)Convert.ToInt32(args[1]);

            if (retVal != EmbRetVal.S_OK)
            { // -> throw exception
                throw new ApkException("GetHandle returned: " + retVal, retVal);
            }
            // check handle
            if (iHandle == 0)
            {
                throw new ApkException("GetHandle returned invalid handle");
            }
            return iHandle;
        }

        public int GetValue(int embHandle, Int16 functionID)
        {
            EmbRetVal retVal = EmbRetVal.E_ERROR;
            int value = -1; // invalid

            // Slot layout: [0] handle, [1] value out, seeded -1, [2] status.
            object[] args = { embHandle, value, (int)retVal };
            _fcl.CallEmbeddedFunction(FGH.GroupId.FRA2, functionID, ref args);
            value = Convert.ToInt32(args[1]);
            retVal = (EmbRetVal)Convert.ToInt32(args[2]);

            if (retVal != EmbRetVal.S_OK)
            { // -> throw exception
                throw new ApkException("GetValue returned: " + retVal, retVal);
            }
            return value;
        }

        public void GetValues(int embHandle, Int16 functionID, out int outValue1, out int outValue2)
        {
            EmbRetVal retVal = EmbRetVal.E_ERROR;

            // Slot layout: [0] handle, [1] and [2] outputs seeded -1, [3] status. The out values
            // are assigned only after the status check passes.
            object[] args = { embHandle, -1, -1, (int)retVal };
            _fcl.CallEmbeddedFunction(FGH.GroupId.FRA2, functionID, ref args);
            retVal = (EmbRetVal)Convert.ToInt32(args[3]);

            if (retVal != EmbRetVal.S_OK)
            { // -> throw exception
                throw new ApkException("GetValue(2) returned: " + retVal, retVal);
            }
            outValue1 = Convert.ToInt32(args[1]);
            outValue2 = Convert.ToInt32(args[2]);
        }

        public void GetValues(int embHandle, Int16 functionID, int inValue1, int inValue2, out int outValue1, out int outValue2)
        {
            EmbRetVal retVal = EmbRetVal.E_ERROR;

            // Slot layout: [0] handle, [1] and [2] inputs, [3] and [4] outputs seeded -1, [5]
            // status.
            object[] args = { embHandle, inValue1, inValue2, -1, -1, (int)retVal };
            _fcl.CallEmbeddedFunction(FGH.GroupId.FRA2, functionID, ref args);
            retVal = (EmbRetVal)Convert.ToInt32(args[5]);

            if (retVal != EmbRetVal.S_OK)
            { // -> throw exception
                throw new ApkException("GetValue(3) returned: " + retVal, retVal);
            }
            outValue1 = Convert.ToInt32(args[3]);
            outValue2 = Convert.ToInt32(args[4]);
        }

        public void SetValues(int embHandle, Int16 functionID, int value1, int value2)
        {
            EmbRetVal retVal = EmbRetVal.E_ERROR;

            // Slot layout: [0] handle, [1] and [2] values in, [3] status.
            object[] args = { embHandle, value1, value2, (int)retVal };
            _fcl.CallEmbeddedFunction(FGH.GroupId.FRA2, functionID, ref args);
            retVal = (EmbRetVal)Convert.ToInt32(args[3]);

            if (retVal != EmbRetVal.S_OK)
            { // -> throw exception
                throw new ApkException("SetValue(2) returned: " + retVal, retVal);
            }
        }

        public void SetValueList(int embHandle, Int16 functionID, Int16 numElem, UInt16[] valueList)
        {
            EmbRetVal retVal = EmbRetVal.E_ERROR;

            // Packs each UInt16 into two bytes in BitConverter's machine byte order. For example,
            // numElem 3 gives a 6-byte array with element i at offsets 2i and 2i+1. Only the first
            // numElem entries are used, and a valueList shorter than numElem throws
            // IndexOutOfRangeException.
            Byte[] arr = new byte[numElem * 2];
            for (Int16 i = 0; i < numElem; ++i)
            {
                BitConverter.GetBytes(valueList[i]).CopyTo(arr, i * 2);
            }

            // The packed bytes travel as one argument, and numElem itself is not passed. The
            // status is in slot 2.
            object[] args = { embHandle, arr, (int)retVal };
            _fcl.CallEmbeddedFunction(FGH.GroupId.FRA2, functionID, ref args);
            retVal = (EmbRetVal)Convert.ToInt32(args[2]);

            if (retVal != EmbRetVal.S_OK)
            { // -> throw exception
                throw new ApkException("SetValueList returned: " + retVal, retVal);
            }
        }

        public int GetParameter(int embHandle, Int16 functionID, int paramIndex)
        {
            EmbRetVal retVal = EmbRetVal.E_ERROR;
            int paramHndl = -1; // invalid

            // Slot layout: [0] handle, [1] parameter index, [2] parameter handle out, seeded -1,
            // [3] status.
            object[] args = { embHandle, paramIndex, paramHndl, (int)retVal };
            _fcl.CallEmbeddedFunction(FGH.GroupId.FRA2, functionID, ref args);
            retVal = (EmbRetVal)Convert.ToInt32(args[3]);

            if (retVal != EmbRetVal.S_OK)
            { // -> throw exception  
                throw new ApkException("GetParamHndl returned: " + retVal, retVal);
            }
            paramHndl = Convert.ToInt32(args[2]);
            return paramHndl;
        }

        public void SetParameter(int embHandle, Int16 functionID, int paramIndex, int paramHndl)
        {
            EmbRetVal retVal = EmbRetVal.E_ERROR;

            // Same layout as GetParameter, except slot 2 carries the caller's parameter handle
            // inward.
            object[] args = { embHandle, paramIndex, paramHndl, (int)retVal };
            _fcl.CallEmbeddedFunction(FGH.GroupId.FRA2, functionID, ref args);
            retVal = (EmbRetVal)Convert.ToInt32(args[3]);

            if (retVal != EmbRetVal.S_OK)
            { // -> throw exception  
                throw new ApkException("SetParameter returned: " + retVal, retVal);
            }
        }

        public void CallEmbeddedFunction(Int16 functionID, ref object[] args)
        {
            // A raw pass-through with no status check. The caller owns the argument layout and
            // reads results from the array after the call.
            _fcl.CallEmbeddedFunction(FGH.GroupId.FRA2, functionID, ref args);
        }


        /// <summary>
        /// Release an EPARAMETER, created e.g. by SetParameter or GetParameter, on the embedded device.
        /// </summary>
        /// <param name="handle">Handle on the embedded device</param>
        internal void ReleaseEmbeddedParameter(int handle)
        {
            // Passes the layer this wrapper holds, so it must run before Dispose.
            EParameter.ReleaseEmbeddedParameter(_fcl, handle);
        }

    }
}
