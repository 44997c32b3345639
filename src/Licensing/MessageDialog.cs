/*
 * Builds a fixed-size modal notice that centres on its owner and shows a navy header title, one
 * message line and a single primary OK button. Clicking the button, or pressing Enter through
 * AcceptButton, closes the form with DialogResult.OK. The caller chooses the owner and decides
 * what happens after the dialog closes.
 */
using System.Drawing;
using System.Windows.Forms;
using Resources;

namespace Licensing
{
    internal sealed class MessageDialog : Form
    {
        internal MessageDialog()
        {
            Text = StringTable.GetString174();
            ClientSize = new Size(430, 205);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = Color.FromArgb(247, 248, 250);
            Font = new Font(StringTable.GetString4(), 9F);

            var header = new Panel
            {
                Dock = DockStyle.Top,
                Height = 72,
                BackColor = ThemeDrawing.NavyColor
            };
            // Dock Top stretches the 72-pixel header across the full 430-pixel client width.
            Controls.Add(header);

            var title = new Label
            {
                Text = StringTable.GetString175(),
                Location = new Point(24, 20),
                Size = new Size(320, 32),
                ForeColor = Color.White,
                Font = new Font(StringTable.GetString4(), 16F, FontStyle.Bold)
            };
            header.Controls.Add(title);

            var message = new Label
            {
                Text = StringTable.GetString176(),
                Location = new Point(25, 96),
                Size = new Size(380, 28),
                ForeColor = Color.FromArgb(28, 43, 56),
                Font = new Font(StringTable.GetString4(), 10F)
            };
            Controls.Add(message);

            // DialogResult OK makes ShowDialog report OK when this button ends the dialog.
            var ok = new PrivaVio.ContactActionButton
            {
                Text = StringTable.GetString177(),
                Primary = true,
                Location = new Point(274, 145),
                Size = new Size(128, 40),
                DialogResult = DialogResult.OK,
                AccessibleName = StringTable.GetString178()
            };
            // Close is also called directly, so the click ends the form even when it was not shown
            // modally.
            ok.Click += delegate { Close(); };
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
