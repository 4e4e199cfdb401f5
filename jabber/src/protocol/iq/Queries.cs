/*
 * Defines the query payloads carried by iq stanzas: software version, time, last activity, in-band
 * registration, roster and vCard. Each is an Element in its own namespace whose properties read
 * and write child elements through GetElem and SetElem. VCardIQ puts a VCard inside an IQ when it
 * is built, and VCard reaches its PHOTO child through the name-and-namespace indexer. VPhoto keeps
 * an Image and an ImageFormat in fields and re-encodes them into TYPE and BINVAL children whenever
 * either one is set.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using jabber.protocol.client;
using jabber.protocol.x;

namespace jabber.protocol.iq
{
    public class Version : Element
    {
        public Version(XmlDocument doc) : base("query", URI.VERSION, doc) { }

        public string EntityName { get { return GetElem("name"); } set { SetElem("name", value); } }
        public string Ver { get { return GetElem("version"); } set { SetElem("version", value); } }
        public string OS { get { return GetElem("os"); } set { SetElem("os", value); } }
    }

    public class Time : Element
    {
        public Time(XmlDocument doc) : base("query", URI.TIME, doc) { }

        public string Display { get { return GetElem("display"); } set { SetElem("display", value); } }
    }

    public class Last : Element
    {
        public Last(XmlDocument doc) : base("query", URI.LAST, doc) { }
    }

    /// <summary>
    /// In-band registration: the plain fields and, when the server gives one, its x:data form.
    /// </summary>
    public class Register : Element
    {
        public Register(XmlDocument doc) : base("query", URI.REGISTER, doc) { }

        public string Username { get { return GetElem("username"); } set { SetElem("username", value); } }
        public string Password { get { return GetElem("password"); } set { SetElem("password", value); } }
        /// <summary>
        /// The x child in the x:data namespace is cast with as, so the result is null when that
        /// child is absent or is not a Data object.
        /// </summary>
        public Data Form { get { return this["x", URI.XDATA] as Data; } }
    }

    public class Roster : Element
    {
        public Roster(XmlDocument doc) : base("query", URI.ROSTER, doc) { }
    }

    /// <summary>
    /// A roster item.
    /// </summary>
    public class Item : Element
    {
        public Item(XmlDocument doc) : base("item", URI.ROSTER, doc) { }

        public JID JID { get { return GetAttr("jid"); } set { SetAttr("jid", value); } }
        /// <summary>
        /// Subscription and Ask are read-only and use XmlElement.GetAttribute, so a missing
        /// attribute gives an empty string rather than null.
        /// </summary>
        public string Subscription { get { return GetAttribute("subscription"); } }
        public string Ask { get { return GetAttribute("ask"); } }
    }

    public class VCardIQ : IQ
    {
        public VCardIQ(XmlDocument doc)
            : base(doc)
        {
            // The vCard child is added here so that the VCard property finds it. The iq type stays
            // get, as the base constructor set it.
            AppendChild(new VCard(doc));
        }

        public VCard VCard { get { return this["vCard", URI.VCARD] as VCard; } }
    }

    public class VCard : Element
    {
        public VCard(XmlDocument doc) : base("vCard", URI.VCARD, doc) { }

        public VPhoto Photo
        {
            get { return this["PHOTO", URI.VCARD] as VPhoto; }
            set { SetChild("PHOTO", URI.VCARD, value); }
        }

        /// <summary>
        /// A picture, kept as TYPE and base64 BINVAL in the format of ImageType (PNG until set).
        /// </summary>
        public class VPhoto : Element
        {
            /// <summary>
            /// Image returns only what was set on this object. A PHOTO parsed from XML has TYPE and
            /// BINVAL children, but its Image stays null.
            /// </summary>
            Image image;
            ImageFormat format = ImageFormat.Png;

            public VPhoto(XmlDocument doc) : base("PHOTO", URI.VCARD, doc) { }

            public Image Image
            {
                get { return image; }
                set { image = value; Encode(); }
            }

            public ImageFormat ImageType
            {
                get { return format; }
                // Changing the format re-encodes an image that is already set. If the format is
                // set before the image, nothing is encoded until the image arrives.
                set { format = value; Encode(); }
            }

            void Encode()
            {
                // Without an image no children are written, so setting ImageType alone leaves the
                // XML unchanged.
                if (image == null)
                    return;
                MemoryStream s = new MemoryStream();
                image.Save(s, format);
                // The MIME type comes from the format name in lowercase. For example,
                // ImageFormat.Png gives "Png", which becomes "image/png".
                SetElem("TYPE", "image/" + format.ToString().ToLowerInvariant());
                // BINVAL holds the whole encoded image as one base64 string taken from the
                // stream's bytes.
                SetElem("BINVAL", Convert.ToBase64String(s.ToArray()));
            }
        }
    }
}
