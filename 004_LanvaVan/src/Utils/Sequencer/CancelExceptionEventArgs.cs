/*
 * Cancelable event arguments that also carry an Exception, so a handler can inspect the error and
 * set Cancel.
 */
using System;


namespace LanvaVan.Utils.Sequencer
{
    public class CancelExceptionEventArgs : System.ComponentModel.CancelEventArgs
    {
        private Exception _exception;
		
        public Exception Exception
        {
            get { return _exception; }
            set { _exception = value; }
        }
    }
}
