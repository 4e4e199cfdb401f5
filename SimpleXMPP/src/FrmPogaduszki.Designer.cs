namespace SimpleXMPP
{
    partial class FrmPogaduszki
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.sb = new System.Windows.Forms.StatusBar();
            this.pnlCon = new System.Windows.Forms.StatusBarPanel();
            this.pnlSSL = new System.Windows.Forms.StatusBarPanel();
            this.pnlPriority = new System.Windows.Forms.StatusBarPanel();
            this.pnlPresence = new System.Windows.Forms.StatusBarPanel();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.leftTreeView = new System.Windows.Forms.TreeView();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.MessagesTP = new System.Windows.Forms.TabPage();
            this.MessagesTV = new System.Windows.Forms.TreeView();
            this.tpInfo = new System.Windows.Forms.TabPage();
            this.tbInfo = new System.Windows.Forms.TextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tpLocation = new System.Windows.Forms.TabPage();
            this.tbLocationScale = new System.Windows.Forms.TrackBar();
            this.mcLocation = new csmapcontrol.MapControl();
            ((System.ComponentModel.ISupportInitialize)(this.pnlCon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlSSL)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlPriority)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlPresence)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.MessagesTP.SuspendLayout();
            this.tpInfo.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tpLocation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbLocationScale)).BeginInit();
            this.SuspendLayout();
            // 
            // sb
            // 
            this.sb.Location = new System.Drawing.Point(0, 242);
            this.sb.Name = "sb";
            this.sb.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.pnlCon,
            this.pnlSSL,
            this.pnlPriority,
            this.pnlPresence});
            this.sb.ShowPanels = true;
            this.sb.Size = new System.Drawing.Size(571, 22);
            this.sb.TabIndex = 1;
            this.sb.PanelClick += new System.Windows.Forms.StatusBarPanelClickEventHandler(this.sb_PanelClick);
            // 
            // pnlCon
            // 
            this.pnlCon.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.pnlCon.Name = "pnlCon";
            this.pnlCon.Text = "Click on \"Offline\", and select a presence to log in.";
            this.pnlCon.Width = 415;
            // 
            // pnlSSL
            // 
            this.pnlSSL.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.pnlSSL.Name = "pnlSSL";
            this.pnlSSL.Width = 30;
            // 
            // pnlPriority
            // 
            this.pnlPriority.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.pnlPriority.Name = "pnlPriority";
            this.pnlPriority.Text = "Priority: ?";
            this.pnlPriority.Width = 62;
            // 
            // pnlPresence
            // 
            this.pnlPresence.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.pnlPresence.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.pnlPresence.Name = "pnlPresence";
            this.pnlPresence.Text = "Offline";
            this.pnlPresence.Width = 47;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(571, 35);
            this.panel1.TabIndex = 0;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = "PNG|*.png";
            this.openFileDialog1.FilterIndex = 0;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 35);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.leftTreeView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Size = new System.Drawing.Size(571, 207);
            this.splitContainer1.SplitterDistance = 190;
            this.splitContainer1.TabIndex = 5;
            // 
            // leftTreeView
            // 
            this.leftTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.leftTreeView.Location = new System.Drawing.Point(0, 0);
            this.leftTreeView.Name = "leftTreeView";
            this.leftTreeView.Size = new System.Drawing.Size(190, 207);
            this.leftTreeView.TabIndex = 0;
            this.leftTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.leftTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
            this.leftTreeView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView1_KeyUp);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.MessagesTP);
            this.tabControl1.Controls.Add(this.tpInfo);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tpLocation);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(377, 207);
            this.tabControl1.TabIndex = 0;
            // 
            // MessagesTP
            // 
            this.MessagesTP.Controls.Add(this.MessagesTV);
            this.MessagesTP.Location = new System.Drawing.Point(4, 22);
            this.MessagesTP.Name = "MessagesTP";
            this.MessagesTP.Padding = new System.Windows.Forms.Padding(3);
            this.MessagesTP.Size = new System.Drawing.Size(369, 181);
            this.MessagesTP.TabIndex = 0;
            this.MessagesTP.Text = "Messages";
            this.MessagesTP.UseVisualStyleBackColor = true;
            // 
            // MessagesTV
            // 
            this.MessagesTV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MessagesTV.Location = new System.Drawing.Point(3, 3);
            this.MessagesTV.Name = "MessagesTV";
            this.MessagesTV.Size = new System.Drawing.Size(363, 175);
            this.MessagesTV.TabIndex = 0;
            this.MessagesTV.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.MessagesTV_AfterSelect);
            this.MessagesTV.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MessagesTV_KeyUp);
            // 
            // tpInfo
            // 
            this.tpInfo.Controls.Add(this.tbInfo);
            this.tpInfo.Location = new System.Drawing.Point(4, 22);
            this.tpInfo.Name = "tpInfo";
            this.tpInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tpInfo.Size = new System.Drawing.Size(369, 181);
            this.tpInfo.TabIndex = 1;
            this.tpInfo.Text = "Information";
            this.tpInfo.UseVisualStyleBackColor = true;
            // 
            // tbInfo
            // 
            this.tbInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbInfo.Location = new System.Drawing.Point(3, 3);
            this.tbInfo.Multiline = true;
            this.tbInfo.Name = "tbInfo";
            this.tbInfo.Size = new System.Drawing.Size(363, 175);
            this.tbInfo.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.pictureBox1);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(369, 181);
            this.tabPage2.TabIndex = 2;
            this.tabPage2.Text = "Image";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Image = global::SimpleXMPP.Properties.Resources.export_over;
            this.pictureBox1.Location = new System.Drawing.Point(3, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(363, 175);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.DoubleClick += new System.EventHandler(this.pictureBox1_DoubleClick);
            // 
            // tabPage3
            // 
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(369, 181);
            this.tabPage3.TabIndex = 3;
            this.tabPage3.Text = "Trace";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // tpLocation
            // 
            this.tpLocation.Controls.Add(this.tbLocationScale);
            this.tpLocation.Controls.Add(this.mcLocation);
            this.tpLocation.Location = new System.Drawing.Point(4, 22);
            this.tpLocation.Name = "tpLocation";
            this.tpLocation.Padding = new System.Windows.Forms.Padding(3);
            this.tpLocation.Size = new System.Drawing.Size(369, 181);
            this.tpLocation.TabIndex = 4;
            this.tpLocation.Text = "Location";
            this.tpLocation.UseVisualStyleBackColor = true;
            // 
            // tbLocationScale
            // 
            this.tbLocationScale.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.tbLocationScale.Location = new System.Drawing.Point(6, 27);
            this.tbLocationScale.Maximum = 40;
            this.tbLocationScale.Name = "tbLocationScale";
            this.tbLocationScale.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.tbLocationScale.Size = new System.Drawing.Size(45, 119);
            this.tbLocationScale.TabIndex = 1;
            this.tbLocationScale.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.tbLocationScale.ValueChanged += new System.EventHandler(this.tbLocationScale_ValueChanged);
            // 
            // mcLocation
            // 
            this.mcLocation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mcLocation.HighlightEntities = false;
            this.mcLocation.Latitude = 53.9753;
            this.mcLocation.Location = new System.Drawing.Point(3, 3);
            this.mcLocation.Longitude = -1.7017;
            this.mcLocation.LonScale = 0.00390625;
            this.mcLocation.Name = "mcLocation";
            this.mcLocation.Size = new System.Drawing.Size(363, 175);
            this.mcLocation.TabIndex = 0;
            this.mcLocation.ViewChanged += new csmapcontrol.MapControl.ViewChangedEventHandler(this.mcLocation_ViewChanged);
            // 
            // FrmPogaduszki
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(571, 264);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.sb);
            this.Controls.Add(this.panel1);
            this.Name = "FrmPogaduszki";
            this.Text = "Pierwsze Polskie Pogaduszki XMPP";
            this.Load += new System.EventHandler(this.FrmPogaduszki_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pnlCon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlSSL)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlPriority)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlPresence)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.MessagesTP.ResumeLayout(false);
            this.tpInfo.ResumeLayout(false);
            this.tpInfo.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tpLocation.ResumeLayout(false);
            this.tpLocation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbLocationScale)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
