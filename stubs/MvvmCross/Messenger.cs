// Stand-in for MvvmCross.Plugin.Messenger: a hub with weak/strong subscriptions and main-thread delivery.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Base;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        /// <summary>
        /// The sender is dropped in this stub, while the MvvmCross message keeps it as Sender and
        /// rejects null.
        /// </summary>
        protected MvxMessage(object sender) { }
    }

    public enum MvxReference
    {
        Weak,
        Strong
    }

    /// <summary>Holds the delivery delegate, so a weak subscription lives as long as its token.</summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        internal readonly object Id = new object();
        private readonly Action<object> _dispose;
        private readonly object _keepAlive;

        internal MvxSubscriptionToken(Action<object> dispose, object keepAlive)
        {
            _dispose = dispose;
            _keepAlive = keepAlive;
        }

        public void Dispose() => _dispose(Id);
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private sealed class Subscription
        {
            public Type MessageType;
            public object Id;
            public Func<object, bool> Deliver;
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// The tag is ignored in this stub, while MvvmCross keeps it with the subscription so that
        /// subscriptions can be counted by tag.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Add(deliveryAction, reference, false);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Add(deliveryAction, reference, true);

        public void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage => Remove(mvxSubscriptionId?.Id);

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            Subscription[] targets;
            lock (_subscriptions)
                targets = _subscriptions.Where(s => s.MessageType == message.GetType()).ToArray();
            foreach (var subscription in targets)
            {
                if (!subscription.Deliver(message))
                    Remove(subscription.Id);
            }
        }

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> action, MvxReference reference, bool onMainThread)
        {
            var weak = reference == MvxReference.Weak ? new WeakReference(action) : null;
            var strong = weak == null ? action : null;
            var token = new MvxSubscriptionToken(Remove, action);
            var subscription = new Subscription
            {
                MessageType = typeof(TMessage),
                Id = token.Id,
                Deliver = message =>
                {
                    var target = strong ?? (Action<TMessage>)weak.Target;
                    if (target == null)
                        return false;
                    if (onMainThread)
                        MvxMainThread.Run(() => target((TMessage)message));
                    else
                        target((TMessage)message);
                    return true;
                }
            };
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return token;
        }

        private void Remove(object id)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Id == id);
        }
    }
}
