// Stand-in for WMI's event subscriptions in System.Management: a WQL event query
// (__InstanceCreationEvent / __InstanceDeletionEvent WITHIN n WHERE TargetInstance ISA 'class')
// is answered as WMI answers it for classes without an event provider: the instances of the class
// are polled every WITHIN interval and each instance that came or went since the last poll is
// reported. A stand-in instrument added or removed (RENTERIA_STANDIN) so arrives or is removed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
    /// <summary>A WQL event query built from its parts.</summary>
    public class WqlEventQuery
    {
        public string EventClassName { get; set; }

        /// <summary>Polling interval: the longest an event waits before it is reported.</summary>
        public TimeSpan WithinInterval { get; set; }

        /// <summary>Here only "TargetInstance ISA 'class'".</summary>
        public string Condition { get; set; }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        /// <summary>The event object; its TargetInstance is the instance that came or went.</summary>
        public ManagementBaseObject NewEvent { get; private set; }
    }

    /// <summary>Reports the events of its query while started, on a thread of its own.</summary>
    public class ManagementEventWatcher : IDisposable
    {
        private readonly WqlEventQuery _query;
        private readonly string _targetClass;
        private readonly object _polling = new object();
        private Timer _timer;
        private volatile bool _started;
        private Dictionary<string, ManagementBaseObject> _known;

        public ManagementEventWatcher(WqlEventQuery query)
        {
            var match = Regex.Match(query.Condition ?? "", @"^\s*TargetInstance\s+ISA\s+'(\w+)'\s*$", RegexOptions.IgnoreCase);
            if (!match.Success || (query.EventClassName != "__InstanceCreationEvent" && query.EventClassName != "__InstanceDeletionEvent"))
                throw new ManagementException("Unsupported event query");
            _query = query;
            _targetClass = match.Groups[1].Value;
        }

        public event EventArrivedEventHandler EventArrived;

        /// <summary>Subscribes: instances from now on that come or go are reported.</summary>
        public void Start()
        {
            lock (_polling)
            {
                if (_started)
                    return;
                _known = Wmi.Instances(_targetClass);
                _started = true;
            }
            var interval = _query.WithinInterval > TimeSpan.Zero ? _query.WithinInterval : TimeSpan.FromSeconds(1);
            _timer = new Timer(Poll, null, interval, interval);
        }

        public void Stop()
        {
            _started = false;
            var timer = Interlocked.Exchange(ref _timer, null);
            if (timer != null)
                timer.Dispose();
        }

        private void Poll(object state)
        {
            // A poll whose handlers still run is not overtaken by the next one.
            if (!Monitor.TryEnter(_polling))
                return;
            try
            {
                if (!_started)
                    return;
                var now = Wmi.Instances(_targetClass);
                bool creation = _query.EventClassName == "__InstanceCreationEvent";
                var targets = creation ? now.Where(i => !_known.ContainsKey(i.Key)) : _known.Where(i => !now.ContainsKey(i.Key));
                var events = targets.Select(i => i.Value).ToList();
                _known = now;
                foreach (var target in events)
                {
                    var handler = EventArrived;
                    if (!_started || handler == null)
                        return;
                    var newEvent = new ManagementBaseObject(_query.EventClassName, null);
                    newEvent.Properties.Set("TargetInstance", target);
                    handler(this, new EventArrivedEventArgs(newEvent));
                }
            }
            finally
            {
                Monitor.Exit(_polling);
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
