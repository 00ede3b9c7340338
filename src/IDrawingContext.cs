namespace Northwoods.Go
{
    public interface IDrawingContext
    {
        void CommitTransform();
        void DrawImage(ImageElement pictureElement, double sx, double sy, double? sw, double? sh, double? dx, double? dy, double? dw, double? dh);
        void Scale(double x, double y);
        void Translate(double x, double y);
    }
}
