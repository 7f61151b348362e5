/*
 * Runs a subclass's OnUpdate repeatedly on a one-shot System.Timers.Timer. Each tick calls
 * OnUpdateEx, which runs OnUpdate. The timer is re-armed only when the update succeeds or ends in
 * a USBTimeoutException, and only while the object is running and not disposed. Start and Stop
 * switch an atomic running flag and call the OnStart and OnStop hooks. Stop waits for an update
 * that is still running on another thread, and USB timeouts are reported through TimeoutEvent.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using System.Threading;
using LanvaVan.Renteria;

namespace LanvaVan.Utils.Sequencer.Controllers
{
  public abstract class UpdaterBase : IDisposable
  {
    private System.Timers.Timer _timer = null;
    private long _running = 0;
    /// <summary>
    /// Sum of the managed thread IDs of the threads currently inside OnUpdateEx; zero means no
    /// update is in progress.
    /// </summary>
    private long _updating = 0;


    public UpdaterBase(double pollTime)
          : this(pollTime, true) { }

    // pollTime in milli seconds
    private readonly object _lock = new object();
    public UpdaterBase(double pollTime, bool systemTimer)
    {
      SetSystemTimer(pollTime);
    }

    private void SetSystemTimer(double pollTime)
    {
      lock (_lock)
      {
        _timer = new System.Timers.Timer(pollTime);
        _timer.Enabled = false;
        // With AutoReset off, each tick fires once and timer_Elapsed restarts the timer, so the
        // timer never starts a new tick while the previous one is still running.
        _timer.AutoReset = false;

        _timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
      }
    }

    private bool UseSystemTimer
    {
      get { return (_timer != null); }
    }


    public event EventHandler<ValueEventArgs> TimeoutEvent;
    protected void FireTimeoutEvent(TimeSpan timeout)
    {
      if (this.TimeoutEvent != null)
        this.TimeoutEvent(this, new ValueEventArgs(timeout));
    }

    public bool Enabled
    {
      get
      {
        lock (_lock)
          return Interlocked.Read(ref _running) == 1;
      }
      set
      {
        lock (_lock)
        {
          if (value)
            Start();
          else
            Stop();
        }
      }
    }

    public virtual void OnStart() { }
    public virtual void OnStop() { }


    protected bool Start()
    {
      // Only the 0-to-1 transition succeeds, so OnStart runs once for each start.
      if (Interlocked.CompareExchange(ref _running, 1, 0) != 0)
        return false;
      this.OnStart();
      _timer.Start();
      return true;
    }

    protected bool Stop()
    {
      if (Interlocked.CompareExchange(ref _running, 0, 1) != 1)
        return false;

      _timer.Stop();
      
      // Polls every 20 ms until no update is in progress. It stops waiting when the sum equals the
      // caller's own thread ID, because a Stop called from inside OnUpdate would otherwise wait on
      // itself forever.
      for (long i = Interlocked.Read(ref _updating); i > 0 && i != Thread.CurrentThread.ManagedThreadId; i = Interlocked.Read(ref _updating))
        Thread.Sleep(20);
      
      this.OnStop();
      return true;
    }

    public double IntervalTime
    {
      get
      {
        return _timer.Interval;
      }
      set
      {
        _timer.Interval = value;
      }
    }

    private void timer_Elapsed(object sender, ElapsedEventArgs e)
    {
      bool cont = true;
      try
      {
        OnUpdateEx();
      }
      catch (USBTimeoutException toe)
      {
        FireTimeoutEvent(toe.TimeoutPeriod);
      }
      catch (System.UnauthorizedAccessException ex)
      {
        // Any exception other than a USB timeout leaves cont false, so the timer is not re-armed
        // while _running stays 1.
        cont = false;
        Console.Write(ex.Message);
      }
      catch (FlushFunctionBlockException ex)
      {
        cont = false;
        Console.Write(ex.Message);
      }
      catch (Exception ex)
      {
        cont = false;
        Console.Write(ex.Message);
      }
      finally
      {
        if (cont && !_disposed && Interlocked.Read(ref _running) == 1)
        {
          _timer.Start();
        }
      }
    }

    protected void OnUpdateEx()
    {
      try
      {
        // If the sum exceeds this thread's ID, another update was already running and this call
        // returns. For example, with thread 7 busy, thread 9 gets 16, which is greater than 9. The
        // finally block then subtracts 9, leaving the sum back at 7.
        if (Interlocked.Add(ref _updating, Thread.CurrentThread.ManagedThreadId) > Thread.CurrentThread.ManagedThreadId)
          return;

        try
        {
          OnUpdate();
        }
        catch (USBTimeoutException)
        {
          throw;
        }
        catch (Exception e)
        {
          EcoTrace.TraceError(e.Message, null, "OnUpdateEx");
          EcoTrace.TraceError(e.StackTrace, null, "OnUpdateEx");
          throw;
        }
      }
      finally
      {
        Interlocked.Add(ref _updating, -Thread.CurrentThread.ManagedThreadId);
      }
    }

    protected abstract void OnUpdate();


    #region IDisposable Members

    ~UpdaterBase()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    private bool _disposed = false;
    /// <summary>
    /// Only an explicit Dispose marks the object disposed and releases the timer; the finalizer
    /// path does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!this._disposed)
      {
        if (disposing)
        {
          this._disposed = true;

          if (_timer != null)
            _timer.Dispose();
        }
      }
    }

    #endregion
  }
}
