using System.Windows.Forms;

namespace SimpleXMPP
{
    /// <summary>
    /// Asks for the reason given when leaving a room.
    /// </summary>
    public partial class FrmLeaving : Form
    {
        public FrmLeaving()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The reason box starts with the given text.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner, string text)
        {
            Leaving = text;
            LeavingTB.Select();
            return base.ShowDialog(owner);
        }

        public string Leaving
        {
            get { return LeavingTB.Text; }
            set { LeavingTB.Text = value; }
        }
    }
}
