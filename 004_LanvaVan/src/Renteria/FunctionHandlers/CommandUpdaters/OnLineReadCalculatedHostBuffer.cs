using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using System;
using System.Collections.Generic;

namespace LanvaVan.Renteria.FunctionHandlers.CommandUpdaters
{
    public class OnLineReadCalculatedHostBuffer
    {
        private CalculatedHostBuffer _chp;
        private CommandParameterDataArray _cp;
        private CalculatedHostBuffer.OnlineReadData _onlineReadData;
        private int _lastIndex;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="chp">CalculatedHostBuffer</param>
        /// <param name="cp">Parameter</param>
        public OnLineReadCalculatedHostBuffer(CalculatedHostBuffer chp, CommandParameterDataArray cp)
        {
            CalculatedHostBuffer = chp;
            CommandParameterDataArray = cp;
        }

        /// <summary>
        /// Ruft die CalculatedHostBuffer ab, um aus dem HIMalHostMemory die Werte auszulesen
        /// oder legt sie fest.
        /// </summary>
        public CalculatedHostBuffer CalculatedHostBuffer
        {
            get { return _chp; }
            set { _chp = value; }
        }

        /// <summary>
        /// Ruft den CommandParameterDataArray ab, um die Werte aus der CalculatedHostBuffer
        /// reinzukopieren oder legt sie fest.
        /// </summary>
        public CommandParameterDataArray CommandParameterDataArray
        {
            get { return _cp; }
            set { _cp = value; }
        }

        /// <summary>
        /// Ruft die Settings für einen Onlineread ab (inkl. den neuen Werten) oder legt sie fest.
        /// </summary>
        public CalculatedHostBuffer.OnlineReadData OnlineReadData
        {
            get { return _onlineReadData; }
            private set { _onlineReadData = value; }
        }

        /// <summary>
        /// Ruft den letzten verwendeten Index als letzten Startindex ab oder legt ihn fest.
        /// </summary>
        public int LastIndex
        {
            get { return _lastIndex; }
            set { _lastIndex = value; }
        }

        /// <summary>
        /// OnLine Read des CalculatedHostBuffer bis zum gegebenen Index
        /// </summary>
        /// <param name="endIndex">letzter Index</param>
        public void OnLineRead(int endIndex)
        {
            // Reads from LastIndex up to endIndex, so the count is endIndex - LastIndex; LastIndex
            // is never advanced here, so the caller must move it forward or the same range is read
            // again.
            OnLineRead(LastIndex, endIndex - LastIndex);
        }

        /// <summary>
        /// OnLine Read des CalculatedHostBuffer mit gegegebenen Startindex und der Anzahl der zu lesenden Werte.
        /// </summary>
        /// <param name="startIndex">Startindex</param>
        /// <param name="count">Anzahl</param>
        public void OnLineRead(int startIndex, int count)
        {
            // Replaces the previous read result entirely; GetRange can only see values from the
            // most recent read.
            OnlineReadData = CalculatedHostBuffer.OnLineRead2(startIndex, count);
        }

        /// <summary>
        /// método que devuelve un rango de números con inicio y fin específico.
        /// </summary>
        /// <param name="start">Startindex</param>
        /// <param name="end">letzter Index</param>
        /// <returns></returns>
        public List<double> GetRange(int start, int end)
		{
            var list = new List<double>() { };

            // Converts an absolute index into an offset within NewValues, which starts at
            // OnlineReadData.StartIndex. Example: StartIndex 100, start 105 gives offset 5.
            int startOffset = start - OnlineReadData.StartIndex;
            // The end index is exclusive, so start 105 and end 108 return three values; when end
            // <= start the list is empty.
            int count = end - start;

            // The requested range must lie inside the last read block, otherwise NewValues
            // indexing throws.
            for(int i = startOffset; i < startOffset + count; i++)
            {
                list.Add( OnlineReadData.NewValues[i]);
            }

            return list;
		}		

        /// <summary>
        /// setzt die Settings des Online Reads zurück
        /// </summary>
        public void Reset()
        {
            (CommandParameterDataArray.Value as IList<double>).Clear();
            // A fresh OnlineReadData means GetRange has nothing to offset against until the next
            // OnLineRead.
            OnlineReadData = new CalculatedHostBuffer.OnlineReadData();
            LastIndex = 0;
        }
    }
}
