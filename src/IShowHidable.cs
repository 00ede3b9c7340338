namespace Northwoods.Go
{
    /// <summary>
    /// Something the tools show over a diagram and hide again: a tooltip, a context menu or a text editor.
    /// </summary>
    public interface IShowHidable
    {
        /// <summary>Shows this for the element, in the diagram, on behalf of the tool.</summary>
        void Show(GraphObject obj, Diagram diagram, Tool tool);

        /// <summary>Hides this again.</summary>
        void Hide(Diagram diagram, Tool tool);
    }
}
