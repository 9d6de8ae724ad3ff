// Stand-in for Zenject's signals (Zenject): SignalBus (declare, fire, subscribe, parent fallback) and SignalBusInstaller.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    /// <summary>Gives the container a SignalBus; every sub-container created from it afterwards gets its own bus too.</summary>
    public class SignalBusInstaller : Installer<SignalBusInstaller>
    {
        public override void InstallBindings()
        {
            Container.InstallSignalBus();
        }

        public static new void Install(DiContainer container)
        {
            container.InstallSignalBus();
        }
    }

    /// <summary>Returned by DeclareSignal.</summary>
    public class SignalDeclarationBinder
    {
    }

    internal sealed class SignalSubscription
    {
        public Type SignalType;
        public object Token;
        public Action<object> Callback;
        public SignalBus Owner;
        public SignalDeclaration Declaration;
        public bool Removed;
    }

    /// <summary>One declared signal type in one container, with its subscribers in subscription order.</summary>
    internal sealed class SignalDeclaration
    {
        public readonly List<SignalSubscription> Subscriptions = new List<SignalSubscription>();

        public void Fire(object signal)
        {
            // Handlers added while firing wait for the next Fire; handlers removed while firing are skipped.
            foreach (SignalSubscription subscription in Subscriptions.ToArray())
            {
                if (!subscription.Removed) subscription.Callback(signal);
            }
        }
    }

    /// <summary>
    /// The signal bus of one container. A signal is looked up in this container's declarations and
    /// then in its parents', so signals declared in the project context are fired and subscribed
    /// through scene buses too. Firing or subscribing to an undeclared signal throws.
    /// </summary>
    public class SignalBus
    {
        private readonly DiContainer _container;
        private readonly Dictionary<Tuple<Type, object>, SignalSubscription> _subscriptions =
            new Dictionary<Tuple<Type, object>, SignalSubscription>();
        private bool _disposed;

        private SignalBus(DiContainer container)
        {
            _container = container;
        }

        internal static SignalBus CreateFor(DiContainer container)
        {
            var bus = new SignalBus(container);
            if (container.Managers != null) container.Managers.Disposables.AddLate(bus.LateDispose);
            return bus;
        }

        // ---- fire ----

        public void Fire<TSignal>()
        {
            FireInternal(typeof(TSignal), CreateDefault(typeof(TSignal)), true);
        }

        public void Fire<TSignal>(TSignal signal)
        {
            FireInternal(SignalTypeOf(typeof(TSignal), signal), signal, true);
        }

        public void Fire(object signal)
        {
            if (signal == null) throw new ZenjectException("Cannot fire a null signal.");
            FireInternal(signal.GetType(), signal, true);
        }

        /// <summary>Like Fire, but does nothing when the signal is not declared.</summary>
        public void TryFire<TSignal>(TSignal signal)
        {
            FireInternal(SignalTypeOf(typeof(TSignal), signal), signal, false);
        }

        private void FireInternal(Type signalType, object signal, bool requireDeclaration)
        {
            SignalDeclaration declaration = _container.FindSignalDeclaration(signalType);
            if (declaration == null)
            {
                if (requireDeclaration)
                {
                    throw new ZenjectException("Fired undeclared signal '" + signalType.FullName + "'!");
                }
                return;
            }
            declaration.Fire(signal);
        }

        // The static type names the signal, unless only the runtime type is declared.
        private Type SignalTypeOf(Type staticType, object signal)
        {
            if (signal == null || signal.GetType() == staticType) return staticType;
            if (_container.FindSignalDeclaration(staticType) == null && _container.FindSignalDeclaration(signal.GetType()) != null)
            {
                return signal.GetType();
            }
            return staticType;
        }

        private static object CreateDefault(Type signalType)
        {
            if (signalType.IsValueType) return Activator.CreateInstance(signalType);
            if (signalType.IsAbstract || signalType.IsInterface || signalType.GetConstructor(Type.EmptyTypes) == null) return null;
            return Activator.CreateInstance(signalType);
        }

        // ---- subscribe ----

        public void Subscribe<TSignal>(Action callback)
        {
            if (callback == null) throw new ZenjectException("Cannot subscribe a null handler to '" + typeof(TSignal).Name + "'.");
            SubscribeInternal(typeof(TSignal), callback, signal => callback());
        }

        public void Subscribe<TSignal>(Action<TSignal> callback)
        {
            if (callback == null) throw new ZenjectException("Cannot subscribe a null handler to '" + typeof(TSignal).Name + "'.");
            SubscribeInternal(typeof(TSignal), callback, signal => callback((TSignal)signal));
        }

        public void Unsubscribe<TSignal>(Action callback)
        {
            UnsubscribeInternal(typeof(TSignal), callback, true);
        }

        public void Unsubscribe<TSignal>(Action<TSignal> callback)
        {
            UnsubscribeInternal(typeof(TSignal), callback, true);
        }

        /// <summary>Like Unsubscribe, but does nothing when there is no such subscription (or the signal is undeclared).</summary>
        public void TryUnsubscribe<TSignal>(Action callback)
        {
            UnsubscribeInternal(typeof(TSignal), callback, false);
        }

        public void TryUnsubscribe<TSignal>(Action<TSignal> callback)
        {
            UnsubscribeInternal(typeof(TSignal), callback, false);
        }

        private void SubscribeInternal(Type signalType, object token, Action<object> callback)
        {
            SignalDeclaration declaration = _container.FindSignalDeclaration(signalType);
            if (declaration == null)
            {
                throw new ZenjectException("Tried subscribing to undeclared signal '" + signalType.FullName + "'!");
            }
            var key = Tuple.Create(signalType, token);
            if (_subscriptions.ContainsKey(key))
            {
                throw new ZenjectException("Tried subscribing to the same signal '" + signalType.Name + "' with the same handler twice!");
            }
            var subscription = new SignalSubscription
            {
                SignalType = signalType,
                Token = token,
                Callback = callback,
                Owner = this,
                Declaration = declaration,
            };
            _subscriptions.Add(key, subscription);
            declaration.Subscriptions.Add(subscription);
        }

        private void UnsubscribeInternal(Type signalType, object token, bool throwIfMissing)
        {
            if (token == null) return;
            SignalSubscription subscription;
            if (_subscriptions.TryGetValue(Tuple.Create(signalType, token), out subscription))
            {
                subscription.Owner.Remove(subscription);
                return;
            }
            // Subscribed through another bus of the same declaration.
            SignalDeclaration declaration = _container.FindSignalDeclaration(signalType);
            if (declaration != null)
            {
                subscription = declaration.Subscriptions.FirstOrDefault(s => Equals(s.Token, token));
                if (subscription != null)
                {
                    subscription.Owner.Remove(subscription);
                    return;
                }
            }
            if (!throwIfMissing || _disposed) return;
            if (declaration == null)
            {
                throw new ZenjectException("Tried unsubscribing from undeclared signal '" + signalType.FullName + "'!");
            }
            throw new ZenjectException("Called unsubscribe for signal '" + signalType.Name + "' but could not find the corresponding subscription.");
        }

        private void Remove(SignalSubscription subscription)
        {
            subscription.Removed = true;
            subscription.Declaration.Subscriptions.Remove(subscription);
            _subscriptions.Remove(Tuple.Create(subscription.SignalType, subscription.Token));
        }

        /// <summary>Run when the bus's context is destroyed: drops every subscription made through this bus.</summary>
        internal void LateDispose()
        {
            foreach (SignalSubscription subscription in _subscriptions.Values.ToArray())
            {
                subscription.Removed = true;
                subscription.Declaration.Subscriptions.Remove(subscription);
            }
            _subscriptions.Clear();
            _disposed = true;
        }
    }
}
