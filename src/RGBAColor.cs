/*
 * Holds one color as integer red, green and blue channels plus a double alpha.
 */
namespace Northwoods.Go
{
    internal struct RGBAColor
    {
        public double A;
        public int B;
        public int G;
        public int R;
    }
}
