using System.Net.Sockets;
using netlib.Dns;
using jabber.connection;
using jabber.moduleloader;
using jabber.protocol;
using jabber.protocol.iq;
using bedrock.util;
using jabber.protocol.client;
using jabber.client;

namespace jabber.client
{
	public delegate void MessageHandler2(object sender, Message msg, HandledParam handled);
}
