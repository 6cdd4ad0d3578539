namespace Flow.Core.Mediator
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public enum Messages { ReloadList }

    public class AudioMediator
    {
        public static readonly AudioMediator Instance = new AudioMediator();

        /// <summary>
        /// Locked because callers may register and notify from different threads.
        /// </summary>
        private readonly List<Tuple<Messages, Action<object>, SynchronizationContext>> colleagues = new List<Tuple<Messages, Action<object>, SynchronizationContext>>();

        /// <summary>
        /// The callback runs on the synchronization context that is current now, so a window
        /// registering on its UI thread is called back there.
        /// </summary>
        public void Register(Messages message, Action<object> callback)
        {
            lock (colleagues)
            {
                // On a thread with no context this captures null, and that callback then runs
                // inline on the notifying thread.
                colleagues.Add(Tuple.Create(message, callback, SynchronizationContext.Current));
            }
        }

        public void NotifyColleagues(Messages message, object args)
        {
            Tuple<Messages, Action<object>, SynchronizationContext>[] targets;
            lock (colleagues)
            {
                // Snapshot under the lock, so a callback can call Register without changing the
                // list while it is being enumerated.
                targets = colleagues.Where(c => c.Item1 == message).ToArray();
            }
            foreach (var target in targets)
            {
                if (target.Item3 == null)
                    target.Item2(args);
                else
                    target.Item3.Post(state => target.Item2(args), null);
            }
        }
    }
}
