using System.Xml;
using bedrock.util;
using jabber;

namespace jabber.protocol
{
	public class HandledParam
	{
		public bool handled = false;
	}

	public delegate void ProtocolHandler2(object sender, XmlElement rp, HandledParam handled);
}
