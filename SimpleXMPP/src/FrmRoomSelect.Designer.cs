using System.Windows.Forms;

namespace SimpleXMPP
{
    partial class FrmRoomSelect
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmRoomSelect));
            this.RoomTB = new System.Windows.Forms.TextBox();
            this.ServerTB = new System.Windows.Forms.TextBox();
            this.NickTB = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.OkBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // RoomTB
            // 
            resources.ApplyResources(this.RoomTB, "RoomTB");
            this.RoomTB.Name = "RoomTB";
            // 
            // ServerTB
            // 
            resources.ApplyResources(this.ServerTB, "ServerTB");
            this.ServerTB.Name = "ServerTB";
            // 
            // NickTB
            // 
            resources.ApplyResources(this.NickTB, "NickTB");
            this.NickTB.Name = "NickTB";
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
            // FrmRoomSelect
            // 
            this.AcceptButton = this.OkBtn;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.RoomTB);
            this.Controls.Add(this.ServerTB);
            this.Controls.Add(this.NickTB);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.CancelBtn);
            this.Name = "FrmRoomSelect";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private TextBox RoomTB;
        private TextBox ServerTB;
        private TextBox NickTB;
        private Label label1;
        private Label label2;
        private Label label3;
        private Button OkBtn;
        private Button CancelBtn;
    }
}
