/*
 * A typed list of ScpiParameter that can be read or written as one comma-separated string. Writing
 * copies values by position into the existing parameters, and Clone builds a new list from each
 * parameter's own Clone.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace LanvaVan.Scpi  
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ScpiParameterCollection : CollectionBase
    {
        public int Add(ScpiParameter scpiParameter)
        {
            return List.Add(scpiParameter);
        }
        public ScpiParameter this[int index]
        {
            get
            {
                return (List[index] as ScpiParameter);
                
            }
            set
            {
                List[index] = value;
            }
        }
        public string ScpiString
        {
            get{ return ScpiParameterCollectionTypeConverter.ConvertFrom(this);}
            set{ParseValues(value);}
        }
		public void ParseValues(ScpiParameterCollection parameters)
		{
			// Driven by this collection's Count: with 2 parameters here, a 3-entry input fills
			// both and ignores the third, while a 1-entry input makes parameters[1] throw.
			for(int i = 0;i < Count;i++)
			{
				this[i].Value = parameters[i].Value;
			}
		}
		public void ParseValues(string Values)
		{
			ParseValues(ScpiParameterCollectionTypeConverter.ConvertTo(Values));
		}
		public override string ToString()
		{
			return string.Format("Parameters : {0}",ScpiString);
		}
		public ScpiParameterCollection Clone()
		{
			ScpiParameterCollection parameters = new ScpiParameterCollection();

			foreach(ScpiParameter parm in this)
			{
			 	parameters.Add(parm.Clone());
			}
			 return parameters;
	 }
	}
}
