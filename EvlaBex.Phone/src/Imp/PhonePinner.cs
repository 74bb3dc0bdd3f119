/*
 * Pins the current page to the start screen. Pin rebuilds the page's navigation URI from its path
 * plus the pinnable's query values. CreateOrUpdateTile then downloads an absolute tile image into
 * local storage when needed, and either updates the live tile already pointing at that URI or
 * creates a new one.
 */
using System;
using System.Linq;
using System.Text;
using EvlaBex.Base.Platform;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;
using System.Windows.Controls;
using System.Windows;


namespace EvlaBex.Phone.Imp
{
    public class PhonePinner : IPinner
    {
        public void Pin(IPinnable pinnable)
        {
            var frame = ((App)Application.Current).RootFrame;
            var current = frame.CurrentSource.ToString();
            // Keeps the path through "xaml" and drops any existing query: "/Pages/Show.xaml?id=3"
            // with QueryStrings {id: 5} becomes "/Pages/Show.xaml?id=5&". BasePage ignores the
            // empty piece after the trailing "&" when parsing.
            var indexOfExtension = current.IndexOf("xaml") + 4;
            var builder = new StringBuilder(current.Substring(0, indexOfExtension));
            builder.Append("?");
            foreach (var key in pinnable.QueryStrings.Keys)
                builder.AppendFormat("{0}={1}&", key, pinnable.QueryStrings[key]);
            var uri = new Uri(builder.ToString(), UriKind.Relative);
            CreateOrUpdateTile(pinnable.DisplayName, pinnable.Tile, uri);
        }

        private static void CreateOrUpdateTile(string title, Uri tile, Uri uri)
        {
            var tiledata = new StandardTileData { Title = title };
            // An absolute image URI is first saved locally through PhoneImageSaver, and the tile
            // is built in its success callback; a relative URI is used as is.
            if (tile.IsAbsoluteUri)
            {
                PhoneImageSaver.Save(tile, (tileUri) =>
                {
                    tiledata.BackgroundImage = tileUri;
                    CreateOrUpdateTile(tiledata, uri);
                }, (error) =>
                {
                    MessageBox.Show("There was an error pinning the tile.");
                });
            }
            else
            {
                tiledata.BackgroundImage = tile;
                CreateOrUpdateTile(tiledata, uri);
            }
        }

        private static void CreateOrUpdateTile(StandardTileData data, Uri uri)
        {
            data.BackBackgroundImage = new Uri(@"/Images/Tile.png", UriKind.Relative);
            foreach (var tile in ShellTile.ActiveTiles)
            {
                // Matching is on the full navigation URI, so the same page with different query
                // values gets its own tile.
                if (tile.NavigationUri == uri)
                {
                    tile.Update(data);
                    MessageBox.Show(string.Format("Successfully updated {0} tile.", data.Title));
                    return;
                }
            }
            ShellTile.Create(uri, data);
        }

    }

}
