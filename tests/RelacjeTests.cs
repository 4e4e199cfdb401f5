/*
 * Drives the RelacjeSportoweOnetSpying main window, MainFrm, against the local server, reaching
 * its private fields and handlers by reflection. Settings live in the program's Settings.Default
 * object. The constructor deletes the saved login and the user.config files, then saves a unique
 * resource and certificate acceptance. Start reloads the settings and builds a new MainFrm, as a
 * restart would. Answer arms a timer that finds a visible dialog, fills it and closes it with OK,
 * so modal dialogs opened by a click get answered. The field up counts connections so Stop can
 * wait for the client to go down.
 */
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
    const BindingFlags NonPublicInstance = BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// The Settings class is looked up by name in MainFrm's assembly. Its static Default property
    /// is read with a null target.
    /// </summary>
    static readonly ApplicationSettingsBase AppSettings = (ApplicationSettingsBase)typeof(MainFrm).Assembly
        .GetType("RelacjeSportoweOnetSpying.Properties.Settings").GetProperty("Default").GetValue(null);
    /// <summary>
    /// This file is deleted in the constructor, so every test starts with no saved login.
    /// </summary>
    static readonly string LoginFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Systemy\RelacjeSportoweOnetSpying\login.xml";
    MainFrm frm;
    JabberClient bob;
    int up;
    /// <summary>
    /// The list is static, so it holds the timers of every test so far. Dispose disposes all of
    /// them.
    /// </summary>
    static System.Collections.Generic.List<Timer> timers = new System.Collections.Generic.List<Timer>();

    public RelacjeTests()
    {
        File.Delete(LoginFile);
        Fresh();
        // A unique resource gives this run's full JID a value that differs from earlier runs.
        AppSettings["JabberResource"] = TestUtil.Unique("r");
        AppSettings["AcceptInvalidServerCertificate"] = true;
        AppSettings.Save();
    }

    /// <summary>A first start: no settings kept yet.</summary>
    static void Fresh()
    {
        foreach (string file in Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "user.config", SearchOption.AllDirectories))
            if (file.Contains("/Tests_"))
                File.Delete(file);
        AppSettings.Reload();
    }

    public void Dispose()
    {
        // Bob is closed only if the test created him. Stop then closes MainFrm's client and the
        // form.
        if (bob != null)
            bob.Close();
        Stop();
        timers.ForEach(timer => timer.Dispose());
    }

    /// <summary>
    /// Field and Click reach private members by name. Click calls a handler with a null sender and
    /// EventArgs.Empty. A name that does not exist gives a null member, and using it throws
    /// NullReferenceException.
    /// </summary>
    static object Field(object owner, string name) { return owner.GetType().GetField(name, NonPublicInstance).GetValue(owner); }
    static void Click(object owner, string handler) { owner.GetType().GetMethod(handler, NonPublicInstance).Invoke(owner, new object[] { null, EventArgs.Empty }); }
    JabberClient Jc { get { return (JabberClient)Field(frm, "jabberClient1"); } }
    string Panel(string name) { return ((StatusBarPanel)Field(frm, name)).Text; }
    TabControl ChatTC { get { return (TabControl)Field(frm, "ChatTC"); } }
    /// <summary>
    /// Rooms are looked up through the form's private muc manager.
    /// </summary>
    Room Room(string jid) { return ((ConferenceManager)Field(frm, "muc")).GetRoom(jid); }

    /// <summary>A new start of the program: settings read again from disk.</summary>
    void Start()
    {
        // Stop disposes any earlier form first, so calling Start a second time in one test acts as
        // a restart.
        Stop();
        up = 0;
        AppSettings.Reload();
        frm = new MainFrm();
        // up rises on each connect and falls on each disconnect or error. Stop waits for it to
        // reach zero or below.
        Jc.OnConnect += (sender, stream) => up++;
        Jc.OnDisconnect += sender => up--;
        Jc.OnError += (sender, ex) => up--;
        frm.Show();
    }

    void Stop()
    {
        if (frm == null)
            return;
        Jc.Close();
        // The result of WaitFor is ignored here, so the form is disposed even after a timeout.
        TestUtil.WaitFor(() => up <= 0);
        frm.Dispose();
    }

    static void Answer<T>(Action<T> act, string title = null) where T : Form
    {
        // This is a Windows Forms Timer, whose ticks run on the UI thread. They keep firing while
        // a modal dialog's message loop runs.
        Timer timer = new Timer();
        timers.Add(timer);
        timer.Interval = 100;
        timer.Tick += delegate
        {
            foreach (Form form in Application.OpenForms)
                if (form is T && !(form is MainFrm) && form.Visible && (title == null || form.Text == title))
                {
                    // The timer is disposed before act runs, so each Answer acts once, even when
                    // act arms another Answer.
                    timer.Dispose();
                    act((T)form);
                    // Setting DialogResult to OK closes the modal dialog.
                    form.DialogResult = DialogResult.OK;
                    return;
                }
        };
        timer.Start();
    }

    void Login(string user, string password = "secret")
    {
        Answer<ClientLogin>(form =>
        {
            string[] values = { user, "localhost", password, "127.0.0.1" };
            int next = 0;
            foreach (string box in new[] { "tbUser", "tbServer", "tbPassword", "tbNetworkHost" })
                ((TextBox)Field(form, box)).Text = values[next++];
        });
        // The Answer is armed before the click, because the click opens the login dialog modally.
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
        // A second click on a connected form disconnects it. A third click opens the login dialog
        // again, and the test expects it to show the kept user name.
        Click(frm, "ConnectBtn_Click");
        Assert.True(TestUtil.WaitFor(() => Panel("pnlPresence") == "Offline" && Panel("pnlCon") == "Disconnected"));
        string kept = null;
        Answer<ClientLogin>(form => kept = ((TextBox)Field(form, "tbUser")).Text);
        Click(frm, "ConnectBtn_Click");
        Assert.Equal("alice", kept);
    }

    [Fact]
    public void NameBoxSetsTheResourceAndIsKept()
    {
        Start();
        ((TextBox)Field(frm, "tbName")).Text = "relacje";
        Start();
        Assert.Equal("relacje", ((TextBox)Field(frm, "tbName")).Text);
        Login("alice");
        Assert.True(TestUtil.WaitFor(() => Jc.IsAuthenticated));
        Assert.Equal("relacje", Jc.JID.Resource);
    }

    [Fact]
    public void CertificateBoxIsKeptAndAcceptsTheSelfSignedCertificateAtTheNextStart()
    {
        // With acceptance turned off, the first login must fail with an error. After the box is
        // checked, LoggedIn restarts the program, and the login must succeed with the box still
        // checked.
        AppSettings["AcceptInvalidServerCertificate"] = false;
        AppSettings.Save();
        Start();
        Exception err = null;
        Jc.OnError += (sender, ex) => err = ex;
        Login("alice");
        Assert.True(TestUtil.WaitFor(() => err != null));
        Assert.False(Jc.IsAuthenticated);
        ((CheckBox)Field(frm, "InvalidCertCB")).Checked = true;
        LoggedIn();
        Assert.True(((CheckBox)Field(frm, "InvalidCertCB")).Checked);
    }

    [Fact]
    public void ChatTabsAreAddedKeptJoinedEditedAndDeleted()
    {
        Fresh();
        Start();
        ((TextBox)Field(frm, "tbName")).Text = "nick1";
        ((CheckBox)Field(frm, "InvalidCertCB")).Checked = true;
        string room1 = TestUtil.Unique("a") + "@conference.localhost", room2 = TestUtil.Unique("b") + "@conference.localhost", nick = null;
        foreach (string room in new[] { room1, room2 })
        {
            // Each click opens a ChatJoiningForm whose nick box is expected to be filled in from
            // tbName as "nick1".
            Answer<ChatJoiningForm>(form => { nick = form.NickTB.Text; form.ChatTB.Text = room; });
            Click(frm, "ChatAddBtn_Click");
        }
        Assert.Equal("nick1", nick);
        // LoggedIn restarts the program, and both tabs must survive the restart and be joined
        // after the login.
        LoggedIn();
        Assert.Equal(2, ChatTC.TabPages.Count);
        Assert.True(TestUtil.WaitFor(() => Room(room1).IsParticipating && Room(room2).IsParticipating));
        ChatControl chat = (ChatControl)ChatTC.TabPages[1].Controls[0];
        // The second tab is pointed at a new room, made by putting an x before the @. It is then
        // validated and connected.
        string room3 = chat.JID = room2.Replace("@", "x@");
        Click(chat, "TB_Validated");
        Click(chat, "ConnectBtn_Click");
        Assert.True(TestUtil.WaitFor(() => Room(room3).IsParticipating));
        ChatTC.SelectedIndex = 0;
        // The first tab, room1, is deleted. After a restart only the room3 tab remains, titled as
        // the room and the nick joined by a backslash.
        Click(frm, "ChatDelBtn_Click");
        Start();
        Assert.Equal(1, ChatTC.TabPages.Count);
        Assert.Equal(room3 + "\\nick1", ChatTC.TabPages[0].Text);
    }

    [Fact]
    public void InvitationThroughARoomShowsInThatRoomsTab()
    {
        string room = TestUtil.Unique("i") + "@conference.localhost";
        ((StringCollection)AppSettings["ChatJIDs"]).Add(room + "\\alice");
        AppSettings.Save();
        LoggedIn();
        Assert.True(TestUtil.WaitFor(() => Room(room).IsParticipating));
        Bob();
        Presence presence = new Presence(bob.Document);
        // Bob joins the room by sending presence to room/bob. He then sends a muc#user invite for
        // alice to the room, and alice's room tab is expected to show "FROM: " followed by the
        // room.
        presence.To = room + "/bob";
        bob.Write(presence);
        Message invite = new Message(bob.Document);
        invite.To = room;
        invite.InnerXml = "<x xmlns='http://jabber.org/protocol/muc#user'><invite to='alice@localhost'/></x>";
        bob.Write(invite);
        TextBox chatText = ((ChatControl)ChatTC.TabPages[0].Controls[0]).textBox1;
        Assert.True(TestUtil.WaitFor(() => chatText.Text.Contains("FROM: " + room)));
    }

    [Fact]
    public void WrongPasswordThenCreateNewAccountRegistersAndLogsIn()
    {
        Start();
        string user = TestUtil.Unique("u");
        // These are nested Answers. The first closes the "Authentication error" dialog with OK and
        // then arms a second Answer for the registration XDataForm, which is submitted unchanged.
        // The login with the new user must follow within 15 seconds.
        Answer<Form>(question => Answer<XDataForm>(form => { }), "Authentication error");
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
        bob.OnMessage += (sender, msg, handled) => answer = msg["x", "jabber:x:data"] as jabber.protocol.x.Data;
        Message formMessage = new Message(bob.Document);
        formMessage.To = Jc.JID;
        formMessage.InnerXml = "<x xmlns='jabber:x:data' type='form'><field var='c' type='text-single'/></x>";
        // The Answer is armed before bob sends the form. It types "blue" into every TextBox found
        // two levels down.
        Answer<XDataForm>(form => { foreach (Control panel in form.Controls) foreach (Control input in panel.Controls) if (input is TextBox) input.Text = "blue"; });
        bob.Write(formMessage);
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
            // Each callback adds one only for a result whose query has the namespace that was
            // asked for, so three answers give a count of 3.
            bob.Tracker.BeginIQ(iq, (sender, result, state) => answered += result.Type == IQType.result && result.Query.NamespaceURI == ns ? 1 : 0, null);
        }
        Assert.True(TestUtil.WaitFor(() => answered == 3));
    }

    [Fact]
    public void XmppLogTabShowsTheTraffic()
    {
        LoggedIn();
        // The debugger's first child control holds the log text.
        Control log = ((Control)Field(frm, "xmppDebugger1")).Controls[0];
        Assert.Contains("<bind", log.Text);
        Assert.Contains("alice@localhost", log.Text);
    }

    [Fact]
    public void BrowserLoadsItsStartAddressAndNoOtherSite()
    {
        Start();
        // The Navigating handler is called directly. The start address must not be cancelled, and
        // the other site must be.
        MethodInfo navigating = typeof(MainFrm).GetMethod("webBrowser1_Navigating", NonPublicInstance);
        var start = new WebBrowserNavigatingEventArgs(new Uri("http://sport.onet.pl"), null);
        var other = new WebBrowserNavigatingEventArgs(new Uri("http://example.com/"), null);
        navigating.Invoke(frm, new object[] { null, start });
        navigating.Invoke(frm, new object[] { null, other });
        Assert.Equal(new[] { false, true }, new[] { start.Cancel, other.Cancel });
    }
}
