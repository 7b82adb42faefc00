// Stands in for the UI thread's dispatcher: work is queued and run by PlatformStandIn.Run / DoEvents on one thread.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace Stubs
{
    sealed class StandInDispatcher : IDispatcher, IDispatcherProvider
    {
        public StandInDispatcher()
        {
            Context = new LoopContext(this);
        }

        public BlockingCollection<Action> Queue { get; } = new BlockingCollection<Action>();

        public SynchronizationContext Context { get; }

        // The thread running the UI loop; with none running, every thread counts as the UI thread.
        public Thread LoopThread { get; set; }

        public bool IsDispatchRequired
        {
            get
            {
                Thread loop = LoopThread;
                return loop != null && loop != Thread.CurrentThread;
            }
        }

        public bool Dispatch(Action action)
        {
            // This only queues, even on the loop thread, and nothing runs until Run or DoEvents
            // takes it.
            Queue.Add(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(t => Dispatch(action));
            return true;
        }

        public IDispatcherTimer CreateTimer()
        {
            return new StandInTimer(this);
        }

        public IDispatcher GetForCurrentThread()
        {
            return this;
        }

        sealed class LoopContext : SynchronizationContext
        {
            readonly StandInDispatcher mDispatcher;

            public LoopContext(StandInDispatcher dispatcher)
            {
                mDispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                mDispatcher.Dispatch(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (!mDispatcher.IsDispatchRequired)
                {
                    d(state);
                    return;
                }
                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    mDispatcher.Dispatch(() =>
                    {
                        d(state);
                        done.Set();
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }

        sealed class StandInTimer : IDispatcherTimer
        {
            readonly StandInDispatcher mDispatcher;
            Timer mTimer;

            public StandInTimer(StandInDispatcher dispatcher)
            {
                mDispatcher = dispatcher;
            }

            public TimeSpan Interval { get; set; }

            public bool IsRepeating { get; set; } = true;

            public bool IsRunning => mTimer != null;

            public event EventHandler Tick;

            public void Start()
            {
                if (mTimer != null)
                {
                    return;
                }
                TimeSpan interval = Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1);
                // Ticks are only queued and wait for Run or DoEvents to run them.
                mTimer = new Timer(s => mDispatcher.Dispatch(OnTick), null, interval, IsRepeating ? interval : Timeout.InfiniteTimeSpan);
            }

            public void Stop()
            {
                mTimer?.Dispose();
                mTimer = null;
            }

            void OnTick()
            {
                if (mTimer == null)
                {
                    return;
                }
                if (!IsRepeating)
                {
                    Stop();
                }
                Tick?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
