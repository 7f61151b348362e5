using System;

namespace LanvaVan.Shared.ViewControllers
{
    /// <summary>
    /// Runs a method with its arguments on the thread that owns the view, the way
    /// Control.Invoke does (which can be passed as this delegate).
    /// </summary>
    public delegate object InvokeDelegate(Delegate method, params object[] args);
}
