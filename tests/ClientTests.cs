/*
 * Integration tests that drive JabberClient against a local server through TestUtil. They cover
 * TLS with a self-signed certificate, registering after a failed login, answering an iq query, and
 * hiding a message by marking it handled. Each test starts a client, polls with TestUtil.WaitFor
 * for state that event handlers set, and closes its clients at the end.
 */
using System;
using jabber;
using jabber.client;
using jabber.connection;
using jabber.protocol;
using jabber.protocol.client;
using jabber.protocol.iq;
using Xunit;

public class ClientTests
{
    /// <summary>
    /// This helper asserts authentication, so the calling test starts already logged in.
    /// </summary>
    static JabberClient LoggedIn(string user)
    {
        JabberClient jc = TestUtil.Client(user);
        jc.Connect();
        Assert.True(TestUtil.WaitFor(() => jc.IsAuthenticated));
        return jc;
    }

    [Fact]
    public void StartTlsAsksTheHandlerForTheSelfSignedCertificate()
    {
        // The first attempt has no OnInvalidCertificate handler and must end in OnError without
        // logging in. The same client then connects again with a handler.
        JabberClient jc = TestUtil.Client("alice", tls: true);
        Exception error = null;
        jc.OnError += (s, ex) => error = ex;
        jc.Connect();
        Assert.True(TestUtil.WaitFor(() => error != null));
        Assert.False(jc.IsAuthenticated);

        // This handler accepts any certificate, which lets the second connect finish over TLS.
        jc.OnInvalidCertificate += (s, cert, chain, errors) => true;
        jc.Connect();
        Assert.True(TestUtil.WaitFor(() => jc.IsAuthenticated));
        Assert.True(jc.SSLon);
        // The remote certificate is read through the client's indexer under the key
        // "certificate.remote".
        Assert.NotNull(jc["certificate.remote"]);
        Assert.Equal("alice@localhost/test", (string)jc.JID);
        jc.Close();
    }

    [Fact]
    public void WrongPasswordThenRegisterAndLoginOnTheSameStream()
    {
        string user = TestUtil.Unique("u");
        JabberClient jc = TestUtil.Client(user, "pw");
        bool registered = false;
        // The user name is unique, so the first login fails. The handler then registers that user,
        // with no resource, on the same stream. OnRegistered records whether the reply was a
        // result and logs in again.
        jc.OnAuthError += (s, rp) => jc.Register(new JID(jc.User, jc.Server, null));
        jc.OnRegistered += (s, iq) => { registered = iq.Type == IQType.result; jc.Login(); };
        jc.Connect();
        Assert.True(TestUtil.WaitFor(() => jc.IsAuthenticated));
        Assert.True(registered);
        jc.Close();
    }

    [Fact]
    public void VersionQueryIsAnsweredThroughOnIQAndTracker()
    {
        JabberClient alice = LoggedIn("alice"), bob = LoggedIn("bob");
        alice.OnIQ += (s, iq) =>
        {
            // The reply carries alice's copy of bob's Version query, so setting Ver on it fills in
            // the answer.
            IQ resp = iq.GetResponse(alice.Document);
            ((jabber.protocol.iq.Version)resp.Query).Ver = "1.2";
            alice.Write(resp);
        };
        IQ get = new IQ(bob.Document);
        get.To = alice.JID;
        get.AppendChild(new jabber.protocol.iq.Version(bob.Document));
        string ver = null;
        // The third argument, "!", is passed back as state, so the callback builds "1.2" + "!" =
        // "1.2!".
        bob.Tracker.BeginIQ(get, (s, iq, state) => ver = ((jabber.protocol.iq.Version)iq.Query).Ver + state, "!");
        Assert.True(TestUtil.WaitFor(() => ver != null));
        Assert.Equal("1.2!", ver);
        alice.Close();
        bob.Close();
    }

    [Fact]
    public void MessageReachesOnMessageUnlessAListenerHandledIt()
    {
        JabberClient alice = LoggedIn("alice"), bob = LoggedIn("bob");
        string got = null;
        bob.OnMessage += (s, msg, hp) => got = msg.Body;
        // The test expects that setting hp.handled on the "hidden" message keeps it away from
        // OnMessage.
        bob.OnProtocol += (s, rp, hp) => hp.handled = rp is Message && ((Message)rp).Body == "hidden";
        // "hidden" is sent first. If it reached OnMessage, got would become "hidden" and the Equal
        // check below would fail.
        foreach (string body in new[] { "hidden", "shown" })
        {
            Message m = new Message(alice.Document);
            m.To = bob.JID;
            m.Body = body;
            alice.Write(m);
        }
        Assert.True(TestUtil.WaitFor(() => got != null));
        Assert.Equal("shown", got);
        alice.Close();
        bob.Close();
    }
}
