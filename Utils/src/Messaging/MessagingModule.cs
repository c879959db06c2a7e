using Autofac;
using Autofac.Core;

namespace Utils.Messaging
{
    /// <summary>
    /// Joins every component the container builds to one messenger: its SendMessage event sends
    /// there, and its HandleMessage methods receive from there.
    /// </summary>
    public class MessagingModule : Module
    {
        private readonly Messenger _messenger = new Messenger();

        protected override void AttachToComponentRegistration(IComponentRegistry componentRegistry, IComponentRegistration registration)
        {
            registration.Activating += (s, e) =>
            {
                var sendMessage = e.Instance.GetType().GetEvent("SendMessage");
                if (sendMessage != null && sendMessage.EventHandlerType == typeof(MessageEventHandler))
                    sendMessage.AddEventHandler(e.Instance, new MessageEventHandler(_messenger.Send));
                _messenger.AddReceiver(e.Instance);
            };
        }
    }
}
