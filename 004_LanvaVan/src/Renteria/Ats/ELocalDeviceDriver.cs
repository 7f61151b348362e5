/*
 * Host-side proxy for an embedded local device driver object; every operation is a SetValue or
 * GetValue call keyed by a ValueId code. The constructor registers the group and function ids,
 * then creates the embedded object and keeps its handle. The setters attach a transfer buffer or
 * ATS handle and install read and write callbacks. Read and Write lend a byte buffer to the
 * embedded side for one call and detach it afterwards.
 */
using System;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Ats
{
    public class ELocalDeviceDriver : EmbObjectBase
    {

        #region Constants

        /// <summary>
        /// Codes are grouped: 1 to 3 configure, the 10s read, the 20s write, and the 200s expose
        /// method pointers and install callbacks.
        /// </summary>
        public enum ValueId
        {
            LDD_GetRelease = 1,

            LDD_SetBuffer = 2,

            LDD_SetAts = 3,

            // read

            LDD_Read = 10,

            LDD_ReadEEPROM25xx640 = 11,

            LDD_ReadEEPROM93xx46A = 12,

            // write

            LDD_Write = 20,

            LDD_WriteEEPROM25xx640 = 21,

            LDD_WriteEEPROM93xx46A = 22,

            LDD_GetValuePointer = 200,

            LDD_SetValuePointer = 201,

            LDD_InstallReadFunction = 202,

            LDD_InstallWriteFunction = 203

        };

        #endregion


        #region Construction

        public ELocalDeviceDriver(FunctionCallLayer fcl)
            :
            base (fcl)
        {
            InitializeIndices (FGH.LDD.GroupId, FGH.LDD.FunctionId.SetValue, FGH.LDD.FunctionId.GetValue);

            // If creation fails, whatever was already set up is released before the exception
            // propagates.
            try
            {
                _handle = CreateEmbeddedObject ((short)FGH.LDD.FunctionId.CreateLDD);
            }
            catch
            {
                Release ();
                throw;
            }
        }
        #endregion


        #region Usage

        public int Buffer
        {
            set
            {
                SetValue ((int)ValueId.LDD_SetBuffer, value);
            }
        }

        public int Ats
        {
            set
            {
                SetValue ((int)ValueId.LDD_SetAts, value);
            }
        }

        /// <summary>
        /// Release is requested through a GetValue call with the release code, not through
        /// SetValue.
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
            GetValue ((int)ValueId.LDD_GetRelease);
        }

        public int ReadHandle
        {
            set
            {
                SetValue ((int)ValueId.LDD_InstallReadFunction, value);
            }
        }

        public int WriteHandle
        {
            set
            {
                SetValue ((int)ValueId.LDD_InstallWriteFunction, value);
            }
        }

        public override int PointerToMyGetValueMethod
        {
            get { return GetValue ((int)ValueId.LDD_GetValuePointer).intVal; }
        }

        public override int PointerToMySetValueMethod
        {
            get { return GetValue ((int)ValueId.LDD_SetValuePointer).intVal; }
        }

        /// <summary>
        /// The buffer must be connected and its handle attached before LDD_Read. The length goes
        /// into an EmbValue, and that value's intVal is returned after the call.
        /// </summary>
        internal int Read(int length, HByteBufferParameter buffer)
        {
            buffer.CreateOrAddRefEmbObject(false, FunctionCallLayer);

            Buffer = buffer.Handle;

            var res = new EmbValue(length);

            try
            {
                GetValue((int)ValueId.LDD_Read, res);

                // Copies what the embedded side put into the buffer back to the host copy before
                // returning.
                buffer.SyncEmbeddedToHost();

                return res.intVal;
            }
            finally
            {
                // Runs even when the call throws: it drops this call's buffer reference and resets
                // the handle to 0, so no stale buffer stays attached.
                buffer.ReleaseConnection();
                Buffer = 0;
            }
        }

        internal int Write(int length, HByteBufferParameter buffer)
        {
            // Unlike Read, the buffer is connected with the flag true, and nothing is synced back
            // after the call.
            buffer.CreateOrAddRefEmbObject(true, FunctionCallLayer);

            Buffer = buffer.Handle;

            try
            {
                var res = new EmbValue(length);

                GetValue((int)ValueId.LDD_Write, res);

                return res.intVal;
            }
            finally
            {
                buffer.ReleaseConnection();
                Buffer = 0;
            }
        }
        #endregion

    }
}
