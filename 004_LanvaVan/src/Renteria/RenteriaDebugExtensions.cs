/*
 * Extension methods that build one-line debug descriptions of handle objects, embedded objects,
 * function call layers and TheRenteria registrations. A further method checks that a command only
 * uses objects belonging to one instrument. Handle dumps chain into the embedded-object dump,
 * which dumps the function call layer and resolves its instrument serial through
 * TheRenteria.FindInstance.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils.General;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria
{
    public static class RenteriaDebugExtensions
    {
        /// <summary>
        /// Starts with the short class name and hex hash, so "A.B.Foo" gives Foo[1a2b]. Instrument
        /// objects add the serial and function-call-layer hash of their registered TheRenteria, or
        /// a not-registered note. A connected object then appends the dump of its embedded object.
        /// </summary>
        public static string Dump(this HObjectBase obj)
        {
            if (obj == null) return "nulla";
            StringBuilder sb = new StringBuilder();
            string name = obj.GetClassName().Split('.').Last();
            sb.Append($"{name}[{obj.GetHashCode():x}]");
            HEIObjectBase instrumentObject = obj as HEIObjectBase;
            if (instrumentObject != null)
            {
                TheRenteria renteria = TheRenteria.FindInstance(instrumentObject);
                if (renteria == null)
                {
                    sb.Append("\tNot registered");
                }
                else
                {
                    FunctionCallLayer fcl = renteria.Connection?.Ast?.Communication.FunctionCallLayer;
                    string fclHash = fcl == null ? "null" : fcl.GetHashCode().ToString("x");
                    sb.Append($"-{renteria.GetSerial()}[fcl={fclHash}]");
                }
            }
            if (!obj.IsConnected)
            {
                return sb.Append("\tno conn").ToString();
            }
            return sb.Append(", " + Dump(obj.EObjectBase)).ToString();
        }
        /// <summary>
        /// ENullObject is reported by name; only EmbObjectBase instances carry a function call
        /// layer, and the others dump it as null.
        /// </summary>
        public static string Dump(this EObjectBase obj)
        {
            if (obj == null) return "null";
            if (obj is ENullObject) return "ENullObject";
            string name = TypeDescriptor.GetClassName(obj).Split('.').Last();
            FunctionCallLayer fcl = (obj as EmbObjectBase)?.FunctionCallLayer;
            return string.Format("{0}[{1:x}](hndl={2})[fcl={3}]", name, obj.GetHashCode(), obj.Handle, Dump(fcl));
        }
        /// <summary>
        /// Resolves the owning TheRenteria from the layer and prints the layer hash with that
        /// instance's UI serial.
        /// </summary>
        public static string Dump(this FunctionCallLayer fcl)
        {
            if (fcl == null) return "FclNulla";
            string serial = TheRenteria.FindInstance(fcl).GetSerial().SerialUsedInUI;
            return $"{fcl.GetHashCode():x}->{serial}";
        }
        /// <summary>
        /// Writes one line per register-table key; each value is cast to HObjectBase, so a value of
        /// any other type throws InvalidCastException.
        /// </summary>
        public static string Dump(this TheRenteria renteria)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string key in renteria.RegisterTable.Keys)
            {
                sb.AppendLine($"{key} ->\t {((HObjectBase)renteria.RegisterTable[key]).Dump()}");
            }
            return sb.ToString();
        }
        /// <summary>
        /// Walks every object reachable from the command. For each handle object whose embedded
        /// object has a function call layer, it compares that layer's instrument serial with the
        /// given instrument's. A mismatch throws InvalidOperationException; otherwise the result is
        /// always true.
        /// </summary>
        public static bool CheckProcedure(this IExecCommand execCommand, TheRenteria renteria)
        {
            string curSerial = renteria.GetSerial().SerialUsedInUI;
            ObjectWalker objectWalker = new ObjectWalker(execCommand);
            foreach (object obj in objectWalker.GetObjects().Values)
            {
                HObjectBase handle = obj as HObjectBase;
                if (handle != null)
                {
                    FunctionCallLayer functionCallLayer = (handle.EObjectBase as EmbObjectBase)?.FunctionCallLayer;
                    if (functionCallLayer != null)
                    {
                        string serial = TheRenteria.FindInstance(functionCallLayer).GetSerial().SerialUsedInUI;
                        if (!curSerial.Equals(serial))
                        {
                            throw new InvalidOperationException($"H");
                        }
                    }
                }
            }
            return true;
        }
    }
}
