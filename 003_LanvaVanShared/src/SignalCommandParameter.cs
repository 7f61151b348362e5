/*
 * A signal-typed command parameter that remembers the parameter it is linked to and cuts or
 * restores that link across clone serialization; SourceCommandParameter derives from it without
 * adding members. LinkTo and UnLink keep SourceParameter in step with the base link. The
 * serialization callbacks use a List<ICommandParameter> passed as the streaming context to decide
 * when to cut the link and how to restore it.
 */
using System;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using System.Runtime.Serialization;
using System.Collections.Generic;


namespace LanvaVan.Shared
{
    [Serializable()]
    public class SignalCommandParameter : CommandParameter
    {
        /// <summary>
        /// Set by LinkTo and cleared by UnLink; GetDataParent uses it to locate the data parent.
        /// </summary>
        private ICommandParameter _sourceParameter;

        /// <summary>
        /// Holds the source only across the serializing call, so OnSerialized can relink the
        /// original.
        /// </summary>
        [NonSerialized]
        private ICommandParameter _sourceParameterNonSerialized;

        public SignalCommandParameter(string name, string propertyName)
            : this(name, propertyName, null)
        { }

        public SignalCommandParameter(string name, string propertyName, IParameter parameter)
            : this(name, propertyName, parameter, IParameterDirection.In)
        { }

        /// <summary>
        /// Hash code of the cut source, serialized with the copy; -1 means there is no link to
        /// restore.
        /// </summary>
        private int _hashCode = -1;

        public SignalCommandParameter(string name, string propertyName, IParameter parameter, IParameterDirection direction)
            : base(name, propertyName, parameter, direction, ParameterType.Signal)
        {
            CopyUnitWhenLinking = true;
        }

        public SignalCommandParameter(string name, string propertyName, IParameter parameter, IParameterDirection direction, string unit)
            : base(name, propertyName, parameter, direction, unit, ParameterType.Signal)
        {
            CopyUnitWhenLinking = true;
        }

        /// <summary>
        /// Hides the base method with new, so it applies only when called through this type.
        /// Returns null while unlinked.
        /// </summary>
        public new ICommand GetDataParent(IExecCommand command)
        {
            ICommand parent = null;
            if (SourceParameter != null)
            {
                parent = CommandModel.FindDataParent(command, SourceParameter);
            }
            return parent;
        }

        public override void LinkTo(ICommandParameter sourceParameter)
        {
            SourceParameter = sourceParameter;
            base.LinkTo(sourceParameter);
        }

        public override void UnLink()
        {
            SourceParameter = null;
            // Unlinking also empties the unit.
            Unit = string.Empty;
            base.UnLink();
        }

        public ICommandParameter SourceParameter
        {
            get
            {
                return _sourceParameter;
            }
            set
            {
                _sourceParameter = value;
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // During a clone whose context lists the cloned parameters, a link from a parameter
            // outside the list to a source inside it is cut before writing, and the source's hash
            // code is kept instead.
            if (context.State == StreamingContextStates.Clone &&
                context.Context != null &&
                context.Context is List<ICommandParameter>)
            {
                List<ICommandParameter> parameters = context.Context as List<ICommandParameter>;
                if (SourceParameter != null &&
                    parameters.Contains(SourceParameter) &&
                    !parameters.Contains(this))
                {
                    _sourceParameterNonSerialized = SourceParameter;
                    _hashCode = SourceParameter.GetHashCode();
                    UnLink();
                }
            }
        }

        [OnSerialized]
        private void OnSerialized(StreamingContext context)
        {
            // After writing, the original parameter is linked back to its source.
            if (context.State == StreamingContextStates.Clone &&
                _sourceParameterNonSerialized != null &&
                SourceParameter == null)
            {
                LinkTo(_sourceParameterNonSerialized);
                _sourceParameterNonSerialized = null;
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // On the copy, the link is restored to the listed parameter whose hash code matches
            // the stored one, and the marker is then reset to -1.
            if (context.State == StreamingContextStates.Clone &&
                context.Context != null &&
                context.Context is List<ICommandParameter>)
            {
                List<ICommandParameter> parameters = context.Context as List<ICommandParameter>;
                if (parameters.Exists(p => p.GetHashCode() == _hashCode))
                {
                    LinkTo(parameters.Find(p => p.GetHashCode() == _hashCode));
                    _hashCode = -1;
                }
            }
        }
    }

    /// <summary>
    /// Adds no members and differs from SignalCommandParameter only by its type.
    /// </summary>
    [Serializable()]
    public class SourceCommandParameter : SignalCommandParameter
    {
        public SourceCommandParameter(string name, string propertyName, IParameter parameter, IParameterDirection direction)
            : base(name, propertyName, parameter, direction)
        { }

        public SourceCommandParameter(string name, string propertyName, IParameter parameter, IParameterDirection direction, string unit)
            : base(name, propertyName, parameter, direction, unit)
        { }
    }
}
