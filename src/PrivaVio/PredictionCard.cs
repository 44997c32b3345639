/*
 * Draws a prediction card that moves between warm-up, sealed, revealed and paused states, and
 * builds two fixed-layout modal dialogs. The host calls SetPrediction, SetWarmup or SetPaused.
 * Each one overwrites every display field and invalidates the card. OnPaint then picks every text,
 * colour and bar purely from those fields. A 420 ms timer steps a three-frame pulse and, once the
 * reveal time set by SetPrediction has passed, flips the card to revealed and raises
 * PredictionRevealed. The dialogs only lay out controls and report OK or Cancel through
 * DialogResult, with all wording taken from StringTable.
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
    /// Owner-drawn panel. All content is painted in OnPaint and it hosts no child controls.
    /// </summary>
    public sealed class PredictionCard : Panel
    {
        /// <summary>
        /// spin only ever holds 0, 1 or 2 and sets the pulse offset. warmupTarget keeps 4 until
        /// SetWarmup supplies a value.
        /// </summary>
        int sampleSize = 0, streak = 0, warmupCount = 0, warmupTarget = 4, spin = 0;
        /// <summary>
        /// isRevealed is true in the warm-up, paused and revealed states, and false only while a
        /// prediction is sealed. OnPaint treats true as "show the value", and the timer treats
        /// false as "reveal still pending".
        /// </summary>
        bool isRevealed = false, showAsPaused = false;
        char predictedValue = '—';
        int confidenceScore = 50;
        string detectedRule = string.Empty;
        string pauseReason = StringTable.GetString61();
        /// <summary>
        /// Compared with DateTime.UtcNow on each tick, so the reveal check depends only on elapsed
        /// UTC time.
        /// </summary>
        DateTime revealUtc = DateTime.UtcNow;
        readonly System.Windows.Forms.Timer animationTimer;
        /// <summary>
        /// Raised from the timer tick on the UI thread. It fires at most once per SetPrediction
        /// call, because the tick sets isRevealed before raising it, and only SetPrediction clears
        /// that flag.
        /// </summary>
        public event EventHandler PredictionRevealed;
        public PredictionCard()
        {
            DoubleBuffered = true; ResizeRedraw = true; BackColor = Color.White; TabStop = false;
            AccessibleName = StringTable.GetString229();
            // A Windows Forms timer ticks on the UI thread, so the handler can change fields and
            // call Invalidate without locking.
            animationTimer = new System.Windows.Forms.Timer { Interval = 420 };
            // spin cycles 0→1→2→0. The reveal needs sampleSize > 0, so a prediction built from
            // zero samples stays sealed and never raises the event.
            animationTimer.Tick += delegate { spin = (spin + 1) % 3; if (!isRevealed && sampleSize > 0 && DateTime.UtcNow >= revealUtc) { isRevealed = true; if (PredictionRevealed != null) PredictionRevealed(this, EventArgs.Empty); } Invalidate(); };
            animationTimer.Start();
        }
        public void SetPrediction(char value, int score, int sampleSize, int streak, string detectedRule)
        {
            // The score is clamped to 0..99, e.g. 120 becomes 99 and -5 becomes 0, so the
            // confidence bar never runs past its track.
            predictedValue = value; confidenceScore = Math.Max(0, Math.Min(99, score)); this.sampleSize = sampleSize; this.streak = streak;
            warmupCount = 0; showAsPaused = false; this.detectedRule = detectedRule ?? string.Empty; isRevealed = false;
            // With samples, the reveal falls 1800 ms ahead. Because the check runs only on ticks,
            // the card flips on the first tick at or after that moment, roughly 1.8 to 2.2 s
            // later. With zero samples the time is now, but the tick still never reveals.
            revealUtc = DateTime.UtcNow.AddMilliseconds(sampleSize == 0 ? 0 : 1800);
            Invalidate();
        }
        public void SetWarmup(int count, int target)
        {
            // sampleSize 0 selects OnPaint's no-data texts. A positive warmupCount then chooses
            // the progress wording over the idle wording. isRevealed true means the confidence
            // figure shows 50.
            predictedValue = '—'; confidenceScore = 50; sampleSize = 0; streak = 0; warmupCount = count; warmupTarget = target;
            showAsPaused = false; detectedRule = string.Empty; isRevealed = true; Invalidate();
        }
        /// <summary>
        /// Uses the same default reason that the field starts with.
        /// </summary>
        public void SetPaused(int recorded) { SetPaused(recorded, StringTable.GetString61()); }
        public void SetPaused(int recorded, string reason)
        {
            // sampleSize keeps the recorded count, so OnPaint shows the paused texts instead of
            // the no-data ones. A recorded count of 0 still falls into the no-data branches.
            predictedValue = '—'; confidenceScore = 0; sampleSize = recorded; streak = 0; warmupCount = 0; showAsPaused = true;
            // A null or empty reason falls back to the default. Setting isRevealed true stops the
            // timer from ever raising PredictionRevealed while paused.
            detectedRule = string.Empty; pauseReason = string.IsNullOrEmpty(reason) ? StringTable.GetString61() : reason; isRevealed = true;
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias; g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // Skips drawing below 10×10 px. Width and height shrink by one so the border drawn by
            // DrawRectangle stays inside the client area.
            Rectangle r = ClientRectangle; if (r.Width < 10 || r.Height < 10) return; r.Width -= 1; r.Height -= 1;
            // A faint fill offset by 2 px under the card acts as a drop shadow. Math.Max keeps its
            // size at least 1.
            using (SolidBrush shadow = new SolidBrush(Color.FromArgb(18, 27, 35, 18))) g.FillRectangle(shadow, new Rectangle(2, 2, Math.Max(1, Width - 2), Math.Max(1, Height - 2)));
            using (SolidBrush bg = new SolidBrush(Color.White)) g.FillRectangle(bg, r);
            using (Pen border = new Pen(Color.FromArgb(213, 222, 228))) g.DrawRectangle(border, r);
            using (SolidBrush top = new SolidBrush(ThemeDrawing.GoldColor)) g.FillRectangle(top, 0, 0, Width, 4);
            using (Font small = new Font(StringTable.GetString4(), 7, FontStyle.Bold))
            using (SolidBrush gold = new SolidBrush(Color.FromArgb(184, 128, 40))) g.DrawString(StringTable.GetString230(), small, gold, 14, 14);
            using (Font model = new Font(StringTable.GetString4(), 11, FontStyle.Bold))
            using (SolidBrush title = new SolidBrush(Color.FromArgb(27, 42, 54))) g.DrawString(StringTable.GetString231(), model, title, 14, 29);
            // Badge coordinates are measured from Width, so the badge stays at the right edge on
            // resize.
            using (SolidBrush badge = new SolidBrush(Color.FromArgb(231,247,236))) g.FillRectangle(badge, Width-57,16,41,18);
            using (Font badgeFont = new Font(StringTable.GetString4(), 7, FontStyle.Bold))
            using (SolidBrush badgeText = new SolidBrush(Color.FromArgb(42,143,44))) g.DrawString(StringTable.GetString232(), badgeFont, badgeText, Width-50, 20);
            // Blue for '闲', red for '庄', and gold for any other value, including the '—'
            // placeholder.
            Color accent = predictedValue == '闲' ? Color.FromArgb(91, 132, 255) : predictedValue == '庄' ? Color.FromArgb(244, 91, 86) : ThemeDrawing.GoldColor;
            // Checks run in order. No samples or paused shows the placeholder. Otherwise the value
            // appears once revealed, and the sealed text appears before that.
            string prediction = sampleSize == 0 || showAsPaused ? StringTable.GetString234() : (isRevealed ? predictedValue.ToString() : StringTable.GetString233());
            using (Font bigFont = new Font(StringTable.GetString4(), isRevealed ? 28 : 27, FontStyle.Bold))
            using (SolidBrush bigBrush = new SolidBrush(isRevealed ? accent : Color.FromArgb(184, 128, 40))) g.DrawString(prediction, bigFont, bigBrush, 14, 55);
            // Subtitle precedence: no-data (with or without warm-up progress), then paused, then
            // revealed, then sealed.
            using (Font label = new Font(StringTable.GetString4(), 9, FontStyle.Bold))
            using (SolidBrush labelBrush = new SolidBrush(Color.FromArgb(92, 108, 119))) g.DrawString(sampleSize == 0 ? (warmupCount > 0 ? StringTable.GetString239() : StringTable.GetString238()) : (showAsPaused ? StringTable.GetString237() : (isRevealed ? StringTable.GetString236() : StringTable.GetString235())), label, labelBrush, 57, 67);
            // The score with its suffix shows only when isRevealed is set and the card is not
            // paused. That includes warm-up, where the score is the reset 50.
            using (Font conf = new Font(StringTable.GetString7(), 17, FontStyle.Bold)) using (SolidBrush confBrush = new SolidBrush(Color.FromArgb(27, 42, 54))) g.DrawString((isRevealed && !showAsPaused ? confidenceScore.ToString() + StringTable.GetString240() : StringTable.GetString234()), conf, confBrush, Width - 70, 55);
            using (Font confLabel = new Font(StringTable.GetString4(), 7))
            using (SolidBrush confLabelBrush = new SolidBrush(ThemeDrawing.MutedColor)) g.DrawString(StringTable.GetString241(), confLabel, confLabelBrush, Width - 66, 78);
            // The grey track spans the width minus 14 px margins on each side.
            using (SolidBrush track = new SolidBrush(Color.FromArgb(232, 237, 240))) g.FillRectangle(track, 14, 102, Width-28, 5);
            // Revealed fill width is (Width−28)·score/100, multiplied before dividing. For
            // example, Width 300 and score 75 give 272·75/100 = 204 px.
            if (isRevealed && sampleSize > 0 && !showAsPaused) using (SolidBrush fill = new SolidBrush(accent)) g.FillRectangle(fill, 14, 102, (Width - 28) * confidenceScore / 100, 5);
            else if (!showAsPaused && sampleSize > 0) { int x = 14 + spin * 11; using (SolidBrush pulse = new SolidBrush(Color.FromArgb(184,128,40))) g.FillRectangle(pulse, x, 102, 26, 5); }
            // Meta line: warm-up shows count and target, idle shows fixed text, active shows the
            // rule and sample count, and paused shows the recorded count followed by the pause
            // reason.
            using (Font metaFont = new Font(StringTable.GetString4(), 8)) using (SolidBrush meta = new SolidBrush(Color.FromArgb(92, 108, 119))) g.DrawString(sampleSize == 0 ? (warmupCount > 0 ? string.Concat(StringTable.GetString244(), warmupCount, StringTable.GetString247(), warmupTarget, StringTable.GetString248()) : StringTable.GetString246()) : (!showAsPaused ? detectedRule + StringTable.GetString242() + sampleSize + StringTable.GetString243() : string.Concat(StringTable.GetString244(), sampleSize, StringTable.GetString245(), pauseReason)), metaFont, meta, 14, 119);
            // Footer notice follows the same state order. Only the paused state shows the pause
            // reason here.
            using (Font noticeFont = new Font(StringTable.GetString4(), 7)) using (SolidBrush notice = new SolidBrush(Color.FromArgb(126,140,149))) g.DrawString(sampleSize == 0 ? (warmupCount > 0 ? string.Concat(StringTable.GetString255(), warmupTarget, StringTable.GetString254()) : string.Concat(StringTable.GetString251(), warmupTarget, StringTable.GetString252())) : showAsPaused ? pauseReason : (isRevealed ? StringTable.GetString250() : StringTable.GetString249()), noticeFont, notice, 14, 145);
        }
        protected override void Dispose(bool disposing)
        {
            // Disposing the timer stops further ticks, so no Invalidate or event fires after the
            // card is gone.
            if (disposing && animationTimer != null) animationTimer.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Fixed-size modal that explains three steps and returns OK or Cancel.
    /// </summary>
    public sealed class PlatformImportRequiredDialog : Form
    {
        public PlatformImportRequiredDialog()
        {
            // FixedDialog with no minimize or maximize, so the absolute control positions below
            // always fit the 500×324 client area.
            Text = StringTable.GetString253(); StartPosition = FormStartPosition.CenterParent; FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = false; MinimizeBox = false; ShowInTaskbar = false; ShowIcon = false; ClientSize = new Size(500, 324); BackColor = Color.FromArgb(247,249,250); Font = new Font(StringTable.GetString4(), 9F);
            Panel top = new Panel { Dock = DockStyle.Top, Height = 82, BackColor = ThemeDrawing.NavyColor }; Controls.Add(top);
            Label eyebrow = new Label { Text = StringTable.GetString256(), AutoSize = true, ForeColor = Color.FromArgb(178,193,203), Font = new Font(StringTable.GetString7(), 8F, FontStyle.Bold), Location = new Point(24,13) }; top.Controls.Add(eyebrow);
            Label title = new Label { Text = StringTable.GetString257(), AutoSize = true, ForeColor = Color.White, Font = new Font(StringTable.GetString4(), 16, FontStyle.Bold), Location = new Point(22,36) }; top.Controls.Add(title);
            Label intro = new Label { Text = StringTable.GetString258(), AutoSize = false, Location = new Point(24,101), Size = new Size(452,38), ForeColor = Color.FromArgb(75,91,103), Font = new Font(StringTable.GetString4(),9.5F) }; Controls.Add(intro);
            Panel card = new Panel { Location = new Point(24,148), Size = new Size(452,92), BackColor=Color.White, BorderStyle=BorderStyle.FixedSingle }; Controls.Add(card);
            // Three step rows at y = 12, 42 and 72, spaced 30 px apart inside the 92 px high card.
            Step(card, StringTable.GetString259(), StringTable.GetString260(), StringTable.GetString261(), 12);
            Step(card, StringTable.GetString262(), StringTable.GetString263(), StringTable.GetString264(), 42);
            Step(card, StringTable.GetString265(), StringTable.GetString266(), StringTable.GetString267(), 72);
            Button cancel = new Button { Text = StringTable.GetString268(), Location = new Point(246,266), Size = new Size(104,38), FlatStyle=FlatStyle.Flat, BackColor=Color.White, ForeColor=Color.FromArgb(75,91,103), Font=new Font(StringTable.GetString4(),9,FontStyle.Bold), Cursor=Cursors.Hand, DialogResult=DialogResult.Cancel }; cancel.FlatAppearance.BorderColor=Color.FromArgb(207,215,221); cancel.FlatAppearance.BorderSize=1; Controls.Add(cancel);
            Button ok = new Button { Text = StringTable.GetString269(), Location = new Point(362,266), Size = new Size(114,38), FlatStyle=FlatStyle.Flat, BackColor=Color.FromArgb(184,128,40), ForeColor=Color.White, Font=new Font(StringTable.GetString4(),9,FontStyle.Bold), Cursor=Cursors.Hand, DialogResult=DialogResult.OK }; ok.FlatAppearance.BorderColor=Color.FromArgb(207,157,72); ok.FlatAppearance.BorderSize=1; Controls.Add(ok);
            // Enter triggers OK and Esc triggers Cancel. Both close the form through their
            // DialogResult.
            CancelButton = cancel; AcceptButton = ok;
        }
        /// <summary>
        /// Adds one row to p: a numbered badge at x 12, a title at x 48 drawn 1 px higher, and a
        /// description at x 174 drawn 1 px lower. Long titles can reach the description column.
        /// </summary>
        void Step(Panel p, string n, string t, string d, int y)
        {
            Label num = new Label { Text=n, Location=new Point(12,y), Size=new Size(24,22), TextAlign=ContentAlignment.MiddleCenter, BackColor=Color.FromArgb(250,244,231), ForeColor=Color.FromArgb(155,105,29), Font=new Font(StringTable.GetString7(),8,FontStyle.Bold) }; p.Controls.Add(num);
            Label title=new Label { Text=t, AutoSize=true, Location=new Point(48,y-1), ForeColor=Color.FromArgb(27,42,54), Font=new Font(StringTable.GetString4(),9,FontStyle.Bold) }; p.Controls.Add(title);
            Label desc=new Label { Text=d, AutoSize=true, Location=new Point(174,y+1), ForeColor=ThemeDrawing.MutedColor, Font=new Font(StringTable.GetString4(),8) }; p.Controls.Add(desc);
        }
    }

    /// <summary>
    /// Fixed-size confirmation modal with a single OK button.
    /// </summary>
    public sealed class DataReadyDialog : Form
    {
        public DataReadyDialog()
        {
            Text = StringTable.GetString270(); StartPosition=FormStartPosition.CenterParent; FormBorderStyle=FormBorderStyle.FixedDialog; MaximizeBox=false; MinimizeBox=false; ShowInTaskbar=false; ClientSize=new Size(480,270); BackColor=Color.FromArgb(247,249,250); Font=new Font(StringTable.GetString4(),9F);
            Panel top=new Panel { Dock=DockStyle.Top, Height=76, BackColor=ThemeDrawing.NavyColor }; Controls.Add(top);
            Label eyebrow=new Label { Text=StringTable.GetString256(), AutoSize=true, ForeColor=Color.FromArgb(178,193,203), Font=new Font(StringTable.GetString7(),8,FontStyle.Bold), Location=new Point(24,13) }; top.Controls.Add(eyebrow);
            Label title=new Label { Text=StringTable.GetString271(), AutoSize=true, ForeColor=Color.White, Font=new Font(StringTable.GetString4(),16,FontStyle.Bold), Location=new Point(22,33) }; top.Controls.Add(title);
            // Padding widens the label's back colour around its text, so it reads as a status
            // pill.
            Label status=new Label { Text=StringTable.GetString272(), AutoSize=true, ForeColor=Color.FromArgb(42,143,44), BackColor=Color.FromArgb(231,247,236), Font=new Font(StringTable.GetString7(),9,FontStyle.Bold), Location=new Point(24,102), Padding=new Padding(9,5,9,5) }; Controls.Add(status);
            Label body=new Label { Text=StringTable.GetString273(), AutoSize=true, ForeColor=Color.FromArgb(27,42,54), Font=new Font(StringTable.GetString4(),12,FontStyle.Bold), Location=new Point(24,145) }; Controls.Add(body);
            Label note=new Label { Text=StringTable.GetString274(), AutoSize=true, ForeColor=Color.FromArgb(102,119,131), Font=new Font(StringTable.GetString4(),10), Location=new Point(24,174) }; Controls.Add(note);
            Label note2=new Label { Text=StringTable.GetString275(), AutoSize=true, ForeColor=Color.FromArgb(145,157,166), Location=new Point(24,204) }; Controls.Add(note2);
            Button ok=new Button { Text=StringTable.GetString276(), Location=new Point(326,218), Size=new Size(130,34), FlatStyle=FlatStyle.Flat, BackColor=ThemeDrawing.GoldColor, ForeColor=Color.White, Font=new Font(StringTable.GetString4(),9,FontStyle.Bold), Cursor=Cursors.Hand, DialogResult=DialogResult.OK }; ok.FlatAppearance.BorderColor=Color.FromArgb(234,202,128); ok.FlatAppearance.BorderSize=1; Controls.Add(ok);
            // Only AcceptButton is set, so Enter closes the form with OK and no Cancel button
            // exists.
            AcceptButton=ok;
        }
    }
}
