/*
 * Three scaling modes, where Auto is the zero value and so the default.
 */
namespace LanvaVan.Graphics
{
    public enum ScaleMode { Auto, Fixed, MinimumSize  }
}
