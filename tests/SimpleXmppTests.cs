/*
 * Drives the chat main form by calling its private event handlers and reading its private fields
 * through reflection, against an XMPP server on localhost. The handlers open modal dialogs. A
 * timer answers each one with the first queued answer callback that claims it, or cancels it when
 * none does. Helper methods sign in existing users, register new ones after a failed login, join
 * rooms and connect a second client named "bob" to act from outside. Every wait pumps the message
 * loop, so handlers, dialogs and network callbacks all run on the test thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using csmapcontrol;
using jabber.client;
using jabber.connection;
using jabber.protocol.client;
using jabber.protocol.x;
using muzzle;
using SimpleXMPP;
using SimpleXMPP.Properties;
using Xunit;
using Message = jabber.protocol.client.Message;

// FrmPogaduszki's jobs via its handlers against the local server; a timer answers dialogs.
public class SimpleXmppTests : IDisposable
{
    /// <summary>
    /// Every reflective lookup uses these flags, because the handlers and controls under test are
    /// private instance members.
    /// </summary>
    const BindingFlags NonPublicInstance = BindingFlags.NonPublic | BindingFlags.Instance;
    FrmPogaduszki frm = new FrmPogaduszki();
    Timer timer = new Timer();
    /// <summary>
    /// Each answer returns true only when it has claimed and answered the dialog it is given. A
    /// claimed answer is removed, so it is used once.
    /// </summary>
    List<Func<Form, bool>> answers = new List<Func<Form, bool>>();
    /// <summary>
    /// Clients opened by Outsider, kept so Dispose can close them.
    /// </summary>
    List<JabberClient> outsiders = new List<JabberClient>();
    /// <summary>
    /// Path of the certificate this instance copied. It stays null when the file already existed,
    /// so Dispose deletes only what this instance created.
    /// </summary>
    string trust;
    /// <summary>
    /// Bob's side of the room, set only when Outsider is given a room.
    /// </summary>
    Room bobRoom;

    public SimpleXmppTests()
    {
        // NodeServer takes only a trusted certificate: Mono trusts the PEM files here, named by
        // subject hash (CN=localhost: ce275665).
        string dir = Environment.GetEnvironmentVariable("HOME") + "/.config/.mono/new-certs/Trust/";
        // The source path climbs from the test binary's directory to the server's data folder.
        if (!File.Exists(dir + "ce275665.0")) { Directory.CreateDirectory(dir); File.Copy(AppDomain.CurrentDomain.BaseDirectory + "/../../../../server/data/localhost.crt", trust = dir + "ce275665.0"); }
        timer.Tick += (sender, e) =>
        {
            // The list is copied with ToList because answering closes dialogs and changes
            // OpenForms. FirstOrDefault runs the answers in order until one claims the dialog.
            // Remove(null) returns false, so an unclaimed dialog gets Cancel.
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(open => open.Modal && open.Visible).ToList())
                if (!answers.Remove(answers.FirstOrDefault(answer => answer(dialog)))) dialog.DialogResult = DialogResult.Cancel;
        };
        // Ticks fire only while a message loop runs, that is inside a dialog's modal loop or in
        // WaitFor's DoEvents.
        timer.Start();
        frm.Show();
    }

    public void Dispose()
    {
        // Stopped first so no tick answers dialogs while the form is being torn down.
        timer.Dispose();
        outsiders.ForEach(jc => jc.Close());
        frm.Dispose();
        if (trust != null) File.Delete(trust);
    }

    /// <summary>
    /// declaringType is needed for private fields declared on a base class, which GetField does not
    /// return when called on the derived type, as with the FileDialog fields in VCardPicture.
    /// </summary>
    static T Field<T>(object owner, string name, Type declaringType = null) => (T)(declaringType ?? owner.GetType()).GetField(name, NonPublicInstance).GetValue(owner);
    T FormField<T>(string name) => Field<T>(frm, name);
    string PanelText(string name) => FormField<StatusBarPanel>(name).Text;
    string Info => FormField<TextBox>("tbInfo").Text;
    void Call(string handler, params object[] args) => typeof(FrmPogaduszki).GetMethod(handler, NonPublicInstance).Invoke(frm, args);
    /// <summary>
    /// Context-menu handlers act on RightMouseClickedNode rather than on a sender, so it is set
    /// first; Menu("Join", account) calls contextMenuStrip1_Join.
    /// </summary>
    void Menu(string item, TreeNode node) { typeof(FrmPogaduszki).GetField("RightMouseClickedNode", NonPublicInstance).SetValue(frm, node); Call("contextMenuStrip1_" + item, null, EventArgs.Empty); }
    /// <summary>
    /// Message nodes go to the messages tree's handler and all other nodes to the left tree's.
    /// </summary>
    void Select(TreeNode node) => Call(node is NodeMessage ? "MessagesTV_AfterSelect" : "treeView1_AfterSelect", null, new TreeViewEventArgs(node));
    void MessagesKey(Keys key) => Call("MessagesTV_KeyUp", null, new KeyEventArgs(key));
    /// <summary>
    /// Fails the test when the condition is still false at WaitFor's timeout.
    /// </summary>
    static void WaitUntil(Func<bool> condition) => Assert.True(TestUtil.WaitFor(condition));
    /// <summary>
    /// Claims only dialogs of type T, lets fill set their fields, then closes them with result.
    /// </summary>
    void Answer<T>(Action<T> fill, DialogResult result = DialogResult.OK) where T : Form =>
        answers.Add(dialog => { if (!(dialog is T)) return false; fill((T)dialog); dialog.DialogResult = result; return true; });

    NodeServer Account(string user)
    {
        // Queued before the click, because the click shows the dialog modally and does not return
        // until the timer answers it.
        Answer<FrmServerSelect>(dialog => { dialog.Server = "localhost"; dialog.User = user; dialog.Resource = "t"; Field<TextBox>(dialog, "PasswordTB").Text = "secret"; });
        Call("OpenServerBtn_Click", null, EventArgs.Empty);
        // The account just added is the last server node in the tree.
        var account = FormField<TreeView>("leftTreeView").Nodes.OfType<NodeServer>().Last();
        WaitUntil(() => account.JabberClient.IsAuthenticated);
        return account;
    }

    // A new user: the failed login asks "Create new account?", yes, then the server's form.
    NodeServer NewAccount()
    {
        // A fresh name makes the login fail, which leads to the registration path.
        string user = TestUtil.Unique("s");
        // Claims the dialog by its title. The assigned OK is nonzero, so the lambda returns true
        // after setting the result.
        answers.Add(dialog => dialog.Text == "Authentication error" && (dialog.DialogResult = DialogResult.OK) != 0);
        // m_inputs maps the registration form's field names to their input controls.
        Answer<XDataForm>(dialog => { var inputs = Field<Dictionary<string, Control>>(dialog, "m_inputs"); inputs["username"].Text = user; inputs["password"].Text = "secret"; });
        return Account(user);
    }

    NodeRoom OpenRoom()
    {
        var account = NewAccount();
        Answer<FrmRoomSelect>(dialog => { dialog.Room = TestUtil.Unique("r"); dialog.Server = "conference.localhost"; dialog.Nick = "me"; });
        Menu("Join", account);
        // Single also checks that the new account holds exactly one room.
        var room = account.Nodes.OfType<NodeRoom>().Single();
        WaitUntil(() => room.Connected);
        return room;
    }

    JabberClient Outsider(NodeRoom room = null)
    {
        var jc = TestUtil.Client("bob");
        // Bob's events are raised through the form, so they run when WaitFor pumps messages.
        jc.InvokeControl = frm;
        outsiders.Add(jc);
        jc.Connect();
        WaitUntil(() => jc.IsAuthenticated);
        if (room == null) return jc;
        // Bob joins the same room with the nick "bob".
        bobRoom = new ConferenceManager(new System.ComponentModel.Container()) { Stream = jc }.GetRoom(room.Room.JID.Bare + "/bob");
        bobRoom.Join();
        WaitUntil(() => bobRoom.IsParticipating);
        return jc;
    }

    /// <summary>
    /// Depth-first: returns the first node whose Text matches, or null.
    /// </summary>
    static TreeNode Find(TreeNodeCollection nodes, string text) =>
        nodes.Cast<TreeNode>().Select(node => node.Text == text ? node : Find(node.Nodes, text)).FirstOrDefault(found => found != null);

    [Fact]
    public void AddAccountAndTrace()
    {
        var account = Account("alice");
        // The expected text is the three panels joined together: "Connected", "SSL", "Available".
        Assert.Equal("ConnectedSSLAvailable", PanelText("pnlCon") + PanelText("pnlSSL") + PanelText("pnlPresence"));
        Assert.EndsWith("/t", account.Text);
        Select(account);
        // Selecting the account shows its traffic log in tabPage3, which must contain the resource
        // bind.
        Assert.Contains("<bind", FormField<TabPage>("tabPage3").Controls[0].Controls[0].Text);
    }

    [Fact]
    public void WrongPasswordNewAccount() => NewAccount();

    [Fact]
    public void EditConnectDisconnectRemove()
    {
        var account = Account("alice");
        Menu("ServerDisconnect", account);
        WaitUntil(() => account.Text.EndsWith("(disconnected)"));
        // The edit dialog must not carry the password. The resource changes to "edited", and the
        // reconnect below proves the change took effect.
        Answer<FrmServerSelect>(dialog => { Assert.Null(dialog.Password); dialog.Resource = "edited"; });
        Menu("ServerEdit", account);
        Menu("ServerConnect", account);
        WaitUntil(() => account.JabberClient.IsAuthenticated && account.JabberClient.JID.Resource == "edited");
        Menu("ServerRemove", account);
        // A node's TreeView becomes null once it is removed from the tree.
        WaitUntil(() => account.TreeView == null);
    }

    [Fact]
    public void RemoveDisconnectedAccount()
    {
        var account = Account("alice");
        Menu("ServerDisconnect", account);
        WaitUntil(() => account.Text.EndsWith("(disconnected)"));
        Menu("ServerRemove", account);
        WaitUntil(() => account.TreeView == null);
    }

    [Fact]
    public void F2EditsTheSelectedAccount()
    {
        var aliceAccount = Account("alice");
        var bobAccount = Account("bob");
        string user = null;
        // The right-click node is set to alice, yet F2 must edit the selected account, bob.
        typeof(FrmPogaduszki).GetField("RightMouseClickedNode", NonPublicInstance).SetValue(frm, aliceAccount);
        Select(bobAccount);
        // Cancel leaves the account unchanged; only the user shown in the dialog is captured.
        Answer<FrmServerSelect>(dialog => user = dialog.User, DialogResult.Cancel);
        Call("treeView1_KeyUp", null, new KeyEventArgs(Keys.F2));
        Assert.Equal("bob", user);
    }

    [Fact]
    public void RoomParticipantsLeaveJoinRemove()
    {
        var room = OpenRoom();
        string seen = "";
        var jc = Outsider(room);
        jc.OnReadText += (sender, text) => seen += text;
        // Bob sets show and status on his own occupant JID; the room relays the presence to the
        // program.
        jc.Write(new Presence(jc.Document) { To = bobRoom.JID.Bare + "/bob", Show = "away", Status = "brb" });
        WaitUntil(() => room.Nodes.Count == 1 && room.Nodes[0].Text == "bob [away] [brb]");
        Select(room.Nodes[0]);
        Assert.Contains("Show: away", Info);
        Answer<FrmLeaving>(dialog => dialog.Leaving = "gone");
        Menu("LeavePart", room);
        // seen collects bob's raw received text, where the leave message must arrive as a status.
        WaitUntil(() => !room.Connected && room.Nodes.Count == 0 && seen.Contains("<status>gone</status>"));
        Menu("JoinPart", room);
        WaitUntil(() => room.Connected && room.Nodes.Count == 1);
        // An empty fill accepts the dialog's default leave message.
        Answer<FrmLeaving>(dialog => { });
        Menu("RoomRemove", room);
        WaitUntil(() => room.TreeView == null);
    }

    [Fact]
    public void RoomSubject()
    {
        var room = OpenRoom();
        string start = null;
        Answer<FrmRoomSubject>(dialog => dialog.Subject = "news");
        Menu("RoomSubject", room);
        WaitUntil(() => room.Room.Subject == "news");
        // Reopening shows the current subject; Cancel keeps it.
        Answer<FrmRoomSubject>(dialog => start = dialog.Subject, DialogResult.Cancel);
        Menu("RoomSubject", room);
        Assert.Equal("news", start);
        Select(room);
        Assert.EndsWith("Subject:news", Info);
    }

    [Fact]
    public void MessageTree()
    {
        var room = OpenRoom();
        var jc = Outsider(room);
        var messagesTree = FormField<TreeView>("MessagesTV");
        // bobsTree belongs to a detached TreeView. Bob fills it with the same AddNode the program
        // uses, so threading can be compared on both sides.
        TreeNodeCollection programTree = messagesTree.Nodes, bobsTree = new TreeView().Nodes;
        NodeMessage last = null;
        // Messages without a body are skipped.
        jc.OnMessage += (sender, msg, handled) => { if (msg.Body != null) NodeServer.AddNode(msg, bobsTree, null, ref last); };
        Select(room);
        bobRoom.PublicMessage("one", null, "b1");
        WaitUntil(() => Find(programTree, "bob: one") != null);
        Answer<FrmInputText>(dialog => dialog.InputText = "two");
        // With the room selected, Insert sends a new message typed into FrmInputText.
        MessagesKey(Keys.Insert);
        WaitUntil(() => Find(bobsTree, "me: two") != null);
        bobRoom.PublicMessage("three");
        Select(Find(programTree, "bob: one"));
        Answer<FrmInputText>(dialog => dialog.InputText = "re");
        // With a message selected, Insert replies to it; the reply must sit under "bob: one" in
        // both trees.
        MessagesKey(Keys.Insert);
        foreach (var tree in new[] { programTree, bobsTree })
            WaitUntil(() => Find(tree, "me: re")?.Parent?.Text == "bob: one");
        Select(Find(programTree, "me: re"));
        // Delete removes the selected node from the program's tree.
        MessagesKey(Keys.Delete);
        Assert.Null(Find(programTree, "me: re"));
        Select(Find(programTree, "bob: one"));
        // The assertion expects Space on "bob: one" to select "me: two" and mark it read.
        MessagesKey(Keys.Space);
        Assert.True(messagesTree.SelectedNode == Find(programTree, "me: two") && ((NodeMessage)messagesTree.SelectedNode).Read);
    }

    [Fact]
    public void VCardPicture()
    {
        var account = NewAccount();
        var picture = FormField<PictureBox>("pictureBox1");
        var fileDialog = FormField<OpenFileDialog>("openFileDialog1");
        string png = Path.GetTempFileName() + ".png";
        // An 8×6 image, whose size is what the test later expects back from the server.
        new Bitmap(8, 6).Save(png);
        // Answers the file dialog's modal loop by typing the path into its private combo box and
        // clicking open. It always returns true, so it claims the first modal dialog it sees.
        answers.Add(dialog => { Field<ComboBox>(fileDialog, "fileNameComboBox", typeof(FileDialog)).Text = png; Field<Button>(fileDialog, "openSaveButton", typeof(FileDialog)).PerformClick(); return true; });
        Call("pictureBox1_DoubleClick", picture, EventArgs.Empty);
        Menu("SetVCard", account);
        // Cleared so the later wait proves that the picture was loaded from the server's vCard.
        picture.Image = null;
        Menu("GetVCard", account);
        WaitUntil(() => picture.Image?.Size == new Size(8, 6));
    }

    [Fact]
    public void PriorityPanel()
    {
        var account = Account("alice");
        int start = account.Priority, dialogPriority = 0;
        string presence = null;
        account.JabberClient.OnReadText += (sender, text) => { if (text.StartsWith("<presence")) presence = text; };
        Select(account);
        // Two left clicks and one right click; the assertion expects a net rise of one.
        foreach (var button in new[] { MouseButtons.Left, MouseButtons.Left, MouseButtons.Right })
            Call("sb_PanelClick", null, new StatusBarPanelClickEventArgs(FormField<StatusBarPanel>("pnlPriority"), button, 1, 0, 0));
        Assert.Equal("Priority: " + (start + 1), PanelText("pnlPriority"));
        // sent at once: the server sends the account's own presence back with the new priority
        WaitUntil(() => presence != null && presence.Contains("<priority>" + (start + 1) + "</priority>"));
        // The server dialog must show the new priority.
        Answer<FrmServerSelect>(dialog => dialogPriority = dialog.Priority, DialogResult.Cancel);
        Call("OpenServerBtn_Click", null, EventArgs.Empty);
        Assert.Equal(start + 1, dialogPriority);
    }

    [Fact]
    public void LocationKeptAcrossRestart()
    {
        var map = FormField<MapControl>("mcLocation");
        var scaleBar = FormField<TrackBar>("tbLocationScale");
        // Toggles between 3 and 4 so the value always differs from before.
        scaleBar.Value = scaleBar.Value == 3 ? 4 : 3;
        // Presses, moves and releases the left button. X is the code of the eighth character ('D'
        // 68, 'M' 77, 'U' 85), so the pointer moves right between press and release.
        foreach (string mouseHandler in new[] { "OnMouseDown", "OnMouseMove", "OnMouseUp" })
            typeof(MapControl).GetMethod(mouseHandler, NonPublicInstance).Invoke(map, new object[] { new MouseEventArgs(MouseButtons.Left, 1, mouseHandler[7], 0, 0) });
        // Reload drops the in-memory settings, so the second form sees only what was saved.
        Settings.Default.Reload();
        using (var again = new FrmPogaduszki())
        {
            again.Show();
            var mapAgain = Field<MapControl>(again, "mcLocation");
            Assert.Equal(new[] { map.Latitude, map.Longitude, map.LonScale }, new[] { mapAgain.Latitude, mapAgain.Longitude, mapAgain.LonScale });
        }
    }

    [Fact]
    public void QueriesAnswered()
    {
        var account = Account("alice");
        // The outsider's document builds the queries, and outsiders[0] is that client.
        var doc = Outsider().Document;
        foreach (string ns in new[] { "jabber:iq:version", "jabber:iq:time", "jabber:iq:last" })
        {
            IQ iq = new IQ(doc) { Type = IQType.get, To = account.JabberClient.JID }, res = null;
            iq.AppendChild(doc.CreateElement("query", ns));
            outsiders[0].Tracker.BeginIQ(iq, (sender, answer, state) => res = answer, null);
            // Each namespace must get a result whose query has the same namespace.
            WaitUntil(() => res?.Type == IQType.result && res.Query.NamespaceURI == ns);
        }
    }

    [Fact]
    public void FormMessageAnswered()
    {
        var account = Account("alice");
        var jc = Outsider();
        Data got = null, form = new Data(jc.Document) { Type = "form" };
        // ?? keeps the first data form received.
        jc.OnMessage += (sender, answer, handled) => got = got ?? answer["x", "jabber:x:data"] as Data;
        form.AddField("color");
        var msg = new Message(jc.Document) { To = account.JabberClient.JID };
        msg.AppendChild(form);
        // The program shows the incoming form as an XDataForm, which is filled in here and
        // submitted.
        Answer<XDataForm>(dialog => Field<Dictionary<string, Control>>(dialog, "m_inputs")["color"].Text = "green");
        jc.Write(msg);
        WaitUntil(() => got != null);
        Assert.Equal("submit green", got.Type + " " + got.GetFields()[0].Val);
    }

    [Fact]
    public void AddNodeAndRecurFind()
    {
        var tree = new TreeView().Nodes;
        NodeMessage last = null;
        // Each token is a sender letter, then an id, then an optional thread after a colon; "a7:1"
        // means from a, id 7, thread "1".
        foreach (string sent in "a1 a2 b3 b4 c5:3;d c6 a7:1 d8:zz".Split(' '))
        {
            string[] idAndThread = sent.Substring(1).Split(':');
            // The sender letter becomes the resource of the room JID.
            NodeServer.AddNode(new Message(new XmlDocument()) { From = "r@c/" + sent[0], ID = idAndThread[0], Thread = idAndThread.Length > 1 ? idAndThread[1] : null }, tree, null, ref last);
        }
        Func<TreeNodeCollection, string> dump = null;
        // Prints each node's Thread, with its children in parentheses.
        dump = nodes => string.Join(" ", nodes.Cast<NodeMessage>().Select(node => node.Thread + (node.Nodes.Count > 0 ? "(" + dump(node.Nodes) + ")" : "")));
        // a thread found at any depth wins; else the same sender: a sibling, another: a reply
        Assert.Equal("1(7(8)) 2(3(5 6) 4)", dump(tree));
    }
}
