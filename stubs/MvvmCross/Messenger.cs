// Stand-in for MvvmCross 6's Messenger plugin (not served here): publish and subscribe by message type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugin.Messenger
{
    /// <summary>
    /// Subscribers are kept per message type until their token is disposed.
    /// </summary>
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
        }
    }

    public enum MvxReference
    {
        Weak
    }

    /// <summary>Keeps a subscription alive; disposing it ends the subscription.</summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _dispose;

        public MvxSubscriptionToken(Guid id, Action dispose)
        {
            Id = id;
            _dispose = dispose;
        }

        public Guid Id { get; }

        public void Dispose() => _dispose();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly Dictionary<Type, Dictionary<Guid, Action<object>>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Action<object>>>();

        /// <summary>
        /// The reference and tag are ignored, so the action is held strongly until Dispose, unlike
        /// MvvmCross, where a weak subscription ends once its token is collected.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            var id = Guid.NewGuid();
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var actions))
                    _subscriptions[typeof(TMessage)] = actions = new Dictionary<Guid, Action<object>>();
                actions[id] = message => deliveryAction((TMessage)message);
            }
            return new MvxSubscriptionToken(id, () => Unsubscribe<TMessage>(id));
        }

        private void Unsubscribe<TMessage>(Guid id)
        {
            lock (_subscriptions)
                if (_subscriptions.TryGetValue(typeof(TMessage), out var actions))
                    actions.Remove(id);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Action<object>> actions;
            lock (_subscriptions)
                actions = _subscriptions.Where(s => s.Key.IsInstanceOfType(message)).SelectMany(s => s.Value.Values).ToList();
            foreach (var action in actions)
                action(message);
        }
    }
}
