/*
 * Runs animations for one diagram. PrepareAutomaticAnimation records a reason and sets a pending
 * flag, the Add* methods gather effects into the default animation only while that flag is set,
 * and BeginAnimation starts that animation on the next frame. AnimateObjects steps every active
 * animation from one shared frame loop. SkipState and RestoreState bracket each applied frame, so
 * changes bypass the undo manager and model source bindings. A static, case-insensitive table maps
 * effect names to functions that ease a property from a start value to an end value, and
 * DefineAnimationEffect adds or replaces entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Northwoods.Go
{
    public class AnimationManager
    {
        public AnimationManager()
        {
            // Gives the default animation a reference back to this manager.
            _DefaultAnimation._AnimationManager = this;
        }

        /// <summary>
        /// Bound at construction to the diagram that Diagram.GetLastDiagram returns; the internal
        /// setter can rebind it later.
        /// </summary>
        private Diagram _Diagram = Diagram.GetLastDiagram();
        internal Diagram Diagram { get => _Diagram; set => _Diagram = value; }

        private bool _IsEnabled = true;
        private bool _IsInitial = true;
        /// <summary>
        /// Default length; the Duration setter reports values below 1 through Trace.RangeError.
        /// </summary>
        private int _Duration = 600;
        private Animation _DefaultAnimation = new Animation();

        /// <summary>
        /// Holds the diagram's skip flags as they were before SkipState forced them on;
        /// RestoreState writes them back.
        /// </summary>
        private bool _Undoskip = false;
        private bool _Bindskip = false;

        /// <summary>
        /// Animations that the frame loop steps; DoCompletion removes them and clears _IsAnimating
        /// once the set is empty.
        /// </summary>
        private HashSet<Animation> _ActiveAnimations = new HashSet<Animation>();
        /// <summary>
        /// Each step copies the active set into this one before ticking, so the foreach stays valid
        /// even if a tick removes an animation from _ActiveAnimations.
        /// </summary>
        private HashSet<Animation> _SteppingAnimations = new HashSet<Animation>();
        /// <summary>
        /// Animations that arrive while a frame loop is already running wait here, and the next
        /// step merges them into the active set.
        /// </summary>
        private HashSet<Animation> _ToAddSoon = new HashSet<Animation>();

        private bool _IsTicking = false;
        internal bool _IsAnimating = false;
        // Numbers the frame loops; a step of an earlier loop that is still queued ends at once.
        private int _FrameLoop = 0;
        /// <summary>
        /// Set by PrepareAutomaticAnimation and gates the Add* methods and BeginAnimation; the
        /// frame callback clears it just before starting, and StopAnimation clears it on cancel.
        /// </summary>
        internal bool _PendingAnimation = false;
        /// <summary>
        /// Set when an initial animation begins, and cleared when that attempt is abandoned or
        /// StopAnimation cancels a pending animation.
        /// </summary>
        internal bool _InitialAnimationOngoing = false;

        /// <summary>
        /// True only for AnimateLocations, and only when the diagram's saved position equals its
        /// current position at the time the animation begins.
        /// </summary>
        internal bool _UseInitialPositioning = false;

        /// <summary>
        /// Reasons collected since the last begin, compared case-insensitively; "Model" marks an
        /// initial animation, and "Trigger" on its own suppresses position and scale effects.
        /// </summary>
        internal HashSet<string> _AnimationReasons = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        internal AnimationStyle _InitialAnimationStyle;
        internal bool _AvoidTriggers = false;

        /// <summary>
        /// Links whose current routes were copied into _SavedRoute while an expand or collapse was
        /// being prepared.
        /// </summary>
        internal HashSet<Link> _SavedLinks = new HashSet<Link>();

        /// <summary>
        /// Override point; returning false makes PrepareAutomaticAnimation refuse that reason,
        /// while the base class accepts every reason.
        /// </summary>
        public virtual bool CanStart(string reason)
        {
            return true;
        }

        /// <summary>
        /// Returns false with no side effects when disabled, when the diagram's _Ctx is null, or
        /// when CanStart refuses. Otherwise it stops any running default animation and validates
        /// parts before setting the pending flag.
        /// </summary>
        internal bool PrepareAutomaticAnimation(string reason)
        {
            if (!IsEnabled) return false;
            if (Diagram._Ctx == null) return false;

            if (!CanStart(reason)) return false;

            _AnimationReasons.Add(reason);

            if (DefaultAnimation.IsAnimating) StopAnimation();
            _Diagram.ValidateParts();
            _PendingAnimation = true;
            return true;
        }

        /// <summary>
        /// Starts the gathered default animation on the next frame; for an initial animation,
        /// InitialAnimationStyle may first replace or clear the collected effects.
        /// </summary>
        internal void BeginAnimation()
        {
            if (!IsEnabled) return;
            if (!_PendingAnimation) return;
            if (Diagram._Ctx == null) return;

            var animation = _DefaultAnimation;
            var diagram = _Diagram;

            bool initialAnimation = _AnimationReasons.Contains("Model");

            if (initialAnimation)
            {
                _InitialAnimationOngoing = true;

                // initial animation
                if (_InitialAnimationStyle == AnimationStyle.CenteringAndFade)
                {
                    // Discards the collected effects and slides the diagram position in from 200
                    // units above while fading opacity from 0 to 1; for example, position (0,0)
                    // animates from (0,-200).
                    animation.IsViewportUnconstrained = true;
                    animation._ObjectsToAnimate.Clear();
                    animation.Add(diagram, "Position", diagram.Position.Offset(0, -200), diagram.Position, false);
                    animation.Add(diagram, "Opacity", 0.0, 1.0, false);
                }
                else if (_InitialAnimationStyle == AnimationStyle.None) animation._ObjectsToAnimate.Clear();


                // conditions
                if (_InitialAnimationStyle == AnimationStyle.AnimateLocations && diagram._SavedPosition.Equals(diagram._Position)) _UseInitialPositioning = true;
                else _UseInitialPositioning = false;


                // Raised before the check below, so it fires even when IsInitial is false and
                // nothing ends up animated.
                diagram.RaiseInitialAnimationStarting(this, null);
            }

            // Abandons the attempt when initial animation is turned off through IsInitial or
            // nothing was collected. It resets the reasons, the pending flag and the default
            // animation's state, then requests a redraw.
            if ((initialAnimation && !_IsInitial) || animation._ObjectsToAnimate.Count == 0)
            {
                _AnimationReasons.Clear();
                _PendingAnimation = false;
                animation._ObjectsToAnimate.Clear();
                animation.ClearState(diagram);
                _InitialAnimationOngoing = false;

                diagram.InvalidateDraw();

                return;
            }

            _AnimationReasons.Clear();

            diagram._UpdateQueued = false;

            // With AutoScale active the diagram's scale is not animated, so any collected Scale
            // start and end values are dropped while its other effects remain.
            if (diagram.AutoScale != AutoScale.None && animation._ObjectsToAnimate.TryGetValue(diagram, out var state))
            {
                state.Start.Remove("Scale");
                state.End.Remove("Scale");
            }

            AnimationManager self = this;

            // The callback returns early if StopAnimation cleared the pending flag in the meantime
            // or the default animation is already running.
            diagram.RequestFrame(() =>
            {
                if (!self._PendingAnimation || animation._IsAnimating) return;

                if (diagram.GetRenderingHint("temporaryPixelRatio") != null) diagram.EnableTempPixelRatio();
                diagram.MaybeResize();

                // Cleared before Start, so a second queued callback finds no pending animation and
                // does nothing.
                self._PendingAnimation = false;

                animation.Start();

                // Start may leave the animation idle; in that case no first frame is applied and
                // no starting event is raised.
                if (!animation._IsAnimating) return;

                // Applies the values at time 0 with undo and model bindings skipped, then forces
                // an update, so objects show their start values before the first tick.
                self.SkipState();
                diagram.InvalidateDocumentBounds();
                animation.ModifyObjects(0);

                diagram.DoUpdate(true);

                self.RestoreState();

                diagram.RaiseAnimationStarting(self, null);
            });


        }

        /// <summary>
        /// True only when "Trigger" is the single recorded reason.
        /// </summary>
        private bool _OnlyTriggerAnimation()
        {
            return _AnimationReasons.Contains("Trigger") && _AnimationReasons.Count == 1;
        }
        /// <summary>
        /// Ignored while a frame is being applied (IsTicking) and when the only reason is a
        /// trigger.
        /// </summary>
        internal void AddToAnimation(object obj, Point start, Point end, bool cosmetic)
        {
            if (IsTicking) return;

            if (_OnlyTriggerAnimation()) return;


            if (obj is Link link)
            {
                // Only links with neither end connected to a node get a position effect.
                if (link.FromNode != null || link.ToNode != null) return;
            }

            _DefaultAnimation.Add(obj, "Position", start, end, cosmetic);
        }

        internal bool ObjRemainsVisible(GraphObject obj)
        {
            return _DefaultAnimation.ObjRemainsVisible(obj);
        }
        internal bool IsAnimatingPosition(GraphObject obj)
        {
            return _DefaultAnimation.IsAnimatingPosition(obj);
        }
        /// <summary>
        /// Adds the animation to the active set and, if no loop is running, starts a frame loop.
        /// Otherwise the animation waits in _ToAddSoon until the next step.
        /// </summary>
        internal void AnimateObjects(Animation animation)
        {
            var animations = _ActiveAnimations;

            var am = this;

            if (!_IsAnimating)
            {
                _IsAnimating = true;
                animations.Add(animation);
                var loop = ++_FrameLoop;

                void Step()
                {
                    if (loop != am._FrameLoop) return;
                    // Animations queued by AddSoon join the active set at the start of a step and
                    // mark the manager as animating again.
                    if (am._ToAddSoon.Count > 0)
                    {
                        animations.UnionWith(am._ToAddSoon);

                        am._ToAddSoon.Clear();
                        am._IsAnimating = true;
                    }

                    // A step that finds nothing animating, or an empty set, returns without
                    // requesting a frame, which ends this loop.
                    if (!am._IsAnimating) return;
                    if (animations.Count == 0) return;


                    am._SteppingAnimations.UnionWith(animations);

                    // continue stepping through a var number of animations at every tick
                    foreach (var anim in am._SteppingAnimations)
                    {
                        if (anim._IsAnimating)
                        {
                            // An animation whose objects lack a diagram is suspended instead of
                            // ticked; ClearSuspendedAnimations later resets that flag.
                            if (!anim.ObjectsHaveDiagram())
                            {
                                // objects do not have valid _Diagrams and are not animated
                                // objects are monitored for the possibility of being added to a _Diagram
                                anim._IsSuspended = true;
                            }
                            else anim.Tick(false);
                        }
                    }

                    am._SteppingAnimations.Clear();

                    // If _IsAnimating went false during the ticks, the redraw is skipped but one
                    // more frame is requested. That step either merges queued animations or ends
                    // the loop at the check above.
                    if (!am._IsAnimating)
                    {
                        am._Diagram.RequestFrame(Step);
                        return;
                    }

                    // Draws the ticked values at once with undo recording and model bindings
                    // suspended, then restores both flags before the next step is scheduled.
                    am.SkipState();

                    am._Diagram.Immediate();


                    am.RestoreState();

                    am._Diagram.RequestFrame(Step);
                }

                am._Diagram.RequestFrame(Step);
            }
            else AddSoon(animation);
        }

        private void AddSoon(Animation animation)
        {
            _ToAddSoon.Add(animation);
        }

        internal void ClearSuspendedAnimations()
        {
            foreach (var animation in _ActiveAnimations)
            {
                animation._IsSuspended = false;
            }
        }

        /// <summary>
        /// Saves the diagram's two skip flags and forces them on. A call made while already ticking
        /// returns early, so the saved originals are not overwritten with the forced values.
        /// </summary>
        internal void SkipState()
        {
            if (_IsTicking) return;
            var diagram = _Diagram;

            _Undoskip = diagram.SkipsUndoManager;
            _Bindskip = diagram.SkipsModelSourceBindings;
            diagram.SkipsUndoManager = true;
            diagram.SkipsModelSourceBindings = true;
            _IsTicking = true;
        }

        /// <summary>
        /// Must follow a matching SkipState, because it writes back whatever values were last
        /// saved.
        /// </summary>
        internal void RestoreState()
        {
            var diagram = _Diagram;

            diagram.SkipsUndoManager = _Undoskip;
            diagram.SkipsModelSourceBindings = _Bindskip;
            _IsTicking = false;
        }

        /// <summary>
        /// Cancels a pending automatic animation and completes the default animation if a loop is
        /// running. With stopsAllAnimations true, every other active animation is completed as
        /// well.
        /// </summary>
        public void StopAnimation(bool stopsAllAnimations = false)
        {
            var animation = _DefaultAnimation;

            if (_PendingAnimation)
            {
                _PendingAnimation = false;
                _InitialAnimationOngoing = false;
                _AnimationReasons.Clear();

                if (animation.IsAnythingAnimating())
                    _Diagram.RequestUpdate();
            }



            // With no frame loop running there is nothing to complete, so the collected effects
            // and saved state are simply discarded.
            if (!_IsAnimating)
            {
                animation._ObjectsToAnimate.Clear();
                animation.ClearState(_Diagram);
                return;
            }


            animation.DoCompletion(true);
            animation._ObjectsToAnimate.Clear();
            animation.ClearState(_Diagram);


            if (stopsAllAnimations)
                foreach (var anim in _ActiveAnimations.ToList()) anim.DoCompletion(true);
        }

        /// <summary>
        /// Drops the animation from the active set. When none remain, it ends the animating state
        /// and requests an update, and it raises AnimationFinished only for the default animation.
        /// </summary>
        internal void DoCompletion(Animation animation)
        {
            if (animation == DefaultAnimation)
            {
                DefaultAnimation._ObjectsToAnimate.Clear();
            }

            _ActiveAnimations.Remove(animation);

            if (_ActiveAnimations.Count == 0)
            {
                _IsAnimating = false;

                _Diagram.RequestUpdate(false);
            }

            if (animation == DefaultAnimation)
            {
                DefaultAnimation._ObjectsToAnimate.Clear();

                _Diagram.RaiseAnimationFinished(this, null);
            }
        }

        internal void AddExpandedNode(Node node, Node rootNode)
        {
            if (!_PendingAnimation) return;
            // Recorded only while a tree or subgraph expand animation is pending; the current
            // routes of the node's links are saved as well.
            if (!_AnimationReasons.Contains("Expand Tree") && !_AnimationReasons.Contains("Expand SubGraph")) return;

            _DefaultAnimation.AddExpandedNode(node, rootNode);
            _SaveRoutes(node);
        }

        internal void AddCollapsedNode(Node node, Node rootNode)
        {
            if (!_PendingAnimation) return;
            if (!_AnimationReasons.Contains("Collapse Tree") && !_AnimationReasons.Contains("Collapse SubGraph")) return;

            _DefaultAnimation.AddCollapsedNode(node, rootNode);
            // Adds a zero-length Position effect on the collapse root, so the root is part of the
            // default animation even though it does not move.
            _DefaultAnimation.AddEffect(rootNode, "Position", rootNode.Position, rootNode.Position);
            _SaveRoutes(node);
        }

        internal void AddDiagramPos(Point oldpos, Point newpos)
        {
            if (!_PendingAnimation || oldpos.Equals(newpos)) return;


            if (_OnlyTriggerAnimation()) return;
            // Before the initial layout has completed, the start is set to the end, so the effect
            // does not move the view; for example, old (0,0) and new (50,20) become (50,20) to
            // (50,20).
            if (!_Diagram.IsInitialLayoutCompleted) oldpos = newpos;


            _DefaultAnimation.AddEffect(_Diagram, "Position", oldpos, newpos);
        }
        internal void AddDiagramScale(double oldscale, double newscale)
        {
            if (!_PendingAnimation) return;

            if (_OnlyTriggerAnimation()) return;

            _DefaultAnimation.Add(_Diagram, "Scale", oldscale, newscale);
        }
        internal void _SaveRoute(Link link, List<Point> route)
        {
            // Links without a valid route are not saved.
            if (!link.ValidRoute) return;

            link._SavedRoute = route;
            _SavedLinks.Add(link);
        }
        internal void _SaveRoutes(Node node)
        {
            foreach (var link in node.FindLinksConnected(null))
            {
                if (!link.ValidRoute) continue;
                // Copies the points into a new list, so later rerouting does not alter the saved
                // route.
                link._SavedRoute = new List<Point>(link.Points);
                _SavedLinks.Add(link);
            }
        }

        // Accessors


        public bool IsEnabled
        {
            get => _IsEnabled;
            // Turning animation back on restarts every active animation that is idle and has
            // RunCount equal to int.MaxValue; turning it off only clears the flag.
            set { _IsEnabled = value; if (value) foreach (var anim in _ActiveAnimations) if (!anim.IsAnimating && anim.RunCount == int.MaxValue) anim.Start(); }
        }

        public int Duration
        {
            get => _Duration;
            set { if (value < 1) Trace.RangeError(value, ">= 1", "Duration"); _Duration = value; }
        }

        public bool IsAnimating
        {
            get => _IsAnimating;
        }
        public bool IsTicking
        {
            get => _IsTicking;
        }

        /// <summary>
        /// When false, BeginAnimation drops any animation whose reasons include "Model".
        /// </summary>
        public bool IsInitial
        {
            get => _IsInitial;
            set => _IsInitial = value;
        }



        public Animation DefaultAnimation
        {
            get => _DefaultAnimation;
        }

        public IEnumerable<Animation> ActiveAnimations
        {
            get => _ActiveAnimations;
        }

        /// <summary>
        /// Read by BeginAnimation for an initial animation. CenteringAndFade replaces the collected
        /// effects, None clears them, and AnimateLocations may enable initial positioning.
        /// </summary>
        public AnimationStyle InitialAnimationStyle
        {
            get => _InitialAnimationStyle;
            set => _InitialAnimationStyle = value;
        }



        // Statics

        public static void DefineAnimationEffect(string effectName, AnimationFunction animationFunction)
        {
            // Overwrites any entry with the same name, compared case-insensitively, so built-in
            // effects can be replaced.
            _AnimationProperties[effectName] = animationFunction;
        }

        /// <summary>
        /// Eases X and Y separately from start to end. Both values must be Points or the casts
        /// throw, and a target that is neither a GraphObject nor a Diagram is left unchanged.
        /// </summary>
        private static void _PosAnimation(
        object? obj,
        object? starts,
        object? ends,
        EasingFunction easing,
        double currentTime,
        int duration,
        Animation animation)
        {
            var orig = (Point)starts;
            var dest = (Point)ends;

            if (obj is GraphObject graphObject)
            {
                graphObject.Position = new Point(
                    easing(currentTime, orig.X, dest.X - orig.X, duration),
                    easing(currentTime, orig.Y, dest.Y - orig.Y, duration)
                );
            }
            else if (obj is Diagram diagram)
            {
                diagram.Position = new Point(
                    easing(currentTime, orig.X, dest.X - orig.X, duration),
                    easing(currentTime, orig.Y, dest.Y - orig.Y, duration)
                );
            }
        }




        // move here to avoid accidental type issues and because it's hardly relevant to be a member method
        internal static string StaticEaseColor(double[]? starts, double[]? ends, double currentTime, int duration, EasingFunction easing)
        {
            if (starts == null) starts = new double[] { 0, 0, 0, 0 };
            if (ends == null) ends = new double[] { 0, 0, 0, 0 };

            var sh = starts[0];
            var ss = starts[1];
            var sl = starts[2];
            var sa = starts[3];
            var eh = ends[0];
            var es = ends[1];
            var el = ends[2];
            var ea = ends[3];

            // At lightness 0 or 100 the hue and saturation have no visible effect, so they are
            // taken from the other color to avoid a needless hue sweep.
            if (sl == 0 || sl == 100)
            {
                sh = eh;
                ss = es;
            }

            if (el == 0 || el == 100)
            {
                eh = sh;
                es = ss;
            }


            // When the hue gap exceeds 180, the smaller hue is raised by 360 so the path takes the
            // shorter way round. For example, 350 to 10 becomes 350 to 370, and the % 360 below
            // maps the midpoint 360 to 0.
            if (Math.Abs(eh - sh) > 180)
            {
                if (eh > sh) sh += 360;
                else eh += 360;
            }
            var h = easing(currentTime, sh, eh - sh, duration) % 360;
            var s = easing(currentTime, ss, es - ss, duration);
            var l = easing(currentTime, sl, el - sl, duration);
            var a = easing(currentTime, sa, ea - sa, duration);


            return $"hsla({h}, {s}%, {l}%, {a})";
        }

        /// <summary>
        /// Effect table looked up by name; keys with a suffix, such as "Position:Part", are entries
        /// separate from the plain "Position".
        /// </summary>
        internal static Dictionary<string, AnimationFunction> _AnimationProperties = new Dictionary<string, AnimationFunction>(StringComparer.OrdinalIgnoreCase) {

            { "Position:Diagram", _PosAnimation },
            { "Position", _PosAnimation },
            { "Position:Part",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    var graphObject = obj as GraphObject;
                    var orig = (Point)starts;
                    var dest = (Point)ends;

                    // Frames before the end time use SetPosInplace, and the final frame assigns
                    // Position through its setter.
                    if (currentTime < duration)
                        graphObject.SetPosInplace(
                            easing(currentTime, orig.X, dest.X - orig.X, duration),
                            easing(currentTime, orig.Y, dest.Y - orig.Y, duration),
                            false);

                    else graphObject.Position = new Point(
                        easing(currentTime, orig.X, dest.X - orig.X, duration),
                        easing(currentTime, orig.Y, dest.Y - orig.Y, duration));
                }},

            { "Location",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    var part = obj as Part;
                    var orig = (Point)starts;
                    var dest = (Point)ends;

                    // Same pattern as above, but SetPosInplace gets true and the final frame
                    // assigns Location.
                    if (currentTime < duration)
                        part.SetPosInplace(
                            easing(currentTime, orig.X, dest.X - orig.X, duration),
                            easing(currentTime, orig.Y, dest.Y - orig.Y, duration),
                            true);

                    else part.Location = new Point(
                        easing(currentTime, orig.X, dest.X - orig.X, duration),
                        easing(currentTime, orig.Y, dest.Y - orig.Y, duration));
                }},
            { "Position:Placeholder",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    var graphObject = obj as GraphObject;
                    var orig = (Point)starts;
                    var dest = (Point)ends;

                    if (currentTime < duration)
                        graphObject.SetPosInplace(
                            easing(currentTime, orig.X, dest.X - orig.X, duration),
                            easing(currentTime, orig.Y, dest.Y - orig.Y, duration),
                            false);

                    else graphObject.Position = new Point(
                        easing(currentTime, orig.X, dest.X - orig.X, duration),
                        easing(currentTime, orig.Y, dest.Y - orig.Y, duration));
                }},


            { "Position:NodeCollapse",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    var part = obj as Part;
                    var orig = (Point)starts;
                    var node = ends as GraphObject;

                    // The target is recomputed every frame from the node's current bounds,
                    // centering this part on it. For example, node bounds (100,100,40,20) and a
                    // 10x10 part give (115,105).
                    var ab = part.ActualBounds;
                    var p = node.ActualBounds;
                    var dest = new Point(p.X + p.Width / 2 - ab.Width / 2,
                        p.Y + p.Height / 2 - ab.Height / 2);


                    if (currentTime < duration)
                        part.SetPosInplace(
                            easing(currentTime, orig.X, dest.X - orig.X, duration),
                            easing(currentTime, orig.Y, dest.Y - orig.Y, duration));

                    else part.Position = new Point(
                        easing(currentTime, orig.X, dest.X - orig.X, duration),
                        easing(currentTime, orig.Y, dest.Y - orig.Y, duration));
                }},

            { "DesiredSize",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    var graphObject = obj as GraphObject;
                    var orig = (Size)starts;
                    var dest = (Size)ends;

                    // Width and height are eased independently from the start size to the end
                    // size.
                    graphObject.DesiredSize = new Size(
                        easing(currentTime, orig.Width, dest.Width - orig.Width, duration),
                        easing(currentTime, orig.Height, dest.Height - orig.Height, duration)
                    );
                }},



            { "Width",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    GraphObject graphObject = obj as GraphObject;
                    double orig = Convert.ToDouble(starts);
                    double dest = Convert.ToDouble(ends);
                    graphObject.Width = easing(currentTime, orig, dest - orig, duration);
                }},
            { "Height",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    GraphObject graphObject = obj as GraphObject;
                    double orig = Convert.ToDouble(starts);
                    double dest = Convert.ToDouble(ends);
                    graphObject.Height = easing(currentTime, orig, dest - orig, duration);
                }},
            { "Fill",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    Shape shape = obj as Shape;
                    double[] orig = starts as double[];
                    double[] dest = ends as double[];
                    // Colors are eased through StaticEaseColor and applied as a new Brush built
                    // from the hsla string; a non-array value is read as zeros.
                    shape.Fill = new Brush(StaticEaseColor(orig, dest, currentTime, duration, easing));
                }},
            { "Stroke",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    Shape shape = obj as Shape;
                    double[] orig = starts as double[];
                    double[] dest = ends as double[];
                    shape.Stroke = new Brush(StaticEaseColor(orig, dest, currentTime, duration, easing));
                }},
            { "StrokeWidth",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    Shape shape = obj as Shape;
                    double orig = Convert.ToDouble(starts);
                    double dest = Convert.ToDouble(ends);
                    shape.StrokeWidth = easing(currentTime, orig, dest - orig, duration);
                }},
            { "StrokeDashOffset",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    Shape shape = obj as Shape;
                    float orig = Convert.ToSingle(starts);
                    float dest = Convert.ToSingle(ends);
                    // Eased in double precision, then narrowed to float for the dash offset.
                    shape.StrokeDashOffset = (float)easing(currentTime, orig, dest - orig, duration);
                }},
            { "Background",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    GraphObject graphObject = obj as GraphObject;
                    double[] orig = starts as double[];
                    double[] dest = ends as double[];
                    graphObject.Background = new Brush(StaticEaseColor(orig, dest, currentTime, duration, easing));
                }},
            { "Opacity",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    double orig = Convert.ToDouble(starts);
                    double dest = Convert.ToDouble(ends);
                    // Accepts either a GraphObject or the Diagram itself; any other target is left
                    // unchanged.
                    if (obj is GraphObject graphObject) graphObject.Opacity = easing(currentTime, orig, dest - orig, duration);
                    else if (obj is Diagram diagram) diagram.Opacity = easing(currentTime, orig, dest - orig, duration);
                }},
            { "Scale",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    double orig = Convert.ToDouble(starts);
                    double dest = Convert.ToDouble(ends);

                    // As with Opacity, either a GraphObject or the Diagram is scaled.
                    if (obj is GraphObject graphObject) graphObject.Scale = easing(currentTime, orig, dest - orig, duration);
                    else if (obj is Diagram diagram) diagram.Scale = easing(currentTime, orig, dest - orig, duration);
                }},

            { "Angle",
                (obj, starts, ends, easing, currentTime, duration, animation) =>
                {
                    GraphObject graphObject = obj as GraphObject;
                    double orig = Convert.ToDouble(starts);
                    double dest = Convert.ToDouble(ends);
                    graphObject.Angle = easing(currentTime, orig, dest - orig, duration);
                }}
        };
    }
}
