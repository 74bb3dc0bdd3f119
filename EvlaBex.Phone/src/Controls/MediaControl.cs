/*
 * Hosts a pivot of media sections, where each pivot item's DataContext is an IVMEntries list.
 * Selecting a section refreshes it only if it is still empty, then records it as
 * App.MainVM.Media.ActiveSection. LoadFromQueryStrings can preselect a section by matching its
 * DisplayName. Item taps either store the tapped entry on the main view model and navigate to a
 * detail page, or hand a video off to the phone's media player or browser.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EvlaBex.Base;
using EvlaBex.Base.Models;

namespace EvlaBex.Phone.Controls
{
    public partial class MediaControl : UserControl
    {
        public MediaControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Holds no state of its own and is the inverse of the app bar's visibility, so setting it
        /// to true hides the app bar.
        /// </summary>
        public bool IsViewingMedia
        {
            get { return !AppBarHelper.IsVisible; }
            private set { AppBarHelper.IsVisible = !value; }
        }

        public void LoadFromQueryStrings(Dictionary<string, string> queryStrings)
        {
            // Without the key, the current pivot selection stays as it is.
            if (queryStrings.ContainsKey(VMMedia.ACTIVE_SECTION_QS))
            {
                string section = queryStrings[VMMedia.ACTIVE_SECTION_QS];

                // Look for the correct pivot item
                foreach (var item in mediaPiv.Items)
                {
                    var pivotItem = item as PivotItem;
                    IVMEntries vmEntry = pivotItem.DataContext as IVMEntries;
                    // The loop does not stop at a match, so if several sections share a
                    // DisplayName, the last one is selected.
                    if (vmEntry != null && vmEntry.DisplayName == section)
                        mediaPiv.SelectedItem = item;
                }
            }
        }

        #region Event Callbacks

        private void PhotoGallery_Click(object sender, RoutedEventArgs e)
        {
            var obj = sender as FrameworkElement;
            var gallery = obj.DataContext as GalleryEntry;
            // The gallery is stored on the shared main view model before navigation, because only
            // the page path is passed.
            App.MainVM.ActiveGallery = gallery;
            AppBarHelper.LaunchIfDifferentPage("/Pages/GalleryPage.xaml");
        }

        private void mediaPiv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mediaPiv.SelectedItem != null)
            {
                var pivotItem = mediaPiv.SelectedItem as PivotItem;
                IVMEntries vmEntries = pivotItem.DataContext as IVMEntries;
                // Only empty sections are refreshed, so returning to an already loaded section
                // keeps its entries.
                if (vmEntries != null && vmEntries.ItemsCount == 0)
                    vmEntries.Refresh();
                // This is set to null when the selected item's DataContext is not an IVMEntries.
                App.MainVM.Media.ActiveSection = vmEntries;
            }
        }

        private void PodcastPlay_Click(object sender, RoutedEventArgs e)
        {
            var obj = sender as Button;
            var podcast = obj.DataContext as VMPodcast;
            podcast.PlayPause();
        }

        private void PodcastSelect_Click(object sender, RoutedEventArgs e)
        {
            var obj = sender as FrameworkElement;
            var podcast = obj.DataContext as VMPodcast;
            // Select runs before the page launch, so the podcast is chosen by the time the podcast
            // page is requested.
            podcast.Select();
            AppBarHelper.LaunchIfDifferentPage("/Pages/PodcastPage.xaml");
        }

        private void Video_Click(object sender, RoutedEventArgs e)
        {
            // Building an absolute Uri from a malformed or relative VideoUrl throws. The catch
            // turns that, or a launch failure, into a message box.
            try
            {
                var obj = sender as FrameworkElement;
                var video = obj.DataContext as VideoEntry;
                if (string.IsNullOrEmpty(video.VideoUrl))
                    return;
                var mediaLauncher = new MediaPlayerLauncher
                {
                    Media = new Uri(video.VideoUrl, UriKind.Absolute),
                    Controls = MediaPlaybackControls.None
                };
                mediaLauncher.Show();
            }
            catch
            {
                MessageBox.Show("An error occured when attempting to load the video.");
            }
        }

        private void VideoUrl_Click(object sender, RoutedEventArgs e)
        {
            var obj = sender as FrameworkElement;
            var video = obj.DataContext as VideoEntry;
            // An empty or missing Url does nothing, and no browser is opened.
            if (string.IsNullOrEmpty(video.Url))
                return;
            var webBrowser = new WebBrowserTask
            {
                Uri = new Uri(video.Url, UriKind.Absolute)
            };
            webBrowser.Show();
        }
        #endregion
    }
}
