using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using jabber.client;
using jabber.connection;
using jabber.protocol.client;
using Message = jabber.protocol.client.Message;
using muzzle;
using RelacjeSportoweOnetSpying;
using Xunit;

/// <summary>
/// MainFrm's jobs against the local server, through its own handlers; dialogs are answered by a
/// timer as a person would.
/// </summary>
public class RelacjeTests : IDisposable
{
    const BindingFlags BF = BindingFlags.NonPublic | BindingFlags.Instance;
    static readonly ApplicationSettingsBase S = (ApplicationSettingsBase)typeof(MainFrm).Assembly
        .GetType("RelacjeSportoweOnetSpying.Properties.Settings").GetProperty("Default").GetValue(null);
    static readonly string LoginFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Systemy\RelacjeSportoweOnetSpying\login.xml";
    MainFrm frm;
    JabberClient bob;
    int up;
    static System.Collections.Generic.List<Timer> timers = new System.Collections.Generic.List<Timer>();

    public RelacjeTests()
    {
        File.Delete(LoginFile);
        Fresh();
        S["JabberResource"] = TestUtil.Unique("r");
        S["AcceptInvalidServerCertificate"] = true;
        S.Save();
    }

    /// <summary>A first start: no settings kept yet.</summary>
    static void Fresh()
    {
        foreach (string f in Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "user.config", SearchOption.AllDirectories))
            if (f.Contains("/Tests_"))
                File.Delete(f);
        S.Reload();
    }

    public void Dispose()
    {
        if (bob != null)
            bob.Close();
        Stop();
        timers.ForEach(t => t.Dispose());
    }

    static object F(object o, string n) { return o.GetType().GetField(n, BF).GetValue(o); }
    static void Click(object o, string n) { o.GetType().GetMethod(n, BF).Invoke(o, new object[] { null, EventArgs.Empty }); }
    JabberClient Jc { get { return (JabberClient)F(frm, "jabberClient1"); } }
    string Panel(string n) { return ((StatusBarPanel)F(frm, n)).Text; }
    TabControl ChatTC { get { return (TabControl)F(frm, "ChatTC"); } }
    Room Room(string jid) { return ((ConferenceManager)F(frm, "muc")).GetRoom(jid); }

    /// <summary>A new start of the program: settings read again from disk.</summary>
    void Start()
    {
        Stop();
        up = 0;
        S.Reload();
        frm = new MainFrm();
        Jc.OnConnect += (s, st) => up++;
        Jc.OnDisconnect += s => up--;
        Jc.OnError += (s, ex) => up--;
        frm.Show();
    }

    void Stop()
    {
        if (frm == null)
            return;
        Jc.Close();
        TestUtil.WaitFor(() => up <= 0);
        frm.Dispose();
    }

    static void Answer<T>(Action<T> act, string title = null) where T : Form
    {
        Timer t = new Timer();
        timers.Add(t);
        t.Interval = 100;
        t.Tick += delegate
        {
            foreach (Form f in Application.OpenForms)
                if (f is T && !(f is MainFrm) && f.Visible && (title == null || f.Text == title))
                {
                    t.Dispose();
                    act((T)f);
                    f.DialogResult = DialogResult.OK;
                    return;
                }
        };
        t.Start();
    }

    void Login(string user, string password = "secret")
    {
        Answer<ClientLogin>(f =>
        {
            string[] v = { user, "localhost", password, "127.0.0.1" };
            int i = 0;
            foreach (string n in new[] { "tbUser", "tbServer", "tbPassword", "tbNetworkHost" })
                ((TextBox)F(f, n)).Text = v[i++];
        });
        Click(frm, "ConnectBtn_Click");
    }

    void LoggedIn()
    {
        Start();
        Login("alice");
        Assert.True(TestUtil.WaitFor(() => Jc.IsAuthenticated));
    }

    JabberClient Bob()
    {
        bob = TestUtil.Client("bob");
        bob.Connect();
        Assert.True(TestUtil.WaitFor(() => bob.IsAuthenticated));
        return bob;
    }

    [Fact]
    public void ConnectLogsInOverTlsShowsItAndConnectAgainDisconnects()
    {
        LoggedIn();
        Assert.Equal(new[] { "Connected", "SSL", "Available" }, new[] { Panel("pnlCon"), Panel("pnlSSL"), Panel("pnlPresence") });
        Click(frm, "ConnectBtn_Click");
        Assert.True(TestUtil.WaitFor(() => Panel("pnlPresence") == "Offline" && Panel("pnlCon") == "Disconnected"));
        string kept = null;
        Answer<ClientLogin>(f => kept = ((TextBox)F(f, "tbUser")).Text);
        Click(frm, "ConnectBtn_Click");
        Assert.Equal("alice", kept);
    }

    [Fact]
    public void NameBoxSetsTheResourceAndIsKept()
    {
        Start();
        ((TextBox)F(frm, "tbName")).Text = "relacje";
        Start();
        Assert.Equal("relacje", ((TextBox)F(frm, "tbName")).Text);
        Login("alice");
        Assert.True(TestUtil.WaitFor(() => Jc.IsAuthenticated));
        Assert.Equal("relacje", Jc.JID.Resource);
    }

    [Fact]
    public void CertificateBoxIsKeptAndAcceptsTheSelfSignedCertificateAtTheNextStart()
    {
        S["AcceptInvalidServerCertificate"] = false;
        S.Save();
        Start();
        Exception err = null;
        Jc.OnError += (s, ex) => err = ex;
        Login("alice");
        Assert.True(TestUtil.WaitFor(() => err != null));
        Assert.False(Jc.IsAuthenticated);
        ((CheckBox)F(frm, "InvalidCertCB")).Checked = true;
        LoggedIn();
        Assert.True(((CheckBox)F(frm, "InvalidCertCB")).Checked);
    }

    [Fact]
    public void ChatTabsAreAddedKeptJoinedEditedAndDeleted()
    {
        Fresh();
        Start();
        ((TextBox)F(frm, "tbName")).Text = "nick1";
        ((CheckBox)F(frm, "InvalidCertCB")).Checked = true;
        string room1 = TestUtil.Unique("a") + "@conference.localhost", room2 = TestUtil.Unique("b") + "@conference.localhost", nick = null;
        foreach (string room in new[] { room1, room2 })
        {
            Answer<ChatJoiningForm>(f => { nick = f.NickTB.Text; f.ChatTB.Text = room; });
            Click(frm, "ChatAddBtn_Click");
        }
        Assert.Equal("nick1", nick);
        LoggedIn();
        Assert.Equal(2, ChatTC.TabPages.Count);
        Assert.True(TestUtil.WaitFor(() => Room(room1).IsParticipating && Room(room2).IsParticipating));
        ChatControl cc = (ChatControl)ChatTC.TabPages[1].Controls[0];
        string room3 = cc.JID = room2.Replace("@", "x@");
        Click(cc, "TB_Validated");
        Click(cc, "ConnectBtn_Click");
        Assert.True(TestUtil.WaitFor(() => Room(room3).IsParticipating));
        ChatTC.SelectedIndex = 0;
        Click(frm, "ChatDelBtn_Click");
        Start();
        Assert.Equal(1, ChatTC.TabPages.Count);
        Assert.Equal(room3 + "\\nick1", ChatTC.TabPages[0].Text);
    }

    [Fact]
    public void InvitationThroughARoomShowsInThatRoomsTab()
    {
        string room = TestUtil.Unique("i") + "@conference.localhost";
        ((StringCollection)S["ChatJIDs"]).Add(room + "\\alice");
        S.Save();
        LoggedIn();
        Assert.True(TestUtil.WaitFor(() => Room(room).IsParticipating));
        Bob();
        Presence p = new Presence(bob.Document);
        p.To = room + "/bob";
        bob.Write(p);
        Message m = new Message(bob.Document);
        m.To = room;
        m.InnerXml = "<x xmlns='http://jabber.org/protocol/muc#user'><invite to='alice@localhost'/></x>";
        bob.Write(m);
        TextBox tb = ((ChatControl)ChatTC.TabPages[0].Controls[0]).textBox1;
        Assert.True(TestUtil.WaitFor(() => tb.Text.Contains("FROM: " + room)));
    }

    [Fact]
    public void WrongPasswordThenCreateNewAccountRegistersAndLogsIn()
    {
        Start();
        string user = TestUtil.Unique("u");
        Answer<Form>(f => Answer<XDataForm>(x => { }), "Authentication error");
        Login(user, "pw");
        Assert.True(TestUtil.WaitFor(() => Jc.IsAuthenticated, 15000));
        Assert.Equal(user, Jc.JID.User);
    }

    [Fact]
    public void FormMessageOpensXDataFormAndTheAnswerIsSent()
    {
        LoggedIn();
        Bob();
        jabber.protocol.x.Data answer = null;
        bob.OnMessage += (s, msg, h) => answer = msg["x", "jabber:x:data"] as jabber.protocol.x.Data;
        Message m = new Message(bob.Document);
        m.To = Jc.JID;
        m.InnerXml = "<x xmlns='jabber:x:data' type='form'><field var='c' type='text-single'/></x>";
        Answer<XDataForm>(f => { foreach (Control c in f.Controls) foreach (Control t in c.Controls) if (t is TextBox) t.Text = "blue"; });
        bob.Write(m);
        Assert.True(TestUtil.WaitFor(() => answer != null));
        Assert.Equal("submit", answer.Type);
        Assert.Equal("blue", answer.GetFields()[0].Val);
    }

    [Fact]
    public void VersionTimeAndLastQueriesAreAnswered()
    {
        LoggedIn();
        Bob();
        int answered = 0;
        foreach (string ns in new[] { "jabber:iq:version", "jabber:iq:time", "jabber:iq:last" })
        {
            IQ iq = new IQ(bob.Document);
            iq.To = Jc.JID;
            iq.InnerXml = "<query xmlns='" + ns + "'/>";
            bob.Tracker.BeginIQ(iq, (s, r, o) => answered += r.Type == IQType.result && r.Query.NamespaceURI == ns ? 1 : 0, null);
        }
        Assert.True(TestUtil.WaitFor(() => answered == 3));
    }

    [Fact]
    public void XmppLogTabShowsTheTraffic()
    {
        LoggedIn();
        Control log = ((Control)F(frm, "xmppDebugger1")).Controls[0];
        Assert.Contains("<bind", log.Text);
        Assert.Contains("alice@localhost", log.Text);
    }
}
