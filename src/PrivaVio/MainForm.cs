/*
 * The main window. A borderless form with a navy title bar (title, licence label, minimize,
 * maximize/restore and close buttons; dragging the bar moves the window), the summary bar across
 * the width, the results board on the left, and on the right the prediction card, the entry row,
 * three staking plans and two machine modes. On Shown it loads the stored licence and, unless that
 * is still valid, runs the activation dialog; anything but OK closes the window. After every change
 * the board repaints, the card is set from the results and the summary bar from the ticked plan.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Licensing;
using Resources;

namespace PrivaVio
{
    public sealed class MainForm : Form
    {
        /// <summary>
        /// Stake steps in units for each plan, in toggle order, and each plan's accent colour.
        /// </summary>
        private static readonly int[][] PlanSteps = { new[] { 1 }, new[] { 1, 2, 4, 8 }, new[] { 1, 1, 2, 3, 5 } };
        private static readonly Color[] PlanColors = { Color.FromArgb(184, 128, 40), Color.FromArgb(43, 91, 224), Color.FromArgb(35, 139, 93) };
        internal readonly RoadBoard Board;
        internal readonly PredictionCard Card;
        internal readonly ScoreSummaryBar Summary;
        internal readonly StrategyCheckToggle[] Plans = new StrategyCheckToggle[3];
        internal readonly MachineModeToggle Manual;
        internal readonly MachineModeToggle Platform;
        internal readonly Panel EntryRow;
        internal readonly CheckBox BankerPair;
        internal readonly CheckBox PlayerPair;
        private readonly Label _license;
        private readonly WindowChromeButton _maximize;
        private Point _dragStart;
        private bool _gating;
        /// <summary>
        /// Set by the licence gate; until then it has passed, so the card stays paused.
        /// </summary>
        internal DateTime LicenseExpiry;
        /// <summary>
        /// The side the card predicts, 'B' or 'P', and the side of the open bet, or '\0' when none
        /// is open.
        /// </summary>
        private char _pick;
        private char _bet;
        private int _step;
        private int _net;
        private int _wins;
        private int _losses;

        public MainForm()
        {
            Text = StringTable.GetString332();
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(1180, 700);
            BackColor = Color.FromArgb(247, 248, 250);
            Font = new Font(StringTable.GetString4(), 9F);

            // Docking runs from the last control added to the first: the title bar takes the top,
            // the summary bar goes under it, the side panel takes the right and the board the rest.
            Board = new RoadBoard { Dock = DockStyle.Fill };
            Controls.Add(Board);
            var side = new Panel { Dock = DockStyle.Right, Width = 340 };
            Controls.Add(side);
            Summary = new ScoreSummaryBar { Dock = DockStyle.Top, Height = 64 };
            Controls.Add(Summary);
            var titleBar = new Panel { Dock = DockStyle.Top, Height = 40, BackColor = ThemeDrawing.NavyColor };
            Controls.Add(titleBar);

            var title = new Label { Text = StringTable.GetString332(), Location = new Point(16, 10), Size = new Size(300, 22), ForeColor = Color.White, Font = new Font(StringTable.GetString4(), 11F, FontStyle.Bold) };
            _license = new Label { Location = new Point(330, 13), Size = new Size(500, 18), ForeColor = Color.FromArgb(176, 191, 202) };
            titleBar.Controls.Add(title);
            titleBar.Controls.Add(_license);
            foreach (Control part in new Control[] { titleBar, title, _license })
            {
                part.MouseDown += delegate(object sender, MouseEventArgs e) { _dragStart = e.Location; };
                part.MouseMove += delegate(object sender, MouseEventArgs e)
                {
                    if (e.Button == MouseButtons.Left && WindowState == FormWindowState.Normal)
                        Location = new Point(Location.X + e.X - _dragStart.X, Location.Y + e.Y - _dragStart.Y);
                };
            }
            // Docked right in this order, Close ends up at the far right.
            var minimize = new WindowChromeButton(WindowChromeButton.Command.Minimize) { Dock = DockStyle.Right, Width = 46 };
            minimize.Click += delegate { WindowState = FormWindowState.Minimized; };
            _maximize = new WindowChromeButton(WindowChromeButton.Command.Maximize) { Dock = DockStyle.Right, Width = 46 };
            _maximize.Click += delegate
            {
                WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
                _maximize.IsMaximized = WindowState == FormWindowState.Maximized;
                _maximize.Invalidate();
            };
            var close = new WindowChromeButton(WindowChromeButton.Command.Close) { Dock = DockStyle.Right, Width = 46 };
            close.Click += delegate { Close(); };
            titleBar.Controls.AddRange(new Control[] { minimize, _maximize, close });

            Card = new PredictionCard { Location = new Point(12, 12), Size = new Size(316, 168) };
            Card.PredictionRevealed += delegate { PlaceBet(); };
            side.Controls.Add(Card);

            EntryRow = new Panel { Location = new Point(12, 190), Size = new Size(316, 80) };
            side.Controls.Add(EntryRow);
            var sides = new[] { 'B', 'P', 'T' };
            var labels = new[] { StringTable.GetString25(), StringTable.GetString27(), StringTable.GetString29() };
            for (int i = 0; i < sides.Length; i++)
            {
                var result = sides[i];
                var button = new ContactActionButton { Text = labels[i], Location = new Point(i * 108, 0), Size = new Size(100, 40), Font = new Font(StringTable.GetString4(), 11F, FontStyle.Bold) };
                button.Click += delegate { Record(result); };
                EntryRow.Controls.Add(button);
            }
            BankerPair = new CheckBox { Text = StringTable.GetString346(), Location = new Point(2, 50), Size = new Size(150, 24) };
            PlayerPair = new CheckBox { Text = StringTable.GetString347(), Location = new Point(162, 50), Size = new Size(150, 24) };
            EntryRow.Controls.Add(BankerPair);
            EntryRow.Controls.Add(PlayerPair);

            // One plan at most: ticking one unticks the others. Any change returns to the first
            // step and drops a bet placed under the old plan.
            var planTitles = new[] { StringTable.GetString334(), StringTable.GetString335(), StringTable.GetString336() };
            for (int i = 0; i < Plans.Length; i++)
            {
                var plan = new StrategyCheckToggle(planTitles[i], string.Join(StringTable.GetString337(), PlanSteps[i]), (i + 1).ToString(), PlanColors[i])
                {
                    Location = new Point(12, 282 + i * 52),
                    Size = new Size(316, 45)
                };
                plan.CheckedChanged += delegate
                {
                    if (plan.Checked)
                        foreach (var other in Plans.Where(other => other != plan)) other.Checked = false;
                    _step = 0;
                    _bet = '\0';
                    UpdateViews();
                };
                Plans[i] = plan;
                side.Controls.Add(plan);
            }

            Manual = new MachineModeToggle(StringTable.GetString348(), StringTable.GetString349(), StringTable.GetString350(), Color.FromArgb(43, 91, 224), Color.FromArgb(240, 244, 255))
            {
                Location = new Point(12, 448),
                Size = new Size(316, 40),
                Checked = true
            };
            Platform = new MachineModeToggle(StringTable.GetString351(), StringTable.GetString352(), StringTable.GetString353(), Color.FromArgb(184, 128, 40), Color.FromArgb(255, 250, 237))
            {
                Location = new Point(12, 494),
                Size = new Size(316, 40)
            };
            // The two modes tick each other off; setting Checked to its own value raises nothing,
            // so the pair settles after one round.
            Manual.CheckedChanged += delegate { Platform.Checked = !Manual.Checked; EntryRow.Enabled = Manual.Checked; };
            Platform.CheckedChanged += delegate
            {
                Manual.Checked = !Platform.Checked;
                if (Platform.Checked) ImportHistory();
            };
            side.Controls.Add(Manual);
            side.Controls.Add(Platform);

            // While the activation dialog is open the gate alone closes the window, once the
            // dialog has returned; a blocked key's Application.Exit closes only the dialog.
            FormClosing += delegate(object sender, FormClosingEventArgs e) { e.Cancel = _gating; };
            Shown += delegate
            {
                var stored = LicenseStore.Load();
                if (stored.ExpiresAt > DateTime.Now)
                {
                    ShowLicense(stored.CustomerName, stored.ProductName, stored.ExpiresAt);
                    return;
                }
                using (var dialog = new LicenseActivationDialog(new LicenseClient(), stored.LicenseKey))
                {
                    _gating = true;
                    var result = dialog.ShowDialog(this);
                    _gating = false;
                    if (result != DialogResult.OK)
                    {
                        Close();
                        Application.Exit();
                        return;
                    }
                    ShowLicense(dialog.GetLicensee(), dialog.GetLicenseTag(), dialog.GetExpiryDate());
                }
            };
            UpdateViews();
        }

        private void ShowLicense(string licensee, string tag, DateTime expiry)
        {
            LicenseExpiry = expiry;
            _license.Text = string.Join(StringTable.GetString333(), licensee, tag, expiry.ToString(StringTable.GetString218()));
            UpdateCard();
        }

        /// <summary>
        /// Appends one hand, with the ticked pair marks, then settles the open bet against it.
        /// </summary>
        internal void Record(char result)
        {
            int index = Board.Results.Count;
            Board.Results.Add(result);
            if (BankerPair.Checked) Board.BankerPairs.Add(index);
            if (PlayerPair.Checked) Board.PlayerPairs.Add(index);
            BankerPair.Checked = false;
            PlayerPair.Checked = false;
            Settle(result);
            UpdateViews();
        }

        private int SelectedPlan()
        {
            return Array.FindIndex(Plans, plan => plan.Checked);
        }

        /// <summary>
        /// The card raises PredictionRevealed only while a plan is ticked, so the stake is the
        /// ticked plan's current step.
        /// </summary>
        private void PlaceBet()
        {
            if (SelectedPlan() < 0) return;
            _bet = _pick;
            UpdateSummary();
        }

        /// <summary>
        /// A tie cancels the bet. A hit adds the stake and a win and returns to the first step; a
        /// miss takes the stake off, adds a loss and moves one step on, back to the first after
        /// the last.
        /// </summary>
        private void Settle(char result)
        {
            if (_bet != '\0' && result != 'T')
            {
                int[] steps = PlanSteps[SelectedPlan()];
                if (result == _bet)
                {
                    _net += steps[_step];
                    _wins++;
                    _step = 0;
                }
                else
                {
                    _net -= steps[_step];
                    _losses++;
                    _step = (_step + 1) % steps.Length;
                }
            }
            _bet = '\0';
        }

        private void UpdateViews()
        {
            Board.Invalidate();
            UpdateCard();
            UpdateSummary();
        }

        /// <summary>
        /// Checked in order: an expired licence pauses the card, fewer than four non-tie hands
        /// warm it up, no ticked plan pauses it, and otherwise it gets the pick for the next hand.
        /// </summary>
        private void UpdateCard()
        {
            var hands = Board.Results.Where(result => result != 'T').ToList();
            if (LicenseExpiry <= DateTime.Now)
            {
                Card.SetPaused(Board.Results.Count, StringTable.GetString345());
            }
            else if (hands.Count < 4)
            {
                Card.SetWarmup(hands.Count, 4);
            }
            else if (SelectedPlan() < 0)
            {
                Card.SetPaused(Board.Results.Count);
            }
            else
            {
                // The score is the share of earlier hands that the same pick called right.
                int right = 0;
                for (int count = 1; count < hands.Count; count++)
                    if (Pick(hands, count) == hands[count]) right++;
                int streak = Streak(hands, hands.Count);
                _pick = Pick(hands, hands.Count);
                Card.SetPrediction(_pick == 'B' ? '庄' : '闲', right * 100 / (hands.Count - 1), hands.Count, streak,
                    streak >= 2 ? StringTable.GetString343() : StringTable.GetString344());
            }
        }

        /// <summary>
        /// The length of the run that ends the first count hands.
        /// </summary>
        internal static int Streak(List<char> hands, int count)
        {
            int length = 1;
            while (length < count && hands[count - 1 - length] == hands[count - 1]) length++;
            return length;
        }

        /// <summary>
        /// The pick after the first count hands: follow the last hand after a run of two or more,
        /// chop to the other side after a single hand.
        /// </summary>
        internal static char Pick(List<char> hands, int count)
        {
            char last = hands[count - 1];
            return Streak(hands, count) >= 2 ? last : (last == 'B' ? 'P' : 'B');
        }

        /// <summary>
        /// With no plan ticked every value is null, so the bar shows its own defaults.
        /// </summary>
        private void UpdateSummary()
        {
            int plan = SelectedPlan();
            if (plan < 0)
            {
                Summary.SetValues(null, null, PlanColors[0], null, null, null, null, 0, null, null);
                return;
            }
            int[] steps = PlanSteps[plan];
            string status = _bet == '\0' ? StringTable.GetString339()
                : StringTable.GetString338() + (_bet == 'B' ? StringTable.GetString25() : StringTable.GetString27());
            Summary.SetValues(Plans[plan].Text, (plan + 1).ToString(), PlanColors[plan], status, steps[_step].ToString(),
                string.Concat(StringTable.GetString340(), _step + 1, StringTable.GetString341(), steps.Length),
                _net.ToString(StringTable.GetString342()), _net, _wins.ToString(), _losses.ToString());
        }

        /// <summary>
        /// Runs when Platform is ticked: the notice, then the file. Cancel, or a file with no hand,
        /// leaves the board as it was and returns to Manual.
        /// </summary>
        private void ImportHistory()
        {
            string path = null;
            using (var notice = new PlatformImportRequiredDialog())
            using (var open = new OpenFileDialog())
            {
                if (notice.ShowDialog(this) == DialogResult.OK && open.ShowDialog(this) == DialogResult.OK) path = open.FileName;
            }
            if (path != null && LoadHistory(path))
            {
                using (var ready = new DataReadyDialog()) ready.ShowDialog(this);
                return;
            }
            if (path != null) MessageBox.Show(this, StringTable.GetString354());
            Manual.Checked = true;
        }

        /// <summary>
        /// Reads a platform history, one hand a line: B, P or T, then an optional 'b' (banker pair)
        /// and/or 'p' (player pair). Other lines are skipped. With at least one hand the board's
        /// results and pairs are replaced and any open bet is dropped; with none nothing changes
        /// and the result is false.
        /// </summary>
        internal bool LoadHistory(string path)
        {
            var results = new List<char>();
            var bankerPairs = new HashSet<int>();
            var playerPairs = new HashSet<int>();
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.Length > 3 || (line[0] != 'B' && line[0] != 'P' && line[0] != 'T')) continue;
                bool banker = line.Length > 1 && line[1] == 'b';
                bool player = line.Length > 1 && line[line.Length - 1] == 'p';
                if (line.Length - 1 != (banker ? 1 : 0) + (player ? 1 : 0)) continue;
                if (banker) bankerPairs.Add(results.Count);
                if (player) playerPairs.Add(results.Count);
                results.Add(line[0]);
            }
            if (results.Count == 0) return false;
            Board.Results = results;
            Board.BankerPairs = bankerPairs;
            Board.PlayerPairs = playerPairs;
            _bet = '\0';
            UpdateViews();
            return true;
        }
    }
}
