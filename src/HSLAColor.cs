/*
 * Holds a color as hue, saturation, lightness and alpha values.
 */
namespace Northwoods.Go;

/// <exclude />
internal struct HSLAColor
{
  public double H;
  public double S;
  public double L;
  public double A;
}
