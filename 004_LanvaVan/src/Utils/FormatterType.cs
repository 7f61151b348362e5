/*
 * Two enums with identical members, Binary and Soap, each choosing a serialisation format.
 */
namespace LanvaVan.Utils
{
    public enum FormatterType { Binary, Soap }

    public enum SerializeMode { Binary, Soap }
}
