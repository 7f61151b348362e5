/*
 * Option that makes a function handler take an action such as stopping, holding or aborting. The
 * action and the target handler are held as two named command parameters. SyncHostToEmbedded
 * copies them into an EFunctionHandlerOption as an integer action and the target's handle.
 * BindOption sets the target from the command the option is attached to, and PostCreation13
 * releases the target's connection before the base post-creation runs.
 */
using System;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.FunctionHandlers;
namespace LanvaVan.Renteria.Options
{
    [Serializable]
    public class HOptionFunctionHandler : HOption, IPostCreatable
    {
        public HOptionFunctionHandler()
            : base("HOptionFunctionHandler")
        {
            // The properties below look these parameters up by name. The defaults are Stop and no
            // target, and SetParent links the parameters to this option.
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.ActionToTake,
                ParameterNames.ActionToTake,
               new ParameterObject<FunctionHandlerAction>(FunctionHandlerAction.Stop),
               IParameterDirection.In));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Target,
                    ParameterNames.Target,
                    new ParameterObject<FunctionHandler>(null),
                    IParameterDirection.In));
            this.CommandParameters13.SetParent(this);

        }

        private class ParameterIndices
        {
            public const int Action = 0;
            public const int Function = 1;
        }

        public class ParameterNames
        {
            public const string
                Action = "Action"
                , Function = "Function to act on"
                , ActionToTake	= "ActionToTake"
                , ActionTarget = "ActionTarget"
                , Target = "Target";
        }

        public FunctionHandlerAction ActionToTake
        {
            get
            {
                // The stored object is cast, so a parameter holding another type throws
                // InvalidCastException here.
                return (FunctionHandlerAction)this.CommandParameters13[ParameterNames.ActionToTake].Value;
            }
            set
            {
                this.CommandParameters13[ParameterNames.ActionToTake].Value = value;
            }
        }

        public FunctionHandler Target
        {
            get
            {
                return (FunctionHandler)this.CommandParameters13[ParameterNames.Target].Value;
            }
            set
            {
                this.CommandParameters13[ParameterNames.Target].Value = value;
            }
        }

        /// <summary>
        /// Values are sent to the embedded object as integers, so existing numbers must not change.
        /// The numbers 8 to 11 are unused.
        /// </summary>
        public enum FunctionHandlerAction
        {
            Stop = 0,
            Hold = 1,
            Continue = 2,
            Disable = 3,
            Enable = 4,
            Nothing = 5,
            Abort = 6,
            TotalAbort = 7,
            EmergenceAbort = 12,
            FunctionSpecific = 13
        }

        private EFunctionHandlerOption EFunctionHandlerOption
        {
            // Null if the embedded object is of another type.
            get { return this.EObjectBase as EFunctionHandlerOption; }
        }

        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            return new EFunctionHandlerOption(fcl);
        }

        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            // A null target is skipped. Otherwise Target.CreateOrAddRefEmbObject runs before the
            // base creates its own sub-components.
            if (Target != null)
                Target.CreateOrAddRefEmbObject(fcl);

            base.CreateSubComponents(fcl);
        }

        public override void SyncHostToEmbedded()
        {
            this.EFunctionHandlerOption.Action = (int)ActionToTake;
            // Without a target, the handle sent is 0.
            int handle = Target == null ? 0 : Target.Handle;
            this.EFunctionHandlerOption.FunctionHandlerHndl = handle;

            base.SyncHostToEmbedded();
        }

        [NonSerialized]
        bool _postCreating;
        public void PostCreation13()
        {
            // Guards against re-entry during post-creation. The flag is not serialized, so it
            // starts false after deserialization.
            if (_postCreating) return;
            _postCreating = true;

            if (Target != null)
                Target.ReleaseConnection();
            base.PostCreation13();

            _postCreating = false;
        }

        internal override void BindOption(IOptionSupport execCommand)
        {
            // A command that is not a FunctionHandler leaves Target null.
            FunctionHandler fh = execCommand as FunctionHandler;
            Target = fh;
            base.BindOption(execCommand);
        }
        public override string ToString()
        {
            return "OptionFunctionHandler";
        }
    }

    public class EFunctionHandlerOption : EmbeddedOptionBase
    {
        internal EFunctionHandlerOption(FunctionCallLayer fcl)
            : base(fcl)
        {
            // CreateOptionFunctionHandler (10) is passed to CreateEmbeddedObject here, while OptionList passes 1.
            this._handle = CreateEmbeddedObject(FGH.Options.FunctionId.CreateOptionFunctionHandler);
        }

        public int FunctionHandlerHndl
        {
            get
            {
                // The values are exchanged through value IDs 20 and 21 of the embedded object.
                return GetValue(ValueId_FunctionHandlerPointer).intVal;
            }
            set
            {
                SetValue(ValueId_FunctionHandlerPointer, value);
            }
        }

        public int Action
        {
            get
            {
                return GetValue(ValueId_Action).intVal;
            }
            set
            {
                SetValue(ValueId_Action, value);
            }
        }

        #region Values

        /// <summary>
        /// handle of the function handler to act on
        /// </summary>
        private const int ValueId_FunctionHandlerPointer = 20;

        /// <summary>
        /// what actions the program takes (stop, continue,...)
        /// </summary>
        private const int ValueId_Action = 21;

        #endregion
    }

}
