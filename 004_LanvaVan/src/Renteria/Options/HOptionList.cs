/*
 * Option container whose children are held in OnAction, with an OptionList as its embedded
 * counterpart. Syncing from embedded to host is passed on to each child. Merge adds the children
 * to another command's options. OnNoAction is hidden and always reads null.
 */
using System;
using LanvaVan.Renteria.Options;
using LanvaVan.Utils.Sequencer;
using System.ComponentModel;

namespace LanvaVan.Renteria.Options
{
    [Serializable]
    [TypeConverter(typeof(HOptionListTypeConverter))]
    public class HOptionList : HOption
    {
        public HOptionList(IExecCommand parent)
            : base("HOptionList")
        {
            Parent = parent;

            this.ViewDataID = "ExtendedSequence_Options";
        }

        public HOptionList()
            : this(null)
        {
        }


        protected override EObjectBase CreateEmbeddedObject(Apk.FunctionCallLayer fcl)
        {
            return new OptionList(fcl);
        }

        public new HOptionCollection OnNoAction
        {
            // Hides the base member with new, so the null is returned only through an
            // HOptionList-typed reference.
            get { return null; }
        }

        public override void SyncEmbeddedToHost()
        {
            // Only the children are synced; the base implementation is not called.
            foreach (HOption option in this.OnAction)
                option.SyncEmbeddedToHost();
        }

        public override string ToString()
        {
            return "OptionList";
        }

        public void Merge(IOptionSupport command)
        {
            // The same option instances are added, not copies, and this list still holds them
            // afterwards.
            foreach (HOption option in this.OnAction)
                command.Options.OnAction.Add(option);
        }

    }

    internal class OptionList : EmbeddedOptionBase
    {


        public OptionList(Apk.FunctionCallLayer fcl)
            : base(fcl)
        {
            _handle = CreateEmbeddedObject(FGH.Options.FunctionId.CreateOptionList);
        }
    }

}
