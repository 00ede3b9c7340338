namespace Northwoods.Go
{
    /// <summary>When an <see cref="AnimationTrigger"/> starts the animation of a property change.</summary>
    public enum StartCondition
    {
        /// <summary>Joins the diagram's default animation when one is about to start, otherwise starts at once.</summary>
        Default,
        /// <summary>Starts an animation of its own at once.</summary>
        Immediate,
        /// <summary>Joins the diagram's next default animation, which the diagram's update begins.</summary>
        Bundled
    }
}
