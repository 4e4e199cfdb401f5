/*
 * Mirrors a live-blog web page into XMPP group chats. An embedded browser is held to two fixed URL
 * prefixes. When the watched page finishes loading, AddLoad records the current text of each entry
 * for every room. After that, a 15-second timer or the check button makes AddLoad post any entry
 * whose text changed to each configured room. The jabber client connects through ClientLogin, and
 * on authentication every chat tab's room is joined. Chat tabs persist in user settings as
 * "room\nick" strings, and m_connected gates all posting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Win32;

using jabber;
using jabber.connection;
using jabber.protocol;
using RelacjeSportoweOnetSpying.Properties;
using muzzle;
using jabber.protocol.client;
using jabber.protocol.iq;
using jabber.client;
using jabber.protocol.x;


namespace RelacjeSportoweOnetSpying
{
    public class MainFrm : Form
	{
        /// <summary>
        /// Opened, or created if absent, under the current user when the form is constructed, and
        /// closed in Dispose.
        /// </summary>
        RegistryKey applicationRegistryKey = Registry.CurrentUser.CreateSubKey(@"Software\Systemy\Temperature\Application\Relacje");
        const string LF = "\r\n";
        /// <summary>
        /// Set by a stream error so the disconnect that follows keeps the error text in pnlCon
        /// instead of replacing it with "Disconnected". Cleared on each new connection.
        /// </summary>
        bool m_err = false;
        /// <summary>
        /// True from OnConnect until OnError or OnDisconnect. AddLoad posts to rooms only while it
        /// is set, and OnAuthError reads it to decide whether registration can be attempted.
        /// </summary>
        bool m_connected = false;
        /// <summary>
        /// Absolute URL of the last navigation that webBrowser1_Navigating let through. Only a
        /// completed load of exactly this URL starts the watch.
        /// </summary>
        string navigatingTo;
        /// <summary>
        /// The navigatingTo value already announced to the rooms, so the page-title announcement
        /// goes out once per page rather than on every tick.
        /// </summary>
        string announced;
        /// <summary>
        /// Keyed by page URL + room JID + the entry's rel attribute, joined with no separator. Each
        /// value keeps the last text posted or recorded for that entry in that room, and the id of
        /// the message that carried it.
        /// </summary>
        Dictionary<string, MessageInfo> komunikaty = new Dictionary<string, MessageInfo>();
        #region private functions
        /// <summary>
        /// Starts a new line in logTB and then writes the timestamped text, so each entry sits on
        /// its own line.
        /// </summary>
        void ToLog(string info)
        {
            ToLogS();
            ToLogNWithDT(info);
        }
        /// <summary>
        /// Appends to the whole Text of logTB, so the box grows for as long as the form runs.
        /// </summary>
        void ToLogN(string info)
        {
            logTB.Text += info;
        }
        void ToLogNWithDT(string info)
        {
            // Uses a fixed pattern with the invariant culture, so the stamp looks the same on
            // every locale. The trailing space separates it from info.
            ToLogN(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff ", CultureInfo.InvariantCulture) + info);
        }
        void ToLogS()
        {
            ToLogN(LF);
        }

        /// <summary>
        /// Sends valS as the presence status with show "dnd" and priority "1". Any exception while
        /// building or writing the stanza is swallowed, so a call made while offline has no visible
        /// effect.
        /// </summary>
        void SendJabber(string valS)
        {
            try
            {
                Presence p = new Presence(jabberClient1.Document);
                p.Show = "dnd";
                p.Status = valS;
                p.Priority = "1";
                jabberClient1.Write(p);

            }
            catch
            {
            }
        }



        /// <summary>
        /// Adds a tab only when no existing ChatControl has the same room and nick. The tab title
        /// "chat\nick" is the same key that FindJID and the ChatJIDs setting use. The new control's
        /// JIDChanged and Connect events are wired to this form so that edits are saved and rooms
        /// are joined.
        /// </summary>
        void AddChatTab(string chat, string nick)
        {
            string jid = chat + "\\" + nick;
            ChatControl cc = FindJID(jid);
            if (cc == null)
            {
                TabPage tp = new TabPage(jid);

                ChatControl chatControl1 = new ChatControl(chat, nick);
                chatControl1.Dock = System.Windows.Forms.DockStyle.Fill;

                chatControl1.JIDChanged += new ChatControl.JIDChangedEventHandler(chatControl1_JIDChanged);
                chatControl1.Connect += new ChatControl.ConnectEventHandler(chatControl1_Connect);

                tp.Controls.Add(chatControl1);
                ChatTC.TabPages.Add(tp);
            }
        }

        #endregion
        private System.Windows.Forms.Panel panel1;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.TabControl tcMeasurementsGraph;
        private System.Windows.Forms.TabPage tpMeasurements;
        private System.Windows.Forms.TabPage tpChat;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public MainFrm()
		{

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

        private void MainFrm_Load(object sender, EventArgs e)
        {
            if (Settings.Default.UpdateRequired)
            {
                // Runs Settings.Upgrade while UpdateRequired is set. Clearing and saving the flag
                // keeps it from running again on later starts.
                Settings.Default.Upgrade();
                Settings.Default.UpdateRequired = false;
                Settings.Default.Save();
            }

            tbName.Text = Settings.Default.JabberResource;
            jabberClient1.Resource = tbName.Text;
            InvalidCertCB.Checked = Settings.Default.AcceptInvalidServerCertificate;
            // The certificate handler is attached only here, from the saved setting. Toggling the
            // checkbox later only saves the value, so the change applies on the next start.
            if (Settings.Default.AcceptInvalidServerCertificate)
                jabberClient1.OnInvalidCertificate += new RemoteCertificateValidationCallback(jabberClient1_OnInvalidCertificate);


            foreach (string chat in Settings.Default.ChatJIDs)
            {

                // Each saved entry is split at its first backslash. For example, "a@b\me" gives
                // room "a@b" and nick "me". "a@b" has no backslash, so ix becomes 3 (the length),
                // room is the whole string and nick is Substring(3), which is empty.
                int ix = chat.IndexOf("\\");
                if (ix == -1)
                    ix = chat.Length;
                string room = chat.Substring(0, ix);
                // Steps past the backslash. When there was none, ix stays at Length so the nick
                // comes out empty instead of throwing.
                if (ix < chat.Length) 
                    ix++;
                string nick = chat.Substring(ix);
                AddChatTab(room, nick);

            }
            

        }

        /// <summary>
        /// Runs after login succeeds. It updates the status panels and, under SSL, puts the verbose
        /// text of the server certificate into the SSL panel tooltip. It then joins the room of
        /// every chat tab with that tab's nick.
        /// </summary>
        private void jabberClient1_OnAuthenticate(object sender)
        {
            pnlPresence.Text = "Available";
            pnlCon.Text = "Connected";

            if (jabberClient1.SSLon)
            {
                pnlSSL.Text = "SSL";

                X509Certificate c = (X509Certificate)jabberClient1["certificate.remote"];
                string info = c.ToString(true);

                pnlSSL.ToolTipText = info;
            }

            foreach (TabPage tp in ChatTC.TabPages)
            {
                // Every tab in ChatTC is expected to hold a ChatControl as its first control, as
                // AddChatTab builds it. FindChat, FindJID, AddLoad and ChatDelBtn_Click rely on
                // the same layout.
                ChatControl cc = tp.Controls[0] as ChatControl;
                Join(cc.JID, cc.Nick);                
            }


        }



        /// <summary>
        /// If the user declines, the connection is closed. If the user accepts, the same user is
        /// registered on the same server, but only while the stream is still up. When the server
        /// has already dropped it, the user is only told.
        /// </summary>
        private void jabberClient1_OnAuthError(object sender, XmlElement rp)
        {
            if (MessageBox.Show(this, "Create new account?", "Authentication error", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                if (!m_connected)
                {
                    MessageBox.Show("You have been disconnected by the server. Registration is not enabled.", "Disconnected", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                else
                    jabberClient1.Register(new JID(jabberClient1.User, jabberClient1.Server, null));

            }
            else
            {
                jabberClient1.Close(false);
            }


        }

        private void jabberClient1_OnConnect(object sender, StanzaStream stream)
        {
            m_err = false;
            m_connected = true;
        }

        private void jabberClient1_OnError(object sender, Exception ex)
        {
            m_connected = false;
            pnlCon.Text = "Error: " + ex.Message;
        }

        /// <summary>
        /// Matches on room JID alone, so when two tabs share a room with different nicks, the first
        /// tab in tab order is returned.
        /// </summary>
        ChatControl FindChat(string chat)
        {
            foreach (TabPage tp in ChatTC.TabPages)
            {
                ChatControl cc = tp.Controls[0] as ChatControl;
                if (cc.JID == chat)
                    return cc;
            }
            return null;
        }

        /// <summary>
        /// Matches the "room\nick" key that AddChatTab and the settings list use.
        /// </summary>
        ChatControl FindJID(string jid)
        {
            foreach (TabPage tp in ChatTC.TabPages)
            {
                ChatControl cc = tp.Controls[0] as ChatControl;
                if (cc.JID + "\\" + cc.Nick == jid)
                    return cc;
            }
            return null;
        }

        /// <summary>
        /// A message carrying a jabber:x:data form opens a modal form, and the filled-in response
        /// is written back. Any other message is appended to the tab whose room JID equals the
        /// sender, or dropped when no tab matches.
        /// </summary>
        private void jabberClient1_OnMessage(object sender, jabber.protocol.client.Message msg, jabber.protocol.HandledParam handled)
        {
            jabber.protocol.x.Data xdata = msg["x", "jabber:x:data"] as jabber.protocol.x.Data;
            if (xdata != null)
            {
                using (XDataForm f = new XDataForm(msg))
                {
                    f.ShowDialog(this);
                    jabberClient1.Write(f.GetResponse());
                }
            }
            else
            {

                //filter it

                ChatControl cc = FindChat(msg.From);
                if (cc != null)
                {
                    // Placeholders are numbered out of order: body is {0}, sender {1}, subject {2}
                    // and recipient {3}.
                    cc.textBox1.Text += string.Format("\r\nMSG: FROM: {1}: SUB: {2} TO: {3} BODY: {0}", msg.Body, msg.From, msg.Subject, msg.To);
                }
            }
        }

        /// <summary>
        /// A result reply means the new account exists, so login is retried with it. Any other
        /// reply only shows an error in the status panel.
        /// </summary>
        private void jabberClient1_OnRegistered(object sender, jabber.protocol.client.IQ iq)
        {
            if (iq.Type == IQType.result)
                jabberClient1.Login();
            else
                pnlCon.Text = "Registration error";
        }


        /// <summary>
        /// Returning true lets registration proceed and false stops it. With no data form there is
        /// nothing to ask, so it proceeds at once. The answers are copied into r.Form before the
        /// dialog is disposed.
        /// </summary>
        private bool jabberClient1_OnRegisterInfo(object sender, jabber.protocol.iq.Register r)
        {
            if (r.Form == null)
                return true;

            using (XDataForm form = new XDataForm(r.Form))
            {
                if (form.ShowDialog() != DialogResult.OK)
                    return false;

                form.FillInResponse(r.Form);
            }

            return true;
        }



        private void jabberClient1_OnStreamError(object sender, XmlElement rp)
        {
            m_err = true;
            pnlCon.Text = "Stream error: " + rp.InnerText;
        }

        /// <summary>
        /// Resets the presence and SSL panels. The connection panel keeps a stream error message
        /// when m_err is set.
        /// </summary>
        private void jabberClient1_OnDisconnect(object sender)
        {
            m_connected = false;
            pnlPresence.Text = "Offline";
            pnlSSL.Text = "";
            pnlSSL.ToolTipText = "";
            if (!m_err)
                pnlCon.Text = "Disconnected";
        }


        /// <summary>
        /// Answers only "get" requests for version, time or last-activity queries. Any other IQ
        /// gets no reply from here. Each reply is built with GetResponse, filled in and written
        /// immediately.
        /// </summary>
        private void jabberClient1_OnIQ(object sender, IQ iq)
        {
            if (iq.Type != IQType.get)
                return;	//requests only
            XmlElement q = iq.Query;
            if (q == null)
                return;

            if (q is jabber.protocol.iq.Version)
            {
                iq = iq.GetResponse(jabberClient1.Document);
                jabber.protocol.iq.Version v = iq.Query as jabber.protocol.iq.Version;
                if (v != null)
                {
                    v.OS = Environment.OSVersion.ToString();
                    v.EntityName = "RelacjeSportoweOnet";
                    v.Ver = "test";
                }
                jabberClient1.Write(iq);
                return;
            }

            if (q is jabber.protocol.iq.Time)
            {
                iq = iq.GetResponse(jabberClient1.Document);
                jabber.protocol.iq.Time t = iq.Query as jabber.protocol.iq.Time;
                if (t != null)
                {
                    t.Display = DateTime.Now.ToString();
                }
                jabberClient1.Write(iq);
                return;
            }

            if (q is jabber.protocol.iq.Last)
            {
                // The last-activity reply is sent as GetResponse produced it, with no fields set.
                iq = iq.GetResponse(jabberClient1.Document);
                jabber.protocol.iq.Last l = iq.Query as jabber.protocol.iq.Last;
                jabberClient1.Write(iq);
                return;
            }
        }




        /// <summary>
        /// Ensures the per-user application data folder exists (CreateDirectory does nothing if it
        /// already does). It then hands the client and the path of login.xml in that folder to
        /// ClientLogin.Login.
        /// </summary>
        private void Connect()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Systemy\RelacjeSportoweOnetSpying";
            DirectoryInfo di = Directory.CreateDirectory(appData);
            ClientLogin.Login(jabberClient1, di.FullName + @"\login.xml");


        }

        /// <summary>
        /// Runs on every keystroke, so the resource and the saved setting always match the text
        /// box.
        /// </summary>
        private void tbName_TextChanged(object sender, EventArgs e)
        {
            jabberClient1.Resource = tbName.Text;
            Settings.Default.JabberResource = tbName.Text;
            Settings.Default.Save();

        }

        /// <summary>
        /// Replaces the old entry in place so the tab order in settings is kept. If the old value
        /// is not found, the new one is appended.
        /// </summary>
        private void chatControl1_JIDChanged(object sender, string was, string newJID)
        {
            int ix = Settings.Default.ChatJIDs.IndexOf(was);
            if (ix == -1)
                Settings.Default.ChatJIDs.Add(newJID);
            else
                Settings.Default.ChatJIDs[ix] = newJID;
            Settings.Default.Save();

        }

        /// <summary>
        /// Pads content with non-breaking spaces (char 160) to the width stored for column tabIx.
        /// With doCompare, that width first grows to the content length. When addNext is set, a tab
        /// is added and the column index advances; otherwise the row ends with a br element.
        /// Example: maxLen[0] = 3 and content "ab" without doCompare gives "ab" plus one padding
        /// char, then "\t", and tabIx becomes 1. The same text goes to both newBody and pHtml.
        /// </summary>
        private void AddToBody(bool doCompare, bool addNext, ref string newBody, XmlDocument doc, XmlNode pHtml, string content, int[] maxLen, ref int tabIx)
        {
            if (doCompare)
                maxLen[tabIx] = Math.Max(maxLen[tabIx], content.Length);

            string to_add = string.Format("{0}", content.PadRight(maxLen[tabIx], (char)160));   //add with padding nbsp
            if (addNext)
                to_add += "\t";

            newBody += to_add;
            pHtml.AppendChild(doc.CreateTextNode(to_add));
            if (!addNext)
                pHtml.AppendChild(doc.CreateElement("br")); //add next line


            if (addNext)
                tabIx++;

        }
        /// <summary>
        /// Marks the self-addressed message handled and does nothing else with it.
        /// </summary>
        private void muc_OnSelfMessage(object sender, jabber.protocol.client.Message msg, jabber.protocol.HandledParam handled)
        {
            handled.handled = true;
        }

        /// <summary>
        /// Marks private messages handled; they are not shown anywhere.
        /// </summary>
        private void muc_OnPrivateMessage(object sender, jabber.protocol.client.Message msg, jabber.protocol.HandledParam handled)
        {
            handled.handled = true;

        }

        /// <summary>
        /// Marks room messages handled; nothing from them is displayed.
        /// </summary>
        private void muc_OnRoomMessage(object sender, jabber.protocol.client.Message msg, jabber.protocol.HandledParam handled)
        {
            Room room = (Room)sender;

            string nick = room.Nickname + ":";

            handled.handled = true;
        }

        private void muc_OnParticipantPresenceChange(Room room, RoomParticipant participant)
        {
        }

        /// <summary>
        /// Marks subject changes handled without acting on them.
        /// </summary>
        private void muc_OnSubjectChange(object sender, jabber.protocol.client.Message msg, jabber.protocol.HandledParam handled)
        {
            handled.handled = true;
        }

        private void muc_OnParticipantJoin(Room room, RoomParticipant participant)
        {
        }

        private void muc_OnJoin(Room room)
        {
        }

        /// <summary>
        /// Returns null for every room configuration request.
        /// </summary>
        private IQ muc_OnRoomConfig(Room room, IQ parent)
        {
            return null;
        }


        /// <summary>
        /// Toggles the connection: closes it when authenticated, otherwise starts a new login.
        /// </summary>
        private void ConnectBtn_Click(object sender, EventArgs e)
        {
            if (jabberClient1.IsAuthenticated)
            {
                jabberClient1.Close(true);
            }
            else
            {
                Connect();
            }
        }

        /// <summary>
        /// Opens a fixed folder under common application data through the shell's "open" verb. Any
        /// failure, such as a missing folder, is shown in a message box.
        /// </summary>
        private void DirectoryBtn_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo o = new System.Diagnostics.ProcessStartInfo();
                o.FileName = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\Systemy\Temp2051\";
                o.UseShellExecute = true;
                o.Verb = "open";
                System.Diagnostics.Process.Start(o);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Error: {0}", ex.Message));
            }
        }


        /// <summary>
        /// The nickname is set before Join so the join uses it. The room is returned so AddLoad can
        /// post to it. Join is called on every authentication, on a tab's Connect event and on each
        /// new page announcement, so the same room may be joined more than once.
        /// </summary>
        private Room Join(string chat, string nick)
        {
            Room r = muc.GetRoom(new JID(chat));
            r.Nickname = nick;
            r.Join();
            return r;
        }

        private void chatControl1_Connect(object sender, string jid, string nick)
        {
            Join(jid, nick);
        }

        /// <summary>
        /// The dialog is pre-filled with a placeholder room name and the current resource as the
        /// nick. On OK a tab is added and "chat\nick" is appended to the saved list.
        /// </summary>
        private void ChatAddBtn_Click(object sender, EventArgs e)
        {
            using (ChatJoiningForm f = new ChatJoiningForm())
            {
                f.ChatTB.Focus();
                f.ChatTB.Text = "SomeChatName@jabber.Server";
                f.NickTB.Text = tbName.Text;
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    string chat = f.ChatTB.Text;
                    string nick = f.NickTB.Text;
                    AddChatTab(chat, nick);
                    Settings.Default.ChatJIDs.Add(chat + "\\" + nick);
                    Settings.Default.Save();
                }

            }
        }

        /// <summary>
        /// Removes the selected tab and the first settings entry with the same "room\nick" key. The
        /// room itself is not left.
        /// </summary>
        private void ChatDelBtn_Click(object sender, EventArgs e)
        {
            TabPage tp = ChatTC.SelectedTab;
            if (tp == null)
                return;
            ChatControl cc = tp.Controls[0] as ChatControl;
            string jid = cc.JID + "\\" + cc.Nick;
            ChatTC.TabPages.Remove(tp);

            int ix = Settings.Default.ChatJIDs.IndexOf(jid);
            if (ix != -1)
            {
                Settings.Default.ChatJIDs.RemoveAt(ix);
                Settings.Default.Save();
            }

        }

        /// <summary>
        /// Only saves the flag; see MainFrm_Load for when it takes effect.
        /// </summary>
        private void InvalidCertCB_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.AcceptInvalidServerCertificate = InvalidCertCB.Checked;
            Settings.Default.Save();

        }

        /// <summary>
        /// Returns true for every certificate, whatever the policy errors.
        /// </summary>
        bool jabberClient1_OnInvalidCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

        /// <summary>
        /// Builds a tree that mirrors the element hierarchy. Each node is labeled with the opening
        /// tag, the text from the first '&lt;' to the first '&gt;'. For example, "&lt;li
        /// rel=x&gt;&lt;p&gt;a&lt;/p&gt;&lt;/li&gt;" gives "&lt;li rel=x&gt;". Without a '&lt;' the
        /// whole text is the label. An element whose OuterHtml is null is skipped along with its
        /// children.
        /// </summary>
        static void Add(System.Windows.Forms.HtmlElement elem, System.Windows.Forms.TreeNodeCollection nodes)
        {
            string outerHtml = elem.OuterHtml;
            if(outerHtml != null)
            {
                var ixf = outerHtml.IndexOf('<');
                System.Windows.Forms.TreeNode tn;
                if(ixf != -1)
                {
                    tn = nodes.Add(outerHtml.Substring(ixf, outerHtml.IndexOf('>') - ixf + 1));
                }
                else
                    tn = nodes.Add(outerHtml);

                foreach(System.Windows.Forms.HtmlElement subE in elem.Children)
                    Add(subE, tn.Nodes);
            }
		}

        /// <summary>
        /// Runs the same posting pass as a timer tick.
        /// </summary>
        private void btnCheck_Click(object sender, EventArgs e)
        {
            AddLoad(false);
        }

        /// <summary>
        /// With onlyLoad set, which happens right after the page loads, it only records each
        /// entry's current text as a baseline. Otherwise it posts new or changed entries. The tree
        /// view and raw HTML tab are rebuilt on every call.
        /// </summary>
        void AddLoad(bool onlyLoad)
        {
            var doc = webBrowser1.Document;
            // The page is announced only once per navigation. announced is set before sending, so
            // a failed post is not retried on later ticks. Each room is re-joined before its post.
            if (!onlyLoad && m_connected && announced != navigatingTo)
            {
                announced = navigatingTo;
                jabberClient1.Presence(PresenceType.available, doc.Title, "visible", -1);
                foreach (TabPage tp in ChatTC.TabPages)
                {
                    ChatControl cc = tp.Controls[0] as ChatControl;
                    Room r = Join(cc.JID, cc.Nick);
                    try
                    {
                        r.PublicMessage("Załączamy relację => " + doc.Title);
                    }
                    catch (Exception ex)
                    {
                        ToLog(string.Format("PublicMessageError: {0}", ex.Message));
                    }
                }
            }

            // Looks for the element with id "main", then its direct child with id "trunk", then
            // that child's direct child with id "main". The first child of the last one is taken
            // as the list of entries. If any step is missing, liveBlog stays null, the tree is
            // left empty and nothing is posted.
            var eldiv = webBrowser1.Document.GetElementById("main");
            HtmlElement liveBlog = null;
            if (eldiv != null)
                foreach (HtmlElement eldTrunk in eldiv.Children)
                {
                    string idTrunk = eldTrunk.GetAttribute("id");
                    if (idTrunk == "trunk")
                    {
                        foreach (HtmlElement eldLiveBlog in eldTrunk.Children)
                        {
                            string idLiveBlog = eldLiveBlog.GetAttribute("id");
                            if (idLiveBlog == "main")
                            {
                                if (eldLiveBlog.Children.Count > 0)
                                {
                                    liveBlog = eldLiveBlog.Children[0];
                                    break;
                                }
                            }
                        }
                        if (liveBlog != null)
                            break;
                    }
                }


            treeView1.Nodes.Clear();
            if (liveBlog != null)
            {
                Add(liveBlog, treeView1.Nodes);
                textBox2.Text = liveBlog.OuterHtml;
                // Baseline recording and posting both happen only while connected. A page loaded
                // while offline therefore has no baseline, and all of its entries are posted on
                // the first tick after connecting.
                if (m_connected)
                {
                    // Entries are visited from last to first, so posts go out in reverse document
                    // order.
                    for (int j = liveBlog.Children.Count - 1; j >= 0; j--)
                    {
                        HtmlElement el = liveBlog.Children[j];
                        string content = string.Empty;
                        // An entry's text is the inner text of its second child, or empty when it
                        // has fewer than two children.
                        if (el.Children.Count > 1)
                            if (el.Children[1] != null)
                                content = el.Children[1].InnerText;
                        foreach (TabPage tp in ChatTC.TabPages)
                        {
                            ChatControl cc = tp.Controls[0] as ChatControl;
                            Room r = muc.GetRoom(new JID(cc.JID));

                            // Entries with the same rel value on one page share a key in each
                            // room, so only the text of the last one visited is tracked for that
                            // key.
                            string key = webBrowser1.Url.AbsoluteUri + cc.JID + el.GetAttribute("rel");

                            MessageInfo mi = null;
                            if (komunikaty.ContainsKey(key))
                                mi = komunikaty[key];

                            // Only a new key or changed text leads to a post, so each tick sends
                            // just the differences.
                            if (mi == null || mi.LastContent != content)
                            {
                                // Recording without posting keeps entries already present when the
                                // page loads from being sent on the first tick.
                                if (onlyLoad)
                                {
                                    if (mi == null)
                                        komunikaty[key] = mi = new MessageInfo();
                                    mi.LastContent = content;

                                }
                                else
                                {
                                    try
                                    {
                                        jabber.protocol.client.Message m;
                                        // For a known entry, the id of the previous message sent
                                        // for that key is passed as the last argument. A new entry
                                        // gets null, and its MessageInfo is created only after the
                                        // send succeeds. If PublicMessage throws, nothing is
                                        // updated, so the same content is tried again on the next
                                        // tick.
                                        if (mi != null)
                                        {
                                            m = r.PublicMessage(content, null, null, null, mi.LastMsgId);
                                        }
                                        else
                                        {
                                            m = r.PublicMessage(content, null, null, null, null);
                                            komunikaty[key] = mi = new MessageInfo();
                                        }
                                        mi.LastMsgId = m.ID;
                                        mi.LastContent = content;
                                    }
                                    catch (Exception ex)
                                    {
                                        ToLog(string.Format("PublicMessageError: {0}", ex.Message));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }



        private void webBrowser1_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
            // Maximum follows the browser's MaximumProgress. A CurrentProgress of -1 is ignored.
            // If the current value exceeds Maximum, Maximum is raised first, because setting Value
            // above Maximum throws.
            if (toolStripProgressBar1.Maximum != (int)e.MaximumProgress)
                toolStripProgressBar1.Maximum = (int)e.MaximumProgress;
            if (e.CurrentProgress != -1)
            {
                if (toolStripProgressBar1.Maximum < (int)e.CurrentProgress)
                    toolStripProgressBar1.Maximum = (int)e.CurrentProgress;
                toolStripProgressBar1.Value = (int)e.CurrentProgress;
            }
        }

        /// <summary>
        /// Per-key state for AddLoad: the text last posted or recorded, and the id of the message
        /// that carried it.
        /// </summary>
        private class MessageInfo
        {
            public string LastContent;
            public string LastMsgId;
        }

        /// <summary>
        /// Fires every 15000 ms. It is enabled once the watched page completes and disabled when a
        /// new allowed navigation starts.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            AddLoad(false);
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // DocumentCompleted can fire for inner frames with their own URLs. Only the load whose
            // URL equals navigatingTo records the baseline and starts the timer.
            if (e.Url.AbsoluteUri == navigatingTo)
            {
                AddLoad(true);
                timer1.Enabled = true;
            }
        }

        private void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {

        }

        private void webBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Only URLs starting with one of the two fixed prefixes may load; every other
            // navigation is cancelled. An allowed one stops the timer until that page completes
            // and records its URL.
            if (e.Url.AbsoluteUri.StartsWith("http://eurosport.onet.pl/") || e.Url.AbsoluteUri.StartsWith("http://sport.onet.pl/"))
            {
                timer1.Enabled = false;
                navigatingTo = e.Url.AbsoluteUri;
            }
            else
                e.Cancel = true;
        }

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                // Releases the registry key opened when the form was constructed.
                applicationRegistryKey.Close();
				if(components != null)
				{
                    components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnCheck = new System.Windows.Forms.Button();
            this.InvalidCertCB = new System.Windows.Forms.CheckBox();
            this.ConnectBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.tcMeasurementsGraph = new System.Windows.Forms.TabControl();
            this.tpMeasurements = new System.Windows.Forms.TabPage();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.panel4 = new System.Windows.Forms.Panel();
            this.DirectoryBtn = new System.Windows.Forms.Button();
            this.tpChat = new System.Windows.Forms.TabPage();
            this.ChatTC = new System.Windows.Forms.TabControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.ChatDelBtn = new System.Windows.Forms.Button();
            this.ChatAddBtn = new System.Windows.Forms.Button();
            this.XMPPLogTP = new System.Windows.Forms.TabPage();
            this.LogTP = new System.Windows.Forms.TabPage();
            this.logTB = new System.Windows.Forms.TextBox();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.cmsMeasurementsList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiAddLvMeasurements = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiDeleteLvMeasurements = new System.Windows.Forms.ToolStripMenuItem();
            this.sb = new System.Windows.Forms.StatusBar();
            this.pnlCon = new System.Windows.Forms.StatusBarPanel();
            this.pnlSSL = new System.Windows.Forms.StatusBarPanel();
            this.pnlPresence = new System.Windows.Forms.StatusBarPanel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.xmppDebugger1 = new muzzle.XmppDebugger();
            this.jabberClient1 = new jabber.client.JabberClient(this.components);
            this.rosterManager1 = new jabber.client.RosterManager(this.components);
            this.muc = new jabber.connection.ConferenceManager(this.components);
            this.pubSubManager1 = new jabber.connection.PubSubManager(this.components);
            this.panel1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.tcMeasurementsGraph.SuspendLayout();
            this.tpMeasurements.SuspendLayout();
            this.panel4.SuspendLayout();
            this.tpChat.SuspendLayout();
            this.panel2.SuspendLayout();
            this.XMPPLogTP.SuspendLayout();
            this.LogTP.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.cmsMeasurementsList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlCon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlSSL)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlPresence)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnCheck);
            this.panel1.Controls.Add(this.InvalidCertCB);
            this.panel1.Controls.Add(this.ConnectBtn);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.tbName);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // btnCheck
            // 
            resources.ApplyResources(this.btnCheck, "btnCheck");
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.UseVisualStyleBackColor = true;
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            // 
            // InvalidCertCB
            // 
            resources.ApplyResources(this.InvalidCertCB, "InvalidCertCB");
            this.InvalidCertCB.Name = "InvalidCertCB";
            this.InvalidCertCB.UseVisualStyleBackColor = true;
            this.InvalidCertCB.CheckedChanged += new System.EventHandler(this.InvalidCertCB_CheckedChanged);
            // 
            // ConnectBtn
            // 
            resources.ApplyResources(this.ConnectBtn, "ConnectBtn");
            this.ConnectBtn.Name = "ConnectBtn";
            this.ConnectBtn.UseVisualStyleBackColor = true;
            this.ConnectBtn.Click += new System.EventHandler(this.ConnectBtn_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbName
            // 
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripProgressBar1});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            resources.ApplyResources(this.toolStripProgressBar1, "toolStripProgressBar1");
            // 
            // tcMeasurementsGraph
            // 
            this.tcMeasurementsGraph.Controls.Add(this.tpMeasurements);
            this.tcMeasurementsGraph.Controls.Add(this.tpChat);
            this.tcMeasurementsGraph.Controls.Add(this.XMPPLogTP);
            this.tcMeasurementsGraph.Controls.Add(this.LogTP);
            this.tcMeasurementsGraph.Controls.Add(this.tabPage1);
            this.tcMeasurementsGraph.Controls.Add(this.tabPage4);
            resources.ApplyResources(this.tcMeasurementsGraph, "tcMeasurementsGraph");
            this.tcMeasurementsGraph.Name = "tcMeasurementsGraph";
            this.tcMeasurementsGraph.SelectedIndex = 0;
            // 
            // tpMeasurements
            // 
            this.tpMeasurements.Controls.Add(this.webBrowser1);
            this.tpMeasurements.Controls.Add(this.panel4);
            resources.ApplyResources(this.tpMeasurements, "tpMeasurements");
            this.tpMeasurements.Name = "tpMeasurements";
            this.tpMeasurements.UseVisualStyleBackColor = true;
            // 
            // webBrowser1
            // 
            resources.ApplyResources(this.webBrowser1, "webBrowser1");
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Url = new System.Uri("http://sport.onet.pl", System.UriKind.Absolute);
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.webBrowser1.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.webBrowser1_Navigated);
            this.webBrowser1.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser1_Navigating);
            this.webBrowser1.ProgressChanged += new System.Windows.Forms.WebBrowserProgressChangedEventHandler(this.webBrowser1_ProgressChanged);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.DirectoryBtn);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // DirectoryBtn
            // 
            resources.ApplyResources(this.DirectoryBtn, "DirectoryBtn");
            this.DirectoryBtn.Name = "DirectoryBtn";
            this.DirectoryBtn.UseVisualStyleBackColor = true;
            this.DirectoryBtn.Click += new System.EventHandler(this.DirectoryBtn_Click);
            // 
            // tpChat
            // 
            this.tpChat.Controls.Add(this.ChatTC);
            this.tpChat.Controls.Add(this.panel2);
            resources.ApplyResources(this.tpChat, "tpChat");
            this.tpChat.Name = "tpChat";
            this.tpChat.UseVisualStyleBackColor = true;
            // 
            // ChatTC
            // 
            resources.ApplyResources(this.ChatTC, "ChatTC");
            this.ChatTC.Name = "ChatTC";
            this.ChatTC.SelectedIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.ChatDelBtn);
            this.panel2.Controls.Add(this.ChatAddBtn);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // ChatDelBtn
            // 
            resources.ApplyResources(this.ChatDelBtn, "ChatDelBtn");
            this.ChatDelBtn.Name = "ChatDelBtn";
            this.ChatDelBtn.UseVisualStyleBackColor = true;
            this.ChatDelBtn.Click += new System.EventHandler(this.ChatDelBtn_Click);
            // 
            // ChatAddBtn
            // 
            resources.ApplyResources(this.ChatAddBtn, "ChatAddBtn");
            this.ChatAddBtn.Name = "ChatAddBtn";
            this.ChatAddBtn.UseVisualStyleBackColor = true;
            this.ChatAddBtn.Click += new System.EventHandler(this.ChatAddBtn_Click);
            // 
            // XMPPLogTP
            // 
            this.XMPPLogTP.Controls.Add(this.xmppDebugger1);
            resources.ApplyResources(this.XMPPLogTP, "XMPPLogTP");
            this.XMPPLogTP.Name = "XMPPLogTP";
            this.XMPPLogTP.UseVisualStyleBackColor = true;
            // 
            // LogTP
            // 
            this.LogTP.Controls.Add(this.logTB);
            resources.ApplyResources(this.LogTP, "LogTP");
            this.LogTP.Name = "LogTP";
            this.LogTP.UseVisualStyleBackColor = true;
            // 
            // logTB
            // 
            resources.ApplyResources(this.logTB, "logTB");
            this.logTB.Name = "logTB";
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.textBox2);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // textBox2
            // 
            resources.ApplyResources(this.textBox2, "textBox2");
            this.textBox2.Name = "textBox2";
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.treeView1);
            resources.ApplyResources(this.tabPage4, "tabPage4");
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // treeView1
            // 
            resources.ApplyResources(this.treeView1, "treeView1");
            this.treeView1.Name = "treeView1";
            // 
            // contextMenuStrip1
            // 
            this.cmsMeasurementsList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiAddLvMeasurements,
            this.toolStripSeparator1,
            this.tsmiDeleteLvMeasurements});
            this.cmsMeasurementsList.Name = "contextMenuStrip1";
            resources.ApplyResources(this.cmsMeasurementsList, "cmsMeasurementsList");
            // 
            // tsmiAddLvMeasurements
            // 
            this.tsmiAddLvMeasurements.Name = "tsmiAddLvMeasurements";
            resources.ApplyResources(this.tsmiAddLvMeasurements, "tsmiAddLvMeasurements");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // tsmiDeleteLvMeasurements
            // 
            this.tsmiDeleteLvMeasurements.Name = "tsmiDeleteLvMeasurements";
            resources.ApplyResources(this.tsmiDeleteLvMeasurements, "tsmiDeleteLvMeasurements");
            // 
            // sb
            // 
            resources.ApplyResources(this.sb, "sb");
            this.sb.Name = "sb";
            this.sb.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.pnlCon,
            this.pnlSSL,
            this.pnlPresence});
            this.sb.ShowPanels = true;
            // 
            // pnlCon
            // 
            this.pnlCon.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            resources.ApplyResources(this.pnlCon, "pnlCon");
            // 
            // pnlSSL
            // 
            resources.ApplyResources(this.pnlSSL, "pnlSSL");
            // 
            // pnlPresence
            // 
            resources.ApplyResources(this.pnlPresence, "pnlPresence");
            this.pnlPresence.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            // 
            // timer1
            // 
            this.timer1.Interval = 15000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // xmppDebugger1
            // 
            resources.ApplyResources(this.xmppDebugger1, "xmppDebugger1");
            this.xmppDebugger1.ErrorColor = System.Drawing.Color.Red;
            this.xmppDebugger1.Name = "xmppDebugger1";
            this.xmppDebugger1.OtherColor = System.Drawing.Color.Green;
            this.xmppDebugger1.OverrideFrom = null;
            this.xmppDebugger1.ReceiveColor = System.Drawing.Color.Orange;
            this.xmppDebugger1.SendColor = System.Drawing.Color.Blue;
            this.xmppDebugger1.Stream = this.jabberClient1;
            this.xmppDebugger1.TextColor = System.Drawing.SystemColors.WindowText;
            // 
            // jabberClient1
            // 
            this.jabberClient1.AutoReconnect = 30F;
            this.jabberClient1.AutoStartCompression = true;
            this.jabberClient1.AutoStartTLS = true;
            this.jabberClient1.InvokeControl = this;
            this.jabberClient1.KeepAlive = 30F;
            this.jabberClient1.LocalCertificate = null;
            this.jabberClient1.Password = null;
            this.jabberClient1.User = null;
            this.jabberClient1.OnMessage += new jabber.client.MessageHandler2(this.jabberClient1_OnMessage);
            this.jabberClient1.OnIQ += new jabber.client.IQHandler(this.jabberClient1_OnIQ);
            this.jabberClient1.OnAuthError += new jabber.protocol.ProtocolHandler(this.jabberClient1_OnAuthError);
            this.jabberClient1.OnRegistered += new jabber.client.IQHandler(this.jabberClient1_OnRegistered);
            this.jabberClient1.OnRegisterInfo += new jabber.client.RegisterInfoHandler(this.jabberClient1_OnRegisterInfo);
            this.jabberClient1.OnError += new bedrock.ExceptionHandler(this.jabberClient1_OnError);
            this.jabberClient1.OnStreamError += new jabber.protocol.ProtocolHandler(this.jabberClient1_OnStreamError);
            this.jabberClient1.OnAuthenticate += new bedrock.ObjectHandler(this.jabberClient1_OnAuthenticate);
            this.jabberClient1.OnConnect += new jabber.connection.StanzaStreamHandler(this.jabberClient1_OnConnect);
            this.jabberClient1.OnDisconnect += new bedrock.ObjectHandler(this.jabberClient1_OnDisconnect);
            // 
            // rosterManager1
            // 
            this.rosterManager1.AutoAllow = jabber.client.AutoSubscriptionHanding.AllowIfAsked;
            this.rosterManager1.OverrideFrom = null;
            this.rosterManager1.Stream = this.jabberClient1;
            // 
            // muc
            // 
            this.muc.OverrideFrom = null;
            this.muc.Stream = this.jabberClient1;
            this.muc.OnJoin += new jabber.connection.RoomEvent(this.muc_OnJoin);
            this.muc.OnRoomConfig += new jabber.connection.ConfigureRoom(this.muc_OnRoomConfig);
            this.muc.OnRoomMessage += new jabber.client.MessageHandler2(this.muc_OnRoomMessage);
            this.muc.OnPrivateMessage += new jabber.client.MessageHandler2(this.muc_OnPrivateMessage);
            this.muc.OnSelfMessage += new jabber.client.MessageHandler2(this.muc_OnSelfMessage);
            this.muc.OnSubjectChange += new jabber.client.MessageHandler2(this.muc_OnSubjectChange);
            this.muc.OnParticipantJoin += new jabber.connection.RoomParticipantEvent(this.muc_OnParticipantJoin);
            this.muc.OnParticipantPresenceChange += new jabber.connection.RoomParticipantEvent(this.muc_OnParticipantPresenceChange);
            // 
            // pubSubManager1
            // 
            this.pubSubManager1.OverrideFrom = null;
            this.pubSubManager1.Stream = this.jabberClient1;
            // 
            // MainFrm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tcMeasurementsGraph);
            this.Controls.Add(this.sb);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Name = "MainFrm";
            this.Load += new System.EventHandler(this.MainFrm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.tcMeasurementsGraph.ResumeLayout(false);
            this.tpMeasurements.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.tpChat.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.XMPPLogTP.ResumeLayout(false);
            this.LogTP.ResumeLayout(false);
            this.LogTP.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.cmsMeasurementsList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlCon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlSSL)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlPresence)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        private System.Windows.Forms.TextBox logTB;
        private JabberClient jabberClient1;
        private RosterManager rosterManager1;
        private System.Windows.Forms.StatusBar sb;
        private System.Windows.Forms.StatusBarPanel pnlCon;
        private System.Windows.Forms.StatusBarPanel pnlSSL;
        private System.Windows.Forms.StatusBarPanel pnlPresence;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbName;
        
        private System.Windows.Forms.Panel panel2;
        ConferenceManager muc;
        private System.Windows.Forms.Button ConnectBtn;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Button DirectoryBtn;
        private System.Windows.Forms.TabControl ChatTC;
        private System.Windows.Forms.Button ChatDelBtn;
        private System.Windows.Forms.Button ChatAddBtn;
        private System.Windows.Forms.TabPage XMPPLogTP;
        private XmppDebugger xmppDebugger1;
        private System.Windows.Forms.CheckBox InvalidCertCB;
        private System.Windows.Forms.TabPage LogTP;


        private System.Windows.Forms.ToolTip toolTip1;
        PubSubManager pubSubManager1;
        private ContextMenuStrip cmsMeasurementsList;
        private ToolStripMenuItem tsmiDeleteLvMeasurements;
        private ToolStripMenuItem tsmiAddLvMeasurements;
        private ToolStripSeparator toolStripSeparator1;
        private WebBrowser webBrowser1;
        private System.Windows.Forms.Button btnCheck;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.TreeView treeView1;
        private ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.Timer timer1;
    }
}
