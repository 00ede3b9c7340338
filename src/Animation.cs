using System;
using System.Collections.Generic;
using System.Diagnostics;

using static Northwoods.Go.Colors;

namespace Northwoods.Go
{

  /// <summary>
  /// An <see cref="Animation"/> is useful for animating transitions between two or more states.
  /// </summary>
  /// <remarks>
  /// The values of arbitrary properties can be animated by using <see cref="Add"/>.
    /// <para>
    /// Once the <see cref="Animation"/> has been completed, all diagram part
    /// objects and their property values have been set to their ending values.
    /// </para>
    /// <para>
    /// Instead of directly modifying properties of diagram part
    /// (<see cref="Part"/>, <see cref="Node"/>, <see cref="Link"/>,
    /// <see cref="Group"/>, <see cref="Adornment"/>) objects
    /// by calling <see cref="Add"/>, the <see cref="Animation"/> can help supply
    /// any number of cosmetic visual properties like colors, widths, scales,
    /// and so forth.  The values for those properties are restored to the initial
    /// values when the animation has finished.
    /// An animation causes changes in the appearance of parts but
    /// does not have any long-lasting effect on what values those properties are.
    /// </para>
    /// <para>
    /// If the whole diagram is scrollable and the viewport is constrained,
    /// you may wish to set <see cref="IsViewportUnconstrained"/> to true during the animation in order to
    /// avoid constraining the target toward the viewport.
    /// </para>
    /// </remarks>
    public class Animation
    {
        internal bool _IsAnimating;
        private Action<Animation> _Finished = null;
        internal int _Duration = -1;
        private EasingFunction _Easing = EaseInOutQuad;
        private bool _IsViewportUnconstrained = false;
        private double _Start = 0;
        private double _Finish = 0;
        private bool _Reversible = false;
        private bool _IsReversing = false;
        private int _Repeats = 0;
        internal bool _IsSuspended = false;
        internal AnimationTrigger _Trigger = null;
        internal GraphObject _TriggerTarget = null;
        internal AnimationManager _AnimationManager = null;
        private Diagram _Diagram = null;
        private Point _OriginPoint = Point._Origin;
        private readonly HashSet<Part> _TemporaryParts = new HashSet<Part>();
        private readonly HashSet<GraphObject> _ObjectsToRecompute = new HashSet<GraphObject>();
        internal ScrollMode _SavedScrollMode;
        internal int _CurrentDuration = -1;
        private EasingFunction _CurrentEasing = EaseInOutQuad;
        private double _DebugCurrentTime;
        internal Dictionary<object, AnimationState> _ObjectsToAnimate = new Dictionary<object, AnimationState>();
        internal Dictionary<object, System.Collections.Hashtable> _ObjectsState = new Dictionary<object, System.Collections.Hashtable>();
        private int _RunCount = 1;

        /// <summary>
        /// Constructs an <see cref="Animation"/>.
        /// </summary>
        public Animation()
        {
        }

        /// <summary>
        /// Temporarily stops this animation, until <see cref="AdvanceTo"/> is called again with resume set true.
        /// </summary>
        [Undocumented]
        public void Suspend()
        {
            this._IsSuspended = true;
        }

        /// <summary>
        /// Temporarily stops the animation to advance to a given time 't' in the animation.
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="resume">True if advancing from a previously suspended animation.</param>
        [Undocumented]
        public void AdvanceTo(int duration, bool resume = false)
        {
            if (resume) this._IsSuspended = false;
            // On a reversible animation, times past the forward duration belong to the reverse
            // leg. For example, with a duration of 600, advancing to 800 reverses and plays time
            // 200 of the way back.
            if (this._Reversible && duration >= this._CurrentDuration)
            {
                this._IsReversing = true;
                duration -= this._CurrentDuration;
            }
            this._DebugCurrentTime = duration;
            // Tick is forced, so it runs even while suspended and uses _DebugCurrentTime in place
            // of the clock.
            this.Tick(true);
            // Updating the diagram between SkipState and RestoreState keeps these property changes
            // out of the recorded state.
            this._AnimationManager.SkipState();
            this._Diagram.Immediate();
            this._AnimationManager.RestoreState();
            this._Diagram.Redraw();
        }

        internal void ClearState(Diagram d)
        {
            this._ObjectsState.Clear();
            this._IsReversing = false;
            this._Repeats = 0;
            this._CurrentDuration = -1;
            if (this._TemporaryParts.Count > 0) this._TemporaryParts.Clear();
            if (this._ObjectsToRecompute.Count > 0) this._ObjectsToRecompute.Clear();
            if (d != null)
            {
                foreach (var link in d.Links)
                {
                    link._SavedRoute = null;
                }
            }
        }

        internal bool IsAnythingAnimating()
        {
            return (this._ObjectsToAnimate.Count > 0);
        }

        /// <summary>
        /// Start this <see cref="Animation"/>.
        /// </summary>
        /// <returns>Returns this.</returns>
        public Animation Start()
        {
            // Nothing is started when no effects were added, when the animation is already
            // running, when no diagram can be found, or when the manager is disabled.
            if (this._ObjectsToAnimate.Count == 0) return this;
            if (this._IsAnimating) return this;
            // Grab the Diagram from a random object to animate, in case we don't already have one
            Diagram diagram = this._Diagram;
            foreach (var p in this._ObjectsToAnimate) // kvp => { object, AnimationState }
            {
                var obj =    p.Key; // object
                // The first diagram found among the animated objects is kept. A diagram already
                // set by Add or AddTemporaryPart takes precedence.
                if (diagram == null)
                {
                    var d = obj as Diagram;
                    if (d != null) diagram = d;
                    else
                    {
                        var go = obj as GraphObject;
                        if (go != null) diagram = go.Diagram;
                    }
                }
            }
            if (diagram != null)
            {
                this._Diagram = diagram;
                this._AnimationManager = diagram.AnimationManager;
            }
            else return this;
            AnimationManager am = this._AnimationManager;
            if (!am.IsEnabled) return this;
            this._CurrentDuration = (this._Duration == -1 ? am.Duration : this._Duration);
            this._CurrentEasing = this._Easing;
            // Only the default animation, during the initial animation in the default style,
            // switches to EaseOutExpo. A manager duration of exactly 600 is stretched to 900 here,
            // while an explicit Duration on this animation still wins.
            if (am._InitialAnimationOngoing && (am._InitialAnimationStyle == AnimationStyle.Default) && (this == am.DefaultAnimation))
            {
                // this._Easing is set by user, therefore change only if initial animation
                // AND default animation to which it is assigned. (AnimationManager constructor)
                this._CurrentEasing = EaseOutExpo;
                this._CurrentDuration = this._Duration == -1
                ? (am.Duration == 600 ? 900 : am.Duration)
                : this._Duration;
            }
            // The scroll mode is saved even when it is not changed, and DoCompletion restores it
            // only when IsViewportUnconstrained is set.
            this._SavedScrollMode = diagram.ScrollMode;
            if (this.IsViewportUnconstrained) diagram._ScrollMode = ScrollMode.Infinite;
            am.SkipState();
            foreach (var n in this._TemporaryParts)
            {
                // Data is cleared before the temporary part is added, so it is never bound to the
                // model.
                n.Data = null;
                diagram.Add(n);
            }
            am.RestoreState();
            this._IsAnimating = true;
            this._Start = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // _Start and _Finish are Unix milliseconds, so _Finish - _Start is always the current
            // duration.
            this._Finish = this._Start + this._CurrentDuration;
            am.AnimateObjects(this);
            return this;
        }

        /// <summary>
        /// Any <see cref="Part"/> to be added for the duration of the <see cref="Animation"/>.
        /// </summary>
        /// <param name="part"></param>
        /// <param name="diagram"></param>
        /// <returns>Returns this.</returns>
        /// <remarks>
        /// Upon the completion of the animation, the part is removed again.
        /// <para>
        /// One use of a temporary part is for increasing the loaded bounds of the diagram, to effectively make part of the diagram that is currently unloaded become loaded.
        /// Use the <see cref="AnimationManager.Duration"/> or the <see cref="Duration"/> to give the user time to get to a diagram element that was previously unloaded.
        /// </para>
        /// </remarks>
        public Animation AddTemporaryPart(Part part, Diagram diagram)
        {
            // Parts that are not node-like are ignored without any error.
            if (!part.IsNodeLike()) return this;
            if (Diagram.Debug)
            {
                if (diagram == null)
                    Trace.Error("AddTemporaryPart: Required Diagram argument missing");
                if (part.Diagram == diagram)
                    Trace.Error("AddTemporaryPart: Part already in Diagram, did you mean to pass in a copy?");
                if (this._Diagram != null && this._Diagram != diagram)
                    Trace.Error("AddTemporaryPart: A different Diagram is already associated with this Animation: " + this._Diagram);
            }
            // do not add Data to diagram and confound the Model binding
            this._TemporaryParts.Add(part);
            // The last diagram passed in replaces any earlier one, even when the debug check has
            // reported a mismatch.
            this._Diagram = diagram;
            return this;
        }

        /// <summary>
        /// Call this to add any effects to show the difference between two states.
        /// </summary>
        /// <param name="obj">Any object, but typically a <see cref="Diagram"/>, <see cref="Node"/>, <see cref="Link"/> or <see cref="Adornment"/>.</param>
        /// <param name="effectName">
        /// Typically "Position" but can be any animatable property name (e.g. "Fill",
        /// "Stroke", "Background", "Scale" or "Location").
        /// </param>
        /// <param name="startValue">Any object, but may be a Point, Size, Rect, number, or color string.</param>
        /// <param name="endValue">Any object, but should be the same type as startValue, if both not null.</param>
        /// <param name="cosmetic">If true the value is set at the start of the animation, but is replaced with the original value at the end of the animation.</param>
        /// <returns></returns>
        public Animation Add(object obj, string effectName, object startValue, object endValue, bool cosmetic = false)
        {
            // do not check AnimationManager.UseTransactionalAnimations nor Part.IsAnimated here, delegate that to AddEffect
            if (effectName.Equals("Position", StringComparison.OrdinalIgnoreCase))
            {
                // A "Position" effect whose start and end are nearly equal is dropped, so Points
                // must be passed for this effect.
                if (((Point)startValue).EqualsApprox((Point)endValue)) return this;
            }
            if (effectName.Equals("Fill", StringComparison.OrdinalIgnoreCase) ||
                effectName.Equals("Stroke", StringComparison.OrdinalIgnoreCase) ||
                effectName.Equals("Background", StringComparison.OrdinalIgnoreCase))
            {
                // Only solid brushes can be animated. A gradient or pattern brush at either end
                // drops the effect, and solid brushes are reduced to their color values.
                if (!(((Brush)startValue).Paint is SolidPaint) || !(((Brush)endValue).Paint is SolidPaint)) return this;
                startValue = ((SolidPaint)((Brush)startValue).Paint).Color;
                endValue = ((SolidPaint)((Brush)endValue).Paint).Color;
            }
            if (this._Diagram == null)
            {
                Diagram d = obj as Diagram;
                if (d != null) this._Diagram = d;
                else
                {
                    var go = obj as GraphObject;
                    if (go != null && go.Diagram != null) this._Diagram = go.Diagram;
                }
            }
            Part p = obj as Part;
            if (p != null)
            {
                // Parts whose IsAnimated is false are skipped entirely.
                if (!p.IsAnimated) return this;
                // differentiate effectName between two separate "Position" AnimatedFunction available for Part objects and all the others
                if (effectName.Equals("Position", StringComparison.OrdinalIgnoreCase)) effectName = "Position:Part";
            }
            AddEffect(obj, effectName, startValue, endValue, cosmetic);
            return this;
        }

        internal void AddEffect(object obj, string effectName, object startValue, object endValue, bool cosmetic = false)
        {
            Dictionary<string, object> start, end;
            var objectsToAnimate = this._ObjectsToAnimate;
            // A diagram's "Position" is renamed so it uses the viewport position function.
            if (obj is Diagram && effectName.Equals("Position", StringComparison.OrdinalIgnoreCase)) effectName = "Position:Diagram";
            if (effectName.Equals("Fill", StringComparison.OrdinalIgnoreCase) ||
                effectName.Equals("Stroke", StringComparison.OrdinalIgnoreCase) ||
                effectName.Equals("Background", StringComparison.OrdinalIgnoreCase))
            {
                // Colors are converted through the shared _HSLA buffer into HSLA arrays, so each
                // conversion must be read right after it is made.
                _ColorToRgba(startValue as string);
                _RgbaToHsla();
                startValue = new double[] { _HSLA.H, _HSLA.S, _HSLA.L, _HSLA.A };
                _ColorToRgba(endValue as string);
                _RgbaToHsla();
                endValue = new double[] { _HSLA.H, _HSLA.S, _HSLA.L, _HSLA.A };
            }
            AnimationState state;
            if (objectsToAnimate.TryGetValue(obj, out state))
            {
                start = state.Start;
                end = state.End;
                // When the same effect is added again, the first start value is kept and only the
                // end value is replaced, so the animation still begins from the earliest state.
                if (!start.ContainsKey(effectName))
                    start[effectName] = startValue;
                end[effectName] = endValue;
            }
            else
            {
                // The case-insensitive comparers let lookups such as "position" and "Position"
                // find the same entry.
                start = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                end = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                start[effectName] = startValue;
                end[effectName] = endValue;
                object p;
                start.TryGetValue("Position", out p);
                if (obj is GraphObject && p is Point)
                {
                    // When a subgraph is being expanded and the start position is not real, the
                    // start is set to the end position, so the node appears in place instead of
                    // coming from the origin.
                    if (!((Point)p).IsReal() && ((GraphObject)obj).Diagram.AnimationManager._AnimationReasons.Contains("Expand SubGraph"))
                    {
                        start["Position"] = end["Position"];
                    }
                }
                state = new AnimationState(start, end, cosmetic);
                objectsToAnimate.Add(obj, state);
            }
            object startEffectValue;
            start.TryGetValue(effectName, out startEffectValue); // in case this is partial animation, this would give the current value
            if (startEffectValue is Point)
            {
                var p = (Point)startEffectValue;  // could be uninitialized or NaN
                // A start Point that is not real, such as an uninitialized or NaN value, is
                // replaced by the origin point.
                if (!p.IsReal())
                {
                    start[effectName] = this._OriginPoint;
                }
            }
            // A cosmetic position change on a part records the current Location, which
            // DoCompletion restores. It returns early, so no Final entry is made under the effect
            // name.
            if (cosmetic && effectName.IndexOf("Position:", StringComparison.OrdinalIgnoreCase) == 0)
            {
                var p = obj as Part;
                if (p != null)
                {
                    state.Final["Location"] = p.Location;
                    return;
                }
            }
            // Other cosmetic effects record their start value as the final value, which undoes the
            // change when the animation completes.
            if (cosmetic) state.Final[effectName] = startValue;
        }

        internal void MarkVisible(GraphObject obj)
        {
            AnimationState state;
            if (this._ObjectsToAnimate.TryGetValue(obj, out state))
            {
                state.RemainsVisible = true;
            }
        }

        internal bool ObjRemainsVisible(GraphObject obj)
        {
            // Both queries return false whenever the animation is not running, even if an entry
            // exists.
            if (!this._IsAnimating) return false;
            AnimationState state;
            this._ObjectsToAnimate.TryGetValue(obj, out state);
            return state != null && state.RemainsVisible;
        }

        internal bool IsAnimatingPosition(GraphObject obj)
        {
            if (!this._IsAnimating) return false;
            AnimationState state;
            this._ObjectsToAnimate.TryGetValue(obj, out state);
            return state != null && (state.Start.ContainsKey("Position") || state.Start.ContainsKey("Location"));
        }

        internal bool ObjectsHaveDiagram()
        {
            if (this._TemporaryParts.Count > 0) return true;
            foreach (var kvp in this._ObjectsToAnimate)
            {
                var obj = kvp.Key;
                var go = obj as GraphObject;
                if ((go != null && go.Diagram != null) || obj is Diagram) return true;
            }
            return false;
        }

        internal void Tick(bool force)
        {
            if (this._IsSuspended && !force) return;
            AnimationManager am = this._AnimationManager;
            if (!this._IsAnimating) return;
            var currentMoment = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // Once the wall clock passes _Finish the time is clamped to the full duration, so
            // easing functions never see a time beyond their range.
            double currentTime = (currentMoment > this._Finish) ? this._CurrentDuration : (currentMoment - this._Start);
            if (force)
            {
                currentTime = this._DebugCurrentTime;
                // A forced time inside the run shifts _Start back by that time, so later ticks go
                // on from the chosen moment instead of jumping.
                if (currentTime < this._CurrentDuration)
                {
                    this._Start = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - currentTime;  // so _AnimationFrame computes TimeSinceStart correctly
                    this._Finish = this._Start + this._CurrentDuration;
                }
                else
                {
                    // A forced time at or past the duration is clamped, which puts every property
                    // at its end value.
                    currentTime = this._CurrentDuration;
                }
            }
            // capture the original values of all the animated properties
            am.SkipState();

            this.ModifyObjects(currentTime);

            this._Diagram.DoUpdate(true);
            am.RestoreState();

            // Completion uses the real clock, not the forced time, so a forced jump alone does not
            // finish the animation.
            if (currentMoment > this._Finish)
            {
                // A reversible animation runs once more from end back to start, with the clock
                // restarted for a full duration, before it completes.
                if (this._Reversible && !this._IsReversing)
                {
                    this._Start = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    this._Finish = this._Start + this._CurrentDuration;
                    this._IsReversing = true;
                    return;
                }
                this.DoCompletion(false);
            }
        }

        internal void ModifyObjects(double currentTime)
        {
            int duration = this._CurrentDuration;
            // Reversing swaps the start and end maps, so the same functions play the change
            // backwards.
            var isReversing = this._IsReversing;
            foreach (var kvp in this._ObjectsToAnimate)
            {
                // for modifying each object over time...
                var obj = kvp.Key;
                var go = obj as GraphObject;
                // Graph objects that have been removed from their diagram are skipped, while
                // non-graph objects are still animated.
                if (go != null && go.Diagram == null) continue;
                var state = kvp.Value;
                var start = (!isReversing) ? state.Start : state.End;
                var end =   (!isReversing) ? state.End   : state.Start;
                //  0 <= currentTime <= duration
                // foreach animated property, ease that value
                var anims = AnimationManager._AnimationProperties;
                foreach (var effectName in end.Keys)
                {
                    // A plain "Position" entry is skipped when a placeholder or node-collapse
                    // position entry exists for the same object, so that entry takes over.
                    if (effectName.Equals("Position", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!end.ContainsKey("Position:Placeholder") && !end.ContainsKey("Position:NodeCollapse"))
                        {
                        }
                        else continue;
                    }
                    AnimationFunction func;
                    // Effect names with no registered animation function are ignored without any
                    // error.
                    if (anims.TryGetValue(effectName, out func))
                    {
                        func(obj, start[effectName], end[effectName], this._CurrentEasing, currentTime, duration, this);
                    }
                }
            }
        }

        /// <summary>
        /// Stop and immediately terminate this <see cref="Animation"/>.
        /// </summary>
        /// <returns>Returns this.</returns>
        /// <remarks>
        /// The values of all of the properties are set to their 'final' values.
        /// </remarks>
        public Animation Stop()
        {
            if (!this._IsAnimating) return this;
            this.DoCompletion(true);
            return this;
        }

        internal void RecomputeOnCompletion(GraphObject obj)
        {
            this._ObjectsToRecompute.Add(obj);
        }

        internal void DoCompletion(bool stopped)
        {
            // The trigger is removed before the IsAnimating check, so a Stop or completion on an
            // idle animation still detaches it.
            if (this._TriggerTarget != null)
            {
                this._TriggerTarget.RemoveTrigger(this._Trigger);
            }
            if (!this._IsAnimating) return;
            Diagram diagram = this._Diagram;
            AnimationManager am = this._AnimationManager;
            // Any completion ends the initial animation, so the next Start uses the normal
            // duration and easing.
            am._InitialAnimationOngoing = false;
            this._IsAnimating = false;
            this._IsSuspended = false;
            am.SkipState();
            var objectsToAnimate = this._ObjectsToAnimate;
            foreach (var n in this._TemporaryParts)
            {
                diagram.Remove(n);
            }
            if (this._ObjectsToRecompute.Count > 0)
            {
                foreach (var obj in this._ObjectsToRecompute)
                {
                    obj.InvalidateMeasure(false);
                }
            }
            var reversible =  this._Reversible;
            var anims = AnimationManager._AnimationProperties;
            foreach (var kvp in objectsToAnimate)
            {
                var obj = kvp.Key;
                var state =   kvp.Value;
                // Here the direction follows Reversible, not _IsReversing. A reversible animation
                // therefore settles on its start values.
                var start =   (!reversible) ? state.Start : state.End;
                var end =     (!reversible) ? state.End   : state.Start;
                var final =    state.Final;
                foreach (var effectName in end.Keys)
                {
                    var animationFunctionName = effectName;
                    if (state.Cosmetic)
                    {
                        // The cosmetic collapse and placeholder positions end through the plain
                        // "Position" function.
                        if (effectName.Equals("Position:NodeCollapse", StringComparison.OrdinalIgnoreCase) ||
                            effectName.Equals("Position:Placeholder", StringComparison.OrdinalIgnoreCase))
                        {
                            animationFunctionName = "Position";
                        }
                    }
                    AnimationFunction func;
                    if (anims.TryGetValue(animationFunctionName, out func))
                    {
                        object s;
                        start.TryGetValue(effectName, out s); // in case this is partial animation, this would give the current value

                        object f;
                        final.TryGetValue(effectName, out f);
                        // When no final value was recorded, a cosmetic effect ends at its start
                        // value and a non-cosmetic effect ends at its end value.
                        if (f == null)
                        {
                            if (state.Cosmetic) f = s;
                            else end.TryGetValue(animationFunctionName, out f);
                        }
                        // Passing the full duration as the time makes every easing function return
                        // its end value.
                        func(obj, s, f, this._CurrentEasing, this._CurrentDuration, this._CurrentDuration, this);
                    }
                }
                var part = obj as Part;
                if (part != null)
                {
                    if (state.Cosmetic && final.TryGetValue("Location", out object location))
                        part.Location = (Point)location;
                    if (state.RemainsVisible) part.MadeVisible(false);
                }
            }
            diagram.LoadedRouteLinks.Clear();
            diagram.DisableTempPixelRatio(false);
            diagram.InvalidateDocumentBounds();
            diagram.InvalidateDraw();
            diagram.DoUpdate(true);
            // Saved link routes are restored only by the default animation.
            if (am.DefaultAnimation == this)
            {
                foreach (var link in am._SavedLinks)
                {
                    link.RestoreSavedRoute();
                }
                am._SavedLinks.Clear();
            }
            diagram.DoUpdate(true);
            if (this.IsViewportUnconstrained)
            {
                diagram.ScrollMode = this._SavedScrollMode;
            }
            am.RestoreState();
            // RunCount -- can the animation repeat itself?
            this._Repeats++;
            // Until the run count is reached, the animation starts again with Start, and _Finished
            // is not called. When RunCount is int.MaxValue it repeats until Stop is called. Stop
            // skips any further repeats.
            if (!stopped)
            {
                if (this._RunCount > this._Repeats || this._RunCount == int.MaxValue)
                {
                    this._IsReversing = false;
                    this.Start();
                    return;
                }
            }
            // Finished is called before the state is cleared, so the callback can still read this
            // animation's state.
            if (this._Finished != null) this._Finished(this);
            // Passing null leaves the saved link routes untouched. The effects in
            // _ObjectsToAnimate are not cleared here.
            this.ClearState(null);
            am.DoCompletion(this);
            diagram.RequestUpdate();
        }

        internal void AddExpandedNode(Node node, Node rootNode)
        {
            // Without a placeholder, expanded nodes grow out of the center of the root node's
            // bounds, starting from a scale of 0.01.
            var bounds = rootNode.ActualBounds;
            Placeholder ph = null;
            Group rootGroup = rootNode as Group;
            if (rootGroup != null) ph = rootGroup.Placeholder;
            if (ph != null)
            {
                var p = ph.GetDocumentPoint(Spot.TopLeft);
                var m = ph.Padding;
                p.X += m.Left;
                p.Y += m.Top;
                this.Add(node, "Position", p, node.Position);
            }
            else
            {
                this.Add(node, "Position", new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2), node.Position);
            }
            this.Add(node, "Scale", 0.01, node.Scale);
            var g = node as Group;
            if (g != null) this.ExpandVisible(g, rootNode);
        }

        private void ExpandVisible(Group group, Node rootNode)
        {
            foreach (var part in group.MemberParts)
            {
                var node = part as Node;
                if (node != null) this.AddExpandedNode(node, rootNode);
            }
        }

        internal void AddCollapsedNode(Node node, Node rootNode)
        {
            // Nodes that are already invisible are not animated, and neither are their members.
            if (!node.IsVisible()) return;  // don't add if node is already invisible
            Placeholder ph = null;
            Group rootGroup = rootNode as Group;
            if (rootGroup != null) ph = rootGroup.Placeholder;
            if (ph != null)
            {
                var p = ph.GetDocumentPoint(Spot.TopLeft);
                var m = ph.Padding;
                p = p.Offset(m.Left, m.Top);
                this.Add(node, "Position:Placeholder", node.Position, p, true);
            }
            else
            {
                // The root node itself is passed as the end value, so the collapse function
                // resolves the target position.
                this.Add(node, "Position:NodeCollapse", node.Position, rootNode, true);
            }
            this.Add(node, "Scale", node.Scale, 0.01, true);
            // Marked nodes stay visible until completion, which then calls MadeVisible(false) on
            // them.
            this.MarkVisible(node);
            var g = node as Group;
            if (g != null) this.CollapseVisible(g, rootNode);
        }

        private void CollapseVisible(Group group, Node rootNode)
        {
            foreach (var part in group.MemberParts)
            {
                var node = part as Node;
                if (node != null) this.AddCollapsedNode(node, rootNode);
            }
        }

        /// <summary>
        /// Gets or sets the duration of this <see cref="Animation"/>, in milliseconds. The default value is -1, for no specific duration.
        /// </summary>
        /// <value>
        /// A number &gt;=1 or -1. The default value is -1.
        /// </value>
        public int Duration
        {
            get { return this._Duration; }
            set
            {
                // Values below 1 other than -1 are reported, but they are still stored.
                if (value < 1 && value != -1) Trace.RangeError(value, ">= 1 || -1", "Duration");
                this._Duration = value;
            }
        }

        /// <summary>
        /// Gets or sets whether this <see cref="Animation"/> can be run in reverse, from its end to its beginning, at the end of the normal <see cref="Animation"/>.
        /// </summary>
        /// <remarks>
        /// Reversing the animation provides a way to restore the values of the property.
        /// </remarks>
        /// <value>
        /// The value is true or false.
        /// The default value is false.
        /// </value>
        public bool Reversible
        {
            get { return this._Reversible; }
            set { this._Reversible = value; }
        }

        /// <summary>
        /// Gets or sets how many times the <see cref="Animation"/> will be performed when it is started.
        /// </summary>
        /// <value>
        /// A positive integer.
        /// The default value is 1.
        /// </value>
        /// <remarks>
        /// Use <see cref="int.MaxValue"/> to repeat indefinitely.
        /// </remarks>
        public int RunCount
        {
            get { return this._RunCount; }
            set
            {
                // Values of zero or less are reported and ignored, so the previous count is kept.
                if (value > 0) this._RunCount = value;
                else Trace.Error("Animation.RunCount value must be a positive integer.");
            }
        }

        /// <summary>
        /// Gets or sets an optional function to call when the <see cref="Animation"/> is complete.
        /// </summary>
        /// <value>
        /// A function that takes an Animation as the single argument.
        /// </value>
        public Action<Animation> Finished
        {
            get { return this._Finished; }
            set
            {
                if (this._Finished != value) this._Finished = value;
            }
        }

        /// <summary>
        /// Gets or sets the easing function for this <see cref="Animation"/>.
        /// </summary>
        /// <value>
        /// This is one of the easing functions that are defined as static functions:
        /// <see cref="EaseLinear"/>, <see cref="EaseInQuad"/>, <see cref="EaseOutQuad"/>, <see cref="EaseInOutQuad"/>,
        /// <see cref="EaseInExpo"/>, <see cref="EaseOutExpo"/>.
        /// The default value is <see cref="EaseInOutQuad"/>.
        /// </value>
        public EasingFunction Easing
        {
            get { return this._Easing; }
            set { this._Easing = value; }
        }

        /// <summary>
        /// Gets or sets whether the diagram is unbounded during the animation.
        /// </summary>
        /// <value>
        /// The default value is false.
        /// </value>
        /// <remarks>
        /// The diagram's scroll mode is restored when the animation completes.
        /// </remarks>
        public bool IsViewportUnconstrained
        {
            get { return this._IsViewportUnconstrained; }
            set { this._IsViewportUnconstrained = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Animation" /> is currently animating.
        /// </summary>
        public bool IsAnimating
        {
            get { return this._IsAnimating; }
        }


        /// <summary>
        /// Gets state that is unique to the object for the current animation.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        /// <remarks>
        /// This state is kept separate from GraphObject.TemporaryValue for the duration of an animation.
        /// </remarks>
        public System.Collections.Hashtable GetTemporaryState(object obj)
        {
            // A table is created on first request, so each object gets one table until ClearState
            // is called.
            System.Collections.Hashtable table;
            if (!this._ObjectsState.TryGetValue(obj, out table))
            {
                table = new System.Collections.Hashtable();
                this._ObjectsState.Add(obj, table);
            }
            return table;
        }

        /// <summary>
        /// Facility function
        /// </summary>
        public static double EaseLinear(double currentTime, double startValue, double byValue, int duration)
        {
            return byValue * currentTime / duration + startValue;
        }

        /// <summary>
        /// Simple easing function: speed up and then slow down again.
        /// </summary>
        /// <param name="currentTime">Current time</param>
        /// <param name="startValue">Initial value</param>
        /// <param name="byValue">Change in value</param>
        /// <param name="duration">Duration of the Animation</param>
        /// <returns></returns>
        public static double EaseInOutQuad(double currentTime, double startValue, double byValue, int duration)
        {
            // Time is rescaled so the first half covers 0 to 1. For example, at 300 of 600 ms from
            // 0 by 100, the result is 50.
            currentTime /= duration / 2.0;
            if (currentTime < 1)
                return byValue / 2 * currentTime * currentTime + startValue;
            currentTime -= 1;
            return -byValue / 2 * (currentTime * (currentTime - 2) - 1) + startValue;
        }

        /// <summary>
        /// Facility function
        /// </summary>
        public static double EaseInQuad(double currentTime, double startValue, double byValue, int duration)
        {
            currentTime /= duration;
            return byValue * currentTime * currentTime + startValue;
        }

        /// <summary>
        /// Facility function
        /// </summary>
        public static double EaseOutQuad(double currentTime, double startValue, double byValue, int duration)
        {
            currentTime /= duration;
            return -byValue * currentTime * (currentTime - 2) + startValue;
        }

        /// <summary>
        /// Facility function
        /// </summary>
        public static double EaseInExpo(double currentTime, double startValue, double byValue, int duration)
        {
            // Time 0 returns exactly the start value, because 2^-10 would leave a small offset.
            return (currentTime == 0) ? startValue : (byValue * Math.Pow(2, 10 * (currentTime / duration - 1)) + startValue);
        }

        /// <summary>
        /// Facility function
        /// </summary>
        public static double EaseOutExpo(double currentTime, double startValue, double byValue, int duration)
        {
            // The end time returns exactly start + by, because the formula alone stops just short
            // of it.
            return (currentTime == duration) ? (startValue + byValue) : (byValue * (-Math.Pow(2, -10 * currentTime / duration) + 1) + startValue);
        }
    }


    /// <summary>
    /// This holds one object's start, end and final effect maps. The final map holds the values
    /// applied when the animation completes.
    /// </summary>
    internal class AnimationState
    {
        public Dictionary<string, object> Start;
        public Dictionary<string, object> End;
        public bool Cosmetic;
        public bool RemainsVisible;
        public Dictionary<string, object> Final = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public AnimationState(Dictionary<string, object> start, Dictionary<string, object> end, bool cosmetic)
        {
            this.Start = start;
            this.End = end;
            this.Cosmetic = cosmetic;
        }
    }

} // End of namespace Northwoods.Go
