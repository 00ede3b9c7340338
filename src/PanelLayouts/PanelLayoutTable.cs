/*
 * Lays out a table panel's children in a grid of rows and columns, in two steps. Measure flattens
 * TableRow and TableColumn panels into their elements and files every child into a row-by-column
 * cell grid. It then sizes the row and column definitions in passes: plain children first, then
 * stretching children sharing the leftover space, then children spanning several rows or columns.
 * Last, it scales the flexible rows and columns to the panel's target size and assigns their
 * offsets. The grid is stored on the panel as InRowsCols, so Arrange must follow a Measure of the
 * same panel. Arrange reads that grid and the definitions' offsets and sizes to place each child
 * inside its cell area.
 */
namespace Northwoods.Go.PanelLayouts
{


    using static Util;


    public sealed class PanelLayoutTable : PanelLayout
    {
        /// <summary>
        /// One shared instance serves every table panel. Measure and Arrange keep their working
        /// data in locals and on the panel, not in this class.
        /// </summary>
        private static readonly System.Lazy<PanelLayoutTable> _Lazy = new System.Lazy<PanelLayoutTable>(() => new PanelLayoutTable());

        public static PanelLayoutTable Instance
        {
            get
            {
                return _Lazy.Value;
            }
        }

        /// <summary>
        /// The constructor is private, so Instance is the only way to get this layout.
        /// </summary>
        private PanelLayoutTable()
        {
        }

       // Measure the children of a Table Panel.
        public override void Measure(Panel panel, double width, double height, System.Collections.Generic.IList<GraphObject> children, ref Rect union, double minw, double minh)
        {
            // cc is reused as a loop bound for several lists: the direct children here, then
            // realchildren, toStretch, rowSpanned and rowcols.
            var cc = children.Count;

            // need to measure RowCols before others
            var realchildren = new System.Collections.Generic.List<GraphObject>();
            // Visible TableRow and TableColumn panels are collected here. They never occupy a
            // cell; at the end of Measure each is given a band covering its whole row or column.
            var rowcols = new System.Collections.Generic.List<Panel>();
            // maxr and maxc become the highest row and column index of any child, and they size
            // the cell grid.
            var maxr = 0;
            var maxc = 0;
            for (var i = 0; i < cc; i++)
            {
                var ch = children[i];
                // An invisible TableRow or TableColumn panel fails this test and goes to the else
                // branch. It is then kept as an ordinary child at its own Row and Column, and its
                // elements are not flattened.
                if (ch is Panel chp && chp.IsTableRowCol() && ch.Visible)
                {
                    // These debug checks only report the misuse through Trace.Error; measuring
                    // continues either way.
                    if (Diagram.Debug)
                    {
                        if (chp.DesiredSize.IsReal()) Trace.Error(chp.ToString() + " TableRow/TableColumn Panels cannot set a DesiredSize: " + chp.DesiredSize.ToString());
                        if (chp.MinSize != Size.ZeroSize) Trace.Error(chp.ToString() + " TableRow/TableColumn Panels cannot set a MinSize: " + chp.MinSize.ToString());
                        if (chp.MaxSize != Size.InfiniteSize) Trace.Error(chp.ToString() + " TableRow/TableColumn Panels cannot set a MaxSize: " + chp.MaxSize.ToString());
                    }

                    rowcols.Add(chp);

                    // capture info from RowCol children
                    var rowchildren = chp._Elements;
                    var cc2 = rowchildren.Count;
                    for (var j = 0; j < cc2; j++)
                    {
                        var ch2 = rowchildren[j];
                        // The element takes its container's Row (or Column) by writing to its own
                        // property, so the change outlives this call. The other coordinate remains
                        // the element's own; an element with Column 2 inside a TableRow at Row 3
                        // lands in cell (3, 2).
                        if (chp.Type == PanelLayoutTableRow.Instance)
                        {
                            ch2.Row = ch.Row;
                        }
                        else if (chp.Type == PanelLayoutTableColumn.Instance)
                        {
                            ch2.Column = ch.Column;
                        }

                        maxr = System.Math.Max(maxr, ch2.Row);
                        maxc = System.Math.Max(maxc, ch2.Column);
                        realchildren.Add(ch2);
                    }
                }
                else
                {
                    maxr = System.Math.Max(maxr, ch.Row);
                    maxc = System.Math.Max(maxc, ch.Column);
                    realchildren.Add(ch);
                }
            }

            // use only the children of GraphObjects, not TableRow/TableCol Panels
            cc = realchildren.Count;

            // measure(and arrange) the container(s) in top-down (increasing Row/Column) order
            if (cc == 0)
            {
                // With no children, maxr and maxc stay 0, so the grid below is 1 by 1 with an
                // empty cell, and row 0 and column 0 are still requested.
                panel.GetRowDefinition(0);
                panel.GetColumnDefinition(0);
            }

            // save temp info here
            var storeRowCol = new System.Collections.Generic.List<GraphObject>[maxr + 1, maxc + 1];

            var locelt = panel.GetLocationElement();

            // need to sort RowColSpans
            for (var i = 0; i < cc; i++)
            {
                var ch = realchildren[i];
                // Invisible children other than the location element are never filed into the
                // grid. They are then neither measured nor arranged by this layout.
                if (ch.Visible || ch == locelt)
                {
                    // Visible children, and the location element even when invisible, are marked
                    // invalid so the Measure calls below recompute them instead of reusing earlier
                    // bounds.
                    ch.InvalidMeasure = true;
                    ch.InvalidArrange = true;

                    if (storeRowCol[ch.Row, ch.Column] == null)
                        storeRowCol[ch.Row, ch.Column] = new System.Collections.Generic.List<GraphObject>();

                    storeRowCol[ch.Row, ch.Column].Add(ch);
                }
            }

            // A column recurs in every row, so this set makes sure each column's sizes are reset
            // only the first time the row-major scan reaches it.
            var measuredColumns = new System.Collections.Generic.HashSet<int>();
            // rowSpanned holds children with RowSpan or ColumnSpan above 1. Their sizes are
            // settled in the third pass, after the stretch pass.
            var rowSpanned = new System.Collections.Generic.List<GraphObject>();
            // toStretch holds single-cell children that stretch and lack a desired size in at
            // least one dimension. They are measured again once the plain content has claimed its
            // space.
            var toStretch = new System.Collections.Generic.List<GraphObject>();
            // The presence of a key marks a column that holds horizontally stretching content. Its
            // value starts as -1, later becomes the largest natural width found there, or null
            // once the column turns out to have non-stretch content. rowLackingHeight does the
            // same for rows.
            var columnLackingWidth = new System.Collections.Generic.Dictionary<int, double?>();
            var rowLackingHeight = new System.Collections.Generic.Dictionary<int, double?>();

            // useW and useH are the width and height still unclaimed. Every pass subtracts from
            // them as rows and columns grow.
            var useW = width;
            var useH = height;

            // reset ActualHeight and ActualWidth of all RowDefs and ColDefs
            System.Collections.Generic.SortedDictionary<int, RowDefinition> rowDefs = panel.RowDefs;
            foreach (var kvp in rowDefs)
            {
                kvp.Value.ActualHeight = 0;
            }

            System.Collections.Generic.SortedDictionary<int, ColumnDefinition> colDefs = panel.ColDefs;
            foreach (var kvp in colDefs)
            {
                kvp.Value.ActualWidth = 0;
            }

            var nrows = storeRowCol.GetLength(0);
            var ncols = storeRowCol.GetLength(1);

            // TopIndex and LeftIndex must not be greater than TotalRows or TotalCols
            var topi = System.Math.Min(panel.TopIndex, nrows - 1);
            var lefti = System.Math.Min(panel.LeftIndex, ncols - 1);

            // vsum is scratch space for how much a row or column grows in one step, and it is
            // reused through all the passes.
            var vsum = 0d;

            Stretch fstretch;

            // First pass, in row-major order: plain children set the natural sizes of the rows and
            // columns they sit in.
            for (var i = 0; i < nrows; i++)
            {
                RowDefinition currentRowDef = null;
                for (var j = 0; j < ncols; j++)
                {

                    var r = storeRowCol[i, j];
                    if (r != null)
                    {
                        // The row definition is fetched and zeroed lazily, so only rows that hold
                        // at least one cell are touched here.
                        if (currentRowDef == null)
                        {
                            currentRowDef = panel.GetRowDefinition(i);
                            currentRowDef.ActualHeight = 0;
                            currentRowDef.MeasuredHeight = 0;
                        }

                        ColumnDefinition currentColDef = panel.GetColumnDefinition(j);

                        // only need to measureHeightsAndWidths the column once(no need for each row element associated with that column)
                        if (!measuredColumns.Contains(j))
                        {
                            currentColDef.ActualWidth = 0;
                            currentColDef.MeasuredWidth = 0;
                            measuredColumns.Add(j);
                        }

                        var rc = r.Count;
                        for (var k = 0; k < rc; k++)
                        {
                            var ch = r[k];
                            if (ch.Visible || ch == locelt)
                            {

                                var isSpanned = (ch.RowSpan > 1 || ch.ColumnSpan > 1);
                                // A spanning child is deferred only when its starting cell lies
                                // inside the TopIndex/LeftIndex window.
                                if (isSpanned && i >= topi && j >= lefti)
                                {
                                    rowSpanned.Add(ch);
                                }
                                var margin = ch.Margin;
                                var margins = margin.Right + margin.Left;
                                var marginh = margin.Top + margin.Bottom;

                                // The stretch is resolved from the child together with its row and
                                // column definitions, and it decides which dimensions this pass
                                // may size from the child.
                                fstretch = ch.GetEffectiveTableStretch(currentRowDef, currentColDef, false);



                                // ignore stretch if DesiredWidth or DesiredHeight (or both) is specified
                                var size = ch.DesiredSize;
                                var realWidth = !double.IsNaN(size.Width);
                                var realHeight = !double.IsNaN(size.Height);
                                var realBoth = realWidth && realHeight;

                                // A stretch child whose desired width and height are both set is
                                // treated like a plain child, because it has nothing left to
                                // stretch into.
                                if (!isSpanned && fstretch != Stretch.None && !realBoth && i >= topi && j >= lefti)
                                {
                                    // need to sum maxwidth of all cols/rows that have no set width
                                    // save cols and rows without set width so we can stretch them after the initial calc
                                    if (!columnLackingWidth.ContainsKey(j))
                                    {
                                        if (fstretch == Stretch.Fill || fstretch == Stretch.Horizontal)
                                        {
                                            columnLackingWidth[j] = -1;
                                        }
                                    }

                                    if (!rowLackingHeight.ContainsKey(i))
                                    {
                                        if (fstretch == Stretch.Fill || fstretch == Stretch.Vertical)
                                        {
                                            rowLackingHeight[i] = -1;
                                        }
                                    }

                                    toStretch.Add(ch);
                                }

                                // Every child is first measured with unlimited space to find its
                                // natural size. Limits from the rows and columns are applied only
                                // in later passes.
                                ch.Measure(double.PositiveInfinity, double.PositiveInfinity, 0d, 0d);

                                if (i >= topi && j >= lefti)
                                {
                                    var mb = ch.MeasuredBounds;

                                    double measuredWidth = System.Math.Max(mb.Width + margins, 0);
                                    double measuredHeight = System.Math.Max(mb.Height + marginh, 0);

                                    // A row grows here only from single-row children that do not
                                    // stretch vertically. For example, with a row at 20, a child
                                    // 30 tall including margins, spacing 2 and useH 100, the row
                                    // gains 10 and useH drops to 90. If the row were at 0, it
                                    // would gain 30, and useH would drop to 68.
                                    if (ch.RowSpan == 1) // since RowSpans don't apply here, they have to be measureHeightsAndWidths in the arrange
                                    {

                                        if (fstretch == Stretch.None || fstretch == Stretch.Horizontal)
                                        {
                                            RowDefinition matchingRowDef = panel.GetRowDefinition(i);
                                            var spacing = matchingRowDef.ComputeEffectiveSpacing();
                                            vsum = System.Math.Max(measuredHeight - matchingRowDef.ActualHeight, 0);
                                            // The growth is capped so that growth plus spacing
                                            // never exceeds the remaining height. For example,
                                            // with useH 10 and spacing 2, growth stops at 8.
                                            if (vsum + spacing > useH)
                                            {
                                                vsum = System.Math.Max(useH - spacing, 0);
                                            }

                                            // Spacing is charged against useH only once per row,
                                            // when the row first gets height.
                                            var firstrow = matchingRowDef.ActualHeight == 0;

                                            matchingRowDef.MeasuredHeight += vsum;
                                            matchingRowDef.ActualHeight += vsum;

                                            // find new height by removing space gained
                                            useH = System.Math.Max(useH - (vsum + (firstrow ? spacing : 0)), 0);

                                        }
                                    }

                                    // Columns follow the same rule as rows: only single-column
                                    // children that do not stretch horizontally widen a column,
                                    // and the spacing is charged once, when the column first gets
                                    // width.
                                    if (ch.ColumnSpan == 1)
                                    {
                                        if (fstretch == Stretch.None || fstretch == Stretch.Vertical)
                                        {
                                            ColumnDefinition col = panel.GetColumnDefinition(j);
                                            var spacing = col.ComputeEffectiveSpacing();
                                            vsum = System.Math.Max(measuredWidth - col.ActualWidth, 0);

                                            if (vsum + spacing > useW)
                                            {
                                                vsum = System.Math.Max(useW - spacing, 0);
                                            }

                                            var firstcol = col.ActualWidth == 0;

                                            col.MeasuredWidth += vsum;
                                            col.ActualWidth += vsum;

                                            // find new width by removing space gained
                                            useW = System.Math.Max(useW - (vsum + (firstcol ? spacing : 0)), 0);

                                        }
                                    }


                                    // The spanning child is marked so that the third pass measures
                                    // it again instead of reusing this unconstrained result.
                                    if (isSpanned)
                                    {
                                        // Stretching elements is handled the second time
                                        ch.InvalidateMeasureChildren();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // sum of widths that won't be recalculated after the first stretch
            var totalPrestretchWidth = 0d;
            // Each total counts a definition's explicit Width or Height when it is set and its
            // measured size otherwise, plus spacing for definitions with measured content. The
            // totals run over all definitions, including those outside the TopIndex/LeftIndex
            // window.
            var totalPrestretchHeight = 0d;
            foreach (var kvp in colDefs)
            {
                var currentcol = kvp.Value;
                totalPrestretchWidth += (double.IsNaN(currentcol.Width) ? currentcol.MeasuredWidth : currentcol.Width);
                if (currentcol.MeasuredWidth != 0)
                {
                    totalPrestretchWidth += currentcol.ComputeEffectiveSpacing();
                }
            }

            foreach (var kvp in rowDefs)
            {
                var currentrow = kvp.Value;
                totalPrestretchHeight += (double.IsNaN(currentrow.Height) ? currentrow.MeasuredHeight : currentrow.Height);
                if (currentrow.MeasuredHeight != 0)
                {
                    totalPrestretchHeight += currentrow.ComputeEffectiveSpacing();
                }
            }

            // specify the remaining width that should be available. Some Stretch children would have used up this width in the previous calculation
            useW = System.Math.Max(width - totalPrestretchWidth, 0);
            // The leftover space is recomputed from the panel size and not taken from the running
            // useW/useH. For example, a width of 300 with columns measured at 50 and 70 and no
            // spacing leaves useW 180. A column with an explicit Width of 100 counts as 100 even
            // if its content measured 40.
            useH = System.Math.Max(height - totalPrestretchHeight, 0);

            // useW / useH is the amount of available width / height where the computing should be done, widthD and heightD are what should undergo the Stretch calc
            var heightD = useH;
            // widthD and heightD freeze the leftover space at the start of the stretch pass. Each
            // share is computed from these frozen values, while useW and useH keep shrinking as
            // children claim space.
            var widthD = useW;

            // For each stretch child: while its column has no measured width and is still marked,
            // the column records the widest natural width among its stretch children. Otherwise
            // the column is set to null, which drops it from the proportional split. A null never
            // becomes a number again, because the HasValue test fails afterward.
            cc = toStretch.Count;
            for (var i = 0; i < cc; i++)
            {
                var ch = toStretch[i];

                RowDefinition row = panel.GetRowDefinition(ch.Row);
                ColumnDefinition col = panel.GetColumnDefinition(ch.Column);
                Rect mb = ch.MeasuredBounds;

                var margin = ch.Margin;
                var margins = margin.Right + margin.Left;
                var marginh = margin.Top + margin.Bottom;

                if (col.MeasuredWidth == 0 && columnLackingWidth.TryGetValue(ch.Column, out var colwid) && colwid.HasValue)
                {
                    columnLackingWidth[ch.Column] = System.Math.Max((mb.Width + margins), (double)colwid);
                }
                else
                {
                    columnLackingWidth[ch.Column] = null;
                }

                // Rows are handled like columns. A Horizontal-only child never created a row key,
                // so TryGetValue fails and the row is entered as null.
                if (row.MeasuredHeight == 0 && rowLackingHeight.TryGetValue(ch.Row, out var rowhgt) && rowhgt.HasValue)
                {
                    rowLackingHeight[ch.Row] = System.Math.Max((mb.Height + marginh), (double)rowhgt);
                }
                else
                {
                    rowLackingHeight[ch.Row] = null;
                }
            }

            // count the placeholder value -1 as 0
            var countRow = 0d;
            // For example, Fill children in two otherwise empty columns with natural widths 40 and
            // 60 give countCol = 100. Those columns then split the leftover width 40 to 60.
            var countCol = 0d;

            foreach (var kvp in rowLackingHeight)
            {
                var lackingheight = kvp.Value;
                if (lackingheight.HasValue) // skip if it's already null after checking MeasuredHeight
                {
                    countRow += (double)lackingheight;
                }
            }

            foreach (var kvp in columnLackingWidth)
            {
                var lackingwidth = kvp.Value;
                if (lackingwidth.HasValue) // skip if it's already null after checking MeasuredHeight
                {
                    countCol += (double)lackingwidth;
                }
            }

            Size meas;
            // Second pass: the stretch children, in row-major cell order, each receive an offered
            // size and are measured again.
            for (var i = 0; i < cc; i++)
            {
                var ch = toStretch[i];
                if (ch.Visible || ch == locelt)
                {
                    RowDefinition row = panel.GetRowDefinition(ch.Row);
                    ColumnDefinition col = panel.GetColumnDefinition(ch.Column);
                    double wid;
                    double hgt;

                    // An explicit column Width is offered as is, with no share calculation and no
                    // spacing taken off.
                    if (IsFinite(col.Width))
                    {
                        wid = col.Width;
                    }
                    else
                    {
                        // With the example of 40 and 60 and widthD 180, the columns are offered 72
                        // and 108, each capped by the width still left. If every natural width
                        // were 0, countCol would be 0, and the column would be offered its current
                        // width plus everything left.
                        if (IsFinite(useW) && columnLackingWidth.TryGetValue(ch.Column, out var lackingwidth) && lackingwidth.HasValue)
                        {
                            if (countCol == 0)
                            {
                                wid = col.ActualWidth + useW;
                            }
                            else
                            {
                                // This controls the width or height
                                wid = (double)lackingwidth / countCol * widthD;
                                wid = System.Math.Min(wid, useW);
                            }
                        }
                        else if (columnLackingWidth.TryGetValue(ch.Column, out var trywid) && trywid.HasValue)
                        {
                            wid = useW;
                        }
                        else
                        {
                            // A column that holds non-stretch content keeps its measured width. An
                            // empty one is offered all remaining width.
                            wid = col.ActualWidth != 0 ? col.ActualWidth : useW;
                        }

                        // The definition's spacing comes out of the offered width, and the result
                        // is not allowed below 0.
                        wid = System.Math.Max(0, wid - col.ComputeEffectiveSpacing());
                    }

                    if (IsFinite(row.Height))
                    {
                        hgt = row.Height;
                    }
                    else
                    {
                        // Rows use the same three cases as columns: a proportional share of
                        // heightD when finite, all remaining height when useH is infinite, and
                        // otherwise the row's current height or all remaining height.
                        if (IsFinite(useH) && rowLackingHeight.TryGetValue(ch.Row, out var lackingheight) && lackingheight.HasValue)
                        {
                            if (countRow == 0)
                            {
                                hgt = row.ActualHeight + useH;
                            }
                            else
                            {
                                hgt = (double)lackingheight / countRow * heightD;
                                hgt = System.Math.Min(hgt, useH);
                            }
                        }
                        else if (rowLackingHeight.TryGetValue(ch.Row, out var tryhgt) && tryhgt.HasValue)
                        {
                            hgt = useH;
                        }
                        else
                        {
                            hgt = row.ActualHeight != 0 ? row.ActualHeight : useH;
                        }

                        hgt = System.Math.Max(0, hgt - row.ComputeEffectiveSpacing());
                    }

                    // The offered size is clamped to the column's and row's MinWidth/MaxWidth and
                    // MinHeight/MaxHeight. The minimum wins when the two conflict.
                    meas = new Size(System.Math.Max(col.MinWidth, System.Math.Min(wid, col.MaxWidth)), System.Math.Max(row.MinHeight, System.Math.Min(hgt, row.MaxHeight)));

                    fstretch = ch.GetEffectiveTableStretch(row, col, false);
                    switch(fstretch)
                    {
                    // A child that stretches in one direction only is offered at least the current
                    // size plus all leftover space in its other direction, so that direction is
                    // not held to a proportional share.
                    case Stretch.Horizontal: meas.Height = System.Math.Max(meas.Height, row.ActualHeight + useH); break;
                    case Stretch.Vertical: meas.Width = System.Math.Max(meas.Width, col.ActualWidth + useW); break;
                    }

                    var margin = ch.Margin;
                    var margins = margin.Right + margin.Left;
                    var marginh = margin.Top + margin.Bottom;

                    // The child's subtree is invalidated before measuring, because this second
                    // Measure imposes real limits where the first pass had none.
                    ch.InvalidateMeasureChildren();
                    ch.Measure(meas.Width, meas.Height, col.MinWidth, row.MinHeight);

                    var bounds = ch.MeasuredBounds;
                    var measuredWidth = System.Math.Max(bounds.Width + margins, 0);
                    var measuredHeight = System.Math.Max(bounds.Height + marginh, 0);

                    // The measured result is held to the offered size only while space is finite.
                    // With infinite space, the natural size passes through.
                    if (IsFinite(useW))
                    {
                        measuredWidth = System.Math.Min(measuredWidth, meas.Width);
                    }
                    if (IsFinite(useH))
                    {
                        measuredHeight = System.Math.Min(measuredHeight, meas.Height);
                    }

                    // The row and column only grow to fit the child, and their growth is taken
                    // from useH and useW. Stretch children later in the order therefore see less
                    // remaining space.
                    var prev = row.ActualHeight;
                    row.ActualHeight = System.Math.Max(row.ActualHeight, measuredHeight);
                    row.MeasuredHeight = System.Math.Max(row.MeasuredHeight, measuredHeight);
                    vsum = row.ActualHeight - prev;
                    useH = System.Math.Max(useH - vsum, 0);

                    prev = col.ActualWidth;
                    col.ActualWidth = System.Math.Max(col.ActualWidth, measuredWidth);
                    col.MeasuredWidth = System.Math.Max(col.MeasuredWidth, measuredWidth);
                    vsum = col.ActualWidth - prev;
                    useW = System.Math.Max(useW - vsum, 0);
                }
            }

            // Second loop to stretch the bigger RowSpanned and ColSpanned children
            Size spanExtra;

            // These arrays snapshot each row's height and each column's width after the stretch
            // pass, before any spanning child grows them. Every spanning child is then measured
            // against the same baseline. Entries stay 0 for rows and columns that hold no cell,
            // and also when there are no spanning children.
            var rowVersions = new double[nrows];
            var colVersions = new double[ncols];
            cc = rowSpanned.Count;
            if (cc != 0)
            {
                for (var i = 0; i < nrows; i++)
                {
                    RowDefinition currentRowDef = null;
                    for (var j = 0; j < ncols; j++)
                    {
                        var r = storeRowCol[i, j];
                        if (r != null)
                        {
                            if (currentRowDef == null)
                            {
                                currentRowDef = panel.GetRowDefinition(i);
                                rowVersions[i] = currentRowDef.ActualHeight;
                            }

                            ColumnDefinition colDef = panel.GetColumnDefinition(j);
                            colVersions[j] = colDef.ActualWidth;
                        }
                    }
                }
            }

            // Must call this after the loop above that was stretching Elements
            for (var i = 0; i < cc; i++)
            {
                var ch = rowSpanned[i];
                if (ch.Visible || ch == locelt)
                {
                    RowDefinition row = panel.GetRowDefinition(ch.Row);
                    ColumnDefinition col = panel.GetColumnDefinition(ch.Column);

                    // doesn't use left and top since RowSpanned and ColSpanned elements start from the highest Row/Column they span
                    meas = new Size(System.Math.Max(col.MinWidth, System.Math.Min(width, col.MaxWidth)), System.Math.Max(row.MinHeight, System.Math.Min(height, row.MaxHeight)));

                    fstretch = ch.GetEffectiveTableStretch(row, col, false);
                    // row.Row and col.Column are the definitions' indices, the same as the child's
                    // Row and Column.
                    var r = rowVersions[row.Row];
                    var c = colVersions[col.Column];
                    // In each direction it stretches, the first cell is limited to its snapshot
                    // size. A snapshot of 0 means the row or column had no size yet, so no limit
                    // is applied.
                    switch(fstretch)
                    {
                    case Stretch.Fill:
                        if (c != 0)
                        {
                            meas.Width = System.Math.Min(meas.Width, c);
                        }
                        if (r != 0)
                        {
                            meas.Height = System.Math.Min(meas.Height, r);
                        }
                        break;
                    case Stretch.Horizontal:
                        if (c != 0)
                        {
                            meas.Width = System.Math.Min(meas.Width, c);
                        }
                        break;
                    case Stretch.Vertical:
                        if (r != 0)
                        {
                            meas.Height = System.Math.Min(meas.Height, r);
                        }
                        break;
                    }

                    // An explicit Width or Height on the first column or row replaces whatever the
                    // stretch rules produced.
                    if (IsFinite(col.Width))
                    {
                        meas.Width = col.Width;
                    }

                    if (IsFinite(row.Height))
                    {
                        meas.Height = row.Height;
                    }
                    
                    spanExtra = new Size(0, 0);

                    // initialize it to the min properties of this row and column so we have the minimum props when measuring
                    var spanMinW = col.MinWidth;
                    var spanMinH = row.MinHeight;

                    // accumulate the extra rows and columns
                    for (var k = 1; k < ch.RowSpan; k++)
                    {
                        if (ch.Row + k >= panel.RowCount)
                        {
                            break;
                        }
                        var nextRow = panel.GetRowDefinition(ch.Row + k);

                        if (fstretch == Stretch.Fill || fstretch == Stretch.Vertical)
                        {
                            double rowversion = 0;
                            try {
                                rowversion = rowVersions[ch.Row + k];
                            } catch {
                            }
                            // A saved row height of 0 falls back to that row's MaxHeight, which is
                            // often infinite. The try/catch leaves 0 when the index is past the saved
                            // array, so a defined row beyond the last one holding a child counts as
                            // an empty row.
                            vsum = System.Math.Max(nextRow.MinHeight, rowversion == 0 ? nextRow.MaxHeight : System.Math.Min(rowversion, nextRow.MaxHeight));
                        }
                        else
                        {
                            vsum = System.Math.Max(nextRow.MinHeight, double.IsNaN(nextRow.Height) ? (nextRow.MaxHeight) : System.Math.Min(nextRow.Height, nextRow.MaxHeight));
                        }

                        spanExtra.Height += vsum;
                        
                        // spanMinH adds up the MinHeight of every spanned row, so the child is
                        // measured with a minimum covering the whole span.
                        spanMinH += nextRow.MinHeight;
                    }

                    // Spanned columns accumulate width the same way: snapshot widths clamped by
                    // MinWidth and MaxWidth for horizontal stretching, and explicit Width or
                    // MaxWidth otherwise.
                    for (var k = 1; k < ch.ColumnSpan; k++)
                    {
                        if (ch.Column + k >= panel.ColumnCount)
                        {
                            break;
                        }
                        var nextCol = panel.GetColumnDefinition(ch.Column + k);

                        if (fstretch == Stretch.Fill || fstretch == Stretch.Horizontal)
                        {
                            var colversion = 0d;
                            try {
                                colversion = colVersions[ch.Column + k];
                            } catch {
                            }

                            vsum = System.Math.Max(nextCol.MinWidth, colversion == 0 ? nextCol.MaxWidth : System.Math.Min(colversion, nextCol.MaxWidth));
                        }
                        else
                        {
                            vsum = System.Math.Max(nextCol.MinWidth, double.IsNaN(nextCol.Width) ? (nextCol.MaxWidth) : System.Math.Min(nextCol.Width, nextCol.MaxWidth));
                        }
                        spanExtra.Width += vsum;

                        spanMinW += nextCol.MinWidth;
                    }

                    meas.Width += spanExtra.Width;
                    meas.Height += spanExtra.Height;

                    var margin = ch.Margin;
                    var margins = margin.Right + margin.Left;
                    var marginh = margin.Top + margin.Bottom;

                    // The span child is measured once, with the combined offered size and the
                    // summed minimums.
                    ch.Measure(meas.Width, meas.Height, spanMinW, spanMinH);
                    var bounds = ch.MeasuredBounds;

                    var measuredWidth = System.Math.Max(bounds.Width + margins, 0);
                    var measuredHeight = System.Math.Max(bounds.Height + marginh, 0);

                    // accommodate spans. Simply add on any extra width as needed to the last tested column, or height to the last row tested
                    double checkRow = 0;
                    var lastRow = ch.Row;

                    for (var k = 0; k < ch.RowSpan; k++)
                    {
                        if (ch.Row + k >= panel.RowCount)
                        {
                            break;
                        }
                        lastRow = ch.Row + k;
                        RowDefinition rowDef = panel.GetRowDefinition(ch.Row + k);

                        checkRow += rowDef.TotalHeight;
                    }

                    var lrow = panel.GetRowDefinition(lastRow);

                    // Rows grow only when the child is taller than its span. For example, a child
                    // measuring 100 across rows of 30 and 40 leaves 30 to distribute.
                    if (checkRow < measuredHeight)
                    {
                        var leftoverHeight = measuredHeight - checkRow;
                        var hps = measuredHeight - checkRow;
                        // A RowSpanAllocation callback is asked, row by row from the first spanned
                        // row, how much of the full shortfall hps that row should take. Each row
                        // is capped at its MaxHeight, and the loop stops once the leftover reaches
                        // 0. lrow is left at the last row the callback handled.
                        if (ch.RowSpanAllocation != null)
                        {
                            var rowSpanAllocation = ch.RowSpanAllocation;
                            for (var k = 0; k < ch.RowSpan; k++)
                            {
                                if (leftoverHeight <= 0 || ch.Row + k >= panel.RowCount)
                                {
                                    break;
                                }

                                lrow = panel.GetRowDefinition(ch.Row + k);
                                var previous = lrow.ActualHeight;
                                var hp = rowSpanAllocation(ch, lrow, hps);
                                lrow.ActualHeight = System.Math.Min(lrow.MaxHeight, previous + hp);

                                if (lrow.ActualHeight != previous)
                                {
                                    leftoverHeight -= (lrow.ActualHeight - previous);
                                }
                            }
                        }

                        // Default behaviour where extra height is allocated here
                        while (leftoverHeight > 0)
                        {
                            var previous = lrow.ActualHeight;

                            if (double.IsNaN(lrow.Height) && lrow.MaxHeight > previous)
                            {
                                lrow.ActualHeight = System.Math.Min(lrow.MaxHeight, previous + leftoverHeight); // row can't exceed RowDefinition MaxHeight
                                if (lrow.ActualHeight != previous)
                                {
                                    leftoverHeight -= (lrow.ActualHeight - previous);
                                }
                            }

                            if (lrow.Row == 0)
                            {
                                break;
                            }
                            lrow = panel.GetRowDefinition(lrow.Row - 1);
                        }
                    }

                    // Columns follow the same steps: first the TotalWidth check across the span,
                    // then the optional ColumnSpanAllocation callback, then leftover width given
                    // from the last column leftward, with columns that have an explicit Width
                    // skipped.
                    double checkColumn = 0;
                    var lastCol = ch.Column;

                    for (var k = 0; k < ch.ColumnSpan; k++)
                    {
                        if (ch.Column + k >= panel.ColumnCount)
                        {
                            break;
                        }
                        lastCol = ch.Column + k;
                        ColumnDefinition colDef = panel.GetColumnDefinition(ch.Column + k);
                        checkColumn += colDef.TotalWidth;
                    }

                    var lcol = panel.GetColumnDefinition(lastCol);
                    if (checkColumn < measuredWidth)
                    {
                        var leftoverWidth = measuredWidth - checkColumn;
                        var wps = measuredWidth - checkColumn;
                        if (ch.ColumnSpanAllocation != null)
                        {
                            var columnSpanAllocation = ch.ColumnSpanAllocation;
                            for (var k = 0; k < ch.ColumnSpan; k++)
                            {
                                if (leftoverWidth <= 0 || ch.Column + k >= panel.ColumnCount)
                                {
                                    break;
                                }

                                lcol = panel.GetColumnDefinition(ch.Column + k);
                                var previous = lcol.ActualWidth;
                                var wp = columnSpanAllocation(ch, lcol, wps);
                                lcol.ActualWidth = System.Math.Min(lcol.MaxWidth, previous + wp);

                                if (lcol.ActualWidth != previous)
                                {
                                    leftoverWidth -= (lcol.ActualWidth - previous);
                                }
                            }
                        }

                        while (leftoverWidth > 0)
                        {
                            var previous = lcol.ActualWidth;
                            if (double.IsNaN(lcol.Width) && lcol.MaxWidth > previous)
                            {
                                lcol.ActualWidth = System.Math.Min(lcol.MaxWidth, (previous + leftoverWidth)); // column can't exceed ColumnDefinition MaxWidth
                                if (lcol.ActualWidth != previous)
                                {
                                    leftoverWidth -= (lcol.ActualWidth - previous);
                                }
                            }

                            if (lcol.Column == 0)
                            {
                                break;
                            }
                            lcol = panel.GetColumnDefinition(lcol.Column - 1);
                        }
                    }
                }
            }

            // Update union size now that width and heights of the last Row and Column have been set
            double unionWidth;
            double unionHeight;

            Size ds = panel.DesiredSize;
            Size ms = panel.MaxSize;
            // The panel's own stretch decides whether flexible rows and columns expand to fill the
            // width and height the panel was offered.
            fstretch = panel.GetEffectiveStretch(true);


            // get only widths / heights where the width is NOT FIXED
            var totalFixedWidth = 0d;
            var totalFixedHeight = 0d;

            var totalVariableWidth = 0d;
            var totalVariableHeight = 0d;

            foreach (var kvp in colDefs)
            {
                var currentCol = kvp.Value;

                if (IsFinite(currentCol.Width))
                {
                    totalFixedWidth += currentCol.Width;
                    totalFixedWidth += currentCol.ComputeEffectiveSpacing();
                }
                else if (currentCol.GetEffectiveSizing() == Sizing.Fixed)
                {
                    totalFixedWidth += currentCol.ActualWidth;
                    totalFixedWidth += currentCol.ComputeEffectiveSpacing();
                }
                else if (currentCol.ActualWidth != 0)
                {
                    totalVariableWidth += currentCol.ActualWidth;
                    totalVariableWidth += currentCol.ComputeEffectiveSpacing();
                }
            }

            // if desiredWidth is set then it overrides everything else

            if (IsFinite(ds.Width))
            {
                unionWidth = System.Math.Min(ds.Width, ms.Width);
            }
            else if (fstretch != Stretch.None && IsFinite(width))
            {
                unionWidth = width;
            }
            else
            {
                unionWidth = totalVariableWidth;
            }   // else it remains the same, shrinking width not allowed with non-free fstretch

            unionWidth = System.Math.Max(unionWidth, panel.MinSize.Width) - totalFixedWidth;

            // wide is the factor applied to variable columns, and it is never below 1, so columns
            // can grow here but never shrink. For example, a target of 300 with 60 fixed leaves
            // 240. Against a variable total of 160 that gives 1.5, turning widths 40 and 120 into
            // 60 and 180.
            double wide = totalVariableWidth == 0 ? 1 : System.Math.Max(unionWidth / totalVariableWidth, 1);

            foreach (var kvp in colDefs)
            {
                var currentCol = kvp.Value;

                if (!IsFinite(currentCol.Width) && currentCol.GetEffectiveSizing() != Sizing.Fixed)
                {
                    currentCol.ActualWidth = currentCol.ActualWidth * wide;
                }

                // ActualX is the running union.Width before this column is added, which gives
                // consecutive offsets. A zero-width column adds no width or spacing, so it shares
                // the next column's offset.
                currentCol.ActualX = union.Width;

                if (currentCol.ActualWidth != 0)
                {
                    union.Width += currentCol.ActualWidth;
                    union.Width += currentCol.ComputeEffectiveSpacing();
                }

            }

            // Rows are split into fixed and variable totals the same way columns are.
            foreach (var kvp in rowDefs)
            {
                var currentRow = kvp.Value;

                if (IsFinite(currentRow.Height))
                {
                    totalFixedHeight += currentRow.Height;
                    totalFixedHeight += currentRow.ComputeEffectiveSpacing();
                }
                else if (currentRow.GetEffectiveSizing() == Sizing.Fixed)
                {
                    totalFixedHeight += currentRow.ActualHeight;
                    totalFixedHeight += currentRow.ComputeEffectiveSpacing();
                }
                else if (currentRow.ActualHeight != 0)
                {
                    totalVariableHeight += currentRow.ActualHeight;
                    totalVariableHeight += currentRow.ComputeEffectiveSpacing();
                }
            }

            // The height target follows the same order as the width: DesiredSize capped by
            // MaxSize, then the full offered height when the panel stretches, then the natural
            // variable height.
            if (IsFinite(ds.Height))
            {
                unionHeight = System.Math.Min(ds.Height, ms.Height);
            } // if desiredHeight is set then it overrides everything else
            else if (fstretch != Stretch.None && IsFinite(height))
            {
                unionHeight = height;
            }
            else
            {
                unionHeight = totalVariableHeight;
            } // else it remains the same, shrinking height not allowed with non-free fstretch

            unionHeight = System.Math.Max(unionHeight, panel.MinSize.Height) - totalFixedHeight;

            // tall scales the variable rows in the same way, is also at least 1, and ActualY
            // accumulates the same way ActualX does.
            double tall = totalVariableHeight == 0 ? 1 : System.Math.Max(unionHeight / totalVariableHeight, 1);

            foreach (var kvp in rowDefs)
            {
                var currentRow = kvp.Value;

                if (!IsFinite(currentRow.Height) && (currentRow.GetEffectiveSizing() != Sizing.Fixed))
                {
                    currentRow.ActualHeight = currentRow.ActualHeight * tall;
                }

                currentRow.ActualY = union.Height;

                if (currentRow.ActualHeight != 0)
                {
                    union.Height += currentRow.ActualHeight;
                    union.Height += currentRow.ComputeEffectiveSpacing();
                }

            }

            // now measure any RowCol panel children with a measured bounds comprising
            // width of all columns and height of all rows

            cc = rowcols.Count;
            // A TableRow panel gets the full table width and its row's height. A TableColumn panel
            // gets its column's width and the full table height. The bounds are set directly
            // without calling Measure, so the invalid flag is cleared here by hand.
            for (var i = 0; i < cc; i++)
            {
                Panel ch = rowcols[i];
                double chw;
                double chh;
                if (ch.Type == PanelLayoutTableRow.Instance)
                {
                    chw = union.Width;
                    chh = panel.GetRowDefinition(ch.Row).ActualHeight;
                }
                else
                { // TableColumn
                    chw = panel.GetColumnDefinition(ch.Column).ActualWidth;
                    chh = union.Height;
                }

                ch.MeasuredBounds = new Rect(0, 0, chw, chh);

                ch.InvalidMeasure = false;
            }

            // Arrange reads this grid back, so it must run only after this Measure.
            panel.InRowsCols = storeRowCol;
        }

       

        public override void Arrange(Panel panel, System.Collections.Generic.IList<GraphObject> children, Rect union)
        {
            // cc is needed only by the final loop, which covers every direct child, visible or
            // not.
            var cc = children.Count;

            Margin defpadding = panel.Padding;
            var padleft = defpadding.Left;
            var padtop = defpadding.Top;

            // The grid's size comes from the last Measure, so its dimensions bound every loop
            // below.
            System.Collections.Generic.List<GraphObject>[,] storeRowCol = panel.InRowsCols;

            double left = 0;
            double top = 0;

            int nrows = storeRowCol.GetLength(0);
            int ncols = storeRowCol.GetLength(1);

            System.Collections.Generic.SortedDictionary<int, RowDefinition> rowDefs = panel.RowDefs;
            System.Collections.Generic.SortedDictionary<int, ColumnDefinition> colDefs = panel.ColDefs;

            double topOffset = 0;
            double leftOffset = 0;

            // save TopIndex and LeftIndex
            int temptopi = System.Math.Min(panel.TopIndex, nrows - 1);
            int templefti = System.Math.Min(panel.LeftIndex, ncols - 1);

            if (rowDefs.Count > 0)
            {
                for (; temptopi < nrows; temptopi++)
                {
                    rowDefs.TryGetValue(temptopi, out var checkRow);
                    if (checkRow != null)
                    {
                        if (checkRow.ActualHeight != 0)
                        {
                            break;
                        }
                    }
                }

                temptopi = System.Math.Max(System.Math.Min(temptopi, nrows - 1), 0);
                topOffset = -(rowDefs[temptopi].ActualY);
            }


            // Columns get the same treatment, with the first non-empty column at or after
            // LeftIndex moved to the left edge.
            if (colDefs.Count > 0)
            {
                for (; templefti < ncols; templefti++)
                {
                    colDefs.TryGetValue(templefti, out var checkCol);

                    if (checkCol != null)
                    {
                        if (checkCol.ActualWidth != 0)
                        {
                            break;
                        }
                    }
                }
                templefti = System.Math.Max(System.Math.Min(templefti, ncols - 1), 0);
                leftOffset = -(colDefs[templefti].ActualX); //  used if the RowDefinition or ColumnDefinition is fixed- shifts children left or up
            }

            int i = 0;
            int j = 0;

            // i and j become the first row and column index that has a definition. They provide
            // the other axis for TableRow and TableColumn panels, and together with temptopi and
            // templefti they are the index passed to ComputeEffectiveSpacing.
            RowDefinition row;
            for (; i < nrows; i++)
            {
                rowDefs.TryGetValue(i, out row);
                if (row != null)
                {
                    break;
                }
            }

            ColumnDefinition col;
            for (; j < ncols; j++)
            {
                colDefs.TryGetValue(j, out col);
                if (col != null)
                {
                    break;
                }
            }


            var part = panel.Part;

            row = panel.GetRowDefinition(i);
            col = panel.GetColumnDefinition(j);

            // Each visible TableRow or TableColumn panel gets its band: a TableRow at the left
            // padding and its row's top, a TableColumn at the top padding and its column's left.
            // The size is taken from what Measure assigned.
            foreach (GraphObject C in children)
            {
                if (C is Panel P && C.Visible && P.IsTableRowCol())
                {
                    if (P.Type == PanelLayoutTableRow.Instance)
                    {
                        row = panel.GetRowDefinition(P.Row);
                        col = panel.GetColumnDefinition(j);
                    }
                    else if (P.Type == PanelLayoutTableColumn.Instance)
                    {
                        row = panel.GetRowDefinition(i);
                        col = panel.GetColumnDefinition(P.Column);
                    }

                    top = row.ActualY + topOffset + padtop;
                    // Spacing is added only for rows and columns with size, matching Measure,
                    // which adds spacing to the union only for nonzero definitions.
                    if (row.ActualHeight != 0)
                        top += row.ComputeEffectiveSpacing(System.Math.Max(i, temptopi));

                    left = col.ActualX + leftOffset + padleft;
                    if (col.ActualWidth != 0)
                        left += col.ComputeEffectiveSpacing(System.Math.Max(j, templefti));

                    var measbounds = P.MeasuredBounds;

                    P._InvalidateTransform(); // no longer need to InvalidateTransform in arrangeChild, so do it separately; just once here
                    var oldBounds = P.ActualBounds;

                    P.ActualBounds = new Rect((P.Type == PanelLayoutTableRow.Instance) ? padleft : left, (P.Type == PanelLayoutTableColumn.Instance) ? padtop : top, measbounds.Width, measbounds.Height);
                    P.InvalidArrange = false;
                    // Only when the band actually moved or resized, and the panel belongs to a
                    // part, are the containing group and the ports notified.
                    if (!oldBounds.EqualsApproxClose(P.ActualBounds) && part != null)
                    {
                        part.InvalidateContainingGroup();
                        P._NotifyPorts(part);
                    }
                }
            }

            // loop again, through Rows and Cols (ColSpanning and RowSpanning)
            Size spanExtra;
            // Cells are visited in row-major order. Each row's top is computed once, when its
            // first filled cell is reached.
            for (var ri = 0; ri < nrows; ri++)
            {
                RowDefinition currentRowDef = null;

                for (var cj = 0; cj < ncols; cj++)
                {
                    if (storeRowCol[ri, cj] != null)
                    {
                        // calc this once per loop
                        if (currentRowDef == null)
                        {
                            currentRowDef = panel.GetRowDefinition(ri);
                            top = currentRowDef.ActualY + topOffset + padtop;

                            if (currentRowDef.ActualHeight != 0)
                                top += currentRowDef.ComputeEffectiveSpacing(System.Math.Max(i, temptopi));
                        }

                        var ColDef = panel.GetColumnDefinition(cj);

                        left = ColDef.ActualX + leftOffset + padleft;
                        if (ColDef.ActualWidth != 0)
                            left += ColDef.ComputeEffectiveSpacing(System.Math.Max(j, templefti));

                        var containedChildren = storeRowCol[ri, cj];

                        var count = containedChildren.Count;
                        for (var h = 0; h < count; h++)
                        {
                            var child = containedChildren[h];
                            var dw = child.MeasuredBounds;

                            spanExtra = new Size(0, 0);


                            // The child's cell area grows by the TotalHeight of each following
                            // spanned row that has height, stopping at RowCount. For example, a
                            // 30-tall first row followed by rows of total 25 and of height 0 gives
                            // an area 55 tall.
                            for (var k = 1; k < child.RowSpan; k++)
                            {
                                if (ri + k >= panel.RowCount)
                                {
                                    break;
                                }

                                RowDefinition temprow = panel.GetRowDefinition(ri + k);

                                if (temprow.ActualHeight != 0)
                                {
                                    spanExtra.Height += temprow.TotalHeight;
                                }
                            }

                            for (var k = 1; k < child.ColumnSpan; k++)
                            {

                                if (cj + k >= panel.ColumnCount)
                                {
                                    break;
                                }

                                ColumnDefinition tempCol = panel.GetColumnDefinition(cj + k);

                                if (tempCol.ActualWidth != 0)
                                {
                                    spanExtra.Width += tempCol.TotalWidth;
                                }
                            }

                            // ex and ey are the full cell area width and height. def* is where the
                            // child is placed, and bounds* is the same area clipped to the union.
                            var ex = ColDef.ActualWidth + spanExtra.Width;
                            var ey = currentRowDef.ActualHeight + spanExtra.Height;

                            var defx = left;
                            var defy = top;
                            var defw = ex;
                            var defh = ey;

                            var boundsx = left;
                            var boundsy = top;
                            var boundsw = ex;
                            var boundsh = ey;

                            // The clip area is trimmed where the cell runs past the union. For
                            // example, with union width 200, left 180 and ex 50, boundsw is 20.
                            if (left + ex > union.Width)
                            {
                                boundsw = System.Math.Max(union.Width - left, 0);
                            }
                            if (top + ey > union.Height)
                            {
                                boundsh = System.Math.Max(union.Height - top, 0);
                            }

                            // Now that dw and dh have been computed, adjust left, top based on children alignment and f in same way as Grid

                            var aln = child.Alignment;
                            double fx;
                            double fy;
                            double offsetx;
                            double offsety;
                            // An unset child alignment falls back to the panel's DefaultAlignment,
                            // and to Center if that is not a spot. A spot alignment on the column
                            // then overrides the x fraction and offset, and a spot alignment on
                            // the row overrides the y fraction and offset.
                            if (aln.IsDefault()) // if the user did not specify child.Alignment
                            {
                                aln = panel.DefaultAlignment;
                                if (!aln.IsSpot()) aln = Spot.Center;
                                fx = aln.X;
                                fy = aln.Y;
                                offsetx = aln.OffsetX;
                                offsety = aln.OffsetY;

                                var colprop = ColDef.Alignment;
                                var rowprop = currentRowDef.Alignment;

                                if (colprop.IsSpot())
                                {
                                    fx = colprop.X;
                                    offsetx = colprop.OffsetX;
                                }

                                if (rowprop.IsSpot())
                                {
                                    fy = rowprop.Y;
                                    offsety = rowprop.OffsetY;
                                }
                            }
                            else
                            {
                                fx = aln.X;
                                fy = aln.Y;
                                offsetx = aln.OffsetX;
                                offsety = aln.OffsetY;
                            }

                            if (double.IsNaN(fx) || double.IsNaN(fy))
                            {
                                // treat invalid fraction as Middle
                                fx = 0.5;
                                fy = 0.5;
                                offsetx = 0;
                                offsety = 0;  // but don't allow offsets to make this GraphObject stick outside ActualBounds
                            }

                            // get the child size, based on either the defaults, stretching, or fixed
                            var chsw = dw.Width;
                            var chsh = dw.Height;

                            var margin = child.Margin;
                            var margins = margin.Left + margin.Right;
                            var marginh = margin.Top + margin.Bottom;

                            var fstretch = child.GetEffectiveTableStretch(currentRowDef, ColDef, false);
                            if (double.IsNaN(child.DesiredSize.Width))
                            {
                                if (fstretch == Stretch.Fill || fstretch == Stretch.Horizontal)
                                {
                                    chsw = System.Math.Max(ex - margins, 0);
                                }
                            }

                            if (double.IsNaN(child.DesiredSize.Height))
                            {
                                if (fstretch == Stretch.Fill || fstretch == Stretch.Vertical)
                                {
                                    chsh = System.Math.Max(ey - marginh, 0);
                                }
                            }


                            var maxsize = child.MaxSize;
                            var minsize = child.MinSize;
                            chsw = System.Math.Min(maxsize.Width, chsw);
                            chsh = System.Math.Min(maxsize.Height, chsh);
                            chsw = System.Math.Max(minsize.Width, chsw);
                            chsh = System.Math.Max(minsize.Height, chsh);

                            var addx = chsw + margins;
                            var addy = chsh + marginh;

                            // adjust left and top depending upon these fp with respect to child dw width/height relative to dw or dh
                            defx += defw * fx - addx * fx + offsetx + margin.Left;
                            defy += defh * fy - addy * fy + offsety + margin.Top;

                            // no need to waste time on non visible items, except the location
                            // element, from which the part's location is read
                            if (child.Visible || child == panel.GetLocationElement())
                            {
                                // When the child's rectangle at its measured size fits inside the
                                // clipped cell area, it is arranged without a clip. Otherwise the
                                // clipped area is passed along.
                                if (Rect.Contains(boundsx, boundsy, boundsw, boundsh, defx, defy, dw.Width, dw.Height))
                                {
                                    child.Arrange(defx, defy, chsw, chsh);
                                }
                                else
                                {
                                    child.Arrange(defx, defy, chsw, chsh, new Rect(boundsx, boundsy, boundsw, boundsh));
                                }
                            }
                        }
                    }
                }
            }

            // now that actual bounds are set, we know natural bounds for the row col panels
            for (var idx = 0; idx < cc; idx++)
            {
                GraphObject C = children[idx];
                if (C is Panel P && P.IsTableRowCol())
                {
                    var ab = C.ActualBounds;
                    C._NaturalBounds = new Rect(0, 0, ab.Width, ab.Height);
                }
            }
        }
    }
}
