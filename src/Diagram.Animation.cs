namespace Northwoods.Go
{
    public partial class Diagram
    {
        public AnimationManager AnimationManager { get; }
        internal object GetRenderingHint(string name) { throw new NotImplementedException(); }
        internal static Diagram GetLastDiagram() { throw new NotImplementedException(); }
        internal void RaiseAnimationFinished(object sender, EventArgs e) { throw new NotImplementedException(); }
        internal void RaiseAnimationStarting(object sender, EventArgs e) { throw new NotImplementedException(); }
        internal void RaiseInitialAnimationStarting(object sender, EventArgs e) { throw new NotImplementedException(); }
    }
}
