using System.ComponentModel;
using System.Windows.Forms;

namespace SimpleXMPP
{
    /// <summary>
    /// Dialog for editing a room subject.
    /// </summary>
    public partial class FrmRoomSubject : Form
    {

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FrmRoomSubject()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// The subject is loaded before the dialog opens, so it starts with the current text and
        /// focus in the box.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner, string subject)
        {
            Subject = subject;
            SubjectTB.Select();
            return base.ShowDialog(owner);
        }

        /// <summary>
        /// Reads the live text box, so after OK it holds the edited subject until the form is
        /// disposed.
        /// </summary>
        public string Subject
        {
            get { return SubjectTB.Text; }
            set { SubjectTB.Text = value; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


    }
}
