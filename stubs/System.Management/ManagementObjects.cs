// Stand-in for the WMI object classes of System.Management (objects and their properties, object
// paths, related objects, WQL object queries), over the instances the stand-in WMI (Wmi.cs)
// computes. Only the members the program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>A WMI object: its class and properties as they were when it was read.</summary>
    public class ManagementBaseObject : IDisposable
    {
        internal ManagementBaseObject(string className, string path)
        {
            ClassName = className;
            Path = path;
            Properties = new PropertyDataCollection();
        }

        internal string ClassName { get; set; }

        internal string Path { get; private set; }

        public PropertyDataCollection Properties { get; private set; }

        /// <summary>The value of a property; an unknown property throws "Not found", as WMI does.</summary>
        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A WMI object bound to its object path.</summary>
    public class ManagementObject : ManagementBaseObject
    {
        /// <summary>The object at the path, read now; an object that is gone has no properties.</summary>
        public ManagementObject(string path)
            : base(null, path)
        {
            var instance = Wmi.Find(path);
            if (instance == null)
                return;
            ClassName = instance.ClassName;
            foreach (var property in instance.Properties.All)
                Properties.Set(property.Key, property.Value);
        }

        /// <summary>The objects of the related class associated with this one.</summary>
        public ManagementObjectCollection GetRelated(string relatedClass)
        {
            return new ManagementObjectCollection(Wmi.Related(Path, relatedClass).Select(o => new ManagementObject(o.Path)));
        }
    }

    /// <summary>
    /// A WMI class. Only the USB classes of WMI are stood in: any other class is not implemented,
    /// as with Mono's System.Management.
    /// </summary>
    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path)
            : base(path)
        {
            throw new NotImplementedException("WMI class " + path + " is not stood in.");
        }

        public ManagementObjectCollection GetInstances()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>The properties of a WMI object, by case-insensitive name.</summary>
    public class PropertyDataCollection
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public PropertyData this[string propertyName]
        {
            get
            {
                object value;
                if (!_values.TryGetValue(propertyName, out value))
                    throw new ManagementException("Not found");
                return new PropertyData(value);
            }
        }

        internal IEnumerable<KeyValuePair<string, object>> All
        {
            get { return _values; }
        }

        internal void Set(string propertyName, object value)
        {
            _values[propertyName] = value;
        }
    }

    /// <summary>A property of a WMI object.</summary>
    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    /// <summary>The objects a query or a relation gives.</summary>
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects)
        {
            _objects = objects.ToList();
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Runs a WQL object query: SELECT * FROM class [WHERE property = 'value'].</summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex Query = new Regex(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*'((?:[^'\\]|\\.)*)')?\s*$", RegexOptions.IgnoreCase);

        private readonly string _queryString;

        public ManagementObjectSearcher(string queryString)
        {
            _queryString = queryString;
        }

        /// <summary>The objects the query selects (WQL compares strings without case).</summary>
        public ManagementObjectCollection Get()
        {
            var match = Query.Match(_queryString);
            if (!match.Success)
                throw new ManagementException("Invalid query");
            IEnumerable<ManagementBaseObject> instances = Wmi.Instances(match.Groups[1].Value).Values;
            if (match.Groups[2].Success)
            {
                string value = Regex.Replace(match.Groups[3].Value, @"\\(.)", "$1");
                instances = instances.Where(o => string.Equals(o[match.Groups[2].Value] as string, value, StringComparison.OrdinalIgnoreCase));
            }
            return new ManagementObjectCollection(instances.Select(o => new ManagementObject(o.Path)));
        }

        public void Dispose()
        {
        }
    }

    /// <summary>An error WMI reports (an unknown class, property or query).</summary>
    public class ManagementException : Exception
    {
        public ManagementException(string message)
            : base(message)
        {
        }
    }
}
