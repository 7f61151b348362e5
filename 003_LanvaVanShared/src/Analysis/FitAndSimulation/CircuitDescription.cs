using System;
using System.Collections.Generic;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    /// <summary>
    /// Converts text descriptions of circuits into the corresponding impedances
    /// </summary>
    /// <example>
    /// ((R-L)-(R-C)) corresponds to 2 series connections of R-L and R-C, that again form a parallel circuit. -
    /// is connection in serie, [RL] is a serie connection of R and L
    /// <br>Parsing this description yields a tree-like structure. Every node represents an equivalent circuit element.</br>
    /// <br>Circuit descriptions are put into parenthesis:</br>
    /// <br>RC: R in series with C</br>
    /// <br>(R-C): R parallel with C</br>
    /// <br>(RC)Q: R parallel with serie connection of C and Q</br>
    /// <br>[RR][[CC]{CC}] = [RR]-[[CC]-{CC}]</br>
    /// <br>R[[CC]{CC}] = R-([CC]-{CC})</br>
    /// <br>[RR][[CC]{CC}] =  [RR]-[[CC]-{CC}]</br>
    /// <br>(RC)[L{[RC](WQ)}] = (RC)-[L-([RC]-(W-C))]</br>
    /// <br>R([LRC]-[R[R[RC]]]) = R-([L-R-C]-[R-[R-[R-C]]])</br>
    /// </example>

    public abstract class CircuitDescription
    {
        public CircuitDescription(string description)
        {
            _description = description;
        }

        private string _description;
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        private List<CircuitDescription> _subElements = new List<CircuitDescription>();
        public List<CircuitDescription> SubElements
        {
            get
            {
                return _subElements;
            }
            set
            {
                _subElements = value;
            }
        }

        public abstract List<Connection> ResolveCircuit();
        private List<Connection> _beginAndEndConnections = new List<Connection>(); 

        /// <summary>
        /// create a new instance of an xElement object for a given single element
        /// </summary>
        /// <param name="description">description of the element, such as R0 for resistance 0 or C1 for capacitance 1</param>
        /// <returns>a new element of type Resistance, Capacitance, etc.</returns>
        protected static xElement CreateElement(string description)
        {
            // An empty description throws here, before any match is tried. Every case reads only
            // the first character, so "R0" and "R" both give a Resistance.
            switch (description[0])
            {
                case 'R':
                    return new Resistance();
                case 'C':
                    return new Capacitance();
                case 'L':
                    return new Inductance();
                case 'Q':
                    return new CPE();
                case 'W':
                    return new Warburg();
                case 'T':
                    return new TanhDiffusion();
                case 'O':
                    return new CothDiffusion();
                case 'G':
                    return new GerischerImpedance();
            }
            // 'B' has no case in the switch, so two-character names such as "B2" are checked after
            // it.
            if (description.StartsWith("B2"))
            {
                return new Bisquert2();
            }
            // Any other leading character is rejected, and the message is the description itself.
            throw new ArgumentException(description);
        }

        /// <summary>
        /// breaks a string into substrings, following parenthesis. 
        /// <br>If fi is called on (RC)(RC) , it will return ["(RC)","(RC)"]</br> 
        /// <br>If fi is called on [[RC][RC]](RC) , it will return ["[[RC][RC]]","(RC)"]</br> 
        /// </summary>
        /// <param name="circuitDescription">a text description of an equivalent circuit</param>
        /// <returns>a list of string</returns>
        public static List<string> BreakIntoSubstrings(string circuitDescription)
        {
            List<string> subStrings = new List<string>();
            for (int i = 0; i < circuitDescription.Length; i++)
            {
                char c = circuitDescription[i];
                string nextString = c.ToString();
                if (c == '(') //parenthesis for parallel connections
                {
                    // The substring passed on starts at the opening bracket, as
                    // FindMatchingParenthesis expects.
                    string subCircuit = FindMatchingParenthesis(c, circuitDescription.Substring(i, circuitDescription.Length - i));
                    // The index lands on the closing bracket and the loop's i++ steps past it. For
                    // "(RC)(RC)", i goes 0 → 3 → 4, so the second group starts at index 4.
                    i = i + subCircuit.Length + 1;
                    nextString = "(" + subCircuit + ")";
                }
                if (c == '[') //parenthesis for serie connections
                {
                    string subCircuit = FindMatchingParenthesis(c, circuitDescription.Substring(i, circuitDescription.Length - i));
                    nextString = "[" + subCircuit + "]";
                    i = i + subCircuit.Length + 1;
                }
                // 'B' always takes the next character with it, so a trailing 'B' reads past the
                // end of the string.
                if (c == 'B')
                {
                    i++;
                    nextString += circuitDescription[i];
                }
                // Every other character becomes its own one-character token. Digits after a letter
                // are therefore split off, not kept with it.
                subStrings.Add(nextString);
            }
            return subStrings;
        }

        /// <summary>
        /// creates a CircuitDescription out of a string.
        /// </summary>
        /// <param name="description">a substring of a circuit description, created by BreakIntoSubstrings
        /// </param>
        public static CircuitDescription Create(string description)
        {
            // Dispatch uses only the first character: '(' gives parallel, '[' gives serial, and
            // anything else becomes a single element.
            if (description.StartsWith("("))
            {
                return new ParallelCircuitDescription(description);
            }
            if (description.StartsWith("["))
            {
                return new SerialCircuitDescription(description);
            }
            return new SingleElementCircuitDescription(description);
        }

        /// <summary>
        /// finds the matching parenthesis in terms of the number of opening and closing parenthesis.
        /// </summary>
        /// <param name="parenthesisType">can be "(" or "["</param>
        /// <param name="subcircuit"> a substring of a circuit description starting with "(" or "["</param>
        /// <returns>the part of subcircuit inside the parenthesis</returns>
        public static string FindMatchingParenthesis(char parenthesisType, string subcircuit)
        {
            // Only the bracket type given is counted; the other kind is ignored inside the scan.
            // The opening bracket at index 0 is already counted, so the scan starts at 1.
            int numberOpeningParenthesis = 1;
            int i;
            // The loop stops one past the matching closing bracket, because i is incremented after
            // the count reaches zero.
            for (i = 1; i < subcircuit.Length && numberOpeningParenthesis > 0; i++)
            {
                switch (parenthesisType)
                {
                    case '(':
                        if (subcircuit[i] == '(')
                        {
                            numberOpeningParenthesis++;
                        }
                        if (subcircuit[i] == ')')
                        {
                            numberOpeningParenthesis--;
                        }
                        break;
                    case '[':
                        if (subcircuit[i] == '[')
                        {
                            numberOpeningParenthesis++;
                        }
                        else if (subcircuit[i] == ']')
                        {
                            numberOpeningParenthesis--;
                        }
                        break;
                }
            }
            // Strips both brackets. For "(RC)R", i ends at 4 and Substring(1, 2) gives "RC".
            return subcircuit.Substring(1, i - 2);
        }
    }
}
