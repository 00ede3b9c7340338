using System.Collections.Generic;

namespace Northwoods.Go
{
  /// <summary>
  /// LinkBundles are used for multiple links connected between two nodes.
  /// </summary>
	internal class LinkBundle
  {
    private bool _Invalid = false;
    private bool _IsUndoingRedoing = false;

    /// <summary>
    /// Node1
    /// </summary>
    public Node Node1;
    /// <summary>
    /// Port1Id
    /// </summary>
    public string PortId1;
    /// <summary>
    /// Node2
    /// </summary>
    public Node Node2;
    /// <summary>
    /// Port2Id
    /// </summary>
    public string PortId2;

    /// <summary>
    /// Links
    /// </summary>
    public List<Link> Links;

    /// <summary>
    /// Constructor
    /// </summary>
    public LinkBundle(Node node1, string port1, Node node2, string port2)
    {
      this.Node1 = node1;
      this.PortId1 = port1;
      this.Node2 = node2;
      this.PortId2 = port2;
      this.Links = new List<Link>();
    }

    /// <summary>
    /// Invalidate
    /// </summary>
    public void Invalidate()
    {
      // Register with the diagram only on the first call while valid, so repeated invalidations
      // add this bundle to the diagram's set once.
      if (!_Invalid)
      {
        var arr = this.Links;
        if (arr.Count > 0)
        {
          var link0 = arr[0];
          var diagram = link0.Diagram;
          if (diagram != null)
          {
            diagram._InvalidLinkBundles.Add(this);
            // Validate runs later, so the undo/redo state is captured now, while the change that
            // invalidated the bundle is still in progress.
            _IsUndoingRedoing = diagram.UndoManager.IsUndoingRedoing;
          }
        }
      }

      _Invalid = true;
    }

    /// <summary>
    /// Validate
    /// </summary>
    public void Validate()
    {
      if (_Invalid)
      {
        // Cleared before arranging, so an Invalidate made during arranging marks the bundle again.
        _Invalid = false;
        var arr = this.Links;
        if (arr.Count > 0)
        {
          var link0 = arr[0];
          var diagram = link0.Diagram;
          // Arrange smoothly only when there is no diagram, or after the initial layout and
          // outside an undo or redo.
          var smooth = diagram == null || (diagram.IsInitialLayoutCompleted && !_IsUndoingRedoing);
          _IsUndoingRedoing = false;
          link0.ArrangeBundledLinks(this.Links, smooth);
          // after arranging them, get rid of this temporary LinkBundle if there only one left
          if (arr.Count == 1)
          {
            link0._Bundle = null;
            arr.Clear();
          }
        }
        // if the bundle is now empty, remove this LinkBundle object
        if (arr.Count == 0)
        {
          // An empty bundle is detached from both end nodes.
          this.Node1.RemoveBundle(this);
          this.Node2.RemoveBundle(this);
        }
      }
    }
	}
}
