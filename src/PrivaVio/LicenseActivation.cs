/*
 * A borderless licence dialog stacks two panels at the same spot: an input view for the key and an
 * approved view that shows the expiry date. On Activate, the key goes to the finder client.
 * Success saves the details through LicenseStore and swaps the panels. A blocked result deletes
 * the store, shows MessageDialog and exits the application. While the dialog is open, a ten-second
 * timer queues a server reachability check on the thread pool and marshals the result back with
 * BeginInvoke. The getters let the caller read the outcome after ShowDialog returns. The file also
 * defines an owner-drawn caption button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Web.Script.Serialization;
using Licensing;
using Resources;

namespace PrivaVio
{
    public sealed class LicenseActivationDialog : Form
    {
        /// <summary>
        /// Finder called synchronously from ActivateClicked on the UI thread, so the dialog stays
        /// unresponsive until Find returns.
        /// </summary>
        private readonly IFinder _client;
        private readonly TextBox _key;
        private readonly CheckBox _remember;
        private readonly Label _status;
        private readonly Panel _inputView;
        private readonly Panel _approvedView;
        private readonly Button _activate;
        private readonly Button _show;
        private readonly Button _continue;
        /// <summary>
        /// Target of the background reachability result; it is checked for null before each update.
        /// </summary>
        private Label _stateNote;
        /// <summary>
        /// Set to null once the form closes so that the FormClosed handler stops and disposes it
        /// only once.
        /// </summary>
        private System.Windows.Forms.Timer _waitTimer;
        /// <summary>
        /// True while a reachability check is queued or running, so that timer ticks arriving
        /// during a slow check do not start a second one.
        /// </summary>
        private bool _checking;
        /// <summary>
        /// True when the key is shown in plain text; ToggleKey flips it.
        /// </summary>
        private bool _showing;
        private string _licensee;
        private string _licenseTag;
        private DateTime _expiryDate;

        /// <summary>
        /// Leading and trailing spaces are dropped, so " ABC " is sent and stored as "ABC".
        /// </summary>
        internal string GetEnteredKey()
        {
            return _key.Text.Trim();
        }

        internal bool RememberRequested()
        {
            return _remember.Checked;
        }

        internal string GetLicensee()
        {
            return _licensee;
        }

        private void SetLicensee(string value)
        {
            _licensee = value;
        }

        internal string GetLicenseTag()
        {
            return _licenseTag;
        }

        private void SetLicenseTag(string value)
        {
            _licenseTag = value;
        }

        internal DateTime GetExpiryDate()
        {
            return _expiryDate;
        }

        private void SetExpiryDate(DateTime value)
        {
            _expiryDate = value;
        }

        /// <summary>
        /// Both panels sit at (0,131) with size 520x340. Only one is visible at a time, which makes
        /// the panel swap look like a page change.
        /// </summary>
        internal LicenseActivationDialog(IFinder client, string initialKey)
        {
            _client = client;
            Name = StringTable.GetString179();
            Text = StringTable.GetString180();
            AutoScaleMode = AutoScaleMode.Font;
            Font = new Font(StringTable.GetString4(), 9F);
            ClientSize = new Size(520, 472);
            // With no system frame, the one-pixel Padding and OnPaint draw the dialog edge
            // instead.
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            BackColor = Color.FromArgb(247, 248, 250);
            Padding = new Padding(1);
            KeyPreview = true;

            var header = new Panel
            {
                Name = StringTable.GetString181(),
                Location = new Point(1, 1),
                Size = new Size(518, 128),
                BackColor = ThemeDrawing.NavyColor
            };
            Controls.Add(header);
            AddLabel(header, StringTable.GetString182(), new Point(26, 17), new Size(370, 18), 8F, ThemeDrawing.GoldColor, true);
            AddLabel(header, StringTable.GetString183(), new Point(25, 42), new Size(390, 35), 20F, Color.White, true);
            AddLabel(header, StringTable.GetString184(), new Point(27, 87), new Size(440, 20), 9F, Color.FromArgb(176, 191, 202), false);

            var close = new ContactActionButton
            {
                Name = StringTable.GetString185(),
                Symbol = StringTable.GetString114(),
                Primary = true,
                Location = new Point(466, 16),
                Size = new Size(36, 34),
                AccessibleName = StringTable.GetString186(),
                DialogResult = DialogResult.Cancel
            };
            header.Controls.Add(close);
            // Escape and the header close button both end the dialog with DialogResult.Cancel.
            CancelButton = close;

            // The accent strip spans y 128 to 130, across the last header row at y 128 and the two
            // rows above the input view at y 131. BringToFront keeps it drawn over the header.
            var accent = new Panel { Location = new Point(27, 128), Size = new Size(42, 3), BackColor = ThemeDrawing.GoldColor };
            Controls.Add(accent);
            accent.BringToFront();

            _inputView = new Panel { Name = StringTable.GetString187(), Location = new Point(0, 131), Size = new Size(520, 340), BackColor = Color.Transparent };
            Controls.Add(_inputView);
            AddLabel(_inputView, StringTable.GetString188(), new Point(27, 24), new Size(160, 22), 10F, ThemeDrawing.NavyColor, true);
            AddLabel(_inputView, StringTable.GetString189(), new Point(27, 48), new Size(400, 20), 9F, ThemeDrawing.MutedColor, false);
            var keyBox = new Panel { Location = new Point(27, 81), Size = new Size(466, 48), BackColor = Color.White };
            // The border turns gold while the key box has focus. The null check covers a paint
            // that runs before _key is assigned.
            keyBox.Paint += delegate(object sender, PaintEventArgs e)
            {
                using (var border = new Pen(_key != null && _key.Focused ? ThemeDrawing.GoldColor : Color.FromArgb(213, 220, 226)))
                {
                    e.Graphics.DrawRectangle(border, 0, 0, keyBox.Width - 1, keyBox.Height - 1);
                }
            };
            _inputView.Controls.Add(keyBox);
            // The key starts masked, and ToggleKey reveals or hides it.
            _key = new TextBox
            {
                Name = StringTable.GetString190(),
                Location = new Point(12, 12),
                Size = new Size(354, 24),
                BorderStyle = BorderStyle.None,
                Font = new Font(StringTable.GetString7(), 12F),
                UseSystemPasswordChar = true,
                Text = initialKey ?? string.Empty,
                TabIndex = 0,
                AccessibleName = StringTable.GetString188()
            };
            keyBox.Controls.Add(_key);
            // Repaints the border whenever focus enters or leaves the key.
            _key.GotFocus += delegate { keyBox.Invalidate(); };
            _key.LostFocus += delegate { keyBox.Invalidate(); };
            _show = new ContactActionButton
            {
                Name = StringTable.GetString191(),
                Text = StringTable.GetString192(),
                Location = new Point(376, 5),
                Size = new Size(82, 38),
                TabIndex = 1,
                AccessibleName = StringTable.GetString193()
            };
            _show.Click += delegate { ToggleKey(); };
            keyBox.Controls.Add(_show);
            // Remember starts checked when an initial key was supplied, so a key that was already
            // remembered stays saved unless the user unticks it.
            _remember = new CheckBox
            {
                Name = StringTable.GetString194(),
                Text = StringTable.GetString195(),
                Location = new Point(28, 143),
                Size = new Size(130, 28),
                Checked = !string.IsNullOrEmpty(initialKey),
                ForeColor = Color.FromArgb(54, 69, 81),
                Font = new Font(StringTable.GetString4(), 9F),
                AutoSize = false,
                AccessibleName = StringTable.GetString195()
            };
            _inputView.Controls.Add(_remember);
            AddLabel(_inputView, StringTable.GetString196(), new Point(166, 147), new Size(320, 20), 8F, ThemeDrawing.MutedColor, false);
            var stateBox = new Panel
            {
                Location = new Point(27, 184),
                Size = new Size(466, 54),
                BackColor = Color.FromArgb(250, 246, 237)
            };
            _inputView.Controls.Add(stateBox);
            AddLabel(stateBox, StringTable.GetString197(), new Point(12, 8), new Size(150, 16), 8F, Color.FromArgb(152, 103, 29), true);
            _stateNote = AddLabel(stateBox, StringTable.GetString198(), new Point(12, 26), new Size(440, 20), 9F, ThemeDrawing.MutedColor, true);
            _stateNote.Name = StringTable.GetString199();
            _stateNote.AccessibleName = StringTable.GetString200();
            // Fires every 10000 ms, i.e. every ten seconds, after Shown starts it.
            _waitTimer = new System.Windows.Forms.Timer
            {
                Interval = 10000
            };
            _waitTimer.Tick += delegate { CheckRegistrationAsync(); };
            _status = AddLabel(_inputView, StringTable.GetString201(), new Point(28, 250), new Size(460, 20), 9F, ThemeDrawing.MutedColor, false);
            _activate = new ContactActionButton
            {
                Name = StringTable.GetString202(),
                Text = StringTable.GetString203(),
                Symbol = StringTable.GetString115(),
                Primary = true,
                Location = new Point(27, 281),
                Size = new Size(466, 46),
                TabIndex = 3,
                AccessibleName = StringTable.GetString204()
            };
            _activate.Click += ActivateClicked;
            _inputView.Controls.Add(_activate);

            _approvedView = new Panel
            {
                Name = StringTable.GetString205(),
                Location = new Point(0, 131),
                Size = new Size(520, 340),
                Visible = false,
                BackColor = Color.Transparent
            };
            Controls.Add(_approvedView);
            var checkMark = new Label
            {
                Name = StringTable.GetString206(),
                Text = StringTable.GetString207(),
                Location = new Point(30, 29),
                Size = new Size(48, 48),
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.FromArgb(231, 245, 237),
                ForeColor = Color.FromArgb(37, 123, 83),
                Font = new Font(StringTable.GetString7(), 22F, FontStyle.Bold)
            };
            _approvedView.Controls.Add(checkMark);
            AddLabel(_approvedView, StringTable.GetString208(), new Point(92, 32), new Size(340, 28), 16F, ThemeDrawing.NavyColor, true);
            AddLabel(_approvedView, StringTable.GetString209(), new Point(93, 63), new Size(320, 18), 9F, Color.FromArgb(37, 123, 83), true);
            var accessBox = new Panel { Name = StringTable.GetString210(), Location = new Point(27, 105), Size = new Size(466, 104), BackColor = Color.White };
            accessBox.Paint += delegate(object sender, PaintEventArgs e)
            {
                using (var border = new Pen(Color.FromArgb(221, 227, 231)))
                {
                    e.Graphics.DrawRectangle(border, 0, 0, accessBox.Width - 1, accessBox.Height - 1);
                }
            };
            _approvedView.Controls.Add(accessBox);
            AddLabel(accessBox, StringTable.GetString211(), new Point(17, 16), new Size(300, 20), 9F, ThemeDrawing.MutedColor, false);
            // Named so that ActivateClicked can find this label later with Controls.Find and write
            // the formatted expiry into it.
            var expiryText = AddLabel(accessBox, StringTable.GetString144(), new Point(16, 42), new Size(430, 40), 19F, ThemeDrawing.NavyColor, true);
            expiryText.Name = StringTable.GetString212();
            AddLabel(_approvedView, StringTable.GetString213(), new Point(29, 229), new Size(460, 22), 9F, ThemeDrawing.MutedColor, false);
            _continue = new ContactActionButton
            {
                Name = StringTable.GetString214(),
                Text = StringTable.GetString215(),
                Primary = true,
                Location = new Point(27, 274),
                Size = new Size(466, 46),
                TabIndex = 0,
                AccessibleName = StringTable.GetString216(),
                DialogResult = DialogResult.OK
            };
            // DialogResult OK closes the dialog with OK when Continue is clicked.
            _approvedView.Controls.Add(_continue);

            // Enter triggers Activate until a successful activation moves AcceptButton to
            // Continue.
            AcceptButton = _activate;
            Shown += delegate
            {
                _key.Focus();
                // Runs one check at once so that the status appears without waiting for the first
                // ten-second tick.
                CheckRegistrationAsync();
                _waitTimer.Start();
            };
            // Stops the timer so that no further ticks queue background checks after the form is
            // gone.
            FormClosed += delegate
            {
                if (_waitTimer != null)
                {
                    _waitTimer.Stop();
                    _waitTimer.Dispose();
                    _waitTimer = null;
                }
            };
        }

        /// <summary>
        /// Read by WinForms each time the window handle is created. It ORs one extra class style
        /// bit into the base class styles and keeps those already set.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                var parameters = base.CreateParams;
                parameters.ClassStyle |= 0x00020000;
                return parameters;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var border = new Pen(Color.FromArgb(196, 205, 212)))
            {
                // One is subtracted because DrawRectangle covers width plus one pixels. For
                // 520x472 it draws from 0,0 to 519,471, the last visible pixels.
                e.Graphics.DrawRectangle(border, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            }
        }

        /// <summary>
        /// Creates a label with a transparent background so that the parent colour shows through,
        /// adds it to the parent and returns it for later updates.
        /// </summary>
        private Label AddLabel(Control parent, string text, Point location, Size size, float fontSize, Color color, bool bold)
        {
            var item = new Label
            {
                Text = text,
                Location = location,
                Size = size,
                Font = new Font(StringTable.GetString4(), fontSize, bold ? FontStyle.Bold : FontStyle.Regular),
                ForeColor = color,
                BackColor = Color.Transparent
            };
            parent.Controls.Add(item);
            return item;
        }

        /// <summary>
        /// The guard stops overlapping checks and stops checks after disposal. IsServerOnline runs
        /// on a pool thread so the UI does not block.
        /// </summary>
        private void CheckRegistrationAsync()
        {
            if (_checking || IsDisposed) return;
            _checking = true;
            ThreadPool.QueueUserWorkItem(delegate
            {
                var online = LicenseClient.IsServerOnline();
                // The form may have closed while the network call ran; BeginInvoke needs a live
                // handle.
                if (IsDisposed || !IsHandleCreated) return;
                try
                {
                    BeginInvoke(new MethodInvoker(delegate
                    {
                        // The flag is cleared first on the UI thread, before the disposed check,
                        // so the next tick can check again.
                        _checking = false;
                        if (IsDisposed || _stateNote == null) return;
                        _stateNote.Text = online ? StringTable.GetString328() : StringTable.GetString327();
                        _stateNote.ForeColor = online ? Color.FromArgb(37, 123, 83) : Color.FromArgb(176, 73, 64);
                    }));
                }
                catch
                {
                    // BeginInvoke throws if the handle is destroyed between the check above and
                    // the call. Clearing the flag here lets a later tick try again.
                    _checking = false;
                }
            }, null);
        }

        /// <summary>
        /// Flips between masked and plain text, updates the button caption and returns focus with
        /// the caret at the end of the key.
        /// </summary>
        private void ToggleKey()
        {
            _showing = !_showing;
            _key.UseSystemPasswordChar = !_showing;
            _show.Text = _showing ? StringTable.GetString219() : StringTable.GetString192();
            _key.Focus();
            _key.SelectionStart = _key.TextLength;
        }

        /// <summary>
        /// A null result or one without Success counts as failure. Only the error code from
        /// string-table entry 104 closes the program; any other failure shows the result message,
        /// or a generic text for null, in red.
        /// </summary>
        private void ActivateClicked(object sender, EventArgs e)
        {
            var result = _client.Find(GetEnteredKey());
            if (result == null || !result.Success)
            {
                if (result != null && result.ErrorCode == StringTable.GetString104())
                {
                    // The stored licence is deleted before the notice appears, so the next start
                    // does not reload it.
                    LicenseStore.Delete();
                    using (var blocked = new MessageDialog()) blocked.ShowDialog(this);
                    // Application.Exit ends the message loop, and Close also dismisses this modal
                    // dialog.
                    System.Windows.Forms.Application.Exit();
                    Close();
                    return;
                }
                _status.Text = result == null ? StringTable.GetString217() : result.Message;
                _status.ForeColor = Color.FromArgb(176, 73, 64);
                return;
            }

            // On success, Edition becomes the licensee and MachineId becomes the tag, and both are
            // exposed through the getters.
            SetExpiryDate(result.Expiry);
            SetLicensee(result.Edition);
            SetLicenseTag(result.MachineId);
            // The expiry is always saved. The key, licensee and tag are stored only when Remember
            // is checked and are otherwise written as empty strings. Save errors are not caught
            // here.
            LicenseStore.Save(GetExpiryDate(), RememberRequested() ? GetEnteredKey() : string.Empty,
                RememberRequested() ? GetLicensee() : string.Empty,
                RememberRequested() ? GetLicenseTag() : string.Empty);
            // Single throws unless exactly one control under the approved view carries that name.
            var expiryText = _approvedView.Controls.Find(StringTable.GetString212(), true).Single() as Label;
            expiryText.Text = GetExpiryDate().ToString(StringTable.GetString218());
            // Hides the input view and shows the approved view in the same spot. Continue then
            // takes Enter and focus.
            _inputView.Visible = false;
            _approvedView.Visible = true;
            AcceptButton = _continue;
            _continue.Focus();
        }
    }

    /// <summary>
    /// A flat button that paints its own minimize, maximize/restore or close glyph. Mouse and focus
    /// handlers update hover and press flags and repaint, and OnPaint draws from those flags.
    /// </summary>
    public sealed class WindowChromeButton : Button
    {
        public enum Command
        {
            Minimize,
            Maximize,
            Close
        }

        private readonly Command _command;
        private bool _hovered;
        private bool _pressed;
        private bool _maximized;

        /// <summary>
        /// When true, a Maximize button draws the restore glyph of two overlapping squares instead
        /// of one square.
        /// </summary>
        public bool IsMaximized
        {
            get { return _maximized; }
            set { _maximized = value; }
        }

        public WindowChromeButton(Command command)
        {
            _command = command;
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            // Transparent mouse colours stop the flat style from painting its own hover and press
            // backgrounds over the custom drawing.
            FlatAppearance.MouseDownBackColor = Color.Transparent;
            FlatAppearance.MouseOverBackColor = Color.Transparent;
            TabStop = true;
            // UserPaint hands all drawing to OnPaint. Double buffering and AllPaintingInWmPaint
            // avoid flicker on each Invalidate.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            _hovered = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving also clears the pressed state, so dragging off the button while holding the
            // mouse drops the pressed look.
            _hovered = false;
            _pressed = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button sets the pressed look, but any button still triggers a repaint.
            if (e.Button == MouseButtons.Left)
            {
                _pressed = true;
            }
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
            base.OnLostFocus(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var graphics = e.Graphics;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            var rect = ClientRectangle;
            // Buttons of 2 pixels or less in width or height draw nothing. The rectangle then
            // shrinks by one pixel so that fills and outlines stay inside the client area.
            if (rect.Width <= 2 || rect.Height <= 2) return;
            rect.Width -= 1;
            rect.Height -= 1;
            // Falls back to a fixed dark colour when the button has no parent.
            var parentColor = Parent != null ? Parent.BackColor : ThemeDrawing.NavyColor;
            using (var parentBrush = new SolidBrush(parentColor))
            {
                graphics.FillRectangle(parentBrush, rect);
            }

            var closeColor = _command == Command.Close
                ? Color.FromArgb(211, 55, 54)
                : Color.FromArgb(44, 63, 77);
            // Hover uses the command colour, red for Close and slate for the others. Hover while
            // pressed uses the same colour at alpha 150. Without hover, the background stays the
            // parent colour and no second fill is drawn.
            var fill = _hovered
                ? (_pressed ? Color.FromArgb(150, closeColor) : closeColor)
                : parentColor;
            if (_hovered)
            {
                using (var fillBrush = new SolidBrush(fill))
                {
                    graphics.FillRectangle(fillBrush, rect);
                }
            }

            var stroke = _command == Command.Close && _hovered
                ? Color.White
                : Color.FromArgb(222, 231, 236);
            // A press moves the glyph down one pixel. For a 46x32 button, cx is 23 and cy is 16,
            // or 17 when pressed, so the minimize line runs from x 17.5 to 28.5 at y 18.5.
            var pressedShift = _pressed ? 1F : 0F;
            var cx = Width / 2F;
            var cy = Height / 2F + pressedShift;
            using (var pen = new Pen(stroke, 1.5F))
            {
                pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                if (_command == Command.Minimize)
                {
                    graphics.DrawLine(pen, cx - 5.5F, cy + 2.5F, cx + 5.5F, cy + 2.5F);
                }
                else if (_command == Command.Maximize && !IsMaximized)
                {
                    graphics.DrawRectangle(pen, cx - 6F, cy - 6F, 12F, 12F);
                }
                else if (_command == Command.Maximize)
                {
                    var rear = new RectangleF(cx - 1F, cy - 6F, 9F, 9F);
                    var front = new RectangleF(cx - 6F, cy - 1F, 10F, 10F);
                    graphics.DrawRectangle(pen, rear.X, rear.Y, rear.Width, rear.Height);
                    // The front square is filled with the current background first so that it
                    // hides the rear outline where the two overlap.
                    using (var frontFill = new SolidBrush(fill))
                    {
                        graphics.FillRectangle(frontFill, front);
                    }
                    graphics.DrawRectangle(pen, front.X, front.Y, front.Width, front.Height);
                }
                else
                {
                    // Two diagonals 9 pixels long form the close cross around the centre.
                    graphics.DrawLine(pen, cx - 4.5F, cy - 4.5F, cx + 4.5F, cy + 4.5F);
                    graphics.DrawLine(pen, cx + 4.5F, cy - 4.5F, cx - 4.5F, cy + 4.5F);
                }
            }

            if (Focused)
            {
                // While focused, a translucent gold rectangle is drawn 2 pixels in from each edge.
                // Width minus 5 places its right edge 3 pixels from the border.
                using (var focusPen = new Pen(Color.FromArgb(150, 198, 146, 55), 1F))
                {
                    graphics.DrawRectangle(focusPen, 2, 2, Width - 5, Height - 5);
                }
            }
        }
    }
}
