namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Holds one object as the property Value, so an object that has no properties of its own to
    /// show (such as a list) can be edited in a property grid.
    /// </summary>
    public class ObjectWrapper<T>
    {
        public ObjectWrapper(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
