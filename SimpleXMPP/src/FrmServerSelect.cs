using System.Windows.Forms;
using SimpleXMPP.Properties;

namespace SimpleXMPP
{
    /// <summary>
    /// Asks for an account: server, user, resource, priority and password.
    /// </summary>
    public partial class FrmServerSelect : Form
    {
        public FrmServerSelect()
        {
            InitializeComponent();
            Priority = Settings.Default.Priority;
        }

        /// <summary>
        /// A given text replaces the server.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner, string text)
        {
            if (text != null)
                Server = text;
            ServerTB.Select();
            return base.ShowDialog(owner);
        }

        public string Server
        {
            get { return ServerTB.Text; }
            set { ServerTB.Text = value; }
        }

        public string User
        {
            get { return UserTB.Text; }
            set { UserTB.Text = value; }
        }

        public string Resource
        {
            get { return ResourceTB.Text; }
            set { ResourceTB.Text = value; }
        }

        public int Priority
        {
            get { return (int)PriorityNUD.Value; }
            set { PriorityNUD.Value = value; }
        }

        /// <summary>
        /// Null when the box is left empty, so that editing an account keeps its password.
        /// </summary>
        public string Password
        {
            get { return PasswordTB.Text.Length == 0 ? null : PasswordTB.Text; }
        }
    }
}
