/*
 * Adds a typed Value to the serializable key of KeyValuePairXml. XmlSerializer needs the
 * parameterless constructor and the public setters. Only the value types listed in the base
 * class's XmlInclude attributes can be serialized through a base-typed reference.
 */
namespace LanvaVan.Utils
{
  /// <summary>
  /// Defines a class that represents an KeyValuePairXml procedure.
  /// </summary>
  /// <typeparam name="T">The type of the value.</typeparam>
  public class KeyValuePairXml<T> : KeyValuePairXml
  {
    /// <summary>
    /// Member variable holding the value data.
    /// </summary>
    private T _value;

    /// <summary>
    /// Initializes a new instance of the KeyValuePairXml procedure.
    /// </summary>
    public KeyValuePairXml()
      : base()
    {
    }

    /// <summary>
    /// Initializes a new instance of the KeyValuePairXml procedure.
    /// </summary>
    public KeyValuePairXml(string key)
      : base(key)
    {
    }

    /// <summary>
    /// Initializes a new instance of the KeyValuePairXml procedure.
    /// </summary>
    public KeyValuePairXml(string key, T value)
      : this(key)
    {
      // The other constructors leave Value at default(T).
      this.Value = value;
    }
 
    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    public T Value
    {
      get { return this._value; }
      set { this._value = value; }
    }
 }
}
