/*
 * Routes messages through a static registry that is shared by the whole process and keyed by each
 * message's exact runtime type. Callers register typed handlers as mutators, ordinary listeners or
 * persistent listeners. Each handler is wrapped in an untyped delegate that also receives the
 * dispatch filter, and a lookup from the caller's delegate to its wrapper lets that same delegate
 * be removed later. Dispatch calls mutators first, then ordinary listeners, then persistent ones,
 * so a mutator can change a message before any listener reads it. ResetAllListeners clears only
 * the ordinary listeners.
 */
using System;
using System.Collections.Generic;

namespace SollaVik
{
    public class Messenger
    {
        /// <summary>
        /// Handler lists per exact message type. The non-persistent set is the one
        /// ResetAllListeners clears, and the persistent set survives it.
        /// </summary>
        private static Dictionary<Type, List<MessageDelegate>> delegatesNonPersistent = new Dictionary<Type, List<MessageDelegate>>();
        private static Dictionary<Type, List<MessageDelegate>> delegatesPersistent = new Dictionary<Type, List<MessageDelegate>>();
        /// <summary>
        /// These map each caller's typed delegate to the wrapper stored in the lists. The wrapper
        /// is a new object the caller never sees, so removal has to find it through this map.
        /// </summary>
        private static Dictionary<Delegate, MessageDelegate> delegateNonPersistentLookup = new Dictionary<Delegate, MessageDelegate>();
        private static Dictionary<Delegate, MessageDelegate> delegatePersistentLookup = new Dictionary<Delegate, MessageDelegate>();

        /// <summary>
        /// Mutators run before every listener on Dispatch.
        /// </summary>
        private static Dictionary<Type, List<MessageDelegate>> delegateMutator = new Dictionary<Type, List<MessageDelegate>>();
        private static Dictionary<Delegate, MessageDelegate> delegateMutatorLookup = new Dictionary<Delegate, MessageDelegate>();


        public delegate void MessageDelegate<T>(T msg) where T : iMessage;
        /// <summary>
        /// Untyped form stored in the lists. The second argument is the filter object passed to
        /// Dispatch.
        /// </summary>
        private delegate void MessageDelegate(iMessage msg, object filter);

        /// <summary>
        /// Unlike AddListener, a second registration of the same delegate is not ignored:
        /// Dictionary.Add throws for the duplicate key.
        /// </summary>
        public static void AddMutator<T>(MessageDelegate<T> del) where T : iMessage
        {
            List<MessageDelegate> list;

            if (!delegateMutator.TryGetValue(typeof(T), out list))
            {
                list = new List<MessageDelegate>();
                delegateMutator[typeof(T)] = list;
            }

            // The filter argument is discarded, so a mutator runs for every dispatch of T,
            // whatever filter is given.
            MessageDelegate newDelegate = (iMessage msg, object filter) =>
            {
                del((T)msg);
            };

            list.Add(newDelegate);
            delegateMutatorLookup.Add(del, newDelegate);
        }

        public static void RemoveMutator<T>(MessageDelegate<T> del) where T : iMessage
        {
            MessageDelegate mutDel;
            // A delegate that was never added changes nothing.
            if (delegateMutatorLookup.TryGetValue(del, out mutDel))
            {
                List<MessageDelegate> list;

                if (delegateMutator.TryGetValue(typeof(T), out list))
                {
                    list.Remove(mutDel);
                }
            }

            delegateMutatorLookup.Remove(del);
        }

        public static void AddListener<T>(MessageDelegate<T> del, object filter = null, Func<bool> condition = null) where T : iMessage
        {
            // Registering an already registered delegate is a no-op, so the first filter and
            // condition stay in force.
            if (delegateNonPersistentLookup.ContainsKey(del)) return;

            MessageDelegate newDelegate;

            // Each combination of filter and condition gets its own wrapper, so a dispatch runs
            // only the checks that apply. The condition is evaluated at dispatch time, not at
            // registration.
            if (filter == null)
            {
                if (condition == null)
                {
                    newDelegate = (iMessage msg, object fltr) =>
                    {
                        del((T)msg);
                    };
                }
                else
                {
                    newDelegate = (iMessage msg, object fltr) =>
                    {
                        if (condition())
                            del((T)msg);
                    };
                }
            }
            else if (condition == null)
            {
                newDelegate = (iMessage msg, object fltr) =>
                {
                    // This is a reference comparison on object. With filter objA, the handler runs
                    // only when Dispatch passes that same instance, and a Dispatch with no filter
                    // skips it. Unfiltered listeners run for any filter.
                    if (filter == fltr)
                        del((T)msg);
                };
            }
            else
            {
                newDelegate = (iMessage msg, object fltr) =>
                {
                    if (filter == fltr && condition())
                        del((T)msg);
                };
            }

            delegateNonPersistentLookup[del] = newDelegate;

            List<MessageDelegate> list;

            // A type's list is created by the first registration for that type.
            if (delegatesNonPersistent.TryGetValue(typeof(T), out list))
            {
                list.Add(newDelegate);
            }
            else
            {
                delegatesNonPersistent[typeof(T)] = new List<MessageDelegate>() {newDelegate};
            }
        }

        /// <summary>
        /// Follows the same wrapping and duplicate rules as AddListener, but stores the wrapper in
        /// the set that ResetAllListeners leaves alone.
        /// </summary>
        public static void AddPersistentListener<T>(MessageDelegate<T> del, object filter = null, Func<bool> condition = null) where T : iMessage
        {
            if (delegatePersistentLookup.ContainsKey(del)) return;

            MessageDelegate newDelegate;

            if (filter == null)
            {
                if (condition == null)
                {
                    newDelegate = (iMessage msg, object fltr) =>
                    {
                        del((T)msg);
                    };
                }
                else
                {
                    newDelegate = (iMessage msg, object fltr) =>
                    {
                        if (condition())
                            del((T)msg);
                    };
                }
            }
            else if (condition == null)
            {
                newDelegate = (iMessage msg, object fltr) =>
                {
                    if (filter == fltr)
                        del((T)msg);
                };
            }
            else
            {
                newDelegate = (iMessage msg, object fltr) =>
                {
                    if (filter == fltr && condition())
                        del((T)msg);
                };
            }

            delegatePersistentLookup[del] = newDelegate;

            List<MessageDelegate> list;

            if (delegatesPersistent.TryGetValue(typeof(T), out list))
            {
                list.Add(newDelegate);
            }
            else
            {
                delegatesPersistent[typeof(T)] = new List<MessageDelegate>() {newDelegate};
            }
        }

        /// <summary>
        /// Mutators and persistent listeners stay registered.
        /// </summary>
        public static void ResetAllListeners()
        {
            //Messenger: Clear Messages
            UnityEngine.Debug.Log("Messenger: Clear Messages");
            delegatesNonPersistent.Clear();
            delegateNonPersistentLookup.Clear();
        }

        /// <summary>
        /// Removes the delegate from both listener sets, so callers need not know which set it was
        /// added to. An unknown delegate is ignored.
        /// </summary>
        public static void RemoveListener<T>(MessageDelegate<T> del) where T : iMessage
        {
            // remove NonPersistent
            MessageDelegate messageDelegate;
            if (delegateNonPersistentLookup.TryGetValue(del, out messageDelegate))
            {
                List<MessageDelegate> list;

                if (delegatesNonPersistent.TryGetValue(typeof(T), out list))
                {
                    list.Remove(messageDelegate);
                }

                delegateNonPersistentLookup.Remove(del);
            }

            if (delegatePersistentLookup.TryGetValue(del, out messageDelegate))
            {
                List<MessageDelegate> list;

                if (delegatesPersistent.TryGetValue(typeof(T), out list))
                {
                    list.Remove(messageDelegate);
                }

                delegatePersistentLookup.Remove(del);
            }
        }

        /// <summary>
        /// A null msg throws at GetType. Lookup uses the exact runtime type, so a handler added for
        /// a base type or interface does not receive derived messages. The cast inside each wrapper
        /// relies on this exact match.
        /// </summary>
        public static void Dispatch(iMessage msg, object filter = null)
        {
            List<MessageDelegate> list;

            // Mutating
            if (delegateMutator.TryGetValue(msg.GetType(), out list))
            {
                // Handlers run newest first. Walking down from the end means a handler that
                // removes itself does not cause a remaining entry to be skipped. Handlers added
                // during the loop are appended past the starting index, so they wait for the next
                // dispatch.
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    list[i](msg, filter);
                }
            }

            // Non Persistent
            if (delegatesNonPersistent.TryGetValue(msg.GetType(), out list))
            {
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    // Only ordinary listeners are guarded here. A failing listener is logged and
                    // the rest still run, whereas an exception from a mutator or persistent
                    // listener propagates out of Dispatch and stops the remaining calls.
                    try
                    {
                        list[i](msg, filter);
                    }
                    catch(Exception ex)
                    {
                        D.LogError(ex, null);
                    }
                }
            }

            // Persistent
            if (delegatesPersistent.TryGetValue(msg.GetType(), out list))
            {
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    list[i](msg, filter);
                }
            }
        }
    }
}
