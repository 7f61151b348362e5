/*
 * Clears the datasets of up to four plots while a measurement runs. ClearPlotCommand keeps the
 * chosen plot number in its "Plot" parameter. When it acts in hold, it raises ClearPlot and then
 * calls Done, so subscribers finish clearing before the command completes.
 * RealtimeBehaviorClearPlot declares four shareable plot-controller roles, subscribes to that
 * event in Attach and unsubscribes in Release. It maps 1 to 4 onto its Controls and treats any
 * other number as every plot.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Shared.ViewControllers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Sequencer.Controllers;
using System.ComponentModel;

namespace LanvaVan.Shared.Commands
{
    /// <summary>
    /// Supplies the name-to-value table for the Plot property, where "1" to "4" map to themselves
    /// and "All" maps to 0. The clear handler treats 0 as every plot because it lies outside 1..4.
    /// </summary>
    class PlotToClearTypeConverter : Utils.EnumTypeConverter<int>
    {
        private readonly Dictionary<string, int> _dictionary;

        public PlotToClearTypeConverter()
        {
            _dictionary = new Dictionary<string, int>();
            _dictionary.Add("1", 1);
            _dictionary.Add("2", 2);
            _dictionary.Add("3", 3);
            _dictionary.Add("4", 4);
            _dictionary.Add("All", 0);
        }

        protected override Dictionary<string, int> GetDictionary()
        {
            return _dictionary;
        }
    }

    /// <summary>
    /// Command to clear one of more plots during the measurement.
    /// </summary>
    [Serializable]
    class ClearPlotCommand : FHHold
    {
        /// <summary>
        /// Marked NonSerialized, so a deserialized copy starts with no subscribers, and the null
        /// check in OnClearPlot covers that case.
        /// </summary>
        [NonSerialized] private EventHandler<ValueEventArgs<int>> _clearPlot;

        public ClearPlotCommand()
        {
            Name = ViewDataID = LocalizedText = "ClearPlotCommand";
            
            // Default is plot 1. Direction NONE keeps this parameter out of
            // ContextualActions.GetAllLinkableSignals, so it is never offered as a linkable
            // signal.
            CommandParameters13.Add(new CommandParameter("Plot", "Plot", new ParameterObject<int>(1), IParameterDirection.NONE));
            CommandParameters13.SetParent(this);

            RealtimeBehaviorDescriptors.Add(RealtimeBehaviorClearPlot.Descriptor);
        }

        [TypeConverter(typeof (PlotToClearTypeConverter))]
        public int Plot
        {
            get { return CommandParameters13["Plot"].ValueAsInt; }
            set { CommandParameters13["Plot"].Value = value; }
        }

        /// <summary>
        /// Occurs when the command executes and needs to communicate its result.
        /// </summary>
        public event EventHandler<ValueEventArgs<int>> ClearPlot
        {
            add
            {
                _clearPlot += value;
            }
            remove
            {
                _clearPlot -= value;
            }
        }

        private void OnClearPlot(int plot)
        {
            if (_clearPlot != null)
                _clearPlot(this, new ValueEventArgs<int>(plot));
        }

        /// <summary>
        /// The event is raised synchronously, so every subscribed behavior has cleared its plots
        /// before Done marks the command finished.
        /// </summary>
        public override void ActOnCommandInHold2()
        {
            OnClearPlot(Plot);
            Done();
        }

        public override bool AlwaysNeedsEmbeddedObject
        {
            get { return false; }
        }
    }

    /// <summary>
    /// The realtime behavior descriptor for the <see cref="ClearPlotCommand"/>.
    /// </summary>
    class RealtimeBehaviorClearPlot : RealtimeBehaviorProvider
    {
        public RealtimeBehaviorClearPlot(IExecCommand command) : base(command)
        {
        }

        /// <summary>
        /// Gets the clear plot descriptor.
        /// </summary>
        public static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                // Builds a fresh descriptor on each get. The clear handler reads Controls[0] to
                // Controls[3] for plots 1 to 4, so it expects the roles in this order,
                // PlotController1 first.
                return new RealtimeBehaviorDescriptor
                           {
                               RealtimeBehaviorProviderType = typeof (RealtimeBehaviorClearPlot),
                               RealtimeBehaviorControls =
                                   {
                                       new RealtimeBehaviorControl
                                           {
                                               Type = typeof (PeldaDorController),
                                               Role = "PlotController1",
                                               CanShare = true,
                                           },
                                       new RealtimeBehaviorControl
                                           {
                                               Type = typeof (PeldaDorController),
                                               Role = "PlotController2",
                                               CanShare = true,
                                           },
                                       new RealtimeBehaviorControl
                                           {
                                               Type = typeof (PeldaDorController),
                                               Role = "PlotController3",
                                               CanShare = true,
                                           },
                                       new RealtimeBehaviorControl
                                           {
                                               Type = typeof (PeldaDorController),
                                               Role = "PlotController4",
                                               CanShare = true,
                                           },
                                   }
                           };
            }
        }

        /// <summary>
        /// Subscribes only when the command is a ClearPlotCommand; any other command leaves the
        /// handler unattached, and Release then removes nothing.
        /// </summary>
        protected override void Attach()
        {
            var clearPlotCommand = Command as ClearPlotCommand;
            if (clearPlotCommand != null)
                clearPlotCommand.ClearPlot += ClearPlotCommand_ClearPlot;
        }

        protected override void Release()
        {
            var clearPlotCommand = Command as ClearPlotCommand;
            if (clearPlotCommand != null)
                clearPlotCommand.ClearPlot -= ClearPlotCommand_ClearPlot;
        }

        private void ClearPlotCommand_ClearPlot(object sender, ValueEventArgs<int> e)
        {
            int index = e.Value;
            // Any value outside 1..4 clears all four plots. For example, 0 ("All"), 5 and -1 each
            // set doAll, while 3 clears only Controls[2].
            bool doAll = index < 1 || index > 4;
            
            if (doAll || index == 1)
                ClearPlot(Controls[0] as PeldaDorController);
            if (doAll || index == 2)
                ClearPlot(Controls[1] as PeldaDorController);
            if (doAll || index == 3)
                ClearPlot(Controls[2] as PeldaDorController);
            if (doAll || index == 4)
                ClearPlot(Controls[3] as PeldaDorController);
        }

        private void ClearPlot(PeldaDorController controller)
        {
            // A missing control, a control that is not a PeldaDorController, or one without a
            // PeldaDor is skipped silently.
            if (controller != null && controller.PeldaDor != null)
            {
                // Holds the dataset collection's lock while each dataset is emptied; Refresh is
                // called after the lock is released.
                lock (controller.PeldaDor.Datasets)
                {
                    foreach (LanvaVan.Graphics.IDataset ds in controller.PeldaDor.Datasets)
                    {
                        ds.Clear();
                    }
                }

                controller.PeldaDor.Refresh();
            }
        }
    }
}
