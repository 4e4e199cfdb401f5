using System;
using System.Text;
using System.Xml;
using jabber.protocol;

namespace jabber.connection.sasl
{
    /// <summary>
    /// SASL PLAIN: the user and password in the clear, base64 encoded.
    /// </summary>
    public static class PlainProcessor
    {
        public static XmlElement Auth(XmlDocument doc, string user, string password)
        {
            XmlElement auth = doc.CreateElement("auth", URI.SASL);
            auth.SetAttribute("mechanism", "PLAIN");
            auth.InnerText = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + user + "\0" + password));
            return auth;
        }
    }
}
