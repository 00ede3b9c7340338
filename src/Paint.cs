using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Northwoods.Go
{
    // An abstract class for built-in paints.
    /// <summary>
    /// An abstract class for built-in paints.
    /// </summary>
    /// <remarks>
    /// They cannot be modified so defining <see cref="Brush"/> properties to be instances of <see cref="Paint"/> is safe for sharing.
    /// </remarks>
    public abstract class Paint : ICloneable
    {
        /// <summary>
        /// Return a paint that is a lightened version.
        /// </summary>
        public abstract Paint Lighten(double fraction, ColorSpace mode);

        /// <summary>
        /// Return a paint that is a darkened version.
        /// </summary>
        public abstract Paint Darken(double fraction, ColorSpace mode);

        /// <summary>
        /// Produces a copy of this <see cref="Paint"/>, using a memberwise clone and CloneProtected().
        /// Override the CloneProtected method rather than this method.
        /// </summary>
        /// <returns>
        /// A new copy of this Paint.
        /// </returns>
        public virtual object Clone()
        {
            // The memberwise copy shares every reference field. CloneProtected is where a subclass
            // would replace any field that needs its own copy.
            var copy = (Paint)this.MemberwiseClone();
            CloneProtected(copy);
            return copy;
        }

        /// <summary>
        /// Copy any clonable fields into parameter 'p'.
        /// </summary>
        public virtual void CloneProtected(Paint p) { }

        /// <summary>
        /// Return a string representation of this Paint.
        /// </summary>
        public override string ToString()
        {
            return "Paint";
        }
    }

    // A wrapper around a plain Color string.
    /// <summary>
    /// This class holds a plain color string.
    /// </summary>
    /// <remarks>
    /// This class is used either directly as a Paint or within a GradientPaint.
    /// </remarks>
    public sealed class SolidPaint : Paint
    {
        /// <summary>
        /// The constructor is private, so instances come only from Create, which turns a null
        /// colour into a null paint instead of a SolidPaint with no colour.
        /// </summary>
        private SolidPaint(string color)
        {
            Color = color;
        }

        internal static SolidPaint Create(string color)
        {
            if (color == null) return null;
            return new SolidPaint(color);
        }

        /// <summary>
        /// Gets the color of this solid paint.
        /// </summary>
        public string Color { get; }

        /// <inheritdoc />
        public override Paint Lighten(double fraction, ColorSpace mode)
        {
            // If Colors.Lighten returns null, this returns null rather than a paint.
            return Create(Colors.Lighten(Color, fraction, mode));
        }

        /// <inheritdoc />
        public override Paint Darken(double fraction, ColorSpace mode)
        {
            return Create(Colors.Darken(Color, fraction, mode));
        }

        /// <inheritdoc />
        public override void CloneProtected(Paint copy)
        {
            base.CloneProtected(copy);
        }

        /// <summary>
        /// Create a string representation of this paint.
        /// </summary>
        public override string ToString()
        {
            return "SolidPaint(" + Color + ")";
        }

        /// <summary>
        /// Test for equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            var p = obj as SolidPaint;
            // Equality is by colour string only, so different spellings of the same colour compare
            // unequal. GetHashCode uses the same string, which keeps the two consistent.
            return (p != null && this.Color == p.Color);
        }

        /// <summary>
        /// Create a hash code for this paint.
        /// </summary>
        public override int GetHashCode()
        {
            return -1200350280 + EqualityComparer<string>.Default.GetHashCode(Color);
        }
    }

    /// <summary>
    /// This class holds gradient color stops.
    /// </summary>
    /// <remarks>
    /// This class is used either directly as a Paint or as part of a Brush.
    /// </remarks>
    public abstract class GradientPaint : Paint
    {
        /// <summary>
        /// Nothing in this class changes this flag.
        /// </summary>
        internal bool Constructed = false;

        /// <summary>
        /// Constructs a gradient paint from an existing set of color stops.
        /// </summary>
        /// <param name="stops">The gradient color stops.</param>
        public GradientPaint(IDictionary<float, string> stops) : this(stops, Spot.Top, Spot.Bottom) { }

        /// <summary>
        /// Constructs a gradient paint from an existing set of color stops and specific start and end positions.
        /// </summary>
        /// <param name="stops">The gradient color stops.</param>
        /// <param name="start">The start spot of the gradient.</param>
        /// <param name="end">The end spot of the gradient.</param>
        public GradientPaint(IDictionary<float, string> stops, Spot start, Spot end)
        {
            // Every position must lie in 0..1. In debug mode each non-null colour is also checked.
            // Null colours are always accepted.
            foreach (var entry in stops)
            {
                var loc = entry.Key;
                var color = entry.Value;
                if (!Util.IsFinite(loc) || loc > 1.0f || loc < 0.0f) Trace.RangeError(loc, "0 <= loc <= 1", "GradientPaint.ColorStops:loc");
                if (Diagram.Debug && color != null && !Brush.IsValidColor(color)) Trace.Error("Color \"" + color + "\" is not a valid color string for GradientPaint.ColorStops");
            }
            this.Start = start;
            this.End = end;
            // The stops are copied into an immutable dictionary, so later changes to the caller's
            // dictionary do not affect this paint. A null stops argument fails at the foreach
            // above, before this copy.
            this.ColorStops = stops.ToImmutableDictionary();
        }

        /// <summary>
        /// Constructs a gradient paint from an array of stop pairs (tuple containing a number and a color as a string).
        /// </summary>
        /// <param name="stops">The gradient color stops.</param>
        public GradientPaint((float, string)[] stops) : this(stops, Spot.Top, Spot.Bottom) { }

        /// <summary>
        /// Constructs a gradient paint from an array of stop pairs (tuple containing a number and a color as a string) and specific start and end positions.
        /// </summary>
        /// <param name="stops">The gradient color stops.</param>
        /// <param name="start">The start spot of the gradient.</param>
        /// <param name="end">The end spot of the gradient.</param>
        public GradientPaint((float, string)[] stops, Spot start, Spot end)
        {
            // A builder is used because an array can hold the same position twice. Assigning by
            // index keeps the last colour for a repeated position instead of throwing.
            var b = ImmutableDictionary.CreateBuilder<float, string>();
            foreach (var entry in stops)
            {
                var loc = entry.Item1;
                var color = entry.Item2;
                if (!Util.IsFinite(loc) || loc > 1.0f || loc < 0.0f) Trace.RangeError(loc, "0 <= loc <= 1", "GradientPaint.ColorStops:loc");
                if (Diagram.Debug && color != null && !Brush.IsValidColor(color)) Trace.Error("Color \"" + color + "\" is not a valid color string for GradientPaint.ColorStops");
                b[loc] = color;
            }
            this.Start = start;
            this.End = end;
            this.ColorStops = b.ToImmutable();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public GradientPaint(GradientPaint p)
        {
            this.Start = p.Start;
            this.End = p.End;
            // This makes a fresh immutable copy. The source's stops are already immutable, so
            // sharing them would be equivalent.
            this.ColorStops = p.ColorStops.ToImmutableDictionary();
        }

        /// <summary>
        /// Gets the start spot of the gradient.
        /// </summary>
        /// <value>
        /// A Spot location on the shape.
        /// </value>
        public Spot Start { get; }

        /// <summary>
        /// Gets the end spot of the gradient.
        /// </summary>
        /// <value>
        /// A Spot location on the shape.
        /// </value>
        public Spot End { get; }

        /// <summary>
        /// This is the mapping from normalized 0-1 positions along the gradient line to color strings.
        /// </summary>
        /// <value>
        /// Stop list.
        /// </value>
        public ImmutableDictionary<float, string> ColorStops { get; }

        /// <summary>
        /// Only colours change; positions are kept. The defaults, 0.2 in Lab space, apply only when
        /// called without arguments.
        /// </summary>
        private protected ImmutableDictionary<float, string> LightenedStops(double fraction = 0.2, ColorSpace mode = ColorSpace.Lab)
        {
            var b = ImmutableDictionary.CreateBuilder<float, string>();
            foreach (var entry in ColorStops)
            {
                b[entry.Key] = Colors.Lighten(entry.Value, fraction, mode);
            }
            return b.ToImmutable();
        }

        private protected ImmutableDictionary<float, string> DarkenedStops(double fraction = 0.2, ColorSpace mode = ColorSpace.Lab)
        {
            var b = ImmutableDictionary.CreateBuilder<float, string>();
            foreach (var entry in ColorStops)
            {
                b[entry.Key] = Colors.Darken(entry.Value, fraction, mode);
            }
            return b.ToImmutable();
        }
    }

    /// <summary>
    /// This kind of gradient renders a color blend along a line.
    /// </summary>
    /// <remarks>
    /// This class is used either directly as a Paint or as part of a Brush.
    /// </remarks>
    public sealed class LinearGradientPaint : GradientPaint
    {
        /// <inheritdoc />
        public LinearGradientPaint(IDictionary<float, string> stops) : base(stops) { }

        /// <inheritdoc />
        public LinearGradientPaint(IDictionary<float, string> stops, Spot start, Spot end) : base(stops, start, end) { }

        /// <inheritdoc />
        public LinearGradientPaint((float, string)[] stops) : base(stops) { }

        /// <inheritdoc />
        public LinearGradientPaint((float, string)[] stops, Spot start, Spot end) : base(stops, start, end) { }

        /// <inheritdoc />
        public LinearGradientPaint(LinearGradientPaint p) : base(p) { }

        /// <summary>
        /// Return a paint that is a lightened version.
        /// </summary>
        public override Paint Lighten(double fraction = 0.2, ColorSpace mode = ColorSpace.Lab)
        {
            // Passing the unchanged Start and End keeps the gradient geometry. Only the colours
            // are transformed.
            return new LinearGradientPaint(LightenedStops(fraction, mode), Start, End);
        }

        /// <summary>
        /// Return a paint that is a darkened version.
        /// </summary>
        public override Paint Darken(double fraction = 0.2, ColorSpace mode = ColorSpace.Lab)
        {
            return new LinearGradientPaint(DarkenedStops(fraction, mode), Start, End);
        }

        /// <summary>
        /// Return a string representation of this paint.
        /// </summary>
        public override string ToString()
        {
            var str = "LinearGradientPaint(";
            str += "Start: " + Start.ToString() + ", End: " + End.ToString();
            if (ColorStops != null)
            {
                str += ", ColorStops: [";
                foreach (var entry in ColorStops)
                {
                    str += " " + entry.Key.ToString() + ":" + entry.Value;
                }
                str += " ]";
            }
            str += ")";
            return str;
        }
    }

    /// <summary>
    /// Gradient rendering a color blend that circles outwards, radially spreading from a center start point point to its surrounding edges.
    /// </summary>
    /// <remarks>
    /// This class is used either directly as a Paint or as part of a Brush.
    /// </remarks>
    public class RadialGradientPaint : GradientPaint
    {
        /// <inheritdoc />
        public RadialGradientPaint(IDictionary<float, string> stops) : this(stops, Spot.Center, Spot.Center) { }

        /// <inheritdoc />
        public RadialGradientPaint(IDictionary<float, string> stops, Spot start) : this(stops, start, Spot.Center) { }

        /// <inheritdoc />
        public RadialGradientPaint(IDictionary<float, string> stops, Spot start, Spot end) : base(stops, start, end)
        {
            // These match the defaults that the radius constructors use: start radius 0 and end
            // radius NaN.
            this.StartRadius = 0.0f;
            this.EndRadius = Double.NaN;
        }

        /// <inheritdoc />
        public RadialGradientPaint(IDictionary<float, string> stops, double startRadius) : this(stops, Spot.Center, Spot.Center, startRadius, Double.NaN) { }

        /// <inheritdoc />
        public RadialGradientPaint(IDictionary<float, string> stops, double startRadius, double endRadius) : this(stops, Spot.Center, Spot.Center, startRadius, endRadius) { }

        /// <inheritdoc />
        public RadialGradientPaint(IDictionary<float, string> stops, Spot start, double startRadius) : this(stops, start, Spot.Center, startRadius, Double.NaN) { }

        /// <inheritdoc />
        public RadialGradientPaint(IDictionary<float, string> stops, Spot start, Spot end, double startRadius, double endRadius) : base(stops, start, end)
        {
            if (!Util.IsFinite(startRadius) || startRadius < 0) Trace.RangeError(startRadius, ">= zero", "RadialGradientPaint.StartRadius");
            // NaN passes this check on purpose because it is the "not given" value. Only
            // infinities and negative values are rejected.
            if (Double.IsInfinity(endRadius) || endRadius < 0) Trace.RangeError(endRadius, ">= zero", "RadialGradientPaint.EndRadius");
            this.StartRadius = startRadius;
            this.EndRadius = endRadius;
        }

        /// <inheritdoc />
        public RadialGradientPaint((float, string)[] stops) : this(stops, Spot.Center, Spot.Center) { }

        /// <inheritdoc />
        public RadialGradientPaint((float, string)[] stops, Spot start) : this(stops, start, Spot.Center) { }

        /// <inheritdoc />
        public RadialGradientPaint((float, string)[] stops, Spot start, Spot end) : base(stops, start, end)
        {
            this.StartRadius = 0.0f;
            this.EndRadius = Double.NaN;
        }

        /// <inheritdoc />
        public RadialGradientPaint((float, string)[] stops, double startRadius) : this(stops, Spot.Center, Spot.Center, startRadius, Double.NaN) { }

        /// <inheritdoc />
        public RadialGradientPaint((float, string)[] stops, double startRadius, double endRadius) : this(stops, Spot.Center, Spot.Center, startRadius, endRadius) { }

        /// <inheritdoc />
        public RadialGradientPaint((float, string)[] stops, Spot start, double startRadius) : this(stops, start, Spot.Center, startRadius, Double.NaN) { }

        /// <inheritdoc />
        public RadialGradientPaint((float, string)[] stops, Spot start, Spot end, double startRadius, double endRadius) : base(stops, start, end)
        {
            if (!Util.IsFinite(startRadius) || startRadius < 0) Trace.RangeError(startRadius, ">= zero", "RadialGradientPaint.StartRadius");
            if (Double.IsInfinity(endRadius) || endRadius < 0) Trace.RangeError(endRadius, ">= zero", "RadialGradientPaint.EndRadius");
            this.StartRadius = startRadius;
            this.EndRadius = endRadius;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public RadialGradientPaint(RadialGradientPaint p) : base(p)
        {
            this.StartRadius = p.StartRadius;
            this.EndRadius = p.EndRadius;
        }

        /// <summary>
        /// Gets a radius size of the start point of this gradient.
        /// </summary>
        public double StartRadius { get; }

        /// <summary>
        /// Gets a radius size of the end point of this gradient.
        /// </summary>
        public double EndRadius { get; }

        /// <summary>
        /// Return a paint that is a lightened version.
        /// </summary>
        public override Paint Lighten(double fraction = 0.2, ColorSpace mode = ColorSpace.Lab)
        {
            // All four geometry values are carried over, so a lightened or darkened radial paint
            // keeps its shape. Only the stop colours change.
            return new RadialGradientPaint(LightenedStops(fraction, mode), Start, End, StartRadius, EndRadius);
        }

        /// <summary>
        /// Return a paint that is a darkened version.
        /// </summary>
        public override Paint Darken(double fraction = 0.2, ColorSpace mode = ColorSpace.Lab)
        {
            return new RadialGradientPaint(DarkenedStops(fraction, mode), Start, End, StartRadius, EndRadius);
        }

        /// <summary>
        /// Return a string representation of this paint.
        /// </summary>
        public override string ToString()
        {
            var str = "RadialGradientPaint(";
            // The radii use the current culture here. This text is for display, not for the
            // invariant-culture JSON round trip.
            str += "Start: " + Start.ToString() + ", End: " + End.ToString() + ", StartRadius: " + StartRadius.ToString() + ", EndRadius: " + EndRadius.ToString();
            if (ColorStops != null)
            {
                str += ", ColorStops: [";
                foreach (var entry in ColorStops)
                {
                    str += " " + entry.Key.ToString() + ":" + entry.Value;
                }
                str += " ]";
            }
            str += ")";
            return str;
        }
    }
}
