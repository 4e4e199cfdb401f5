/*
 * Keeps the roster keyed by bare JID, ignoring case, and answers subscription requests as a
 * component listening on the stream. On authentication it asks for the full roster and reports
 * each item between OnRosterBegin and OnRosterEnd. Later roster pushes go through the same
 * AddItems and are acknowledged. PresenceManager tracks each resource's available presence per
 * bare JID and signals when the highest-priority one changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using bedrock;
using jabber.connection;
using jabber.protocol;
using jabber.protocol.client;
using jabber.protocol.iq;

namespace jabber.client
{
    public delegate void RosterItemHandler(object sender, Item ri);
    public delegate void SubscriptionHandler(RosterManager manager, Item ri, Presence pres);
    public delegate void UnsubscriptionHandler(RosterManager manager, Presence pres, ref bool remove);
    public enum AutoSubscriptionHanding { AllowIfAsked, AllowIfSubscribe }

    /// <summary>
    /// The roster, asked at login and kept from the server's pushes, and subscription requests.
    /// </summary>
    public class RosterManager : StreamComponent
    {
        /// <summary>
        /// Keyed by bare JID, ignoring case, so a later item for the same contact replaces the
        /// earlier one.
        /// </summary>
        readonly Dictionary<string, Item> items = new Dictionary<string, Item>(StringComparer.OrdinalIgnoreCase);

        public RosterManager(IContainer container) : base(container) { }

        public AutoSubscriptionHanding AutoAllow { get; set; }

        public event RosterItemHandler OnRosterItem;
        public event ObjectHandler OnRosterBegin;
        public event ObjectHandler OnRosterEnd;
        public event SubscriptionHandler OnSubscription;
        public event UnsubscriptionHandler OnUnsubscription;

        protected override void Authenticated(object sender)
        {
            IQ iq = new IQ(Stream.Document);
            iq.AppendChild(new Roster(Stream.Document));
            Stream.Tracker.BeginIQ(iq, delegate(object s, IQ res, object o)
            {
                // Begin and End are raised whatever the answer is. When it carries no roster, no
                // items come between them.
                if (OnRosterBegin != null)
                    OnRosterBegin(this);
                AddItems(res);
                if (OnRosterEnd != null)
                    OnRosterEnd(this);
            }, null);
        }

        void AddItems(IQ iq)
        {
            if (iq.Query is Roster)
                foreach (XmlNode n in iq.Query.ChildNodes)
                {
                    Item item = n as Item;
                    if (item == null)
                        continue;
                    items[item.JID.Bare] = item;
                    if (OnRosterItem != null)
                        OnRosterItem(this, item);
                }
        }

        protected override void Received(object sender, XmlElement rp, HandledParam handled)
        {
            IQ iq = rp as IQ;
            // A roster push is a set IQ. It is merged, answered with a result as the protocol
            // expects for every set, and marked handled so that Dispatch does not get it.
            if (iq != null && iq.Type == IQType.set && iq.Query is Roster)
            {
                AddItems(iq);
                Stream.Write(iq.GetResponse(Stream.Document));
                handled.handled = true;
                return;
            }
            Presence pres = rp as Presence;
            if (pres == null || (object)pres.From == null)
                return;
            if (pres.Type == PresenceType.unsubscribe)
            {
                // OnUnsubscription receives remove as true and may change it through the ref
                // parameter.
                bool remove = true;
                if (OnUnsubscription != null)
                    OnUnsubscription(this, pres, ref remove);
            }
            if (pres.Type != PresenceType.subscribe)
                return;
            Item ri;
            items.TryGetValue(pres.From.Bare, out ri);
            // Automatic approval needs a roster item for the sender. With AllowIfAsked it needs
            // our own pending subscribe to them; with AllowIfSubscribe it needs an existing
            // subscription to them, "to" or "both". For example, an item with Subscription "to"
            // under AllowIfSubscribe gets subscribed at once, while an unknown sender always goes
            // to OnSubscription with a null item.
            bool allow = ri != null && (AutoAllow == AutoSubscriptionHanding.AllowIfAsked
                ? ri.Ask == "subscribe"
                : ri.Subscription == "to" || ri.Subscription == "both");
            if (allow)
            {
                Presence reply = new Presence(Stream.Document);
                reply.To = pres.From.Bare;
                reply.Type = PresenceType.subscribed;
                Stream.Write(reply);
            }
            else if (OnSubscription != null)
                OnSubscription(this, ri, pres);
        }
    }

    public delegate void PrimarySessionHandler(object sender, JID bare);

    /// <summary>
    /// The presences of each bare JID; tells when the resource with the highest priority changes.
    /// </summary>
    public class PresenceManager : StreamComponent
    {
        /// <summary>
        /// Maps each bare JID, ignoring case, to the latest available presence of each of its
        /// resources. The empty string stands for a presence with no resource.
        /// </summary>
        readonly Dictionary<string, Dictionary<string, Presence>> sessions = new Dictionary<string, Dictionary<string, Presence>>(StringComparer.OrdinalIgnoreCase);

        public PresenceManager(IContainer container) : base(container) { }

        public object CapsManager { get; set; }

        public event PrimarySessionHandler OnPrimarySessionChange;
        public event ObjectHandler OnStreamChanged;

        public override StanzaStream Stream
        {
            get { return base.Stream; }
            set
            {
                // Overridden only to raise OnStreamChanged after the stream is replaced.
                base.Stream = value;
                if (OnStreamChanged != null)
                    OnStreamChanged(this);
            }
        }

        static Presence Primary(Dictionary<string, Presence> all)
        {
            // The highest numeric priority wins. On a tie, the first one met in dictionary order
            // stays, and a priority that does not parse is skipped. Resources at 5 and 10 give the
            // one at 10; if none parses, the result is null.
            Presence best = null;
            int bestPri = int.MinValue, pri;
            foreach (Presence p in all.Values)
                if (int.TryParse(p.Priority ?? "0", out pri) && pri > bestPri)
                {
                    best = p;
                    bestPri = pri;
                }
            return best;
        }

        protected override void Received(object sender, XmlElement rp, HandledParam handled)
        {
            Presence pres = rp as Presence;
            // Only available and unavailable presences change the sessions; subscription and error
            // types are ignored.
            if (pres == null || (object)pres.From == null || (pres.Type != PresenceType.available && pres.Type != PresenceType.unavailable))
                return;
            string bare = pres.From.Bare;
            Dictionary<string, Presence> all;
            if (!sessions.TryGetValue(bare, out all))
                sessions[bare] = all = new Dictionary<string, Presence>();
            // The primary is taken before and after the change and compared by full JID. With home
            // at 5 and work at 10, work going offline makes home the primary and raises the event;
            // home going offline raises nothing.
            Presence before = Primary(all);
            string resource = pres.From.Resource ?? "";
            if (pres.Type == PresenceType.unavailable)
                all.Remove(resource);
            else
                all[resource] = pres;
            Presence after = Primary(all);
            if ((before == null ? null : before.From) != (after == null ? null : after.From) && OnPrimarySessionChange != null)
                OnPrimarySessionChange(this, pres.From.Bare);
        }
    }
}
