namespace Northwoods.Go
{
    /// <summary>
    /// A GraphObject that shows a string in a <see cref="Font"/>, one line per newline when <see cref="IsMultiline"/>.
    /// </summary>
    public partial class TextBlock : GraphObject
    {
        #region fields
        private string _Text = "";
        private Font _Font = new Font();
        private Brush _Stroke = new Brush("black");
        private TextAlign _TextAlign = TextAlign.Start;
        private bool _IsMultiline = true;
        private bool _Editable;
        // the lines as drawn
        internal List<string> _ArrText;
        // the height of one line in the font, found by the last measure
        private double _LineHeight;
        #endregion

        /// <summary>Creates an empty TextBlock.</summary>
        public TextBlock() { }

        /// <summary>Creates a TextBlock showing text.</summary>
        public TextBlock(string text) { _Text = text ?? ""; }

        #region properties
        /// <summary>Gets or sets the string shown.</summary>
        public string Text
        {
            get { return _Text; }
            set
            {
                if (value == null) value = "";
                var old = _Text;
                if (old != value)
                {
                    _Text = value;
                    RaiseChanged("Text", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the font of the text.</summary>
        public Font Font
        {
            get { return _Font; }
            set
            {
                var old = _Font;
                if (old != value)
                {
                    if (value == null) Trace.Error("TextBlock.Font must not be null");
                    _Font = value;
                    RaiseChanged("Font", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the brush of the text (black by default).</summary>
        public Brush Stroke
        {
            get { return _Stroke; }
            set
            {
                var old = _Stroke;
                if (old != value)
                {
                    _Stroke = value;
                    RaiseChanged("Stroke", old, value);
                    InvalidateDraw();
                }
            }
        }

        /// <summary>Gets or sets how each line is aligned within the block.</summary>
        public TextAlign TextAlign
        {
            get { return _TextAlign; }
            set
            {
                var old = _TextAlign;
                if (old != value)
                {
                    _TextAlign = value;
                    RaiseChanged("TextAlign", old, value);
                    InvalidateDraw();
                }
            }
        }

        /// <summary>Gets or sets whether newlines start new lines (true by default); otherwise the text is one line.</summary>
        public bool IsMultiline
        {
            get { return _IsMultiline; }
            set
            {
                var old = _IsMultiline;
                if (old != value)
                {
                    _IsMultiline = value;
                    RaiseChanged("IsMultiline", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Whether the user may edit the text in place.</summary>
        public bool Editable
        {
            get { return _Editable; }
            set
            {
                var old = _Editable;
                if (old != value)
                {
                    _Editable = value;
                    RaiseChanged("Editable", old, value);
                }
            }
        }
        #endregion

        #region measure and draw
        private protected override void MeasureProtected(double width, double height, double minw = 0, double minh = 0)
        {
            var lines = new List<string>();
            if (_IsMultiline)
            {
                foreach (var line in _Text.Split('\n')) lines.Add(line.TrimEnd('\r'));
            }
            else
            {
                lines.Add(_Text.Replace("\r", "").Replace('\n', ' '));
            }
            _ArrText = lines;
            double w = 0;
            double lh = 0;
            foreach (var line in lines)
            {
                var sz = ContextSkiaSharpBase.MeasureText(line, _Font);
                w = Math.Max(w, sz.Width);
                lh = sz.Height;
            }
            _LineHeight = lh;
            var size = _ComputeSize(width, height, minw, minh, w, lh * lines.Count);
            _NaturalBounds = new Rect(0, 0, size.Width, size.Height);
            _MeasureRect(0, 0, size.Width, size.Height);
        }

        internal override void DrawProtected(IDrawingContext context, Diagram diagram)
        {
            var lines = _ArrText;
            if (lines == null || _Stroke == null) return;
            var nb = NaturalBounds;
            context.Font = _Font;
            context.TextAlign = _TextAlign;
            _SetBrush(context, _Stroke, nb, true);
            // the x of each line is where its alignment anchors it
            double x = nb.X;
            switch (_TextAlign)
            {
                case TextAlign.Center: x += nb.Width / 2; break;
                case TextAlign.Right:
                case TextAlign.End: x += nb.Width; break;
            }
            double ascent = ContextSkiaSharpBase.MeasureAscent(_Font);
            double y = nb.Y;
            foreach (var line in lines)
            {
                if (line.Length > 0) context.FillText(line, x, y, y + ascent);
                y += _LineHeight;
            }
        }
        #endregion
    }
}
