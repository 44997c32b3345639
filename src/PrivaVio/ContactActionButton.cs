/*
 * A flat action button that paints its own face, in the manner of WindowChromeButton: mouse and
 * focus handlers update hover and press flags and repaint, and OnPaint draws from those flags. A
 * primary button is gold with white text; any other is white with a grey border and navy text.
 * Symbol is drawn before Text, or alone when Text is empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Licensing;

namespace PrivaVio
{
    public sealed class ContactActionButton : Button
    {
        private bool _hovered;
        private bool _pressed;

        public bool Primary { get; set; }

        public string Symbol { get; set; }

        public ContactActionButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            FlatAppearance.MouseDownBackColor = Color.Transparent;
            FlatAppearance.MouseOverBackColor = Color.Transparent;
            TabStop = true;
            Cursor = Cursors.Hand;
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
            _hovered = false;
            _pressed = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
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
            if (rect.Width <= 2 || rect.Height <= 2) return;
            rect.Width -= 1;
            rect.Height -= 1;
            using (var parentBrush = new SolidBrush(Parent != null ? Parent.BackColor : Color.White))
            {
                graphics.FillRectangle(parentBrush, ClientRectangle);
            }

            // Hover darkens the face a little, and a press draws it at alpha 150 over the parent.
            var face = Primary
                ? (_hovered ? Color.FromArgb(184, 128, 40) : ThemeDrawing.GoldColor)
                : (_hovered ? Color.FromArgb(244, 246, 248) : Color.White);
            using (var fill = new SolidBrush(_pressed ? Color.FromArgb(150, face) : face))
            {
                graphics.FillRectangle(fill, rect);
            }
            if (!Primary)
            {
                using (var border = new Pen(Color.FromArgb(207, 215, 221)))
                {
                    graphics.DrawRectangle(border, rect);
                }
            }

            var caption = string.IsNullOrEmpty(Text) ? Symbol : string.IsNullOrEmpty(Symbol) ? Text : Symbol + " " + Text;
            var fore = !Enabled ? ThemeDrawing.MutedColor : Primary ? Color.White : ThemeDrawing.NavyColor;
            var bounds = new Rectangle(0, _pressed ? 1 : 0, Width, Height);
            TextRenderer.DrawText(graphics, caption, Font, bounds, fore,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);

            if (Focused)
            {
                using (var focusPen = new Pen(Color.FromArgb(150, Primary ? Color.White : ThemeDrawing.GoldColor), 1F))
                {
                    graphics.DrawRectangle(focusPen, 2, 2, Width - 5, Height - 5);
                }
            }
        }
    }
}
