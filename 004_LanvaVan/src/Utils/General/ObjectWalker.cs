/*
 * Walks every object reachable from a root through enumerable items and serializable instance
 * fields, recording each distinct object once. Schedule recurses depth-first, and
 * ObjectIDGenerator gives each reference an id and reports whether it is new, which stops repeats
 * and cycles. For each id the walker stores the object, its depth and the field name it was
 * reached through. The optional callback sees each new object before its children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvaVan.Utils.General
{
    /// <summary>
    /// Seriously handy class for walking an arbitrary object graph.
    /// </summary>
    public sealed class ObjectWalker
    {
        public delegate void TouchRoutine(object o, long level, string field);

        readonly TouchRoutine _touch = null;
        public ObjectWalker(object root) : this(root, null) { }
        readonly ObjectIDGenerator m_idGen = new ObjectIDGenerator();
        readonly Dictionary<long, object> m_Objects = new Dictionary<long, object>();
        readonly Dictionary<long, long> m_Levels = new Dictionary<long, long>();
        readonly Dictionary<long, string> m_FieldName = new Dictionary<long, string>();
        public ObjectWalker(object root, TouchRoutine touch)
        {
            _touch = touch;
            Schedule(root, 0, "root");
        }
        void Schedule(object toSchedule, long level, string fieldName)
        {
            if (toSchedule == null) return;
            bool wasFirstTime = false;
            // Identity is by reference, so a boxed value read from a field gets a fresh id on
            // every read and is recorded each time.
            long id = m_idGen.GetId(toSchedule, out wasFirstTime);
            if (!wasFirstTime) return;
            if (_touch != null) _touch(toSchedule, level, fieldName);
            m_Objects[id] = toSchedule;
            m_Levels[id] = level;
            m_FieldName[id] = fieldName;
            // Terminal objects are recorded but not walked further, so an int[] or a List<double>
            // appears as one entry without its elements.
            if (IsTerminalObject(toSchedule)) return;
            // Items take the field name of their container; strings are excluded so their
            // characters are not listed as items.
            if (toSchedule is IEnumerable && !(toSchedule is string))
            {
                foreach (object o in toSchedule as IEnumerable)
                {
                    Schedule(o, level + 1, fieldName);
                }
            }
            Type t;
            // Fields are gathered from the runtime type up the base chain, stopping at the first
            // type not marked serializable; fields marked NonSerialized are skipped.
            for (t = toSchedule.GetType();
                 t != null && t.IsSerializable;
                 t = t.BaseType)
            {
                FieldInfo[] fi = t.GetFields(BindingFlags.NonPublic
                                             | BindingFlags.Instance
                                             | BindingFlags.Public);
                foreach (FieldInfo f in fi)
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0)
                        continue;
                    Schedule(f.GetValue(toSchedule), level + 1, f.Name);
                }
            }
        }
        bool IsTerminalObject(object data)
        {
            Type dataType = data.GetType();
            // Arrays and generic collections with one type argument are judged by their element
            // type, so a List<int> is terminal but a List<string> is not.
            if (dataType.HasElementType)
            {
                dataType = dataType.GetElementType();
            }
            else if (dataType.IsGenericType && data is ICollection)
            {
                Type[] genericArgs = dataType.GetGenericArguments();
                if (genericArgs.Length == 1)
                {
                    dataType = genericArgs[0];
                }
            }
            if (dataType.IsPrimitive
                || dataType.IsEnum
                || dataType.IsPointer)
                return true;
            if (dataType.Equals(typeof(Pointer)))
                return true;
            return false;
        }
        public Dictionary<long, object> GetObjects()
        {
            return m_Objects;
        }
        public void Dump(TextWriter tw)
        {
            // One line per recorded object, indented by one tab per level.
            foreach (KeyValuePair<long, long> kvp in m_Levels)
            {
                object o = m_Objects[kvp.Key];
                for (long l = 0; l < kvp.Value; l++)
                    tw.Write("\t");
                tw.WriteLine("#{0}: Field: {1} = {2} -- Type={3}[{4}]",
                             kvp.Key, m_FieldName[kvp.Key], o,
                             o.GetType(), o.GetType().Assembly.GetName().Name);
            }
            tw.Flush();
        }
        public void Dump()
        {
            Dump(Console.Out);
        }
    }
}
