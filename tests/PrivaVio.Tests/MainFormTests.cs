/*
 * Drives the main window and its road board through xunit tests without a user. Helper methods
 * find controls, close modal dialogs from a timer, and read private fields by reflection, so the
 * tests can check the prediction card and the summary panel after hands are recorded. A rendered
 * board is checked by sampling pixel colours inside cells whose sizes are worked out the way the
 * board lays them out. Tests that wait on a dialog or a timer pump the message loop with
 * Application.DoEvents and a short sleep, until a condition holds or a fixed count of tries runs
 * out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Resources;
using Xunit;

namespace PrivaVio.Tests
{
    internal static class TestForms
    {
        /// <summary>
        /// Searches depth-first in pre-order. For each child it yields the child cast to T (null if
        /// it is not a T) and then the result for that child's whole subtree, before it moves on to
        /// the next child. The first non-null control that matches is returned, or null if none
        /// does.
        /// </summary>
        internal static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            return parent.Controls.Cast<Control>().SelectMany(child => new[] { child as T }.Concat(new[] { Find(child, match) }))
                .FirstOrDefault(control => control != null && match(control));
        }

        /// <summary>
        /// Closes each modal form of type T as soon as it opens, as a user would; seen is called
        /// first.
        /// </summary>
        internal static Timer CloseWhenOpen<T>(Action seen = null) where T : Form
        {
            // This is the Windows Forms timer, so it ticks on the UI thread only while a message
            // loop is pumping, such as inside ShowDialog or Application.DoEvents.
            var timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                // ToList takes a copy, because closing a form removes it from
                // Application.OpenForms while the loop is still going.
                foreach (var form in Application.OpenForms.OfType<T>().ToList())
                {
                    // This runs once per form found and before that form closes, so the callback
                    // sees the window as it is while the dialog is up.
                    if (seen != null) seen();
                    form.Close();
                }
            };
            timer.Start();
            // The caller disposes the timer, which stops it; every caller here wraps it in using.
            return timer;
        }

        /// <summary>
        /// Under Mono, closing the program's windows leaves a quit message for the next message
        /// loop: a throwaway loop takes it, so that later dialogs open.
        /// </summary>
        internal static void TakeQuit()
        {
            // The catch-all CloseWhenOpen<Form> also closes this empty form on its first tick, so
            // ShowDialog returns after running one message loop.
            using (CloseWhenOpen<Form>())
            using (var form = new Form())
                form.ShowDialog();
        }

        internal static T Field<T>(object target, string name)
        {
            // GetField returns null if the runtime type declares no private instance field by this
            // name, and then GetValue throws.
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }
    }

    public class MainFormTests
    {
        /// <summary>
        /// These are the colours expected on the board for each result. Shows treats a pixel as a
        /// match when it is within 24 of one of them.
        /// </summary>
        private static readonly Color Banker = ColorTranslator.FromHtml("#c01f25");
        private static readonly Color Player = ColorTranslator.FromHtml("#1839c8");
        private static readonly Color Tie = ColorTranslator.FromHtml("#16823f");

        /// <summary>
        /// The window as the program builds it, behind the licence gate: the test sets a licence
        /// expiry that has not passed.
        /// </summary>
        private static MainForm Open()
        {
            return new MainForm { LicenseExpiry = DateTime.Now.AddDays(1) };
        }

        private static void Record(MainForm form, string hands)
        {
            // Each character is passed to the window as one hand: 'B', 'P' or 'T' in these tests.
            foreach (var hand in hands) form.Record(hand);
        }

        /// <summary>
        /// Raises the card's PredictionRevealed to the window's own handler, as the card's timer
        /// does once the reveal time has passed.
        /// </summary>
        private static void Reveal(MainForm form)
        {
            // Reads the delegate stored behind the event and invokes it directly. If the window
            // has not subscribed, the field is null and the call throws.
            TestForms.Field<EventHandler>(form.Card, "PredictionRevealed")(form.Card, EventArgs.Empty);
        }

        private static char Pick(MainForm form)
        {
            // Maps the card's predicted character to 'B' when it equals that one literal, and to
            // 'P' for any other value, including the default char.
            return TestForms.Field<char>(form.Card, "predictedValue") == '庄' ? 'B' : 'P';
        }

        private static string Summary(MainForm form, string field)
        {
            return TestForms.Field<string>(form.Summary, field);
        }

        private static Bitmap Render(RoadBoard board)
        {
            // The bitmap is drawn at the board's current size, and the caller disposes it.
            var bitmap = new Bitmap(board.Width, board.Height);
            board.DrawToBitmap(bitmap, new Rectangle(0, 0, board.Width, board.Height));
            return bitmap;
        }

        /// <summary>
        /// Whether a cell of the bead grid or the streak grid shows the colour. The cell sizes are
        /// those the board's own layout gives for its size.
        /// </summary>
        private static bool Shows(Bitmap bitmap, bool streak, int column, int row, Color color)
        {
            // For example, a 600x500 board gives bead = 300. The bead grid has top 34 and height
            // 266, with cells min(52, 44.3, 33.3) = 33.3 pixels square. The streak grid has top
            // 334 and height 166, with cells min(38, 27.7, 30) = 27.7 pixels wide and 166/6 = 27.7
            // tall.
            int bead = (int)(bitmap.Height * 0.6f), height = streak ? bitmap.Height - 34 - bead : bead - 34, top = streak ? bead + 34 : 34;
            float width = Math.Min(streak ? 38f : 52f, Math.Min(height / 6f, bitmap.Width / (streak ? 20f : 18f))), size = streak ? height / 6f : width;
            // Skips one pixel at each cell edge so grid lines and neighbouring cells are not
            // sampled, and returns true at the first close pixel.
            for (int x = (int)(column * width) + 1; x < (int)((column + 1) * width) - 1; x++)
                for (int y = (int)(top + row * size) + 1; y < (int)(top + (row + 1) * size) - 1; y++)
                {
                    var pixel = bitmap.GetPixel(x, y);
                    if (Math.Abs(pixel.R - color.R) + Math.Abs(pixel.G - color.G) + Math.Abs(pixel.B - color.B) < 24) return true;
                }
            return false;
        }

        [Fact]
        public void GateClosesTheWindowWhenActivationIsCancelled()
        {
            LicenseStoreTests.UseStore();
            var form = new MainForm();
            // An activation dialog that opens is closed as if the user cancelled it.
            using (TestForms.CloseWhenOpen<LicenseActivationDialog>())
            {
                form.Show();
                // Pumps up to 50 times at 50 ms each, about 2.5 s, waiting for the window to
                // dispose itself.
                for (int i = 0; i < 50 && !form.IsDisposed; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
            }
            Assert.True(form.IsDisposed);
            TestForms.TakeQuit();
        }

        [Fact]
        public void RecordedHandsShowOnBothGridsWithTiesAndPairs()
        {
            using (var form = Open())
            {
                // A pair box applies only to the next recorded hand and is then cleared. So the
                // banker pair lands on index 0 (B), the tie at index 1 gets neither, and the
                // player pair lands on index 2 (P).
                form.BankerPair.Checked = true;
                Record(form, "BT");
                form.PlayerPair.Checked = true;
                Record(form, "P");
                Assert.Equal("BTP", new string(form.Board.Results.ToArray()));
                Assert.Equal(new[] { 0 }, form.Board.BankerPairs);
                Assert.Equal(new[] { 2 }, form.Board.PlayerPairs);
                Assert.False(form.BankerPair.Checked || form.PlayerPair.Checked);
                using (var bitmap = Render(form.Board))
                {
                    // The bead grid fills its first column top-down in recorded order: B in row 0,
                    // T in row 1, P in row 2.
                    Assert.True(Shows(bitmap, false, 0, 0, Banker) && Shows(bitmap, false, 0, 1, Tie) && Shows(bitmap, false, 0, 2, Player));
                    // A tie takes no cell of its own in the streak grid; it is marked on the
                    // Banker cell before it, so cell (0,0) shows both colours.
                    Assert.True(Shows(bitmap, true, 0, 0, Banker) && Shows(bitmap, true, 0, 0, Tie));
                    // The change of side starts a new column, so P sits at column 1, row 0.
                    Assert.True(Shows(bitmap, true, 1, 0, Player) && !Shows(bitmap, true, 1, 0, Banker) && !Shows(bitmap, true, 1, 0, Tie));
                    // The tie pushed nothing into row 1 below the Banker.
                    Assert.False(Shows(bitmap, true, 0, 1, Banker) || Shows(bitmap, true, 0, 1, Player));
                }
            }
        }

        [Fact]
        public void LongStreaksTurnAtTheBottomAndAtATakenCell()
        {
            // At this size, the streak cells are about 27.7 pixels, as worked out in Shows.
            using (var board = new RoadBoard { Size = new Size(600, 500) })
            {
                // A leading tie has no cell before it; the last one marks the turned Player.
                board.Results.AddRange("TBBBBBBBPPPPPPT");
                using (var bitmap = Render(board))
                {
                    // Seven B fill rows 0 to 5 of column 0, and the seventh turns at the bottom to
                    // column 1, row 5.
                    Assert.True(Shows(bitmap, true, 0, 5, Banker) && Shows(bitmap, true, 1, 5, Banker));
                    // Six P start at column 1, row 0 and run down to row 4, because row 5 is taken
                    // by the Banker tail; the sixth turns right to column 2, row 4.
                    Assert.True(Shows(bitmap, true, 1, 0, Player) && Shows(bitmap, true, 1, 4, Player) && Shows(bitmap, true, 2, 4, Player));
                    Assert.True(Shows(bitmap, true, 2, 4, Tie));
                    Assert.False(Shows(bitmap, true, 0, 0, Tie) || Shows(bitmap, true, 2, 5, Player) || Shows(bitmap, true, 2, 0, Player));
                }
            }
        }

        [Fact]
        public void CardWarmsUpPausesWithoutAPlanThenPredictsAndRevealsTheBet()
        {
            using (var form = Open())
            {
                // The tie is not counted, so four hands give a warm-up count of 3.
                Record(form, "BPTB");
                Assert.Equal(3, TestForms.Field<int>(form.Card, "warmupCount"));
                Record(form, "B");
                // After the fifth hand with no plan checked, the card shows as paused.
                Assert.True(TestForms.Field<bool>(form.Card, "showAsPaused"));
                Assert.Equal(StringTable.GetString61(), TestForms.Field<string>(form.Card, "pauseReason"));

                // Checking a plan makes the card predict at once, without another hand being
                // recorded.
                form.Plans[0].Checked = true;
                // Over B P B B: chop was right after B and after B P, wrong after B P B; the
                // closing run of two says follow.
                Assert.Equal('庄', TestForms.Field<char>(form.Card, "predictedValue"));
                Assert.Equal(66, TestForms.Field<int>(form.Card, "confidenceScore"));
                Assert.Equal(4, TestForms.Field<int>(form.Card, "sampleSize"));
                Assert.Equal(2, TestForms.Field<int>(form.Card, "streak"));
                Assert.Equal(StringTable.GetString343(), TestForms.Field<string>(form.Card, "detectedRule"));
                Assert.Equal(StringTable.GetString339(), Summary(form, "strategyStatus"));
                // The status changes on a timer, so this waits up to 60 × 50 ms for it to leave
                // the value it had when the plan was checked.
                for (int i = 0; i < 60 && Summary(form, "strategyStatus") == StringTable.GetString339(); i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.Equal(StringTable.GetString338() + StringTable.GetString25(), Summary(form, "strategyStatus"));

                Record(form, "P");
                Assert.Equal(StringTable.GetString344(), TestForms.Field<string>(form.Card, "detectedRule"));
                // Moving the expiry into the past makes the next hand pause the card with a
                // different reason.
                form.LicenseExpiry = DateTime.Now.AddSeconds(-1);
                Record(form, "T");
                Assert.Equal(StringTable.GetString345(), TestForms.Field<string>(form.Card, "pauseReason"));
            }
        }

        [Fact]
        public void StakesFollowThePlanStepsOnHitMissTieAndWrap()
        {
            using (var form = Open())
            {
                Record(form, "BPBB");
                form.Plans[1].Checked = true;
                // Each letter is one round: m is a miss, t a tie and h a hit.
                foreach (var outcome in "mtmhmmmm")
                {
                    Reveal(form);
                    var pick = Pick(form);
                    // A hit records the card's pick, a miss records the other side, and a tie
                    // records T whatever the pick.
                    form.Record(outcome == 't' ? 'T' : outcome == 'h' ? pick : (pick == 'B' ? 'P' : 'B'));
                    // A tie leaves the stake at 2, the step that the first miss reached.
                    if (outcome == 't') Assert.Equal("2", Summary(form, "stake"));
                    // After the hit, the profit is -1 - 2 + 4 = +1.
                    if (outcome == 'h') Assert.Equal("+1", Summary(form, "profit"));
                }
                // -1, tie, -2, +4, then -1 -2 -4 -8 back to the first step.
                Assert.Equal("-14", Summary(form, "profit"));
                // The tie counts as neither a win nor a loss: one hit and six misses.
                Assert.Equal("1", Summary(form, "wins"));
                Assert.Equal("6", Summary(form, "losses"));
                Assert.Equal("1", Summary(form, "stake"));
                // After the four closing misses at 1, 2, 4 and 8, this plan wraps back to step 1
                // of its 4 steps.
                Assert.Equal(StringTable.GetString340() + "1" + StringTable.GetString341() + "4", Summary(form, "stakeDetail"));

                Reveal(form);
                form.Plans[2].Checked = true;
                // Plans are exclusive: checking one unchecks the one that was checked.
                Assert.False(form.Plans[1].Checked);
                Assert.Equal(StringTable.GetString339(), Summary(form, "strategyStatus"));
                // This plan has 5 steps and starts again at step 1.
                Assert.Equal(StringTable.GetString340() + "1" + StringTable.GetString341() + "5", Summary(form, "stakeDetail"));
                // Unchecking the only checked plan leaves the card paused and the strategy name
                // reset.
                form.Plans[2].Checked = false;
                Assert.Equal(StringTable.GetString92(), Summary(form, "strategyName"));
                Assert.True(TestForms.Field<bool>(form.Card, "showAsPaused"));
            }
        }

        [Fact]
        public void PlatformModeImportsAHistoryAndCancelReturnsToManual()
        {
            using (var form = Open())
            {
                Record(form, "BPBB");
                form.Plans[0].Checked = true;
                Reveal(form);
                bool entryEnabled = true;
                // The callback reads EntryRow.Enabled while the import dialog is still open,
                // before the timer closes it.
                using (TestForms.CloseWhenOpen<PlatformImportRequiredDialog>(() => entryEnabled = form.EntryRow.Enabled))
                    form.Platform.Checked = true;
                // Entry is disabled while the dialog is up. Closing it without an import returns
                // to manual mode and keeps the history.
                Assert.False(entryEnabled);
                Assert.True(form.Manual.Checked && form.EntryRow.Enabled && !form.Platform.Checked);
                Assert.Equal("BPBB", new string(form.Board.Results.ToArray()));

                var path = Path.GetTempFileName();
                // No line here is a valid hand, so LoadHistory returns false and leaves the
                // history as it was.
                File.WriteAllText(path, "x\n\nb\n");
                Assert.False(form.LoadHistory(path));
                Assert.Equal("BPBB", new string(form.Board.Results.ToArray()));

                // A line is a result letter, then an optional b and then an optional p, with
                // surrounding spaces trimmed. Here "x", "Bpb", "Bbb" and "BB" are skipped while "
                // P " is kept, and the import replaces the earlier history.
                File.WriteAllLines(path, new[] { "B", "Pb", "Tbp", "Bp", "x", "Bpb", "Bbb", "BB", " P ", "Pbp" });
                Assert.True(form.LoadHistory(path));
                Assert.Equal("BPTBPP", new string(form.Board.Results.ToArray()));
                // The pair indices count only accepted lines: Pb is index 1, Tbp is 2, Bp is 3 and
                // Pbp is 5.
                Assert.Equal(new[] { 1, 2, 5 }, form.Board.BankerPairs.OrderBy(i => i));
                Assert.Equal(new[] { 2, 3, 5 }, form.Board.PlayerPairs.OrderBy(i => i));
                Assert.Equal(StringTable.GetString339(), Summary(form, "strategyStatus"));
            }
        }
    }
}
