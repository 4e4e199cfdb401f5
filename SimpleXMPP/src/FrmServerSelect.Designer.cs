using System.Windows.Forms;

namespace SimpleXMPP
{
    partial class FrmServerSelect
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmServerSelect));
            this.ServerTB = new System.Windows.Forms.TextBox();
            this.UserTB = new System.Windows.Forms.TextBox();
            this.ResourceTB = new System.Windows.Forms.TextBox();
            this.PriorityNUD = new System.Windows.Forms.NumericUpDown();
            this.PasswordTB = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.OkBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.PriorityNUD)).BeginInit();
            this.SuspendLayout();
            // 
            // ServerTB
            // 
            resources.ApplyResources(this.ServerTB, "ServerTB");
            this.ServerTB.Name = "ServerTB";
            // 
            // UserTB
            // 
            resources.ApplyResources(this.UserTB, "UserTB");
            this.UserTB.Name = "UserTB";
            // 
            // ResourceTB
            // 
            resources.ApplyResources(this.ResourceTB, "ResourceTB");
            this.ResourceTB.Name = "ResourceTB";
            // 
            // PriorityNUD
            // 
            resources.ApplyResources(this.PriorityNUD, "PriorityNUD");
            this.PriorityNUD.Maximum = 127;
            this.PriorityNUD.Minimum = -128;
            this.PriorityNUD.Name = "PriorityNUD";
            // 
            // PasswordTB
            // 
            resources.ApplyResources(this.PasswordTB, "PasswordTB");
            this.PasswordTB.UseSystemPasswordChar = true;
            this.PasswordTB.Name = "PasswordTB";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // OkBtn
            // 
            resources.ApplyResources(this.OkBtn, "OkBtn");
            this.OkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkBtn.Name = "OkBtn";
            // 
            // CancelBtn
            // 
            resources.ApplyResources(this.CancelBtn, "CancelBtn");
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Name = "CancelBtn";
            // 
            // FrmServerSelect
            // 
            this.AcceptButton = this.OkBtn;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.ServerTB);
            this.Controls.Add(this.UserTB);
            this.Controls.Add(this.ResourceTB);
            this.Controls.Add(this.PriorityNUD);
            this.Controls.Add(this.PasswordTB);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.CancelBtn);
            this.Name = "FrmServerSelect";
            ((System.ComponentModel.ISupportInitialize)(this.PriorityNUD)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private TextBox ServerTB;
        private TextBox UserTB;
        private TextBox ResourceTB;
        private NumericUpDown PriorityNUD;
        private TextBox PasswordTB;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Button OkBtn;
        private Button CancelBtn;
    }
}
