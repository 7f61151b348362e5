/*
 * Change handler signatures, in generic and non-generic ValueChangeEventArgs forms.
 */
namespace LanvaVan.Utils
{
    public delegate void ValueChangeEventHandler<T>(object sender, ValueChangeEventArgs<T> e);

    public delegate void ValueChangeEventHandler(object sender, ValueChangeEventArgs e);
}
