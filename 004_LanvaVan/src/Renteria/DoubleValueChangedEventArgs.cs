/*
 * Event arguments that carry one double. The base is always built with null, and the parameterless
 * constructor passes 0.0 to the one-argument constructor, so Value starts at 0.0.
 */
namespace LanvaVan.Renteria
{
    using LanvaVan.Utils;

    
    public class DoubleValueChangedEventArgs : ValueChangeEventArgs
    {
        private double _dblvalue;

        public DoubleValueChangedEventArgs(double changedValue)
            : base(null)
        {
            this.Value = changedValue;
        }

        public DoubleValueChangedEventArgs()
            : this(0.0)
        { }

		 public double Value
        {
            get
            {
                return _dblvalue;
            }
            set
            {
                _dblvalue = value;
            }
        }
    }
}
