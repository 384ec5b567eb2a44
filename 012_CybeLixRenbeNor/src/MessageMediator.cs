/*
 * Routes events by key: callers register delegates under any object key, and a dispatch with that
 * key invokes them synchronously with the given arguments. All state is one static dictionary that
 * holds, per key, a single multicast delegate combining every listener, so registrations are
 * shared across the whole process. Each key is bound to one exact delegate type, set by its first
 * listener; adding, removing or dispatching with another Act arity or other type arguments is
 * logged to the console and otherwise ignored. A key is dropped from the dictionary when its last
 * listener is removed.
 */
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Collections.Generic;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 消息中介类
    /// </summary>
    public class MessageMediator
    {
        /// <summary>
        /// 根消息和处理方法的容器
        /// </summary>
        private static Dictionary<object, Delegate> messageDelegateDic = new Dictionary<object, Delegate>();


        #region 定义委托
        /// <summary>
        /// These delegate types for zero to five arguments are distinct from System.Action, so an
        /// existing System.Action instance cannot be passed in; they declare no variance, so
        /// Act&lt;string&gt; and Act&lt;object&gt; count as different types on the same key.
        /// </summary>
        public delegate void Act();
        public delegate void Act<T>(T t);
        public delegate void Act<T1, T2>(T1 t1, T2 t2);
        public delegate void Act<T1, T2, T3>(T1 t1, T2 t2, T3 t3);
        public delegate void Act<T1, T2, T3, T4>(T1 t1, T2 t2, T3 t3, T4 t4);
        public delegate void Act<T1, T2, T3, T4, T5>(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5);
        #endregion
        /// <summary>
        /// True means an entry exists; after ordinary add and remove calls that implies at least
        /// one listener, because removing the last one deletes the key.
        /// </summary>
        public static bool ContainsMessageType(object tIMElemType)
        {
            return messageDelegateDic.ContainsKey(tIMElemType);
        }
         
        #region 增加监听器
        public static void AddListener(object messageType, Act act)
        {
            // The first listener for a key creates its entry with a null delegate, so the indexer
            // read below cannot throw KeyNotFoundException; a null key makes ContainsKey throw
            // ArgumentNullException.
            if (!messageDelegateDic.ContainsKey(messageType))
            {
                messageDelegateDic.Add(messageType, null);
            }
            Delegate d = messageDelegateDic[messageType];
            //判断是否是该类型
            if (d != null && d.GetType() != act.GetType())
            {
                // A listener whose delegate type differs from the one already stored is rejected
                // with only a log line, and the stored listeners stay unchanged.
                Console.WriteLine($"尝试为事件类型{messageType}添加不一致的签名的侦听器.当前的监听器有type {d.GetType().Name} 而监听器被添加了type{act.GetType().Name}");
                return;
            }
            // The cast cannot fail because the check above leaves only null or an Act; adding to
            // null yields act itself, and adding a delegate that is already present makes it run
            // twice per dispatch.
            messageDelegateDic[messageType] = (Act)messageDelegateDic[messageType] + act;
        }
        /// <summary>
        /// 增加监听器
        /// </summary>
        /// <param name="messageType"></param>
        /// <param name="act"></param>
        public static void AddListener<T>(object messageType, Act<T> act)
        {
            // Same steps as the parameterless overload, but the stored type must be Act<T> with
            // the very same T: after AddListener<int>(key, a), a call AddListener<long>(key, b) is
            // rejected.
            if (!messageDelegateDic.ContainsKey(messageType))
            {
                messageDelegateDic.Add(messageType, null);
            }
            Delegate d = messageDelegateDic[messageType];
            //判断是否是该类型
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型{messageType}添加不一致的签名的侦听器. 当前的监听器有type{d.GetType().Name}而监听器被添加了type {act.GetType().Name}");
                return;
            }
            // Combining appends act to the end of the invocation list, so listeners run in the
            // order they were added.
            messageDelegateDic[messageType] = (Act<T>)messageDelegateDic[messageType] + act;
        }
        /// <summary>
        /// 增加侦听器
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <param name="type"></param>
        /// <param name="act"></param>
        public static void AddListener<T1, T2>(object type, Act<T1, T2> act)
        {
            // Here both type arguments must match as well: Act<int, string> and Act<string, int>
            // are different types and cannot share a key.
            if (!messageDelegateDic.ContainsKey(type))
            {
                messageDelegateDic.Add(type, null);
            }
            // If act is null and the key is new, the entry keeps a null delegate; if listeners
            // already exist, act.GetType() in the check below throws NullReferenceException.
            Delegate d = messageDelegateDic[type];
            //判断是否是该类型
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型{type}添加不一致的签名的侦听器. 当前的监听器有type{d.GetType().Name}  而监听器被添加了type {act.GetType().Name}");
                return;
            }
            messageDelegateDic[type] = (Act<T1, T2>)messageDelegateDic[type] + act;
        }
        /// <summary>
        /// 增加侦听器
        /// </summary>
        /// <param name="type"></param>
        /// <param name="act"></param>
        public static void AddListener<T1, T2, T3>(object type, Act<T1, T2, T3> act)
        {
            if (!messageDelegateDic.ContainsKey(type))
            {
                messageDelegateDic.Add(type, null);
            }
            Delegate d = messageDelegateDic[type];
            //判断是否是该类型
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型 {type} 添加不一致的签名的侦听器. 当前的监听器有type  {d.GetType().Name}  而监听器被添加了type {act.GetType().Name}");
                return;
            }
            // Three-argument listeners follow the same rule: one exact Act<T1, T2, T3> type per
            // key.
            messageDelegateDic[type] = (Act<T1, T2, T3>)messageDelegateDic[type] + act;
        }
        /// <summary>
        /// 增加侦听器
        /// </summary>
        /// <param name="type"></param>
        /// <param name="act"></param>
        public static void AddListener<T1, T2, T3, T4>(object type, Act<T1, T2, T3, T4> act)
        {
            if (!messageDelegateDic.ContainsKey(type))
            {
                messageDelegateDic.Add(type, null);
            }
            Delegate d = messageDelegateDic[type];
            //判断是否是该类型
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型 {type} 添加不一致的签名的侦听器. 当前的监听器有type  {d.GetType().Name}  而监听器被添加了type {act.GetType().Name}");
                return;
            }
            messageDelegateDic[type] = (Act<T1, T2, T3, T4>)messageDelegateDic[type] + act;
        }
        /// <summary>
        /// 增加侦听器
        /// </summary>
        /// <param name="type"></param>
        /// <param name="act"></param>
        public static void AddListener<T1, T2, T3, T4, T5>(object type, Act<T1, T2, T3, T4, T5> act)
        {
            // Keys are compared with the dictionary's default equality, so two distinct but equal
            // keys, such as equal strings or the same enum value, share one listener chain.
            if (!messageDelegateDic.ContainsKey(type))
            {
                messageDelegateDic.Add(type, null);
            }
            Delegate d = messageDelegateDic[type];
            //判断是否是该类型
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型 {type} 添加不一致的签名的侦听器. 当前的监听器有type  {d.GetType().Name}  而监听器被添加了type {act.GetType().Name}");
                return;
            }
            messageDelegateDic[type] = (Act<T1, T2, T3, T4, T5>)messageDelegateDic[type] + act;
        }

        #endregion

        #region 移除侦听器
        /// <summary>
        /// 移除侦听器
        /// </summary>
        /// <param name="type"></param>
        /// <param name="listenerBeingRemoved"></param>
        public static void RemoveListener(object type, Act listenerBeingRemoved)
        {
            // Removal needs the key to exist, a non-null stored delegate and an identical delegate
            // type; each failed condition is logged and nothing changes.
            if (messageDelegateDic.ContainsKey(type))
            {
                Delegate listenerBeingRemoveT = messageDelegateDic[type];

                // A stored null is reachable only when a null listener was added to a new key.
                if (listenerBeingRemoveT == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                    return;
                }

                //判断类型是否一致
                else if (listenerBeingRemoveT.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{listenerBeingRemoveT.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                    return;
                }
                else
                {
                    //如果是该类型，则移除
                    messageDelegateDic[type] = (Act)messageDelegateDic[type] - listenerBeingRemoved;
                    // Delegate subtraction returns null once the last listener is gone, and the
                    // key is then deleted so ContainsMessageType turns false and later dispatches
                    // find nothing.
                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }
                }

            }
            else
            {
                // Removing from an unknown key, including one already deleted after its last
                // listener went, is only logged.
                Console.WriteLine($"(试图将侦听器删除为 \"{type}\" 但是Messenger并不知道这个事件类型.");
            }
        }
        /// <summary>
        /// 移除侦听器
        /// </summary>
        /// <param name="type"></param>
        /// <param name="listenerBeingRemoved"></param>
        public static void RemoveListener<T>(object type, Act<T> listenerBeingRemoved)
        {
            if (messageDelegateDic.ContainsKey(type))
            {
                // Subtracting a delegate that is not in the chain leaves the chain as it was, with
                // no log line.
                Delegate listenerBeingRemoveT = messageDelegateDic[type];

                if (listenerBeingRemoveT == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                    return;
                }
                //判断类型是否一致
                else if (listenerBeingRemoveT.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{listenerBeingRemoveT.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                    return;
                }
                else
                {

                    //如果是该类型
                    messageDelegateDic[type] = (Act<T>)messageDelegateDic[type] - listenerBeingRemoved;
                    //如果没有侦听器，就直接移除
                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }
                }
            }
            else
            {
                Console.WriteLine($"Attempting to remove listener for type \"{type}\" but Messenger doesn't know about this event type.");
            }
        }
        /// <summary>
        /// 移除侦听器
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <param name="type"></param>
        /// <param name="listenerBeingRemoved"></param>
        public static void RemoveListener<T1, T2>(object type, Act<T1, T2> listenerBeingRemoved)
        {
            if (messageDelegateDic.ContainsKey(type))
            {
                // If the same delegate was added twice, one subtraction removes only its last
                // occurrence, so it still runs once per dispatch.
                Delegate listenerBeingRemoveT = messageDelegateDic[type];

                if (listenerBeingRemoveT == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                    return;
                }
                //判断类型是否一致
                else
                if (listenerBeingRemoveT.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{listenerBeingRemoveT.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                    return;
                }
                else
                {

                    //如果是该类型
                    messageDelegateDic[type] = (Act<T1, T2>)messageDelegateDic[type] - listenerBeingRemoved;
                    //如果没有侦听器，就直接移除
                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }
                }
            }
            else
            {
                Console.WriteLine($"Attempting to remove listener for type \"{type}\" but Messenger doesn't know about this event type.");
            }
        }

        /// <summary>
        /// 移除侦听器
        /// </summary>
        /// <param name="type"></param>
        /// <param name="listenerBeingRemoved"></param>
        public static void RemoveListener<T1, T2, T3>(object type, Act<T1, T2, T3> listenerBeingRemoved)
        {
            if (messageDelegateDic.ContainsKey(type))
            {
                Delegate listenerBeingRemoveT = messageDelegateDic[type];

                if (listenerBeingRemoveT == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                    return;
                }
                //判断类型是否一致
                else
                if (listenerBeingRemoveT.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{listenerBeingRemoveT.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                    return;
                }
                else
                {

                    //如果是该类型
                    messageDelegateDic[type] = (Act<T1, T2, T3>)messageDelegateDic[type] - listenerBeingRemoved;
                    //如果没有侦听器，就直接移除
                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }
                }
            }
            else
            {
                Console.WriteLine($"Attempting to remove listener for type \"{type}\" but Messenger doesn't know about this event type.");
            }
        }
        /// <summary>
        /// 移除侦听器
        /// </summary>
        /// <param name="type"></param>
        /// <param name="listenerBeingRemoved"></param>
        public static void RemoveListener<T1, T2, T3, T4>(object type, Act<T1, T2, T3, T4> listenerBeingRemoved)
        {
            // Delegates compare by target and method, so a new delegate wrapping the same method
            // on the same instance removes the listener, while a separate lambda with the same
            // body is a different method and removes nothing.
            if (messageDelegateDic.ContainsKey(type))
            {
                Delegate listenerBeingRemoveT = messageDelegateDic[type];

                if (listenerBeingRemoveT == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                    return;
                }
                //判断类型是否一致
                else
                if (listenerBeingRemoveT.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{listenerBeingRemoveT.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                    return;
                }
                else
                {
                    //如果是该类型
                    messageDelegateDic[type] = (Act<T1, T2, T3, T4>)messageDelegateDic[type] - listenerBeingRemoved;
                    //如果没有侦听器，就直接移除
                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }
                }
            }
            else
            {
                Console.WriteLine($"Attempting to remove listener for type \"{type}\" but Messenger doesn't know about this event type.");
            }
        }
        /// <summary>
        /// 移除侦听器
        /// </summary>
        /// <param name="type"></param>
        /// <param name="listenerBeingRemoved"></param>
        public static void RemoveListener<T1, T2, T3, T4, T5>(object type, Act<T1, T2, T3, T4, T5> listenerBeingRemoved)
        {
            if (messageDelegateDic.ContainsKey(type))
            {
                Delegate listenerBeingRemoveT = messageDelegateDic[type];

                if (listenerBeingRemoveT == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                    return;
                }
                //判断类型是否一致
                else
                if (listenerBeingRemoveT.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{listenerBeingRemoveT.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                    return;
                }
                else
                {
                    //如果是该类型
                    messageDelegateDic[type] = (Act<T1, T2, T3, T4, T5>)messageDelegateDic[type] - listenerBeingRemoved;
                    //如果没有侦听器，就直接移除
                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }
                }
            }
            else
            {
                Console.WriteLine($"Attempting to remove listener for type \"{type}\" but Messenger doesn't know about this event type.");
            }
        }
        /// <summary>
        /// 移除全部该类型的侦听器
        /// </summary>
        /// <param name="type"></param>
        public static void RemoveAllListener(object type)
        {
            //如果根消息里有这个类型的消息，就将其置空，并且从容器里移除
            if (messageDelegateDic.ContainsKey(type))
            {
                // Drops the whole chain on the key whatever its delegate type, so unlike
                // RemoveListener no signature check applies.
                messageDelegateDic[type] = null;
                messageDelegateDic.Remove(type);
            }
            else
            {
                Console.WriteLine($"试图将侦听器删除为 \"{type}\" 但是Messenger并不知道这个事件类型.");
            }
        }
         
        /// <summary>
        /// 移除全部侦听器
        /// </summary>
        public static void RemoveAllListener()
        {
            // Because the dictionary is static, this clears every key and listener for all callers
            // at once.
            messageDelegateDic?.Clear();
        }
        #endregion
        #region 派发任务
        /// <summary>
        /// 派发任务
        /// </summary>
        /// <param name="type"></param>
        public static void DispathMessage(object type)
        {
            // A key with no entry is skipped silently; a key whose delegate is not exactly Act,
            // for example one holding Act<T> listeners, reaches the log branch instead.
            if (messageDelegateDic.TryGetValue(type, out Delegate message1))
            {
                Act callBack = message1 as Act;
                if (callBack != null)
                {
                    // Listeners run synchronously on the calling thread in registration order; an
                    // exception from one propagates to the caller and the remaining ones do not
                    // run.
                    callBack();
                }
                else
                {
                    Console.WriteLine($"没有这样的事件类型为 {type}");
                }
            }

        }
        /// <summary>
        /// 派发任务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type"></param>
        /// <param name="param1"></param>
        public static void DispathMessage<T>(object type, T param1)
        {
            // T is usually inferred from the static type of param1: DispathMessage(key, "hi")
            // looks for Act<string>, so listeners registered as Act<object> are not found and the
            // mismatch is logged.
            if (messageDelegateDic.TryGetValue(type, out Delegate message1))
            {
                // callBack holds the delegate as it was fetched; since delegates are immutable,
                // listeners added or removed by a running listener only affect later dispatches.
                Act<T> callBack = message1 as Act<T>;
                if (callBack != null)
                {
                    callBack?.Invoke(param1);
                }
                else
                {
                    Console.WriteLine($"没有这样的事件类型为 {type}");
                }
            }

        }
        /// <summary>
        /// 派发任务
        /// </summary>
        /// <param name="type"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        public static void DispathMessage<T1, T2>(object type, T1 param1, T2 param2)
        {
            // Passing a bare null argument requires explicit type arguments, since nothing can be
            // inferred from it.
            if (messageDelegateDic.TryGetValue(type, out Delegate message1))
            {
                Act<T1, T2> callBack = message1 as Act<T1, T2>;
                if (callBack != null)
                {
                    callBack?.Invoke(param1, param2);
                }
                else
                {
                    Console.WriteLine($"没有这样的事件类型为 {type}");
                }
            }

        }


        /// <summary>
        /// 派发任务
        /// </summary>
        /// <param name="type"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <param name="param3"></param>
        public static void DispathMessage<T1, T2, T3>(object type, T1 param1, T2 param2, T3 param3)
        {
            // A dispatch with fewer or more arguments than the registered listeners take matches
            // nothing here and only logs.
            if (messageDelegateDic.TryGetValue(type, out Delegate message1))
            {
                Act<T1, T2, T3> callBack = message1 as Act<T1, T2, T3>;
                if (callBack != null)
                {
                    callBack?.Invoke(param1, param2, param3);
                }
                else
                {
                    Console.WriteLine($"没有这样的事件类型为 {type}");
                }
            }

        }

        /// <summary>
        /// 派发任务
        /// </summary>
        /// <param name="type"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <param name="param3"></param>
        /// <param name="param4"></param>
        public static void DispathMessage<T1, T2, T3, T4>(object type, T1 param1, T2 param2, T3 param3, T4 param4)
        {
            if (messageDelegateDic.TryGetValue(type, out Delegate message1))
            {
                Act<T1, T2, T3, T4> callBack = message1 as Act<T1, T2, T3, T4>;
                if (callBack != null)
                {
                    callBack?.Invoke(param1, param2, param3, param4);
                }
                else
                {
                    Console.WriteLine($"没有这样的事件类型为 {type}");
                }
            }

        }
        /// <summary>
        /// 派发任务
        /// </summary>
        /// <param name="type"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <param name="param3"></param>
        /// <param name="param4"></param>
        /// <param name="param5"></param>
        public static void DispathMessage<T1, T2, T3, T4, T5>(object type, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5)
        {
            // Every overload resolves the delegate with an as-cast, which yields null rather than
            // throwing on a type mismatch, so a wrong signature never reaches a listener.
            if (messageDelegateDic.TryGetValue(type, out Delegate message1))
            {
                Act<T1, T2, T3, T4, T5> callBack = message1 as Act<T1, T2, T3, T4, T5>;
                if (callBack != null)
                {
                    callBack?.Invoke(param1, param2, param3, param4, param5);
                }
                else
                {
                    Console.WriteLine($"没有这样的事件类型为 {type}");
                }
            }

        } 
        #endregion
    }
}
