namespace Northwoods.Go
{
    /// <summary>
    /// A 2D affine matrix: a point (x, y) maps to (M11*x + M21*y + Dx, M12*x + M22*y + Dy).
    /// Rotate, Scale and Translate multiply onto the right, so they apply before the existing transform.
    /// </summary>
    public class Transform
    {
        /// <summary>Creates an identity transform.</summary>
        public Transform() { Reset(); }

        #region properties
        /// <summary>The x scale / rotation component.</summary>
        public double M11 { get; set; }
        /// <summary>The y skew / rotation component.</summary>
        public double M12 { get; set; }
        /// <summary>The x skew / rotation component.</summary>
        public double M21 { get; set; }
        /// <summary>The y scale / rotation component.</summary>
        public double M22 { get; set; }
        /// <summary>The x translation.</summary>
        public double Dx { get; set; }
        /// <summary>The y translation.</summary>
        public double Dy { get; set; }
        #endregion

        #region methods
        /// <summary>Sets all six values.</summary>
        public void Set(double m11, double m12, double m21, double m22, double dx, double dy)
        {
            M11 = m11; M12 = m12; M21 = m21; M22 = m22; Dx = dx; Dy = dy;
        }

        /// <summary>Makes this the identity transform.</summary>
        public void Reset() { Set(1, 0, 0, 1, 0, 0); }

        /// <summary>Multiplies t onto the right of this transform, so t applies first.</summary>
        public void Multiply(Transform t) => Multiply(t.M11, t.M12, t.M21, t.M22, t.Dx, t.Dy);

        // multiplies the matrix (m11, m12, m21, m22, dx, dy) onto the right of this transform
        internal void Multiply(double m11, double m12, double m21, double m22, double dx, double dy)
        {
            Set(M11 * m11 + M21 * m12,
                M12 * m11 + M22 * m12,
                M11 * m21 + M21 * m22,
                M12 * m21 + M22 * m22,
                M11 * dx + M21 * dy + Dx,
                M12 * dx + M22 * dy + Dy);
        }

        /// <summary>Turns this transform into its inverse (left unchanged if it cannot be inverted).</summary>
        public void Invert()
        {
            double det = M11 * M22 - M12 * M21;
            if (det == 0 || !Util.IsFinite(det)) return;
            double i11 = M22 / det;
            double i12 = -M12 / det;
            double i21 = -M21 / det;
            double i22 = M11 / det;
            double idx = -(i11 * Dx + i21 * Dy);
            double idy = -(i12 * Dx + i22 * Dy);
            Set(i11, i12, i21, i22, idx, idy);
        }

        /// <summary>Rotates by angle degrees (clockwise, since Y grows downward).</summary>
        public void Rotate(double angle)
        {
            if (angle == 0) return;
            double r = angle * Math.PI / 180;
            double c = Math.Cos(r);
            double s = Math.Sin(r);
            // Exact values at the right angles keep the corners of rotated rectangles exact.
            if (angle % 90 == 0) { c = Math.Round(c); s = Math.Round(s); }
            double n11 = M11 * c + M21 * s;
            double n12 = M12 * c + M22 * s;
            double n21 = -M11 * s + M21 * c;
            double n22 = -M12 * s + M22 * c;
            M11 = n11; M12 = n12; M21 = n21; M22 = n22;
        }

        /// <summary>Scales by x horizontally and y vertically.</summary>
        public void Scale(double x, double y)
        {
            M11 *= x; M12 *= x;
            M21 *= y; M22 *= y;
        }

        /// <summary>Translates by x and y.</summary>
        public void Translate(double x, double y)
        {
            Dx += M11 * x + M21 * y;
            Dy += M12 * x + M22 * y;
        }

        /// <summary>Returns the point p transformed.</summary>
        public Point TransformPoint(Point p)
        {
            return new Point(M11 * p.X + M21 * p.Y + Dx, M12 * p.X + M22 * p.Y + Dy);
        }

        /// <summary>Returns the bounds of the rectangle's four transformed corners.</summary>
        public Rect TransformRect(Rect r)
        {
            var p1 = TransformPoint(new Point(r.X, r.Y));
            var p2 = TransformPoint(new Point(r.Right, r.Y));
            var p3 = TransformPoint(new Point(r.X, r.Bottom));
            var p4 = TransformPoint(new Point(r.Right, r.Bottom));
            return new Rect(p1.X, p1.Y, 0, 0).UnionNoCheck(p2.X, p2.Y, 0, 0).UnionNoCheck(p3.X, p3.Y, 0, 0).UnionNoCheck(p4.X, p4.Y, 0, 0);
        }
        #endregion
    }
}
