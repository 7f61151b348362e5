using System;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Maths.Generators;

namespace LanvaVan.Maths.Commands.Generators
{
    /// <summary>
    /// SimMathSignalGenerator
    /// </summary>
    public class SimMathSignalGenerator : SimulatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimMathSignalGenerator"/> class.
        /// </summary>
        /// <param name="generator">The generator.</param>
        public SimMathSignalGenerator(MathSignalGenerator generator)
            : base(generator)
        {
        }

        private MathSignalGenerator MathSignalGenerator
        {
            get { return ExecCommand as MathSignalGenerator; }
        }

        protected override UInt64 GetMemoryFootPrint()
        {
            UInt64 orgSize = base.GetMemoryFootPrint();
            var length = (UInt64)MathSignalGenerator.ResultLength;
            // Counts 8 bytes per double for X and Y each, e.g. ResultLength 100 adds 1600 bytes to
            // the base footprint.
            return orgSize + length * 8 + //X
               + length * 8;                 //Y
        }
    }
}
