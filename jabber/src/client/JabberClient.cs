/*
 * Drives an XMPP client session over the base stream. Each stream features element picks the next
 * step: STARTTLS first when allowed, then SASL PLAIN, then resource binding and an optional
 * session, after which the client counts as authenticated and sends its available presence. TLS
 * proceed and SASL success both restart the stream on the same connection, so the server sends its
 * features again at each stage. Stanzas that no protocol listener handles reach OnMessage or OnIQ.
 * Registration is two IQ round trips through the Tracker, chained by callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using jabber.connection;
using jabber.connection.sasl;
using jabber.protocol;
using jabber.protocol.iq;
using jabber.protocol.client;
using jabber.client;

namespace jabber.client
{
	public delegate void MessageHandler2(object sender, Message msg, HandledParam handled);
    public delegate void IQHandler(object sender, IQ iq);
    public delegate bool RegisterInfoHandler(object sender, Register r);

    /// <summary>
    /// An XMPP client: STARTTLS, SASL PLAIN, resource binding and session, in-band registration.
    /// </summary>
    public class JabberClient : StanzaStream
    {
        /// <summary>
        /// Holds values about the connection for readers of the indexer. The only key set in this
        /// class is the remote certificate, and it is removed again on disconnect.
        /// </summary>
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        int priority;

        public JabberClient(IContainer container)
        {
            container.Add(this);
        }

        public string User { get; set; }
        public string Server { get; set; }
        public string Password { get; set; }
        public string Resource { get; set; }
        /// <summary>Sent with the login's presence, and at once while authenticated.</summary>
        public int Priority
        {
            get { return priority; }
            // Sends an available presence with the new priority at once, so the server sees the
            // change without a new login. Before authentication the value just waits for LoggedIn.
            set { priority = value; if (IsAuthenticated) Presence(PresenceType.available, null, null, value); }
        }
        /// <summary>The host to connect to; empty means Server.</summary>
        public string NetworkHost { get; set; }
        public bool AutoStartTLS { get; set; }
        /// <summary>Only kept: the server packaged here offers no compression.</summary>
        public bool AutoStartCompression { get; set; }
        public X509Certificate LocalCertificate { get; set; }
        public bool SSLon { get; private set; }

        /// <summary>
        /// A missing key reads as null instead of throwing.
        /// </summary>
        public object this[string key]
        {
            get { object o; return properties.TryGetValue(key, out o) ? o : null; }
        }

        public event MessageHandler2 OnMessage;
        public event IQHandler OnIQ;
        public event ProtocolHandler OnAuthError;
        public event ProtocolHandler OnStreamError;
        public event IQHandler OnRegistered;
        public event RegisterInfoHandler OnRegisterInfo;
        /// <summary>Asked when the server's certificate has policy errors; with no handler it is refused.</summary>
        public event RemoteCertificateValidationCallback OnInvalidCertificate;

        /// <summary>
        /// NetworkHost lets the TCP connection go to another machine, while Server stays the domain
        /// named in the stream header and in the TLS handshake.
        /// </summary>
        protected override string Host { get { return string.IsNullOrEmpty(NetworkHost) ? Server : NetworkHost; } }
        protected override string Domain { get { return Server; } }

        /// <summary>
        /// Authenticates on the open stream, or connects when there is none.
        /// </summary>
        public void Login()
        {
            // On a fresh client this only starts the connection thread. Authentication follows
            // when Received sees SASL mechanisms in the features and calls back here with the
            // stream open.
            if (!Connected)
                Connect();
            else
                Write(PlainProcessor.Auth(Document, User, Password));
        }

        public void Presence(PresenceType t, string status, string show, int priority)
        {
            Presence p = new Presence(Document);
            p.Type = t;
            p.Status = status;
            p.Show = show;
            // The priority goes on the wire as decimal text; PresenceManager reads it back with
            // int.TryParse.
            p.Priority = priority.ToString();
            Write(p);
        }

        /// <summary>
        /// Asks the server's registration form, hands it to OnRegisterInfo, fills in the JID's user
        /// and Password, submits it and raises OnRegistered with the answer.
        /// </summary>
        public void Register(JID jid)
        {
            IQ iq = new IQ(Document);
            iq.AppendChild(new Register(Document));
            // The JID travels as the callback state, so that GotRegisterForm can take its user
            // part.
            Tracker.BeginIQ(iq, GotRegisterForm, jid);
        }

        void GotRegisterForm(object sender, IQ iq, object state)
        {
            Register r = iq.Query as Register;
            // An error answer, or one with no registration query, ends the exchange: OnRegistered
            // receives that IQ itself.
            if (iq.Type != IQType.result || r == null)
            {
                if (OnRegistered != null)
                    OnRegistered(this, iq);
                return;
            }
            // A handler that returns false cancels registration with nothing sent. With no
            // handler, the form is submitted as it is.
            if (OnRegisterInfo != null && !OnRegisterInfo(this, r))
                return;
            IQ set = new IQ(Document);
            set.Type = IQType.set;
            set.To = iq.From;
            // The query element is moved out of the answer into the new set IQ, so the server's
            // own form is reused instead of a new one being built.
            iq.RemoveChild(r);
            set.AppendChild(r);
            r.Username = ((JID)state).User;
            r.Password = Password;
            // When a data form came with the query, it is switched to submit and its username and
            // password fields are filled too, so both the plain fields and the form carry the
            // credentials.
            if (r.Form != null)
            {
                r.Form.Type = "submit";
                foreach (jabber.protocol.x.Field f in r.Form.GetFields())
                    if (f.Var == "username")
                        f.Val = r.Username;
                    else if (f.Var == "password")
                        f.Val = Password;
            }
            // The second answer, whether result or error, goes to OnRegistered unchecked.
            Tracker.BeginIQ(set, delegate(object s, IQ res, object o) { if (OnRegistered != null) OnRegistered(this, res); }, null);
        }

        protected override void Received(XmlElement elem)
        {
            string ns = elem.NamespaceURI;
            // Features drive the login in a fixed order: STARTTLS when it is offered, wanted and
            // not yet on; otherwise SASL mechanisms; otherwise bind. For example, a first features
            // element with both starttls and mechanisms, and AutoStartTLS true, produces starttls,
            // and the features that follow TLS lead to Login.
            if (ns == URI.STREAM && elem.LocalName == "features")
            {
                if (elem["starttls", URI.TLS] != null && AutoStartTLS && !SSLon)
                    Write("<starttls xmlns='" + URI.TLS + "'/>");
                else if (elem["mechanisms", URI.SASL] != null)
                    Login();
                else if (elem["bind", URI.BIND] != null)
                    Bind(elem["session", URI.SESSION] != null);
            }
            else if (ns == URI.STREAM && elem.LocalName == "error")
                Raise(() => { if (OnStreamError != null) OnStreamError(this, elem); });
            else if (ns == URI.TLS && elem.LocalName == "proceed")
                StartTLS();
            else if (ns == URI.TLS)
                throw new AuthenticationException("STARTTLS refused");
            else if (ns == URI.SASL && elem.LocalName == "success")
                StartStream();
            else if (ns == URI.SASL)
                Raise(() => { if (OnAuthError != null) OnAuthError(this, elem); });
            else
                base.Received(elem);
        }

        void StartTLS()
        {
            // Wraps the raw network stream. The handshake runs on the read thread and blocks it
            // until done. Replacing netStream makes every later Write go through TLS.
            SslStream ssl = new SslStream(netStream, false, CheckCertificate);
            X509CertificateCollection local = new X509CertificateCollection();
            if (LocalCertificate != null)
                local.Add(LocalCertificate);
            // The name checked is Server, not NetworkHost, so the certificate must match the XMPP
            // domain. Only TLS 1.2 is offered.
            ssl.AuthenticateAsClient(Server, local, SslProtocols.Tls12, false);
            netStream = ssl;
            SSLon = true;
            properties["certificate.remote"] = ssl.RemoteCertificate;
            // A new stream header must follow the handshake; StartStream also replaces the reader
            // with one over the TLS stream.
            StartStream();
        }

        bool CheckCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
                return true;
            bool accept = false;
            RemoteCertificateValidationCallback ask = OnInvalidCertificate;
            // The handler runs through Raise, so it runs on the UI thread when InvokeControl is
            // set, while the read thread waits for the verdict. With no handler, or a false
            // answer, the handshake fails.
            if (ask != null)
                Raise(() => accept = ask(this, cert, chain, errors));
            return accept;
        }

        void Bind(bool session)
        {
            IQ iq = new IQ(Document);
            iq.Type = IQType.set;
            XmlElement bind = (XmlElement)iq.AppendChild(Document.CreateElement("bind", URI.BIND));
            // With no Resource the server picks one. Either way, the full JID it returns is read
            // below.
            if (!string.IsNullOrEmpty(Resource))
                bind.AppendChild(Document.CreateElement("resource", URI.BIND)).InnerText = Resource;
            Tracker.BeginIQ(iq, delegate(object s, IQ res, object o)
            {
                // Only a result's bind/jid child is accepted. Anything else goes to OnAuthError
                // and stops, leaving the client unauthenticated.
                XmlElement jid = res.Type == IQType.result ? res["bind", URI.BIND]["jid", URI.BIND] : null;
                if (jid == null)
                {
                    if (OnAuthError != null)
                        OnAuthError(this, res);
                    return;
                }
                // The server's JID, including its chosen resource, becomes the stream's JID
                // through the implicit string conversion.
                JID = jid.InnerText;
                if (!session)
                {
                    LoggedIn();
                    return;
                }
                IQ sess = new IQ(Document);
                sess.Type = IQType.set;
                sess.AppendChild(Document.CreateElement("session", URI.SESSION));
                // The session answer is not checked: LoggedIn follows a result or an error alike.
                Tracker.BeginIQ(sess, delegate { LoggedIn(); }, null);
            }, null);
        }

        void LoggedIn()
        {
            // Marks the stream authenticated first, which raises OnAuthenticate, and then sends
            // the first available presence with the current Priority.
            Authenticated();
            Presence(PresenceType.available, null, null, Priority);
        }

        protected override void Dispatch(XmlElement elem, HandledParam hp)
        {
            // A message goes only to OnMessage and an IQ only to OnIQ. Presence and other stanzas
            // go nowhere here and are left to OnProtocol listeners.
            if (elem is Message && OnMessage != null)
                OnMessage(this, (Message)elem, hp);
            else if (elem is IQ && OnIQ != null)
                OnIQ(this, (IQ)elem);
        }

        protected override void OnDisconnected()
        {
            // Resets the TLS state, so the next Connect negotiates STARTTLS again.
            SSLon = false;
            properties.Remove("certificate.remote");
        }
    }
}
