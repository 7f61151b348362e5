/*
 * Extends the framework's cancellable event arguments with a typed Value that handlers can read or
 * replace.
 */
using System.ComponentModel;

// ReSharper disable once CheckNamespace
namespace LanvaVan.Utils.General
{
    public class CancelEventArgs<T> : CancelEventArgs
    {
        private T _value;

        public CancelEventArgs(T value)
        {
            Value = value;
        }

        public T Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
