using Northwoods.Go.WinForms;
using SkiaSharp;

namespace Northwoods.Go
{
    /// <summary>
    /// A Diagram holds parts in layers and shows them in the viewport of a control.
    /// </summary>
    public partial class Diagram
    {
        #region fields
        private readonly List<Layer> _Layers = new List<Layer>();
        private readonly List<Part> _Selection = new List<Part>();
        internal IDrawingContext _Ctx;
        internal Point _Position = new Point(0, 0);
        internal Point _SavedPosition = new Point(0, 0);
        internal ScrollMode _ScrollMode = ScrollMode.Document;
        internal bool _HasHScroll;
        internal bool _HasVScroll;
        internal bool _InvalidScrollBars;
        internal bool _IsRTL;
        internal bool _UpdateQueued;
        internal double _PixelRatio = 1;
        internal double _ScrollLeft;
        internal double _ScrollTop;
        internal int _Uid;
        internal object _Canvas;
        internal static Dictionary<int, Diagram> _AllDiagrams = new Dictionary<int, Diagram>();
        // the overviews that show this diagram; they redraw when it redraws
        internal readonly List<Overview> _Overviews = new List<Overview>();
        private static int _NextUid;
        private double _Scale = 1;
        private double _Opacity = 1;
        private Rect _DocumentBounds = new Rect(0, 0, 0, 0);
        // the document bounds reach this far beyond the parts
        private const double DocumentPadding = 5;
        // the viewport in control pixels, without the visible scroll bars
        private double _ViewWidth;
        private double _ViewHeight;
        private bool _InDoUpdate;
        private bool _UpdateAgain;
        private bool _ResizeNeeded;
        private double _SavedPixelRatio;
        private System.Windows.Forms.Timer _FrameTimer;
        private readonly List<Action> _FrameActions = new List<Action>();
        private bool _HasHorizontalScrollbar = true;
        private bool _HasVerticalScrollbar = true;
        private bool _AllowHorizontalScroll = true;
        private bool _AllowVerticalScroll = true;
        #endregion

        /// <summary>Creates an empty diagram with its standard layers.</summary>
        public Diagram()
        {
            foreach (var name in new[] { "Background", "", "Foreground" }) AddLayer(new Layer(name));
            foreach (var name in new[] { "Adornment", "Tool" }) AddLayer(new Layer(name) { IsTemporary = true });
            InitAnimationManager();
        }

        #region static settings
        /// <summary>Gets or sets the resources that pictures and fonts are looked up in first.</summary>
        public static ResourceManager ResourceManager { get; set; }
        /// <summary>Gets or sets whether extra checks report problems through Trace.</summary>
        public static bool Debug { get; set; }
        #endregion

        #region flags
        /// <summary>Gets or sets whether the user may interact with the diagram.</summary>
        public bool IsEnabled { get; set; } = true;
        /// <summary>Gets or sets whether the user may move, delete or edit parts.</summary>
        public bool IsReadOnly { get; set; }
        /// <summary>Gets or sets whether groups in this diagram may be ungrouped.</summary>
        public bool AllowUngroup { get; set; } = true;
        /// <summary>Gets or sets whether the initial layout has been performed.</summary>
        public bool IsInitialLayoutCompleted { get; internal set; }
        /// <summary>Gets or sets whether changes are kept from the undo manager.</summary>
        public bool SkipsUndoManager { get; set; }
        /// <summary>Gets or sets whether two-way bindings skip updating the model data.</summary>
        public bool SkipsModelSourceBindings { get; set; }
        /// <summary>Gets the undo manager; this diagram records no undo history.</summary>
        public UndoManager UndoManager { get; } = new UndoManager();
        /// <summary>Gets or sets whether the automatic scaling fits the document into the viewport.</summary>
        public AutoScale AutoScale { get; set; } = AutoScale.None;

        /// <summary>Gets or sets whether a horizontal scroll bar is shown when the document is wider than the view.</summary>
        public bool HasHorizontalScrollbar { get => _HasHorizontalScrollbar; set { if (_HasHorizontalScrollbar != value) { _HasHorizontalScrollbar = value; InvalidateScrollBars(); } } }
        /// <summary>Gets or sets whether a vertical scroll bar is shown when the document is taller than the view.</summary>
        public bool HasVerticalScrollbar { get => _HasVerticalScrollbar; set { if (_HasVerticalScrollbar != value) { _HasVerticalScrollbar = value; InvalidateScrollBars(); } } }
        /// <summary>Gets or sets whether the user may scroll horizontally.</summary>
        public bool AllowHorizontalScroll { get => _AllowHorizontalScroll; set { if (_AllowHorizontalScroll != value) { _AllowHorizontalScroll = value; InvalidateScrollBars(); } } }
        /// <summary>Gets or sets whether the user may scroll vertically.</summary>
        public bool AllowVerticalScroll { get => _AllowVerticalScroll; set { if (_AllowVerticalScroll != value) { _AllowVerticalScroll = value; InvalidateScrollBars(); } } }

        private void InvalidateScrollBars()
        {
            _InvalidScrollBars = true;
            RequestUpdate();
        }
        #endregion

        #region layers and parts
        /// <summary>Every part in every layer.</summary>
        public IEnumerable<Part> Parts => _Layers.SelectMany(l => l._Parts);
        /// <summary>Every node in every layer.</summary>
        public IEnumerable<Node> Nodes => Parts.OfType<Node>();
        /// <summary>Every link in every layer.</summary>
        public IEnumerable<Link> Links => Parts.OfType<Link>();

        private void AddLayer(Layer layer)
        {
            layer.Diagram = this;
            _Layers.Add(layer);
        }

        /// <summary>The layer of the given name, or null.</summary>
        internal Layer FindLayer(string name)
        {
            foreach (var l in _Layers) if (l.Name == name) return l;
            return null;
        }

        /// <summary>Adds the part to its layer (Part.LayerName) of this diagram.</summary>
        public void Add(Part part)
        {
            if (part == null) return;
            var layer = FindLayer(part.LayerName) ?? FindLayer("");
            if (part.Layer == layer) return;
            if (part.Layer != null)
            {
                if (part.Layer.Diagram != this) part.Layer.Diagram.Remove(part);
                else part.Layer._Parts.Remove(part);
            }
            layer._Parts.Add(part);
            part.Layer = layer;
            _RememberPictures(part, true);
            part.InvalidateMeasure(false);
            if (!layer.IsTemporary && !(part is Link) && !part.Location.IsReal()) Layout.InvalidateLayout();
            if (part.IsSelected) SetSelected(part, true);
            part.UpdateAdornments();
            RequestUpdate();
        }

        /// <summary>Removes the part from this diagram, with a node's connected links and a group's members.</summary>
        public void Remove(Part part)
        {
            if (part == null || part.Layer == null || part.Layer.Diagram != this) return;
            part.DeleteCascade();
            if (part is Node node)
            {
                foreach (var link in node.LinksConnected.ToList()) Remove(link);
            }
            if (part.Layer == null) return;  // removed while cascading
            part.ClearAdornments();
            _Selection.Remove(part);
            _RememberPictures(part, false);
            part.Layer._Parts.Remove(part);
            part.Layer = null;
            RequestUpdate();
        }
        #endregion

        #region selection
        /// <summary>The selected parts.</summary>
        public IReadOnlyCollection<Part> Selection => _Selection;

        // called by Part.IsSelected
        internal void SetSelected(Part part, bool selected)
        {
            if (selected) { if (!_Selection.Contains(part)) _Selection.Add(part); }
            else _Selection.Remove(part);
        }

        /// <summary>Makes the part the only selected part.</summary>
        public void Select(Part part)
        {
            if (part == null || part.Diagram != this || !part.Selectable) return;
            if (part.IsSelected && _Selection.Count == 1) return;
            RaiseDiagramEvent(DiagramEventName.ChangingSelection, Selection);
            foreach (var p in _Selection.ToArray()) if (p != part) p.IsSelected = false;
            part.IsSelected = true;
            RaiseDiagramEvent(DiagramEventName.ChangedSelection, Selection);
        }

        /// <summary>Deselects every part.</summary>
        public void ClearSelection()
        {
            if (_Selection.Count == 0) return;
            RaiseDiagramEvent(DiagramEventName.ChangingSelection, Selection);
            foreach (var p in _Selection.ToArray()) p.IsSelected = false;
            RaiseDiagramEvent(DiagramEventName.ChangedSelection, Selection);
        }
        #endregion

        #region finding
        /// <summary>The frontmost element at a document point, as navig maps it and pred accepts.</summary>
        public GraphObject FindObjectAt(Point p, Func<GraphObject, GraphObject> navig = null, Func<GraphObject, bool> pred = null)
        {
            bool Accept(GraphObject g)
            {
                var m = navig != null ? navig(g) : g;
                return m != null && (pred == null || pred(m));
            }
            for (int i = _Layers.Count - 1; i >= 0; i--)
            {
                var parts = _Layers[i]._Parts;
                for (int j = parts.Count - 1; j >= 0; j--)
                {
                    var part = parts[j];
                    if (!part.IsVisible()) continue;
                    var obj = part.FindObjectAtPoint(p, Accept);
                    if (obj != null) return navig != null ? navig(obj) : obj;
                }
            }
            return null;
        }

        /// <summary>The frontmost part at a document point; only a selectable one when selectable is true.</summary>
        public Part FindPartAt(Point p, bool selectable = false)
        {
            return FindObjectAt(p, g => g.Part, g => !selectable || (g is Part part && part.Selectable && !part.Layer.IsTemporary)) as Part;
        }
        #endregion

        #region viewport
        /// <summary>Gets or sets the document point at the top-left corner of the viewport.</summary>
        public Point Position
        {
            get => _Position;
            set
            {
                var p = ClampPosition(value);
                if (p == _Position) return;
                var old = ViewportBounds;
                _Position = p;
                ViewportChanged(old);
            }
        }

        /// <summary>Gets or sets the zoom: document units to view units.</summary>
        public double Scale
        {
            get => _Scale;
            set
            {
                var s = Math.Min(100, Math.Max(0.0001, value));
                if (s == _Scale || double.IsNaN(s)) return;
                var old = ViewportBounds;
                _Scale = s;
                _Position = ClampPosition(_Position);
                ViewportChanged(old);
            }
        }

        /// <summary>Gets or sets the opacity with which the parts are drawn.</summary>
        public double Opacity
        {
            get => _Opacity;
            set
            {
                var o = Math.Min(1, Math.Max(0, value));
                if (o == _Opacity) return;
                _Opacity = o;
                InvalidateDraw();
            }
        }

        /// <summary>Gets or sets whether the viewport is kept within the document bounds.</summary>
        public ScrollMode ScrollMode
        {
            get => _ScrollMode;
            set
            {
                if (_ScrollMode == value) return;
                _ScrollMode = value;
                Position = _Position;
                InvalidateScrollBars();
            }
        }

        /// <summary>The visible area in document coordinates.</summary>
        public Rect ViewportBounds
        {
            get
            {
                var s = _Scale * _PixelRatio;
                return new Rect(_Position.X, _Position.Y, _ViewWidth / s, _ViewHeight / s);
            }
        }

        /// <summary>The area covered by the visible parts, plus padding.</summary>
        public Rect DocumentBounds => _DocumentBounds;

        private void ViewportChanged(Rect old)
        {
            InvalidateScrollBars();
            RaiseDiagramEvent(DiagramEventName.ViewportBoundsChanged, null, old);
        }

        // In ScrollMode.Document the viewport stays within the document; a smaller document stays in view.
        private Point ClampPosition(Point p)
        {
            if (_ScrollMode == ScrollMode.Infinite || _ViewWidth <= 0 || _ViewHeight <= 0 || !_DocumentBounds.IsReal()) return p;
            var vb = ViewportBounds;
            var db = _DocumentBounds;
            double Clamp(double v, double a, double b) => Math.Min(Math.Max(v, Math.Min(a, b)), Math.Max(a, b));
            return new Point(Clamp(p.X, db.X, db.Right - vb.Width), Clamp(p.Y, db.Y, db.Bottom - vb.Height));
        }

        /// <summary>Converts a document point to view coordinates.</summary>
        public Point TransformDocToView(Point p)
        {
            return new Point((p.X - _Position.X) * _Scale, (p.Y - _Position.Y) * _Scale);
        }

        /// <summary>Converts a point in control pixels, such as the mouse's, to document coordinates.</summary>
        internal Point TransformMousePoint(Point p)
        {
            var s = _Scale * _PixelRatio;
            return new Point(p.X / s + _Position.X, p.Y / s + _Position.Y);
        }

        /// <summary>Marks the document bounds for recomputing at the next update.</summary>
        public void InvalidateDocumentBounds()
        {
            RequestUpdate();
        }

        // the bounds that the viewport scrolls over; an overview uses its observed diagram's
        internal virtual Rect ComputeDocumentBounds()
        {
            return VisibleBounds(_Layers.Where(l => !l.IsTemporary).SelectMany(l => l._Parts)).Inflate(DocumentPadding, DocumentPadding);
        }

        // the union of the visible parts' bounds; an empty rectangle at the origin when there are none
        private static Rect VisibleBounds(IEnumerable<Part> parts)
        {
            var r = new Rect(double.NaN, double.NaN, double.NaN, double.NaN);
            foreach (var part in parts) if (part.IsVisible()) r = r.Union(part.ActualBounds);
            return r.IsReal() ? r : new Rect(0, 0, 0, 0);
        }

        internal void UpdateDocumentBounds()
        {
            var r = ComputeDocumentBounds();
            if (r == _DocumentBounds) return;
            var old = _DocumentBounds;
            _DocumentBounds = r;
            _InvalidScrollBars = true;
            RaiseDiagramEvent(DiagramEventName.DocumentBoundsChanged, null, old);
            Position = _Position;
        }

        // fits the document into the viewport when AutoScale asks for it
        private void ApplyAutoScale()
        {
            var db = _DocumentBounds;
            if (AutoScale == AutoScale.None || _ViewWidth <= 0 || _ViewHeight <= 0 || db.Width <= 0 || db.Height <= 0) return;
            var sx = _ViewWidth / _PixelRatio / db.Width;
            var sy = _ViewHeight / _PixelRatio / db.Height;
            Scale = AutoScale == AutoScale.Uniform ? Math.Min(sx, sy) : Math.Max(sx, sy);
            var vb = ViewportBounds;
            var mode = _ScrollMode;
            _ScrollMode = ScrollMode.Infinite;
            Position = new Point(db.Center.X - vb.Width / 2, db.Center.Y - vb.Height / 2);
            _ScrollMode = mode;
        }

        internal void EnableTempPixelRatio()
        {
            if (_SavedPixelRatio != 0) return;
            if (!(GetRenderingHint("temporaryPixelRatio") is IConvertible hint)) return;
            var r = Convert.ToDouble(hint, System.Globalization.CultureInfo.InvariantCulture);
            if (!(r > 0) || r == _PixelRatio) return;
            _SavedPixelRatio = _PixelRatio;
            _PixelRatio = r;
            ResizeLater();
        }

        internal void DisableTempPixelRatio(bool immediate)
        {
            if (_SavedPixelRatio == 0) return;
            _PixelRatio = _SavedPixelRatio;
            _SavedPixelRatio = 0;
            ResizeLater();
            if (immediate) Immediate();
        }
        #endregion

        #region control
        internal Control Control { get; private set; }

        internal void WinFormsSetup(Control control)
        {
            Control = control;
            _Canvas = control;
            _Uid = ++_NextUid;
            _AllDiagrams[_Uid] = this;
            // an update asked for before the handle existed, or queued on a handle that was
            // recreated since, is queued again on the new handle
            control.HandleCreated += (sender, e) =>
            {
                if (!_UpdateQueued) return;
                _UpdateQueued = false;
                RequestUpdate();
            };
            control.GotFocus += (sender, e) => RaiseDiagramEvent(DiagramEventName.GainedFocus);
            control.LostFocus += (sender, e) => RaiseDiagramEvent(DiagramEventName.LostFocus);
        }

        internal void SetContext(IDrawingContext context)
        {
            _Ctx = context;
            ImmediateResize();
            RequestUpdate();
        }

        internal void Cleanup()
        {
            _FrameTimer?.Stop();
            _FrameTimer?.Dispose();
            _FrameTimer = null;
            _FrameActions.Clear();
            _AllDiagrams.Remove(_Uid);
            Control = null;
            _Canvas = null;
            _Ctx = null;
        }

        /// <summary>Gives the keyboard focus to the diagram's control.</summary>
        public void Focus()
        {
            DoFocus();
        }

        internal void DoFocus()
        {
            Control?.Focus();
        }

        internal void HandleScroll(object sender, ScrollEventArgs e)
        {
            var s = _Scale;
            var pos = _Position;
            if (sender is System.Windows.Forms.HScrollBar)
            {
                var dx = e.NewValue - _ScrollLeft;
                _ScrollLeft = e.NewValue;
                Position = new Point(pos.X + dx / s, pos.Y);
            }
            else
            {
                var dy = e.NewValue - _ScrollTop;
                _ScrollTop = e.NewValue;
                Position = new Point(pos.X, pos.Y + dy / s);
            }
        }

        private void UpdateControlScrollBars()
        {
            if (Control is DiagramControl dc) dc.UpdateScrollBars();
            else if (Control is DiagramControlGdiPlus gc) gc.UpdateScrollBars();
        }

        // sets the viewport size from the control's client size less its visible scroll bars
        private bool MeasureViewport()
        {
            if (Control == null) return false;
            var cs = Control.ClientSize;
            double w = Math.Max(0, cs.Width - (_HasVScroll ? System.Windows.Forms.SystemInformation.VerticalScrollBarWidth : 0));
            double h = Math.Max(0, cs.Height - (_HasHScroll ? System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight : 0));
            if (w == _ViewWidth && h == _ViewHeight) return false;
            var old = ViewportBounds;
            _ViewWidth = w;
            _ViewHeight = h;
            _Position = ClampPosition(_Position);
            ViewportChanged(old);
            return true;
        }

        internal void ImmediateResize()
        {
            _ResizeNeeded = false;
            if (Control == null) return;
            var cs = Control.ClientSize;
            if (_Ctx != null && cs.Width > 0 && cs.Height > 0)
            {
                if (_Ctx.Resize(cs.Width, cs.Height, cs.Width / _PixelRatio, cs.Height / _PixelRatio)) InvalidateDraw();
            }
            if (MeasureViewport()) LayoutControlScrollBars();
            RequestUpdate();
        }

        private void LayoutControlScrollBars()
        {
            if (Control is DiagramControl dc) dc.LayoutScrollBars(false);
            else if (Control is DiagramControlGdiPlus gc) gc.LayoutScrollBars(false);
        }

        internal void ResizeLater()
        {
            _ResizeNeeded = true;
            RequestUpdate();
        }

        internal void MaybeResize()
        {
            if (_ResizeNeeded) ImmediateResize();
        }
        #endregion

        #region update loop
        /// <summary>Asks for an update (validate, lay out, redraw) on the control's message loop.</summary>
        public void RequestUpdate(bool alwaysQueueUpdate = false)
        {
            if (_InDoUpdate)
            {
                // the running update serves ordinary requests on its thread; an insistent one, or one
                // from another thread, gets another update after it
                if (alwaysQueueUpdate || (Control != null && Control.InvokeRequired)) _UpdateAgain = true;
                return;
            }
            if (_UpdateQueued && !alwaysQueueUpdate) return;
            _UpdateQueued = true;
            var c = Control;
            if (c != null && c.IsHandleCreated && !c.IsDisposed)
            {
                c.BeginInvoke(() => DoUpdate(false));
            }
        }

        internal void InvalidateDraw()
        {
            RequestUpdate();
        }

        /// <summary>Calls the action at the next frame, about 16 ms later, or at once when there is no control.</summary>
        internal void RequestFrame(Action action)
        {
            if (Control == null || Control.IsDisposed)
            {
                action();
                return;
            }
            _FrameActions.Add(action);
            if (_FrameTimer == null)
            {
                _FrameTimer = new System.Windows.Forms.Timer { Interval = 16 };
                _FrameTimer.Tick += (sender, e) =>
                {
                    _FrameTimer.Stop();
                    var actions = _FrameActions.ToArray();
                    _FrameActions.Clear();
                    foreach (var a in actions) a();
                };
            }
            _FrameTimer.Start();
        }

        internal void Immediate()
        {
            DoUpdate(true);
        }

        /// <summary>
        /// Validates the parts, performs invalid layouts, updates the document bounds and scroll bars
        /// and redraws; a queued update (force false) does nothing once another update has run.
        /// </summary>
        internal void DoUpdate(bool force)
        {
            if (!force && !_UpdateQueued) return;
            if (_InDoUpdate) return;
            _InDoUpdate = true;
            try
            {
                MaybeResize();
                _InvalidatePictures();
                ValidateParts();
                if (!IsInitialLayoutCompleted) _SavedPosition = _Position;
                LayoutDiagram(true);
                ValidateParts();
                UpdateDocumentBounds();
                ApplyAutoScale();
                if (Control != null)
                {
                    UpdateControlScrollBars();
                    // a bar that appeared or disappeared changes the viewport
                    if (MeasureViewport()) UpdateControlScrollBars();
                }
                _AnimationManager.BeginAnimation();
                Redraw();
            }
            finally
            {
                _InDoUpdate = false;
                _UpdateQueued = false;
                if (_UpdateAgain)
                {
                    _UpdateAgain = false;
                    RequestUpdate();
                }
            }
        }

        /// <summary>Measures and arranges the invalid parts: nodes, then groups deepest first, then links, then adornments.</summary>
        internal void ValidateParts()
        {
            ValidateLinkBundles();
            var groups = new List<Group>();
            var links = new List<Part>();
            foreach (var layer in _Layers)
            {
                if (layer.IsTemporary) continue;
                foreach (var part in layer._Parts.ToArray())
                {
                    if (!part.IsVisible()) continue;
                    if (part is Group g) groups.Add(g);
                    else if (part.IsLinkLike()) links.Add(part);
                    else if (part.IsReadyToMeasureArrange()) part.EnsureBounds();
                }
            }
            foreach (var g in groups.OrderByDescending(Depth)) g.EnsureBounds();
            foreach (var l in links) if (l.IsReadyToMeasureArrange()) l.EnsureBounds();
            // adornments last: they follow the bounds of the parts they adorn
            foreach (var layer in _Layers)
            {
                if (!layer.IsTemporary) continue;
                foreach (var part in layer._Parts.ToArray()) if (part.IsVisible()) part.EnsureBounds();
            }
        }
        #endregion

        #region drawing
        /// <summary>Draws the diagram into its context now and repaints the control.</summary>
        public void Redraw()
        {
            var c = Control;
            if (_Ctx != null && c != null)
            {
                var cs = c.ClientSize;
                Paint(_Ctx, cs.Width, cs.Height, _Scale * _PixelRatio, _Position, null, true, null);
                c.Invalidate();
            }
            foreach (var o in _Overviews) o.InvalidateDraw();
        }

        // Draws into ctx an area of pxw by pxh pixels whose top-left is the document point pos,
        // at scale pixels per document unit.
        internal void Paint(IDrawingContext ctx, double pxw, double pxh, double scale, Point pos, string background, bool showTemporary, HashSet<Part> only)
        {
            if (pxw <= 0 || pxh <= 0) return;
            ctx.BeginDraw();
            ctx.SetTransform(1, 0, 0, 1, 0, 0);
            ctx.CommitTransform();
            ctx.ClearRect(0, 0, pxw, pxh);
            if (background != null)
            {
                ctx.FillStyle = background;
                ctx.FillRect(0, 0, pxw, pxh);
            }
            ctx.SetTransform(scale, 0, 0, scale, -pos.X * scale, -pos.Y * scale);
            ctx.CommitTransform();
            ctx.GlobalAlpha = _Opacity;
            DrawContent(ctx, scale, showTemporary, only);
            ctx.GlobalAlpha = 1;
            ctx.EndDraw();
        }

        // draws the visible parts, layer by layer, links before nodes within a layer
        internal virtual void DrawContent(IDrawingContext ctx, double scale, bool showTemporary, HashSet<Part> only)
        {
            foreach (var layer in _Layers)
            {
                if (layer.IsTemporary && !showTemporary) continue;
                for (int pass = 0; pass < 2; pass++)
                {
                    foreach (var part in layer._Parts)
                    {
                        if (part.IsLinkLike() != (pass == 0)) continue;
                        if (only != null && !only.Contains(part)) continue;
                        // parts that a collapse hides stay drawn while the animation shrinks them away
                        if ((!part.IsVisible() && !_AnimationManager.ObjRemainsVisible(part)) || !part.ActualBounds.IsReal()) continue;
                        part.Draw(ctx, this);
                    }
                }
            }
        }

        /// <summary>
        /// Renders the diagram, or props.Parts, to an image, honouring the Size, Scale, MaxSize,
        /// Position, Padding (in pixels), Background and ShowTemporary of props.
        /// </summary>
        public SKImage MakeImage(ImageDataProperties props = null)
        {
            props ??= new ImageDataProperties();
            if (_UpdateQueued || !IsInitialLayoutCompleted) DoUpdate(true);
            HashSet<Part> only = props.Parts != null ? new HashSet<Part>(props.Parts) : null;
            Rect bounds = only != null ? VisibleBounds(only) : _DocumentBounds;
            var pad = props.Padding;
            double padw = pad.Left + pad.Right, padh = pad.Top + pad.Bottom;
            var max = props.MaxSize ?? new Size(2000, 2000);
            // the scale that fits the bounds into the size w by h; NaN dimensions are left out
            double Fit(double w, double h)
            {
                double sx = Util.IsFinite(w) && bounds.Width > 0 ? (w - padw) / bounds.Width : double.PositiveInfinity;
                double sy = Util.IsFinite(h) && bounds.Height > 0 ? (h - padh) / bounds.Height : double.PositiveInfinity;
                var f = Math.Min(sx, sy);
                return Util.IsFinite(f) && f > 0 ? f : 1;
            }
            double scale = props.Scale ?? (props.Size is Size sz ? Fit(sz.Width, sz.Height) : 1);
            double width = props.Size is Size s1 && Util.IsFinite(s1.Width) ? s1.Width : bounds.Width * scale + padw;
            double height = props.Size is Size s2 && Util.IsFinite(s2.Height) ? s2.Height : bounds.Height * scale + padh;
            if (props.Scale == null && props.Size == null && (width > max.Width || height > max.Height))
            {
                scale = Fit(max.Width, max.Height);
                width = bounds.Width * scale + padw;
                height = bounds.Height * scale + padh;
            }
            int iw = Math.Max(1, (int)Math.Ceiling(Math.Min(width, max.Width)));
            int ih = Math.Max(1, (int)Math.Ceiling(Math.Min(height, max.Height)));
            var pos = props.Position ?? bounds.Position;
            pos = new Point(pos.X - pad.Left / scale, pos.Y - pad.Top / scale);

            var ctx = new ContextSkiaSharp(System.Drawing.Color.Transparent);
            ctx.Resize(iw, ih, iw, ih);
            Paint(ctx, iw, ih, scale, pos, props.Background, props.ShowTemporary, only);
            using var surface = SKSurface.Create(new SKImageInfo(iw, ih));
            surface.Canvas.Clear(SKColors.Transparent);
            if (ctx._Picture != null) surface.Canvas.DrawPicture(ctx._Picture);
            return surface.Snapshot();
        }
        #endregion
    }
}
