/*
 * Builds a dialog from an x:data form, one label and input control per field, and later reads the
 * inputs back into a submit form. The constructor walks the fields top to bottom, picks a control
 * by field type and records each control under the field's var. FillInResponse looks fields up by
 * var in that map and converts each control's state back into values. GetResponse wraps the
 * result, or a cancel form, in a reply to the original message; it reads m_msg, so it needs the
 * message constructor.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using jabber.protocol;
using jabber.protocol.x;
using Message = jabber.protocol.client.Message;

namespace muzzle
{
    /// <summary>
    /// A dialog built from an x:data form: one input per field, by the field's type.
    /// </summary>
    public class XDataForm : Form
    {
        /// <summary>
        /// The message the form came from; only the message constructor sets it.
        /// </summary>
        private Message m_msg;
        private Data m_data;
        /// <summary>
        /// Input control for each field var; FillInResponse finds controls only through this map,
        /// so a field without an entry keeps its own values.
        /// </summary>
        private Dictionary<string, Control> m_inputs = new Dictionary<string, Control>();

        /// <summary>
        /// The form inside a message; GetResponse answers that message.
        /// </summary>
        public XDataForm(Message msg) : this(msg["x", URI.XDATA] as Data)
        {
            // Runs after the Data constructor has built every control, since the chained
            // constructor executes first.
            m_msg = msg;
        }

        public XDataForm(Data x)
        {
            InitializeComponent();
            m_data = x;
            Text = x.Title;
            lblInstructions.Text = x.Instructions;
            // Top of the next row in the fields panel; each row advances it by the height of its
            // control.
            int y = 4;
            foreach (Field f in x.GetFields())
            {
                Option[] opts = f.GetOptions();
                Control c;
                switch (f.Type)
                {
                    case "hidden":
                        // Hidden fields get neither a label nor a control and never enter
                        // m_inputs, so their values pass through unchanged.
                        continue;
                    case "fixed":
                        c = new Label();
                        c.Text = f.Val;
                        break;
                    case "boolean":
                        CheckBox cb = new CheckBox();
                        // Only "1" or "true" checks the box; any other value, including "", leaves
                        // it unchecked.
                        cb.Checked = f.Val == "1" || f.Val == "true";
                        c = cb;
                        break;
                    case "list-single":
                        ComboBox cmb = new ComboBox();
                        cmb.DropDownStyle = ComboBoxStyle.DropDownList;
                        foreach (Option o in opts)
                        {
                            // Items are added in option order, so item index i is option index i;
                            // FillInResponse maps the selected index back to opts through that. An
                            // option without a label shows its value.
                            int i = cmb.Items.Add(o.Label != "" ? o.Label : o.Val);
                            if (o.Val == f.Val)
                                cmb.SelectedIndex = i;
                        }
                        c = cmb;
                        break;
                    case "list-multi":
                        CheckedListBox clb = new CheckedListBox();
                        foreach (Option o in opts)
                            clb.Items.Add(o.Label != "" ? o.Label : o.Val, System.Array.IndexOf(f.Vals, o.Val) >= 0);
                        c = clb;
                        break;
                    default:
                        TextBox tb = new TextBox();
                        if (f.Type == "text-multi")
                        {
                            tb.Multiline = true;
                            tb.ScrollBars = ScrollBars.Vertical;
                            tb.Height = 60;
                            tb.Lines = f.Vals;
                        }
                        else
                            tb.Text = f.Val;
                        if (f.Type == "text-private")
                            tb.PasswordChar = '*';
                        c = tb;
                        break;
                }
                Label lbl = new Label();
                lbl.Text = f.Label != "" ? f.Label : f.Var;
                lbl.Location = new Point(8, y + 3);
                lbl.Size = new Size(110, 16);
                c.Location = new Point(120, y);
                c.Width = 240;
                c.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                pnlFields.Controls.Add(lbl);
                pnlFields.Controls.Add(c);
                // Fields with an empty var still get a control but are not recorded, so what is
                // entered in them is not read back.
                if (f.Var != "")
                    m_inputs[f.Var] = c;
                // Example: a row at y = 4 whose control is 20 pixels high puts the next row at 30.
                y += c.Height + 6;
            }
        }

        /// <summary>
        /// Turns x into a submit form holding the values entered; fields without an input
        /// (hidden, fixed) keep theirs.
        /// </summary>
        public void FillInResponse(Data x)
        {
            x.Type = "submit";
            foreach (Field f in x.GetFields())
            {
                Control c;
                // Fixed fields are Labels and have no value to collect.
                if (!m_inputs.TryGetValue(f.Var, out c) || c is Label)
                    continue;
                Option[] opts = f.GetOptions();
                List<string> vals = new List<string>();
                if (c is CheckBox)
                    vals.Add(((CheckBox)c).Checked ? "1" : "0");
                else if (c is CheckedListBox)
                    foreach (int i in ((CheckedListBox)c).CheckedIndices)
                        vals.Add(opts[i].Val);
                else if (c is ComboBox)
                {
                    // With nothing selected the field gets no values.
                    if (((ComboBox)c).SelectedIndex >= 0)
                        vals.Add(opts[((ComboBox)c).SelectedIndex].Val);
                }
                else
                    vals.AddRange(((TextBox)c).Lines);
                f.Vals = vals.ToArray();
            }
        }

        /// <summary>
        /// The message answering the form message: to its sender, same thread and type,
        /// holding a submit form, or an empty cancel form when the dialog was not closed with OK.
        /// </summary>
        public Message GetResponse()
        {
            Message m = new Message(m_msg.OwnerDocument);
            m.To = m_msg.From;
            m.Type = m_msg.Type;
            m.Thread = m_msg.Thread;
            // Only an OK result copies the fields; a cancel gets a copy without children, so just
            // an empty form marked cancel.
            Data x = (Data)m_data.CloneNode(DialogResult == DialogResult.OK);
            if (DialogResult == DialogResult.OK)
                FillInResponse(x);
            else
                x.Type = "cancel";
            m.AppendChild(x);
            return m;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lblInstructions = new System.Windows.Forms.Label();
            this.pnlFields = new System.Windows.Forms.Panel();
            this.OK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblInstructions
            // 
            this.lblInstructions.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblInstructions.Location = new System.Drawing.Point(8, 8);
            this.lblInstructions.Size = new System.Drawing.Size(368, 32);
            // 
            // pnlFields
            // 
            this.pnlFields.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pnlFields.AutoScroll = true;
            this.pnlFields.Location = new System.Drawing.Point(0, 44);
            this.pnlFields.Size = new System.Drawing.Size(384, 216);
            // 
            // OK
            // 
            this.OK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OK.Location = new System.Drawing.Point(216, 268);
            this.OK.Text = "OK";
            // 
            // Cancel
            // 
            this.Cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(297, 268);
            this.Cancel.Text = "Cancel";
            // 
            // XDataForm
            // 
            this.AcceptButton = this.OK;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(384, 300);
            this.Controls.Add(this.lblInstructions);
            this.Controls.Add(this.pnlFields);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.Cancel);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
        #endregion

        private Label lblInstructions;
        private Panel pnlFields;
        private Button OK;
        private Button Cancel;
    }
}
