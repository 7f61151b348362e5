/*
 * Models a timed pulse on a digital I/O card as three steps in the inherited GetSetValues list:
 * write a byte to a port, wait a number of microseconds, then write another byte to the same port.
 * Each public property finds its step by type and position in that list: the start write is the
 * first GetSetValueDioByte, the end write is the last, and the wait is the only WaitMicroSeconds.
 * If the list does not hold exactly two writes or exactly one wait, getters return defaults and
 * setters do nothing. GetProperties filters the descriptors to the "Pulse" category and orders
 * them for display.
 */
using LanvaVan.Renteria.IO;
using LanvaVan.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace LanvaVan.Renteria.Options
{
    [Serializable]
    public class HOptionGetSetValuesPulse : HOptionGetSetValues         
    {
        /// <summary>
        /// Card used by both write steps; set once in the constructor.
        /// </summary>
        private readonly HDio _dio;

        /// <summary>
        /// Initializes an TTL-Pulse option with default port, connector and 4000µs of pulse duration
        /// </summary>
        public HOptionGetSetValuesPulse()
            : this((HDio)null)
        {
        }

        /// <summary>
        /// Initializes an TTL-Pulse option for a specific Interface card
        /// </summary>
        public HOptionGetSetValuesPulse(HDio dio)
        {
            // A null card falls back to the default instance's FindDio(), so the parameterless
            // constructor also builds a complete pulse.
            this._dio = dio ?? TheRenteria.DefaultInstance.FindDio();

            // The order of the three Add calls matters, because the properties below find the
            // steps by their position in the list.
            GetSetValues.Add(new GetSetValueDioByte(_dio, DioGroup.P1, DioPorts.Port_A, 2, "WriteByte", 0)
            {
                ReadWriteMode = GetSetValue.EnumReadWriteMode.Write
            });

            // The pulse lasts 4000 µs by default; MicroSeconds reports this value until it is
            // changed.
            GetSetValues.Add(new WaitMicroSeconds(4000));

            GetSetValues.Add(new GetSetValueDioByte(_dio, DioGroup.P1, DioPorts.Port_A, 2, "WriteByte", 0)
            {
                ReadWriteMode = GetSetValue.EnumReadWriteMode.Write
            });
        }

        public override string ToString()
        {
            return "Pulse";
        }

        /// <summary>
        /// Exposes the card chosen in the constructor to derived classes.
        /// </summary>
        protected HDio HDio
        {
            get
            {
                return _dio;
            }
        }

        [Category("Pulse")]
        public DioPorts Port
        {
            get
            {
                DioPorts result = default(DioPorts);

                // Reads the last write only; the setter updates both writes, so they normally
                // agree. Any count other than two gives default(DioPorts).
                var dios = (from d in GetSetValues where d is GetSetValueDioByte select d);
                if (dios.Count() == 2)
                {
                    result = (dios.Last() as GetSetValueDioByte).PortName;
                }

                return result;
            }
            set
            {
                var dios = (from d in GetSetValues where d is GetSetValueDioByte select d);
                if (dios.Count() == 2)
                {
                    // The PortName setter is non-public, so it is reached through reflection. Both
                    // writes get the same port, so the pulse starts and ends on one port.
                    MethodInfo m = typeof(GetSetValueDioByte).GetMethod("set_PortName", BindingFlags.Instance | BindingFlags.NonPublic);
                    foreach (var item in dios)
                    {
                        m.Invoke(item, new object[] { value });
                    }
                }
            }
        }

        [Category("Pulse")]
        public DioGroup Connector
        {
            get
            {
                DioGroup result = default(DioGroup);

                var dios = (from d in GetSetValues where d is GetSetValueDioByte select d);
                if (dios.Count() == 2)
                {
                    // Like Port, this reads from the end write.
                    result = (dios.Last() as GetSetValueDioByte).ConnectorName;
                }

                return result;
            }
            set
            {
                var dios = (from d in GetSetValues where d is GetSetValueDioByte select d);
                if (dios.Count() == 2)
                {
                    // ConnectorName is also set through its non-public setter on both writes,
                    // which keeps start and end on one connector.
                    MethodInfo m = typeof(GetSetValueDioByte).GetMethod("set_ConnectorName", BindingFlags.Instance | BindingFlags.NonPublic);
                    foreach (var item in dios)
                    {
                        m.Invoke(item, new object[] { value });
                    }
                }
            }
        }

        [Category("Pulse"), DisplayName("Duration (µs)"), Description("The duration of the pulse in µs")]
        public ushort MicroSeconds
        {
            get
            {
                ushort result = 0;

                var gsvs = (from w in GetSetValues where w is WaitMicroSeconds select w);
                // The duration is valid only with exactly one wait step; otherwise the getter
                // returns 0 and the setter ignores the value.
                if (gsvs.Count() == 1)
                {
                    result = (gsvs.First() as WaitMicroSeconds).MicrosecondsToWait;
                }

                return result;
            }
            set
            {
                var gsvs = (from w in GetSetValues where w is WaitMicroSeconds select w);
                if (gsvs.Count() == 1)
                {
                    (gsvs.First() as WaitMicroSeconds).MicrosecondsToWait = value;
                }
            }
        }

        [Category("Pulse"), DisplayName("Pulse value"), Description("The value set to the selected port at the begin of the pulse")]
        public byte ValueBegin
        {
            get
            {
                byte result = 0;

                var dios = (from d in GetSetValues where d is GetSetValueDioByte select d);
                if (dios.Count() == 2)
                {
                    // The start value is the ValueT of the first write in the list.
                    result = (dios.First() as GetSetValueDioByte).ValueT;
                }

                return result;
            }
            set
            {
                var dios = (from d in GetSetValues where d is GetSetValueDioByte select d);
                if (dios.Count() == 2)
                {
                    (dios.First() as GetSetValueDioByte).ValueT = value;
                }
            }
        }

        [Category("Pulse"), DisplayName("Final value"), Description("The value set to the selected port at the end of the pulse")]
        public byte ValueEnd
        {
            get
            {
                byte result = 0;

                var dios = (from d in GetSetValues where d is GetSetValueDioByte select d);
                if (dios.Count() == 2)
                {
                    // The end value is the ValueT of the last write in the list.
                    result = (dios.Last() as GetSetValueDioByte).ValueT;
                }

                return result;
            }
            set
            {
                var dios = (from d in GetSetValues where d is GetSetValueDioByte select d);
                if (dios.Count() == 2)
                {
                    (dios.Last() as GetSetValueDioByte).ValueT = value;
                }
            }
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Passing true for noCustomTypeDesc bypasses any custom type descriptor on this object
            // and returns the plain reflected properties.
            PropertyDescriptorCollection oldProperties = TypeDescriptor.GetProperties(this, attributes, true);
            List<PropertyDescriptor> newProperties = new List<PropertyDescriptor>();

            // When this returns true, every property is shown unfiltered and unsorted, including
            // inherited ones.
            if (EcoEnvironment.IsSpecialKeyCombination())
            {
                return oldProperties;
            }

            foreach (PropertyDescriptor oldpropertyDescriptor in oldProperties)
            {
                // Only properties in the "Pulse" category stay visible.
                if (oldpropertyDescriptor.Category == "Pulse")
                {
                    newProperties.Add(oldpropertyDescriptor);
                }
            }
            // Sort properties
            newProperties.Sort(delegate (PropertyDescriptor p1, PropertyDescriptor p2)
            {
                // Listed names sort by their index here. Example: Connector (0) against
                // MicroSeconds (3) gives 0.CompareTo(3) = -1, so the grid shows Connector, Port,
                // ValueBegin, MicroSeconds, ValueEnd.
                List<string> PropertyOrder = new List<string>(new string[] { "Connector", "Port", "ValueBegin", "MicroSeconds", "ValueEnd" });
                if (PropertyOrder.Contains(p1.Name) && PropertyOrder.Contains(p2.Name))
                {
                    return PropertyOrder.FindIndex((string s) => { return s == p1.Name; }).CompareTo(PropertyOrder.FindIndex((string s) => { return s == p2.Name; }));
                }

                // A listed name compared with an unlisted one returns 1, so any unlisted Pulse
                // property is placed before the listed ones. Two unlisted names compare as equal.
                if (PropertyOrder.Contains(p1.Name))
                {
                    return 1;
                }
                else
                {
                    if (PropertyOrder.Contains(p2.Name))
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            );

            return new PropertyDescriptorCollection(newProperties.ToArray());
        }
    }
}
