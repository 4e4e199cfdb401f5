using System.Windows.Forms;
using jabber.connection;

namespace SimpleXMPP
{
    /// <summary>
    /// Tree entry for one room under its account, shown as "room@service/nick"; its participants
    /// are its children.
    /// </summary>
    class NodeRoom : TreeNode
    {
        bool _connected;

        public NodeRoom(Room room, NodeServer server)
        {
            Room = room;
            Connected = false;
        }

        public Room Room { get; private set; }

        /// <summary>
        /// Set by NodeServer when the room is joined and left; the text shows " (disconnected)"
        /// while it is false.
        /// </summary>
        public bool Connected
        {
            get { return _connected; }
            set
            {
                _connected = value;
                Text = string.Format("{0}/{1}{2}", Room.JID, Room.Nickname, value ? "" : " (disconnected)");
            }
        }
    }
}
