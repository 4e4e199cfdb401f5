/*
 * Wraps the three top-level client stanzas (message, presence and iq) as XML elements in the
 * client namespace. Every property reads or writes an attribute or a child element directly, so
 * the XML itself is the only state. Packet holds the to, from and id attributes that all three
 * share. Message and Presence never write their default type and give GetEnum that same default
 * for reading. IQ always writes its type and starts as get, and GetResponse builds a reply by
 * copying the addressing and the query into another document.
 */
using System.Xml;
using jabber;

namespace jabber.protocol.client
{
    public enum MessageType { normal, error, chat, groupchat, headline }
    public enum PresenceType { available, unavailable, subscribe, subscribed, unsubscribe, unsubscribed, probe, error }
    public enum IQType { get, set, result, error }

    /// <summary>
    /// A top-level stanza of the jabber:client namespace.
    /// </summary>
    public class Packet : Element
    {
        /// <summary>
        /// The element is named by the caller, and its namespace is always URI.CLIENT.
        /// </summary>
        public Packet(string name, XmlDocument doc)
            : base(name, URI.CLIENT, doc)
        {
        }

        public JID To
        {
            get { return GetAttr("to"); }
            set { SetAttr("to", value); }
        }

        public JID From
        {
            get { return GetAttr("from"); }
            set { SetAttr("from", value); }
        }

        /// <summary>
        /// GetResponse copies this value into the reply, so the asker can match the answer to its
        /// request.
        /// </summary>
        public string ID
        {
            get { return GetAttr("id"); }
            set { SetAttr("id", value); }
        }
    }

    public class Message : Packet
    {
        public Message(XmlDocument doc)
            : base("message", doc)
        {
        }

        public MessageType Type
        {
            get { return GetEnum("type", MessageType.normal); }
            // Normal is written as null rather than "normal", so that value never appears as a
            // type attribute. Reading falls back to normal through the default passed to GetEnum.
            set { SetAttr("type", value == MessageType.normal ? null : value.ToString()); }
        }

        public string Body
        {
            get { return GetElem("body"); }
            set { SetElem("body", value); }
        }

        public string Subject
        {
            get { return GetElem("subject"); }
            set { SetElem("subject", value); }
        }

        public string Thread
        {
            get { return GetElem("thread"); }
            set { SetElem("thread", value); }
        }
    }

    public class Presence : Packet
    {
        public Presence(XmlDocument doc)
            : base("presence", doc)
        {
        }

        public PresenceType Type
        {
            get { return GetEnum("type", PresenceType.available); }
            // This works like Message.Type, with available as the default that is never written.
            set { SetAttr("type", value == PresenceType.available ? null : value.ToString()); }
        }

        public string Show
        {
            get { return GetElem("show"); }
            set { SetElem("show", value); }
        }

        public string Status
        {
            get { return GetElem("status"); }
            set { SetElem("status", value); }
        }

        /// <summary>
        /// Priority is kept as plain text, and nothing here checks that it is a number.
        /// </summary>
        public string Priority
        {
            get { return GetElem("priority"); }
            set { SetElem("priority", value); }
        }
    }

    public class IQ : Packet
    {
        public IQ(XmlDocument doc)
            : base("iq", doc)
        {
            // Every new IQ carries an explicit type attribute from the start, unlike Message and
            // Presence.
            Type = IQType.get;
        }

        public IQType Type
        {
            get { return GetEnum("type", IQType.get); }
            // This calls XmlElement.SetAttribute directly, so every value is written, get
            // included, as the lowercase enum name. For example, IQType.result is written as
            // "result".
            set { SetAttribute("type", value.ToString()); }
        }

        /// <summary>
        /// The first child element that is not an error.
        /// </summary>
        public XmlElement Query
        {
            get
            {
                // Children are scanned in document order, and text nodes and error elements are
                // skipped whatever their namespace. For <iq><error/><query/></iq> the result is
                // the query element. Null comes back when no other element exists.
                foreach (XmlNode n in ChildNodes)
                    if (n is XmlElement && n.LocalName != "error")
                        return (XmlElement)n;
                return null;
            }
        }

        /// <summary>
        /// A result to the sender with the same id, holding a copy of the query to fill in.
        /// </summary>
        public IQ GetResponse(XmlDocument doc)
        {
            // The reply is built in the caller's document, which can belong to a different client
            // than the request. The constructor makes it a get, and the type is changed to result
            // below.
            IQ resp = new IQ(doc);
            // The reply is addressed back to the sender of the request and reuses its id.
            resp.To = From;
            resp.ID = ID;
            resp.Type = IQType.result;
            // ImportNode makes a deep copy in doc, because a node from another XmlDocument cannot
            // be appended directly. The request keeps its own query untouched.
            if (Query != null)
                resp.AppendChild(doc.ImportNode(Query, true));
            return resp;
        }
    }
}
