using System.Windows.Forms;

namespace SimpleXMPP
{
    /// <summary>
    /// Asks for the text of a message; Enter is OK, Ctrl+Enter starts a new line.
    /// </summary>
    public partial class FrmInputText : Form
    {
        public FrmInputText()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The box starts with the given text (the message answered, if any).
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner, string text)
        {
            InputText = text;
            InputTextTB.Select();
            return base.ShowDialog(owner);
        }

        public string InputText
        {
            get { return InputTextTB.Text; }
            set { InputTextTB.Text = value; }
        }
    }
}
