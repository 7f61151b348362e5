/*
 * Five field delimiter choices, of which Space is the zero default value.
 */
using System.ComponentModel;
using LanvaVan.Utils;

namespace LanvaVan.Maths.Commands.Generators
{
    [TypeConverter(typeof (DelimiterTypeTypeConverter))]
    public enum DelimiterType { Space,Tab,Comma,Semicolon,Colon }
}
