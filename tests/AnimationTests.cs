/*
 * Tests animations on a diagram shown in a real form, since the animation frames run from the
 * message loop. Each test builds nodes, shows them, and then advances the animation with AdvanceTo
 * or Stop, or pumps the loop until it ends, before checking property values. The tests cover
 * completion and the Finished callback, triggers, stopping, named effects, and the initial
 * animation events for each InitialAnimationStyle. PumpUntil is the only waiting, and its time
 * limit turns a hang into a failed assertion.
 */
using System.Diagnostics;
using Northwoods.Go.WinForms;
using Xunit;
using Application = System.Windows.Forms.Application;
using Form = System.Windows.Forms.Form;

namespace Northwoods.Go.Tests
{
    public class AnimationTests
    {
        /// <summary>
        /// A 40 x 30 red shape at the given position, so Position starts at a known value.
        /// </summary>
        private static Node MakeNode(double x, double y)
        {
            var node = new Node("Spot") { Position = new Point(x, y) };
            node.Add(new Shape { Fill = new Brush("red"), Width = 40, Height = 30 });
            return node;
        }

        /// <summary>
        /// Nodes are added after the form is shown, and DoUpdate(true) brings the diagram up to
        /// date before the test starts; the caller must dispose the form.
        /// </summary>
        private static (Form form, Diagram diagram) Show(params Node[] nodes)
        {
            var form = new Form { ClientSize = new System.Drawing.Size(320, 220) };
            var control = new DiagramControl { Bounds = new System.Drawing.Rectangle(0, 0, 300, 200) };
            form.Controls.Add(control);
            form.Show();
            foreach (var n in nodes) control.Diagram.Add(n);
            control.Diagram.DoUpdate(true);
            return (form, control.Diagram);
        }

        // pumps the message loop (whose timer runs the animation frames) until done or a few seconds passed
        private static void PumpUntil(System.Func<bool> done)
        {
            var sw = Stopwatch.StartNew();
            // The 5 second limit keeps a condition that never comes true from hanging the test;
            // the assertions after the call then report the failure.
            while (!done() && sw.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
                // The short sleep keeps the loop from spinning at full speed between timer ticks.
                System.Threading.Thread.Sleep(5);
            }
        }

        [Fact]
        public void PositionAnimationAdvancesAndCompletes()
        {
            var node = MakeNode(0, 0);
            var (form, diagram) = Show(node);
            using (form)
            {
                var finished = 0;
                // Linear easing over 200 ms; the callback counts how many times it finishes.
                var anim = new Animation { Duration = 200, Easing = Animation.EaseLinear, Finished = a => finished++ };
                anim.Add(node, "Position", new Point(0, 0), new Point(100, 50));
                anim.Start();
                Assert.True(anim.IsAnimating);
                anim.AdvanceTo(100);
                // Halfway through a linear move from 0 to 100, X should be near 50; the range 10
                // to 90 allows for timing.
                Assert.True(node.Position.X > 10 && node.Position.X < 90);
                PumpUntil(() => !anim.IsAnimating);
                Assert.False(anim.IsAnimating);
                Assert.Equal(new Point(100, 50), node.Position);
                // Finished runs exactly once.
                Assert.Equal(1, finished);

                // an animation started before the next frame is ticked once a frame, not also by
                // the ended loop's queued step
                var ticks = 0;
                // The effect counts its calls; it is defined on AnimationManager by name, not on
                // this diagram.
                AnimationManager.DefineAnimationEffect("CountTicks", (obj, start, end, easing, t, duration, a) => ticks++);
                var next = new Animation { Duration = 200 };
                next.Add(node, "CountTicks", 0.0, 1.0);
                next.Start();
                PumpUntil(() => ticks > 0);
                // Pumping stops at the first tick, which must be a single call.
                Assert.Equal(1, ticks);
            }
        }

        [Fact]
        public void TriggerAnimatesOpacityChange()
        {
            var node = MakeNode(10, 10);
            // A 200 ms linear trigger on Opacity, set before the node is shown.
            node.Trigger(new AnimationTrigger("Opacity", (200, null, Animation.EaseLinear)));
            var (form, diagram) = Show(node);
            using (form)
            {
                node.Opacity = 0.2;
                // the change starts from the old value instead of jumping
                Assert.Equal(1.0, node.Opacity);
                Assert.True(diagram.AnimationManager.IsAnimating);
                PumpUntil(() => !diagram.AnimationManager.IsAnimating);
                // Compared to 6 decimal places, as easing can leave rounding error.
                Assert.Equal(0.2, node.Opacity, 6);
                // and the next change animates again
                node.Opacity = 0.6;
                Assert.Equal(0.2, node.Opacity, 6);
                PumpUntil(() => !diagram.AnimationManager.IsAnimating);
                Assert.Equal(0.6, node.Opacity, 6);
            }
        }

        [Fact]
        public void StopLeavesEndValuesAndRestoresCosmeticOnes()
        {
            var node = MakeNode(0, 0);
            var (form, diagram) = Show(node);
            using (form)
            {
                var anim = new Animation();
                anim.Add(node, "Position", new Point(0, 0), new Point(60, 40));
                // This property is added with the fourth argument true, and the test expects it
                // back at its start value after Stop, while Position keeps its end value.
                anim.Add(node, "Scale", 1.0, 3.0, true);
                anim.Start();
                anim.AdvanceTo(300);
                // After advancing to 300, the scale must already be well above its start of 1.
                Assert.True(node.Scale > 1.5);
                anim.Stop();
                Assert.False(anim.IsAnimating);
                Assert.Equal(new Point(60, 40), node.Position);
                Assert.Equal(1.0, node.Scale);
            }
        }

        [Fact]
        public void StopAllAnimationsEndsOddDurationAtEndValue()
        {
            var node = MakeNode(0, 0);
            var (form, diagram) = Show(node);
            using (form)
            {
                var anim = new Animation { Duration = 3 };
                anim.Add(node, "Position", new Point(0, 0), new Point(100, 50));
                anim.Start();
                // Stopped right after Start, before any frame runs, yet the 3 ms animation must
                // still end exactly at its end value.
                diagram.AnimationManager.StopAnimation(true);
                Assert.False(anim.IsAnimating);
                Assert.Equal(new Point(100, 50), node.Position);
            }
        }

        [Fact]
        public void DefinedEffectIsUsedByName()
        {
            var node = MakeNode(0, 0);
            var (form, diagram) = Show(node);
            using (form)
            {
                AnimationManager.DefineAnimationEffect("Angle2", (obj, start, end, easing, t, duration, a) =>
                    ((GraphObject)obj).Angle = easing(t, (double)start, (double)end - (double)start, duration));
                var anim = new Animation();
                anim.Add(node, "Angle2", 0.0, 90.0);
                anim.Start();
                anim.Stop();
                Assert.Equal(90.0, node.Angle);
            }
        }

        [Fact]
        public void InitialAnimationFollowsInitialAnimationStyle()
        {
            // Each style gets its own form, control and diagram.
            foreach (var style in new[] { AnimationStyle.Default, AnimationStyle.None })
            {
                var form = new Form { ClientSize = new System.Drawing.Size(320, 220) };
                var control = new DiagramControl { Bounds = new System.Drawing.Rectangle(0, 0, 300, 200) };
                form.Controls.Add(control);
                form.Show();
                using (form)
                {
                    var diagram = control.Diagram;
                    diagram.AnimationManager.InitialAnimationStyle = style;
                    int initial = 0, starting = 0, finished = 0;
                    diagram.AddDiagramListener(DiagramEventName.InitialAnimationStarting, e => initial++);
                    diagram.AddDiagramListener(DiagramEventName.AnimationStarting, e => starting++);
                    diagram.AddDiagramListener(DiagramEventName.AnimationFinished, e => finished++);
                    // nodes without a location are placed by the initial layout
                    var a = new Node("Spot");
                    a.Add(new Shape { Width = 40, Height = 30 });
                    var b = new Node("Spot");
                    b.Add(new Shape { Width = 40, Height = 30 });
                    diagram.Add(a);
                    diagram.Add(b);
                    diagram.DoUpdate(true);
                    // The position read right after the update must equal the position once any
                    // animation is over.
                    var end = b.Position;
                    // InitialAnimationStarting is raised once for both styles.
                    Assert.Equal(1, initial);
                    var sw = Stopwatch.StartNew();
                    // With None no AnimationFinished is expected, so the wait ends after 300 ms
                    // instead of running to the 5 second limit.
                    PumpUntil(() => finished > 0 || (style == AnimationStyle.None && sw.ElapsedMilliseconds > 300));
                    Assert.Equal(style == AnimationStyle.None ? 0 : 1, starting);
                    Assert.Equal(style == AnimationStyle.None ? 0 : 1, finished);
                    Assert.Equal(end, b.Position);
                }
            }
        }
    }
}
