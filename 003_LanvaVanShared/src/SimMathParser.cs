using LanvaVan.Maths;
using LanvaVan.Maths.Parser;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using System;

namespace LanvaVan.Shared
{
	/// <summary>
	/// Simulator for the MathParser.
	/// </summary>
	public class SimMathParser : SimulatorBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SimMathParser"/> class.
		/// </summary>
		/// <param name="mp">The mp.</param>
		public SimMathParser(MathParser mp) : base(mp) { }

		/// <summary>
		/// Gets the math parser command.
		/// </summary>
		/// <value>The math parser.</value>
		private MathParser MathParser
		{
			get
			{
				return ExecCommand as MathParser;
			}
		}

		/// <summary>
		/// Validates the specified command.
		/// </summary>
		/// <param name="simulatorData">The simulator data.</param>
		/// <param name="fix">If true, the route is automatically changed to the first possible route.</param>
		public override void Validate(SimulatedData simulatorData, bool fix)
		{
			if (String.IsNullOrWhiteSpace(MathParser.DestinationName))
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resources.ValidationString_MathParser_Name, MathParser));

			if (String.IsNullOrWhiteSpace(MathParser.Function))
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resources.ValidationString_MathParser_Function, MathParser));
			else
			{
                try
                {
                    var parser = new ExpressionParserArray();
                    // Extracting the variables is used as a syntax check, and parse errors are
                    // reported as warnings.
                    parser.Variables(MathParser.Function);
                }
                catch (ParseException ex)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, ex.Message, MathParser));
                }
			}
			
			foreach (string key in MathParser.Keys)
				CheckLink(MathParser.CommandParameters13[key], simulatorData);

			base.Validate(simulatorData, fix);
		}

		/// <summary>
		/// Checks the link.
		/// </summary>
		/// <param name="cp">The cp.</param>
		/// <param name="simulatorData">The simulator data.</param>
		private void CheckLink(ICommandParameter cp, SimulatedData simulatorData)
		{
			var referencingParameters = CommandModel.FindAllReferencingCommandParameters(ExecCommand, cp.Parameter);

			// A key whose only reference is itself is linked to nothing else, so it gets a
			// warning.
			if (referencingParameters.Count == 0 || (referencingParameters.Count == 1 && referencingParameters[0].Equals(cp)))
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, String.Format(Resources.LinkParameter, cp.Name), MathParser));
		}
	}
}
