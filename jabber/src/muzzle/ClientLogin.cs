/*
 * Shows a modal dialog of four text boxes that are filled from, and saved back to, attributes of
 * the root element of an XML file, then applied to a JabberClient before it connects. Login is the
 * only entry point: it loads or starts the document, fills the boxes, shows the form and, only on
 * OK, writes the file, sets the client and connects. A missing file starts from an empty root
 * element, so every box starts blank.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using jabber.client;

namespace muzzle
{
    /// <summary>
    /// Asks for the connection settings of a client, kept in an XML file between uses.
    /// </summary>
    public class ClientLogin : Form
    {
        public ClientLogin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts from the values in file (empty when it does not exist); on OK saves them back,
        /// sets them on jc and connects.
        /// </summary>
        public static void Login(JabberClient jc, string file)
        {
            using (ClientLogin f = new ClientLogin())
            {
                // names and boxes are matched by index, so attribute names[i] fills and is filled
                // from boxes[i]; a new setting must be added to both arrays at the same position.
                string[] names = { "user", "server", "password", "networkhost" };
                TextBox[] boxes = { f.tbUser, f.tbServer, f.tbPassword, f.tbNetworkHost };
                XmlDocument doc = new XmlDocument();
                if (File.Exists(file))
                    using (Stream s = File.OpenRead(file)) doc.Load(s);
                else
                    doc.LoadXml("<login/>");
                for (int i = 0; i < names.Length; i++)
                    boxes[i].Text = doc.DocumentElement.GetAttribute(names[i]);
                // Cancel or closing the window returns before the file, the client or the
                // connection is touched.
                if (f.ShowDialog() != DialogResult.OK)
                    return;
                for (int i = 0; i < names.Length; i++)
                    doc.DocumentElement.SetAttribute(names[i], boxes[i].Text);
                // The file is written before Connect is called, so the entered values are kept
                // whatever connecting does.
                doc.Save(file);
                jc.User = f.tbUser.Text;
                jc.Server = f.tbServer.Text;
                jc.Password = f.tbPassword.Text;
                jc.NetworkHost = f.tbNetworkHost.Text;
                jc.Connect();
            }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.tbUser = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbServer = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbNetworkHost = new System.Windows.Forms.TextBox();
            this.OK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Text = "User:";
            // 
            // tbUser
            // 
            this.tbUser.Location = new System.Drawing.Point(100, 12);
            this.tbUser.Size = new System.Drawing.Size(180, 20);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 41);
            this.label2.Text = "Server:";
            // 
            // tbServer
            // 
            this.tbServer.Location = new System.Drawing.Point(100, 38);
            this.tbServer.Size = new System.Drawing.Size(180, 20);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 67);
            this.label3.Text = "Password:";
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(100, 64);
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(180, 20);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 93);
            this.label4.Text = "Network host:";
            // 
            // tbNetworkHost
            // 
            this.tbNetworkHost.Location = new System.Drawing.Point(100, 90);
            this.tbNetworkHost.Size = new System.Drawing.Size(180, 20);
            // 
            // OK
            // 
            this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OK.Location = new System.Drawing.Point(124, 122);
            this.OK.Text = "OK";
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(205, 122);
            this.Cancel.Text = "Cancel";
            // 
            // ClientLogin
            // 
            this.AcceptButton = this.OK;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(292, 157);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbUser);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbServer);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.tbNetworkHost);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Login";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private Label label1;
        private TextBox tbUser;
        private Label label2;
        private TextBox tbServer;
        private Label label3;
        private TextBox tbPassword;
        private Label label4;
        private TextBox tbNetworkHost;
        private Button OK;
        private Button Cancel;
    }
}
