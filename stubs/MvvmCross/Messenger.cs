// Stand-in for the MvvmCross Messenger plugin (not served here): only the members MelneTix calls.
using System;
using System.Collections.Generic;
using System.Threading;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }

    public enum MvxReference
    {
        Weak,
        Strong
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private Action _unsubscribe;

        internal MvxSubscriptionToken(Action unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref _unsubscribe, null)?.Invoke();
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    // Subscriptions are held strongly until their token is disposed; delivery runs inline on the publishing thread.
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, List<Delegate>> _subscriptions = new Dictionary<Type, List<Delegate>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            Delegate entry = new Action<TMessage>(deliveryAction);
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                {
                    _subscriptions[typeof(TMessage)] = list = new List<Delegate>();
                }
                list.Add(entry);
            }
            return new MvxSubscriptionToken(() =>
            {
                lock (_lock)
                {
                    _subscriptions[typeof(TMessage)].Remove(entry);
                }
            });
        }

        /// <summary>
        /// Same as Subscribe in this stub; MvvmCross's hub moves delivery for these subscriptions
        /// onto the main thread.
        /// </summary>
        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            return Subscribe(deliveryAction, reference, tag);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            Delegate[] targets;
            lock (_lock)
            {
                targets = _subscriptions.TryGetValue(typeof(TMessage), out var list) ? list.ToArray() : Array.Empty<Delegate>();
            }
            foreach (Action<TMessage> target in targets)
            {
                target(message);
            }
        }
    }
}
