using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvaVan.Shared
{
    /// <summary>
    /// Surrogate selector used while only the header of a procedure file is read (ProcedureDescription.Load
    /// without activation): the ProcedureDescription is filled without its command trees, repository and
    /// events, so that they are taken from file when the procedure is activated.
    /// </summary>
    internal class ProcedureDescriptionSurrogate : SurrogateSelector, ISerializationSurrogate
    {
        private static readonly HashSet<string> ActivatedFields = new HashSet<string>
        {
            "_execCommand", "_originalExecCommand", "_repository", "_events"
        };

        public ProcedureDescriptionSurrogate()
        {
            AddSurrogate(typeof(ProcedureDescription), new StreamingContext(StreamingContextStates.All), this);
        }

        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            throw new NotSupportedException("ProcedureDescriptionSurrogate only reads procedure headers.");
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            var fields = new Dictionary<string, FieldInfo>();
            foreach (MemberInfo member in FormatterServices.GetSerializableMembers(typeof(ProcedureDescription), context))
            {
                var field = member as FieldInfo;
                if (field != null)
                {
                    fields[field.Name] = field;
                }
            }

            foreach (SerializationEntry entry in info)
            {
                FieldInfo field;
                if (ActivatedFields.Contains(entry.Name) || !fields.TryGetValue(entry.Name, out field))
                {
                    continue;
                }

                field.SetValue(obj, info.GetValue(entry.Name, field.FieldType));
            }

            return obj;
        }
    }
}
