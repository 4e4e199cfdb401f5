/*
 * Tracks the multi-user chat rooms this client has asked for and routes their stanzas. GetRoom
 * finds or creates a Room by its bare JID. Room.Join sends presence to room/nick, and the server's
 * answering presences pass through Received to RoomPresence. RoomPresence tells the client's own
 * presence from others' by nickname or status 110 and raises the join, leave and participant
 * events. Messages from a known room are sorted into subject change, own echo, public and private.
 * A stream drop counts as leaving every joined room.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using jabber.client;
using jabber.protocol;
using jabber.protocol.client;
using jabber.protocol.x;

namespace jabber.connection
{
    public delegate void RoomEvent(Room room);
    public delegate void RoomPresenceHandler(Room room, Presence pres);
    public delegate void RoomParticipantEvent(Room room, RoomParticipant participant);
    public delegate IQ ConfigureRoom(Room room, IQ parent);

    /// <summary>
    /// Multi-user chat rooms: one Room per bare room JID, fed by the stream's stanzas.
    /// </summary>
    public class ConferenceManager : StreamComponent
    {
        /// <summary>
        /// Keyed by bare room JID, ignoring case. Stanzas from rooms that never went through
        /// GetRoom are ignored.
        /// </summary>
        readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>(StringComparer.OrdinalIgnoreCase);

        public ConferenceManager(IContainer container) : base(container) { }

        public event RoomEvent OnJoin;
        public event RoomPresenceHandler OnLeave;
        public event ConfigureRoom OnRoomConfig;
        public event MessageHandler2 OnRoomMessage;
        public event MessageHandler2 OnPrivateMessage;
        public event MessageHandler2 OnSelfMessage;
        public event MessageHandler2 OnSubjectChange;
        public event RoomParticipantEvent OnParticipantJoin;
        public event RoomParticipantEvent OnParticipantLeave;
        public event RoomParticipantEvent OnParticipantPresenceChange;

        /// <summary>
        /// The room of the JID's bare part; its resource, when given, is the nickname.
        /// </summary>
        public Room GetRoom(JID roomAndNick)
        {
            string key = roomAndNick.Bare;
            Room room;
            // The key drops the resource, so asking again with another nickname returns the same
            // Room and changes its Nickname: GetRoom("r@conf/a") followed by GetRoom("R@conf/b")
            // gives one room with nickname "b".
            if (!rooms.TryGetValue(key, out room))
                rooms[key] = room = new Room(this, new JID(roomAndNick.Bare));
            if (roomAndNick.Resource != null)
                room.Nickname = roomAndNick.Resource;
            return room;
        }

        protected override void Received(object sender, XmlElement rp, HandledParam handled)
        {
            Packet p = rp as Packet;
            Room room;
            // Stanzas that do not come from a known room return unmarked, so other components
            // still see them.
            if (p == null || (object)p.From == null || !rooms.TryGetValue(p.From.Bare, out room))
                return;
            if (p is Presence)
                RoomPresence(room, (Presence)p);
            else if (p is Message)
                RoomMessage(room, (Message)p, handled);
        }

        void RoomPresence(Room room, Presence pres)
        {
            XmlElement x = pres["x", URI.MUC_USER];
            string nick = pres.From.Resource;
            // Our own presence is one from our nickname, or one carrying status 110, which counts
            // even when its nickname differs from room.Nickname.
            if (nick == room.Nickname || HasStatus(x, "110"))
            {
                if (pres.Type == PresenceType.unavailable)
                {
                    Left(room, pres);
                    return;
                }
                // Status 201 starts Configure, which runs asynchronously, so OnJoin below still
                // fires at once.
                if (HasStatus(x, "201"))
                    Configure(room);
                // OnJoin fires only on the first available self-presence. Repeats, such as the
                // echo of a resent Join, change nothing.
                if (!room.IsParticipating && pres.Type == PresenceType.available)
                {
                    room.IsParticipating = true;
                    if (OnJoin != null)
                        OnJoin(room);
                }
                return;
            }
            RoomParticipant rp;
            // Participants are keyed by nickname with the default case-sensitive comparer.
            bool known = room.Participants.TryGetValue(nick, out rp);
            if (pres.Type == PresenceType.unavailable)
            {
                room.Participants.Remove(nick);
                // A leaving participant's record gets the unavailable presence before
                // OnParticipantLeave, so handlers can read its status. An unknown nickname leaving
                // raises nothing.
                if (known)
                    rp.Presence = pres;
                if (known && OnParticipantLeave != null)
                    OnParticipantLeave(room, rp);
                return;
            }
            if (!known)
                room.Participants[nick] = rp = new RoomParticipant();
            rp.Presence = pres;
            // Role and affiliation are overwritten from the MUC user item. RealJID changes only
            // when the item carries a jid, so a known participant keeps any earlier value.
            XmlElement item = x == null ? null : x["item", URI.MUC_USER];
            if (item != null)
            {
                rp.Role = item.GetAttribute("role");
                rp.Affiliation = item.GetAttribute("affiliation");
                if (item.HasAttribute("jid"))
                    rp.RealJID = item.GetAttribute("jid");
            }
            // A nickname seen for the first time raises OnParticipantJoin; later presences from it
            // raise OnParticipantPresenceChange.
            RoomParticipantEvent ev = known ? OnParticipantPresenceChange : OnParticipantJoin;
            if (ev != null)
                ev(room, rp);
        }

        /// <summary>
        /// The room is left: by its own unavailable presence, or with no presence when the stream ends.
        /// </summary>
        void Left(Room room, Presence pres)
        {
            // Each remaining participant gets OnParticipantLeave before the list is cleared, so a
            // later rejoin starts empty.
            room.IsParticipating = false;
            if (OnLeave != null)
                OnLeave(room, pres);
            foreach (RoomParticipant part in room.Participants.Values)
                if (OnParticipantLeave != null)
                    OnParticipantLeave(room, part);
            room.Participants.Clear();
        }

        protected override void Disconnected(object sender)
        {
            // Each joined room is left with a null presence, so OnLeave receives null here.
            foreach (Room room in rooms.Values)
                if (room.IsParticipating)
                    Left(room, null);
        }

        static bool HasStatus(XmlElement x, string code)
        {
            // True when any status child of x has the code; a missing x gives false.
            if (x != null)
                foreach (XmlNode n in x.ChildNodes)
                    if (n.LocalName == "status" && ((XmlElement)n).GetAttribute("code") == code)
                        return true;
            return false;
        }

        /// <summary>
        /// A new locked room: OnRoomConfig gets the configuration form and may answer it; else it
        /// is made instant.
        /// </summary>
        void Configure(Room room)
        {
            IQ get = new IQ(Stream.Document);
            get.To = room.JID;
            get.AppendChild(Stream.Document.CreateElement("query", URI.MUC_OWNER));
            // The owner query goes to the room. Whatever comes back, form or error, is passed to
            // OnRoomConfig.
            Stream.Tracker.BeginIQ(get, delegate(object s, IQ form, object o)
            {
                IQ answer = OnRoomConfig == null ? null : OnRoomConfig(room, form);
                // With no handler, or a null answer, the reply is a submitted data form with no
                // fields.
                if (answer == null)
                {
                    answer = new IQ(Stream.Document);
                    answer.Type = IQType.set;
                    answer.To = room.JID;
                    Data submit = new Data(Stream.Document);
                    submit.Type = "submit";
                    answer.AppendChild(Stream.Document.CreateElement("query", URI.MUC_OWNER)).AppendChild(submit);
                }
                // Sent with no callback, so the tracker drops its answer when it arrives.
                Stream.Tracker.BeginIQ(answer, null, null);
            }, null);
        }

        void RoomMessage(Room room, Message msg, HandledParam handled)
        {
            MessageHandler2 ev = null;
            // Error messages from the room raise nothing.
            if (msg.Type == MessageType.error)
                return;
            // A groupchat message with a subject is a subject change even when it has a body. The
            // room's Subject is updated before the event fires.
            if (msg.Subject != null && msg.Type == MessageType.groupchat)
            {
                room.Subject = msg.Subject;
                ev = OnSubjectChange;
            }
            else if (msg.From.Resource == null)
                return;
            else if (msg.Type == MessageType.groupchat)
                ev = msg.From.Resource == room.Nickname ? OnSelfMessage : OnRoomMessage;
            else
                ev = OnPrivateMessage;
            if (ev != null)
                ev(room, msg, handled);
        }
    }

    public class Room
    {
        readonly ConferenceManager manager;

        internal Room(ConferenceManager manager, JID jid)
        {
            this.manager = manager;
            JID = jid;
            Participants = new Dictionary<string, RoomParticipant>();
        }

        public JID JID { get; private set; }
        public string Nickname { get; set; }
        public string Subject { get; internal set; }
        public bool IsParticipating { get; internal set; }
        internal Dictionary<string, RoomParticipant> Participants { get; private set; }

        JID NickJID
        {
            // Built on each read, so a changed Nickname takes effect at once.
            get { return new JID(JID.User, JID.Server, Nickname); }
        }

        /// <summary>
        /// Enters the room, or sends the presence again when already in it.
        /// </summary>
        public void Join()
        {
            Presence p = new Presence(manager.Stream.Document);
            p.To = NickJID;
            // Only a join that is not yet participating carries the MUC x element.
            if (!IsParticipating)
                p.AppendChild(manager.Stream.Document.CreateElement("x", URI.MUC));
            manager.Stream.Write(p);
        }

        public void Leave(string reason)
        {
            Presence p = new Presence(manager.Stream.Document);
            // IsParticipating turns false only when the server's unavailable self-presence reaches
            // Left, not here.
            p.To = NickJID;
            p.Type = PresenceType.unavailable;
            p.Status = reason;
            manager.Stream.Write(p);
        }

        public void SetSubject(string subject, string body)
        {
            PublicMessage(body, null, null, subject);
        }

        /// <summary>
        /// Sends a groupchat message; replaceId names the earlier message that it corrects.
        /// </summary>
        public Message PublicMessage(string body, string thread = null, string id = null, string subject = null, string replaceId = null)
        {
            XmlDocument doc = manager.Stream.Document;
            Message m = new Message(doc);
            m.To = JID;
            m.Type = MessageType.groupchat;
            // An id is always set, as 32 hex digits of a new GUID when none is given, so the
            // message can later be named as a replaceId.
            m.ID = id ?? Guid.NewGuid().ToString("N");
            // An empty body is left out, as with a subject-only message from SetSubject.
            if (!string.IsNullOrEmpty(body))
                m.Body = body;
            m.Subject = subject;
            m.Thread = thread;
            if (replaceId != null)
                ((XmlElement)m.AppendChild(doc.CreateElement("replace", URI.CORRECT))).SetAttribute("id", replaceId);
            manager.Stream.Write(m);
            return m;
        }
    }

    public class RoomParticipant
    {
        /// <summary>
        /// Nick and NickJID read from the latest presence. RoomPresence sets that presence before
        /// raising any event.
        /// </summary>
        public string Nick { get { return Presence.From.Resource; } }
        public JID NickJID { get { return Presence.From; } }
        public JID RealJID { get; internal set; }
        public string Role { get; internal set; }
        public string Affiliation { get; internal set; }
        public Presence Presence { get; internal set; }
    }
}
