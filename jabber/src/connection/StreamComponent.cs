/*
 * Lets a component attach to one StanzaStream and react to what it receives, to authentication and
 * to the end of the connection, through virtual hooks that subclasses override. Setting Stream
 * moves all four subscriptions from the old stream to the new one. Stream errors are routed into
 * the same Disconnected hook as a normal disconnect, so subclasses handle one end path.
 * PubSubManager only adds a container constructor.
 */
using System.ComponentModel;
using System.Xml;
using jabber.protocol;

namespace jabber.connection
{
    /// <summary>
    /// A component bound to a client through Stream, seeing its stanzas first.
    /// </summary>
    public class StreamComponent : Component
    {
        StanzaStream stream;

        public StreamComponent(IContainer container)
        {
            // Adding itself to the container makes the container's disposal dispose this component
            // too.
            container.Add(this);
        }

        public JID OverrideFrom { get; set; }

        public virtual StanzaStream Stream
        {
            get { return stream; }
            set
            {
                // Unsubscribing before reassigning keeps the component on at most one stream;
                // assigning the same stream again unsubscribes and resubscribes, so handlers are
                // never doubled.
                if (stream != null)
                {
                    stream.OnProtocol -= Received;
                    stream.OnAuthenticate -= Authenticated;
                    stream.OnDisconnect -= Disconnected;
                    stream.OnError -= Failed;
                }
                stream = value;
                if (stream != null)
                {
                    stream.OnProtocol += Received;
                    stream.OnAuthenticate += Authenticated;
                    stream.OnDisconnect += Disconnected;
                    stream.OnError += Failed;
                }
            }
        }

        protected virtual void Received(object sender, XmlElement rp, HandledParam handled)
        {
        }

        protected virtual void Authenticated(object sender)
        {
        }

        /// <summary>
        /// The stream has ended, cleanly or by an error.
        /// </summary>
        protected virtual void Disconnected(object sender)
        {
        }

        void Failed(object sender, System.Exception ex)
        {
            // Passes the sender but drops the exception, so an override of Disconnected cannot
            // tell an error from a clean close.
            Disconnected(sender);
        }
    }

    public class PubSubManager : StreamComponent
    {
        public PubSubManager(IContainer container) : base(container) { }
    }
}
