/*
 * Tests multi-user chat through ConferenceManager and Room, and subscriptions through
 * RosterManager, against the local conference.localhost service. Member bundles a logged-in
 * client, its manager and a joined room. It records every join, leave, room message and subject
 * change in Seen as short strings that the tests search for. Each test waits with TestUtil.WaitFor
 * for those strings or for room and client state.
 */
using System.Collections.Generic;
using System.ComponentModel;
using jabber;
using jabber.client;
using jabber.connection;
using jabber.protocol.client;
using Xunit;

public class ConferenceTests
{
    class Member
    {
        public JabberClient Client;
        public ConferenceManager Muc;
        public Room Room;
        public List<string> Seen = new List<string>();

        /// <summary>
        /// The handlers are attached before Connect, and the constructor blocks until the login and
        /// the room join are both complete.
        /// </summary>
        public Member(string user, string room)
        {
            Client = TestUtil.Client(user);
            Muc = new ConferenceManager(new Container());
            // Setting Stream ties the manager to this client, so its events report this client's
            // rooms.
            Muc.Stream = Client;
            // Seen entries take three forms: "+nick" for a join, "-nick" for a leave, and
            // "body|id" for a room message. The id comes from a message-correct replace child.
            // Without that child, ?. gives null and the concatenation leaves nothing after the
            // bar, as in "helo|".
            Muc.OnParticipantJoin += (r, p) => Seen.Add("+" + p.Nick);
            Muc.OnParticipantLeave += (r, p) => Seen.Add("-" + p.Nick);
            Muc.OnRoomMessage += (r, m, hp) => Seen.Add(m.Body + "|" + m["replace", "urn:xmpp:message-correct:0"]?.GetAttribute("id"));
            Muc.OnSubjectChange += (r, m, hp) => Seen.Add("subject " + m.Subject);
            Client.Connect();
            Assert.True(TestUtil.WaitFor(() => Client.IsAuthenticated));
            // The room JID has the room name as its node, conference.localhost as its domain, and
            // the user name as its resource, which is the nick.
            Room = Muc.GetRoom(new JID(room, "conference.localhost", user));
            Room.Join();
            Assert.True(TestUtil.WaitFor(() => Room.IsParticipating));
        }
    }

    [Fact]
    public void TwoMembersSeeEachOtherTalkAndLeave()
    {
        string room = TestUtil.Unique("room");
        Member alice = new Member("alice", room), bob = new Member("bob", room);
        Assert.True(TestUtil.WaitFor(() => alice.Seen.Contains("+bob") && bob.Seen.Contains("+alice")));

        // PublicMessage returns the sent stanza. Its ID is passed as the last argument of the
        // second call, and bob is expected to see that ID as the replace id.
        Message first = alice.Room.PublicMessage("helo");
        alice.Room.PublicMessage("hello", null, null, null, first.ID);
        // The subject is sent last. Once bob sees it, the two earlier messages are checked without
        // waiting.
        alice.Room.SetSubject("news", "");
        Assert.True(TestUtil.WaitFor(() => bob.Seen.Contains("subject news")));
        Assert.Contains("helo|", bob.Seen);
        Assert.Contains("hello|" + first.ID, bob.Seen);
        Assert.Equal("news", bob.Room.Subject);

        bob.Room.Leave("bye");
        // After bob leaves, the test expects bob to record alice's leave and alice to record
        // bob's.
        Assert.True(TestUtil.WaitFor(() => !bob.Room.IsParticipating && bob.Seen.Contains("-alice") && alice.Seen.Contains("-bob")));
        // Seen is cleared so the rejoin is counted from zero. Single below requires that alice's
        // join is reported exactly once.
        bob.Seen.Clear();
        bob.Room.Join();
        Assert.True(TestUtil.WaitFor(() => bob.Room.IsParticipating && bob.Seen.Contains("+alice")));
        Assert.Single(bob.Seen.FindAll(s => s == "+alice"));
        alice.Client.Close();
        bob.Client.Close();
    }

    [Fact]
    public void RoomIsJoinedAgainAfterTheStreamReconnects()
    {
        Member alice = new Member("alice", TestUtil.Unique("room"));
        bool left = false, joined = false;
        alice.Muc.OnLeave += (r, p) => left = true;
        alice.Muc.OnJoin += r => joined = true;
        // Closing the stream must raise OnLeave and end participation in the room. After the new
        // login, Join is called again and OnJoin must fire.
        alice.Client.Close();
        Assert.True(TestUtil.WaitFor(() => left && !alice.Room.IsParticipating));
        alice.Client.Connect();
        Assert.True(TestUtil.WaitFor(() => alice.Client.IsAuthenticated));
        alice.Room.Join();
        Assert.True(TestUtil.WaitFor(() => joined && alice.Room.IsParticipating));
        alice.Client.Close();
    }

    [Fact]
    public void SubscriptionIsApprovedWhenWeAskedForTheirs()
    {
        JabberClient alice = TestUtil.Client("alice"), bob = TestUtil.Client("bob");
        // The managers are attached before either client connects, so the roster items sent at
        // login reach the handler.
        RosterManager aliceRoster = new RosterManager(new Container()), bobRoster = new RosterManager(new Container());
        aliceRoster.Stream = alice;
        bobRoster.Stream = bob;
        // With AllowIfAsked, bob's side approves a subscribe request when bob has asked for the
        // requester's presence.
        bobRoster.AutoAllow = AutoSubscriptionHanding.AllowIfAsked;
        string aliceSub = null;
        aliceRoster.OnRosterItem += (s, ri) => { if (ri.JID.Bare == "bob@localhost") aliceSub = ri.Subscription; };
        alice.Connect();
        bob.Connect();
        Assert.True(TestUtil.WaitFor(() => alice.IsAuthenticated && bob.IsAuthenticated));
        // Bob first unsubscribes from alice and then subscribes, so bob has an open request toward
        // alice.
        foreach (var pair in new[] { new[] { "alice@localhost", "unsubscribe" }, new[] { "alice@localhost", "subscribe" } })
        {
            Presence p = new Presence(bob.Document);
            p.To = pair[0];
            p.Type = pair[1] == "subscribe" ? PresenceType.subscribe : PresenceType.unsubscribe;
            bob.Write(p);
        }
        // Alice unsubscribes first and waits 300 ms. aliceSub is then cleared, so only roster
        // items after the new subscribe count.
        Presence ask = new Presence(alice.Document);
        ask.To = "bob@localhost";
        ask.Type = PresenceType.unsubscribe;
        alice.Write(ask);
        System.Threading.Thread.Sleep(300);
        aliceSub = null;
        ask = new Presence(alice.Document);
        ask.To = "bob@localhost";
        ask.Type = PresenceType.subscribe;
        alice.Write(ask);
        // "to" means alice now receives bob's presence, and "both" means the subscription also
        // runs the other way. Either one passes.
        Assert.True(TestUtil.WaitFor(() => aliceSub == "to" || aliceSub == "both"));
        alice.Close();
        bob.Close();
    }
}
