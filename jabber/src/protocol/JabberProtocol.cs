/*
 * Sets up the typed XML model of the protocol: Element gives subclasses accessors that map
 * properties to child text, attributes and child elements, and ElementDocument builds those
 * subclasses instead of plain elements. ElementDocument's static table maps a namespace and local
 * name to a factory, and its CreateElement override consults it for every element made, including
 * ones created while parsing input. URI holds the namespace strings that the table keys and other
 * code use.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using jabber;

namespace jabber.protocol
{
	/// <summary>
	/// A reference object passed to every ProtocolHandler2, so a handler that sets handled is seen
	/// by the caller after the handler returns.
	/// </summary>
	public class HandledParam
	{
		public bool handled = false;
	}

	public delegate void ProtocolHandler2(object sender, XmlElement rp, HandledParam handled);

    public delegate void ProtocolHandler(object sender, XmlElement rp);

    /// <summary>
    /// Base of the typed elements: helpers for child-element text and attributes.
    /// </summary>
    public class Element : XmlElement
    {
        /// <summary>
        /// The empty prefix places the element in ns as its default namespace.
        /// </summary>
        public Element(string localName, string ns, XmlDocument doc)
            : base("", localName, ns, doc)
        {
        }

        protected string GetElem(string name)
        {
            // Looks up only the first child with this name in the element's own namespace; returns
            // null when there is none, and "" for an empty child.
            XmlElement e = this[name, NamespaceURI];
            return e == null ? null : e.InnerText;
        }

        protected void SetElem(string name, string value)
        {
            // Only the first matching child is replaced; the new child is appended last, so its
            // position among siblings can change. A null value just removes it.
            XmlElement e = this[name, NamespaceURI];
            if (e != null)
                RemoveChild(e);
            if (value == null)
                return;
            e = OwnerDocument.CreateElement(name, NamespaceURI);
            e.InnerText = value;
            AppendChild(e);
        }

        protected string GetAttr(string name)
        {
            // Distinguishes a missing attribute (null) from an empty one (""), which GetAttribute
            // alone would not.
            return HasAttribute(name) ? GetAttribute(name) : null;
        }

        protected void SetAttr(string name, string value)
        {
            // Null removes the attribute, so GetAttr then returns null again.
            if (value == null)
                RemoveAttribute(name);
            else
                SetAttribute(name, value);
        }

        protected T GetEnum<T>(string name, T empty) where T : struct
        {
            T val;
            // A missing attribute reads as "", which fails to parse and gives empty; the match is
            // case-sensitive, so "Chat" does not match a member named chat.
            return Enum.TryParse(GetAttribute(name), out val) ? val : empty;
        }

        protected void SetChild(string name, string ns, XmlElement value)
        {
            // Replaces the first child with this name and namespace; a null value only removes it.
            XmlElement e = this[name, ns];
            if (e != null)
                RemoveChild(e);
            if (value != null)
                AppendChild(value);
        }
    }

    /// <summary>
    /// The document of a stream: every element that it creates, by parsing too, is of the typed
    /// class registered for its name and namespace.
    /// </summary>
    public class ElementDocument : XmlDocument
    {
        /// <summary>
        /// Keys are the namespace and local name joined by a space, for example "jabber:client
        /// message".
        /// </summary>
        static readonly Dictionary<string, Func<XmlDocument, XmlElement>> types = new Dictionary<string, Func<XmlDocument, XmlElement>>();

        static void Add(string ns, string name, Func<XmlDocument, XmlElement> create)
        {
            // A second registration for the same key replaces the first.
            types[ns + " " + name] = create;
        }

        static ElementDocument()
        {
            Add(URI.CLIENT, "message", d => new client.Message(d));
            Add(URI.CLIENT, "presence", d => new client.Presence(d));
            // Any type attribute the IQ constructor sets is removed, so an iq parsed from input
            // carries only the type the input gives.
            Add(URI.CLIENT, "iq", d => { XmlElement iq = new client.IQ(d); iq.RemoveAttribute("type"); return iq; });
            Add(URI.VERSION, "query", d => new iq.Version(d));
            Add(URI.TIME, "query", d => new iq.Time(d));
            Add(URI.LAST, "query", d => new iq.Last(d));
            Add(URI.REGISTER, "query", d => new iq.Register(d));
            Add(URI.ROSTER, "query", d => new iq.Roster(d));
            Add(URI.ROSTER, "item", d => new iq.Item(d));
            Add(URI.VCARD, "vCard", d => new iq.VCard(d));
            Add(URI.VCARD, "PHOTO", d => new iq.VCard.VPhoto(d));
            Add(URI.XDATA, "x", d => new x.Data(d));
            Add(URI.XDATA, "field", d => new x.Field(d));
            Add(URI.XDATA, "option", d => new x.Option(d));
        }

        public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            Func<XmlDocument, XmlElement> create;
            // Prefixed elements and unregistered names fall through to plain XmlElement, so only
            // unprefixed names in the table become typed classes.
            if (string.IsNullOrEmpty(prefix) && types.TryGetValue(namespaceURI + " " + localName, out create))
                return create(this);
            return base.CreateElement(prefix, localName, namespaceURI);
        }
    }

    public static class URI
    {
        public const string CLIENT = "jabber:client";
        public const string STREAM = "http://etherx.jabber.org/streams";
        public const string TLS = "urn:ietf:params:xml:ns:xmpp-tls";
        public const string SASL = "urn:ietf:params:xml:ns:xmpp-sasl";
        public const string BIND = "urn:ietf:params:xml:ns:xmpp-bind";
        public const string SESSION = "urn:ietf:params:xml:ns:xmpp-session";
        public const string VERSION = "jabber:iq:version";
        public const string TIME = "jabber:iq:time";
        public const string LAST = "jabber:iq:last";
        public const string REGISTER = "jabber:iq:register";
        public const string ROSTER = "jabber:iq:roster";
        public const string VCARD = "vcard-temp";
        public const string XDATA = "jabber:x:data";
        public const string MUC = "http://jabber.org/protocol/muc";
        public const string MUC_USER = "http://jabber.org/protocol/muc#user";
        public const string MUC_OWNER = "http://jabber.org/protocol/muc#owner";
        public const string CORRECT = "urn:xmpp:message-correct:0";
    }
}
