/*
 * Shows a page title in the current accent colour, and lets one static call recolour every header
 * that has been created.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace EvlaBex.Phone.Controls
{
    /// <summary>
    /// A page header in the theme's accent colour; NotifyThemeUpdated recolours the headers shown.
    /// </summary>
    public class HeaderControl : UserControl
    {
        /// <summary>
        /// The event is static, so each header ever constructed stays subscribed and is recoloured
        /// by NotifyThemeUpdated.
        /// </summary>
        private static event Action ThemeUpdated = delegate { };
        private readonly TextBlock title = new TextBlock();

        public string Text
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        public HeaderControl()
        {
            Content = title;
            // Coloured on creation so a new header matches the accent without waiting for a theme
            // change.
            Recolour();
            ThemeUpdated += Recolour;
        }

        public static void NotifyThemeUpdated()
        {
            ThemeUpdated();
        }

        private void Recolour()
        {
            title.Foreground = new SolidColorBrush(ThemeManager.Accent);
        }
    }
}
