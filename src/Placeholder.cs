using Northwoods.Go.Models;
using System;
using System.Collections.Generic;

namespace Northwoods.Go
{
  /// <summary>
  /// A Placeholder acts as a stand-in for the member parts of a Group or for the adorned element of an Adornment.
  /// </summary>
  /// <remarks>
  /// Inside a <see cref="Group"/>, a Placeholder takes on the size of the union of the actual bounds
  /// of the visible <see cref="Group.MemberParts"/>, enlarged by the <see cref="Padding"/>.
  /// When the computed bounds change, the group's <see cref="Part.Location"/> is adjusted so that
  /// its <see cref="Part.LocationSpot"/> stays at the matching spot of the computed bounds.
  /// 
  /// Inside an <see cref="Adornment"/>, a Placeholder takes on the size of the adorned element,
  /// enlarged by the <see cref="Padding"/>, and the Adornment is positioned and rotated to match that element.
  /// 
  /// A Placeholder only contains points when it has a <see cref="GraphObject.Background"/>.
  /// </remarks>
  /// @category Panel
  public class Placeholder : GraphObject
  {
    private Margin _Padding = Margin.ZeroMargin;

    // some temporary state used for computing the bounds of the placeholder
    private Rect _SavedBounds = new Rect(double.NaN, double.NaN, double.NaN, double.NaN);

    public Placeholder() : base() { }

    private protected override bool ContainsProtected(Point p)
    {
      // A Placeholder with no Background is never hit by point tests, so the clicks go to the
      // members or the adorned element underneath.
      if (this.Background == null)
        return false;
      var b = NaturalBounds;
      return Rect.Contains(0, 0, b.Width, b.Height, p.X, p.Y);
    }

    private protected override void MeasureProtected( double width,  double height, double minw = 0, double minh = 0)
    {
      var part = this.Part;
      if (part == null || !((part as Group) != null || (part as Adornment) != null))
      {
        // This is only logged and measuring goes on; outside a Group, the Adornment branch below
        // runs and expects the part to be an Adornment.
        Trace.Error("Placeholder is not inside a Group or Adornment.");
      } 

      if (part is Group)
      {
        var grp = part as Group;
        var bnds = this.ComputeBorder();
        this._SavedBounds = bnds;
        var minsize = this.MinSize;
        // MinSize can make the placeholder bigger than its members, but never smaller.
        var wid = Util.IsFinite(minsize.Width) ? Math.Max(minsize.Width, bnds.Width) : bnds.Width;
        var hei = Util.IsFinite(minsize.Height) ? Math.Max(minsize.Height, bnds.Height) : bnds.Height;
        this._NaturalBounds.Width = wid;
        this._NaturalBounds.Height = hei;
        this._MeasureRect(0, 0, this._NaturalBounds.Width, this._NaturalBounds.Height);

        // check whether any member part is visible
        var anyvisible = false;
        foreach (var item in grp.MemberParts)
        {
          if (item.IsVisible())
          {
            anyvisible = true;
            break;
          }
        }

        // If the group's size changed, need to adjust its position to respect the alignment spot and focus
        var diag = part.Diagram;
        // The location is left alone while the group's position is animating, so the two do not
        // fight. It is also left alone when no member is visible or the border has a NaN corner.
        if (anyvisible && diag != null && !diag.AnimationManager.IsAnimatingPosition(part) && !double.IsNaN(bnds.X) && !double.IsNaN(bnds.Y))
        {
          // Keeps the group's LocationSpot on the same spot of the new member border. For example,
          // with LocationSpot TopLeft and a border at (10,20), the Location becomes (10,20).
          var pt = Point.SetSpot(bnds, grp.LocationSpot);
          if (pt != grp.Location)
            grp.Location = pt;
        }
      }
      else
      {
        var adorn = part as Adornment;
        var padd = this._Padding;
        double padw = padd.Left + padd.Right;
        double padh = padd.Top + padd.Bottom;

        // match the adorned element's angle, size and, unless this is a link adornment, its location
        var em = adorn.AdornedElement;
        var emang = em.GetDocumentAngle();
        adorn.Angle = emang;
        double bworAdorned = 0;
        var shape = em as Shape;
        if (shape != null)
        {
          bworAdorned = shape.StrokeWidth;
        }

        var emscale = em.GetDocumentScale();
        var ebnds = em.NaturalBounds;
        // The stroke width is added because a Shape's stroke reaches beyond its NaturalBounds. For
        // example, a 100x50 shape with a stroke of 2 at scale 1 gives 102x52.
        double adornwidth = (ebnds.Width + bworAdorned) * emscale;
        double adornheight = (ebnds.Height + bworAdorned) * emscale;
        // Link adornments are positioned by the link's own panel layout, so only other adornments
        // take the element's location.
        if ((adorn.Type != Northwoods.Go.PanelLayouts.PanelLayoutLink.Instance))
        {
          // Selection adornments are always anchored at the element's top-left, whatever
          // LocationSpot they have.
          var locspot = (adorn.Category == "Selection" ?
            Northwoods.Go.Spot.TopLeft :
            adorn.LocationSpot);
          adorn.Location = em.GetDocumentPoint(locspot);
        }

        if (!double.IsNaN(adornwidth) && !double.IsNaN(adornheight))
        {
          this._NaturalBounds = new Rect(this._NaturalBounds.X, this._NaturalBounds.Y, adornwidth + padw, adornheight + padh);
          // The measured rect starts at minus the padding, so the padding surrounds the adorned
          // element instead of pushing it down and to the right.
          this._MeasureRect(-padd.Left, -padd.Top, this._NaturalBounds.Width, this._NaturalBounds.Height);
        }
        else
        {
          // When scaled bounds come out NaN, the size is taken from the element's four
          // document-space corners instead, which also holds when the element is rotated.
          var adorned = adorn.AdornedElement;
          var p1 = adorned.GetDocumentPoint(Northwoods.Go.Spot.TopLeft);
          var b1 = new Rect(p1.X, p1.Y, 0, 0);
          b1 = b1.Union(adorned.GetDocumentPoint(Northwoods.Go.Spot.BottomRight));
          b1 = b1.Union(adorned.GetDocumentPoint(Northwoods.Go.Spot.TopRight));
          b1 = b1.Union(adorned.GetDocumentPoint(Northwoods.Go.Spot.BottomLeft));
          this._NaturalBounds.Width = b1.Width + padw;
          this._NaturalBounds.Height = b1.Height + padh;
          this._MeasureRect(-padd.Left, -padd.Top, this._NaturalBounds.Width, this._NaturalBounds.Height);
        }
      }
    }

    private protected override void ArrangeProtected(double fx, double fy, double fw, double fh)
    {
      this.ActualBounds = new Rect(fx, fy, fw, fh);
    }

    /// <summary>
    /// This computes the border of member parts of a Group.
    /// </summary>
    /// <remarks>
    /// This takes into consideration whether the group is <see cref="Group.IsSubGraphExpanded"/>.
    /// </remarks>
    [Undocumented]
    protected Rect ComputeBorder()
    {
      var part = this.Part;
      var group = part as Group;
      if (group != null)
      {
        // while the DraggingTool is running, let it compute the border so that
        // the group does not shrink when member parts are being dragged
        var diagram = part.Diagram;
        // While dragging, the group's border comes from the DraggingTool, starting from the saved
        // bounds, so the group does not shrink under members being moved out of it.
        if (diagram != null && !part.Layer.IsTemporary && group.ComputesBoundsAfterDrag && this._SavedBounds.IsReal())
        {
          var draggingTool = diagram.ToolManager.FindTool("Dragging") as Northwoods.Go.Tools.DraggingTool;
          if (draggingTool != null && draggingTool == diagram.CurrentTool)
          {
            var nb = draggingTool.ComputeBorder(group, this._SavedBounds);
            if (nb != null)
              return nb.Value;
          }
        }
      }

      var memberbounds = this.ComputeMemberBounds();
      var padding = _Padding;
      Rect bnds;
      // A collapsed group's border shrinks to a zero-size point, placed at the member bounds'
      // top-left minus the padding.
      if (group != null && !group.IsSubGraphExpanded)
      {
        bnds = new Rect(memberbounds.X - padding.Left, memberbounds.Y - padding.Top, 0, 0);
      }
      else
      {
        // Width and height are clamped at 0 so that negative padding cannot produce a
        // negative-size border.
        bnds = new Rect(memberbounds.X - padding.Left, memberbounds.Y - padding.Top,
          Math.Max(memberbounds.Width + padding.Left + padding.Right, 0),
          Math.Max(memberbounds.Height + padding.Top + padding.Bottom, 0));
      }
      if (group != null && group.ComputesBoundsIncludingLocation)
      {
        // Makes the border reach the group's location even when the members lie elsewhere.
        if (part.Location.IsReal()) bnds = bnds.Union(part.Location);
      }
      return bnds;
    }

    /// <summary>
    /// This computes the union of the actual bounds of the parts that are visible.
    /// </summary>
    [Undocumented]
    protected Rect ComputeMemberBounds()
    {
      if (!(this.Part is Group))
        return new Rect(0, 0, 0, 0);
      var grp = this.Part as Group;
      // Starts from extreme values so the first visible member sets all four edges.
      double minx = double.MaxValue;
      double miny = double.MaxValue;
      double maxx = double.MinValue;
      double maxy = double.MinValue;
      foreach (Part mem in grp.MemberParts)
      {
        if (mem.IsVisible())
        {
          var link = mem as Link;
          if (link != null && !grp.ComputesBoundsIncludingLinks) continue;
          // A link to or from the group itself, or one that still needs measuring, would feed
          // stale or circular bounds into the border, so it is skipped.
          if (link != null && (link.InvalidMeasure || link.FromNode == grp || link.ToNode == grp)) continue;
          var b = mem.ActualBounds;
          if (b.Left < minx) minx = b.Left;
          if (b.Top < miny) miny = b.Top;
          if (b.Right > maxx) maxx = b.Right;
          if (b.Bottom > maxy) maxy = b.Bottom;
        }
      }
      Rect rect;
      // With no member counted, the result is a zero-size rect at the group's Location, so the
      // group stays put instead of jumping to infinite coordinates.
      if (minx == double.MaxValue || miny == double.MaxValue) // no members
      {
        var p = grp.Location;
        rect = new Rect(p.X, p.Y, 0, 0);
      }
      else
      {
        rect = new Rect(minx, miny, maxx - minx, maxy - miny);
      }
      return rect;
    }

    /// <summary>
    /// Gets or sets the additional area for placing members of a group.
    /// The default value is <see cref="Margin.ZeroMargin"/>.
    /// </summary>
    /// <returns>A <see cref="Margin"/> specifying the additional space.</returns>
    /// <remarks>
    /// Increasing any of the <see cref="Margin"/> properties will enlarge the size of the groups.
    /// </remarks>
    public Margin Padding
    {
      get
      {
        return this._Padding;
      }
      set
      {
        var old = this._Padding;
        if (old != value)
        {
          this._Padding = value;
          this.RaiseChanged("Padding", old, value);
          // New padding changes the border size, so the placeholder must be measured again; for
          // groups that also moves the location.
          this.InvalidateMeasure(false);
        }
      }
    }

    [Undocumented]
    public new Placeholder Bind(params Binding[] bindings)
    {
      return base.Bind<Placeholder>(bindings);
    }
    [Undocumented]
    public new Placeholder Bind(IEnumerable<Binding> bindings)
    {
      return base.Bind<Placeholder>(bindings);
    }
    [Undocumented]
    public new Placeholder Bind(string prop, TargetConversion conv = default, BackConversion backconv = default)
    {
      return base.Bind<Placeholder>(prop, prop, conv, backconv);
    }
    [Undocumented]
    public new Placeholder Bind(string prop, TargetConversion conv, SimpleConversion backconv)
    {
      return base.Bind<Placeholder>(prop, prop, conv, backconv);
    }
    [Undocumented]
    public new Placeholder Bind(string prop, SimpleConversion conv, BackConversion backconv = default)
    {
      return base.Bind<Placeholder>(prop, prop, conv, backconv);
    }
    [Undocumented]
    public new Placeholder Bind(string prop, SimpleConversion conv, SimpleConversion backconv)
    {
      return base.Bind<Placeholder>(prop, prop, conv, backconv);
    }
    [Undocumented]
    public new Placeholder Bind(string targetprop, string sourceprop, TargetConversion conv = default, BackConversion backconv = default)
    {
      return base.Bind<Placeholder>(targetprop, sourceprop, conv, backconv);
    }
    [Undocumented]
    public new Placeholder Bind(string targetprop, string sourceprop, TargetConversion conv, SimpleConversion backconv)
    {
      return base.Bind<Placeholder>(targetprop, sourceprop, conv, backconv);
    }
    [Undocumented]
    public new Placeholder Bind(string targetprop, string sourceprop, SimpleConversion conv, BackConversion backconv = default)
    {
      return base.Bind<Placeholder>(targetprop, sourceprop, conv, backconv);
    }
    [Undocumented]
    public new Placeholder Bind(string targetprop, string sourceprop, SimpleConversion conv, SimpleConversion backconv)
    {
      return base.Bind<Placeholder>(targetprop, sourceprop, conv, backconv);
    }
    [Undocumented]
    public new Placeholder Set(string propertyname, object value)
    {
      return base.Set<Placeholder>(propertyname, value);
    }
    [Undocumented]
    public new Placeholder Set(Placeholder obj)
    {
      return base.Set<Placeholder>(obj);
    }
    [Undocumented]
    public new Placeholder Set(object props)
    {
      return base.Set<Placeholder>(props);
    }
    [Undocumented]
    public new Placeholder Apply(Action<Placeholder> func)
    {
      return base.Apply<Placeholder>(func);
    }
    [Undocumented]
    public new Placeholder Trigger(params AnimationTrigger[] triggers)
    {
      return base.Trigger<Placeholder>(triggers);
    }
    [Undocumented]
    public new Placeholder Trigger(IEnumerable<AnimationTrigger> triggers)
    {
      return base.Trigger<Placeholder>(triggers);
    }
    [Undocumented]
    public new Placeholder Trigger(string propertyName, (int? duration, Action<Animation>, EasingFunction)? animationSettings = default, StartCondition? startCondition = default)
    {
      return base.Trigger<Placeholder>(propertyName, animationSettings, startCondition);
    }
  }
}
