using System.Drawing;
using System.Windows.Forms;

namespace BRILARIA.Librarian
{
    /// <summary>
    /// A small window that shows what an interactive download is doing.
    /// </summary>
    class StatusForm : Form
    {
        private readonly Label _status;

        public StatusForm()
        {
            this.Text = "Librarian";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(420, 90);
            this.ShowInTaskbar = false;
            this.TopMost = true;
            _status = new Label { Dock = DockStyle.Fill, Padding = new Padding(8), TextAlign = ContentAlignment.MiddleLeft };
            this.Controls.Add(_status);
        }

        /// <summary>
        /// Shows the text at once, even though the caller's thread runs no message loop.
        /// </summary>
        public void ShowStatus(string Status)
        {
            _status.Text = Status;
            this.Refresh();
            Application.DoEvents();
        }
    }
}
