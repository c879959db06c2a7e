using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Utils.Messaging
{
    /// <summary>
    /// Hands each message to every live receiver with a public HandleMessage(T) that accepts it.
    /// Receivers are held weakly, so registering keeps nothing alive.
    /// </summary>
    public class Messenger
    {
        private readonly List<WeakReference<object>> _receivers = new List<WeakReference<object>>();

        public void AddReceiver(object receiver)
        {
            if (!GetHandlers(receiver.GetType()).Any())
                return;
            lock (_receivers)
            {
                _receivers.RemoveAll(it => it.Target == null);
                _receivers.Add(new WeakReference<object>(receiver));
            }
        }

        public void Send(object message)
        {
            List<object> receivers;
            lock (_receivers)
                receivers = _receivers.Select(it => it.Target).Where(it => it != null).ToList();

            foreach (var receiver in receivers)
            {
                foreach (var handler in GetHandlers(receiver.GetType()).Where(it => it.GetParameters()[0].ParameterType.IsInstanceOfType(message)))
                {
                    try
                    {
                        handler.Invoke(receiver, new[] { message });
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
        }

        private static IEnumerable<MethodInfo> GetHandlers(System.Type type)
        {
            return type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(it => it.Name == "HandleMessage" && it.GetParameters().Length == 1);
        }
    }
}
