/*
 * Extracts substrings from text by a format such as "x={0} y={1}", a simple counterpart of string
 * formatting. QueueParts splits the format into literal and placeholder tokens. The private Scanf
 * consumes that queue, matching literals as regular expressions and reading each placeholder up to
 * the next literal with ReadUntilPart. Extracted values are strings, stored at the index written
 * in the placeholder.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LanvaVan.Utils.General
{
    public class StringParser
    {
        private static string ReadUntilPart(ref string input, string part)
        {
            string result = input;
            int index = input.Length;
            Regex r = new Regex(part);
            Match m = r.Match(input);
            if (m.Success)
            {
                result = input.Substring(0, m.Index);
                // A match at the start is consumed and an empty string returned; a later match
                // stays in the input and only the text before it is returned. With no match the
                // whole input is returned and the input becomes empty.
                index = (m.Index == 0 ? m.Length : m.Index);
            }
            input = input.Substring(index);
            return result;
        }

        private static Queue<string> QueueParts(string format)
        {
            Queue<string> parts = new Queue<string>();
            char bracket = '{';
            string part = string.Empty;

            foreach (char c in format)
            {
                // For "x={0} y={1}" the queue is "x=", "{0}", " y=", "{1}"; a brace other than the
                // one expected next is kept as literal text.
                if (c == '{' && bracket == '{')
                {
                    if (part != string.Empty)
                    {
                        parts.Enqueue(part);
                    }
                    part = "{";
                    bracket = '}';
                }
                else if (c == '}' && bracket == '}')
                {
                    part += "}";
                    parts.Enqueue(part);
                    part = string.Empty;
                    bracket = '{';
                }
                else
                {
                    part += c;
                }
            }
            if (part != string.Empty)
            {
                parts.Enqueue(part);
            }
            return parts;
        }

        public static int Scanf(string input, string format, params object[] values)
        {
            return Scanf(input, QueueParts(format), values);
        }


        public static List<object> Scanf(string input, string format)
        {
            return Scanf(input, QueueParts(format));
        }

        public static List<string> Formatters(string format)
        {
            Queue<string> parts = QueueParts(format);
            List<string> formatters = new List<string>();
            foreach (var part in parts)
            {
                if (part[0] == '{')
                {
                    formatters.Add(part);
                }
            }
            return formatters;
        }

        private static List<object> Scanf(string input, Queue<string> parts)
        {
            // Placeholders are counted before the queue is consumed, so their indexes must run
            // from 0 to the count minus one.
            int length = 0;
            foreach (string part in parts)
            {
                if (part[0] == '{')
                {
                    length++;
                }
            }

            object[] objects = new object[length];
            Scanf(input, parts, objects);
            return new List<object>(objects);
        }

        private static int Scanf(string input, Queue<string> parts, params object[] values)
        {
            // Null or empty input returns -1 and leaves the values untouched.
            if (string.IsNullOrEmpty(input))
            {
                return -1;
            }

            // Trace for "x=5 y=7": leading whitespace is skipped, "x=" is consumed, {0} reads "5"
            // up to the match of \s+y=, that literal is consumed next, and {1}, the last part,
            // reads "7"; the result is 2.
            ReadUntilPart(ref input, "\\s*");

            int numRead = 0;
            while (parts.Count > 0)
            {
                string part = parts.Dequeue();
                if (part[0] == '{')
                {
                    int index = Convert.ToInt32(part.Substring(1, part.Length - 2));
                    // A last placeholder reads up to the first whitespace that follows a non-space
                    // character, i.e. one token; a space in a literal matches any run of
                    // whitespace.
                    string nextPart = parts.Count > 0 ? parts.Peek() : "(?<=\\S)\\s+";
                    nextPart = parts.Count > 0 ? Regex.Escape(nextPart).Replace(@"\ ", "\\s+") : nextPart;
                    values[index] = ReadUntilPart(ref input, nextPart);
                    numRead++;
                }
                else
                {
                    part = Regex.Escape(part).Replace(@"\ ", "\\s+");
                    ReadUntilPart(ref input, part);
                }
            }

            return numRead;

        }

    }
}
