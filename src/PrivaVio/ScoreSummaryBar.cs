/*
 * Custom-paints three Windows Forms controls: a four-column summary panel and two check-button
 * variants that draw their own surface, badge circle, text and tick box. The panel keeps its
 * displayed values in fields that only SetValues replaces, and each call ends in a repaint, so
 * OnPaint reads whatever the last call stored. The two toggles keep hover and press flags from
 * mouse events and read Checked and Focused from the base CheckBox. Every state change invalidates
 * the control so OnPaint can redraw from scratch. All fonts, brushes and pens are created per
 * paint and disposed by using blocks, and font family names come from StringTable.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Licensing;
using Resources;

namespace PrivaVio
{
    /// <summary>
    /// Summary panel split at 23%, 47% and 76% of its width into strategy, stake, net result and
    /// win/loss columns. Text positions inside each column are fixed pixel offsets and are not
    /// measured from the text.
    /// </summary>
    public sealed class ScoreSummaryBar : Panel
    {
        /// <summary>
        /// Initial values shown before the first SetValues call. Some differ from the table entries
        /// SetValues uses when it receives null.
        /// </summary>
        private string strategyName = StringTable.GetString54();
        private string strategyCode = StringTable.GetString56();
        private Color strategyColor = Color.FromArgb(184, 128, 40);
        private string strategyStatus = StringTable.GetString95();
        private string stake = StringTable.GetString220();
        private string stakeDetail = StringTable.GetString98();
        private string profit = StringTable.GetString221();
        /// <summary>
        /// Only the sign of this value is read: it picks the net colour and whether the pill tint
        /// is drawn. The displayed number is the separate profit string.
        /// </summary>
        private int profitValue;
        private string wins = StringTable.GetString47();
        /// <summary>
        /// Wins and losses start from the same table entry.
        /// </summary>
        private string losses = StringTable.GetString47();

        public ScoreSummaryBar()
        {
            // Double buffering avoids flicker, since every paint fills the whole panel.
            // ResizeRedraw repaints on resize, because column positions scale with Width.
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
            AccessibleName = StringTable.GetString222();
        }

        /// <summary>
        /// Replaces every displayed value in one call and then invalidates, so the panel repaints
        /// once rather than once per field. Null strings fall back to table defaults, except status
        /// and stake detail, which fall back to empty. Color and profit value are stored as given.
        /// </summary>
        public void SetValues(string nextPlanName, string nextPlanCode, Color nextPlanColor, string nextPlanStatus, string nextStake, string nextStakeDetail, string nextProfit, int nextProfitValue, string nextWins, string nextLosses)
        {
            strategyName = nextPlanName ?? StringTable.GetString92();
            strategyCode = nextPlanCode ?? StringTable.GetString93();
            strategyColor = nextPlanColor;
            strategyStatus = nextPlanStatus ?? string.Empty;
            stake = nextStake ?? StringTable.GetString220();
            stakeDetail = nextStakeDetail ?? string.Empty;
            profit = nextProfit ?? StringTable.GetString221();
            profitValue = nextProfitValue;
            wins = nextWins ?? StringTable.GetString47();
            losses = nextLosses ?? StringTable.GetString47();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            Rectangle rect = ClientRectangle;
            // Below 4 pixels the inset rectangle and the divider lines, which run from y 12 to
            // Height − 12, would be degenerate, so nothing is drawn.
            if (rect.Width < 4 || rect.Height < 4)
            {
                return;
            }
            // DrawRectangle covers Width + 1 pixels, so shrinking by one keeps the right and
            // bottom border edges inside the client area.
            rect.Width -= 1;
            rect.Height -= 1;

            using (LinearGradientBrush paper = new LinearGradientBrush(rect, Color.White, Color.FromArgb(250, 251, 252), LinearGradientMode.Vertical))
            {
                g.FillRectangle(paper, rect);
            }
            using (Pen border = new Pen(Color.FromArgb(218, 225, 230), 1f))
            {
                g.DrawRectangle(border, rect);
            }
            using (SolidBrush topLine = new SolidBrush(ThemeDrawing.GoldColor))
            {
                // The accent strip is two pixels high at y 1, just inside the border, and spans
                // the full width minus the two border pixels.
                g.FillRectangle(topLine, 1, 1, Width - 2, 2);
            }

            // Percentages of Width where columns start. The loop skips the 0 and 100 ends, so with
            // Width 800 dividers fall at x 184, 376 and 608, matching the stakeX, profitX and
            // recordX bases below.
            int[] columnStarts = new int[] { 0, 23, 47, 76, 100 };
            for (int i = 1; i < columnStarts.Length - 1; i++)
            {
                int x = Width * columnStarts[i] / 100;
                using (Pen divider = new Pen(Color.FromArgb(225, 231, 235), 1f))
                {
                    g.DrawLine(divider, x, 12, x, Height - 12);
                }
            }

            DrawLabel(g, StringTable.GetString223(), 16, 7);
            // Badge box for the strategy code. A radius of 7 gives 14-pixel corner arcs, which fit
            // inside its 34 × 27 size.
            Rectangle codeRect = new Rectangle(14, 25, 34, 27);
            using (GraphicsPath path = RoundedPath(codeRect, 7))
            using (SolidBrush tint = new SolidBrush(Color.FromArgb(30, strategyColor)))
            {
                g.FillPath(tint, path);
            }
            using (Font codeFont = new Font(StringTable.GetString7(), 8f, FontStyle.Bold))
            using (SolidBrush codeBrush = new SolidBrush(strategyColor))
            using (StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.DrawString(strategyCode, codeFont, codeBrush, codeRect, center);
            }
            using (Font nameFont = new Font(StringTable.GetString4(), 8.2f, FontStyle.Bold))
            using (SolidBrush nameBrush = new SolidBrush(Color.FromArgb(39, 53, 64)))
            {
                g.DrawString(strategyName, nameFont, nameBrush, 56, 27);
            }
            using (Font statusFont = new Font(StringTable.GetString4(), 7.2f))
            using (SolidBrush statusBrush = new SolidBrush(Color.FromArgb(123, 137, 147)))
            {
                g.DrawString(strategyStatus, statusFont, statusBrush, 56, 47);
            }

            // Column content starts 14 pixels right of its divider (16 for the next two columns),
            // so it moves with Width just as the divider does.
            int stakeX = Width * 23 / 100 + 14;
            DrawLabel(g, StringTable.GetString224(), stakeX, 7);
            using (Font stakeFont = new Font(StringTable.GetString4(), 14f, FontStyle.Bold))
            using (SolidBrush stakeBrush = new SolidBrush(Color.FromArgb(168, 113, 35)))
            {
                g.DrawString(stake, stakeFont, stakeBrush, stakeX, 23);
            }
            using (Font detailFont = new Font(StringTable.GetString4(), 7.1f))
            using (SolidBrush detailBrush = new SolidBrush(Color.FromArgb(123, 137, 147)))
            {
                g.DrawString(stakeDetail, detailFont, detailBrush, stakeX, 47);
            }

            int profitX = Width * 47 / 100 + 16;
            DrawLabel(g, StringTable.GetString225(), profitX, 7);
            // Chosen by sign: positive is green, negative is red, and zero uses the neutral text
            // colour.
            Color profitFore = profitValue > 0 ? Color.FromArgb(35, 139, 93) : profitValue < 0 ? Color.FromArgb(198, 70, 68) : Color.FromArgb(39, 53, 64);
            // Pill width is 29% of Width minus 18, with 96 as a floor. Width 800 gives 232 − 18 =
            // 214, while Width 300 gives 69, which is raised to 96. It starts 7 pixels left of the
            // text so the figure sits inside it.
            Rectangle netPill = new Rectangle(profitX - 7, 20, Math.Max(96, Width * 29 / 100 - 18), 38);
            // A zero result gets no background, only neutral text.
            if (profitValue != 0)
            {
                using (GraphicsPath path = RoundedPath(netPill, 6))
                using (SolidBrush tint = new SolidBrush(Color.FromArgb(18, profitFore)))
                {
                    g.FillPath(tint, path);
                }
            }
            using (Font netFont = new Font(StringTable.GetString7(), 17f, FontStyle.Bold))
            using (SolidBrush netBrush = new SolidBrush(profitFore))
            {
                g.DrawString(profit, netFont, netBrush, profitX, 25);
            }

            int recordX = Width * 76 / 100 + 16;
            DrawLabel(g, StringTable.GetString226(), recordX, 7);
            using (Font recordFont = new Font(StringTable.GetString4(), 13f, FontStyle.Bold))
            using (SolidBrush greenBrush = new SolidBrush(Color.FromArgb(35, 139, 93)))
            using (SolidBrush redBrush = new SolidBrush(Color.FromArgb(198, 70, 68)))
            {
                // Wins, separator and losses sit at fixed offsets 0, 22 and 60 from recordX, and
                // the trailing label sits at 82. Long values overlap the next piece because
                // nothing is measured.
                g.DrawString(wins, recordFont, greenBrush, recordX, 27);
                using (Font separatorFont = new Font(StringTable.GetString4(), 10f))
                using (SolidBrush separatorBrush = new SolidBrush(Color.FromArgb(145, 157, 166)))
                {
                    g.DrawString(StringTable.GetString227(), separatorFont, separatorBrush, recordX + 22, 31);
                }
                g.DrawString(losses, recordFont, redBrush, recordX + 60, 27);
                using (Font detailFont = new Font(StringTable.GetString4(), 8f))
                using (SolidBrush detailBrush = new SolidBrush(Color.FromArgb(102, 119, 131)))
                {
                    g.DrawString(StringTable.GetString228(), detailFont, detailBrush, recordX + 82, 34);
                }
            }
        }

        /// <summary>
        /// Draws a column heading with one shared font and colour. Every column calls it at top 7,
        /// so all headings line up.
        /// </summary>
        private void DrawLabel(Graphics g, string text, int left, int top)
        {
            using (Font font = new Font(StringTable.GetString4(), 8f, FontStyle.Bold))
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(89, 105, 116)))
            {
                g.DrawString(text, font, brush, left, top);
            }
        }

        /// <summary>
        /// Builds a closed rounded rectangle clockwise from the top-left corner, one quarter arc
        /// per corner with diameter 2 × radius. The rect must be at least that diameter in each
        /// direction or the arcs overlap. The caller owns the returned path and must dispose it, as
        /// the using blocks above do.
        /// </summary>
        private GraphicsPath RoundedPath(Rectangle rect, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            int d = radius * 2;
            path.AddArc(rect.X, rect.Y, d, d, 180f, 90f);
            path.AddArc(rect.Right - d, rect.Y, d, d, 270f, 90f);
            path.AddArc(rect.Right - d, rect.Bottom - d, d, d, 0f, 90f);
            path.AddArc(rect.X, rect.Bottom - d, d, d, 90f, 90f);
            path.CloseFigure();
            return path;
        }
    }

    /// <summary>
    /// CheckBox shown as a flat button whose whole face is drawn in OnPaint. A left accent rail, a
    /// numbered badge circle, title and sequence lines, and a tick box on the right reflect
    /// Checked, hover, press and focus.
    /// </summary>
    public sealed class StrategyCheckToggle : CheckBox
    {
        private readonly string title;
        private readonly string sequence;
        private readonly string badge;
        private readonly Color accent;
        private bool hovered;
        private bool pressed;

        /// <summary>
        /// Text and the accessible properties mirror the constructor values, while painting reads
        /// the private fields. Changing Text later does not change what is drawn.
        /// </summary>
        public StrategyCheckToggle(string title, string sequence, string badge, Color accent)
        {
            this.title = title;
            this.sequence = sequence;
            this.badge = badge;
            this.accent = accent;
            this.Text = title;
            this.AccessibleName = title;
            this.AccessibleDescription = sequence;
            this.AccessibleRole = AccessibleRole.CheckButton;
            Appearance = Appearance.Button;
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            TabStop = true;
            Cursor = Cursors.Hand;
            // UserPaint with AllPaintingInWmPaint makes OnPaint responsible for the entire face,
            // and the double buffer avoids flicker on each state repaint.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            hovered = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hovered = false;
            // Clearing pressed here means a drag off the control with the button held does not
            // leave the face shifted down.
            pressed = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button sets pressed, but any button release clears it in OnMouseUp.
            if (e.Button == MouseButtons.Left)
            {
                pressed = true;
            }
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// The dotted focus rectangle is custom-drawn, so focus changes need an explicit repaint.
        /// </summary>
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

        protected override void OnCheckedChanged(EventArgs e)
        {
            Invalidate();
            base.OnCheckedChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            Rectangle rect = ClientRectangle;
            if (rect.Width < 2 || rect.Height < 2)
            {
                return;
            }
            rect.Width -= 1;
            rect.Height -= 1;

            // Checked takes priority over hover, so hovering over a checked toggle keeps the
            // checked surface.
            Color surface = Checked ? Color.FromArgb(255, 250, 237) : hovered ? Color.FromArgb(250, 251, 252) : Color.White;
            using (SolidBrush fill = new SolidBrush(surface))
            {
                g.FillRectangle(fill, rect);
            }
            using (Pen border = new Pen(Checked ? accent : Color.FromArgb(207, 215, 221), Checked ? 1.5f : 1f))
            {
                g.DrawRectangle(border, rect);
            }
            // The accent rail is drawn in every state, so the accent colour stays visible even
            // when unchecked.
            using (SolidBrush railBrush = new SolidBrush(accent))
            {
                g.FillRectangle(railBrush, 0, 1, 4, Height - 2);
            }

            // While pressed, the badge, text and tick box shift down one pixel. The surface,
            // border and rail stay put, which gives a pushed look.
            float yOffset = pressed ? 1f : 0f;
            // Vertical centring uses integer division before adding the offset. Height 45 gives
            // (45 − 28) / 2 = 8, so the 28-pixel circle spans y 8 to 36.
            RectangleF iconRect = new RectangleF(11, (Height - 28) / 2 + yOffset, 28, 28);
            using (SolidBrush iconFill = new SolidBrush(Checked ? accent : Color.FromArgb(22, accent)))
            {
                g.FillEllipse(iconFill, iconRect);
            }
            using (Font numberFont = new Font(StringTable.GetString7(), 8f, FontStyle.Bold))
            using (SolidBrush numberBrush = new SolidBrush(Checked ? Color.White : accent))
            using (StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.DrawString(badge, numberFont, numberBrush, iconRect, center);
            }
            using (Font titleFont = new Font(StringTable.GetString4(), 8.7f, FontStyle.Bold))
            using (SolidBrush titleBrush = new SolidBrush(Checked ? accent : Color.FromArgb(35, 49, 59)))
            {
                g.DrawString(title, titleFont, titleBrush, 46, 6 + yOffset);
            }
            using (Font sequenceFont = new Font(StringTable.GetString7(), 6.4f, FontStyle.Regular))
            using (SolidBrush sequenceBrush = new SolidBrush(ThemeDrawing.MutedColor))
            {
                g.DrawString(sequence, sequenceFont, sequenceBrush, 46, 29 + yOffset);
            }

            // A 15-pixel box whose right edge sits 9 pixels in from the control edge, centred
            // vertically the same way as the badge.
            Rectangle box = new Rectangle(Width - 24, (Height - 15) / 2 + (int)yOffset, 15, 15);
            using (SolidBrush boxFill = new SolidBrush(Checked ? accent : Color.White))
            {
                g.FillRectangle(boxFill, box);
            }
            using (Pen boxBorder = new Pen(Checked ? accent : Color.FromArgb(174, 185, 192), 1.1f))
            {
                g.DrawRectangle(boxBorder, box);
            }
            if (Checked)
            {
                using (Pen check = new Pen(Color.White, 1.7f))
                {
                    check.StartCap = LineCap.Round;
                    check.EndCap = LineCap.Round;
                    // The tick points are relative to the box: (3,7) down to (6,10), then up to
                    // (12,4). Both drop the point 1 pixel when the 16-pixel box size changes.
                    g.DrawLines(check, new[] { new PointF(box.Left + 3, box.Top + 7), new PointF(box.Left + 6, box.Top + 10), new PointF(box.Left + 12, box.Top + 4) });
                }
            }
            if (Focused)
            {
                using (Pen focus = new Pen(accent, 1f))
                {
                    focus.DashStyle = DashStyle.Dot;
                    // The dotted inset runs from (6,4) to (Width − 7, Height − 5), so it stays
                    // clear of the rail and the border.
                    g.DrawRectangle(focus, 6, 4, Width - 13, Height - 9);
                }
            }
        }
    }

    /// <summary>
    /// Same structure as the strategy toggle, but the checked surface colour is supplied by the
    /// caller and the subtitle turns accent-coloured when checked. The badge, fonts and tick box
    /// are slightly larger.
    /// </summary>
    public sealed class MachineModeToggle : CheckBox
    {
        private readonly string title;
        private readonly string subtitle;
        private readonly string badge;
        private readonly Color accent;
        private readonly Color selectedSurface;
        private bool hovered;
        private bool pressed;

        public MachineModeToggle(string title, string subtitle, string badge, Color accent, Color selectedSurface)
        {
            this.title = title;
            this.subtitle = subtitle;
            this.badge = badge;
            this.accent = accent;
            this.selectedSurface = selectedSurface;
            this.Text = title;
            this.AccessibleName = title;
            // No AccessibleDescription is set, so only the title is exposed to accessibility
            // tools.
            this.AccessibleRole = AccessibleRole.CheckButton;
            Appearance = Appearance.Button;
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            TabStop = true;
            Cursor = Cursors.Hand;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            hovered = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hovered = false;
            pressed = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                pressed = true;
            }
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = false;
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

        protected override void OnCheckedChanged(EventArgs e)
        {
            Invalidate();
            base.OnCheckedChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            Rectangle rect = ClientRectangle;
            if (rect.Width < 2 || rect.Height < 2)
            {
                return;
            }
            rect.Width -= 1;
            rect.Height -= 1;

            // Checked uses the caller's surface colour. Otherwise hover gives a slightly grey fill
            // and idle is white.
            Color surface = Checked ? selectedSurface : hovered ? Color.FromArgb(249, 250, 251) : Color.White;
            using (SolidBrush fill = new SolidBrush(surface))
            {
                g.FillRectangle(fill, rect);
            }
            using (Pen border = new Pen(Checked ? accent : Color.FromArgb(207, 215, 221), Checked ? 1.4f : 1f))
            {
                g.DrawRectangle(border, rect);
            }
            using (SolidBrush railBrush = new SolidBrush(accent))
            {
                g.FillRectangle(railBrush, 0, 1, 4, Height - 2);
            }

            float yOffset = pressed ? 1f : 0f;
            // The 26-pixel badge is centred like the strategy toggle's. Height 40 gives a top of
            // (40 − 26) / 2 = 7.
            RectangleF iconRect = new RectangleF(13, (Height - 26) / 2 + yOffset, 26, 26);
            using (SolidBrush iconFill = new SolidBrush(Checked ? accent : Color.FromArgb(24, accent)))
            {
                g.FillEllipse(iconFill, iconRect);
            }
            using (Font iconFont = new Font(StringTable.GetString4(), 9f, FontStyle.Bold))
            using (SolidBrush iconBrush = new SolidBrush(Checked ? Color.White : accent))
            using (StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.DrawString(badge, iconFont, iconBrush, iconRect, center);
            }
            using (Font titleFont = new Font(StringTable.GetString4(), 10f, FontStyle.Bold))
            using (SolidBrush titleBrush = new SolidBrush(Checked ? accent : Color.FromArgb(37, 50, 60)))
            {
                g.DrawString(title, titleFont, titleBrush, 51, 5 + yOffset);
            }
            using (Font subtitleFont = new Font(StringTable.GetString7(), 7f, FontStyle.Bold))
            using (SolidBrush subtitleBrush = new SolidBrush(Checked ? accent : Color.FromArgb(131, 145, 154)))
            {
                g.DrawString(subtitle, subtitleFont, subtitleBrush, 52, 23 + yOffset);
            }

            // The 16-pixel box's right edge sits 9 pixels in from the control edge. The tick below
            // uses points (3,8), (6,11) and (12,4) within it.
            Rectangle box = new Rectangle(Width - 25, (Height - 16) / 2 + (int)yOffset, 16, 16);
            using (SolidBrush boxFill = new SolidBrush(Checked ? accent : Color.White))
            {
                g.FillRectangle(boxFill, box);
            }
            using (Pen boxBorder = new Pen(Checked ? accent : Color.FromArgb(174, 185, 192), 1.2f))
            {
                g.DrawRectangle(boxBorder, box);
            }
            if (Checked)
            {
                using (Pen check = new Pen(Color.White, 1.8f))
                {
                    check.StartCap = LineCap.Round;
                    check.EndCap = LineCap.Round;
                    g.DrawLines(check, new[] { new PointF(box.Left + 3, box.Top + 8), new PointF(box.Left + 6, box.Top + 11), new PointF(box.Left + 12, box.Top + 4) });
                }
            }
            if (Focused)
            {
                using (Pen focus = new Pen(accent, 1f))
                {
                    focus.DashStyle = DashStyle.Dot;
                    // The dotted inset runs from (5,3) to (Width − 6, Height − 4), one pixel
                    // closer to the edges than the strategy toggle's.
                    g.DrawRectangle(focus, 5, 3, Width - 11, Height - 7);
                }
            }
        }
    }
}
