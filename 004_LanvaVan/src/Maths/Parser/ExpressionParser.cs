/*
 * Turns formula text into a tree of Node objects and evaluates it to an array of doubles, using
 * the operator and constant tables held in Operators and Constants. Parse swaps each supplied
 * variable name for a numbered placeholder. ParseWithValues then removes spaces, checks the
 * characters, rewrites scientific notation, inserts implicit '*' signs and builds the tree with
 * ParseRecursive, which uses arg and getOperator to cut operands by precedence. Trees are cached
 * by their normalized text and evaluated bottom-up by ToValueArray, which reads variable values
 * from the Values map set for the current call. Variables and ConstantValues run the same steps to
 * report names and numeric literals, and the static helpers rewrite comma argument separators to
 * ';'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using LanvaVan.Properties;
using LanvaVan.Utils;

namespace LanvaVan.Maths.Parser
{
    /// <summary>
    /// This class parses and evaluates expressions that can be mathematical expressions.
    /// It checks the syntax of the expression. 
    /// If there is no error, the expression is then parsed into a tree of nodes.
    /// The evaluation of the resulting parse tree yields a list of values (for example time).
    /// </summary>
    public class ExpressionParser
    {
        /// <summary>
        /// Keyed by operator text. getOperator compares keys against lowercased input and Node
        /// stores operator names lowercased, so only lowercase keys can match. The constructor
        /// leaves it empty, so no text is recognised as an operator until entries are added.
        /// </summary>
        protected Dictionary<string, Operator> Operators { get; set; }
        /// <summary>
        /// Named values looked up by lowercased name before the Values map, both in ToValueArray
        /// and in GetVariable.
        /// </summary>
        protected Dictionary<string, double> Constants { get; set; }
        #region Values
        /// <summary>
        /// Holds the replacement map of the current ParseWithValues call, so GetValueArrayFromHashTable can
        /// resolve variable leaves while the tree is being evaluated.
        /// </summary>
        protected Dictionary<string, object> Values { get; set; }
        #endregion
        /// <summary>
        /// Trees already built by ParseWithValues, keyed by the normalized text after placeholder
        /// substitution, so a repeated expression skips checking and parsing.
        /// </summary>
        private Dictionary<string, Node> Trees { get;}
        protected int MaximumOperatorLength { get; set; }

        /// <summary>
        /// Initial capacity of the buffer in arg; ParseWithValues sets it to the length of the
        /// current expression.
        /// </summary>
        private int StringBuilderInit { get; set;}


        public ExpressionParser()
        {
            Operators = new Dictionary<string, Operator>();
            Constants = new Dictionary<string, double>();
            Trees = new Dictionary<string, Node>();

            MaximumOperatorLength = 100;
            StringBuilderInit = 50;
        }

        /// <summary>
        /// Fails as soon as a ')' appears with no open '(' before it, so ')(' is rejected even
        /// though its counts balance; otherwise the final count must be zero.
        /// </summary>
        private bool MatchParenthesis(string exp)
        {
            int count = 0;

            for (int i = 0; i < exp.Length; i++)
            {
                if (exp[i] == '(') count++;
                if (exp[i] == ')') count--;

                if (count < 0) return false;
            }

            return count == 0;
        }

        private bool IsVariableCharacter(Char ch)
        {
            // Accepts ASCII letters, '_', '#', '@', '[', ']', and the ranges U+037E to U+03CE and
            // U+00C0 to U+00FF; digits are not included, and '#' and '@' are what let the '#@nnnn'
            // placeholders from Parse read as names.
            if (((ch >= 'a') && (ch <= 'z')) || ((ch >= 'A') && (ch <= 'Z')) || (ch == '_') ||
                  (ch == '#') || (ch == '@') || (ch == '[') || (ch == ']') ||
                  (ch >= '\u037E' && ch <= '\u03CE') ||
                  ch >= '\u00C0' && ch <= '\u00FF')
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A string counts as a name when it is not a number and no position in it starts an
        /// operator or holds an IsAllowedSymbols character, so 'x2' qualifies while 'x.2' does not.
        /// </summary>
        private bool IsVariable(string str)
        {
            if (IsAllNumbers(str)) return false;

            for (int i = 0, n = str.Length; i < n; i++)
            {
                if (getOperator(str, i) != null || IsAllowedSymbols(str[i])) return false;
            }

            return true;
        }

        /// <summary>
        /// Relies on double.Parse with the current culture; any parse exception or a NaN result
        /// gives false.
        /// </summary>
        private bool IsNumeric(string exp)
        {
            try
            {
                if (double.IsNaN(double.Parse(exp))) return false;
            }
            catch (Exception) { return false; }

            return true;
        }

        /// <summary>
        /// Allows one leading sign, then digits with '.' or ',' separators; only two separators in
        /// a row are rejected, so '1.2.3' and a lone '-' both pass, and double.Parse in
        /// ParseRecursive makes the final decision.
        /// </summary>
        private bool IsAllNumbers(string str)
        {
            bool prevDot = false;
            char ch = str[0];

            int index = 0;
            if (ch == '-' || ch == '+') index = 1;

            for (int n = str.Length; index < n; index++)
            {
                ch = str[index];
                if (!char.IsDigit(ch))
                {
                    if ((ch != '.' && ch != ',') || prevDot) return false;
                }

                prevDot = ch == '.' || ch == ',';
            }

            return true;
        }

        private bool IsOperator(string str)
        {
            return Operators.ContainsKey(str);
        }

        /// <summary>
        /// Returns false for null; any other str must be an existing key, because the dictionary
        /// indexer throws for a missing one. Callers pass results of getOperator or backTrack,
        /// which are keys or null.
        /// </summary>
        private bool IsNArgOperator(string str, int n)
        {
            if (str == null) return false;

            Operator op = Operators[str];

            if (op == null) return false;

            return op.NrOfArguments == n;
        }

        /// <summary>
        /// Punctuation that CheckSyntax accepts besides operators, and that IsVariable treats as
        /// ending a name.
        /// </summary>
        private bool IsAllowedSymbols(char s)
        {
            switch (s)
            {
                case '&':
                case '|':
                case ';':
                case ',':
                case '.':
                case '<':
                case '>':
                case '(':
                case ')':
                case '=':
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the syntax and throws a ParseException describing the error.
        /// </summary>
        /// <param name="exp">The expression.</param>
        /// <exception cref="ParseException">Syntax error near</exception>
        public void CheckSyntax(string exp)
        {
            int index = 0;
            int len = 0;
            string @operator = null;

            if (!MatchParenthesis(exp)) throw new ParseException(LanvaVan.Properties.Resource.NonMatchingParenthesis);

            // Walks left to right, jumping over whole operator names found by getOperator so their
            // letters are not judged one by one. Only the character set is checked here, not the
            // order of operands; for example '2$x' fails with '$x' in the message unless '$'
            // starts an operator key.
            while (index < exp.Length)
            {
                try
                {
                    if ((@operator = getOperator(exp, index)) != null)
                    {
                        len = @operator.Length;
                        index += len;
                    }
                    else if (!IsVariableCharacter(exp[index]) && !Char.IsDigit(exp[index]) && !IsAllowedSymbols(exp[index]))
                    {
                        throw new ParseException("Syntax error near -> " + exp.Substring(index));
                    }
                    else index++;
                }
                catch (IndexOutOfRangeException)
                {
                    index++;
                }
            }

        }

        //a3 -> a*3 & sin(2*pi)cos(pi) -> sin(2*pi)*cos(pi)
        private string PutMultiplicationOperator(string exp)
        {
            // count is the number of '*' signs already inserted, so index + count maps a position
            // in exp to the same character in str.
            int index = 0;
            int count = 0;
            string @operator = null;

            StringBuilder str = new StringBuilder(exp);

            int n = exp.Length;

            while (index < n)
            {
                try
                {
                    var op = getOperator(exp, index);
                    @operator = op;
                    // An operator that takes neither two nor four arguments, found right after a
                    // name character, gets a '*' in front of it, as for a name directly followed
                    // by a function call.
                    if (op != null && !IsNArgOperator(@operator, 2) && !IsNArgOperator(@operator, 4) && index > 0 && IsVariableCharacter(exp[index - 1]))//a*2
                    {
                        str.Insert(index + count, "*");
                        count++;
                    }
                    else if (IsVariableCharacter(exp[index]) && index > 0 && Char.IsDigit(exp[index - 1]))
                    {
                        // In this branch a name character follows a digit: '3a' becomes '3*a',
                        // except when the operator found at this position is nlog.
                        if (@operator != null && @operator.Equals("nlog"))
                        {

                        }
                        else
                        {
                            str.Insert(index + count, "*");
                            count++;
                        }

                    }
                    else if (exp[index] == '(' && index > 0 && Char.IsDigit(exp[index - 1]))
                    {
                        // '2(x)' becomes '2*(x)'.
                        str.Insert(index + count, "*");
                        count++;
                    }
                    else if (IsVariableCharacter(exp[index]) && index > 0 && exp[index - 1] == ')')
                    {
                        // In this branch a name character follows ')': 'sin(2*pi)cos(pi)' becomes
                        // 'sin(2*pi)*cos(pi)', again except for nlog.
                        if (@operator != null && @operator.Equals("nlog"))
                        {

                        }
                        else
                        {
                            str.Insert(index + count, "*");
                            count++;
                        }

                    }
                    else if (exp[index] == '(' && index > 0 && exp[index - 1] == ')')
                    {
                        // ')(' becomes ')*('.
                        str.Insert(index + count, "*");
                        count++;
                    }
                    else if (exp[index] == '(' && index > 0 && IsVariableCharacter(exp[index - 1]) && backTrack(exp.Substring(0, index)) == null)
                    {
                        // 'a(b)' becomes 'a*(b)', but only when no operator key ends the text
                        // before '(', so a function name followed by its argument list is left
                        // alone.
                        str.Insert(index + count, "*");
                        count++;
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    // for some awkward reason the exceptions get thrown in some rare cases.
                    // since this cannot be a real exception, i will ommit it at the moment & write it to the console...
                    System.Console.WriteLine("Mathparser caused our index out of range exception");
                }

                // Stepping over the whole operator keeps its own letters from triggering the name
                // rules above.
                if (@operator != null) index += @operator.Length;
                else index++;

                @operator = null;
            }

            return str.ToString();
        }

        /// <summary>
        /// Rewrites scientific notation into ordinary operators: a digit, then 'e' or 'E', then a
        /// digit or a signed digit. '2e3' becomes '(2*10^3)' and 'x+12e-3' becomes 'x+(12*10^-3)'.
        /// It has to run before PutMultiplicationOperator, which would otherwise turn '2e3' into
        /// '2*e3'.
        /// </summary>
        private string ParseE(string exp)
        {
            StringBuilder str = new StringBuilder(exp);

            int index = 0;
            int count = 0;

            for (; index < exp.Length; index++)
            {
                try
                {
                    if (Char.ToLower(exp[index]) == 'e' && index > 0 && Char.IsDigit(exp[index - 1]) && index + 1 < exp.Length &&
                        (Char.IsDigit(exp[index + 1]) || (index + 2 < exp.Length && (exp[index + 1] == '-' || exp[index + 1] == '+') && Char.IsDigit(exp[index + 2]))))
                    {
                        //replace 'e' with '*10^'
                        str[index + count] = '*';
                        str.Insert(index + count + 1, "10^");

                        //insert '(' before the number before e
                        int i = index - 1;
                        while ((Char.IsDigit(exp[i]) || exp[i] == '.' || exp[i] == ',') && i > 0) --i;
                        // The backward scan stops on the first character that is neither digit nor
                        // separator and the '(' goes just after it; position 0 is never tested, so
                        // when the scan reaches it the '(' is put at the very start.
                        if (i == 0)
                            str.Insert(0, "(");
                        else str.Insert(i + count + 1, "(");

                        //insert ')' after the number after e
                        i = index + 1;
                        // From here a position i in exp maps to i + count + 4 in str, since '10^'
                        // and '(' add four characters. The scan stops on the first character after
                        // the exponent, or on the last digit when the exponent ends the string;
                        // then the ')' belongs one place further, at i + count + 5, which is the
                        // end of str.
                        if (i < exp.Length - 1 && (exp[i] == '+' || exp[i] == '-')) ++i;
                        while (i < exp.Length - 1 && Char.IsDigit(exp[i])) ++i;
                        if (i + count + 5 >= str.Length)
                            str.Insert(i + count + 5, ")");
                        else str.Insert(i + count + 4, ")");


                        // Five characters were added for this number: '10^', '(' and ')'.
                        count += 5;
                    }
                }
                catch (ParseException ex)
                {
                    System.Console.Write("{0}", ex.Message);
                }
            }

            return str.ToString();
        }

        /// <summary>
        /// Removes only the space character; tabs and other white space stay in the text.
        /// </summary>
        private string SkipSpaces(string str)
        {
            StringBuilder builder = new StringBuilder(str.Length);
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] != ' ') builder.Append(str[i]);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Given the index of a '(', returns the index of its matching ')'; when none is found the
        /// start index itself comes back, which callers compare with the end they expect.
        /// </summary>
        private int Match(string exp, int index)
        {
            int i = index;
            int count = 0;
            for (; i < exp.Length; i++)
            {
                if (exp[i] == '(') count++;
                if (exp[i] == ')') count--;

                if (count == 0) return i;
            }

            return index;
        }

        /// <summary>
        /// Finds the longest operator key that the rest of exp starts with, compared against
        /// lowercased text. Keys whose operator has IsUnary set are returned wherever they occur;
        /// any other key only when '(' follows directly, so such a name without '(' reads as part
        /// of a variable. A rejected longest key does not fall back to a shorter one.
        /// </summary>
        private string getOperator(string exp, int index)
        {
            var lowerRest = exp.Substring(index).ToLowerInvariant();

            string op = Operators.Keys
                     .Where(key => lowerRest.StartsWith(key)) // remove non matching keys
                     .OrderBy(key => key.Length)        // sort matches by length
                     .LastOrDefault();                  // take the longest

            if (op != null)
            {
                Operator @operator = Operators[op];

                // return only if unary
                if (@operator.IsUnary) return op;
                else if (op.Length < lowerRest.Length)
                {
                    // check next char '('

                    if (lowerRest[op.Length] == '(') return op;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the tree left to right: the first operand and operator are read with arg, and
        /// each later operator takes the node built so far as its first argument, so a chain like
        /// a-b-c nests as (a-b)-c. How far each operand reaches is decided by the precedence test
        /// in arg.
        /// </summary>
        private Node ParseRecursive(string exp)
        {
            string right;
            string left;
            string _operator;
            Node node = null;
            left = right = _operator = string.Empty;

            int closingIndex = 0;
            int index = 0;
            int n = exp.Length;

            // Empty text, such as the inside of '()', is reported as a wrong number of arguments.
            if (n == 0) throw new ParseException(LanvaVan.Properties.Resource.WrongNrArguments);

            if (exp[0] == '(')
            {
                closingIndex = Match(exp, 0);
                // Parentheses are stripped only when they enclose the whole text: '(a+b)' becomes
                // 'a+b', but '(a)+(b)' stays, because its first ')' is not the last character.
                if (closingIndex == n - 1) return ParseRecursive(exp.Substring(1, closingIndex - 1));
            }

            if (IsVariable(exp)) return new Node(exp);

            if (IsAllNumbers(exp))
            {
                try
                {
                    // Numbers become one-element constant leaves that also keep their literal
                    // text, which ConstantValues reads back; double.Parse uses the current
                    // culture, so the decimal separator must match it.
                    return new NodeArray(1, double.Parse(exp), exp);
                }
                catch (FormatException)
                {
                    throw new ParseException(LanvaVan.Properties.Resource.SyntaxError + " " + exp + " (not using regional decimal separator?)");
                }
            }

            while (index < n)
            {
                // No operator at this position: right receives the first operand and, below, left
                // the second.
                if ((_operator = getOperator(exp, index)) == null)
                {
                    right = arg(null, exp, index);
                    _operator = getOperator(exp, index + right.Length);

                    if (_operator == null) throw new ParseException(LanvaVan.Properties.Resource.MissingOperator);

                    // A one-argument operator found after the operand applies to that operand
                    // alone.
                    if (IsNArgOperator(_operator, 1))
                    {
                        if (String.IsNullOrEmpty(right)) throw new ParseException(LanvaVan.Properties.Resource.WrongNrArguments + _operator);

                        node = new Node(_operator, new Node[] { ParseRecursive(right) });
                        index += right.Length + _operator.Length;
                    }
                    else
                    {
                        left = arg(_operator, exp, index + right.Length + _operator.Length);
                        if (string.IsNullOrEmpty(left)) throw new ParseException(LanvaVan.Properties.Resource.WrongNrArguments + _operator);

                        node = new Node(_operator, new Node[] { ParseRecursive(right), ParseRecursive(left) });
                        index += right.Length + _operator.Length + left.Length;
                    }
                    continue;
                }

                right = arg(_operator, exp, (index + _operator.Length));
                if (right == string.Empty) throw new ParseException(LanvaVan.Properties.Resource.WrongNrArguments + _operator);

                // An operator without IsUnary followed by a parenthesized group is a function
                // call: the group is split on top-level ';' and must give exactly NrOfArguments
                // parts, two for 'f(a;b)' when f takes two.
                if (right[0] == '(' && right[right.Length - 1] == ')' && !Operators[_operator].IsUnary)
                {
                    right = right.Substring(1);
                    right = right.Remove(right.Length - 1);

                    var rightargs = Split(right, new[] { ';' });
                    int needargs = Operators[_operator].NrOfArguments;
                    if (rightargs.Length != needargs) throw new ParseException(LanvaVan.Properties.Resource.WrongNrArguments + _operator);
                    var nodes = new List<Node>();
                    for (int i = 0; i < needargs; ++i)
                    {
                        nodes.Add(ParseRecursive(rightargs[i]));
                    }
                    node = new Node(_operator, nodes);
                    // right has lost its two parentheses, so 2 is added back to step past them.
                    index += right.Length + 2 + _operator.Length;
                    continue;
                }

                // An operator with nothing before it: '+' and '-' get 0 as first operand, so '-x'
                // is read as 0-x; any other operator is an error.
                if (node == null)
                {
                    if (_operator.Equals("+") || _operator.Equals("-"))
                        node = new NodeArray(1, 0, "0");
                    else throw new ParseException(LanvaVan.Properties.Resource.WrongNrArguments + _operator);
                }

                node = new Node(_operator, new Node[] { node, ParseRecursive(right) });
                index += right.Length + _operator.Length;
                continue;
            }

            return node;
        }

        /// <summary>
        /// Collects one operand starting at index, copying parenthesized groups whole. It stops at
        /// an operator once text has been collected, that text does not end in a two- or
        /// four-argument operator name, and the operator's Precedence is not below that of
        /// _operator; with _operator null the bound is -1, so the first such operator ends it. For
        /// 'a+b*c' the operand after '+' is 'b*c' only if '*' has a smaller Precedence than '+'.
        /// </summary>
        private string arg(string _operator, string exp, int index)
        {
            string oper = null;
            var sb = new StringBuilder(StringBuilderInit);

            int _precedence = -1;
            if (_operator != null) _precedence = Operators[_operator].Precedence;

            int n = exp.Length;

            while (index < n)
            {
                if (exp[index] == '(')
                {
                    int closingIndex = Match(exp, index);
                    sb.Append(exp.Substring(index, closingIndex + 1 - index));
                    index = closingIndex + 1;
                    continue;
                }

                oper = getOperator(exp, index);

                if (oper != null)
                {
                    if (sb.Length != 0 && !IsNArgOperator(backTrack(sb.ToString()), 2) && !IsNArgOperator(backTrack(sb.ToString()), 4) && Operators[oper].Precedence >= _precedence)
                        return sb.ToString();

                    sb.Append(oper);
                    index += oper.Length;
                    continue;
                }

                sb.Append(exp[index]);
                index++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the longest operator key that str ends with, compared against lowercased text,
        /// or null; arg and PutMultiplicationOperator use it to see whether the text just before a
        /// point is an operator name.
        /// </summary>
        private string backTrack(string str)
        {
            var lowerText = str.ToLowerInvariant();

            var op = Operators.Keys
            .Where(key => lowerText.EndsWith(key))
            .OrderBy(key => key.Length)
            .LastOrDefault();

            return op;
        }

        /// <summary>
        /// Evaluates the tree bottom-up. Constant leaves built by ParseRecursive are NodeArray
        /// instances, so the cast holds for them. A name is looked up in Constants, lowercased,
        /// before the Values map, so a constant hides a supplied value of the same name.
        /// </summary>
        private double[] ToValueArray(Node tree)
        {
            int maxLen = -1;

            if (tree.NodeType == Node.Type.CONSTANT)
            {
                return ((NodeArray)tree).ValueArray;
            }

            if (tree.NodeType == Node.Type.VARIABLE)
            {
                string var = tree.Variable;

                if (Constants.ContainsKey(var.ToLowerInvariant()))
                {
                    return new double[] { Constants[var.ToLowerInvariant()] };
                }

                return GetValueArrayFromHashTable(tree.Variable);
            }

            //operator
            Operator @operator = Operators[tree.Operator];
            var args = new List<double[]>();

            // The number of arguments evaluated comes from the operator table, not from the node.
            for (int i = 0; i < @operator.NrOfArguments; i++)
            {
                args.Add(ToValueArray(tree.Arg(i)));
            }
            //find highest value
            args.ForEach(a => maxLen = Math.Max(maxLen, a.Length));

            // The operator function receives all argument arrays and the longest length, for
            // example 5 when the arguments have lengths 1 and 5.
            return @operator.Function(args, maxLen);
        }

        /// <summary>
        /// Collects names of variable leaves depth-first, left to right, dropping duplicates and
        /// names found in Constants; number leaves add nothing.
        /// </summary>
        private List<string> GetVariable(Node tree)
        {
            List<string> gv = new List<string>();
            if (tree.NodeType == Node.Type.VARIABLE)
            {
                if (!gv.Contains(tree.Variable)) 
                    if(!Constants.ContainsKey(tree.Variable.ToLowerInvariant()))
                        gv.Add(tree.Variable);
            }
            else if (tree.NrOfArguments >= 1)
            {
                for (int i = 0; i < tree.NrOfArguments; ++i)
                {
                    List<string> temp = GetVariable(tree.Arg(i));
                    foreach (string t in temp)
                    {
                        if (!gv.Contains(t)) gv.Add(t);
                    }
                }
            }

            return gv;
        }

        /// <summary>
        /// Runs the same check and rewrite steps as ParseWithValues, but without the tree cache or
        /// the leading '0' rule, and returns names as written; a syntax error surfaces as
        /// ParseException.
        /// </summary>
        public List<string> Variables(string expression)
        {
            string normalized = SkipSpaces(expression);
            CheckSyntax(normalized);

            var tree = ParseRecursive(PutMultiplicationOperator(ParseE(normalized)));

            return GetVariable(tree);
        }

        public double[] Parse(string expression, Dictionary<string, object> values)
        {

            Dictionary<string, object> replacements = new Dictionary<string, object>();
            int maxLen = 0;
            string expr = expression;
            foreach (var key in values.Keys)
            {
                if (key.Length > maxLen) maxLen = key.Length;
            }

            // iterate from longest to shortest
            int digits = 0;
            for (int curLength = maxLen; curLength > 0; curLength--)
            {
                foreach (var key in values.Keys)
                {
                    if (key.Length == curLength)
                    {
                        // found a match 
                        var valueHolder = string.Format("#@{0:D4}", digits);
                        var newExpr = Utils.EcoConvert.Replace(expr, key, valueHolder, Operators.Keys.OfType<string>().Concat(Constants.Keys.OfType<string>()).ToArray());
                        if (newExpr != expr)
                        {
                            expr = newExpr;
                            object match = values[key];
                            replacements.Add(valueHolder, match);
                            digits++;
                        }
                    }
                }
            }
            return ParseWithValues(expr, replacements);
        }

        /// <summary>
        /// Maps each numeric literal's text to its value, keeping the first for duplicates. Because
        /// ParseE runs first, '2e3' reports '2', '10' and '3'. A ParseException clears the map, so
        /// a broken expression reports no constants.
        /// </summary>
        public Dictionary<string, double> ConstantValues(string expression)
        {
            var constants = new Dictionary<string, double>();
            // needed at least for an empty active formula, so we don't see an unhandled exception 
            if (string.IsNullOrEmpty(expression))
            {
                return constants;
            }
            string normalized = SkipSpaces(expression);

            try
            {
                CheckSyntax(normalized);

                var tree = ParseRecursive(PutMultiplicationOperator(ParseE(normalized)));
                List<Node> nodes = new List<Node>();
                CollectConstantNodes(tree, nodes);

                // Each constant leaf is a NodeArray whose ValueAsStringArray and ValueArray line
                // up by index.
                foreach (NodeArray node in nodes.Cast<NodeArray>())
                {
                    int ind = -1;
                    foreach (var s in node.ValueAsStringArray)
                    {
                        ++ind;
                        if (!constants.ContainsKey(s))
                        {
                            constants.Add(s, node.ValueArray[ind]);
                        }
                    }
                }
            }
            catch (ParseException)
            {
                // no constants
                constants.Clear();
            }
            return constants;
        }

        /// <summary>
        /// Convert arguments separator commas which are part of user formulas to semicolons.
        /// </summary>
        static string[] _functionOperators =
            new ExpressionParserArray().Operators.
            Where(x=>x.Value.NrOfArguments >= 2 && char.IsLetter(x.Value.Name[0])).
            Select(x=>x.Value.Name).ToArray();
        /// <summary>
        /// Turns commas that separate function arguments into ';' and keeps other commas.
        /// ReplaceCommasExceptInArgumenList marks the commas to keep as '#' and leaves separators
        /// as ','; then every ',' becomes ';' and every '#' becomes ','. With max among the named
        /// functions, '2,5+max(a,b)' becomes '2,5+max(a;b)'. Any exception returns the input
        /// unchanged.
        /// </summary>
        public static string ConvertFunctionArgumentSeparators(string expression)
        {
            try
            {
                return (ReplaceCommasExceptInArgumenList(expression,false).Replace(",", ";").Replace("#",","));
            }
            catch (Exception )
            { }
            return expression;
        }

        /// <summary>
        /// Finds the earliest name from _functionOperators and splits the text into prefix,
        /// argument list and rest. Outside an argument list, commas in the prefix are masked as
        /// '#'; inside one they stay to become separators. The argument list recurses with
        /// expressionIsFunctionArgumentList true, and the rest keeps the caller's flag. Without a
        /// function name, all commas are masked outside an argument list, and only those within
        /// parentheses inside one.
        /// </summary>
        static string ReplaceCommasExceptInArgumenList(string expression, bool expressionIsFunctionArgumentList )
        {
            string foundSubString;
            int ind = IndexOfAny(expression,_functionOperators,out foundSubString);
            if (ind != -1)
            { 
                // a function start with a '(' and we did find a comma before it so we need to handle it separately and don't
                // replace any commas but argument separating comas ;
                if (expression[ind + foundSubString.Length] != '(')
                {
                    throw new ParseException("Operator does not start with '('");
                }
                // This throw, like the one above, ends in ConvertFunctionArgumentSeparators
                // returning its input unchanged.
                int rightParenthesisInd = FindMatchingRightParenthesis(expression, ind + foundSubString.Length + 1);
                if (rightParenthesisInd == -1)
                {
                    throw new ParseException("')' not found");
                }
                string prefix = expression.Substring(0, (ind + foundSubString.Length)) ;
                if (!expressionIsFunctionArgumentList)
                {
                    prefix = prefix.Replace(",", "#");
                }
                string functionArgumentPart = ReplaceCommasExceptInArgumenList(expression.Substring(ind + foundSubString.Length + 1, rightParenthesisInd - (ind + foundSubString.Length + 1)),true);
                string rest = ReplaceCommasExceptInArgumenList(expression.Substring(rightParenthesisInd + 1),expressionIsFunctionArgumentList);

                expression = prefix + "(" + functionArgumentPart + ")" + rest;
            }
            else
            {
                expression = expressionIsFunctionArgumentList ? ReplaceCommaInNonFunctionExpression(expression) : expression.Replace(",", "#");
            }
            return expression;
        }

        /// <summary>
        /// Commas inside parentheses are masked as '#', so they survive the later ',' to ';' pass
        /// and are then turned back into commas. Commas at the top level of the argument list are
        /// left to become ';'.
        /// </summary>
        static string ReplaceCommaInNonFunctionExpression(string expression)
        {
            // For 'a,(b,c)' the result is 'a,(b#c)'.
            string result = string.Empty; 
            int bracketCount = 0;

            foreach (var c in expression)
            {
                var r = c;
                switch (c)
                {
                    case '(':
                        bracketCount++;
                        break;
                    case ')':
                        bracketCount--;
                        break;
                    case ',':
                        if (bracketCount >= 1)
                        {
                            r = '#';
                        }
                        break;
                    default:
                        break;
                }
                result += r;
            }
            return result;
        }
        /// <summary>
        /// Finds first ';' that follows a first argument of a function
        /// </summary>
        /// <param name="str">a string to search in</param>
        /// <param name="startIndex"> optional parameter to start searching </param>
        /// <returns>index of the ';' or -1 if not found</returns>
        private static int FindEndIndexOfFirstArgumentInFunction(string str, int startIndex = 0)
        {
            // Depth is counted from startIndex, so a ';' inside a nested call such as
            // 'function(b;c)' is passed over.
            int bracketCount = 0;
            for (int i = startIndex; i < str.Length; i++)
            {
                if (str[i] == '(')
                {
                    bracketCount++;
                }
                if (str[i] == ')')
                {
                    bracketCount--;
                }
                if (str[i] == ';' && bracketCount == 0)
                {
                    return i;
                }
            }
            // did not find it
            return -1;
        }

        /// <summary>
        /// Removes first argument of a function starting from "startIndex" inclusive 
        /// For example: "func(a;function(b;c))" => "func(function(b;c))"
        /// </summary>
        /// <param name="expression">expression</param>
        /// <param name="startIndex">starting index of a function </param>
        /// <returns>an altered expression </returns>
        public static string RemoveFirstArgumentFromFunction(string expression, int startIndex)
        {
            // startIndex is the first character after the function's '('; in the example it is 5,
            // the ';' is found at 6 and the two characters 'a;' are removed. A call with one
            // argument has no top-level ';' and comes back unchanged; no matching ')' throws.
            int rightParenthesisInd = FindMatchingRightParenthesis(expression, startIndex);
            if (rightParenthesisInd == -1)
            {
                throw new ParseException("')' not found");
            }
            int endOfFirstArgumentIndex = FindEndIndexOfFirstArgumentInFunction(expression, startIndex);
            if (endOfFirstArgumentIndex != -1)
            {
                expression = expression.Remove(startIndex, endOfFirstArgumentIndex - startIndex + 1);
            }
            return expression;
        }
        /// <summary>
        /// Finds matching right closing parenthesis, treating the area from startIndex as the innerscope 
        /// So if "(xx)" is passed (startIndex = 1), it will treat the content of this string as complete, not finding the first matching parenthesis 
        /// but will look after the second ')' found .
        /// </summary>
        /// <param name="str">a string to search in </param>
        /// <param name="startIndex">optional parameter to start searching</param>
        /// <returns>index of matching ')' character</returns>
        private static int FindMatchingRightParenthesis(string str, int startIndex = 0)
        {
            // Returns the first ')' not matched by a '(' seen since startIndex, or -1.
            int bracketCount = 0;
            for (int i = startIndex; i < str.Length; i++)
            {
                if (str[i] == '(')
                {
                    bracketCount++;
                }
                if (str[i] == ')')
                {
                    if (bracketCount == 0)
                    {
                        return i;
                    }
                    bracketCount--;
                }
            }
            // didn't find it
            return -1;
        }
        /// <summary>
        /// Returns an index of the first found string in the string from a collection of strings
        /// finds the *first* occurrence, not the longest occurrence
        /// </summary>
        /// <param name="str">string to search</param>
        /// <param name="searchStrings">collection of strings to search</param>
        /// <param name="foundString">out string that contains found substring</param>
        /// <returns>First index or -1 if not found</returns>
        private static int IndexOfAny(string str, IEnumerable<string> searchStrings, out string foundString)
        {
            // Compares with the current culture, ignoring case. When two strings first appear at
            // the same index, the one earlier in searchStrings wins, since only a strictly smaller
            // index replaces the result.
            foundString = null;
            int foundIndex = Int32.MaxValue;
            foreach (var search in searchStrings)
            {
                int index = str.IndexOf(search, 0, StringComparison.CurrentCultureIgnoreCase);
                if (index != -1 && index < foundIndex)
                {
                    foundIndex = index;
                    foundString = search;
                }
            }
            if (foundIndex == Int32.MaxValue)
            {
                return -1;
            }
            return foundIndex;
        }
        /// <summary>
        /// Gathers constant leaves depth-first, left to right, without descending below a constant.
        /// </summary>
        private static void CollectConstantNodes(Node root, List<Node> nodes)
        {
            if (root.NodeType == Node.Type.CONSTANT)
            {
                nodes.Add(root);
                return;
            }
            for (int i = 0; i < root.NrOfArguments; i++)
            {
                CollectConstantNodes(root.Arg(i), nodes);
            }
        }

        /// <summary>
        /// Values is stored on the instance before evaluation so GetValueArrayFromHashTable sees
        /// this call's map; a null map is sent through Parse with an empty one.
        /// </summary>
        private double[] ParseWithValues(string expression, Dictionary<string, object> values)
        {
            if (String.IsNullOrEmpty(expression)) throw new ParseException(LanvaVan.Properties.Resource.EmptyExpression);
            if (values == null) return Parse(expression, new Dictionary<string, object>());

            Values = values;

            string normalized = SkipSpaces(expression);
            // A leading '-' gets a '0' in front, so '-x' is parsed and cached as '0-x'.
            if (normalized[0] == '-') normalized = "0" + normalized;

            StringBuilderInit = normalized.Length;

            double[] valueArray = null;

            // A cached tree skips CheckSyntax and parsing and is evaluated against the new Values;
            // a new tree is cached only after its evaluation finished without an exception.
            if (Trees.ContainsKey(normalized))
            {
                valueArray = ToValueArray(Trees[normalized]);
            }
            else
            {
                CheckSyntax(normalized);
                var tree = ParseRecursive(PutMultiplicationOperator(ParseE(normalized)));
                valueArray = ToValueArray(tree);
                Trees.Add(normalized, tree);
            }

            return valueArray;
        }

        private double[] GetValueArrayFromHashTable(string key)
        {
            string normalized = SkipSpaces(key);

            if (!Values.ContainsKey(normalized)) throw new ParseException(LanvaVan.Properties.Resource.NoAssociatedValue + normalized);

            var value = Values[normalized];
            if (value is double[]) return value as double[];

            if (value is System.Collections.IList)
            {
                var list = value as System.Collections.IList;
                try
                {
                    double[] res = new double[list.Count];
                    int index = 0;
                    foreach (var v in list) res[index++] = Convert.ToDouble(v);

                    return res;
                }
                catch { throw new ParseException(LanvaVan.Properties.Resource.CannotConvertToDouble); }
            }

            try { return new[] { Convert.ToDouble(value) }; }
            catch { throw new ParseException(LanvaVan.Properties.Resource.CannotConvertToDouble); }
        }

        /// <summary>
        /// Splits at delimiters outside parentheses. Empty parts in the middle are kept but a
        /// trailing empty part is dropped, so 'a;;b' gives three parts and 'a;' gives one.
        /// </summary>
        private string[] Split(string farg, char[] delimiter)
        {
            List<string> args = new List<string>();

            List<char> delList = new List<char>(delimiter);

            string nextArg = string.Empty;
            int parentCount = 0;

            foreach (char c in farg)
            {
                if (delList.Contains(c) && parentCount == 0)
                {
                    args.Add(nextArg); nextArg = string.Empty;
                }
                else
                {
                    if (c == '(') ++parentCount;
                    if (c == ')' && parentCount > 0) --parentCount;

                    nextArg += c.ToString();
                }
            }

            if (!string.IsNullOrEmpty(nextArg)) args.Add(nextArg);

            return args.ToArray();
        }
    }
}
