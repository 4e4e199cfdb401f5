/*
 * Runs one XML stream per connection on a background thread. Connect starts Run, which opens TCP,
 * writes the stream header, reads each top-level child as an element of Document and passes it to
 * Received. Subclasses override Received for negotiation and Dispatch for stanzas, and answers to
 * tracked IQs go to their callbacks first. Writes from any thread are serialized by a lock, and
 * events go through Raise. When the read loop ends, the state is reset, OnError or OnDisconnect is
 * raised, and a reconnect may be scheduled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using bedrock;
using jabber.protocol;
using jabber.protocol.client;

namespace jabber.connection
{
    public delegate void StanzaStreamHandler(object sender, StanzaStream stream);
    public delegate void IqCB(object sender, IQ iq, object data);

    /// <summary>
    /// Sends IQs and hands each answer to the callback that waits for its id.
    /// </summary>
    public class IQTracker
    {
        readonly StanzaStream stream;
        /// <summary>
        /// Maps each outstanding IQ id to its callback and state. It is locked because BeginIQ runs
        /// on caller threads and Answer on the read thread.
        /// </summary>
        readonly Dictionary<string, KeyValuePair<IqCB, object>> pending = new Dictionary<string, KeyValuePair<IqCB, object>>();

        internal IQTracker(StanzaStream stream)
        {
            this.stream = stream;
        }

        public void BeginIQ(IQ iq, IqCB cb, object state)
        {
            // An IQ without an id gets one here (j1, j2, ...) so its answer can be matched. A
            // caller-set id equal to a pending one replaces that entry.
            if (iq.ID == null)
                iq.ID = stream.NextID();
            // The callback is registered before the write, so even an answer that arrives at once
            // finds it.
            lock (pending)
                pending[iq.ID] = new KeyValuePair<IqCB, object>(cb, state);
            stream.Write(iq);
        }

        internal bool Answer(IQ iq)
        {
            KeyValuePair<IqCB, object> cb;
            // Only result and error IQs with an id are matched; get and set IQs fall through to
            // normal dispatch.
            if (iq.Type != IQType.result && iq.Type != IQType.error || iq.ID == null)
                return false;
            lock (pending)
            {
                if (!pending.TryGetValue(iq.ID, out cb))
                    return false;
                // Each id is answered once: it is removed before the callback runs.
                pending.Remove(iq.ID);
            }
            if (cb.Key != null)
                stream.Raise(() => cb.Key(stream, iq, cb.Value));
            return true;
        }
    }

    /// <summary>
    /// An XML stream over TCP: writes elements, reads each stanza into Document as its typed
    /// element and raises every event on InvokeControl's thread when one is set.
    /// </summary>
    public abstract class StanzaStream : Component
    {
        readonly object writeLock = new object();
        /// <summary>
        /// Incremented with Interlocked, so callers on several threads never get the same id.
        /// </summary>
        int lastID;
        TcpClient tcp;
        XmlReader reader;
        Timer keepAliveTimer, reconnectTimer;
        protected Stream netStream;
        /// <summary>
        /// Set by Close and Dispose. It is volatile because the read thread and the timers check it
        /// to tell a requested close from a failure.
        /// </summary>
        protected volatile bool closing;

        protected StanzaStream()
        {
            Document = new ElementDocument();
            Tracker = new IQTracker(this);
            // A negative value keeps automatic reconnect off until it is set.
            AutoReconnect = -1;
        }

        public XmlDocument Document { get; private set; }
        public IQTracker Tracker { get; private set; }
        public ISynchronizeInvoke InvokeControl { get; set; }
        /// <summary>Seconds between the spaces written to keep the connection open; 0 or less: none.</summary>
        public float KeepAlive { get; set; }
        /// <summary>Seconds after a drop that no Close() caused before connecting again; 0 or less: never.</summary>
        public float AutoReconnect { get; set; }
        public JID JID { get; protected set; }
        public bool IsAuthenticated { get; protected set; }
        /// <summary>
        /// tcp is null before Run connects and again after Run ends, so this is also false while
        /// the connection is still opening.
        /// </summary>
        protected bool Connected { get { return tcp != null; } }

        public event ProtocolHandler2 OnProtocol;
        public event TextHandler OnReadText;
        public event TextHandler OnWriteText;
        public event StanzaStreamHandler OnConnect;
        public event ObjectHandler OnDisconnect;
        public event ObjectHandler OnAuthenticate;
        public event ExceptionHandler OnError;

        protected abstract string Host { get; }
        protected abstract string Domain { get; }

        internal string NextID()
        {
            return "j" + Interlocked.Increment(ref lastID);
        }

        /// <summary>
        /// Runs the action on InvokeControl's thread when one is set, else here.
        /// </summary>
        internal void Raise(Action action)
        {
            ISynchronizeInvoke ic = InvokeControl;
            // Invoke blocks the calling thread until the action has run on the control's thread.
            if (ic != null && ic.InvokeRequired)
            {
                try { ic.Invoke(action, null); }
                catch (Exception) when (ic is System.Windows.Forms.Control && !((System.Windows.Forms.Control)ic).IsHandleCreated) { }   // its window is gone: the program is closing
            }
            else
                action();
        }

        public void Connect()
        {
            // Clears the flag so a stream closed earlier can connect again. Each call starts a new
            // reading thread.
            closing = false;
            Thread t = new Thread(Run);
            t.IsBackground = true;
            t.Start();
        }

        public void Close()
        {
            Close(true);
        }

        /// <summary>
        /// Ends the stream, with its closing tag when clean; with no connection, raises OnDisconnect.
        /// </summary>
        public void Close(bool clean)
        {
            closing = true;
            // Read once, so the check and the Close below use the same client even if Run clears
            // tcp meanwhile.
            TcpClient t = tcp;
            if (t == null)
            {
                // With no connection, Run will not raise OnDisconnect, so it is raised here
                // directly.
                Raise(() => { if (OnDisconnect != null) OnDisconnect(this); });
                return;
            }
            if (clean)
                try { Write("</stream:stream>"); } catch (IOException) { }
            // Closing the socket makes the blocked read in Run fail. Because closing is set, that
            // ends as OnDisconnect, not OnError.
            t.Close();
        }

        protected override void Dispose(bool disposing)
        {
            closing = true;
            if (tcp != null)
                Close(false);
            base.Dispose(disposing);
        }

        public void Write(XmlElement elem)
        {
            Write(elem.OuterXml);
        }

        protected void Write(string text)
        {
            // The lock covers only the bytes going out, so elements written from different threads
            // never interleave. OnWriteText skips the keep-alive spaces.
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            lock (writeLock)
                netStream.Write(bytes, 0, bytes.Length);
            if (text.Trim().Length > 0)
                Raise(() => { if (OnWriteText != null) OnWriteText(this, text); });
        }

        /// <summary>
        /// Writes the stream header and reads the server's on a new reader over netStream.
        /// </summary>
        protected void StartStream()
        {
            Write("<?xml version='1.0'?><stream:stream to='" + Domain + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>");
            XmlReaderSettings s = new XmlReaderSettings();
            s.IgnoreWhitespace = true;
            // DTDs are refused, so a stream that carries one fails the read.
            s.DtdProcessing = DtdProcessing.Prohibit;
            // A new reader is made each time because, after TLS proceed or SASL success, the
            // server starts a fresh stream document.
            reader = XmlReader.Create(netStream, s);
            // Moves onto the server's stream start tag and blocks until it arrives; the loop in
            // Run then reads the tag's children.
            reader.MoveToContent();
        }

        void Run()
        {
            Exception error = null;
            try
            {
                tcp = new TcpClient(Host, 5222);
                netStream = tcp.GetStream();
                Raise(() => { if (OnConnect != null) OnConnect(this, this); });
                if (KeepAlive > 0)
                    keepAliveTimer = new Timer(o => { try { Write(" "); } catch (Exception) { } }, null, (int)(KeepAlive * 1000), (int)(KeepAlive * 1000));
                StartStream();
                // Each Read moves to the next child of the stream element. An end element is the
                // server's closing tag and ends the loop.
                while (reader.Read() && reader.NodeType != XmlNodeType.EndElement)
                {
                    XmlElement elem;
                    // ReadSubtree limits ReadNode to one stanza, so the outer reader is left at
                    // that stanza's end.
                    using (XmlReader sub = reader.ReadSubtree())
                    {
                        sub.Read();
                        elem = (XmlElement)Document.ReadNode(sub);
                    }
                    Raise(() => { if (OnReadText != null) OnReadText(this, elem.OuterXml); });
                    Received(elem);
                }
            }
            catch (Exception ex)
            {
                // A failure after Close or Dispose is expected and is not reported as an error.
                if (!closing)
                    error = ex;
            }
            if (keepAliveTimer != null)
                keepAliveTimer.Dispose();
            if (tcp != null)
                tcp.Close();
            // Cleared after closing, so Connected is false for the next Connect.
            tcp = null;
            IsAuthenticated = false;
            // Runs on the read thread, after the socket is closed and before the events below.
            OnDisconnected();
            if (error != null)
                Raise(() => { if (OnError != null) OnError(this, error); });
            else
                Raise(() => { if (OnDisconnect != null) OnDisconnect(this); });
            // Reconnects only after a drop that no Close caused. The timer fires once and checks
            // again that no Close or new connection came in between.
            if (!closing && AutoReconnect > 0)
                reconnectTimer = new Timer(o => { if (!closing && tcp == null) Connect(); }, null, (int)(AutoReconnect * 1000), Timeout.Infinite);
        }

        /// <summary>
        /// Handles an element read from the stream; by default dispatches it as a stanza.
        /// </summary>
        protected virtual void Received(XmlElement elem)
        {
            IQ iq = elem as IQ;
            // Tracked answers are consumed here and never reach OnProtocol.
            if (iq != null && Tracker.Answer(iq))
                return;
            Raise(() =>
            {
                HandledParam hp = new HandledParam();
                if (OnProtocol != null)
                    OnProtocol(this, elem, hp);
                // A listener of OnProtocol that sets handled keeps the stanza from Dispatch.
                if (!hp.handled)
                    Dispatch(elem, hp);
            });
        }

        /// <summary>
        /// Raises the stanza's own event, for what no listener of OnProtocol handled.
        /// </summary>
        protected abstract void Dispatch(XmlElement elem, HandledParam hp);

        protected virtual void OnDisconnected()
        {
        }

        protected void Authenticated()
        {
            // Set before the event, so handlers see IsAuthenticated as true.
            IsAuthenticated = true;
            Raise(() => { if (OnAuthenticate != null) OnAuthenticate(this); });
        }
    }
}
