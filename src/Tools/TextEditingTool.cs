using Northwoods.Go.WinForms;

namespace Northwoods.Go.Tools
{
    /// <summary>
    /// Edits the text of an <see cref="TextBlock.Editable"/> text block in place, in a text box shown over it.
    /// </summary>
    /// <remarks>
    /// A double click on such a block starts it; so does setting <see cref="TextBlock"/> and making the tool the
    /// diagram's <see cref="Diagram.CurrentTool"/>. Enter (single-line), Tab or leaving the editor accepts the
    /// text, Escape cancels.
    /// </remarks>
    public partial class TextEditingTool : Tool
    {
        #region fields

        private TextEditorControl _Editor;

        #endregion

        /// <summary>Constructs the tool, named "TextEditing".</summary>
        public TextEditingTool()
        {
            Name = "TextEditing";
        }

        #region properties

        /// <summary>Gets or sets the text block being edited.</summary>
        public TextBlock TextBlock { get; set; }

        /// <summary>Gets whether the editor is shown and whether its text was refused.</summary>
        public TextEditingState State { get; private set; }

        /// <summary>Gets or sets whether the editor selects all its text when it opens.</summary>
        /// <value>The default is true.</value>
        public bool SelectsTextOnActivate { get; set; } = true;

        /// <summary>Gets or sets the smallest scale of the editor's font, however far the diagram is zoomed out.</summary>
        /// <value>The default is 1.</value>
        public double MinimumEditorScale { get; set; } = 1;

        /// <summary>
        /// Gets or sets a predicate of the block, its old text and the new text; when it returns false the text is
        /// refused and the editor stays open.
        /// </summary>
        public Func<TextBlock, string, string, bool> TextValidation { get; set; }

        // The text box shown over the block.
        internal TextEditorControl Editor => _Editor ??= new TextEditorControl();

        #endregion

        #region methods

        // The editable text block at a point, or null.
        private TextBlock FindEditable(Point p)
        {
            return FindElementAt(p) is TextBlock tb && tb.Editable ? tb : null;
        }

        /// <summary>Starts on a double click of the left button on an editable text block of a diagram that is not read-only.</summary>
        public override bool CanStart()
        {
            if (!IsEnabled || Diagram == null || Diagram.IsReadOnly) return false;
            var e = Diagram.LastInput;
            if (e.Button != 0 || e.ClickCount < 2) return false;
            return FindEditable(e.DocumentPoint) != null;
        }

        /// <summary>Shows the editor as soon as the tool becomes current.</summary>
        public override void DoStart()
        {
            if (!IsActive) DoActivate();
        }

        /// <summary>Shows the editor over the text block.</summary>
        public override void DoActivate()
        {
            var diagram = Diagram;
            TextBlock ??= FindEditable(diagram.LastInput.DocumentPoint);
            if (TextBlock == null || diagram.IsReadOnly || diagram.Control == null)
            {
                StopTool();
                return;
            }
            base.DoActivate();
            State = TextEditingState.Active;
            Editor.Show(TextBlock, diagram, this);
        }

        /// <summary>Hides the editor and forgets the block.</summary>
        public override void DoDeactivate()
        {
            // inactive first: hiding the editor makes it lose the focus, which must not accept again
            base.DoDeactivate();
            // the editor is shown while the state is not None
            if (State != TextEditingState.None) Editor.Hide(Diagram, this);
            State = TextEditingState.None;
            TextBlock = null;
        }

        /// <summary>A press in the diagram while editing accepts the text.</summary>
        public override void DoMouseDown()
        {
            if (IsActive) AcceptText(TextEditingAccept.LostFocus);
        }

        /// <summary>Keeps editing after the release of the double click that started the tool.</summary>
        public override void DoMouseUp()
        {
        }

        /// <summary>
        /// Takes the editor's text: if the <see cref="TextValidation"/> refuses it the state becomes Invalid and the
        /// editor stays open; otherwise the block's text changes (raising TextEdited) and the tool stops.
        /// </summary>
        public void AcceptText(TextEditingAccept reason)
        {
            var tb = TextBlock;
            if (!IsActive || tb == null) return;
            var old = tb.Text ?? "";
            var text = (Editor.Value() as string ?? "").Replace("\r\n", "\n");
            if (TextValidation != null && !TextValidation(tb, old, text))
            {
                State = TextEditingState.Invalid;
                Editor.Show(tb, Diagram, this);
                return;
            }
            State = TextEditingState.Active;
            if (text != old)
            {
                tb.Text = text;
                Diagram.RaiseDiagramEvent(DiagramEventName.TextEdited, tb, old);
            }
            StopTool();
        }

        #endregion
    }
}
