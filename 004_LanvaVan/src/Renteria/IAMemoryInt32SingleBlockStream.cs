using System.Collections;
using System.Collections.Generic;

using LanvaVan.Renteria.Apk;
 
namespace LanvaVan.Renteria
{
    /// <summary>
    /// Central possibilities to retreive single bufferd data (no FFT) from the EABs onboard memory.
    /// </summary>
    public class IAMemoryInt32SingleBlockStream : IASingleInt32ReadMemoryStream
    {
        /// <summary>
        /// Default block size of 10000 points; a read of 25000 points takes three blocks of 10000,
        /// 10000 and 5000.
        /// </summary>
        private int _blockSize=10000;
        /// <summary>
        /// Blocksize is the size of the buffers on the EAB.
        /// </summary>
        public int BlockSize
        {
            get { return _blockSize; }
            set { _blockSize = value; }
        }
        /// <summary>
        /// The list is presized to the default point count; Open resizes it for each read.
        /// </summary>
        internal IAMemoryInt32SingleBlockStream(int handle, IACommandData.Function function, int nrofPoints, FunctionCallLayer fcl)
            : base(handle, function, nrofPoints, fcl)
        {
            MyProperty = new List<int>(nrofPoints);
        }

        // Called once before the first block read. This routine is responsible to 
        // prepare the data transfer 
        private void Open(int totalNrOfPointsToRead)
        {
            // Clearing first means the list holds only the points of the current read, never those
            // of an earlier one.
            MyProperty.Clear();
            MyProperty.Capacity = totalNrOfPointsToRead;
            // The device buffers are sized to one block, or to the whole read when it is smaller
            // than a block.
            int blockSize = totalNrOfPointsToRead > BlockSize ? BlockSize : totalNrOfPointsToRead;
            Buffer1.SizeRequired = blockSize; // channel buffers

            if (Buffer2 != null)
            {
                Buffer2.SizeRequired = blockSize;
            }

            // Tells the device the total point count before any block is requested.
            SetValue((int)ValueId.Set_Open, totalNrOfPointsToRead);
        }

        /// <summary>
        /// Reads the data will be transfered in blocks (small enough to fit to the internal DSP RAM).
        /// This routine returns not until all data is read!
        /// </summary>
        public override int Read(int nrOfPoints)
        {
            int remaining = nrOfPoints;
            Open(remaining);

            while (remaining > 0)
            {
                int readBlocksize = remaining > BlockSize ? BlockSize : remaining;

                // Read a part from the DSP
                int readCount = ReadBlock(readBlocksize);
                remaining -= readCount;

                // Get the data from the DSP
                SyncEmbeddedToHost();
                // Only the points read in this block are appended from the channel buffer.
                int[] readBuffer = base.Channel1 as int[];

                for (int i = 0; i < readCount; i++)
                {
                    MyProperty.Add(readBuffer[i]);
                }
            }

            Close();
            // Returns the requested count, not the sum of what the blocks reported.
            return nrOfPoints;
        }
        // cleanup
        private void Close()
        {
            SetValue((int)ValueId.Set_Close, 0);
        }

        // A single block can be read, eventhough it might be smaller than the internal blocksize
        private int ReadBlock(int nrOfPoints)
        {
            return GetValue((int)ValueId.Get_BlockReadData, new EmbValue(nrOfPoints)) .intVal;
        }

        /// <summary>
        /// When a read has been completed, this returns the internal buffer containing the data
        /// </summary>
        public override IList Channel1
        {
            get
            {
                return MyProperty;
            }
        }

        /// <summary>
        /// The data collected by the last read.
        /// </summary>
        public List<int> MyProperty { get; }
    }
}
