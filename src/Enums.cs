namespace Northwoods.Go;

/// <summary>
/// This delegate is called during each animation frame to set the animated value(s).
/// </summary>
/// <param name="obj">The object containing the animated value changes.</param>
/// <param name="startValue">The starting value.</param>
/// <param name="endValue">The ending value.</param>
/// <param name="easing">The value of the <see cref="Animation.Easing"/> function.</param>
/// <param name="currentTime">The current time in milliseconds.</param>
/// <param name="duration">The duration of the animation in milliseconds.</param>
/// <param name="animation">The <see cref="Animation"/> instance.</param>
public delegate void AnimationFunction(object obj, object startValue, object endValue, EasingFunction easing, double currentTime, int duration, Animation animation);

/// <summary>
/// This delegate is used by <see cref="Animation.Easing"/> to specify
/// how the value should change during the course of the animation.
/// </summary>
public delegate double EasingFunction(double currentTime, double startValue, double byValue, int duration);

/// <summary>
/// This enumeration describes the style of automatic animations.
/// </summary>
public enum AnimationStyle
{
  /// <summary>The default animations.</summary>
  Default,
  /// <summary>Animate location changes.</summary>
  AnimateLocations,
  /// <summary>Slide the viewport into place while fading the diagram in.</summary>
  CenteringAndFade,
  /// <summary>No animations.</summary>
  None
}

/// <summary>
/// This enumeration is used by <see cref="Diagram.AutoScale"/> to control
/// whether, and how, the whole content of a diagram is automatically zoomed
/// whenever the size of the diagram viewport changes.
/// </summary>
public enum AutoScale
{
  /// <summary>
  /// No automatic scaling.
  /// </summary>
  None,
  /// <summary>
  /// Everything in the diagram should be visible, with uniform scaling.
  /// </summary>
  Uniform,
  /// <summary>
  /// The diagram is scaled uniformly so that the content fills the viewport.
  /// </summary>
  UniformToFill
}

/// <summary>
/// This enumeration controls how <see cref="TextBlock.Text"/> is formatted.
/// </summary>
public enum Format
{
  /// <summary>
  /// Trim leading and trailing space from each line.
  /// </summary>
  Trim,
  /// <summary>
  /// No formatting is done.
  /// </summary>
  None
}

/// <summary>
/// This enumeration describes how a <see cref="Geometry"/> is scaled when the
/// geometry does not have the exact same size as its containing <see cref="Shape"/>.
/// </summary>
public enum GeometryStretch
{
  /// <summary>
  /// Geometry will be scaled according to the default behavior.
  /// </summary>
  Default,
  /// <summary>
  /// Geometry won't be scaled.
  /// </summary>
  None,
  /// <summary>
  /// Geometry will be scaled in the X and Y axes to fill the Shape's area.
  /// </summary>
  Fill,
  /// <summary>
  /// Geometry will be scaled uniformly so that the whole geometry is at maximum
  /// size while fitting in the Shape's area.
  /// </summary>
  Uniform
}

/// <summary>
/// This enumeration lists the known built-in geometries.
/// </summary>
public enum GeometryType
{
  /// <summary>
  /// A straight line.
  /// </summary>
  Line,
  /// <summary>
  /// An ellipse defined in terms of its bounding rectangle.
  /// </summary>
  Ellipse,
  /// <summary>
  /// A rectangle.
  /// </summary>
  Rectangle,
  /// <summary>
  /// A sequence of path figures and segments.
  /// </summary>
  Path
}

/// <summary>
/// The names of diagram events.
/// </summary>
public enum DiagramEventName
{
  /// <exclude />
  [Undocumented]
  None,

  /// <summary>
  /// An initial animation is about to start.
  /// </summary>
  InitialAnimationStarting,
  /// <summary>
  /// An animation is about to start.
  /// </summary>
  AnimationStarting,
  /// <summary>
  /// An animation has finished.
  /// </summary>
  AnimationFinished,
  /// <summary>
  /// The user has single-clicked or single-tapped in the background of the diagram.
  /// </summary>
  BackgroundSingleClicked,
  /// <summary>
  /// The user has double-clicked or double-tapped in the background of the diagram.
  /// </summary>
  BackgroundDoubleClicked,
  /// <summary>
  /// The user has context-clicked or context-tapped in the background of the diagram.
  /// </summary>
  BackgroundContextClicked,
  /// <summary>
  /// The selection is about to change.
  /// </summary>
  ChangingSelection,
  /// <summary>
  /// The selection has changed.
  /// </summary>
  ChangedSelection,
  /// <summary>
  /// The user has cut or copied the selection to the clipboard.
  /// </summary>
  ClipboardChanged,
  /// <summary>
  /// The user has pasted via the clipboard.
  /// </summary>
  ClipboardPasted,
  /// <summary>
  /// The document bounds of the diagram have changed.
  /// </summary>
  DocumentBoundsChanged,
  /// <summary>
  /// The user has dropped objects from outside of the diagram.
  /// </summary>
  ExternalObjectsDropped,
  /// <summary>
  /// The diagram control has just gained focus.
  /// </summary>
  GainedFocus,
  /// <summary>
  /// The initial layout of the diagram has completed.
  /// </summary>
  InitialLayoutCompleted,
  /// <summary>
  /// A layout has completed.
  /// </summary>
  LayoutCompleted,
  /// <summary>
  /// The user has finished drawing a new <see cref="Link"/> from one port to another.
  /// </summary>
  LinkDrawn,
  /// <summary>
  /// The user has finished reconnecting one end of an existing <see cref="Link"/>.
  /// </summary>
  LinkRelinked,
  /// <summary>
  /// The user has changed the route of a <see cref="Link"/>.
  /// </summary>
  LinkReshaped,
  /// <summary>
  /// The diagram control just lost focus.
  /// </summary>
  LostFocus,
  /// <summary>
  /// The diagram's <see cref="Diagram.IsModified"/> property has changed.
  /// </summary>
  Modified,
  /// <summary>
  /// The user has single-clicked or single-tapped on an object in the diagram.
  /// </summary>
  ElementSingleClicked,
  /// <summary>
  /// The user has double-clicked or double-tapped on an object in the diagram.
  /// </summary>
  ElementDoubleClicked,
  /// <summary>
  /// The user has context-clicked or context-tapped on an object in the diagram.
  /// </summary>
  ElementContextClicked,
  /// <summary>
  /// The user has inserted a new Part.
  /// </summary>
  PartCreated,
  /// <summary>
  /// The user has completed the resizing of a Part.
  /// </summary>
  PartResized,
  /// <summary>
  /// The user has completed the rotating of a Part.
  /// </summary>
  PartRotated,
  /// <summary>
  /// The user has completed the moving of a selection.
  /// </summary>
  SelectionMoved,
  /// <summary>
  /// The user has completed the copying of a selection.
  /// </summary>
  SelectionCopied,
  /// <summary>
  /// The user has completed the deletion of a selection.
  /// </summary>
  SelectionDeleted,
  /// <summary>
  /// The user is about to delete a selection.
  /// </summary>
  SelectionDeleting,
  /// <summary>
  /// The user has grouped selected parts.
  /// </summary>
  SelectionGrouped,
  /// <summary>
  /// The user has ungrouped selected groups.
  /// </summary>
  SelectionUngrouped,
  /// <summary>
  /// A subgraph has been collapsed.
  /// </summary>
  SubGraphCollapsed,
  /// <summary>
  /// A subgraph has been expanded.
  /// </summary>
  SubGraphExpanded,
  /// <summary>
  /// The user has edited the text of a <see cref="TextBlock"/>.
  /// </summary>
  TextEdited,
  /// <summary>
  /// A subtree has been collapsed.
  /// </summary>
  TreeCollapsed,
  /// <summary>
  /// A subtree has been expanded.
  /// </summary>
  TreeExpanded,
  /// <summary>
  /// The displayed area of a diagram viewport has changed.
  /// </summary>
  ViewportBoundsChanged,
  /// <exclude />
  [Undocumented]
  InvalidateDraw
}

/// <summary>
/// This enumeration describes the style of a font.
/// </summary>
[Flags]
public enum FontStyle
{
  /// <summary>
  /// Upright, not italic letters.
  /// </summary>
  Regular = 0,
  /// <summary>
  /// Italicized letters.
  /// </summary>
  Italic = 1  // used as a flag
}

/// <summary>
/// This enumeration describes the weight of a font.
/// </summary>
public enum FontWeight
{
  /// <summary>
  /// A light font weight.
  /// </summary>
  Light,
  /// <summary>
  /// A regular font weight.
  /// </summary>
  Regular,
  /// <summary>
  /// A bold font weight.
  /// </summary>
  Bold
}

/// <summary>
/// This enumeration describes how an object is flipped.
/// </summary>
public enum Flip
{
  /// <summary>
  /// No flipping.
  /// </summary>
  None,
  /// <summary>
  /// Flip vertically.
  /// </summary>
  Vertical,
  /// <summary>
  /// Flip horizontally.
  /// </summary>
  Horizontal,
  /// <summary>
  /// Flip both vertically and horizontally.
  /// </summary>
  Both
}

/// <summary>
/// This enumeration lists the color spaces that may be used when computing color lightness.
/// </summary>
public enum ColorSpace
{
  /// <summary>
  /// The Lab color space.
  /// </summary>
  Lab,
  /// <summary>
  /// The Hue-Saturation-Lightness color space.
  /// </summary>
  HSL
}

/// <summary>
/// Determine how a font size should be interpreted for a <see cref="TextBlock"/> object.
/// </summary>
public enum FontUnit
{
  /// <summary> Font size expressed in pixels. </summary>
  Pixel,
  /// <summary> Font size expressed in points. </summary>
  Point
}

/// <summary>
/// This enumeration controls how a node decides whether it should be collapsed
/// based on its parent nodes.
/// </summary>
[Undocumented]
public enum CollapsePolicy
{
  /// <summary>
  /// The node is collapsed based on its tree parent node.
  /// </summary>
  TreeParent,
  /// <summary>
  /// The node is collapsed when all parent nodes say it should collapse the node.
  /// </summary>
  AllParents,
  /// <summary>
  /// The node is collapsed if any one parent node says it should collapse the node.
  /// </summary>
  AnyParents,
}

/// <summary>
/// This enumeration determines how a cycle will be detected by functions that have a "CycleMode" parameter.
/// </summary>
public enum CycleMode
{
  /// <summary>
  /// All cycles are allowed.
  /// </summary>
  All,
  /// <summary>Directed cycles are not allowed.</summary>
  NotDirected,
  /// <exclude />
  [Undocumented]
  NotDirectedFast,
  /// <summary>Undirected cycles are not allowed.</summary>
  NotUndirected,
  /// <summary>Only destination-tree structures are allowed.</summary>
  DestinationTree,
  /// <summary>Only source-tree structures are allowed.</summary>
  SourceTree
}
