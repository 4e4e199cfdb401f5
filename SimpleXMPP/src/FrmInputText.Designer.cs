using System.Windows.Forms;

namespace SimpleXMPP
{
    partial class FrmInputText
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmInputText));
            this.InputTextTB = new System.Windows.Forms.TextBox();
            this.OkBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // InputTextTB
            // 
            resources.ApplyResources(this.InputTextTB, "InputTextTB");
            this.InputTextTB.Multiline = true;
            this.InputTextTB.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.InputTextTB.Name = "InputTextTB";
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
            // FrmInputText
            // 
            this.AcceptButton = this.OkBtn;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.InputTextTB);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.CancelBtn);
            this.Name = "FrmInputText";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private TextBox InputTextTB;
        private Button OkBtn;
        private Button CancelBtn;
    }
}
