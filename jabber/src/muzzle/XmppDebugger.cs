/*
 * Writes a colored log of one StanzaStream's traffic into a read-only rich text box: each sent or
 * received text, connects, disconnects and errors become an entry of a label and its text. Setting
 * Stream moves the five event subscriptions from the old stream to the new one. Every event
 * handler goes through Entry, which moves work onto the control's thread when needed, then through
 * Append, which colors each piece as it is added.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using jabber.connection;

namespace muzzle
{
    /// <summary>
    /// Shows, entry by entry, the XML that its stream writes and reads.
    /// </summary>
    public class XmppDebugger : UserControl
    {
        private StanzaStream m_stream;

        public XmppDebugger()
        {
            InitializeComponent();
        }

        public jabber.JID OverrideFrom { get; set; }
        public Color SendColor { get; set; } = Color.Blue;
        public Color ReceiveColor { get; set; } = Color.Orange;
        public Color ErrorColor { get; set; } = Color.Red;
        public Color OtherColor { get; set; } = Color.Green;
        public Color TextColor { get; set; } = SystemColors.WindowText;

        /// <summary>
        /// The stream whose traffic is shown; setting it leaves the previous one.
        /// </summary>
        public StanzaStream Stream
        {
            get { return m_stream; }
            set
            {
                // Unsubscribing first keeps the view on at most one stream, so entries from a
                // previous stream stop appearing.
                if (m_stream != null)
                {
                    m_stream.OnWriteText -= m_stream_OnWriteText;
                    m_stream.OnReadText -= m_stream_OnReadText;
                    m_stream.OnConnect -= m_stream_OnConnect;
                    m_stream.OnDisconnect -= m_stream_OnDisconnect;
                    m_stream.OnError -= m_stream_OnError;
                }
                m_stream = value;
                if (m_stream != null)
                {
                    m_stream.OnWriteText += m_stream_OnWriteText;
                    m_stream.OnReadText += m_stream_OnReadText;
                    m_stream.OnConnect += m_stream_OnConnect;
                    m_stream.OnDisconnect += m_stream_OnDisconnect;
                    m_stream.OnError += m_stream_OnError;
                }
            }
        }

        private void m_stream_OnWriteText(object sender, string text)
        {
            Entry(SendColor, "SEND:", TextColor, text);
        }

        private void m_stream_OnReadText(object sender, string text)
        {
            Entry(ReceiveColor, "RECV:", TextColor, text);
        }

        private void m_stream_OnConnect(object sender, StanzaStream stream)
        {
            // Connect and disconnect entries have no text, so they show as the label followed by a
            // space and a newline.
            Entry(OtherColor, "CONNECTED", OtherColor, "");
        }

        private void m_stream_OnDisconnect(object sender)
        {
            Entry(OtherColor, "DISCONNECTED", OtherColor, "");
        }

        private void m_stream_OnError(object sender, Exception ex)
        {
            Entry(ErrorColor, "ERROR:", ErrorColor, ex.Message);
        }

        /// <summary>
        /// Appends a label and its text; events from another thread are marshalled to the
        /// control's own.
        /// </summary>
        private void Entry(Color labelColor, string label, Color textColor, string text)
        {
            // Events arriving on another thread are queued with BeginInvoke, which returns at once
            // and runs this same method again on the control's thread; without a created handle
            // the entry is written directly.
            if (InvokeRequired && IsHandleCreated)
            {
                BeginInvoke(new Action<Color, string, Color, string>(Entry), labelColor, label, textColor, text);
                return;
            }
            // The label and its text may have different colors, so they are appended separately;
            // the newline closes the entry.
            Append(labelColor, label + " ");
            Append(textColor, text + "\n");
        }

        private void Append(Color color, string text)
        {
            // Placing an empty selection at the end makes SelectionColor apply only to the text
            // appended next, leaving earlier entries' colors unchanged.
            rtbDebug.Select(rtbDebug.TextLength, 0);
            rtbDebug.SelectionColor = color;
            rtbDebug.AppendText(text);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.rtbDebug = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // rtbDebug
            // 
            this.rtbDebug.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbDebug.ReadOnly = true;
            this.rtbDebug.DetectUrls = false;
            // 
            // XmppDebugger
            // 
            this.Controls.Add(this.rtbDebug);
            this.ResumeLayout(false);
        }
        #endregion

        private RichTextBox rtbDebug;
    }
}
