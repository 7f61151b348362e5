/*
 * Attribute for classes that names a property, with an optional parameter name and a read-only
 * flag.
 */
#region

using System;

#endregion

namespace LanvaVan.Utils.ComponentModel
{
  [AttributeUsage(AttributeTargets.Class)]
  public class MainParameterAttribute : Attribute
  {
    public MainParameterAttribute(string propertyName, bool readOnly = false)
    {
      Propertyname = propertyName;
      ReadOnly = readOnly;
    }

    /// <summary>
    /// Chains to the first constructor for the name and the flag; when only the first constructor
    /// is used, ParameterName stays null.
    /// </summary>
    public MainParameterAttribute(string propertyName, string parameterName, bool readOnly = false)
      : this(propertyName, readOnly)
    {
      ParameterName = parameterName;
    }

    public string Propertyname
    {
      get { return _propertyName; }
      set { _propertyName = value; }
    }

    public string ParameterName
    {
      get { return _parameterName; }
      set { _parameterName = value; }
    }

    public bool ReadOnly { get; set; }
    private string _propertyName;
    private string _parameterName;
  }
}
