/*
 * Parses and builds XMPP addresses and compares them by value: the bare part ignores case and the
 * resource must match exactly. Implicit conversions to and from string let an address and a string
 * stand in for each other. The == operators go through Equals, so a string on the right is parsed
 * before the comparison.
 */
namespace jabber
{
    /// <summary>
    /// An XMPP address, user@server/resource, compared by value.
    /// </summary>
    public class JID
    {
        /// <summary>
        /// The address is split at the first '/', so a resource may itself contain '/' or '@'; the
        /// rest is then split at the first '@'. With no '@', IndexOf gives -1 and Server is the
        /// whole rest: "host/r" gives Server "host", Resource "r" and User null.
        /// </summary>
        public JID(string jid)
        {
            int slash = jid.IndexOf('/');
            if (slash >= 0)
            {
                Resource = jid.Substring(slash + 1);
                jid = jid.Substring(0, slash);
            }
            int at = jid.IndexOf('@');
            if (at >= 0)
                User = jid.Substring(0, at);
            Server = jid.Substring(at + 1);
        }

        public JID(string user, string server, string resource)
        {
            // An empty user or resource becomes null, so Bare and ToString add no '@' or '/' for
            // it.
            User = string.IsNullOrEmpty(user) ? null : user;
            Server = server;
            Resource = string.IsNullOrEmpty(resource) ? null : resource;
        }

        public string User { get; private set; }
        public string Server { get; private set; }
        public string Resource { get; private set; }

        public string Bare
        {
            get { return User == null ? Server : User + "@" + Server; }
        }

        public override string ToString()
        {
            return Resource == null ? Bare : Bare + "/" + Resource;
        }

        public override bool Equals(object obj)
        {
            JID other = obj as JID;
            // A string argument is parsed first, so new JID("a@b/r").Equals("A@B/r") is true,
            // while "a@b/R" would not match, because the resource keeps its case.
            if ((object)other == null && obj is string)
                other = new JID((string)obj);
            return (object)other != null && string.Equals(Bare, other.Bare, System.StringComparison.OrdinalIgnoreCase) && Resource == other.Resource;
        }

        public override int GetHashCode()
        {
            // Only the lowered bare part is hashed. JIDs that differ only in resource share a
            // hash, and Equals still tells them apart.
            return Bare.ToLowerInvariant().GetHashCode();
        }

        public static implicit operator string(JID jid)
        {
            return (object)jid == null ? null : jid.ToString();
        }

        public static implicit operator JID(string jid)
        {
            return jid == null ? null : new JID(jid);
        }

        public static bool operator ==(JID a, JID b)
        {
            return (object)a == null ? (object)b == null : a.Equals(b);
        }

        public static bool operator !=(JID a, JID b)
        {
            return !(a == b);
        }

        public static bool operator ==(JID a, string b)
        {
            return a == (JID)b;
        }

        public static bool operator !=(JID a, string b)
        {
            return !(a == (JID)b);
        }
    }
}
