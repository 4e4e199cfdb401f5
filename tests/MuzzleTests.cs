/*
 * Tests the muzzle XDataForm dialog and the XmppDebugger control. Parse loads XML into an
 * ElementDocument so the root element comes back as a typed wrapper such as Data or Message. Type
 * fills the dialog's text boxes by their position on screen. The form tests type into a
 * registration form and check that FillInResponse and GetResponse produce submit or cancel forms
 * carrying the typed values. The debugger test logs in and reads the debugger's rich text box.
 */
using System.Linq;
using System.Windows.Forms;
using jabber.client;
using jabber.protocol;
using jabber.protocol.client;
using jabber.protocol.x;
using muzzle;
using Xunit;
using Message = jabber.protocol.client.Message;

public class MuzzleTests
{
    // The in-band registration form of the local server.
    const string RegForm = "<x xmlns='jabber:x:data' type='form'><title>Creating a new account</title>" +
        "<instructions>Choose a username and password.</instructions>" +
        "<field var='FORM_TYPE' type='hidden'><value>jabber:iq:register</value></field>" +
        "<field var='username' type='text-single' label='Username'><required/></field>" +
        "<field var='password' type='text-private' label='Password'><required/></field></x>";

    /// <summary>
    /// The as cast gives null when the root element is not of type T.
    /// </summary>
    static T Parse<T>(string xml) where T : class
    {
        ElementDocument doc = new ElementDocument();
        doc.LoadXml(xml);
        return doc.DocumentElement as T;
    }

    // Types into the form's text boxes top to bottom, as a user would.
    static TextBox[] Type(XDataForm f, params string[] texts)
    {
        // Single requires exactly one Panel on the form. The text boxes are sorted by Top, so
        // their order is the order on screen.
        TextBox[] boxes = f.Controls.OfType<Panel>().Single().Controls.OfType<TextBox>().OrderBy(c => c.Top).ToArray();
        for (int i = 0; i < texts.Length; i++)
            boxes[i].Text = texts[i];
        return boxes;
    }

    [Fact]
    public void RegistrationFormGivesSubmitWithEnteredValues()
    {
        Data x = Parse<Data>(RegForm);
        using (XDataForm f = new XDataForm(x))
        {
            TextBox[] boxes = Type(f, "carol", "pw1");
            // The hidden FORM_TYPE field gets no box, so three fields give two boxes.
            Assert.Equal(2, boxes.Length);
            // The text-private password field must mask its input with a PasswordChar.
            Assert.NotEqual('\0', boxes[1].PasswordChar);
            // FillInResponse writes into x itself, which is why x is checked after the dialog is
            // disposed.
            f.FillInResponse(x);
        }
        Assert.Equal("submit", x.Type);
        Field[] fields = x.GetFields();
        // Field order is kept, and the hidden field keeps its value "jabber:iq:register".
        Assert.Equal(new[] { "FORM_TYPE", "username", "password" }, fields.Select(fl => fl.Var));
        Assert.Equal(new[] { "jabber:iq:register", "carol", "pw1" }, fields.Select(fl => fl.Val));
    }

    [Fact]
    public void GetResponseAnswersTheFormMessage()
    {
        Message msg = Parse<Message>("<message xmlns='jabber:client' from='bot@localhost/r' to='alice@localhost/test' type='chat'>" +
            "<thread>t1</thread>" + RegForm + "</message>");
        Message resp, cancel;
        using (XDataForm f = new XDataForm(msg))
        {
            Type(f, "dave", "pw2");
            f.DialogResult = DialogResult.Cancel;
            // Both replies come from the same dialog, so the kind of reply depends on DialogResult
            // at the moment of each call.
            cancel = f.GetResponse();
            f.DialogResult = DialogResult.OK;
            resp = f.GetResponse();
        }
        // Cancel answers the sender, same type and thread, with an empty cancel form.
        Data cancelForm = (Data)cancel["x", URI.XDATA];
        // The four values are joined into one string, for example "bot@localhost/r t1 chat
        // cancel".
        Assert.Equal("bot@localhost/r t1 chat cancel", (string)cancel.To + " " + cancel.Thread + " " + cancel.Type + " " + cancelForm.Type);
        Assert.False(cancelForm.HasChildNodes);
        Assert.Equal("bot@localhost/r", (string)resp.To);
        Assert.Equal("t1", resp.Thread);
        Assert.Equal(MessageType.chat, resp.Type);
        Data x = (Data)resp["x", URI.XDATA];
        Assert.Equal("submit", x.Type);
        Assert.Equal(new[] { "jabber:iq:register", "dave", "pw2" }, x.GetFields().Select(fl => fl.Val));
        // The original message's form still has type form, so GetResponse left the incoming form
        // unchanged.
        Assert.Equal("form", ((Data)msg["x", URI.XDATA]).Type);
    }

    [Fact]
    public void DebuggerShowsTheLoginExchange()
    {
        using (Form form = new Form())
        {
            XmppDebugger dbg = new XmppDebugger();
            dbg.Dock = DockStyle.Fill;
            form.Controls.Add(dbg);
            form.Show();
            // No InvokeControl: the events come on the reader thread and the debugger marshals them.
            JabberClient jc = TestUtil.Client("alice");
            dbg.Stream = jc;
            jc.Connect();
            RichTextBox rtb = dbg.Controls.OfType<RichTextBox>().Single();
            // The log text may arrive after authentication, so the test waits for both the login
            // and the success line.
            Assert.True(TestUtil.WaitFor(() => jc.IsAuthenticated && rtb.Text.Contains("<success")));
            Assert.Contains("CONNECTED", rtb.Text);
            Assert.Contains("SEND: <auth", rtb.Text);
            Assert.Contains("RECV: <success", rtb.Text);
            // This selects the five characters of the first "SEND:" and reads their color, which
            // must equal SendColor.
            rtb.Select(rtb.Text.IndexOf("SEND:"), 5);
            Assert.Equal(dbg.SendColor.ToArgb(), rtb.SelectionColor.ToArgb());
            jc.Close();
        }
    }
}
