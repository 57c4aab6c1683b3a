// Stand-in for Android's main looper: one UI thread running posted and delayed work, with its SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.Host
{
    internal sealed class UiLoop
    {
        sealed class Item { public long Due, Seq; public Action Run; public object Token; }
        readonly List<Item> queue = new List<Item>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Thread thread;
        long seq; bool quit, running;
        public readonly UiContext Context;

        public UiLoop()
        {
            Context = new UiContext(this);
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsUiThread => Thread.CurrentThread == thread;
        public long Now => clock.ElapsedMilliseconds;

        // Busy also while an async void method begun on this context (e.g. a chart's plot after Task.Run) has not ended.
        public bool Busy { get { lock (queue) return running || Volatile.Read(ref Context.Operations) > 0 || (queue.Count > 0 && queue[0].Due <= Now); } }

        public void Post(Action a, long delayMs, object token)
        {
            lock (queue)
            {
                var it = new Item { Due = Now + Math.Max(0, delayMs), Seq = seq++, Run = a, Token = token };
                int i = queue.Count;
                while (i > 0 && (queue[i - 1].Due > it.Due)) i--;
                queue.Insert(i, it);
                Monitor.PulseAll(queue);
            }
        }

        public void Remove(object token, Func<object, bool> match = null)
        {
            // Items posted with a null token never match and so can never be removed here, whereas
            // Android's Handler.removeCallbacksAndMessages(null) clears every pending message.
            lock (queue) queue.RemoveAll(i => i.Token != null && ReferenceEquals(i.Token, token) || (match != null && i.Token != null && match(i.Token)));
        }

        public bool Has(Func<object, bool> match) { lock (queue) return queue.Exists(i => i.Token != null && match(i.Token)); }

        public void Quit() { lock (queue) { quit = true; Monitor.PulseAll(queue); } }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Item it;
                lock (queue)
                {
                    while (true)
                    {
                        if (quit) return;
                        if (queue.Count > 0 && queue[0].Due <= Now) { it = queue[0]; queue.RemoveAt(0); running = true; break; }
                        Monitor.Wait(queue, queue.Count > 0 ? (int)Math.Max(1, queue[0].Due - Now) : 1000);
                    }
                }
                try { it.Run(); }
                catch (Exception e) { Host.Crash(e); }
                finally { lock (queue) running = false; }
            }
        }
    }

    internal sealed class UiContext : SynchronizationContext
    {
        readonly UiLoop loop;
        public UiContext(UiLoop l) { loop = l; }
        public override void Post(SendOrPostCallback d, object state) => loop.Post(() => d(state), 0, null);
        public override void Send(SendOrPostCallback d, object state)
        {
            if (loop.IsUiThread) { d(state); return; }
            Host.Run(() => d(state));
        }
        public override SynchronizationContext CreateCopy() => this;
        public int Operations;
        public override void OperationStarted() => Interlocked.Increment(ref Operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref Operations);
    }
}
