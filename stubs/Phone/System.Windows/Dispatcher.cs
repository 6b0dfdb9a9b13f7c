// Stand-in for the phone's UI-thread Dispatcher. It is the SynchronizationContext that Application
// installs: WebClient and BackgroundWorker post their completions to it and BeginInvoke queues work.
// The phone runs the queue by itself; here a host or test calls RunUntilIdle.
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace System.Windows.Threading {
    public class Dispatcher : SynchronizationContext {
        private static readonly TimeSpan IdleWait = TimeSpan.FromSeconds(30);
        private readonly Queue<KeyValuePair<SendOrPostCallback, object>> _Queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();
        private int _Outstanding;

        public void BeginInvoke(Action action) {
            this.Post(state => action(), null);
        }

        public override void Post(SendOrPostCallback callback, object state) {
            lock (this._Queue) {
                this._Queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(callback, state));
                Monitor.PulseAll(this._Queue);
            }
        }

        public override void OperationStarted() {
            lock (this._Queue) {
                this._Outstanding++;
            }
        }

        public override void OperationCompleted() {
            lock (this._Queue) {
                this._Outstanding--;
                Monitor.PulseAll(this._Queue);
            }
        }

        public override SynchronizationContext CreateCopy() {
            return this;
        }

        /// <summary>
        /// Runs queued work on the calling thread until nothing is queued and no asynchronous
        /// operation is outstanding. An exception goes to Application.UnhandledException and ends
        /// the run when no handler handles it.
        /// </summary>
        public void RunUntilIdle() {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(this);
            try {
                while (true) {
                    KeyValuePair<SendOrPostCallback, object> work;
                    lock (this._Queue) {
                        while (this._Queue.Count == 0 && this._Outstanding > 0) {
                            if (!Monitor.Wait(this._Queue, IdleWait)) {
                                throw new TimeoutException("an asynchronous operation did not complete");
                            }
                        }
                        if (this._Queue.Count == 0) {
                            return;
                        }
                        work = this._Queue.Dequeue();
                    }
                    try {
                        work.Key(work.Value);
                    }
                    catch (Exception e) {
                        if (Application.Current == null || !Application.Current.ReportUnhandled(e)) {
                            ExceptionDispatchInfo.Capture(e).Throw();
                        }
                    }
                }
            }
            finally {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }
    }
}
