/*
 * Represents one XMPP account as a tree node: it builds a JabberClient plus conference, roster and
 * presence managers and an XmppDebugger on the same stream, then turns their events into tree and
 * status bar updates. Room nodes live in this node's own Nodes, with participants under each room
 * node, so each room event first finds its room by JID among those children. Incoming chat
 * messages are threaded into a separate message tree, with the lastMsg field carrying the
 * insertion point from one message to the next. Connection state shows in the node text through
 * the Connected setter and in three status bar panels. Close requests held by FrmPogaduszki decide
 * whether a leaving room or a disconnecting server is also taken out of the tree.
 */
using System;
using System.Collections.Generic;
using jabber.connection;
using System.ComponentModel;
using jabber.client;
using jabber.protocol;
using jabber.protocol.client;
using jabber.protocol.iq;
using jabber.protocol.x;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using muzzle;
using System.Xml;
using System.Drawing;
using System.IO;

namespace SimpleXMPP
{
    /// <summary>
    /// Callbacks supplied by the owner: the CreateAccount result chooses between registering or
    /// calling ShowMsg, and closing; DoGetVCardDel receives a fetched photo; XDataFormWrite takes
    /// messages that carry a data form.
    /// </summary>
    internal delegate bool CreateAccount();
    internal delegate void ShowMsg();
    internal delegate void DoGetVCardDel(Image image); 	
    internal delegate void XDataFormWrite(jabber.protocol.client.Message msg, JabberClient jc); 	 

    class NodeServer : TreeNode
    {
        /// <summary>
        /// Status bar panels for presence, connection state and SSL, written by the connection
        /// event handlers.
        /// </summary>
        StatusBarPanel _pnlPresence;
        StatusBarPanel _pnlCon;
        StatusBarPanel _pnlSSL;
        /// <summary>
        /// Backing field for Connected; the constructor sets it directly because the setter calls
        /// DoInfo, which needs a JabberClient that does not exist yet at that point.
        /// </summary>
        bool _connected;
        /// <summary>
        /// Root collection of the message tree, where AddNode places messages that have no parent.
        /// </summary>
        TreeNodeCollection _MessagesTV;
        CreateAccount _createAccountDel;
        ShowMsg _showDel;
        XDataFormWrite _xDataFormWrite;
        /// <summary>
        /// Callback from the most recent GetVCard call; GotVcard invokes whatever is stored when a
        /// reply arrives, so a second request made before the first reply replaces it.
        /// </summary>
        DoGetVCardDel _DoGetVCard; 	
        PresenceManager presenceManager1;
        RosterManager rosterManager1;

        public bool Connected
        {
            get { return _connected; }
            // Each change rewrites the node text, so the disconnected suffix follows the state.
            private set
            {
                _connected = value;
                DoInfo();
            }
        }

        void IQ_handle(object sender, IQ iq, object state)
        {
            VCard query = iq.Query as VCard;
        }

        /// <summary>
        /// Publishes the given image as the account's vCard photo, encoded as GIF; the reply goes
        /// to IQ_handle.
        /// </summary>
        public void SetVCard(Image image)
        {
            VCardIQ iq = new VCardIQ(JabberClient.Document);
            iq.To = JabberClient.JID.Bare; // this makes the server treat it like a vcard-temp set
            iq.Type = IQType.set;

            VCard.VPhoto photo = new VCard.VPhoto(JabberClient.Document);
            photo.Image = image;
            photo.ImageType = System.Drawing.Imaging.ImageFormat.Gif;
            iq.VCard.Photo = photo;

            JabberClient.Tracker.BeginIQ(iq, new jabber.connection.IqCB(IQ_handle), null);
        }


        /// <summary>
        /// Requests the account's own vCard; the photo arrives later through GotVcard, which passes
        /// it to DoGetVCard.
        /// </summary>
        public void GetVCard(DoGetVCardDel DoGetVCard)
        {
            _DoGetVCard = DoGetVCard;
            VCardIQ iq = new VCardIQ(JabberClient.Document);
            iq.To = JabberClient.JID.Bare;
            iq.Type = IQType.get;


            JabberClient.Tracker.BeginIQ(iq, new jabber.connection.IqCB(GotVcard), null);
        }

        private void GotVcard(object sender, IQ iq, object state)
        {
            // A null reply or any type other than result returns without calling the callback at
            // all.
            if (iq == null || iq.Type != IQType.result)
                return;

            VCard query = iq.Query as VCard;
            if (query == null)
                return;

            VCard.VPhoto photo = query.Photo;
            // A vCard without a photo or without BINVAL still answers the callback, with a 1 by 1
            // bitmap as placeholder.
            if (photo == null || photo["BINVAL"] == null)
                _DoGetVCard(new Bitmap(1, 1));
            else
            {

                // get base64 of binval and convert to image
                byte[] data = System.Convert.FromBase64String(photo["BINVAL"].InnerText);
                MemoryStream s = new MemoryStream(data);
                _DoGetVCard(Image.FromStream(s));

            }

        }

        void DoInfo()
        {
            string con = string.Empty;
            if (!this.Connected) con = " (disconnected)";

            this.Text = string.Format("{0}/{1}/***/{2}{3}", JabberClient.Server, JabberClient.User, JabberClient.Resource, con);
        }



        /// <summary>
        /// Server, User and Resource write through to the client and refresh the node text;
        /// Priority and Password are not part of that text, so they do not refresh it.
        /// </summary>
        public string Server
        {
            get { return JabberClient.Server; } 		
            set
            {
                JabberClient.Server = value;
                DoInfo();
            }
        }
        public string User
        {
            get { return JabberClient.User; }
            set
            {
                JabberClient.User = value;
                DoInfo();
            }
        }
        public string Resource
        {
            get { return JabberClient.Resource; }
            set
            {
                JabberClient.Resource = value;
                DoInfo();
            }
        }
        public int Priority
        {
            get { return JabberClient.Priority; }
            set { JabberClient.Priority = value; }
        }
        public string Password
        {
            set { JabberClient.Password = value; }
        }


        /// <summary>
        /// Accepts the server certificate only when the policy check reported no errors; any name
        /// mismatch or chain problem makes this return false.
        /// </summary>
        private bool jabberClient1_OnInvalidCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        } 		

        /// <summary>
        /// The initial node text matches DoInfo's format without the disconnected suffix, since
        /// DoInfo cannot run before JabberClient exists.
        /// </summary>
        public NodeServer(ISynchronizeInvoke syncInvoke, string jcServer, string jcUser, string jcPassword,
            string jcResource, int jcPriority, IContainer container,
          StatusBarPanel pnlPresence,
        StatusBarPanel pnlCon, StatusBarPanel pnlSSL, TreeNodeCollection messagesTV, CreateAccount CreateAccountDel, ShowMsg ShowDel, XDataFormWrite xDataFormWrite) 	
            : base(string.Format("{0}/{1}/***/{2}", jcServer, jcUser, jcResource))
        {
            _connected = false;
            _xDataFormWrite = xDataFormWrite;
            _createAccountDel = CreateAccountDel;
            _showDel = ShowDel;
            _MessagesTV = messagesTV;
            _pnlPresence = pnlPresence;
            _pnlCon = pnlCon;
            _pnlSSL = pnlSSL;
            // Rooms are added as direct children of this node, and every muc handler searches this
            // collection for them.
            ClientNodes = this.Nodes;



            // Components are created in the supplied container; JabberClient must exist before the
            // managers below, which take it as their Stream.
            JabberClient = new JabberClient(container);

            //
            // jabberClient1
            // 
            JabberClient.AutoReconnect = 30;
            JabberClient.AutoStartCompression = true;
            JabberClient.AutoStartTLS = true;
            // Client events are raised through syncInvoke, so the handlers here update tree nodes
            // and status panels directly.
            JabberClient.InvokeControl = syncInvoke;
            JabberClient.KeepAlive = 30;
            JabberClient.LocalCertificate = null;
            // NetworkHost and Server both come from jcServer, so the connection target is the same
            // host as the XMPP domain.
            this.JabberClient.NetworkHost = jcServer;
            JabberClient.Server = jcServer;

            JabberClient.Password = jcPassword;
            JabberClient.Priority = jcPriority;
            JabberClient.Resource = jcResource;
            JabberClient.User = jcUser;

            JabberClient.OnMessage += new MessageHandler2(this.jc_OnMessage);
            JabberClient.OnIQ += new IQHandler(this.jc_OnIQ);
            JabberClient.OnAuthError += new ProtocolHandler(this.jc_OnAuthError);
            this.JabberClient.OnRegistered += new IQHandler(this.jc_OnRegistered);
            this.JabberClient.OnRegisterInfo += new RegisterInfoHandler(this.jc_OnRegisterInfo);
            JabberClient.OnError += new bedrock.ExceptionHandler(this.jc_OnError);
            JabberClient.OnStreamError += new ProtocolHandler(this.jc_OnStreamError);
            JabberClient.OnAuthenticate += new bedrock.ObjectHandler(this.jc_OnAuthenticate);
            this.JabberClient.OnConnect += new jabber.connection.StanzaStreamHandler(this.jc_OnConnect);
            this.JabberClient.OnDisconnect += new bedrock.ObjectHandler(this.jc_OnDisconnect);
            this.JabberClient.OnInvalidCertificate += new
               System.Net.Security.RemoteCertificateValidationCallback(
               this.jabberClient1_OnInvalidCertificate);

            //
            // muc1
            //
            muc = new jabber.connection.ConferenceManager(container);
            muc.OverrideFrom = null;
            muc.Stream = JabberClient;
            muc.OnJoin += new jabber.connection.RoomEvent(this.muc_OnJoin);
            muc.OnLeave += new jabber.connection.RoomPresenceHandler(this.muc_OnLeave);
            muc.OnParticipantJoin += new jabber.connection.RoomParticipantEvent(this.muc_OnParticipantJoin);
            muc.OnParticipantLeave += new jabber.connection.RoomParticipantEvent(this.muc_OnParticipantLeave);
            muc.OnParticipantPresenceChange += new jabber.connection.RoomParticipantEvent(this.muc_OnParticipantPresenceChange);

            //
            // rosterManager1
            //

            // must set Stream before other components
            // can detect the JabberClient component.
            rosterManager1 = new RosterManager(container);
            rosterManager1.AutoAllow = AutoSubscriptionHanding.AllowIfSubscribe;
            rosterManager1.OverrideFrom = null;
            rosterManager1.Stream = JabberClient;
            rosterManager1.OnRosterItem += new RosterItemHandler(rosterManager1_OnRosterItem);
            rosterManager1.OnRosterBegin += new bedrock.ObjectHandler(rosterManager1_OnRosterBegin);
            rosterManager1.OnRosterEnd += new bedrock.ObjectHandler(rosterManager1_OnRosterEnd);
            rosterManager1.OnSubscription += new SubscriptionHandler(rosterManager1_OnSubscription);
            rosterManager1.OnUnsubscription += new UnsubscriptionHandler(rosterManager1_OnUnsubscription);

            //
            // presenceManager1
            //
            presenceManager1 = new PresenceManager(container);
            presenceManager1.CapsManager = null;
            presenceManager1.OverrideFrom = null;
            presenceManager1.Stream = JabberClient;
            presenceManager1.OnPrimarySessionChange += new PrimarySessionHandler(presenceManager1_OnPrimarySessionChange);
            presenceManager1.OnStreamChanged += new bedrock.ObjectHandler(presenceManager1_OnStreamChanged);

            // Exposed through the xmppDebugger1 property for a form to host; it shows traffic on
            // the same stream in the colours set here.
            xmppDebugger1 = new XmppDebugger();
            this.xmppDebugger1.Dock = DockStyle.Fill;
            this.xmppDebugger1.ErrorColor = System.Drawing.Color.Red;
            this.xmppDebugger1.Location = new System.Drawing.Point(3, 3);
            this.xmppDebugger1.Name = "xmppDebugger1";
            this.xmppDebugger1.OtherColor = System.Drawing.Color.Green;
            this.xmppDebugger1.OverrideFrom = null;
            this.xmppDebugger1.ReceiveColor = System.Drawing.Color.Orange;
            this.xmppDebugger1.SendColor = System.Drawing.Color.Blue;
            this.xmppDebugger1.Size = new System.Drawing.Size(363, 175);
            this.xmppDebugger1.Stream = JabberClient;
            this.xmppDebugger1.TabIndex = 0;
            this.xmppDebugger1.TextColor = System.Drawing.SystemColors.WindowText;
        }

        private System.Windows.Forms.TreeNodeCollection ClientNodes { get; set; }

        public JabberClient JabberClient { get; private set; }

        public ConferenceManager muc { get; private set; }

        public XmppDebugger xmppDebugger1 { get; private set; }

        /// <summary>
        /// Marks the room node connected once the join completes; events for rooms without a node
        /// are ignored.
        /// </summary>
        void muc_OnJoin(jabber.connection.Room room)
        {
            TreeNode node = FindRoom(room.JID, ClientNodes);
            if (node != null)
                ((NodeRoom)node).Connected = true;
        }

        /// <summary>
        /// Scans only the direct children, returning the first NodeRoom whose Room.JID equals the
        /// given JID, or null; deeper nodes are not searched.
        /// </summary>
        private TreeNode FindRoom(string room, TreeNodeCollection parentNodes)
        {
            foreach (TreeNode node in parentNodes)
            {
                if (node is NodeRoom)
                    if (((NodeRoom)node).Room.JID == room)
                        return node;
            }
            return null;
        }

        /// <summary>
        /// Insertion point for the next incoming message, passed to AddNode by reference; after
        /// each message it is the node just added, and null before the first one.
        /// </summary>
        public NodeMessage lastMsg;
        /// <summary>
        /// Marks the room disconnected, then consumes its pending close request from FrmPogaduszki:
        /// the entry is removed whether present or not, and the node leaves the tree only when the
        /// stored flag is true.
        /// </summary>
        void muc_OnLeave(jabber.connection.Room room, jabber.protocol.client.Presence pres)
        {
            TreeNode nodeParent = FindRoom(room.JID, ClientNodes);
            if (nodeParent != null)
            {
                var node = ((NodeRoom)nodeParent);
                node.Connected = false;
                bool remove;
                if (!FrmPogaduszki._roomsForCloseWithOrWithoutRemoving.TryGetValue(node, out remove)) remove = false;
                FrmPogaduszki._roomsForCloseWithOrWithoutRemoving.Remove(node);
                if (remove) ClientNodes.Remove(node);
            }
        }

        /// <summary>
        /// Adds a child node for the participant under its room node, labelled by NodeParticipant.
        /// </summary>
        void muc_OnParticipantJoin(jabber.connection.Room room,
            jabber.connection.RoomParticipant participant)
        {
            TreeNode nodeParent = FindRoom(room.JID, ClientNodes);
            if (nodeParent != null)
                nodeParent.Nodes.Add(new NodeParticipant(participant));
        }

        /// <summary>
        /// Refreshes every participant node under the room whose nick matches; the loop does not
        /// stop at the first match.
        /// </summary>
        void muc_OnParticipantPresenceChange(jabber.connection.Room room,
            jabber.connection.RoomParticipant participant)
        {
            TreeNode nodeParent = FindRoom(room.JID, ClientNodes);
            if (nodeParent != null)
                foreach (TreeNode node in nodeParent.Nodes)
                    if (node is NodeParticipant && ((NodeParticipant)node).Participant.Nick == participant.Nick)
                        ((NodeParticipant)node).UpdateNodeText();
        }

        /// <summary>
        /// Removes the first participant node with a matching nick; the break right after Remove is
        /// needed because the foreach would otherwise keep enumerating a collection that just
        /// changed.
        /// </summary>
        void muc_OnParticipantLeave(jabber.connection.Room room,
            jabber.connection.RoomParticipant participant)
        {
            TreeNode nodeParent = FindRoom(room.JID, ClientNodes);
            if (nodeParent != null)
            {
                foreach (TreeNode node in nodeParent.Nodes)
                {
                    if (node is NodeParticipant)
                        if (((NodeParticipant)node).Participant.Nick == participant.Nick)
                        {
                            node.Remove();
                            break;
                        }
                }
            }
        }

        void rosterManager1_OnRosterItem(object sender, jabber.protocol.iq.Item ri)
        {
        }

        void rosterManager1_OnSubscription(RosterManager manager,
            jabber.protocol.iq.Item ri, Presence pres)
        {
        }

        void rosterManager1_OnRosterBegin(object sender)
        {
        }

        void rosterManager1_OnRosterEnd(object sender)
        {
        }

        void rosterManager1_OnUnsubscription(RosterManager manager,
            Presence pres, ref bool remove)
        {
        }

        void presenceManager1_OnPrimarySessionChange(object sender, jabber.JID bare)
        {
        }

        void presenceManager1_OnStreamChanged(object sender)
        {
        }

        /// <summary>
        /// Set by a stream error and cleared on connect, so the disconnect handler keeps the stream
        /// error text instead of overwriting it with "Disconnected".
        /// </summary>
        private bool m_err = false;

        /// <summary>
        /// Depth-first search for the message whose Thread equals parentToFind: each node is
        /// checked before its children, and the first hit anywhere ends the search. Every node in
        /// the tree is cast to NodeMessage. A null collection or no match returns null.
        /// </summary>
        internal static NodeMessage RecurFind(TreeNodeCollection nodes, string parentToFind)
        {
            NodeMessage ret = null;
            if (nodes != null)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    var node = (NodeMessage)nodes[i];
                    if (node.Thread == parentToFind)
                    {
                        ret = node;
                        break;
                    }
                    else ret = RecurFind(node.Nodes, parentToFind);
                    if (ret != null) break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Messages carrying a jabber:x:data form go to the form callback together with this
        /// client; all others are threaded into the message tree.
        /// </summary>
        private void jc_OnMessage(object sender, jabber.protocol.client.Message msg,
                    HandledParam handled)
        {

            Data x = msg["x", "jabber:x:data"] as Data;
            if (x != null)
                _xDataFormWrite(msg, JabberClient);
            else AddNode(msg, _MessagesTV, this, ref lastMsg); 	
        }

        /// <summary>
        /// Places msg under the node whose Thread matches the parsed thread id when there is one,
        /// otherwise relative to lastMsg. A sender other than lastMsg's nests as a reply under it;
        /// the same sender becomes a sibling under lastMsg's parent or at the root. Example: A goes
        /// to the root, then B nests under A, then a second B sits beside the first B under A.
        /// lastMsg always ends as the new node.
        /// </summary>
        internal static void AddNode(jabber.protocol.client.Message msg, TreeNodeCollection messagesTV, NodeServer server, ref NodeMessage lastMsg)
        {
            string thread = null, date;
            // A message without a thread leaves thread null and skips the tree search.
            Helper.ParseThread(msg.Thread, out thread, out date);
            TreeNode parentMsg = null;
            if (thread != null) parentMsg = RecurFind(messagesTV, thread);
            var nodeMessage = new NodeMessage(msg, server);

            if (parentMsg == null)
            {


                if (lastMsg == null) messagesTV.Add(nodeMessage);
                else
                {
                    if (msg.From != lastMsg._msg.From) lastMsg.Nodes.Add(nodeMessage);
                    else
                    {
                        if (lastMsg.Parent is NodeMessage) lastMsg = ((NodeMessage)lastMsg.Parent);
                        else lastMsg = null;
                        if (lastMsg == null) messagesTV.Add(nodeMessage);
                        else lastMsg.Nodes.Add(nodeMessage);
                    }
                }
            }
            else parentMsg.Nodes.Add(nodeMessage);
            lastMsg = nodeMessage;
        }
        /// <summary>
        /// A successful registration is followed by login; any other reply only shows an error in
        /// the connection panel.
        /// </summary>
        private void jc_OnRegistered(object sender, IQ iq)
        {
            if (iq.Type == IQType.result)
                JabberClient.Login();
            else
                _pnlCon.Text = "Registration error";
        }

        /// <summary>
        /// With no registration form it returns true at once; otherwise the user fills an
        /// XDataForm, and the method returns false unless the dialog ends with OK, then true after
        /// FillInResponse copies the answers into r.Form.
        /// </summary>
        private bool jc_OnRegisterInfo(object sender, Register r)
        {
            if (r.Form == null)
                return true;

            using (XDataForm xd = new XDataForm(r.Form))
            {
                if (xd.ShowDialog() != DialogResult.OK)
                    return false;

                xd.FillInResponse(r.Form);
            }

            return true;
        }

        private void jc_OnStreamError(object sender, System.Xml.XmlElement rp)
        {
            m_err = true;
            _pnlCon.Text = "Stream error: " + rp.InnerText;
        }

        /// <summary>
        /// After login updates the panels; with SSL on, the remote certificate read from the
        /// client's "certificate.remote" entry is shown in full as the SSL panel tooltip.
        /// </summary>
        private void jc_OnAuthenticate(object sender)
        {
            _pnlPresence.Text = "Available";
            _pnlCon.Text = "Connected";
            if (JabberClient.SSLon)
            {
                _pnlSSL.Text = "SSL";
                X509Certificate cert = (X509Certificate)JabberClient["certificate.remote"];
                string certStr = cert.ToString(true);
                this._pnlSSL.ToolTipText = certStr;
            }
        }



        /// <summary>
        /// Answers only get requests for software version, time and last activity; other IQ types
        /// and queries are ignored. Each reply is built by GetResponse from the request, filled in,
        /// and written back on the client.
        /// </summary>
        private void jc_OnIQ(object sender, IQ iq)
        {
            // make sure this is a GET
            if (iq.Type != IQType.get)
                return;

            XmlElement query = iq.Query;
            if (query == null)
                return;

            if (query is jabber.protocol.iq.Version)
            {
                iq = iq.GetResponse(JabberClient.Document);
                jabber.protocol.iq.Version v = iq.Query as jabber.protocol.iq.Version;
                if (v != null)
                {
                    // Reports the OS description and the application's product name and version.
                    v.OS = Environment.OSVersion.ToString();
                    v.EntityName = Application.ProductName;
                    v.Ver = Application.ProductVersion;
                }
                JabberClient.Write(iq);
            }
            else if (query is Time)
            {
                iq = iq.GetResponse(JabberClient.Document);
                Time t = iq.Query as Time;
                if (t != null)
                {
                    // Time is given only as local display text from DateTime.Now.
                    t.Display = System.DateTime.Now.ToString();
                }
                JabberClient.Write(iq);
            }
            else if (query is Last)
            {
                // The last-activity reply is sent without any fields filled in.
                iq = iq.GetResponse(JabberClient.Document);
                Last l = iq.Query as Last;
                JabberClient.Write(iq);
            }
        }

        /// <summary>
        /// On authentication failure the CreateAccount callback decides: true registers user@server
        /// with no resource when connected, or calls ShowMsg when not; false closes the connection.
        /// </summary>
        private void jc_OnAuthError(object sender, System.Xml.XmlElement rp)
        {
            if (_createAccountDel())
            {
                if (!Connected)
                {
                    _showDel();
                }
                else JabberClient.Register(new jabber.JID(JabberClient.User, JabberClient.Server, null));
            }
            else JabberClient.Close(false);
        }

        /// <summary>
        /// Resets the panels, leaving a stream error message in place when m_err is set, then
        /// consumes this server's pending close request from FrmPogaduszki and removes the node
        /// from the tree only when its flag is true.
        /// </summary>
        private void jc_OnDisconnect(object sender)
        {
            Connected = false;
            _pnlPresence.Text = "Offline";
            _pnlSSL.Text = "";
            this._pnlSSL.ToolTipText = "";
            if (!m_err)
                _pnlCon.Text = "Disconnected";
            bool remove;
            if (!FrmPogaduszki._serversForCloseWithOrWithoutRemoving.TryGetValue(this, out remove)) remove = false;
            FrmPogaduszki._serversForCloseWithOrWithoutRemoving.Remove(this);
            if (remove) this.Remove();
        }

        /// <summary>
        /// Clears the error flag left by any earlier stream error and marks the node connected,
        /// which refreshes its text.
        /// </summary>
        private void jc_OnConnect(object sender, jabber.connection.StanzaStream stream)
        {
            m_err = false;
            Connected = true;
        }

        /// <summary>
        /// Any client exception marks the node disconnected and shows the exception message in the
        /// connection panel.
        /// </summary>
        private void jc_OnError(object sender, Exception ex)
        {
            Connected = false;
            _pnlCon.Text = "Error: " + ex.Message;
        }
    }
}
