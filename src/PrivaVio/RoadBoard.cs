/*
 * Paints a results board from the Results list: an upper grid of labelled beads in play order, and
 * a lower streak grid whose cell positions come from BuildBigRoad. Each grid is drawn over a faint
 * embedded image. OnPaint splits the panel height, draws a header strip over each area, and passes
 * each area's bounds to its drawing method. Both grids read the same Results, pair sets and
 * colours, and share DrawPairs and ResultColor. The public lists are plain fields, so changing
 * them does not repaint the panel on its own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PrivaVio
{
    public sealed class RoadBoard : Panel
    {
        /// <summary>
        /// Private copy of the embedded image, or null when the resource is missing. It belongs to
        /// this panel and is released in Dispose.
        /// </summary>
        private readonly Image watermark;
        /// <summary>
        /// Results in play order. 'P' and 'B' get their own colours, and 'T' is counted as a tie on
        /// the streak grid. Any other char is placed like a result but coloured with Tie.
        /// </summary>
        public List<char> Results = new List<char>();
        /// <summary>
        /// Indices into Results whose beads get a small Banker-coloured dot at the top-left. An
        /// index with no drawn bead shows nothing.
        /// </summary>
        public HashSet<int> BankerPairs = new HashSet<int>();
        /// <summary>
        /// Indices into Results whose beads get a small Player-coloured dot at the bottom-right.
        /// </summary>
        public HashSet<int> PlayerPairs = new HashSet<int>();
        public Color Banker = ColorTranslator.FromHtml("#c01f25");
        public Color Player = ColorTranslator.FromHtml("#1839c8");
        public Color Tie = ColorTranslator.FromHtml("#16823f");

        public RoadBoard()
        {
            // Double buffering keeps the many per-cell draws from flickering. ResizeRedraw
            // repaints the whole panel on resize, because every size used in OnPaint is derived
            // from Width and Height.
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
            watermark = LoadWatermark();
        }

        private Image LoadWatermark()
        {
            // Returns null rather than throwing when the resource is absent; DrawWatermark then
            // skips the image.
            using (Stream stream = typeof(RoadBoard).Assembly.GetManifestResourceStream(Resources.StringTable.GetString294()))
            {
                if (stream == null) return null;
                using (Bitmap source = new Bitmap(stream))
                {
                    // A copy is returned because a GDI+ bitmap built on a stream needs that stream
                    // for its whole lifetime. Both the stream and the source bitmap are disposed
                    // when these blocks end.
                    return new Bitmap(source);
                }
            }
        }

        /// <summary>
        /// Draws the image centred in the given box, scaled to at most 60% of the width and 80% of
        /// the height while keeping its aspect ratio. Example: a 600x200 box and a 300x100 image
        /// give fit = min(1.2, 1.6) = 1.2, so the image is drawn at 360x120 from x+120, y+40.
        /// </summary>
        private void DrawWatermark(Graphics target, int x, int y, int width, int height, float opacity)
        {
            // Nothing is drawn while the board is empty, so the image appears only once there is
            // at least one result.
            if (watermark == null || Results == null || Results.Count == 0 || width <= 0 || height <= 0) return;
            float fit = Math.Min(width * 0.60f / watermark.Width, height * 0.80f / watermark.Height);
            if (fit <= 0f) return;
            int drawWidth = Math.Max(1, (int)(watermark.Width * fit)), drawHeight = Math.Max(1, (int)(watermark.Height * fit));
            Rectangle bounds = new Rectangle(x + (width - drawWidth) / 2, y + (height - drawHeight) / 2, drawWidth, drawHeight);
            using (ImageAttributes attributes = new ImageAttributes())
            {
                ColorMatrix matrix = new ColorMatrix();
                // Matrix33 scales the alpha channel, so an opacity of 0.10 draws the image at a
                // tenth of its own alpha.
                matrix.Matrix33 = opacity;
                attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                target.DrawImage(watermark, bounds, 0, 0, watermark.Width, watermark.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the image is released here; the brushes, pens and fonts in the draw methods are
            // disposed where they are created.
            if (disposing && watermark != null) watermark.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            g.TextContrast = 0;
            g.Clear(Color.White);
            // Below these sizes the board stays blank white.
            if (Width < 20 || Height < 40) return;

            int rows = 6, headerHeight = 34;
            // The bead area takes the top 60% of the height, the streak grid starts after the
            // second 34-pixel header, and takes the height left over. Example: Height 300
            // gives bead 180, beads drawn from 34 to 180, the second header at 180, and the streak
            // grid from 214 with height 86.
            int bead = (int)(Height * 0.6f), bigRoadTop = bead + headerHeight, bigRoadHeight = Height - headerHeight - bead;

            using (Pen divider = new Pen(Color.FromArgb(174, 184, 192), 1f))
                g.DrawLine(divider, 0, bead, Width, bead);

            DrawHeader(g, Resources.StringTable.GetString295(), 0);
            // The bead grid sits below the first header, so its height is bead minus the header
            // height.
            DrawBeadRoad(g, Width, headerHeight, bead - headerHeight, rows);
            DrawHeader(g, Resources.StringTable.GetString296(), bead);
            DrawBigRoad(g, 0, bigRoadTop, Width, bigRoadHeight, rows);
        }

        private void DrawHeader(Graphics g, string title, int top)
        {
            // The accent bar colour depends only on title length: more than two characters gives
            // the amber shade, otherwise the blue one.
            Color accent = title.Length > 2
                ? Color.FromArgb(184, 128, 40) : Color.FromArgb(43, 91, 224);
            Rectangle rect = new Rectangle(0, top, Width, 34);
            using (SolidBrush back = new SolidBrush(Color.FromArgb(246, 248, 250)))
                g.FillRectangle(back, rect);
            using (Pen line = new Pen(Color.FromArgb(225, 230, 234), 1f))
                g.DrawLine(line, 0, top + 33, Width, top + 33);
            using (SolidBrush marker = new SolidBrush(accent))
                g.FillRectangle(marker, 9, top + 8, 3, 18);
            // NoPrefix keeps any '&' in the title from being read as a mnemonic marker.
            using (Font font = new Font(Resources.StringTable.GetString4(), 12f, FontStyle.Bold))
                TextRenderer.DrawText(g, title, font, new Point(19, top + 6),
                    Color.FromArgb(25, 39, 51), Color.Transparent,
                    TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        }

        private void DrawBeadRoad(Graphics g, int width, int top, int height, int rows)
        {
            // Square cells sized to fit six rows and at least 18 columns, capped at 52 pixels.
            // Example: height 146 and width 600 give min(52, 24.3, 33.3) = 24.3, which allows 24
            // columns.
            float size = Math.Min(52f, Math.Min((float)height / rows, width / 18f));
            if (size < 1f) return;
            int columns = Math.Max(1, (int)(width / size));
            float cellWidth = size, cellHeight = size, baseY = top;
            // The watermark is drawn first so the grid and beads are painted over it.
            DrawWatermark(g, 0, top, width, height, 0.10f);

            using (Pen grid = new Pen(Color.FromArgb(220, 225, 229), 1f))
            {
                for (int x = 1; x < columns; x++)
                    g.DrawLine(grid, x * cellWidth, baseY, x * cellWidth, baseY + rows * cellHeight);
                for (int y = 1; y < rows; y++)
                    g.DrawLine(grid, 0, baseY + y * cellHeight, columns * cellWidth, baseY + y * cellHeight);
            }

            if (Results == null) return;
            // Only the newest columns*rows results fit. The window starts at an exact result index
            // rather than a column edge, so each result beyond capacity shifts every bead by one
            // cell. Example: 144 cells and 150 results give first = 6, and result 6 sits at the
            // top-left.
            int first = Math.Max(0, Results.Count - columns * rows);
            for (int i = first; i < Results.Count; i++)
            {
                // Beads fill column by column, from top to bottom.
                int offset = i - first, column = offset / rows, row = offset % rows;
                char result = Results[i];
                // Making the bead four pixels smaller than the cell leaves a gap between
                // neighbours. Cells under eight pixels leave no room and are skipped.
                float diameter = Math.Min(56f, Math.Min(cellWidth, cellHeight) - 4f);
                if (diameter < 4f) continue;
                Color color = ResultColor(result);
                float x = column * cellWidth + (cellWidth - diameter) / 2f;
                float y = baseY + row * cellHeight + (cellHeight - diameter) / 2f;
                using (SolidBrush fill = new SolidBrush(color))
                    g.FillEllipse(fill, x, y, diameter, diameter);
                using (Pen shadow = new Pen(Color.FromArgb(28, 0, 0, 0), 1f))
                    g.DrawEllipse(shadow, x, y, diameter, diameter);
                // The label comes from the string table: one entry for 'P', one for 'B', and a
                // third for everything else.
                string label = result == 'P' ? Resources.StringTable.GetString27() : (result == 'B' ? Resources.StringTable.GetString25() : Resources.StringTable.GetString29());
                // Font size follows the bead at 42% of its diameter, with a 7-point floor.
                // MeasureString then centres the label inside the bead.
                using (Font font = new Font(Resources.StringTable.GetString4(), Math.Max(7f, diameter * 0.42f), FontStyle.Bold))
                using (SolidBrush text = new SolidBrush(Color.White))
                {
                    SizeF textSize = g.MeasureString(label, font);
                    g.DrawString(label, font, text, x + (diameter - textSize.Width) / 2f, y + (diameter - textSize.Height) / 2f);
                }
                // Pair dots are painted last so they sit on top of the bead and its label.
                DrawPairs(g, i, x, y, diameter);
            }
        }

        /// <summary>
        /// Draws the streak grid. BuildBigRoad assigns each non-tie result a cell, and ties are
        /// tallied onto the cell of the result before them. Only the newest columns that fit are
        /// shown, as hollow circles.
        /// </summary>
        private void DrawBigRoad(Graphics g, int left, int top, int width, int height, int rows)
        {
            // Columns are at most 38 pixels wide and at least 20 fit across. Row height is the
            // area height split six ways, so cells need not be square.
            float size = Math.Min(38f, Math.Min((float)height / rows, width / 20f));
            if (size < 1f) return;
            int columns = Math.Max(1, (int)(width / size));
            float unit = size;
            float rowSize = (float)height / rows;
            DrawWatermark(g, left, top, width, height, 0.08f);

            using (Pen grid = new Pen(Color.FromArgb(220, 225, 229), 1f))
            {
                for (int x = 1; x < columns; x++) g.DrawLine(grid, left + x * unit, top, left + x * unit, top + height);
                for (int y = 1; y < rows; y++) g.DrawLine(grid, left, top + y * rowSize, left + width, top + y * rowSize);
            }

            if (Results == null) return;
            // Keys are the indices of non-'T' results, which is why anchors[i] below always finds
            // its entry.
            Dictionary<int, Point> anchors = BuildBigRoad(rows);
            Dictionary<string, int> ties = new Dictionary<string, int>();
            // originColumn stays -1 until the first non-tie, so ties at the very start of Results
            // are not counted anywhere.
            int originColumn = -1; int originRow = 0;
            for (int i = 0; i < Results.Count; i++)
            {
                if (Results[i] == 'T')
                {
                    if (originColumn >= 0)
                    {
                        string key = CellKey(originColumn, originRow);
                        int count;
                        ties.TryGetValue(key, out count);
                        // TryGetValue leaves count at 0 for a new cell, so the first tie stores 1.
                        ties[key] = count + 1;
                    }
                    continue;
                }
                Point anchor = anchors[i]; originColumn = anchor.X; originRow = anchor.Y;
            }

            if (anchors.Count == 0) return;
            // Shows the last columns that fit, ending at the rightmost used column. Example:
            // streaks reaching column 30 with 24 visible columns give firstColumn 7, and column 7
            // is drawn at the left edge.
            int currentColumn = anchors.Values.Max(p => p.X), firstColumn = Math.Max(0, currentColumn - columns + 1);
            foreach (KeyValuePair<int, Point> item in anchors)
            {
                Point point = item.Value;
                if (point.X < firstColumn || point.X > currentColumn) continue;
                int column = point.X - firstColumn;
                // The circle is five pixels smaller than the smaller cell side, capped at 34.
                // Cells too small for a positive size are skipped.
                float diameter = Math.Min(34f, Math.Min(unit, rowSize) - 5f);
                if (diameter <= 0f) continue;
                float x = left + column * unit + (unit - diameter) / 2f,
                      y = top + point.Y * rowSize + (rowSize - diameter) / 2f;
                using (Pen pen = new Pen(ResultColor(Results[item.Key]), 2f))
                    g.DrawEllipse(pen, x, y, diameter, diameter);
                DrawPairs(g, item.Key, x, y, diameter);
                int count;
                // A tied cell gets a diagonal slash in the Tie colour. A small count is added near
                // its top-right only when more than one tie landed there.
                if (ties.TryGetValue(CellKey(point.X, point.Y), out count))
                {
                    using (Pen tiePen = new Pen(Tie, 2f))
                        g.DrawLine(tiePen, x + 3f, y + diameter - 3f, x + diameter - 3f, y + 3f);
                    if (count > 1)
                        using (Font font = new Font(Resources.StringTable.GetString4(), 7f, FontStyle.Bold))
                            using (SolidBrush text = new SolidBrush(Tie))
                                g.DrawString(count.ToString(), font, text, x + diameter - 3f, y - 4f);
                }
            }
        }

        /// <summary>
        /// Draws a secondary row of marks from the streak positions. Each point from column grid+1
        /// onward is marked Banker when its neighbourhood matches the column grid+1 back, and
        /// Player otherwise. The marks are then stacked into their own small columns.
        /// </summary>
        private void DrawDerivedRoad(Graphics g, int left, int top, int width, int height, int grid, string title)
        {
            if (height <= 4) return;
            using (Pen pen = new Pen(Color.FromArgb(229, 232, 235), 1f))
            {
                // Grid lines every 18 pixels, plus one line across the middle.
                for (int x = 1; x < Math.Max(1, width / 18); x++)
                    g.DrawLine(pen, left + x * 18, top, left + x * 18, top + height);
                g.DrawLine(pen, left, top + height / 2, left + width, top + height / 2);
            }
            using (Font font = new Font(Resources.StringTable.GetString4(), 7.5f, FontStyle.Bold))
            using (SolidBrush text = new SolidBrush(Color.FromArgb(119, 132, 141)))
                g.DrawString(title, font, text, left + 4, top + 3);
            // Positions come from a fresh six-row layout in result order, independent of the rows
            // used by the caller.
            List<Point> anchors = GetBigRoadPoints();
            // Fewer than three streak points produce only the grid and title, with no marks.
            if (anchors.Count < 3) return;
            List<Color> marks = new List<Color>();
            foreach (Point p in anchors)
            {
                if (p.X <= grid) continue;
                bool same;
                if (p.Y == 0)
                {
                    // At the top of a column, the depths of the previous column and the column
                    // grid+1 back are compared; if either column is empty, the point is skipped.
                    // Example: with grid 1, a point in column 3 compares the deepest rows of
                    // columns 2 and 1.
                    int leftDepth = ColumnDepth(anchors, p.X - 1), referenceDepth = ColumnDepth(anchors, p.X - grid - 1);
                    if (leftDepth < 0 || referenceDepth < 0) continue;
                    same = leftDepth == referenceDepth;
                }
                else
                {
                    // Lower down, it compares whether a cell in the same row exists in both
                    // columns, so two missing cells also count as the same.
                    bool leftPoint = HasCell(anchors, p.X - 1, p.Y), referencePoint = HasCell(anchors, p.X - grid - 1, p.Y);
                    same = leftPoint == referencePoint;
                }
                marks.Add(same ? Banker : Player);
            }
            // Marks sit on a 16-pixel pitch starting 48 pixels from the left, which leaves room
            // for the title.
            int spacing = 16, columns = Math.Max(1, (width - 52) / spacing), rows = Math.Max(1, (height - 4) / spacing);
            int column = 0, row = 0; Color current = Color.Empty;
            foreach (Color mark in marks)
            {
                // A colour change starts a new column at the top, and a repeat moves down. Once
                // the last row is reached, further repeats move right along that bottom row.
                if (current == Color.Empty) current = mark;
                else if (mark != current) { column++; row = 0; current = mark; }
                else if (row < rows - 1) row++; else column++;
                // Marks past the last column are dropped, but the loop keeps going.
                if (column >= columns) continue;
                float diameter = Math.Min(10, spacing - 3);
                using (Pen pen = new Pen(mark, 1.6f))
                    g.DrawEllipse(pen, left + 48 + column * spacing + (spacing - diameter) / 2f,
                        top + 2 + row * spacing + (spacing - diameter) / 2f, diameter, diameter);
            }
        }

        /// <summary>
        /// Streak positions for six rows, sorted by result index so callers get them in play order.
        /// </summary>
        private List<Point> GetBigRoadPoints()
        {
            Dictionary<int, Point> anchors = BuildBigRoad(6);
            return anchors.OrderBy(item => item.Key).Select(item => item.Value).ToList();
        }

        /// <summary>
        /// Places each non-tie result on a rows-high grid and returns a map from result index to
        /// cell. The first result sits at (0,0). A change of result starts at row 0 in the column
        /// after the previous streak's start, moved right past used cells. A repeat goes down until
        /// the bottom or a used cell, then steps back up one row and continues rightward. Example:
        /// seven 'B' then a 'P' with six rows puts Bs at rows 0 to 5 of column 0 and the seventh at
        /// (1,5); the P goes to (1,0).
        /// </summary>
        private Dictionary<int, Point> BuildBigRoad(int rows)
        {
            Dictionary<int, Point> anchors = new Dictionary<int, Point>();
            HashSet<string> occupied = new HashSet<string>();
            int column = -1, row = 0, firstColumn = -1; char previous = '\0'; bool vertical = false;
            if (Results == null) return anchors;
            for (int index = 0; index < Results.Count; index++)
            {
                // Ties take no cell and do not break a streak, since previous still holds the last
                // non-tie.
                if (Results[index] == 'T') continue;
                if (previous == 0) { column = 0; row = 0; firstColumn = column; }
                else if (Results[index] != previous)
                {
                    column = firstColumn + 1; row = 0;
                    while (occupied.Contains(CellKey(column, row))) column++;
                    firstColumn = column; vertical = false;
                }
                else if (vertical)
                {
                    // Once a streak has turned, every further repeat moves one column right on the
                    // same row.
                    column++;
                    while (occupied.Contains(CellKey(column, row))) column++;
                }
                else
                {
                    row++;
                    // The streak turns when it would leave the grid or hit a cell already taken by
                    // an earlier streak.
                    if (row >= rows || occupied.Contains(CellKey(column, row)))
                    {
                        row--; column++;
                        while (occupied.Contains(CellKey(column, row))) column++;
                        vertical = true;
                    }
                }
                // occupied records every placed cell so that later streaks route around it.
                occupied.Add(CellKey(column, row));
                anchors[index] = new Point(column, row);
                previous = Results[index];
            }
            return anchors;
        }

        /// <summary>
        /// Returns the deepest row used in the column, or -1 when the column has no points.
        /// </summary>
        private int ColumnDepth(List<Point> anchors, int column)
        {
            List<Point> points = anchors.Where(point => point.X == column).ToList();
            return points.Count == 0 ? -1 : points.Max(point => point.Y);
        }

        private bool HasCell(List<Point> anchors, int column, int row)
        {
            return anchors.Any(point => point.X == column && point.Y == row);
        }

        /// <summary>
        /// Pair dots are 27% of the bead diameter with a 4-pixel floor; for example, a diameter of
        /// 20 gives 5.4 pixels. The Banker dot sits at the top-left corner of the bead's box and
        /// the Player dot at the bottom-right.
        /// </summary>
        private void DrawPairs(Graphics g, int index, float x, float y, float diameter)
        {
            if (BankerPairs != null && BankerPairs.Contains(index))
                using (SolidBrush pair = new SolidBrush(Banker))
                    g.FillEllipse(pair, x, y, Math.Max(4f, diameter * 0.27f), Math.Max(4f, diameter * 0.27f));
            if (PlayerPairs != null && PlayerPairs.Contains(index))
                using (SolidBrush pair = new SolidBrush(Player))
                    g.FillEllipse(pair, x + diameter - Math.Max(4f, diameter * 0.27f), y + diameter - Math.Max(4f, diameter * 0.27f),
                        Math.Max(4f, diameter * 0.27f), Math.Max(4f, diameter * 0.27f));
        }

        /// <summary>
        /// Anything other than 'P' or 'B' falls through to the Tie colour.
        /// </summary>
        private Color ResultColor(char result)
        {
            switch (result)
            {
                case 'P': return Player;
                case 'B': return Banker;
                default: return Tie;
            }
        }

        /// <summary>
        /// Builds the string key used for occupied cells and tie counts, joining column and row
        /// with a separator taken from the string table.
        /// </summary>
        private string CellKey(int column, int row)
        {
            return column.ToString() + Resources.StringTable.GetString143() + row.ToString();
        }
    }

}
