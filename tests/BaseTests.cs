/*
 * Exercises the library's geometry value types with xUnit facts: points resolved at spots of
 * rects, a composed transform and its inverse, union, intersection, inflation and containment of
 * rects, the kinds of Spot, and the exception Trace.RangeError builds. Each fact makes its own
 * values, so the facts share no state.
 */
using Xunit;

namespace Northwoods.Go.Tests
{
    public class BaseTests
    {
        [Fact]
        public void SpotPanelGeometryThroughRectSpotAndTransform()
        {
            // A child rect placed at a spot of its panel, then rotated and scaled as a panel transform would.
            var panel = new Rect(10, 20, 100, 50);
            // BottomRight resolves to x + 1·width and y + 1·height: 10 + 100 = 110 and 20 + 50 =
            // 70.
            var p = Point.SetSpot(panel, Spot.BottomRight);
            Assert.Equal(new Point(110, 70), p);
            // The spot's offsets are added after its fractions: x = 10 + 0·100 + 4 = 14 and y = 20
            // + 1·50 − 3 = 67.
            Assert.Equal(new Point(14, 67), Point.SetSpot(panel, new Spot(0, 1, 4, -3)));
            var child = new Rect(p.X - 10, p.Y - 5, 20, 10);
            var t = new Transform();
            t.Translate(5, 0);
            t.Rotate(90);
            t.Scale(2, 1);
            // (x, y) -> scale -> rotate 90 clockwise (x, y) -> (-y, x) -> translate.
            Assert.True(t.TransformPoint(new Point(1, 0)).EqualsApprox(new Point(5, 2)));
            // TransformRect yields the bounds of the mapped child (100,65)–(120,75). Scaling gives
            // x in 200..240. The rotation makes x' = −y, in −75..−65, and y' = x, in 200..240. The
            // translation then shifts x to −70..−60.
            var b = t.TransformRect(child);
            Assert.True(b.EqualsApproxClose(new Rect(-70, 200, 10, 40)));
            // Invert changes t in place, so the next call maps the point back to the original.
            t.Invert();
            Assert.True(t.TransformPoint(new Point(5, 2)).EqualsApprox(new Point(1, 0)));
        }

        [Fact]
        public void RectUnionIgnoresNoRectAndGrowsFromEmpty()
        {
            var r = new Rect(0, 0, 10, 10);
            Assert.Equal(r, r.Union(Rect.NoRect));
            Assert.Equal(r, Rect.NoRect.Union(r));
            Assert.Equal(new Rect(5, 5, 0, 0), Rect.NoRect.Union(new Point(5, 5)));
            Assert.Equal(new Rect(0, 0, 20, 15), r.Union(new Point(20, 15)));
            // Only x grows, to −5, so the width becomes 15; y = 2 already lies inside.
            Assert.Equal(new Rect(-5, 0, 15, 10), r.UnionNoCheck(-5, 2, 0, 0));
            Assert.False(Rect.NoRect.IsReal());
            Assert.False(new Rect(0, 0, double.PositiveInfinity, 1).IsReal());
        }

        [Fact]
        public void RectIntersectInflateContains()
        {
            var r = new Rect(0, 0, 10, 10);
            Assert.Equal(new Rect(5, 5, 5, 5), r.Intersect(5, 5, 10, 10));
            var none = r.Intersect(20, 20, 5, 5);
            Assert.Equal(0, none.Width);
            Assert.Equal(0, none.Height);
            Assert.Equal(new Rect(-2, -1, 14, 12), r.Inflate(2, 1));
            Assert.Equal(new Rect(5, 5, 0, 0), r.Inflate(-8, -8));
            Assert.True(Rect.Contains(0, 0, 10, 10, 10, 10));
            Assert.False(Rect.Contains(0, 0, 10, 10, double.NaN, 5));
            Assert.True(Rect.Contains(0, 0, 10, 10, 2, 2, 8, 8));
            Assert.False(Rect.Contains(0, 0, 10, 10, 2, 2, 9, 8));
        }

        [Fact]
        public void SpotKinds()
        {
            Assert.Equal(Spot.Default, default(Spot));
            Assert.NotEqual(Spot.Default, Spot.None);
            Assert.False(Spot.Default.IsSpot());
            Assert.False(Spot.None.IsSide());
            Assert.True(Spot.LeftSide.IsSide());
            Assert.True(Spot.TopLeft.IsSpot());
            Assert.False(Spot.TopLeft.IsDefault());
            // The direction to (-1,-1) is reported as 225 degrees rather than −135.
            Assert.Equal(225, new Point(0, 0).Direction(new Point(-1, -1)), 6);
        }

        [Fact]
        public void TraceRangeErrorThrowsNamingValueRangeAndProperty()
        {
            var ex = Assert.Throws<ArgumentOutOfRangeException>(() => Trace.RangeError(-2.5, ">= 0", typeof(ColumnDefinition), "MinWidth"));
            Assert.Contains("ColumnDefinition.MinWidth", ex.Message);
            Assert.Contains(">= 0", ex.Message);
            Assert.Contains("-2.5", ex.Message);
        }
    }
}
