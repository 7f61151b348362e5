/*
 * Maps Function values to handler types through a static Hashtable keyed by the enum's int value.
 * The static constructor fills it, and each CreateFunction call creates a fresh instance of the
 * registered type with Activator.CreateInstance. A registered type therefore needs a public
 * parameterless constructor and must derive from FunctionHandler.
 */
using System;
using System.Collections;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// Function Factory, takes Function enum and returns FunctionHandler object.
    /// </summary>
    public class FunctionHandlerFactory
    {
        /// <summary>
        /// Keys are stored as int, so every lookup casts the Function value to int first.
        /// </summary>
        private static readonly Hashtable s_Table = new Hashtable();

        static FunctionHandlerFactory()
        {
            RegisterFunctionHandler(Function.Technique_CyclicVoltammerty_normal2, typeof(FHCyclicVoltammetry2));
            RegisterFunctionHandler(Function.Autolab_SetSetpoint, typeof(FHSetSetpoint));
            RegisterFunctionHandler(Function.Autolab_SwitchCell, typeof(FHSwitchCell));
            RegisterFunctionHandler(Function.Autolab_Wait, typeof(FHWait));
            RegisterFunctionHandler(Function.Autolab_Sample, typeof(FHSampler));
            RegisterFunctionHandler(Function.Dac164_SetVoltage, typeof(FHSetVoltageDac164));
        }

        /// <summary>
        /// Creates FunctionHandler from Function
        /// </summary>
        /// <param name="id">id of the function</param>
        /// <returns></returns>
        /// <exception cref="ApkException">thrown when the function is not registered</exception>
        public static FunctionHandler CreateFunction(Function id)
        {
            // This value returns null instead of a handler, so callers must check for null.
            if (id == Function.Technique_SquareWave_normal)
            {
                return null;
            }
            else
            {
                if (s_Table.ContainsKey((int)id))
                {
                    return GetRegisteredFunctionHandler((int)id);
                }
                throw new ApkException("Unknown function");
            }
        }

        /// <summary>
        /// ShowTable is a debug function
        /// </summary>
        private static void ShowTable()
        {
            foreach (var key in s_Table.Keys)
            {
                Console.WriteLine("key={0}", key);
            }
        }

        /// <summary>
        /// RegisterFunctionHandler
        /// </summary>
        /// <param name="id"></param>
        /// <param name="classname"></param>
        public static void RegisterFunctionHandler(Function id, Type classname)
        {
            RegisterFunctionHandler((int)id, classname);
        }

        /// <summary>
        /// RegisterFunctionHandler
        /// </summary>
        /// <param name="id"></param>
        /// <param name="classname"></param>
        public static void RegisterFunctionHandler(int id, Type classname)
        {
            // Hashtable.Add throws ArgumentException for an id that is already registered; a
            // duplicate inside the static constructor would make the type fail to initialize.
            s_Table.Add(id, classname);
        }

        private static FunctionHandler GetRegisteredFunctionHandler(int id)
        {
            if (!s_Table.ContainsKey(id))
            {
                throw new ApkException("Unknown function");
            }
            // Throws InvalidCastException if the registered type does not derive from
            // FunctionHandler.
            var fh = (FunctionHandler)Activator.CreateInstance((Type)s_Table[id]);
            // Writes the new handler's ToString output to the console on every creation.
            Console.WriteLine(fh);
            return fh;
        }

        /// <summary>
        /// GetRegisteredFunctions
        /// </summary>
        /// <returns></returns>
        public static Hashtable GetRegisteredFunctions()
        {
            // Returns the live table rather than a copy, so callers can change the registrations.
            return s_Table;
        }
    }
}
