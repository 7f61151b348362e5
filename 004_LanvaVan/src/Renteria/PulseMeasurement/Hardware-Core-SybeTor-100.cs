/*
 * Holds the pulse-measurement command updater and the embedded pulse-measurement object. After the
 * base OnStart, the updater walks the raw properties collected by the measurement's local sampler
 * and switches off sampling on the calculated potential and current properties of EI_0.
 * EPulseMeasurement creates a data-process embedded object and exposes, as gets and sets on
 * ValueIds, handles for the EI, its setpoint, the options, the stop pulse and indexed pulses, plus
 * a task-based flag.
 */
using System;
using static LanvaVan.Renteria.FunctionHandlers.CommandParameterDependancy;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Maths.Functions;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Simulation;

using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.PulseMeasurement
{
    class PulseMeasurementCommandUpdater : CommandUpdater
    {
        public PulseMeasurementCommandUpdater(FunctionHandler fh, double polltime)
            : base(fh, polltime)
		{
		}
		
		private PulseMeasurement PulseMeasurement 
		{
			// Casts the FunctionHandler that was passed to the base constructor.
			get	{ return FunctionHandler as PulseMeasurement;}
		}

        public override void OnStart()
        {
            base.OnStart();
            // Avoid double sampled properties
			// Necessary because the PulseMeasurement does not know if an I/E is present
			// after this onstart, some signals might NOT be sampled
            foreach (HRawProperty rawprop in ((ILocalSamplerSupport)PulseMeasurement).Sampler.CollectProperties<HRawProperty>())
            {
                // Raw properties that have no calculated property are skipped.
                HCalcProperty calcprop = rawprop.CalcProperty;
                if (calcprop != null)
				{
					// Matches the exact role URI, "EI_0.Calc" followed by the SystemSignal name;
					// calculated properties with any other role keep their sampling state.
					if (calcprop.RoleUri.Equals("EI_0.Calc" + SystemSignal.Potential))
					{
						calcprop.IsBeingSampled = false;
                    }
                    else if (calcprop.RoleUri.Equals("EI_0.Calc" + SystemSignal.Current))
                    {
                        calcprop.IsBeingSampled = false;
                    }
                }
            }
        }
	}
}

namespace LanvaVan.Renteria.PulseMeasurement
{
    class EPulseMeasurement : EFunctionHandler
    {
        private enum ValueId : int 
        {
            PulseMeasurement_GetSet_EI = 50,
            PulseMeasurement_GetSet_EISetpoint = 51, 
            PulseMeasurement_GetSet_Option = 52,
            PulseMeasurement_GetSet_Pulse = 53,
            PulseMeasurement_GetSet_StopPulse = 54,
            PulseMeasurement_GetSet_TaskBased = 55
        }

        private const short DataProcessObjectType = 12;
        private const short PulseMeasurementDataProcessId = 7;

        public EPulseMeasurement(FunctionCallLayer fcl)
            : base(0, fcl)
        {
            // The object type and the data-process id are passed together; the embedded handle is
            // kept in _handle.
            _handle = CreateEmbeddedObject(DataProcessObjectType, PulseMeasurementDataProcessId);
        }

        public void SetPulseHandle(int index, int handle)
        {
            // Handle and index are packed into one EmbValue, so the single Pulse id addresses
            // every pulse slot by its index.
            EmbValue args = new EmbValue(handle, index);
            SetValue((int)ValueId.PulseMeasurement_GetSet_Pulse, args);
        }

        public int GetPulseHandle(int index)
        {
            // The query sends 0 with the index, and the handle is taken from the low 32 bits of
            // the reply.
            EmbValue args = new EmbValue(0, index);
            return GetValue((int)ValueId.PulseMeasurement_GetSet_Pulse, args).LowInt32Value;
        }

        public int EIHandle
        {
            get { return GetValue((int)ValueId.PulseMeasurement_GetSet_EI).intVal; }
            set { SetValue((int)ValueId.PulseMeasurement_GetSet_EI, value); }
        }

        public int EISetpointHandle
        {
            get { return GetValue((int)ValueId.PulseMeasurement_GetSet_EISetpoint).intVal; }
            set { SetValue((int)ValueId.PulseMeasurement_GetSet_EISetpoint, value); }
        }

        public int OptionsHandle
        {
            get { return GetValue((int)ValueId.PulseMeasurement_GetSet_Option).intVal; }
            set { SetValue((int)ValueId.PulseMeasurement_GetSet_Option, value); }
        }

        public int StopPulseHandle
        {
            get { return GetValue((int)ValueId.PulseMeasurement_GetSet_StopPulse).intVal; }
            set { SetValue((int)ValueId.PulseMeasurement_GetSet_StopPulse, value); }
        }
        /// <summary>
        /// The handle properties pass raw ints, while TaskBased is read back through boolVal.
        /// </summary>
        public bool TaskBased
        {
            get { return GetValue((int)ValueId.PulseMeasurement_GetSet_TaskBased).boolVal; }
            set { SetValue((int)ValueId.PulseMeasurement_GetSet_TaskBased, value); }
        }
    }
}
