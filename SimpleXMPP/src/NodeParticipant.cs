/*
 * Tree node for one room participant, labelled "nick [show] [status]" from the participant's
 * presence, keeping the RoomParticipant so room handlers can match it by nick.
 */
using System.Windows.Forms;
using jabber.connection;

namespace SimpleXMPP
{
    class NodeParticipant : TreeNode
    {
        static string NodeText(RoomParticipant participant)
        {
            return string.Format("{0} [{1}] [{2}]", participant.Nick, participant.Presence.Show, participant.Presence.Status);
        }

        /// <summary>
        /// Re-reads the stored participant's current presence into the label.
        /// </summary>
        public void UpdateNodeText()
        {
            this.Text = NodeParticipant.NodeText(Participant);
        }

        public NodeParticipant(RoomParticipant participant)
            : base(NodeText(participant))
        {
            Participant = participant;
        }

        public RoomParticipant Participant { get; private set; }
    }
}
