/*
 * Converts between comma-separated SCPI parameter text and ScpiParameterCollection. The static
 * ConvertTo creates one parameter per piece, and the instance ConvertTo writes the pieces into an
 * existing collection, growing it as needed. ConvertFrom joins the parameters' strings back
 * together with commas.
 */
using System;

using LanvaVan.Utils;

namespace LanvaVan.Scpi  
{
    public class ScpiParameterCollectionTypeConverter
    {
        public static ScpiParameterCollection ConvertTo(string parameterstring)
        {
            ScpiParameterCollection scpiParameters = new ScpiParameterCollection();            
            // An empty string still yields one parameter, because splitting it returns a single
            // empty piece.
            foreach (string s in parameterstring.Split(new char[] { ',' }))
            {
                scpiParameters.Add(new ScpiParameter(s));
            }
            return scpiParameters;
        }
        /// <summary>
        /// Update an existing ScpiParameterCollection.If necessary new Parameters are added.
        /// </summary>
        /// <param name="parameterstring"></param>				
		public void ConvertTo(string parameterstring, ScpiParameterCollection parametercollection)
        {
            string[] parameters;

            parameters = parameterstring.Split(new char[] { ',' });

            // Only grows the collection: a collection of 1 and the reply "1.5,2.5,OK" gains
            // Parameter1 and Parameter2, while existing parameters beyond the reply's length keep
            // their old values.
            for (int i = parametercollection.Count; i < parameters.Length; i++)
            {
                ScpiParameter lParameter = new ScpiParameter();
                lParameter.Name = "Parameter" + i;
                lParameter.Type = "";
                lParameter.Value = "";
                parametercollection.Add(lParameter);
            }
            for (int i = 0; i < parameters.Length; i++)
            {
                parametercollection[i].Value = parameters[i];
                
                EcoTrace.TraceInfo("Parm" + i + "=" + parameters[i]);
            }
        }
        public static String ConvertFrom(ScpiParameterCollection parametercollection)
        {
            String scpiString = "";
            int countSeparator = 0;
            foreach (ScpiParameter lParameter in parametercollection)
            {
                scpiString += lParameter.ScpiString;
                // Counting before comparing puts a comma between items but none after the last.
                if((countSeparator += 1) < parametercollection.Count)
                {
                    scpiString += ",";
                }
            }
            return scpiString;
        }
    }
}
