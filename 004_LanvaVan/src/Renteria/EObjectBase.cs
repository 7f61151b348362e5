/*
 * Base class for managed wrappers around embedded objects, using a manual reference count. The
 * constructor sets the count to 1 and AddRef increments it. Each Release or Dispose decrements it,
 * and when it reaches zero OnFinalRelease(true) runs and finalization is suppressed. If the count
 * never reaches zero, the finalizer logs an error and calls OnFinalRelease(false). The static
 * flags are shared by every instance of every subclass.
 */
using System;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public abstract class EObjectBase : IDisposable
    {
        protected bool m_Disposed = false;
        int _refCount;
        static bool _throwException = false;
        /// <summary>
        /// Once any finalizer's release throws UnauthorizedAccessException, this flag stays true,
        /// and every later finalizer skips OnFinalRelease.
        /// </summary>
        static bool _flushFunctionBlockFailed = false;

        public EObjectBase()
        {
            _refCount = 1;
        }

        ~EObjectBase()
        {
            try
            {
                EcoTrace.TraceError("EObjectBase-destructor called by class: " + ToString());
            }
            catch
            {
                //ignore
            }
            
            try
            {
                if (!_flushFunctionBlockFailed)
                    OnFinalRelease(false);
            }
            catch (UnauthorizedAccessException)
            {
                _flushFunctionBlockFailed = true;
            }

            if (_throwException)
            {
                _throwException = false;
                throw new ApkException("EObjectBase-destructor called " + this.ToString());
            }
        }

        protected abstract void OnFinalRelease(bool disposing);

        public virtual int AddRef()
        {
            System.Threading.Interlocked.Increment(ref _refCount);
            return _refCount;
        }

        /// <summary>
        /// Logs and swallows any exception from Dispose, including the one thrown when the count is
        /// already zero. It returns the count left afterwards; for example, an object that was
        /// AddRef'd once returns 1.
        /// </summary>
        public virtual int Release()
        {
            try
            {
                // Do actual dispose
                Dispose();
            }
            catch (Exception ex)
            {
                EcoTrace.TraceError("{0}.Release exception : {1}", this, ex.Message);
            }
            return _refCount;
        }

        public void Dispose()
        {
            // A Dispose after the count has reached zero throws ApplicationException instead of
            // decrementing the count to -1.
            if (_refCount == 0)
            {
                throw new ApplicationException(string.Format("Disposed with RefCount == 0 in object {0}", this));
            }

            if (System.Threading.Interlocked.Decrement(ref _refCount) == 0)
            {
                OnFinalRelease(true);
                // finalizer is not needed, if we released everything already
                GC.SuppressFinalize(this);
            }
        }

        public virtual object GetInnerCOMObject()
        {            
            return null;
        }

        /// <summary>
        /// The base implementation always throws. Factory methods that read Handle from an
        /// EObjectBase argument therefore need a subclass that overrides it.
        /// </summary>
        public virtual int Handle
        {
            get
            {
                throw new ApkException(string.Format("Cannot retrieve embedded object handle in EObject base for {0}", this));
            }
        }

        internal int ReferenceCount
        {
            get { return _refCount; }
        }
    }
}
