/*
 * A list of HProperty items, with events from its base class, that adds typed access by position
 * and by name. Lookup by name is case-sensitive, returns the first match and yields null when no
 * name matches; assigning by name replaces that first match at its position.
 */
namespace LanvaVan.Renteria
{
    using LanvaVan.Utils.Collections;

    public class HPropertyCollection : CollectionBaseWithEvents
    {
        public int Add (
            HProperty property
            )
        {
            return (List.Add (property));
        }

        public HProperty this [ string name ]
        {
                get
                {
						foreach (HProperty property in this)
						{
							if (property.Name.Equals (name))
							{
	                             return property;
							}
						}
						return null;
                }
                set
                {
	                // The position is found through the name getter, so only the first property
	                // with that name is replaced.
	                int index	= List.IndexOf (this[name]);
					this[index] = value;
                }
		}

		public HProperty this [int index]
		{
				get
				{
					return List[index] as HProperty;
				}
				set
				{
					List[index] = value;
				}
		}
    }
}
