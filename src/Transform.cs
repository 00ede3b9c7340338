namespace Northwoods.Go
{
    public partial class Transform
    {
        public Transform() { }
        public double Dx { get; set; }
        public double Dy { get; set; }
        public double M11 { get; set; }
        public double M12 { get; set; }
        public double M21 { get; set; }
        public double M22 { get; set; }
        public Point TransformPoint(Point p) { throw new NotImplementedException(); }
        public Rect TransformRect(Rect r) { throw new NotImplementedException(); }
        public void Rotate(double angle) { throw new NotImplementedException(); }
        public void Scale(double x, double y) { throw new NotImplementedException(); }
        public void Set(double m11, double m12, double m21, double m22, double dx, double dy) { throw new NotImplementedException(); }
        public void Translate(double x, double y) { throw new NotImplementedException(); }
    }
}
