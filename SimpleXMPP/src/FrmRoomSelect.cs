using System.Windows.Forms;

namespace SimpleXMPP
{
    /// <summary>
    /// Asks for the room to open: room name, conference server and nick.
    /// </summary>
    public partial class FrmRoomSelect : Form
    {
        public FrmRoomSelect()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A given text replaces the room name.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner, string text)
        {
            if (text != null)
                Room = text;
            RoomTB.Select();
            return base.ShowDialog(owner);
        }

        public string Room
        {
            get { return RoomTB.Text; }
            set { RoomTB.Text = value; }
        }

        public string Server
        {
            get { return ServerTB.Text; }
            set { ServerTB.Text = value; }
        }

        public string Nick
        {
            get { return NickTB.Text; }
            set { NickTB.Text = value; }
        }
    }
}
