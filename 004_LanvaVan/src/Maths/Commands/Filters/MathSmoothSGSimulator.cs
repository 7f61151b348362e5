/*
 * Checks a Savitzky-Golay smoothing command before it runs and appends its findings to the result
 * list of the simulated data. Both inputs must be linked, and the derivative order may not exceed
 * either the polynomial order or 1. The base checks run after these.
 */
using System.Collections.Generic;
using LanvaVan.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Maths.Commands.Filters
{
    public class MathSmoothSGSimulator : SimulatorBase
    {
        public MathSmoothSGSimulator(MathSmoothSavitzkyGolay cmd)
            : base(cmd){}

        private MathSmoothSavitzkyGolay MathSmoothSG { get { return (MathSmoothSavitzkyGolay)ExecCommand; } }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked(ExecCommand.CommandParameters13["InputX"],
                                                                                    Resource.ValidationStringInputXNotLinked, fix));
            simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked(ExecCommand.CommandParameters13["InputY"],
                                                                                    Resource.ValidationStringInputYNotLinked, fix));

            // The two order checks are independent. DerivativeOrder 2 with PolynomialOrder 1 adds
            // two errors, while DerivativeOrder 1 with PolynomialOrder 2 adds none.
            if (MathSmoothSG.DerivativeOrder > MathSmoothSG.PolynomialOrder)
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                Resource.ValidationStringSGSmoothDerivativeLargerPolynomial, MathSmoothSG));
            if (MathSmoothSG.DerivativeOrder > 1)
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                Resource.ValidationStringSGSmoothDerivativeTooHigh, MathSmoothSG));
          
            // Base validation runs only after the command-specific entries have been added.
            base.Validate(simulatorData, fix);
        }
    }
}
