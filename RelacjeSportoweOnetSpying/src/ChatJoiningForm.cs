/*
 * Modal dialog whose public ChatTB and NickTB hold the room and nick. OK and Cancel close it with
 * their DialogResult, and Enter and Escape press them.
 */
using System.Windows.Forms;

namespace RelacjeSportoweOnetSpying
{
    /// <summary>
    /// Asks for the room and the nick of a new chat tab.
    /// </summary>
    public class ChatJoiningForm : Form
    {
        public TextBox ChatTB;
        public TextBox NickTB;
        private Label label1;
        private Label label2;
        private Button OK;
        private Button Cancel;

        public ChatJoiningForm()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.ChatTB = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.NickTB = new System.Windows.Forms.TextBox();
            this.OK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Text = "Room:";
            // 
            // ChatTB
            // 
            this.ChatTB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ChatTB.Location = new System.Drawing.Point(60, 12);
            this.ChatTB.Size = new System.Drawing.Size(262, 20);
            this.ChatTB.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 41);
            this.label2.Text = "Nick:";
            // 
            // NickTB
            // 
            this.NickTB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.NickTB.Location = new System.Drawing.Point(60, 38);
            this.NickTB.Size = new System.Drawing.Size(262, 20);
            this.NickTB.TabIndex = 1;
            // 
            // OK
            // 
            this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OK.Location = new System.Drawing.Point(166, 70);
            this.OK.TabIndex = 2;
            this.OK.Text = "OK";
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(247, 70);
            this.Cancel.TabIndex = 3;
            this.Cancel.Text = "Cancel";
            // 
            // ChatJoiningForm
            // 
            this.AcceptButton = this.OK;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(334, 105);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ChatTB);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.NickTB);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Join chat";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
