using System.Windows.Forms;
using jabber.protocol.client;
using Message = jabber.protocol.client.Message;

namespace SimpleXMPP
{
    /// <summary>
    /// Tree entry for one received message, shown as "nick: body" for a room message and
    /// "from: body" otherwise (the subject when there is no body). Replies are its children.
    /// </summary>
    class NodeMessage : TreeNode
    {
        public Message _msg;

        public NodeMessage(Message msg, NodeServer server)
            : base(string.Format("{0}: {1}", msg.Type == MessageType.groupchat ? msg.From.Resource : (string)msg.From, msg.Body ?? msg.Subject))
        {
            _msg = msg;
        }

        /// <summary>
        /// The message's own id: a reply posts it as its thread, and Helper.ParseThread gives it
        /// back, so NodeServer.AddNode puts the reply under this node.
        /// </summary>
        public string Thread
        {
            get { return _msg.ID; }
        }

        public bool Read { get; set; }
    }
}
