/*
 * Chat tab control: room and nick boxes with a Connect button in a top panel, over a read-only log
 * box. Leaving either box compares "room\nick" with was, the last pair reported, and raises
 * JIDChanged only on a real change. Connect passes the boxes' current text.
 */
using System;
using System.Windows.Forms;

namespace RelacjeSportoweOnetSpying
{
    /// <summary>
    /// One chat tab: the room JID and nick, a Connect button, and the room's messages.
    /// </summary>
    public class ChatControl : UserControl
    {
        public delegate void JIDChangedEventHandler(object sender, string was, string newJID);
        public delegate void ConnectEventHandler(object sender, string jid, string nick);

        /// <summary>
        /// Raised when the user edits the room or the nick; both values are "room\nick".
        /// </summary>
        public event JIDChangedEventHandler JIDChanged;
        public event ConnectEventHandler Connect;

        public TextBox textBox1;
        private Panel panel1;
        private Label label1;
        private TextBox JIDTB;
        private Label label2;
        private TextBox NickTB;
        private Button ConnectBtn;
        string was;

        public ChatControl(string chat, string nick)
        {
            InitializeComponent();
            JIDTB.Text = chat;
            NickTB.Text = nick;
            // Seeds was so that validating unchanged boxes raises nothing; "a@b" and "bob" give
            // "a@b\bob".
            was = chat + "\\" + nick;
        }

        public string JID
        {
            get { return JIDTB.Text; }
            set { JIDTB.Text = value; }
        }

        public string Nick
        {
            get { return NickTB.Text; }
            set { NickTB.Text = value; }
        }

        private void TB_Validated(object sender, EventArgs e)
        {
            string newJID = JID + "\\" + Nick;
            if (newJID == was)
                return;
            string old = was;
            // was moves on before the event is raised, so a validation started again from a
            // handler sees the new pair and raises nothing.
            was = newJID;
            if (JIDChanged != null)
                JIDChanged(this, old, newJID);
        }

        private void ConnectBtn_Click(object sender, EventArgs e)
        {
            if (Connect != null)
                Connect(this, JID, Nick);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// textBox1 is added before panel1, so the Fill box gets only the space below the Top
        /// panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.JIDTB = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.NickTB = new System.Windows.Forms.TextBox();
            this.ConnectBtn = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.JIDTB);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.NickTB);
            this.panel1.Controls.Add(this.ConnectBtn);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Size = new System.Drawing.Size(500, 30);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 8);
            this.label1.Text = "Room:";
            // 
            // JIDTB
            // 
            this.JIDTB.Location = new System.Drawing.Point(45, 5);
            this.JIDTB.Size = new System.Drawing.Size(220, 20);
            this.JIDTB.TabIndex = 0;
            this.JIDTB.Validated += new System.EventHandler(this.TB_Validated);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(271, 8);
            this.label2.Text = "Nick:";
            // 
            // NickTB
            // 
            this.NickTB.Location = new System.Drawing.Point(306, 5);
            this.NickTB.Size = new System.Drawing.Size(100, 20);
            this.NickTB.TabIndex = 1;
            this.NickTB.Validated += new System.EventHandler(this.TB_Validated);
            // 
            // ConnectBtn
            // 
            this.ConnectBtn.Location = new System.Drawing.Point(412, 3);
            this.ConnectBtn.TabIndex = 2;
            this.ConnectBtn.Text = "Connect";
            this.ConnectBtn.Click += new System.EventHandler(this.ConnectBtn_Click);
            // 
            // textBox1
            // 
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Multiline = true;
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.TabIndex = 3;
            // 
            // ChatControl
            // 
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.panel1);
            this.Size = new System.Drawing.Size(500, 300);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
