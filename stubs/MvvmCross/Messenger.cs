// MvvmCross replacement (the messenger plugin is not served here): publish/subscribe hub with
// weak subscriptions by default and subscription tokens.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }
        public object Sender { get; private set; }
    }

    public enum MvxReference { Weak, Strong }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        readonly Action _dispose;
        // Keeps the delegate alive as long as the token lives, as weak subscriptions expect.
        readonly object _keepAlive;

        public MvxSubscriptionToken(Guid id, Action dispose, object keepAlive)
        {
            Id = id;
            _dispose = dispose;
            _keepAlive = keepAlive;
        }
        public Guid Id { get; }
        public void Dispose() => _dispose();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
        bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        class Subscription
        {
            public Guid Id;
            public Type MessageType;
            public WeakReference<Delegate> Weak;
            public Delegate Strong;
            public bool MainThread;
            public Delegate Action => Strong ?? (Weak.TryGetTarget(out var d) ? d : null);
        }

        readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>Runs an action on the app's main thread; the platform layer sets it.</summary>
        public static Action<Action> MainThreadRunner { get; set; } = a => a();

        /// <summary>
        /// The tag is dropped in this stub, while the MvvmCross hub keeps it with the subscription.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Add(deliveryAction, reference, false);

        /// <summary>
        /// Until the platform layer sets MainThreadRunner, these deliveries run inline on the
        /// publishing thread, not on the main thread as in MvvmCross.
        /// </summary>
        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Add(deliveryAction, reference, true);

        MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, MvxReference reference, bool mainThread)
        {
            var subscription = new Subscription
            {
                Id = Guid.NewGuid(),
                MessageType = typeof(TMessage),
                MainThread = mainThread,
                Weak = reference == MvxReference.Weak ? new WeakReference<Delegate>(deliveryAction) : null,
                Strong = reference == MvxReference.Strong ? deliveryAction : null
            };
            lock (_subscriptions) _subscriptions.Add(subscription);
            return new MvxSubscriptionToken(subscription.Id, () => Remove(subscription.Id), deliveryAction);
        }

        void Remove(Guid id)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Id == id);
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage => Remove(token.Id);

        public bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage
        {
            lock (_subscriptions) return _subscriptions.Any(s => s.MessageType == typeof(TMessage) && s.Action != null);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Subscription> targets;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Action == null);
                targets = _subscriptions.Where(s => s.MessageType.IsAssignableFrom(message.GetType())).ToList();
            }
            foreach (var target in targets)
            {
                if (!(target.Action is Action<TMessage> action))
                    continue;
                if (target.MainThread)
                    MainThreadRunner(() => action(message));
                else
                    action(message);
            }
        }
    }
}
