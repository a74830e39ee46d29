// Stands in for Android's main looper: one UI thread with a queue, delayed work and timers; MAUI's IDispatcher and
// MainThread run on it, and async continuations come back to it through its SynchronizationContext.
using Microsoft.Maui.Dispatching;

namespace AndroidHost
{
    sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
    {
        readonly Queue<Action> queue = new();
        readonly List<(DateTime Due, Action Run, bool Counted)> delayed = new();
        readonly Thread thread;
        bool stopped, busy;
        int operations;

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsDispatchRequired => Thread.CurrentThread != thread;
        public IDispatcher GetForCurrentThread() => IsDispatchRequired ? null : this;
        public bool Dispatch(Action action) => Enqueue(action);
        public bool DispatchDelayed(TimeSpan delay, Action action) => Delay(delay, action, true);
        public IDispatcherTimer CreateTimer() => new Timer(this);
        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));
        /// <summary>
        /// Unlike the base SynchronizationContext, which runs the callback on the calling thread,
        /// this runs it on the UI thread (inline when already there) and blocks the caller until it
        /// ends.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => Run(() => d(state)).Wait();
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        bool Enqueue(Action action)
        {
            lock (queue) { if (stopped) return false; queue.Enqueue(action); Monitor.PulseAll(queue); }
            return true;
        }

        bool Delay(TimeSpan delay, Action action, bool counted)
        {
            lock (queue) { if (stopped) return false; delayed.Add((DateTime.UtcNow + delay, action, counted)); Monitor.PulseAll(queue); }
            return true;
        }

        /// <summary>Runs work on this thread (inline when already on it); the task ends when the work has.</summary>
        public Task Run(Func<Task> work)
        {
            if (!IsDispatchRequired) return work();
            var done = new TaskCompletionSource();
            if (!Enqueue(async () => { try { await work(); done.TrySetResult(); } catch (Exception e) { done.TrySetException(e); } }))
                done.TrySetException(new InvalidOperationException("The phone is off."));
            return done.Task;
        }

        public Task Run(Action work) => Run(() => { work(); return Task.CompletedTask; });

        /// <summary>True when nothing is queued or running, no one-shot delayed work waits and no async void handler is in flight.</summary>
        public bool Idle
        {
            get { lock (queue) return stopped || queue.Count == 0 && !busy && operations == 0 && !delayed.Exists(d => d.Counted); }
        }

        public void Stop()
        {
            lock (queue) { stopped = true; Monitor.PulseAll(queue); }
            if (IsDispatchRequired) thread.Join();
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action next;
                lock (queue)
                {
                    busy = false;
                    while (true)
                    {
                        if (stopped) return;
                        var now = DateTime.UtcNow;
                        foreach (var d in delayed.Where(d => d.Due <= now).OrderBy(d => d.Due).ToList()) { delayed.Remove(d); queue.Enqueue(d.Run); }
                        if (queue.Count > 0) break;
                        var wait = delayed.Count == 0 ? Timeout.InfiniteTimeSpan : delayed.Min(d => d.Due) - now;
                        Monitor.Wait(queue, wait < TimeSpan.Zero ? TimeSpan.Zero : wait);
                    }
                    next = queue.Dequeue();
                    busy = true;
                }
                try { next(); }
                catch (Exception e) { Phone.Crash(e); }
            }
        }

        sealed class Timer(UiThread ui) : IDispatcherTimer
        {
            int generation;
            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; } = true;
            public bool IsRunning { get; private set; }
            public event EventHandler Tick;

            public void Start()
            {
                if (IsRunning) return;
                IsRunning = true;
                Arm(++generation);
            }

            public void Stop() { IsRunning = false; generation++; }

            void Arm(int g) => ui.Delay(Interval, () =>
            {
                if (g != generation) return;
                if (!IsRepeating) Stop(); else Arm(g);
                Tick?.Invoke(this, EventArgs.Empty);
            }, false);
        }
    }
}
