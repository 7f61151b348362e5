/*
 * Holds a named coefficient of a Chebyshev term whose Value the fitter reads and shifts; a parsed
 * series starts every coefficient at 1.0 through the one-argument constructor.
 */
namespace LanvaVan.Maths.Fit3D.Chebyshev
{
    public class ChebyshevVariable
    {
        private string _name;
        private double _value;

        public ChebyshevVariable(string name)
        {
            _name = name;
            _value = 1.0;
        }

        public ChebyshevVariable(string name, double initialValue)
        {
            _name = name;
            _value = initialValue;
        }

        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
