/*
 * Builds "differential" properties that compare two pulses. For each calculated property found in
 * a sampler's object graph, it looks up the matching renamed property in each pulse's sampler,
 * pairs them, and creates a new calculated property whose function subtracts one source from the
 * other. SetSampler then clones these into DifferentialProperties, registering them with
 * TheRenteria around the clone. It also brings this object's buffer container in line: it drops
 * stale calculated buffers, adds buffers that take their inputs from the two pulses' containers,
 * and gives each added buffer a parameter type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan;
using LanvaVan.Renteria;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.PulseMeasurement
{
    [Serializable]
    public class DiffPulse
    {
        private HVAPulseBase _pulse1;
        private HVAPulseBase _pulse2;
        private IList<HProperty> _differentialProperties;
        private ParameterType _defaultParameterType;
        private readonly Dictionary<string, ParameterType> _parameterTypes = new Dictionary<string, ParameterType>();
        private HEISampler _sampler;
        private string _formatRename;
        private HPropertyBufferContainer _propertyBufferContainer;


        /// <summary>
        /// The parameters come as pulse2 then pulse1; they are assigned by name, so callers must
        /// pass them in that order. The buffer container is created from the command before
        /// anything else, since SetSampler later reads and changes it.
        /// </summary>
        internal DiffPulse(IExecCommand command, string formatRename, HVAPulseBase pulse2, HVAPulseBase pulse1)
        {
            PropertyBufferContainer = new HPropertyBufferContainer(command);
            FormatRename = formatRename;
            Pulse2 = pulse2;
            Pulse1 = pulse1;
        }

        public HVAPulseBase Pulse1
        {
            get { return _pulse1; }
            private set { _pulse1 = value; }
        }

        public HVAPulseBase Pulse2
        {
            get { return _pulse2; }
            private set { _pulse2 = value; }
        }

        /// <summary>
        /// Returns the first property that has the same provider reference and the given name, or
        /// null if none matches.
        /// </summary>
        private HCalcProperty FindAssociatedProperty(IList<HCalcProperty> propertiesFromPulse, HEIObjectBase propertyProvider, string nameInPulse)
        {
            return propertiesFromPulse.FirstOrDefault(
                cp => (cp.PropertyProvider == propertyProvider && cp.Name == nameInPulse));
        }

        /// <summary>
        /// The base name is renamed with each pulse's own FormatRename, so the same base property
        /// can have a different name in each pulse. s1 and s2 stay null when no match is found, and
        /// IsValid later filters such pairs out.
        /// </summary>
        private AssociatedProperties FindAssociatedProperties(IList<HCalcProperty> propertiesFromPulse1, IList<HCalcProperty> propertiesFromPulse2, HCalcProperty baseProperty)
        {
            AssociatedProperties ass = new AssociatedProperties();

            ass.baseProperty = baseProperty;

            string nameInPulse1 = HProperty.Rename(baseProperty.Name, Pulse1.FormatRename);
            ass.s1 = FindAssociatedProperty(propertiesFromPulse1, baseProperty.PropertyProvider, nameInPulse1);

            string nameInPulse2 = HProperty.Rename(baseProperty.Name, Pulse2.FormatRename);
            ass.s2 = FindAssociatedProperty(propertiesFromPulse2, baseProperty.PropertyProvider, nameInPulse2);

            return ass;
        }

        /// <summary>
        /// A pulse without a sampler gives an empty list, so nothing can match in that pulse and no
        /// differential property is built for it.
        /// </summary>
        private IList<HCalcProperty> CollectPropertiesFromPulse(HVAPulseBase pls)
        {
            if(pls.Sampler != null)
            {
                return pls.Sampler.CollectAllPropertiesInObjectGraph<HCalcProperty>();
            }
            else
            {
                return new List<HCalcProperty>();
            }
        }

        /// <summary>
        /// Each pulse's property graph is collected once, and every base property is then searched
        /// against those lists. The result has one entry per base property, whether it matched or
        /// not.
        /// </summary>
        private List<AssociatedProperties> BuildAssociatedProperties(IList<HCalcProperty> baseProperties)
        {
            IList<HCalcProperty> props1 = CollectPropertiesFromPulse(Pulse1);
            IList<HCalcProperty> props2 = CollectPropertiesFromPulse(Pulse2);

            List<AssociatedProperties> assProperties = new List<AssociatedProperties>();
            foreach(HCalcProperty prop in baseProperties)
            {
                assProperties.Add(FindAssociatedProperties(props1, props2, prop));
            }
            return assProperties;
        }

        /// <summary>
        /// Only pairs where the base property and both pulse properties were found become
        /// differential properties. Unmatched base properties are silently skipped.
        /// </summary>
        private List<HProperty> CreateDifferentialProperties(List<AssociatedProperties> assProperties)
        {
            List<HProperty> diffProp = new List<HProperty>();
            foreach (AssociatedProperties ass in assProperties)
            {
                if (ass.IsValid())
                {
                    diffProp.Add(CreateDifferentialProperty(ass));
                }
            }
            return diffProp;
        }
        
        /// <summary>
        /// A null sampler is treated as an empty set of base properties, so no new differential
        /// properties are created.
        /// </summary>
        public void SetSampler(HEISampler sampler)
        {
            IList<HCalcProperty> baseProperties;
            if (sampler != null)
            {
                baseProperties = sampler.CollectAllPropertiesInObjectGraph<HCalcProperty>();
            }
            else
            {
                baseProperties = new List<HCalcProperty>();
            }
            SetSampler(baseProperties);
        }

        private void SetSampler(IList<HCalcProperty> baseProperties)
        {
            List<AssociatedProperties> assProperties = BuildAssociatedProperties(baseProperties);
            List<HProperty> diffProperties = CreateDifferentialProperties(assProperties);

            // Properties already in DifferentialProperties are kept and registered first, so a
            // user's replacement wins over a newly built property with the same role.
            List<HProperty> diffPropertiesAlreadyReplaced = new List<HProperty>(); // properties that were already replaced by the user through replace LSV or NP property dialog
            if (DifferentialProperties != null)
            {
                diffPropertiesAlreadyReplaced.AddRange(DifferentialProperties);
            }

            List<HProperty> toRegisterByObjectMap = new List<HProperty>();
            toRegisterByObjectMap.AddRange(diffProperties);

            List<HProperty> toRegisterByXml = new List<HProperty>();
            toRegisterByXml.AddRange(diffPropertiesAlreadyReplaced);
            // A new property is registered only if no kept property has the same RoleUri. This
            // keeps two objects with the same role from being registered together.
            foreach (HProperty diffProp in toRegisterByObjectMap)
            {
                diffProp.DeserializeFromLookupTable = true;
                if (!ContainsPropertyWithRole(diffPropertiesAlreadyReplaced, diffProp))
                {
                    toRegisterByXml.Add(diffProp);
                }
            }

            // The properties are registered with DeserializeFromLookupTable set while the clone
            // below runs, and unregistered right after it.
            foreach(HProperty property in toRegisterByXml)
            {
                property.DeserializeFromLookupTable = true;
                TheRenteria.DefaultInstance.RegisterObject(property);
            }

            // DifferentialProperties is replaced by a clone of the newly built list, not by the
            // list itself.
            DifferentialProperties = SerializeHelper.Clone(diffProperties);

            // unregister the temporary objects from TheRenteria
            foreach (HProperty diffProp in toRegisterByXml)
            {
                diffProp.DeserializeFromLookupTable = false;
                TheRenteria.DefaultInstance.UnregisterObject(diffProp);
            }

            // remove calculated properties that were generated due to deserialzation during property creation
            // e.g. np on np may result in calculation of np for DifferentialProperties, since serialization happens after changing the buffer container
            List<CalculatedHostBuffer> bufToRemove = new List<CalculatedHostBuffer>();
            // Stale buffers are first gathered into a separate list, because removing them from
            // CalculatedHostBuffers while looping over it would change the collection during
            // enumeration.
            foreach (CalculatedHostBuffer calc in PropertyBufferContainer.CalculatedHostBuffers)
            {
                if (!DifferentialProperties.Contains(calc.HCalcProperty))
                {
                    bufToRemove.Add(calc);
                }
            }
            foreach (CalculatedHostBuffer calc in bufToRemove)
            {
                PropertyBufferContainer.RemoveCalculatedHostbuffer(calc);
            }
            
            List<ICommandParameter> addedCalcBuffers = new List<ICommandParameter>();
            // Only properties without an existing buffer get a new one. Each new buffer takes its
            // inputs from the pulse containers in source order: SourceProperties[0] (the pulse1
            // match) comes from Pulse1's container and SourceProperties[1] (the pulse2 match) from
            // Pulse2's, which matches the order set in CreateDifferentialProperty.
            foreach (HCalcProperty prop in DifferentialProperties)
            {
                if (PropertyBufferContainer.FindCalculatedHostBuffer(prop) == null)
                {
                    CalculatedHostBuffer calc1 = Pulse1.PropertyBufferContainer.FindCalculatedHostBuffer(prop.SourceProperties[0] as HCalcProperty);
                    CalculatedHostBuffer calc2 = Pulse2.PropertyBufferContainer.FindCalculatedHostBuffer(prop.SourceProperties[1] as HCalcProperty);

                    CalculatedHostBuffer calcNew = new CalculatedHostBuffer(prop);
                    calcNew.InputBuffers.Add(calc1);
                    calcNew.InputBuffers.Add(calc2);
                    addedCalcBuffers.Add(PropertyBufferContainer.AddCalculatedHostbuffer(calcNew));
                }
            }

            // set parametertypes on buffers
            foreach (ICommandParameter param in addedCalcBuffers)
            {
                // Only the buffers added in this call get a type. Buffers that already existed
                // keep the type they had.
                HProperty prop = PropertyBufferContainer.FindAssosiatedProperty(param);
                if (prop != null)
                {
                    if (prop is HCalcProperty)
                    {
                        // The default type is set first, then overridden by any ParameterTypes
                        // entry whose key, formatted with FormatRename, equals the property name.
                        // For example, if FormatRename is "D_{0}", the key "Vth" matches a
                        // property named "D_Vth". If more than one key matches, the last one
                        // visited wins.
                        param.ParameterType = DefaultParameterType;
                        foreach (KeyValuePair<string, ParameterType> tuple in ParameterTypes)
                        {
                            if (prop.Name.Equals(String.Format(FormatRename, tuple.Key)))
                            {
                                param.ParameterType = tuple.Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true on the first property with an equal RoleUri. An empty list always gives
        /// false.
        /// </summary>
        private bool ContainsPropertyWithRole(List<HProperty> l, HProperty p)
        {
            foreach (HProperty prop in l)
            {
                if (prop.RoleUri.Equals(p.RoleUri))
                {
                    return true; // 'true' if there exists a property with same role
                }
            }
            return false;
        }

        /// <summary>
        /// The new property keeps the base property's unit and provider, takes its name from this
        /// object's FormatRename, and has exactly two sources in the order s1 then s2, with
        /// DifferentialCalculator as its function.
        /// </summary>
        private HCalcProperty CreateDifferentialProperty(AssociatedProperties assProp)
        {
            return new HCalcProperty(HProperty.Rename(assProp.baseProperty.Name, FormatRename), assProp.baseProperty.Unit)
            {
                PropertyProvider = assProp.baseProperty.PropertyProvider,
                DeserializeFromLookupTable = false,
                SourceProperties = { assProp.s1, assProp.s2 },
                Functions = { new DifferentialCalculator() }
            };
        }

        /// <summary>
        /// Holds one base property together with its matches in pulse1 (s1) and pulse2 (s2).
        /// </summary>
        private class AssociatedProperties
        {
            public HCalcProperty baseProperty;
            public HCalcProperty s2;
            public HCalcProperty s1;

            /// <summary>
            /// Valid only when all three references are set. CreateDifferentialProperty relies on
            /// this, so it never builds a property with a missing source.
            /// </summary>
            public bool IsValid()
            {
                if (s1 == null)
                {
                    return false;
                }
                if (s2 == null)
                {
                    return false;
                }
                if (baseProperty == null)
                {
                    return false;
                }
                return true;
            }
        }

        [Serializable]
        private class DifferentialCalculator : LanvaVan.Maths.Functions.IFunction<double, double>
        {
            #region IFunction<double,double> Members

            public double Value(double x)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(System.Collections.Generic.IList<double> xList)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(params double[] xParams)
            {
                throw new Exception("The method or operation is not implemented.");
            }
                        
            public System.Collections.Generic.List<double> Coefficients
            {
                get
                {
                    throw new Exception("The method or operation is not implemented.");
                }
                set
                {
                    throw new Exception("The method or operation is not implemented.");
                }
            }
            #endregion

            /// <summary>
            /// Subtracts the first argument from the second. For example, x = {2.5, 4.0} gives 1.5.
            /// The argument array must hold at least two values, or indexing x[1] throws.
            /// </summary>
            public double Value(params double[] x)
            {
                return x[1] - x[0];
            }

            public double Value(IList<double> x)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public string ToString(string format)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            #region IFunction<double,double> Members


            public double Reverse(double x)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            #endregion
        }

        /// <summary>
        /// Holds the cloned properties from the last SetSampler call, and is read again at the next
        /// call so those properties keep their roles.
        /// </summary>
        public IList<HProperty> DifferentialProperties
        {
            get { return _differentialProperties; }
            set { _differentialProperties = value; }
        }

        /// <summary>
        /// Used as the fallback type for buffers added in SetSampler when no ParameterTypes key
        /// matches.
        /// </summary>
        public ParameterType DefaultParameterType
        {
            get { return _defaultParameterType; }
            set { _defaultParameterType = value; }
        }

        /// <summary>
        /// The dictionary is readonly and has only a getter, so callers fill its contents. Keys are
        /// raw names, and FormatRename is applied to them only when they are matched.
        /// </summary>
        public Dictionary<string, ParameterType> ParameterTypes
        {
            get { return _parameterTypes; }
        }

        private HEISampler Sampler
        {
            get { return _sampler; }
            set { _sampler = value; }
        }

        /// <summary>
        /// Used both by String.Format and by HProperty.Rename, so it must be a valid format string
        /// for the base property name.
        /// </summary>
        public string FormatRename
        {
            get { return _formatRename; }
            set { _formatRename = value; }
        }

        /// <summary>
        /// Owned by this object and created in the constructor. SetSampler adds and removes
        /// calculated buffers in it.
        /// </summary>
        public HPropertyBufferContainer PropertyBufferContainer
        {
            get { return _propertyBufferContainer; }
            private set { _propertyBufferContainer = value; }
        }
    }
}
