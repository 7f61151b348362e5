/*
 * Validates a multi-parameter repeat during simulation. Any empty table cell is an error, and so
 * is a blank filename while runtime import is on. The base repeat checks run next. With runtime
 * import on, the base's "no repeats" message for this command is then removed, because the table
 * is only filled at start.
 */
using System.Linq;
using LanvaVan.Properties;
using LanvaVan.Utils.Sequencer.Simulation;


namespace LanvaVan.Utils.Sequencer
{
    public class ExecCommandMultiParamForeachSimulator : ExecCommandRepeatSimulator
    {
        public ExecCommandMultiParamForeachSimulator(ExecCommandMultiParamForeach command) :
            base(command)
        { }

        protected override void OnSimulate(SimulatedData simulatorData)
        {
            var mpf = (ExecCommandMultiParamForeach)ExecCommand;
            // Flattens every cell of every row and looks for DBNull.
            if (mpf.Table.Rows.OfType<System.Data.DataRow>().SelectMany(row => row.ItemArray).Where(item => item == System.DBNull.Value).Any())
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringMultiRepeat_EmptyCells, ExecCommand)
                );

             if (mpf.ImportTableAtRuntime && string.IsNullOrWhiteSpace(mpf.Filename))
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringMultiRepeat_EmptyFilename, ExecCommand)
            );
            
            base.OnSimulate(simulatorData);

            if (mpf.ImportTableAtRuntime)
            {
                // Only the message raised for this command is removed; messages for other commands
                // stay.
                var info = simulatorData.ResultInfoList.FirstOrDefault((ri) => ri.Message == Resource.ValidationStringRepeat_NoRepeats && ri.Source == mpf);
                if (info != null) simulatorData.ResultInfoList.Remove(info);
            }
        }
    }
}
