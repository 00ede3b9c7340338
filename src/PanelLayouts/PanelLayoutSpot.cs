/*
 * Positions each non-main child of a panel relative to the panel's main element: a child's
 * Alignment spot picks a point on the main area, and its AlignmentFocus spot picks the point on
 * the child that is placed there. Measure measures the main element and then each other child, and
 * builds into the ref union the bounds of the main box and every visible child (or the location
 * element), clipped to the main area when the panel clips. Arrange places the main element and
 * each child, shifted so that the union's top-left corner lands at the panel's padding. A helper
 * can replace the main area with the transformed bounds of a named descendant. One shared instance
 * is created lazily.
 */
using System;
using System.Collections.Generic;

namespace Northwoods.Go.PanelLayouts;

public sealed class PanelLayoutSpot : PanelLayout {
    /// <summary>
    /// The constructor is private, so this property returns the only instance there is.
    /// </summary>
    public static PanelLayoutSpot Instance {
        get {
            return _Lazy.Value;
        }
    }
    private PanelLayoutSpot() {
    }
    /// <summary>
    /// The result goes into union; width and height may be infinite, and the second half of the
    /// method depends on that.
    /// </summary>
    public override void Measure(Panel panel, double width, double height, System.Collections.Generic.IList<GraphObject> children, ref Rect union, double minw, double minh) {
        int count = children.Count;
        GraphObject main = panel.FindMainElement();

        Margin margin = main.Margin;
        double rx;  // attributes to control growth sizing
        double ry;
        double mx = margin.Right + margin.Left;
        double my = margin.Top + margin.Bottom;

        main.Measure(width, height, minw, minh);
        Rect mb = main.MeasuredBounds;
        double mw = mb.Width; double mh = mb.Height;
        // A size plus its margins is clamped at zero; for example, width 50 with margins of -30 on
        // each side gives 50 - 60 = -10, which becomes 0.
        double mw0 = Math.Max(mw + mx, 0);
        double mh0 = Math.Max(mh + my, 0);

        bool clips = panel.IsClipping;
        // This is the main element's box including its margins, with the main content starting at
        // 0,0.
        Rect unionNoObjs = new Rect(-margin.Left, -margin.Top, mw0, mh0);
        Rect mainRect = new Rect(0, 0, mw, mh);  // the boundaries where child objects can be positioned
        // In this measure pass needsArrange is true, so the main element is arranged before any
        // descendant bounds are read.
        mainRect = _MaybeModifyMainRect(main, mainRect, true);
        mw = mainRect.Width; mh = mainRect.Height;

        bool first = true;

        // determine union bounds
        GraphObject locelt = panel.GetLocationElement();

        double w2;
        double h2;
        Stretch stretch;
        for (int i = 0; i < count; i++) {
            GraphObject obj = children[i];
            // These are reset for every child because the stretch cases below overwrite them.
            w2 = width;
            h2 = height;
            if (obj == main) continue;
            if (!obj.Visible && obj != locelt) continue;

            margin = obj.Margin;
            double mleft = margin.Left;
            double mtop = margin.Top;
            rx = margin.Right + margin.Left;
            ry = margin.Top + margin.Bottom;

            stretch = obj.GetEffectiveStretch();
            // Fill gives the child the main area's size and drops its margins from both the size
            // and the offset; Horizontal and Vertical do this on one axis only. Any other stretch
            // measures the child with the panel's own width and height.
            switch (stretch) {
            case Stretch.Fill:
                w2 = mw;
                h2 = mh;
                rx = 0;
                ry = 0;
                mleft = 0;
                mtop = 0;
                break;
            case Stretch.Horizontal:
                w2 = mw;
                rx = 0;
                mleft = 0;
                break;
            case Stretch.Vertical:
                h2 = mh;
                ry = 0;
                mtop = 0;
                break;
            }

            obj.Measure(w2, h2);
            mb = obj.MeasuredBounds;
            double w = Math.Max(mb.Width + rx, 0);
            double h = Math.Max(mb.Height + ry, 0);

            Spot aln = obj.Alignment;
            // Fallback order is the child's Alignment, then the panel's DefaultAlignment, then
            // Center if the result is not a spot.
            if (aln.IsDefault()) aln = panel.DefaultAlignment;
            if (!aln.IsSpot()) aln = Spot.Center;
            Spot aln2 = obj.AlignmentFocus;
            if (aln2.IsDefault()) aln2 = Spot.Center;

            GraphObject aeobj = null;
            Panel p = obj as Panel;
            // If the child is a panel naming an alignment focus element, the focus spot is taken
            // on that descendant rather than on the whole child. A name that finds the child
            // itself is ignored.
            if (p != null && p._AlignmentFocusName != "") {
                aeobj = p.FindElement(p._AlignmentFocusName);
                if (aeobj == p) aeobj = null;
            }

            double ox = mainRect.X - mleft;
            double oy = mainRect.Y - mtop;
            if (aeobj != null) {
                // The child is arranged at 0,0 so that the descendant's ActualBounds hold before
                // they are read.
                obj.Arrange(0, 0, mb.Width, mb.Height);
                Rect b2 = aeobj.ActualBounds;
                // p2 is the focus point in the coordinates of the descendant's containing panel.
                // The loop below applies each panel's Transform until it reaches the child's own
                // coordinates.
                Point p2 = new Point(b2.X + ((aln2.X * b2.Width) - aln2.OffsetX),
                                           b2.Y + ((aln2.Y * b2.Height) - aln2.OffsetY));
                aeobj = aeobj.Panel;  // transform (0,0) from aeobj up through the visual tree
                while (aeobj != obj) {
                    p2 = aeobj.Transform.TransformPoint(p2);
                    aeobj = aeobj.Panel;
                }
                // This moves the child's origin so that p2 falls on the alignment spot of the main
                // area.
                ox += (aln.X * mw) + aln.OffsetX - p2.X;
                oy += (aln.Y * mh) + aln.OffsetY - p2.Y;
            } else {
                // place this object along edges or in center
                ox += (aln.X * mw) + aln.OffsetX - (aln2.X * mb.Width + aln2.OffsetX);
                // Example: main area height 80 with Center alignment (Y 0.5), child height 20 with
                // Center focus gives oy = 40 - 10 = 30, so the child is centered vertically,
                // before mainRect.Y and the margin adjustment are applied.
                oy += (aln.Y * mh) + aln.OffsetY - (aln2.Y * mb.Height + aln2.OffsetY);
            }

            // The first child that counts starts the union; each later one grows it.
            if (first) {
                first = false;
                union = new Rect(ox, oy, w, h);
            } else {
                union = union.UnionNoCheck(ox, oy, w, h);
            }
        }

        // With no counted children the union is the main box. When the panel clips, the union is
        // cut to the main area; otherwise it is widened to include the main box.
        if (first) {
            union = unionNoObjs;
        } else if (clips) {
            union = union.Intersect(mainRect.X, mainRect.Y, mainRect.Width, mainRect.Height);
        } else {
            union = union.UnionNoCheck(unionNoObjs.X, unionNoObjs.Y,
              unionNoObjs.Width, unionNoObjs.Height);
        }

        // if the main element was SHRUNK in order to "fit" items around it, revert the size
        stretch = main.Stretch;
        // Default is resolved to the effective stretch before the cases are checked.
        if (stretch == Stretch.Default) stretch = main.GetEffectiveStretch();
        switch (stretch) {
        // None keeps the union from the first pass. Fill keeps it only when both width and height
        // are infinite; Horizontal and Vertical keep it when their own axis is infinite. Every
        // other case recomputes the union below.
        case Stretch.None: return;
        case Stretch.Fill:
          if (!Util.IsFinite(width) && !Util.IsFinite(height)) return;  // didn't fit, revert
          break;
        case Stretch.Horizontal:
          if (!Util.IsFinite(width)) return;  // didn't fit, revert
          break;
        case Stretch.Vertical:
          if (!Util.IsFinite(height)) return;  // didn't fit, revert
          break;
        }

        // Unlike the first pass, mainRect here starts at the negative margins and includes them in
        // its size.
        mb = main.MeasuredBounds;
        mw = mb.Width; mh = mb.Height;
        mw0 = Math.Max(mw + mx, 0);
        mh0 = Math.Max(mh + my, 0);

        margin = main.Margin;
        mainRect = new Rect(-margin.Left, -margin.Top, mw0, mh0);
        mainRect = _MaybeModifyMainRect(main, mainRect, true);
        mw = mainRect.Width; mh = mainRect.Height;

        // determine union bounds of all of the items
        for (int i = 0; i < count; i++) {
            GraphObject obj = children[i];
            if (obj == main) continue;
            if (!obj.Visible && obj != locelt) continue;

            margin = obj.Margin;
            rx = margin.Right + margin.Left;
            ry = margin.Top + margin.Bottom;

            mb = obj.MeasuredBounds;

            double w = Math.Max(mb.Width + rx, 0);
            double h = Math.Max(mb.Height + ry, 0);

            Spot aln = obj.Alignment;
            if (aln.IsDefault()) aln = panel.DefaultAlignment;
            if (!aln.IsSpot()) aln = Spot.Center;
            Spot aln2 = obj.AlignmentFocus;
            if (aln2.IsDefault()) aln2 = Spot.Center;

            if (first) {
                first = false;
                // This uses the same placement formula as the first pass, but subtracts the full
                // left and top margins and does not add mainRect's origin.
                union = new Rect((aln.X * mw) + aln.OffsetX - ((aln2.X * mb.Width + aln2.OffsetX) + margin.Left),
                                        (aln.Y * mh) + aln.OffsetY - ((aln2.Y * mb.Height + aln2.OffsetY) + margin.Top),
                                        w,
                                        h);
            } else {
                union = union.UnionNoCheck((aln.X * mw) + aln.OffsetX - ((aln2.X * mb.Width + aln2.OffsetX) + margin.Left),
                                                (aln.Y * mh) + aln.OffsetY - ((aln2.Y * mb.Height + aln2.OffsetY) + margin.Top),
                                                w,
                                                h);
            }
        }
        // The same finishing rule as after the first pass applies: the main box alone, clipping to
        // the main area, or including the main box.
        if (first) {
            union = unionNoObjs;
        } else if (clips) {
            union = union.Intersect(mainRect.X, mainRect.Y, mainRect.Width, mainRect.Height);
        } else {
            union = union.UnionNoCheck(unionNoObjs.X, unionNoObjs.Y, unionNoObjs.Width, unionNoObjs.Height);
        }
    }
    
    /// <summary>
    /// Expects union to be the value produced by Measure, since all offsets are taken relative to
    /// its top-left corner.
    /// </summary>
    public override void Arrange(Panel panel, System.Collections.Generic.IList<GraphObject> children, Rect union) {
        int count = children.Count;
        GraphObject main = panel.FindMainElement();

        Rect mb = main.MeasuredBounds;
        double mw = mb.Width; double mh = mb.Height;

        Margin padding = panel.Padding;
        double pleft = padding.Left;
        double ptop = padding.Top;

        // Example: union.X = -10 and padding left 5 give ox = 15, so the main element sits at x
        // 15.
        double ox = pleft - union.X;
        double oy = ptop - union.Y;
        main.Arrange(ox, oy, mw, mh);
        Rect mainRect = new Rect(0, 0, mw, mh);  // the boundaries where child objects can be positioned
        // Here needsArrange is false because the main element was just arranged, so descendant
        // bounds are already current.
        mainRect = _MaybeModifyMainRect(main, mainRect, false);

        for (int i = 0; i < count; i++) {
            GraphObject obj = children[i];
            if (obj == main) continue;
            mb = obj.MeasuredBounds;
            double width = mb.Width; double height = mb.Height;

            Spot aln = obj.Alignment;
            if (aln.IsDefault()) aln = panel.DefaultAlignment;
            if (!aln.IsSpot()) aln = Spot.Center;
            Spot aln2 = obj.AlignmentFocus;
            if (aln2.IsDefault()) aln2 = Spot.Center;

            GraphObject aeobj = null;
            Panel p = obj as Panel;
            if (p != null && p._AlignmentFocusName != "") {
                aeobj = p.FindElement(p._AlignmentFocusName);
                if (aeobj == p) aeobj = null;
            }
            if (aeobj != null) {
                Rect b = aeobj.ActualBounds;
                var p2 = new Point(b.X + ((aln2.X * b.Width) - aln2.OffsetX),
                                          b.Y + ((aln2.Y * b.Height) - aln2.OffsetY));
                aeobj = aeobj.Panel;  // transform (0,0) from aeobj up through the visual tree
                while (aeobj != obj) {
                    p2 = aeobj.Transform.TransformPoint(p2);
                    aeobj = aeobj.Panel;
                }
                // ox and oy are assigned rather than added to, which discards the main element's
                // offset from above.
                ox = (aln.X * mainRect.Width) + aln.OffsetX - p2.X;
                oy = (aln.Y * mainRect.Height) + aln.OffsetY - p2.Y;
            } else {
                // place this object along edges or in center
                ox = (aln.X * mainRect.Width) + aln.OffsetX - (aln2.X * width + aln2.OffsetX);
                oy = (aln.Y * mainRect.Height) + aln.OffsetY - (aln2.Y * height + aln2.OffsetY);
            }
            // This converts to union coordinates; for example, mainRect.X 0 and union.X -10 add
            // 10. The padding is added when the child is arranged.
            ox += mainRect.X - union.X;
            oy += mainRect.Y - union.Y;

            // Invisible children, including an invisible location element, get offsets computed
            // but are never arranged.
            if (obj.Visible) {
                obj.Arrange(pleft + ox, ptop + oy, width, height);
            }
        }
    }

    // The alignmentFocusName attribute in the "main" (Shape or Panel) object may refer to some descendant,
    // preventing a self-reference.  If that is the case, replace "mainRect" with the bounds of the named element.
    // "needsArrange" is true if this is the measure phase, which was given some temporarily large width and height for the main element.
    private Rect _MaybeModifyMainRect(GraphObject main, Rect mainRect, bool needsArrange) {
        // A name that resolves to the main element itself is ignored, so the rectangle passed in
        // is returned unchanged.
        GraphObject aeobj = null;
        Panel p = main as Panel;
        if (p != null && p._AlignmentFocusName != "") {
            aeobj = p.FindElement(p._AlignmentFocusName);
            if (aeobj == main) aeobj = null;
        }
        // maybe calculate mainRect from position of aeobj
        if (aeobj != null) {
            // During measure the main element is arranged at its measured size so that the
            // descendant's ActualBounds are valid.
            if (needsArrange) main.Arrange(0, 0, mainRect.Width, mainRect.Height);
            mainRect = aeobj.ActualBounds;
            aeobj = aeobj.Panel;  // transform bounds from aeobj up through the visual tree
            // Each containing panel's Transform maps the rectangle up one level until it is in the
            // main element's coordinates.
            while (aeobj != main) {
                mainRect = aeobj.Transform.TransformRect(mainRect);
                aeobj = aeobj.Panel;
            }
        }
        return mainRect;
    }

    /// <summary>
    /// Lazy&lt;T&gt; built from a factory alone is thread-safe by default, so the instance is
    /// created only once.
    /// </summary>
    private static readonly Lazy<PanelLayoutSpot> _Lazy = new Lazy<PanelLayoutSpot>(() => {
        return new PanelLayoutSpot();
    });
}
