/*
 * Xunit tests that check the phone app's rules, in two styles. Most tests drive the app through
 * Start and Do from HostTest: Start opens a page address and a wait text, Do sends text commands
 * such as taps, swipes and back, and both return the screen as text for the asserts. The converter
 * tests skip the host. They call Convert directly and check the output for given inputs.
 */
using System;
using System.Windows;
using EvlaBex.Phone.Controls;
using EvlaBex.Phone.Converters;
using EvlaBex.Phone.Pages;
using Xunit;

namespace EvlaBex.Tests
{
    /// <summary>
    /// The rules the phone's jobs rest on.
    /// </summary>
    public class PhoneRulesTests : HostTest
    {
        [Fact]
        public void LaterQueryStringWinsAndTextAfterASecondEqualsIsDropped()
        {
            // The query string sets ActiveSection twice, with an extra "=x" on the second value.
            // The expected screen marks PODCASTS as active, so the later value is used and the
            // text after the second equals is not part of it.
            var screen = Start("/Pages/MediaPage.xaml?VMMedia.ActiveSection=Videos&VMMedia.ActiveSection=Podcasts=x", "Podcast 41");
            Assert.Contains("pivot mediaPiv: GALLERIES | VIDEOS | *PODCASTS", screen);
            // Pinning builds the tile address from the section that won, ending with "&".
            Assert.Contains("tile created: Media -> /Pages/MediaPage.xaml?VMMedia.ActiveSection=Podcasts&", Do("tap Pin to Start"));
        }

        [Fact]
        public void ArticleHtmlMendsImageAddressesAndListsSources()
        {
            Start(null, "Apexon");
            var screen = Do("tap Apexon X2");
            // The mended image address is expected on localhost at the test server's own port,
            // with "?inline=1" appended.
            Assert.Contains("  image: http://localhost:" + new Uri(Server.BaseAddress).Port + "/media/photo.png?inline=1", screen);
            Assert.Contains("VIA TECH DAILY  SOURCE APEXON", screen);
            // The second article has no via source, so its header is expected to show only SOURCE.
            screen = Do("back", "tap Corvid unveils");
            Assert.DoesNotContain("VIA", screen);
            Assert.Contains("SOURCE CORVID", screen);
        }

        [Fact]
        public void AppBarIsRestoredAfterNavigationWithAboutOnce()
        {
            Start(null, "Apexon");
            Do("tap Apexon", "tap About");
            // Back from About should restore the article's full app bar, with About listed in the
            // menu just once.
            Assert.Contains("app bar: [Open in IE] [Share] [Comments] | menu: Settings, Login, About\n", Do("back"));
        }

        [Fact]
        public void GalleryPanStopsAtTheImageEdge()
        {
            Start("/Pages/MediaPage.xaml", "in pictures");
            Do("tap Apexon X2 in pictures", "doubletap page");
            // At zoom 2 the page is panned left to x -480. The third right swipe in the next step
            // still ends at x 0, which is the edge the test expects the pan to stop at.
            Assert.Contains("photo=1 (at -480,-400 zoom 2)", Do("swipe left", "swipe left"));
            Assert.Contains("photo=1 (at 0,-400 zoom 2)", Do("swipe right", "swipe right", "swipe right"));
        }

        [Fact]
        public void TimeAgoBuckets()
        {
            var conv = new FromNowDateTimeConverter();
            Func<double, object> ago = minutes => conv.Convert(DateTime.Now.AddMinutes(-minutes), null, null, null);
            // 44.9 minutes shows as 44, so partial minutes are dropped rather than rounded up.
            Assert.Equal("44 mins ago", ago(44.9));
            Assert.Equal("an hr ago", ago(60));
            Assert.Equal("23 hrs ago", ago(23.5 * 60));
            // 25 hours is past the hours bucket and reads as one day.
            Assert.Equal("1 day ago", ago(25 * 60));
            Assert.Equal("a week ago", ago(8 * 1440));
            Assert.Equal("3 months ago", ago(100 * 1440));
            Assert.Equal("more than a year ago", ago(400 * 1440));
            // A value that is not a date comes back unchanged.
            Assert.Equal("text", conv.Convert("text", null, null, null));
        }

        [Fact]
        public void CommentIndentAndFadeByDepth()
        {
            var margin = new CommentMarginConverter();
            // A depth of 3 gives a left margin of 30. A null value gives a uniform margin of 1
            // whatever the parameter is.
            Assert.Equal(new Thickness(1, 4, 1, 4), margin.Convert(0, null, "4", null));
            Assert.Equal(new Thickness(30, 1, 1, 1), margin.Convert(3, null, "x", null));
            Assert.Equal(new Thickness(1), margin.Convert(null, null, "4", null));
            var opacity = new CommentOpacityConverter();
            Assert.Equal(0.8, (double)opacity.Convert(2, null, null, null), 6);
            // At depth 9 the expected opacity is 0.3.
            Assert.Equal(0.3, opacity.Convert(9, null, null, null));
        }

        [Fact]
        public void PodcastTimeRemaining()
        {
            var conv = new TotalSecondsFriendStringConverter();
            // With no Duration set, the seconds show as elapsed time: 100 s is 00:01:40.
            Assert.Equal("00:01:40", conv.Convert(100.0, null, null, null));
            conv.Duration = TimeSpan.FromSeconds(150);
            // With a 150 s Duration, the time left is shown: 150 - 100 = 50 s, written with a
            // minus sign.
            Assert.Equal("-00:00:50", conv.Convert(100.0, null, null, null));
            // Past the end of the Duration the text is empty.
            Assert.Equal("", conv.Convert(151.0, null, null, null));
            Assert.Equal("x", conv.Convert("x", null, null, null));
        }
    }
}
