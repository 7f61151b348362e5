using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanvaVan.Maths;
using LanvaVan.Maths.Fit;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    /// <summary>
    /// <para>Represents a subcircuit element within a equivalent circuit description.</para>
    /// </summary>
    [Serializable]
    public class SubCircuit : xElement
    {
        private List<xElement> _elements = new List<xElement>();

        public List<xElement> Elements
        {
            get { return _elements; }
            set { _elements = value; }
        }

        private bool _parallel = false;
        public bool Parallel
        {
            get { return _parallel; }
            set { _parallel = value; }
        }

        public void AddElements(xElement element)
        {
            _elements.Add(element);
        }

        /// <summary>
        /// Returns the complex impedance at the supplied frequency
        /// </summary>
        public override Complex GetZ(double frequency)
        {
            // When Parallel is set, the children's impedances are summed, so an empty group gives
            // 0.
            Complex resultZ = 0;

            //If the subelements are connected in parallel, return the sum of the impedances 
            if (Parallel)
            {
                for (int i = 0; i < this.Elements.Count; ++i)
                {
                    resultZ = resultZ + _elements[i].GetZ(frequency);
                }

                return resultZ;
            }
            else
            {
                // Otherwise the children's admittances are summed and inverted. For example, 2 Ω
                // and 2 Ω give Y = 0.5 + 0.5 = 1 and Z = 1 Ω.
                Complex resultY = 0;
                for (int i = 0; i < this._elements.Count; ++i)
                {
                    //Skip 0
                    if (this._elements[i].GetZ(frequency) == 0) continue;

                    //Calculate Y
                    resultY = resultY + (1 / this._elements[i].GetZ(frequency));
                }

                //Circuit is invalid if result = 0 
                if (resultY == 0) return Double.MaxValue;

                return (1 / resultY);
            }
        }

        /// <summary>
        /// Calculates the admittance derivative of this element
        /// </summary>
        /// <param name="p">Element to derive to</param>
        /// <param name="frequency">Frequency</param>
        /// <returns>Derivative of this element</returns>
        public override Complex GetDZAdmittance(FitParameter p, double frequency)
        {
            Complex result = 0;
            Complex resultZ = 0;

            //If the subelements are connected in parallel, return the sum of the derivatives 
            if (Parallel)
            {
                for (int i = 0; i < this.Elements.Count; ++i)
                {
                    if (_elements[i].IsRelevantDerivative(p))
                        result += Elements[i].GetDZAdmittance(p, frequency);
                }

                return result;
            }
            else
            {
                resultZ = GetZ(frequency);
                for (int i = 0; i < this._elements.Count; ++i)
                {
                    if (_elements[i].IsRelevantDerivative(p))
                        result = _elements[i].GetDZImpedance(p, frequency);
                }

                // Scales the child term by -Z², the factor from d(1/Y) = -dY/Y².
                return (-((resultZ * resultZ) * result));
            }
        }

        /// <summary>
        /// Returns true if this subcircuit is relevant for the derivative to p
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public override bool IsRelevantDerivative(FitParameter p)
        {
            // The group depends on p if any child does. An empty group never does.
            foreach (xElement e in this._elements)
            {
                if (e.IsRelevantDerivative(p) == true)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Retrieves the string representation of the circuit. 
        /// </summary>
        public override string GetStringRepresentation()
        {
            // Child texts are joined with no separator, in list order.
            string s = string.Empty;

            for (int i = 0; i < Elements.Count; i++)
            {
                {
                    s += this.Elements[i].GetStringRepresentation();
                }
            }

            // Parallel groups are wrapped in (), others in [] after one inner [] pair is stripped.
            if (this.Parallel == true)
                return "(" + s + ")";
            else
            {
                //Remove former [] if neccessary
                return "[" + CleanupParenthesis(s) + "]";
            }
        }

        /// <summary>
        /// Retrieves the value representation of the circuit. 
        /// </summary>        
        public override string GetValueRepresentation()
        {
            string s = string.Empty;

            for (int i = 0; i < Elements.Count; i++)
            {
                {
                    s += this.Elements[i].GetValueRepresentation();
                }
            }

            if (this.Parallel == true)
                return "(" + s + ")";
            else
            {
                return "[" + CleanupParenthesis(s) + "]";
            }
        }

        /// <summary>
        /// Removes parentheses in a serial circuit element if possible. For example: [RC+(L[CR])]->[RC+L[CR]]
        /// </summary>
        /// <param name="circuitDescription"></param>
        /// <returns></returns>
        public string CleanupParenthesis(string circuitDescription)
        {
            int position = 0;
            string remainder = circuitDescription;
            // position always equals i here, and remainder is the unchanged input.
            for (int i = 0; i < remainder.Length; i++)
            {
                char c = remainder[i];
                if (c == '(')
                {
                    //If there are parentheses in parentheses
                    return circuitDescription;
                }
                else if (c == '[')
                {
                    // Only the first [] group is unwrapped. The arithmetic below needs
                    // newPart.Length to be the number of characters between '[' and its match.
                    string newPart = LanvaVan.Shared.Analysis.FitAndSimulation.CircuitDescription.FindMatchingParenthesis('[', circuitDescription.Substring(position, circuitDescription.Length - position));

                    // The closing bracket is removed first, so the opening index stays valid. For
                    // "R[CL]" with newPart "CL", index 4 and then index 1 go, giving "RCL".
                    return circuitDescription.Remove(position + newPart.Length + 1, 1).Remove(position, 1);
                }
                else
                    position++;
            }

            return circuitDescription;
        }

        /// <summary>
        /// Returns a treenode representation of this subCircuit
        /// </summary>
        /// <returns></returns>
        public override TreeNode GetNode(TextFormatFlags flags)
        {
            // Child nodes keep the order of Elements, and the node text is the group's string
            // form.
            TreeNode[] startnode = new TreeNode[Elements.Count];

            for (int i = 0; i < Elements.Count; i++)
            {
                startnode[i] = this.Elements[i].GetNode(flags);
            }

            return new TreeNode(GetStringRepresentation(), startnode);
        }

        /// <summary>
        /// Returns all elements (in this subcircuit as a list)
        /// </summary>
        /// <returns></returns>
        public override List<xElement> GetElements()
        {
            // The group itself is not added; the list holds only what each child returns,
            // flattened through nested groups.
            List<xElement> result = new List<xElement>();
            foreach (xElement e in this._elements)
            {
                result.AddRange(e.GetElements());
            }
            return result;
        }

        /// <summary>
        /// Calculates the impedance derivative of this element
        /// </summary>
        /// <param name="p">Element to derive to</param> 
        /// <param name="frequency">Frequency</param>
        /// <returns>Derivative of this element</returns>
        public override Complex GetDZImpedance(FitParameter p, double frequency)
        {
            Complex result = 0;
            if (Parallel == true)
            {
                Complex resultZ = Complex.Zero;

                // This holds 1/Z (an admittance), despite its name, and feeds the -Y² factor
                // below.
                resultZ = 1 / GetZ(frequency);

                for (int i = 0; i < this.Elements.Count; ++i)
                {
                    if (_elements[i].IsRelevantDerivative(p))
                        result = _elements[i].GetDZAdmittance(p, frequency);
                }

                return (-((resultZ * resultZ) * result));
            }
            else
            {
                for (int i = 0; i < this.Elements.Count; ++i)
                {
                    if (_elements[i].IsRelevantDerivative(p))
                    {
                        result = result + Elements[i].GetDZImpedance(p, frequency); ;
                    }
                }

                return result;
            }
        }      
    }
}
