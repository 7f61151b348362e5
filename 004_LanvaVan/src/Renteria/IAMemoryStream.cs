/*
 * Wraps an embedded memory stream object and its one or two host buffers, moving data between the
 * device and the host through numbered value ids. Buffers are attached by handle through the
 * Buffer1 and Buffer2 setters. Read sizes them, asks the device for the points, then copies both
 * into host memory, after which Channel1 and Channel2 expose the data. Buffer2 is optional and
 * every path checks it for null, while Buffer1 is assumed present.
 */
using System.Drawing.Design;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

using LanvaVan.Renteria.Apk;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Central possibilities to retreive data from the EABs onboard memory
    /// </summary>
    [Editor(typeof(QuickWatchEditor), typeof(UITypeEditor))]
    public abstract class IAMemoryStream : EmbObjectBase
    {
        /// <summary>
        /// Members after Get_ModuleIndex number on from it (Get_Release is 5, Get_BlockReadData is
        /// 11), so inserting a member shifts every later id.
        /// </summary>
        public enum ValueId
        {
            GetSet_Buffer1Handle = 1,
            GetSet_Buffer2Handle = 2,
            Get_ModuleIndex = 4,
            Get_Release,
            Get_ReadData,
            Get_WriteData,
            Set_DumpData,
            Set_Open,
            Set_Close,
            Get_BlockReadData
        }
        private HBufferParameterBase _buffer1 = null;
        private HBufferParameterBase _buffer2 = null;

        public IAMemoryStream(int handle, FunctionCallLayer fcl)
            : base(handle, fcl)
        {
            InitializeIndices(FGH.IAMemoryStreamer.GroupId, FGH.IAMemoryStreamer.FunctionId.SetValue, FGH.IAMemoryStreamer.FunctionId.GetValue);
        }

        protected override void ReleaseEmbeddedObjects()
        {
            // Clearing the buffers first sends handle 0 and releases their connections before the
            // embedded object itself is released.
            Buffer1 = null;
            Buffer2 = null;
            GetValue((int)ValueId.Get_Release); // no more values to use within this object
        }

        private new EmbValue GetValue(IAMemoryStream.ValueId id)
        {
            return base.GetValue((int)id);
        }

        public int ModuleIndex
        {
            get
            {
                return GetValue((int)ValueId.Get_ModuleIndex).intVal;
            }
        }

        protected HBufferParameterBase Buffer1
        {
            get
            {
                return _buffer1;
            }
            set
            {
                if (value != null)
                {
                    // The new buffer is connected before the old one is released, so assigning the
                    // same instance again does not drop it in between.
                    value.CreateOrAddRefEmbObject(_fcl);
                }

                if (_buffer1 != null)
                {
                    _buffer1.ReleaseConnection();
                }

                _buffer1 = value;

                int valueNew = 0; // release the connection
                if (_buffer1 != null)
                {
                    valueNew = _buffer1.Handle;
                }

                SetValue((int)(ValueId.GetSet_Buffer1Handle), valueNew);
            }
        }
        public virtual IList Channel1
        {
            get
            {
                // Returns the host copy, so it holds data only after Read or SyncEmbeddedToHost.
                return Buffer1.ValueAsArray;
            }
        }
        protected HBufferParameterBase Buffer2
        {
            get
            {
                return _buffer2;
            }
            set
            {
                if (value != null)
                {
                    value.CreateOrAddRefEmbObject(_fcl);
                }

                if (_buffer2 != null)
                {
                    _buffer2.ReleaseConnection();
                }

                _buffer2 = value;

                int valueNew = 0; // release the connection
                if (_buffer2 != null)
                {
                    valueNew = _buffer2.Handle;
                }

                SetValue((int)(ValueId.GetSet_Buffer2Handle), valueNew);
            }
        }
        public virtual IList Channel2
        {
            get
            {
                if (Buffer2 != null)
                {
                    return Buffer2.ValueAsArray;
                }
                return null;

            }
        }

        public void DumpData(int count)
        {
            DumpData(0, count);
        }
        public void DumpData(int offset, int count)
        {
            SetValue((int)ValueId.Set_DumpData, new EmbValue(offset, count));
        }

        public void SyncEmbeddedToHost()
        {
            Buffer1.SyncEmbeddedToHost();
            if (Buffer2 != null)
            {
                Buffer2.SyncEmbeddedToHost();
            }
        }

        public virtual int Write(int count)
        {
            // Returns the point count reported by the device; derived streams may wrap it, as the
            // boot streamer does with a longer timeout.
            return GetValue((int)ValueId.Get_WriteData, new EmbValue(count)).intVal;
        }

        public virtual int Read(int nrOfPoints)
        {
            // Both buffers are resized first so the host side can hold the requested count.
            Buffer1.SizeRequired = nrOfPoints;
            if (Buffer2 != null)
            {
                Buffer2.SizeRequired = nrOfPoints;
            }

            // The device reports how many points it actually read, and that count is what the
            // caller gets back rather than nrOfPoints.
            int nrOfReadPoints = GetValue((int)ValueId.Get_ReadData, new EmbValue(nrOfPoints)).intVal;

            SyncEmbeddedToHost();
            return nrOfReadPoints;
        }
    }

}
