/*
 * Value handler signatures, in generic and non-generic ValueEventArgs forms.
 */
namespace LanvaVan.Utils
{
    public delegate void ValueEventHandler<T>(object sender, ValueEventArgs<T> e);
    public delegate void ValueEventHandler(object sender, ValueEventArgs e);
}
