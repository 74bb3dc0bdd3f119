using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using EvlaBex.Base.Platform;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
  public enum ThemeBackground
  {
    Dark,
    Light
  }

  /// <summary>
  /// The app's theme: background, accent colour, orientation and font size. The active theme is
  /// loaded at start from the local storage, or taken from the phone's own theme.
  /// </summary>
  public class Theme
  {
    private const string SETTING = "Theme";

    public ThemeBackground Background { get; set; }
    public Color AccentColor { get; set; }
    public SupportedPageOrientation SupportedOrientation { get; set; }
    public bool UsePhoneTheme { get; set; }
    public double FontSize { get; set; }

    public static Theme Active { get; private set; }

    /// <summary>
    /// The phone's own theme, read from the phone's resources.
    /// </summary>
    public static Theme Phone
    {
      get
      {
        var resources = Application.Current.Resources;
        return new Theme
        {
          Background = (Color)resources["PhoneBackgroundColor"] == Colors.Black ? ThemeBackground.Dark : ThemeBackground.Light,
          AccentColor = (Color)resources["PhoneAccentColor"],
          SupportedOrientation = SupportedPageOrientation.PortraitOrLandscape,
          UsePhoneTheme = true,
          FontSize = 100
        };
      }
    }

    public Theme Copy()
    {
      return (Theme)MemberwiseClone();
    }

    public static void Load()
    {
      Factory.LocalStorage.LoadSetting(SETTING, value =>
      {
        var stored = value as Theme;
        Active = stored == null ? Phone : stored.Copy();
        if (Active.UsePhoneTheme)
        {
          Active.Background = Phone.Background;
          Active.AccentColor = Phone.AccentColor;
        }
      }, error => { Active = Phone; });
    }

    /// <summary>
    /// Makes a copy of the theme the active one and stores it.
    /// </summary>
    public static void SetTheme(Theme theme)
    {
      Active = theme.Copy();
      Factory.LocalStorage.StoreSetting(SETTING, Active.Copy(), () => { }, error => { });
    }
  }

  public static class AccentColors
  {
    public static readonly AccentColor[] All =
    {
      new AccentColor("magenta", 0xFFFF0097),
      new AccentColor("purple", 0xFFA200FF),
      new AccentColor("teal", 0xFF00ABA9),
      new AccentColor("lime", 0xFF8CBF26),
      new AccentColor("brown", 0xFFA05000),
      new AccentColor("pink", 0xFFE671B8),
      new AccentColor("orange", 0xFFF09609),
      new AccentColor("blue", 0xFF1BA1E2),
      new AccentColor("red", 0xFFE51400),
      new AccentColor("green", 0xFF339933)
    };
  }

  /// <summary>
  /// The colours of the active theme, as pages, the HTML and the app bar use them.
  /// </summary>
  public static class ThemeManager
  {
    private static bool IsDark { get { return Theme.Active.Background == ThemeBackground.Dark; } }

    public static Color Background { get { return IsDark ? Colors.Black : Colors.White; } }
    public static Color Foreground { get { return IsDark ? Colors.White : Colors.Black; } }
    public static Color Accent { get { return Theme.Active.AccentColor; } }
    public static Color Subtle { get { return IsDark ? AccentColor.ToColor(0xFF999999) : AccentColor.ToColor(0xFF666666); } }

    public static void MatchOverriddenTheme(IApplicationBar bar)
    {
      bar.BackgroundColor = Background;
      bar.ForegroundColor = Foreground;
    }
  }
}
