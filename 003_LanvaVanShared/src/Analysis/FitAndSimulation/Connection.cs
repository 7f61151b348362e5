/*
 * Holds one node of an equivalent-circuit graph. InElements enter the node, OutElements leave it,
 * and each element points on to its OutConnection. Reduce folds the graph in place, one merge per
 * call. It merges either a serial pair or a parallel group into a SubCircuit, and recurses into
 * downstream nodes when nothing merges here. Callers loop while(Reduce()) until the start node has
 * one out element standing for the whole circuit, then ask it for values, derivatives, text or a
 * tree node. Because reduction rewrites the shared lists, ToString, Equals and every Build method
 * change the graph they read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Maths.Fit;
using LanvaVan.Maths;
using Soap = System.Runtime.Serialization.Formatters.Soap;
using LanvaVan.Shared.Analysis;
using LanvaVan.Renteria;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    /// <summary>
    /// This class represents the connection between equivalent circuit elements.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Connection: ImpedanceAnalyzerConnection
    {
        /// <summary>
        /// The getters create an empty list whenever the backing field is null, including after
        /// null is assigned, so InElements and OutElements never return null.
        /// </summary>
        List<xElement> _inElements;

        public List<xElement> InElements 
        {
            get
            {
                if (_inElements == null)
                    _inElements = new List<xElement>();

                return _inElements;
            }
            set
            {
                _inElements = value;
            }
        }
        
        private List<xElement> _outElements;
        public List<xElement> OutElements
        {
            get
            {
                if (_outElements == null)
                    _outElements = new List<xElement>();

                return _outElements;
            }
            set
            {
                _outElements = value;
            }
        }
        

        [TypeConverter(typeof(LanvaVan.Utils.BooleanTypeConverter))]
        public bool IsReducedCompletely
        {
            get { return ReducedCompletely(); }
        }

        [TypeConverter(typeof(LanvaVan.Utils.BooleanTypeConverter))]
        public bool IsBeforeLastConnection
        {
            get { return Reduced() ; }
        }

        /// <summary>
        /// A connection with no out elements is the end node of the circuit.
        /// </summary>
        [TypeConverter(typeof(LanvaVan.Utils.BooleanTypeConverter))]
        public bool IsLastConnection
        {
            get { return OutElements.Count == 0; }
        }

        [TypeConverter(typeof(LanvaVan.Utils.BooleanTypeConverter))]
        public bool IsSerial
        {
            get { return IsSerialReduceable(); }
        }

        [TypeConverter(typeof(LanvaVan.Utils.BooleanTypeConverter))]
        public bool IsParallel
        {
            get { return IsParallelReduceable(); }
        }

        /// <summary>
        /// True when a single element leaves this node and ends at a node with nothing leaving it.
        /// IsBeforeLastConnection reports this value.
        /// </summary>
        private bool Reduced()
        {
            return OutElements.Count == 1 && OutElements[0].OutConnection.OutElements.Count == 0; 
        }

        /// <summary>
        /// Adds two conditions to Reduced: the end node has exactly one element entering it, and
        /// nothing enters this node. So this is the start node, and one element spans the whole
        /// circuit.
        /// </summary>
        private bool ReducedCompletely()
        {
            return OutElements.Count == 1 && OutElements[0].OutConnection.InElements.Count == 1 && OutElements[0].OutConnection.OutElements.Count == 0 && InElements.Count == 0;
        }

        internal bool IsReducable()
        {
            if (IsSerialReduceable())
                return true;
            return IsParallelReduceable();
        }

        /// <summary>
        /// Serial pattern: an out element whose downstream node has exactly one element in and one
        /// element out. That element and the next one then form a chain with no branch between
        /// them.
        /// </summary>
        internal bool IsSerialReduceable()
        {
            foreach (xElement element in OutElements)
            {
                if (element.OutConnection.InElements.Count == 1 && element.OutConnection.OutElements.Count == 1)
                {
                    return true;
                }
            }
            return false;
        }

        internal bool IsParallelReduceable()
        {
            // Out elements are grouped by the connection they lead to. Any group of two or more
            // shares both end nodes and is therefore parallel.
            Dictionary<Connection, List<xElement>> connectionList = new Dictionary<Connection, List<xElement>>();
            List<xElement> elementList;
            foreach (xElement element in OutElements)
            {
                Connection c = element.OutConnection;
                if (connectionList.ContainsKey(c))
                {
                    connectionList.TryGetValue(c, out elementList);
                    elementList.Add(element);
                }
                else
                {
                    elementList = new List<xElement>();
                    elementList.Add(element);
                    connectionList.Add(c, elementList);
                }
            }

            foreach (Connection dictionaryElement in connectionList.Keys)
            {
                connectionList.TryGetValue(dictionaryElement, out elementList);
                if (elementList.Count >= 2)
                {
                    return true;
                }
            }
            return false;                           
        }

        /// <summary>
        /// Reduces circuit.
        /// </summary>
        public bool Reduce()
        {
            // Returns true only when a serial or parallel merge happened at this connection.
            // Downstream nodes may already have been merged when it returns false, which is why
            // callers repeat the call until it yields false.
            bool possible = true;
            // This loop body runs at most once because of the return. It merges one pattern here,
            // preferring serial over parallel.
            while (IsReducable())
            {
                if (IsSerialReduceable())
                    SerialReduce();
                else
                    ParallelReduce();

                return true;
            }

            // Reached an end node, a finished circuit, or a single element running to the end:
            // nothing is left to merge from here.
            if (IsLastConnection)
                return false;

            if (ReducedCompletely())
                return false;

            if (Reduced())
                return false;

            // Tries each downstream node in turn and stops at the first whose Reduce merges
            // something. possible stays false if none succeeds.
            foreach (xElement element in OutElements)
            {
                possible = false;
                if (element.OutConnection.Reduce())
                {
                    possible = true;
                    break;
                }
            }

            // After downstream progress, this node is checked again, because a downstream merge
            // can create a serial or parallel pattern here. The loop keeps driving downstream
            // merges until such a pattern appears or no merge remains.
            while (possible)
            {
                if (IsReducable())
                {
                    if (IsSerialReduceable())
                        SerialReduce();
                    else
                        ParallelReduce();

                    return true;
                }else
                {
                    if (IsLastConnection)
                        return false;

                    if (ReducedCompletely())
                        return false;

                    if (Reduced())
                        return false;

                    foreach (xElement element in OutElements)
                    {
                        possible = false;
                        if (element.OutConnection.Reduce())
                        {
                            possible = true;
                            break;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Example: start→R→n1→C→end, where n1 has one element in and one out. The R entry in
        /// start.OutElements is replaced by a SubCircuit(R, C) leading to end, and in
        /// end.InElements C is swapped for that SubCircuit.
        /// </summary>
        private void SerialReduce()
        {
            for (int i = 0; i < OutElements.Count; i++)
            {

                xElement element = OutElements[i];
                if (element.OutConnection.InElements.Count == 1 && element.OutConnection.OutElements.Count == 1)
                {
                    SubCircuit subCircuit = new SubCircuit();
                    subCircuit.InConnection = this;
                    subCircuit.AddElements(element);
                    subCircuit.AddElements(element.OutConnection.OutElements[0]);
                    subCircuit.OutConnection = element.OutConnection.OutElements[0].OutConnection;
                    subCircuit.Parallel = false;

                    // Replacing by index keeps the list length unchanged, so the loop index stays
                    // valid while several chains are merged in one pass.
                    OutElements[i] = subCircuit;

                    // Only the end node's InElements is updated. The middle node keeps its entries
                    // but can no longer be reached from this connection.
                    Connection c = element.OutConnection.OutElements[0].OutConnection;
                    c.InElements.Add(subCircuit);
                    c.InElements.Remove(element.OutConnection.OutElements[0]);
                }
            }
        }

        /// <summary>
        /// Example: R and C both leave this node and end at node n. Both are removed from
        /// OutElements and from n.InElements, and one parallel SubCircuit(R, C) is added to each
        /// list. A later Reduced check then sees a single element.
        /// </summary>
        private void ParallelReduce()
        {
            Dictionary<Connection, List<xElement>> connectionList = new Dictionary<Connection, List<xElement>>();
            List<xElement> elementList;
            foreach (xElement element in OutElements)
            {
                Connection c = element.OutConnection;
                if (connectionList.ContainsKey(c))
                {
                    connectionList.TryGetValue(c, out elementList);
                    elementList.Add(element);
                }
                else
                {
                    elementList = new List<xElement>();
                    elementList.Add(element);
                    connectionList.Add(c, elementList);
                }
            }

            // The loop walks the dictionary keys, not OutElements, so out elements can be removed
            // and added inside it.
            foreach (Connection dictionaryElement in connectionList.Keys)
            {
                connectionList.TryGetValue(dictionaryElement, out elementList);
                if (elementList.Count >= 2)
                {
                    OutElements.Remove(elementList[0]);
                    dictionaryElement.InElements.Remove(elementList[0]);

                    SubCircuit subCircuit = new SubCircuit();
                    subCircuit.InConnection = this;
                    subCircuit.OutConnection = dictionaryElement;
                    subCircuit.Parallel = true;

                    subCircuit.AddElements(elementList[0]);
                    for (int j = 1; j < elementList.Count; j++)
                    {
                        OutElements.Remove(elementList[j]);
                        dictionaryElement.InElements.Remove(elementList[j]);
                        subCircuit.AddElements(elementList[j]);
                    }
                    dictionaryElement.InElements.Add(subCircuit);
                    OutElements.Add(subCircuit);
                }
            }   
        }

        

        /// <summary>
        /// This returns the admittance of the reduced circuit. It reduces the circuit completely
        /// first; one Reduce step alone leaves OutElements[0] only part of a circuit such as
        /// R(RC)(RC). An empty circuit throws on index 0.
        /// </summary>
        public Complex GetZAdmittance(double frequency)
        {
            while (Reduce()) ;
            return OutElements[0].GetZ(frequency);            
        }

        /// <summary>
        /// GetZAdmittance's result is inverted here. A zero admittance yields a Complex built from
        /// double.MaxValue instead of a division by zero.
        /// </summary>
        public Complex GetZImpedance(double frequency)
        {
            Complex admittance = GetZAdmittance(frequency);

            if (admittance == 0.0)
                return new Complex(double.MaxValue);

            return 1.0 / admittance;
        }

        /// <summary>
        /// Reduces fully, then asks the single top element for its impedance derivative. A
        /// parameter that element reports as not relevant gives zero.
        /// </summary>
        public Complex GetDZImpedance(double frequency, FitParameter parameter)
        {
            while (Reduce()) ;

            if (OutElements[0].IsRelevantDerivative(parameter))
                return OutElements[0].GetDZImpedance(parameter, frequency);

            return new Complex(0.0);
        }

        public Complex GetDZAdmittance(double frequency, FitParameter parameter)
        {
            while (Reduce()) ;

            if (OutElements[0].IsRelevantDerivative(parameter))
                return OutElements[0].GetDZAdmittance(parameter, frequency);

            return new Complex(0.0);
        }

        /// <summary>
        /// A circuit counts as valid as soon as its start node has at least one out element;
        /// nothing else is checked.
        /// </summary>
        public bool Valid
        {
            get { return OutElements.Count > 0; }
        }




        /// <summary>
        /// Collects elements through each out element's GetElements without reducing, then passes
        /// the list through xElement.MakeDistinct. Equals depends on the resulting order.
        /// </summary>
        public List<xElement> GetElements()
        {
            List<xElement> elements = new List<xElement>();
            foreach (xElement element in OutElements)
            {
                elements.AddRange(element.GetElements());
            }

            xElement.MakeDistinct(elements);
            return elements;
        }

        /// <summary>
        /// Reduces the circuit in place before reading the top element, so even ToString changes
        /// the graph. An empty circuit yields an empty string.
        /// </summary>
        public string BuildStringRepresentation()
        {
            while (Reduce()) ;

            if (OutElements == null || OutElements.Count < 1)
            {
                return string.Empty;
            }

            return OutElements[0].GetStringRepresentation();
        }

        public string BuildValueRepresentation()
        {
            while (Reduce()) ;
            if (OutElements == null || OutElements.Count < 1)
                return string.Empty;
            return OutElements[0].GetValueRepresentation();
        }

        public System.Windows.Forms.TreeNode BuildTree(xElement.TextFormatFlags flags)
        {
            while (Reduce()) ;
            if (OutElements.Count == 0)
                return null;
            return OutElements[0].GetNode(flags);
        }

        public override string ToString()
        {
            return BuildStringRepresentation();
        }

        /// <summary>
        /// Both arguments must be non-null. Equal string representations are checked first. Then
        /// the element lists are compared position by position, so the elements at each index must
        /// match in description, name and parameters.
        /// </summary>
        static public bool Equals(Connection left, Connection right)
        {
            string s1 = left.BuildStringRepresentation();
            string s2 = right.BuildStringRepresentation();

            if (s1 != s2)
                return false;

            List<xElement> l = left.GetElements();
            List<xElement> r = right.GetElements();

            if (l.Count != r.Count)
                return false;


            for (int i = 0; i < l.Count; i++)
            {
                xElement x1 = l[i];
                xElement x2 = r[i];
                if (x1.CircuitDescription != x2.CircuitDescription || x1.Name != x2.Name)
                    return false;

                List<LanvaVan.Maths.Fit.FitParameter> p1 = x1.FitParameters;
                List<LanvaVan.Maths.Fit.FitParameter> p2 = x2.FitParameters;
                if (p1.Count != p2.Count)
                    return false;

                for (int j = 0; j < p1.Count; j++)
                {
                    LanvaVan.Maths.Fit.FitParameter fp1 = p1[j];
                    LanvaVan.Maths.Fit.FitParameter fp2 = p2[j];
                    // Every listed FitParameter field must match exactly, including Value and
                    // EstimatedError. Two circuits that differ only in fitted values therefore
                    // compare unequal.
                    if (fp1.EstimatedError != fp2.EstimatedError ||
                        fp1.Fixed != fp2.Fixed ||
                        fp1.LowerLimit != fp2.LowerLimit ||
                        fp1.Name != fp2.Name ||
                        fp1.StartValue != fp2.StartValue ||
                        fp1.Unit != fp2.Unit ||
                        fp1.UpperLimit != fp2.UpperLimit ||
                        fp1.Value != fp2.Value ||
                        fp1.UseAsInputParameter != fp2.UseAsInputParameter ||
                        fp1.UseAsOutputParameter != fp2.UseAsOutputParameter)
                        return false;
                }
            }

            return true;
        }
    }
}
