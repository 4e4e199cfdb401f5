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
    const BindingFlags BF = BindingFlags.NonPublic | BindingFlags.Instance;
    FrmPogaduszki f = new FrmPogaduszki();
    Timer timer = new Timer();
    List<Func<Form, bool>> answers = new List<Func<Form, bool>>();
    List<JabberClient> outsiders = new List<JabberClient>();
    string trust;
    Room bob;

    public SimpleXmppTests()
    {
        // NodeServer takes only a trusted certificate: Mono trusts the PEM files here, named by
        // subject hash (CN=localhost: ce275665).
        string dir = Environment.GetEnvironmentVariable("HOME") + "/.config/.mono/new-certs/Trust/";
        if (!File.Exists(dir + "ce275665.0")) { Directory.CreateDirectory(dir); File.Copy(AppDomain.CurrentDomain.BaseDirectory + "/../../../../server/data/localhost.crt", trust = dir + "ce275665.0"); }
        timer.Tick += (s, e) =>
        {
            foreach (Form x in Application.OpenForms.Cast<Form>().Where(x => x.Modal && x.Visible).ToList())
                if (!answers.Remove(answers.FirstOrDefault(h => h(x)))) x.DialogResult = DialogResult.Cancel;
        };
        timer.Start();
        f.Show();
    }

    public void Dispose()
    {
        timer.Dispose();
        outsiders.ForEach(jc => jc.Close());
        f.Dispose();
        if (trust != null) File.Delete(trust);
    }

    static T P<T>(object o, string n, Type t = null) => (T)(t ?? o.GetType()).GetField(n, BF).GetValue(o);
    T G<T>(string n) => P<T>(f, n);
    string Text(string n) => G<StatusBarPanel>(n).Text;
    string Info => G<TextBox>("tbInfo").Text;
    void C(string n, params object[] a) => typeof(FrmPogaduszki).GetMethod(n, BF).Invoke(f, a);
    void Menu(string n, TreeNode node) { typeof(FrmPogaduszki).GetField("RightMouseClickedNode", BF).SetValue(f, node); C("contextMenuStrip1_" + n, null, EventArgs.Empty); }
    void Select(TreeNode n) => C(n is NodeMessage ? "MessagesTV_AfterSelect" : "treeView1_AfterSelect", null, new TreeViewEventArgs(n));
    void Key(Keys k) => C("MessagesTV_KeyUp", null, new KeyEventArgs(k));
    static void W(Func<bool> c) => Assert.True(TestUtil.WaitFor(c));
    void Answer<T>(Action<T> fill, DialogResult r = DialogResult.OK) where T : Form =>
        answers.Add(x => { if (!(x is T)) return false; fill((T)x); x.DialogResult = r; return true; });

    NodeServer Account(string user)
    {
        Answer<FrmServerSelect>(d => { d.Server = "localhost"; d.User = user; d.Resource = "t"; P<TextBox>(d, "PasswordTB").Text = "secret"; });
        C("OpenServerBtn_Click", null, EventArgs.Empty);
        var n = G<TreeView>("leftTreeView").Nodes.OfType<NodeServer>().Last();
        W(() => n.JabberClient.IsAuthenticated);
        return n;
    }

    // A new user: the failed login asks "Create new account?", yes, then the server's form.
    NodeServer NewAccount()
    {
        string user = TestUtil.Unique("s");
        answers.Add(x => x.Text == "Authentication error" && (x.DialogResult = DialogResult.OK) != 0);
        Answer<XDataForm>(x => { var i = P<Dictionary<string, Control>>(x, "m_inputs"); i["username"].Text = user; i["password"].Text = "secret"; });
        return Account(user);
    }

    NodeRoom OpenRoom()
    {
        var n = NewAccount();
        Answer<FrmRoomSelect>(d => { d.Room = TestUtil.Unique("r"); d.Server = "conference.localhost"; d.Nick = "me"; });
        Menu("Join", n);
        var r = n.Nodes.OfType<NodeRoom>().Single();
        W(() => r.Connected);
        return r;
    }

    JabberClient Outsider(NodeRoom room = null)
    {
        var jc = TestUtil.Client("bob");
        jc.InvokeControl = f;
        outsiders.Add(jc);
        jc.Connect();
        W(() => jc.IsAuthenticated);
        if (room == null) return jc;
        bob = new ConferenceManager(new System.ComponentModel.Container()) { Stream = jc }.GetRoom(room.Room.JID.Bare + "/bob");
        bob.Join();
        W(() => bob.IsParticipating);
        return jc;
    }

    static TreeNode Find(TreeNodeCollection c, string text) =>
        c.Cast<TreeNode>().Select(x => x.Text == text ? x : Find(x.Nodes, text)).FirstOrDefault(x => x != null);

    [Fact]
    public void AddAccountAndTrace()
    {
        var n = Account("alice");
        Assert.Equal("ConnectedSSLAvailable", Text("pnlCon") + Text("pnlSSL") + Text("pnlPresence"));
        Assert.EndsWith("/t", n.Text);
        Select(n);
        Assert.Contains("<bind", G<TabPage>("tabPage3").Controls[0].Controls[0].Text);
    }

    [Fact]
    public void WrongPasswordNewAccount() => NewAccount();

    [Fact]
    public void EditConnectDisconnectRemove()
    {
        var n = Account("alice");
        Menu("ServerDisconnect", n);
        W(() => n.Text.EndsWith("(disconnected)"));
        Answer<FrmServerSelect>(d => { Assert.Null(d.Password); d.Resource = "edited"; });
        Menu("ServerEdit", n);
        Menu("ServerConnect", n);
        W(() => n.JabberClient.IsAuthenticated && n.JabberClient.JID.Resource == "edited");
        Menu("ServerRemove", n);
        W(() => n.TreeView == null);
    }

    [Fact]
    public void RemoveDisconnectedAccount()
    {
        var n = Account("alice");
        Menu("ServerDisconnect", n);
        W(() => n.Text.EndsWith("(disconnected)"));
        Menu("ServerRemove", n);
        W(() => n.TreeView == null);
    }

    [Fact]
    public void F2EditsTheSelectedAccount()
    {
        var aliceAccount = Account("alice");
        var bobAccount = Account("bob");
        string user = null;
        typeof(FrmPogaduszki).GetField("RightMouseClickedNode", BF).SetValue(f, aliceAccount);
        Select(bobAccount);
        Answer<FrmServerSelect>(d => user = d.User, DialogResult.Cancel);
        C("treeView1_KeyUp", null, new KeyEventArgs(Keys.F2));
        Assert.Equal("bob", user);
    }

    [Fact]
    public void RoomParticipantsLeaveJoinRemove()
    {
        var r = OpenRoom();
        string seen = "";
        var jc = Outsider(r);
        jc.OnReadText += (s, t) => seen += t;
        jc.Write(new Presence(jc.Document) { To = bob.JID.Bare + "/bob", Show = "away", Status = "brb" });
        W(() => r.Nodes.Count == 1 && r.Nodes[0].Text == "bob [away] [brb]");
        Select(r.Nodes[0]);
        Assert.Contains("Show: away", Info);
        Answer<FrmLeaving>(d => d.Leaving = "gone");
        Menu("LeavePart", r);
        W(() => !r.Connected && r.Nodes.Count == 0 && seen.Contains("<status>gone</status>"));
        Menu("JoinPart", r);
        W(() => r.Connected && r.Nodes.Count == 1);
        Answer<FrmLeaving>(d => { });
        Menu("RoomRemove", r);
        W(() => r.TreeView == null);
    }

    [Fact]
    public void RoomSubject()
    {
        var r = OpenRoom();
        string start = null;
        Answer<FrmRoomSubject>(d => d.Subject = "news");
        Menu("RoomSubject", r);
        W(() => r.Room.Subject == "news");
        Answer<FrmRoomSubject>(d => start = d.Subject, DialogResult.Cancel);
        Menu("RoomSubject", r);
        Assert.Equal("news", start);
        Select(r);
        Assert.EndsWith("Subject:news", Info);
    }

    [Fact]
    public void MessageTree()
    {
        var r = OpenRoom();
        var jc = Outsider(r);
        var mt = G<TreeView>("MessagesTV");
        TreeNodeCollection A = mt.Nodes, B = new TreeView().Nodes;
        NodeMessage last = null;
        jc.OnMessage += (s, m, h) => { if (m.Body != null) NodeServer.AddNode(m, B, null, ref last); };
        Select(r);
        bob.PublicMessage("one", null, "b1");
        W(() => Find(A, "bob: one") != null);
        Answer<FrmInputText>(d => d.InputText = "two");
        Key(Keys.Insert);
        W(() => Find(B, "me: two") != null);
        bob.PublicMessage("three");
        Select(Find(A, "bob: one"));
        Answer<FrmInputText>(d => d.InputText = "re");
        Key(Keys.Insert);
        foreach (var t in new[] { A, B })
            W(() => Find(t, "me: re")?.Parent?.Text == "bob: one");
        Select(Find(A, "me: re"));
        Key(Keys.Delete);
        Assert.Null(Find(A, "me: re"));
        Select(Find(A, "bob: one"));
        Key(Keys.Space);
        Assert.True(mt.SelectedNode == Find(A, "me: two") && ((NodeMessage)mt.SelectedNode).Read);
    }

    [Fact]
    public void VCardPicture()
    {
        var n = NewAccount();
        var pb = G<PictureBox>("pictureBox1");
        var fd = G<OpenFileDialog>("openFileDialog1");
        string png = Path.GetTempFileName() + ".png";
        new Bitmap(8, 6).Save(png);
        answers.Add(x => { P<ComboBox>(fd, "fileNameComboBox", typeof(FileDialog)).Text = png; P<Button>(fd, "openSaveButton", typeof(FileDialog)).PerformClick(); return true; });
        C("pictureBox1_DoubleClick", pb, EventArgs.Empty);
        Menu("SetVCard", n);
        pb.Image = null;
        Menu("GetVCard", n);
        W(() => pb.Image?.Size == new Size(8, 6));
    }

    [Fact]
    public void PriorityPanel()
    {
        var n = Account("alice");
        int start = n.Priority, dialog = 0;
        string presence = null;
        n.JabberClient.OnReadText += (s, t) => { if (t.StartsWith("<presence")) presence = t; };
        Select(n);
        foreach (var b in new[] { MouseButtons.Left, MouseButtons.Left, MouseButtons.Right })
            C("sb_PanelClick", null, new StatusBarPanelClickEventArgs(G<StatusBarPanel>("pnlPriority"), b, 1, 0, 0));
        Assert.Equal("Priority: " + (start + 1), Text("pnlPriority"));
        // sent at once: the server sends the account's own presence back with the new priority
        W(() => presence != null && presence.Contains("<priority>" + (start + 1) + "</priority>"));
        Answer<FrmServerSelect>(d => dialog = d.Priority, DialogResult.Cancel);
        C("OpenServerBtn_Click", null, EventArgs.Empty);
        Assert.Equal(start + 1, dialog);
    }

    [Fact]
    public void LocationKeptAcrossRestart()
    {
        var mc = G<MapControl>("mcLocation");
        var tb = G<TrackBar>("tbLocationScale");
        tb.Value = tb.Value == 3 ? 4 : 3;
        foreach (string m in new[] { "OnMouseDown", "OnMouseMove", "OnMouseUp" })
            typeof(MapControl).GetMethod(m, BF).Invoke(mc, new object[] { new MouseEventArgs(MouseButtons.Left, 1, m[7], 0, 0) });
        Settings.Default.Reload();
        using (var again = new FrmPogaduszki())
        {
            again.Show();
            var mc2 = P<MapControl>(again, "mcLocation");
            Assert.Equal(new[] { mc.Latitude, mc.Longitude, mc.LonScale }, new[] { mc2.Latitude, mc2.Longitude, mc2.LonScale });
        }
    }

    [Fact]
    public void QueriesAnswered()
    {
        var n = Account("alice");
        var d = Outsider().Document;
        foreach (string ns in new[] { "jabber:iq:version", "jabber:iq:time", "jabber:iq:last" })
        {
            IQ iq = new IQ(d) { Type = IQType.get, To = n.JabberClient.JID }, res = null;
            iq.AppendChild(d.CreateElement("query", ns));
            outsiders[0].Tracker.BeginIQ(iq, (s, x, o) => res = x, null);
            W(() => res?.Type == IQType.result && res.Query.NamespaceURI == ns);
        }
    }

    [Fact]
    public void FormMessageAnswered()
    {
        var n = Account("alice");
        var jc = Outsider();
        Data got = null, x = new Data(jc.Document) { Type = "form" };
        jc.OnMessage += (s, m, h) => got = got ?? m["x", "jabber:x:data"] as Data;
        x.AddField("color");
        var msg = new Message(jc.Document) { To = n.JabberClient.JID };
        msg.AppendChild(x);
        Answer<XDataForm>(d => P<Dictionary<string, Control>>(d, "m_inputs")["color"].Text = "green");
        jc.Write(msg);
        W(() => got != null);
        Assert.Equal("submit green", got.Type + " " + got.GetFields()[0].Val);
    }

    [Fact]
    public void AddNodeAndRecurFind()
    {
        var tv = new TreeView().Nodes;
        NodeMessage last = null;
        foreach (string s in "a1 a2 b3 b4 c5:3;d c6 a7:1 d8:zz".Split(' '))
        {
            string[] t = s.Substring(1).Split(':');
            NodeServer.AddNode(new Message(new XmlDocument()) { From = "r@c/" + s[0], ID = t[0], Thread = t.Length > 1 ? t[1] : null }, tv, null, ref last);
        }
        Func<TreeNodeCollection, string> dump = null;
        dump = c => string.Join(" ", c.Cast<NodeMessage>().Select(x => x.Thread + (x.Nodes.Count > 0 ? "(" + dump(x.Nodes) + ")" : "")));
        // a thread found at any depth wins; else the same sender: a sibling, another: a reply
        Assert.Equal("1(7(8)) 2(3(5 6) 4)", dump(tv));
    }
}
