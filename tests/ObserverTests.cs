/*
 * Covers two observer helpers as a caller uses them. ObjectObserver is the disposable that
 * Subscribe hands back, and it removes its observer from the shared set when disposed, but only on
 * the first Dispose. EventConnector registers and unregisters an event observer at a provider.
 * Provider simply records those calls in a list.
 */
using System;
using System.Collections.Generic;
using Microsoft.UltraCam.Core.Managed;
using Microsoft.UltraCam.Core.Managed.Observer;
using Xunit;

namespace ManagedCore.Tests
{
    public class ObserverTests
    {
        /// <summary>
        /// A caller's observable object, handing out ObjectObserver as its subscription.
        /// </summary>
        private class Counter : IObservableObject<int>
        {
            /// <summary>
            /// Shared with each ObjectObserver handed out, which removes the observer from this
            /// same set on Dispose.
            /// </summary>
            public readonly HashSet<IObjectObserver<int>> Observers = new HashSet<IObjectObserver<int>>();

            public IDisposable Subscribe(IObjectObserver<int> observer)
            {
                Observers.Add(observer);
                // Passes the live Observers set together with the observer; the test below shows
                // that disposal removes from this set.
                return new ObjectObserver<IObjectObserver<int>>(Observers, observer);
            }

            public bool Unsubscribe(IObjectObserver<int> observer)
            {
                return Observers.Remove(observer);
            }
        }

        /// <summary>
        /// The handlers are empty because only the observer's identity in the set matters here.
        /// </summary>
        private class Watcher : IObjectObserver<int>
        {
            public void Changed()
            {
            }

            public void Changed(int data)
            {
            }
        }

        [Fact]
        public void DisposingTheSubscriptionRemovesTheObserverOnce()
        {
            var counter = new Counter();
            var watcher = new Watcher();
            IDisposable subscription = counter.Subscribe(watcher);
            Assert.Contains(watcher, counter.Observers);
            subscription.Dispose();
            Assert.Empty(counter.Observers);
            // The watcher is added back by hand; because the second Dispose leaves it there,
            // removal happens only on the first Dispose.
            counter.Observers.Add(watcher);
            subscription.Dispose();
            Assert.Contains(watcher, counter.Observers);
        }

        /// <summary>
        /// A caller's event provider that keeps its registered observers.
        /// </summary>
        private class Provider : IEventProvider<EventArgs>
        {
            /// <summary>
            /// Records every Register and Unregister call so the test can count them.
            /// </summary>
            public readonly List<IEventObserver<EventArgs>> Registered = new List<IEventObserver<EventArgs>>();

            /// <summary>
            /// These events only satisfy IEventProvider; nothing raises them here.
            /// </summary>
            public event EventHandler<EventArgs> OnAdded;
            public event EventHandler<EventArgs> OnRemoved;
            public event EventHandler<EventArgs> OnChanged;

            public void Register(IEventObserver<EventArgs> observer)
            {
                Registered.Add(observer);
            }

            public void Unregister(IEventObserver<EventArgs> observer)
            {
                Registered.Remove(observer);
            }
        }

        /// <summary>
        /// The handlers are empty because the connector test checks only registration.
        /// </summary>
        private class Observer : IEventObserver<EventArgs>
        {
            public void HandleAddedEvent(object sender, EventArgs objectChanged)
            {
            }

            public void HandleRemovedEvent(object sender, EventArgs objectChanged)
            {
            }

            public void HandleChangedEvent(object sender, EventArgs objectChanged)
            {
            }
        }

        [Fact]
        public void ConnectorRegistersAndUnregistersAtTheProvider()
        {
            var provider = new Provider();
            var observer = new Observer();
            EventConnector<EventArgs>.Register(provider, observer);
            // Exactly one entry, and the same instance, so Register passes the observer on once
            // without wrapping it.
            Assert.Same(observer, Assert.Single(provider.Registered));
            EventConnector<EventArgs>.Unregister(provider, observer);
            Assert.Empty(provider.Registered);
        }
    }
}
