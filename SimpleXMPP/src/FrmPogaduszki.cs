/*
 * Main chat window that ties XMPP connections and rooms to a WinForms tree, a message tree, a
 * status bar and a map. The left tree holds server, room and participant nodes. Selecting a node,
 * right-clicking it or pressing a key on it sets one of the selection fields, and the context menu
 * and key handlers act on that stored node. Closing a server or room records in a shared static
 * dictionary whether the node should also be removed, then asks the connection to close. Map
 * position and scale, plus presence priority, are written to application settings so they carry
 * over to the next session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using jabber.connection;
using jabber.protocol.client;
using jabber.connection.sasl;
using jabber;
using jabber.client;
using jabber.protocol.x;
using jabber.protocol.iq;
using muzzle;
using SimpleXMPP.Properties;
using csmapcontrol;

namespace SimpleXMPP
{
    public partial class FrmPogaduszki : Form
    {
        
        /// <summary>
        /// Last room chosen in the left tree; Insert on the message tree sends into this room.
        /// Selecting a participant or server leaves it unchanged.
        /// </summary>
        private Room LeftTreeSelectedRoom = null;
        /// <summary>
        /// Set only when a server node is selected and cleared on every other selection, so
        /// priority clicks in the status bar act only while a server is selected.
        /// </summary>
        private NodeServer LeftTreeSelectedServer = null;
        private TreeNode LeftTreeSelectedNode = null;
        /// <summary>
        /// Keyed by server node; the value is true when the close should also remove the node. It
        /// is internal static so code outside this form instance can read it. The first request for
        /// a node fixes its value until the entry is taken out.
        /// </summary>
        internal static Dictionary<NodeServer, bool> _serversForCloseWithOrWithoutRemoving =
            new Dictionary<NodeServer, bool>();
        /// <summary>
        /// Same scheme as the server dictionary, for rooms that are being left.
        /// </summary>
        internal static Dictionary<NodeRoom, bool> _roomsForCloseWithOrWithoutRemoving =
            new Dictionary<NodeRoom, bool>();
        private NodeMessage MessageSelectedMessage = null;
        /// <summary>
        /// Node under the last right-click, which may differ from the selected node because a
        /// right-click does not change the selection. It is null when the click landed on empty
        /// tree space.
        /// </summary>
        private TreeNode RightMouseClickedNode = null;
        private System.Windows.Forms.StatusBar sb;
        private System.Windows.Forms.StatusBarPanel pnlCon;
        private System.Windows.Forms.StatusBarPanel pnlSSL;
        private System.Windows.Forms.StatusBarPanel pnlPresence;
        private SplitContainer splitContainer1;
        private TreeView leftTreeView;
        private Panel panel1;
        private TabControl tabControl1;
        private TabPage MessagesTP;
        private TabPage tpInfo;
        private TextBox tbInfo;
        /// <summary>
        /// Source of message ids for AddMessage; Next() gives a non-negative int that is sent as
        /// its decimal string.
        /// </summary>
        private System.Random rndm = new Random();
        private ContextMenuStrip contextMenuStrip1;
        private PictureBox pictureBox1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private OpenFileDialog openFileDialog1;
        private TreeView MessagesTV;
        private System.ComponentModel.IContainer components = null;
        private StatusBarPanel pnlPriority;
        private TabPage tpLocation;
        private MapControl mcLocation;
        private TrackBar tbLocationScale;
        public FrmPogaduszki()
        {
            InitializeComponent();
        }

        private void Connect(JabberClient jc) {
            jc.Connect();
        }

        /// <summary>
        /// Fills the Information tab for participants and rooms. For a server, it moves that
        /// server's debugger control into the Trace tab. Clearing the tab first keeps only one
        /// server's trace shown at a time.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e) {
            LeftTreeSelectedNode = e.Node;
            LeftTreeSelectedServer = null;
            if (LeftTreeSelectedNode is NodeParticipant) {
                /* Participant */
                RoomParticipant roomParticipant = ((NodeParticipant)LeftTreeSelectedNode).Participant;
                tbInfo.Text = string.Format("Nick: {0}\r\nRoom JID: {1}\r\nReal JID:{2}\r\nRole: {3}\r\nAffiliation: {4}\r\nPresence:\r\n\tShow: {5}\r\n\tStatus: {6}",
                    roomParticipant.Nick, roomParticipant.NickJID, roomParticipant.RealJID, roomParticipant.Role, roomParticipant.Affiliation,
                    roomParticipant.Presence.Show, roomParticipant.Presence.Status);
            }
            else if (LeftTreeSelectedNode is NodeRoom) {
                /* Room root */
                LeftTreeSelectedRoom = ((NodeRoom)LeftTreeSelectedNode).Room;
                tbInfo.Text = string.Format("JID: {0}\r\nNick: {1}\r\nSubject:{2}", 
                    LeftTreeSelectedRoom.JID, LeftTreeSelectedRoom.Nickname, LeftTreeSelectedRoom.Subject);
            }
            else if (LeftTreeSelectedNode is NodeServer) {
                /* Server */
                LeftTreeSelectedServer = (NodeServer)LeftTreeSelectedNode;
                tabPage3.Controls.Clear();
                tabPage3.Controls.Add(LeftTreeSelectedServer.xmppDebugger1);                
            }
        }

        private void contextMenuStrip1_ServerConnect(object sender, EventArgs e) {
            if(RightMouseClickedNode is NodeServer)
                ((NodeServer)RightMouseClickedNode).JabberClient.Connect();
        }

        private void contextMenuStrip1_ServerDisconnect(object sender, EventArgs e) {
            CloseServerWithOrWithoutRemoving(RightMouseClickedNode as NodeServer, false);
        }

        /// <summary>
        /// ContainsKey guards Dictionary.Add, which would throw on a second close request for the
        /// same node. A repeated request keeps the first remove flag but still calls Close again.
        /// </summary>
        private void CloseServerWithOrWithoutRemoving(NodeServer serverToClose, bool remove) {
            if (!_serversForCloseWithOrWithoutRemoving.ContainsKey(serverToClose))
                _serversForCloseWithOrWithoutRemoving.Add(serverToClose, remove);
            serverToClose.JabberClient.Close();
        }
        private void contextMenuStrip1_ServerRemove(object sender, EventArgs e) {
            CloseServerWithOrWithoutRemoving(RightMouseClickedNode as NodeServer, true);
        }

        private void contextMenuStrip1_LeavePart(object sender, EventArgs e) {
            CloseRoomWithOrWithoutRemoving((NodeRoom)RightMouseClickedNode, false);
        }

        private void contextMenuStrip1_JoinPart(object sender, EventArgs e) {
            ((NodeRoom)RightMouseClickedNode).Room.Join();
        }

        private void contextMenuStrip1_RoomRemove(object sender, EventArgs e) {
            CloseRoomWithOrWithoutRemoving((NodeRoom)RightMouseClickedNode, true);
        }

        /// <summary>
        /// Pre-fills the dialog with the room's current subject and sends the new one only when the
        /// user confirms with OK.
        /// </summary>
        private void contextMenuStrip1_RoomSubject(object sender, EventArgs e) {
            NodeRoom nodeRoom = (NodeRoom)RightMouseClickedNode;
            using (FrmRoomSubject queryForm = new FrmRoomSubject()) {
                string subject = nodeRoom.Room.Subject;
                if (queryForm.ShowDialog(this, subject) == DialogResult.OK)
                    nodeRoom.Room.SetSubject(queryForm.Subject, "");
            }
        }

        /// <summary>
        /// Nothing changes on Cancel. On OK the remove flag is recorded before Leave, so the flag
        /// is already in place when the room reports that it has been left. The text entered in the
        /// dialog goes with the leave request.
        /// </summary>
        private void CloseRoomWithOrWithoutRemoving(NodeRoom roomToClose, bool remove) {
            using (FrmLeaving queryForm = new FrmLeaving()) {
                if (queryForm.ShowDialog(this, null) == DialogResult.OK) {
                    if (!_roomsForCloseWithOrWithoutRemoving.ContainsKey(roomToClose))
                        _roomsForCloseWithOrWithoutRemoving.Add(roomToClose, remove);
                    roomToClose.Room.Leave(queryForm.Leaving);
                }
            }
        }
        
        /// <summary>
        /// Given to NodeServer.GetVCard as a callback that shows the fetched vCard image in the
        /// Image tab.
        /// </summary>
        private void DoGetVCard(Image image) {
            pictureBox1.Image = image;
        }

        private void contextMenuStrip1_GetVCard(object sender, EventArgs e) {
            if (RightMouseClickedNode is NodeServer) 
                ((NodeServer)RightMouseClickedNode).GetVCard(new DoGetVCardDel(DoGetVCard));
        }

        /// <summary>
        /// Publishes whatever the Image tab currently shows, which can be a file loaded by
        /// double-clicking the picture.
        /// </summary>
        private void contextMenuStrip1_SetVCard(object sender, EventArgs e) {
            if (RightMouseClickedNode is NodeServer)
                ((NodeServer)RightMouseClickedNode).SetVCard(pictureBox1.Image);
        }

        /// <summary>
        /// The room JID is built with the room as user part, the chosen server as domain and the
        /// nick as resource. The new room node is attached under the server node before Join is
        /// called.
        /// </summary>
        private void contextMenuStrip1_Join(object sender, EventArgs e) {
            using (FrmRoomSelect queryForm = new FrmRoomSelect()) {
                if (queryForm.ShowDialog(this, null) == DialogResult.OK) {
                    NodeServer nodeServer = (NodeServer)RightMouseClickedNode;
                    Room room = nodeServer.muc.GetRoom(new JID(queryForm.Room, queryForm.Server, queryForm.Nick));
                    nodeServer.Nodes.Add(new NodeRoom(room, nodeServer));
                    room.Join();
                }
            }
        }

        /// <summary>
        /// Rebuilds the menu on every opening from the node under the last right-click.
        /// Participants get no specific items. Rooms get Leave or Join depending on Connected, plus
        /// Subject and Remove. Connected servers get room, vCard, disconnect and remove items;
        /// disconnected servers get Connect and Edit. The separator before the always-present Add
        /// server item appears only when earlier items exist, so a click on empty space shows just
        /// that one item.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            contextMenuStrip1.Items.Clear();
            ToolStripItem item;
            if (RightMouseClickedNode is NodeParticipant) {
            }
            else if (RightMouseClickedNode is NodeRoom) {
                NodeRoom node = RightMouseClickedNode as NodeRoom;
                if (node.Connected)
                    item = new ToolStripMenuItem(Resources.idsRoomLeave, null, contextMenuStrip1_LeavePart);
                else
                    item = new ToolStripMenuItem(Resources.idsRoomJoin, null, contextMenuStrip1_JoinPart);
                contextMenuStrip1.Items.Add(item);
                item = new ToolStripMenuItem(Resources.idsRoomSubject, null, contextMenuStrip1_RoomSubject);
                contextMenuStrip1.Items.Add(item);
                item = new ToolStripSeparator();
                contextMenuStrip1.Items.Add(item);
                item = new ToolStripMenuItem(Resources.idsRoomRemove, null, contextMenuStrip1_RoomRemove);
                contextMenuStrip1.Items.Add(item);
            }
            else if (RightMouseClickedNode is NodeServer) {
                NodeServer node = RightMouseClickedNode as NodeServer;
                if (node.Connected) {
                    item = new ToolStripMenuItem(Resources.idsServerRoomOpen, null, contextMenuStrip1_Join, Keys.Insert);
                    contextMenuStrip1.Items.Add(item);
                    ToolStripMenuItem vcardMenu = new ToolStripMenuItem(Resources.idsServerVCard);
                    contextMenuStrip1.Items.Add(vcardMenu);
                    item = new ToolStripMenuItem(Resources.idsServerVcardGet, null, contextMenuStrip1_GetVCard);
                    vcardMenu.DropDownItems.Add(item);
                    item = new ToolStripMenuItem(Resources.idsServerVcardSet, null, contextMenuStrip1_SetVCard);
                    vcardMenu.DropDownItems.Add(item);
                    item = new ToolStripSeparator();
                    contextMenuStrip1.Items.Add(item);
                    item = new ToolStripMenuItem(Resources.idsServerDisconnect, null, contextMenuStrip1_ServerDisconnect);
                    contextMenuStrip1.Items.Add(item);
                    item = new ToolStripSeparator();
                    contextMenuStrip1.Items.Add(item);
                    item = new ToolStripMenuItem(Resources.idsServerRemove, null, contextMenuStrip1_ServerRemove, Keys.Delete);
                    contextMenuStrip1.Items.Add(item);
                }
                else {/* not connected */
                    item = new ToolStripMenuItem(Resources.idsServerConnect, null, contextMenuStrip1_ServerConnect);
                    contextMenuStrip1.Items.Add(item);
                    item = new ToolStripMenuItem(Resources.idsServerEdit, null, contextMenuStrip1_ServerEdit, Keys.F2);
                    contextMenuStrip1.Items.Add(item);
                }
            }
            if (contextMenuStrip1.Items.Count > 0) {
                item = new ToolStripSeparator();
                contextMenuStrip1.Items.Add(item);
            }
            item = new ToolStripMenuItem(Resources.idsServerAdd, null, OpenServerBtn_Click, Keys.Insert);
            contextMenuStrip1.Items.Add(item);
            e.Cancel = false;
        }

        /// <summary>
        /// Empty handler with the signature of a jabber-net IQ callback.
        /// </summary>
        public void VcardCallback(object sender, IQ iq, object data) {
        }

        /// <summary>
        /// The old image is disposed only after the new one is assigned, so the picture box never
        /// holds a disposed image. A cancelled dialog leaves the picture unchanged.
        /// </summary>
        private void pictureBox1_DoubleClick(object sender, EventArgs e) {
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK) {
                Image previous = pictureBox1.Image;
                pictureBox1.Image = Image.FromFile(openFileDialog1.FileName);
                if (previous != null)
                    previous.Dispose();
            }
        }

        private void MessagesTV_AfterSelect(object sender, TreeViewEventArgs e) {
            MessageSelectedMessage = (NodeMessage)e.Node;
        }

        /// <summary>
        /// Insert replies to the selected message in the room last selected on the left. Delete
        /// removes the selected message node together with its subtree. Space moves to the first
        /// unread message below the selected one and marks it read, so pressing it again moves on
        /// to the next unread message.
        /// </summary>
        private void MessagesTV_KeyUp(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                case Keys.Insert:
                    AddMessage(MessageSelectedMessage, LeftTreeSelectedRoom, null);
                    break;
                case Keys.Delete:
                    if (MessageSelectedMessage != null)
                        MessageSelectedMessage.Remove();
                    break;
                case Keys.Space:
                    if (MessageSelectedMessage == null)
                        break;
                    NodeMessage nextNotRead = RecurFindNotRead(MessageSelectedMessage.Nodes);
                    if (nextNotRead != null) {
                        MessagesTV.SelectedNode = nextNotRead;
                        nextNotRead.Read = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// A reply reuses the parent message's thread and pre-fills the dialog with its body.
        /// Nothing is sent when room is null, for example when Insert is pressed on a server node,
        /// or when the user cancels.
        /// </summary>
        private void AddMessage(NodeMessage message, Room room, JabberClient server){
            using (FrmInputText queryForm = new FrmInputText()) {
                string threadId = null;
                string id = rndm.Next().ToString();
                string initialText = null;
                if (message != null) {
                    threadId = message.Thread;
                    initialText = message._msg.Body;
                }
                if (queryForm.ShowDialog(this, initialText) == DialogResult.OK) {
                    if (room != null)
                        room.PublicMessage(queryForm.InputText, threadId, id);
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order search limited to descendants of the given collection. Each child
        /// is tested before its own subtree. For children A (read, with unread child A1) and B
        /// (unread), the search returns A1 before B. It returns null when every descendant is read
        /// or the collection is empty.
        /// </summary>
        private NodeMessage RecurFindNotRead(TreeNodeCollection nodes) {

            NodeMessage notvisitedNode = null;
            if (nodes != null) {
                for (int iNode = 0; iNode < nodes.Count; iNode++) {
                    NodeMessage nodeCurr = (NodeMessage)nodes[iNode];
                    if (!nodeCurr.Read) {
                        notvisitedNode = nodeCurr;
                        break;
                    }
                    else {/* Read */
                        notvisitedNode = RecurFindNotRead(nodeCurr.Nodes);
                        if (notvisitedNode != null)
                            break;
                    }
                }
            }
            return notvisitedNode;
        }

        /// <summary>
        /// A left click raises priority by one and a right click lowers it; other buttons change
        /// nothing. For example, priority 5 and a left click give 6, the panel reads "Priority: 6",
        /// and 6 is stored in the Priority setting.
        /// </summary>
        private void sb_PanelClick(object sender, StatusBarPanelClickEventArgs e) {
            /* only allowed at server selection */
            if(ReferenceEquals(e.StatusBarPanel, pnlPriority) && LeftTreeSelectedServer != null){
                bool changed = false;
                if(e.Button == MouseButtons.Left){
                    LeftTreeSelectedServer.JabberClient.Priority += 1;
                    changed = true;
                }
                else if (e.Button == MouseButtons.Right) {
                    LeftTreeSelectedServer.JabberClient.Priority -= 1;
                    changed = true;
                }
                if (changed) {
                    pnlPriority.Text = string.Format("Priority: {0}", LeftTreeSelectedServer.JabberClient.Priority);
                    Settings.Default.Priority = LeftTreeSelectedServer.JabberClient.Priority;
                }
            }
        }

        /// <summary>
        /// Passed to NodeServer as a prompt. It returns true only when the user presses OK to
        /// create an account after an authentication error.
        /// </summary>
        private bool DoCreateAccount() {
            return (DialogResult.OK == MessageBox.Show(this, "Create new account?",
                "Authentication error", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning));
        }

        private void DoShow() {
            MessageBox.Show("You have been disconnected by the server.  Registration is not enabled.", "Disconnected",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows a data form carried in a message modally. The response from the form is written to
        /// the given client after the dialog closes.
        /// </summary>
        void DoXDataFormWrite(jabber.protocol.client.Message msg, JabberClient jc) {
            using (XDataForm f = new XDataForm(msg)) {
                f.ShowDialog(this);
                jc.Write(f.GetResponse());
            }
        }

        private void contextMenuStrip1_ServerEdit(object sender, EventArgs e) {
            ServerEdit((NodeServer)RightMouseClickedNode);
        }

        /// <summary>
        /// Only fields whose values differ are assigned, so unchanged fields skip their property
        /// setters. A null password from the dialog keeps the previously stored password.
        /// </summary>
        private void ServerEdit(NodeServer nodeServer) {
            using (FrmServerSelect queryForm = new FrmServerSelect()) {
                queryForm.Server = nodeServer.Server;
                queryForm.User = nodeServer.User;
                queryForm.Resource = nodeServer.Resource;
                queryForm.Priority = nodeServer.Priority;
                if (queryForm.ShowDialog(this, null) == DialogResult.OK) {
                    if (nodeServer.Server != queryForm.Server)
                        nodeServer.Server = queryForm.Server;
                    if (nodeServer.User != queryForm.User)
                        nodeServer.User = queryForm.User;
                    if (nodeServer.Resource != queryForm.Resource)
                        nodeServer.Resource = queryForm.Resource;
                    if (nodeServer.Priority != queryForm.Priority)
                        nodeServer.Priority = queryForm.Priority;
                    if (queryForm.Password != null)/* if undefined then prev retained */
                        nodeServer.Password = queryForm.Password;
                }
            }
        }

        /// <summary>
        /// The node gets the form's component container, the status-bar panels, the message tree's
        /// nodes and three callbacks. This lets it update the UI and ask the user questions without
        /// holding other references to the form. It is added to the tree before connecting. A
        /// client that is already authenticated is closed instead of connected.
        /// </summary>
        private void OpenServerBtn_Click(object sender, EventArgs e) {
            using (FrmServerSelect queryForm = new FrmServerSelect()) {
                if (queryForm.ShowDialog(this, null) == DialogResult.OK) {
                    NodeServer nodeServer = new NodeServer(this, queryForm.Server, queryForm.User, queryForm.Password,
                        queryForm.Resource, queryForm.Priority,
                        components, pnlPresence, pnlCon, pnlSSL, MessagesTV.Nodes,
                        new CreateAccount(DoCreateAccount),
                        new ShowMsg(DoShow),
                        new XDataFormWrite(DoXDataFormWrite));

                    leftTreeView.Nodes.Add(nodeServer);
                    if (nodeServer.JabberClient.IsAuthenticated)
                        nodeServer.JabberClient.Close(true);
                    else
                        Connect(nodeServer.JabberClient);
                }
            }
        }

        /// <summary>
        /// When the UpdateRequired flag is set, Upgrade pulls earlier saved settings forward.
        /// Clearing the flag and saving makes this happen only once.
        /// </summary>
        private void FrmPogaduszki_Load(object sender, EventArgs e) {
            // Upgrade settings if needed, when first run after update -> upgrade settings
            if (Settings.Default.UpdateRequired) {
                Settings.Default.Upgrade();
                Settings.Default.UpdateRequired = false;
                Settings.Default.Save();
            }
            /* Position the map */
            mcLocation.Latitude = Settings.Default.MyLocationLat;
            mcLocation.Longitude = Settings.Default.MyLocationLon;
            // The stored scale index selects an entry of MapControl.DiscreteScales, so it must
            // stay within that array.
            mcLocation.LonScale = MapControl.DiscreteScales[Settings.Default.MyLocationScaleI];
            tbLocationScale.Minimum = 0;
            // Minimum and Maximum are set before Value, so Value is checked against the real scale
            // range. An index outside that range makes the TrackBar throw. Setting Value can raise
            // ValueChanged, which saves and applies the same scale.
            tbLocationScale.Maximum = MapControl.DiscreteScales.Length-1;
            tbLocationScale.Value = Settings.Default.MyLocationScaleI;
        }

        /// <summary>
        /// Each slider move is saved at once and turned into a map scale through the same index.
        /// </summary>
        private void tbLocationScale_ValueChanged(object sender, EventArgs e) {
            Settings.Default.MyLocationScaleI = tbLocationScale.Value;
            Settings.Default.Save();
            mcLocation.LonScale = MapControl.DiscreteScales[tbLocationScale.Value];
        }

        /// <summary>
        /// The map reports a continuous scale, which is mapped to the nearest discrete index so the
        /// slider can restore it later. For scales 0.5, 0.25 and 0.125 and a reported 0.2, the
        /// distances are 0.3, 0.05 and 0.075, so index 1 is stored. The strict less-than keeps the
        /// lower index on a tie.
        /// </summary>
        private void mcLocation_ViewChanged(double lat, double lon, double scale) {
            /* Save to settings for reuse */
            Settings.Default.MyLocationLat = mcLocation.Latitude;
            Settings.Default.MyLocationLon = mcLocation.Longitude;
            int indMin = 0;
            for(int indTest = 1; indTest < MapControl.DiscreteScales.Length; indTest++){
                if (Math.Abs(MapControl.DiscreteScales[indTest] - scale) <
                    Math.Abs(MapControl.DiscreteScales[indMin] - scale))
                    indMin = indTest;
            }
            Settings.Default.MyLocationScaleI = indMin;
            Settings.Default.Save();
        }

        /// <summary>
        /// Only the right button opens the menu. The node is saved first because the Opening
        /// handler reads RightMouseClickedNode to build the items.
        /// </summary>
        private void treeView1_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                /* find the node in question */
                Point treeFormPoint = e.Location;
                /* save it */
                RightMouseClickedNode = leftTreeView.GetNodeAt(treeFormPoint);
                /* Context menu works with screen coordinates */
                Point screenPoint = leftTreeView.PointToScreen(treeFormPoint);
                contextMenuStrip1.Show(screenPoint);
            }
        }

        /// <summary>
        /// Keys act on the selected node, not the right-clicked one. Insert composes a message,
        /// Pause closes without removing, Delete closes and removes, and F2 edits a server.
        /// </summary>
        private void treeView1_KeyUp(object sender, KeyEventArgs e) {
            if (LeftTreeSelectedNode is NodeServer) {
                NodeServer node = LeftTreeSelectedNode as NodeServer;
                switch (e.KeyCode) {
                    case Keys.Insert:
                        AddMessage(null, null, node.JabberClient);
                        break;
                    case Keys.Pause:
                        CloseServerWithOrWithoutRemoving(node, false);
                        break;
                    case Keys.Delete:
                        CloseServerWithOrWithoutRemoving(node, true);
                        break;
                    case Keys.F2:
                        ServerEdit(node);
                        break;
                }
            }
            else if (LeftTreeSelectedNode is NodeRoom) {
                NodeRoom node = LeftTreeSelectedNode as NodeRoom;
                switch (e.KeyCode) {
                    case Keys.Insert:
                        AddMessage(null, node.Room, null);
                        break;
                    case Keys.Pause:
                        CloseRoomWithOrWithoutRemoving(node, false);
                        break;
                    case Keys.Delete:
                        CloseRoomWithOrWithoutRemoving(node, true);
                        break;
                }
            }
            else if (LeftTreeSelectedNode is NodeMessage) {
                NodeMessage node = LeftTreeSelectedNode as NodeMessage;
                switch (e.KeyCode) {
                    case Keys.Insert:        
                        TreeNode nodeCurr = node;
                        while ((nodeCurr = nodeCurr.Parent) != null && nodeCurr is NodeMessage);
                        Room room = null;
                        if (nodeCurr != null && nodeCurr is NodeRoom)
                            room = ((NodeRoom)nodeCurr).Room;
                        JabberClient jabberClient = null;
                        if (nodeCurr != null && nodeCurr is NodeServer)
                            jabberClient = ((NodeServer)nodeCurr).JabberClient;
                        // The reply goes to the room or client found above the message. If the
                        // nearest non-message ancestor is neither a room nor a server, both stay
                        // null and nothing is sent.
                        AddMessage(node, room, jabberClient);
                        break;
                    case Keys.Delete:
                        if(node != null)
                            node.Remove();
                        break;
                }
            }
        }
    }
}
