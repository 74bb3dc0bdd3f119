/*
 * Pairs a display name with a color for the accent picker, and converts between packed ARGB
 * integers and Color values. NoColor ignores any stored color and follows the active theme
 * instead, giving black on a light background and white otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Microsoft.Phone.Controls
{
  /// <summary>
  /// Represents an Accent color
  /// </summary>
  public class AccentColor
  {
    public string Name { get; private set; }

    public virtual Color Color { get; protected set; }

    public Brush Brush
    {
      get { return new SolidColorBrush(this.Color); }
    }

    public AccentColor(string name, uint val)
      : this(name, ToColor(val))
    {
    }

    public AccentColor(string name, Color color)
    {
      this.Name = name;
      this.Color = color;
    }

    /// <summary>
    /// Unpacks the top byte as alpha, then red, green and blue; for example 0xFF112233 gives A=255,
    /// R=0x11, G=0x22, B=0x33.
    /// </summary>
    internal static Color ToColor(uint argb)
    {
            return Color.FromArgb ((byte) (( argb & 0xff000000 ) >> 24 ),
                                   (byte) (( argb & 0xff0000   ) >> 16 ),
                                   (byte) (( argb & 0xff00     ) >> 8  ),
                                   (byte) ( argb & 0xff                ));
    }
    /// <summary>
    /// Inverse of ToColor, with alpha packed into the high byte, so a round trip returns the same
    /// value.
    /// </summary>
    internal static uint ColorToUInt(Color color)
    {
            return ((uint) color.A << 24) |
                   ((uint) color.R << 16) |
                   ((uint) color.G << 8 ) |
                                   color.B;
    }
  }

  /// <summary>
  /// The NoColor AccentColor class that represents no color
  /// </summary>
  public class NoColor : AccentColor
  {
    public override System.Windows.Media.Color Color
    {
      get
      {
        if (Theme.Active.Background == ThemeBackground.Light)
        {
          return System.Windows.Media.Colors.Black;
        }
        return System.Windows.Media.Colors.White;
      }
      // The setter discards writes, so the color passed by the base constructor never takes
      // effect.
      protected set
      {
      }
    }

    public NoColor()
      : base("No Color", 0x00000000)
    {
    }
  }
}
