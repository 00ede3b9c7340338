using System.Drawing;
using SkiaSharp;
namespace Northwoods.Go.WinForms
{
    internal partial class ContextSkiaSharp : ContextSkiaSharpBase, IDrawingContext
    {
        public ContextSkiaSharp(Color backColor) { }
        internal SKColor _BackColor;
        internal SKPicture _Picture;
        public void CommitTransform() { throw new NotImplementedException(); }
        public void DrawImage(ImageElement pictureElement, double sx, double sy, double? sw, double? sh, double? dx, double? dy, double? dw, double? dh) { throw new NotImplementedException(); }
        public void Scale(double x, double y) { throw new NotImplementedException(); }
        public void Translate(double x, double y) { throw new NotImplementedException(); }
    }
}
