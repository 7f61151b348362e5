/*
 * Two handler shapes: one takes a sender with EventArgs, the generic one takes a single value.
 */
using System;

namespace LanvaVan.Utils
{
    public delegate void PassEventThreadSafeDelegate(object sender, EventArgs e);
    public delegate void PassEventThreadSafeDelegate<T>(T value);
}
