/*
 * Runs the whole app in the phone host and checks, as text, the screens it draws after the
 * commands a person would give. HostTest clears the stored session key and theme once per test.
 * Start makes a new Host at an optional address and returns its first screen, or the screen after
 * a wait for a given text. Do sends commands in order and joins their screens. PhoneJobsTests then
 * walks each job: the feed, the article viewer, sharing, comments, login, sections, forums, media,
 * settings, about, tiles and the app bar, with 'phone:' lines standing for what the app asks of
 * the phone.
 */
using System;
using System.IO.IsolatedStorage;
using System.Net.Http;
using System.Text;
using EvlaBex.Base;
using EvlaBex.PhoneHost;
using Microsoft.Phone.Controls;
using Xunit;

namespace EvlaBex.Tests
{
    /// <summary>
    /// The app started in the phone host against a fresh server, with no session and no theme
    /// stored, driven as a person would.
    /// </summary>
    public abstract class HostTest : ServerTest
    {
        /// <summary>
        /// Replaced by each Start, so a test can restart the app; Do always drives the latest host.
        /// </summary>
        private Host Phone;

        protected HostTest()
        {
            IsolatedStorageSettings.ApplicationSettings["API.SessionKey"] = null;
            IsolatedStorageSettings.ApplicationSettings["Theme"] = null;
            // Saved once in the constructor, so a later Start in the same test finds whatever the
            // app stored since.
            IsolatedStorageSettings.ApplicationSettings.Save();
        }

        protected string Start(string uri = null, string waitFor = null)
        {
            Phone = new Host(uri);
            return waitFor == null ? Phone.Screen() : Phone.Do("wait " + waitFor);
        }

        /// <summary>
        /// The screens after the commands, one after the other.
        /// </summary>
        protected string Do(params string[] commands)
        {
            var screens = new StringBuilder();
            foreach (var command in commands)
                screens.Append(Phone.Do(command));
            // Carriage returns are dropped so assertions can join lines with \n alone.
            return screens.ToString().Replace("\r", "");
        }

        protected string SessionKey()
        {
            var body = new StringContent("{\"UserName\":\"reader\",\"Password\":\"evlabex1\"}", Encoding.UTF8, "application/json");
            var answer = new HttpClient().PostAsync(Server.BaseAddress + "login", body).Result.Content.ReadAsStringAsync().Result;
            // Splitting on quotes puts the first string value at index 3: an answer {"Key":"abc"}
            // gives the pieces {, Key, :, abc and }, so index 3 is abc. The key must be the
            // answer's first string value.
            return answer.Split('"')[3];
        }

    }

    /// <summary>
    /// Each job of the app.
    /// </summary>
    public class PhoneJobsTests : HostTest
    {
        [Fact]
        public void StartShowsTheFeaturedFeed()
        {
            var screen = Start(null, "Apexon");
            Assert.Contains("== NewsPage /NewsPage.xaml", screen);
            Assert.Contains("text: DAILY FEED", screen);
            Assert.Contains("[Apexon X2 review: a phone that lasts two days]", screen);
        }

        [Fact]
        public void ScrollingPagesToTheEndAndTheTopRefreshes()
        {
            Start(null, "8 items");
            // Scrolling down at the end loads the next page, 8 to 13; once all 13 are in,
            // scrolling only moves the view; scrolling to the top refreshes back to 8.
            Assert.Contains("list listbox: 13 items, from 7", Do("scroll listbox down", "wait 13 items"));
            Assert.Contains("list listbox: 13 items, from 13", Do("scroll listbox down"));
            Assert.Contains("list listbox: 8 items, from 1", Do("scroll listbox top", "wait 8 items"));
        }

        [Fact]
        public void ArticleViewerOpensInIEAndBackClosesItFirst()
        {
            Start(null, "Apexon");
            var screen = Do("tap Apexon", "wait browser");
            Assert.Contains("browser: Apexon X2 review: a phone that lasts two days By Dana Reyes", screen);
            Assert.Contains("VIA TECH DAILY", screen);
            Assert.Contains("app bar: [Open in IE] [Share] [Comments]", screen);
            Assert.Contains("phone: task: browser http://www.example.com/articles/101", Do("tap Open in IE"));
            // The first back closes the viewer and leaves the News page with its button disabled;
            // only the second back closes the app.
            screen = Do("back");
            Assert.DoesNotContain("browser:", screen);
            Assert.Contains("[News (disabled)]", screen);
            Assert.Contains("phone: app closed", Do("back"));
        }

        [Fact]
        public void LinksInTheArticleOpenTheBrowserOrTellOfABadOne()
        {
            Start(null, "Apexon");
            Do("tap Apexon");
            Assert.Contains("phone: task: browser http://www.example.com/news/1", Do("link http://www.example.com/news/1"));
            // A link that is not a usable address gives a message instead of a browser task.
            Assert.Contains("phone: message: Unable to launch link.", Do("link bad link 1"));
        }

        [Fact]
        public void ShareCopiesMailsTextsAndPosts()
        {
            Start(null, "Apexon");
            Do("tap Forums", "wait General", "tap General", "back", "back", "tap Apexon");
            // Share toggles its menu: the first tap shows it, the second hides it, and the third
            // shows it again for copy link.
            Assert.Contains("[copy link]", Do("tap Share"));
            Assert.DoesNotContain("[copy link]", Do("tap Share"));
            var screen = Do("tap Share", "tap copy link");
            Assert.Contains("phone: clipboard: http://www.example.com/articles/101", screen);
            Assert.Contains("phone: message: Link Copied: 'http://www.example.com/articles/101' has been copied", screen);
            Assert.Contains("phone: task: email \"Apexon X2 review", Do("tap Share", "tap email"));
            Assert.Contains("phone: task: sms 'Apexon X2 review", Do("tap Share", "tap sms"));
            Assert.Contains("phone: task: share \"Apexon X2 review: a phone that lasts two days\" http://www.example.com/articles/101", Do("tap Share", "tap social"));
        }

        [Fact]
        public void CommentsShowAsATreeAndDoubleTapFoldsReplies()
        {
            Start(null, "Apexon");
            var screen = Do("tap Apexon", "tap Comments", "wait Me too");
            // The count and its label are separate lines, and replies show as indented, faded
            // rows.
            Assert.Contains("text: 5\ntext: comments", screen);
            Assert.Contains("indent 20, opacity 0.8:\ntext: Not sure about two days really.", screen);
            // A double tap on a comment folds its replies, and a second double tap shows them
            // again.
            Assert.DoesNotContain("Me too.", Do("doubletap Great review"));
            Assert.Contains("Me too.", Do("doubletap Great review"));
            Do("scroll lb down", "back", "back");
            // The list for another article starts at the top, not where the earlier one was
            // scrolled.
            Assert.Contains("list lb: 1 items, from 1", Do("tap Corvid", "tap Comments", "wait Foldables"));

            Do("back", "back");
            // With the server stopped, opening another article ends in a message.
            Server.Dispose();
            Assert.Contains("phone: message: ", Do("tap Brightline", "wait message"));
        }

        [Fact]
        public void AddingACommentNeedsLoginAndStandsInTheTree()
        {
            Start(null, "Apexon");
            var screen = Do("tap Apexon", "tap Comments", "wait Me too", "tap Add Comment");
            Assert.Contains("phone: message: You must be logged in to post.", screen);
            Assert.DoesNotContain("prompt:", screen);

            // The key is written straight into the app's settings, and the next tap uses it
            // without a restart.
            IsolatedStorageSettings.ApplicationSettings["API.SessionKey"] = SessionKey();
            Assert.Contains("prompt: Add Reply - Reply to ben's comment.", Do("tap reply#4"));
            screen = Do("type prompt Fair point", "ok", "wait Fair point");
            // The new reply stands indented under its parent, signed reader, 0 mins ago.
            Assert.Contains("indent 20, opacity 0.8:\ntext: Fair point\ntext: reader\ntext: 0 mins ago", screen);

            IsolatedStorageSettings.ApplicationSettings["API.SessionKey"] = "stale";
            // A session key the server refuses turns the post into an error message.
            Assert.Contains("phone: message: There was a problem adding a comment.", Do("tap Add Comment", "type prompt Hello", "ok", "wait problem"));
        }

        [Fact]
        public void LoginReportsAWrongPasswordAndLogoutEndsTheSession()
        {
            Start();
            Do("tap Login", "type tbUserName reader", "type tbPassword nope");
            Assert.Contains("phone: message: Login failed: Wrong user name or password.", Do("tap login", "wait Login failed"));
            Assert.False(API.IsLoggedIn);
            Assert.Contains("phone: message: You are logged in.", Do("type tbPassword evlabex1", "tap login", "wait logged in"));
            Assert.True(API.IsLoggedIn);
            // Restarting keeps the login, so Add Comment now opens a prompt.
            Start(null, "Apexon");
            Assert.Contains("prompt: Add Comment", Do("tap Apexon", "tap Comments", "tap Add Comment"));
            Do("cancel", "back", "back", "tap Login", "tap logout");
            Assert.False(API.IsLoggedIn);
        }

        [Fact]
        public void TheAuthorizeLinkLogsInWithItsKey()
        {
            // The authorize link lands on the login page with the key as SessionId and logs in
            // with it.
            var screen = Start("verge-iphone://authorize?session_key=" + SessionKey(), "logged in");
            Assert.Contains("== LoginPage /Pages/LoginPage.xaml?SessionId=", screen);
            Assert.Contains("phone: message: You are logged in.", screen);
            Assert.True(API.IsLoggedIn);
        }

        [Fact]
        public void SectionsOpenTheirArticles()
        {
            Start(null, "Apexon");
            Assert.Contains("[Culture]\n[Reviews]\n[Science]", Do("tap Sections", "wait Science"));
            // Swiping left shows the brands, grouped under '#' and then one letter each.
            var screen = Do("swipe left", "wait 3Dwave");
            Assert.Contains("text: #\n[3Dwave]\ntext: a\n[Apexon]\n[Aurora]\ntext: b", screen);
            screen = Do("tap Apexon", "wait buds");
            Assert.Contains("== ArticlesPage", screen);
            // A brand opens its article list, and back returns through that list to the sections.
            Assert.Contains("list listbox: 2 items", screen);
            Assert.Contains("browser: Apexon buds", Do("tap Apexon buds"));
            Assert.Contains("== ArticlesPage", Do("back"));
            Assert.Contains("== SectionsPage", Do("back"));
        }

        [Fact]
        public void ForumsOpenTheirThreadsInTheViewer()
        {
            Start(null, "Apexon");
            Assert.Contains("[Off topic]", Do("tap Forums", "wait Off topic"));
            var screen = Do("tap Phones", "wait battery thread");
            // The star marks the selected pivot item, which is the forum tapped.
            Assert.Contains("pivot thePiv: GENERAL | *PHONES | OFF TOPIC", screen);
            Assert.Contains("[What are you reading?]", Do("swipe left", "wait reading"));
            screen = Do("tap What are you reading");
            Assert.Contains("browser: What are you reading? By member8", screen);
            // A thread opens in the same viewer as an article, with no progress line left on
            // screen.
            Assert.DoesNotContain("progress:", screen);
        }

        [Fact]
        public void MediaSectionsLoadWhenFirstShown()
        {
            Start(null, "Apexon");
            // Each media section loads its entries when first swiped to, so each swipe waits for
            // its own text.
            var screen = Do("tap Media", "wait in pictures");
            Assert.Contains("text: THE MOVE", screen);
            Assert.Contains("pivot mediaPiv: *GALLERIES | VIDEOS | PODCASTS", screen);
            Assert.Contains("[Zephyr drone flight]", Do("swipe left", "wait drone flight"));
            Assert.Contains("[EvlaBex Podcast 41]", Do("swipe left", "wait Podcast 41"));
        }

        [Fact]
        public void GallerySwipesZoomsAndSaves()
        {
            Start("/Pages/MediaPage.xaml", "in pictures");
            Assert.Contains("photo=1\n", Do("tap Apexon X2 in pictures"));
            Assert.Contains("photo=2\n", Do("swipe left"));
            Assert.Contains("photo=1\n", Do("swipe right"));
            // A right swipe on the first photo stays at photo 1.
            Assert.Contains("photo=1\n", Do("swipe right"));
            Assert.Contains("zoom 2)", Do("doubletap page"));
            // Back first undoes the zoom instead of leaving the page.
            Assert.DoesNotContain("zoom 2", Do("back"));
            Assert.Contains("zoom 2)", Do("pinch 2"));
            var screen = Do("tap Save to phone", "wait Save Success");
            Assert.Contains("phone: picture saved: ", screen);
            Assert.Contains("(93 bytes)", screen);

            // Opened with no gallery, as after the app was closed on this page: a swipe springs
            // back and Save does nothing.
            Start("/Pages/GalleryPage.xaml");
            Assert.DoesNotContain("phone: error", Do("swipe left", "tap Save to phone"));
        }

        [Fact]
        public void VideosPlayInTheMediaPlayer()
        {
            Start("/Pages/MediaPage.xaml", "in pictures");
            Do("swipe left", "wait Novatek TV demo");
            Assert.Contains("phone: task: media player http://media.example.com/video/401.mp4", Do("tap Apexon X2 video review"));
            // Live show teaser asks nothing of the phone, Novatek TV demo gives a load error, and
            // the second video page link opens its page in the browser.
            Assert.DoesNotContain("phone:", Do("tap Live show teaser"));
            Assert.Contains("phone: message: An error occured when attempting to load the video.", Do("tap Novatek TV demo"));
            Assert.Contains("phone: task: browser http://www.example.com/videos/402", Do("tap video page#2"));
        }

        [Fact]
        public void PodcastsPlayPauseAndSeek()
        {
            // The query string selects the Podcasts section on start.
            Start("/Pages/MediaPage.xaml?VMMedia.ActiveSection=Podcasts", "Podcast 41");
            Assert.Contains("phone: audio: Playing EvlaBex Podcast 41", Do("tap play / pause"));
            Assert.Contains("phone: audio: Paused EvlaBex Podcast 41", Do("tap play / pause"));
            var screen = Do("tap EvlaBex Podcast 42");
            Assert.Contains("browser: EvlaBex Podcast 42 By Dana Reyes", screen);
            Assert.Contains("[play]", screen);
            Assert.Contains("[pause]", Do("tap play"));
            // Moving the slider to 100 leaves about 50 seconds; forward then takes about 30 off
            // and rewind puts about 30 back, and the ranges allow a few seconds either way.
            Assert.Matches("text: -00:00:(49|50)", Do("slide positionIndicator 100"));
            Assert.Matches("text: -00:00:(1[5-9]|20)", Do("tap forward", "tick"));
            Assert.Matches("text: -00:00:(4[5-9]|50)", Do("tap rewind", "tick"));
            Assert.Contains("phone: audio: Paused EvlaBex Podcast 42 at 00:01:4", Do("tap pause"));
        }

        [Fact]
        public void SettingsApplyAndStoreTheThemeOrRevert()
        {
            Start();
            Do("tap Settings", "tap use phone theme", "select accentColors 2", "tap light", "select lpOreintations 2");
            // Confirm applies the light theme and landscape at once, as the next page shows, and
            // stores the theme.
            var screen = Do("tap Confirm", "tap Forums");
            Assert.Contains("== ForumsPage /Pages/ForumsPage.xaml [landscape] background #FFFFFFFF", screen);
            Assert.Equal(ThemeBackground.Light, ((Theme)IsolatedStorageSettings.ApplicationSettings["Theme"]).Background);
            Assert.Contains("== SettingsPage /Pages/SettingsPage.xaml background", Do("tap Settings"));
            Do("back");

            // Cancel drops the dark choice, and the stored light theme stays active.
            Do("tap Settings", "tap dark", "tap Cancel");
            Assert.Equal(ThemeBackground.Light, Theme.Active.Background);
            Assert.Contains("[landscape] background #FFFFFFFF", Do("tap News"));

            // The constructor cleared the theme only once, so this restart reads the light theme
            // the app stored.
            Assert.Contains("== NewsPage /NewsPage.xaml [landscape] background #FFFFFFFF", Start());
        }

        [Fact]
        public void AboutShowsTheVersionAndLaunchesTheStore()
        {
            Start();
            var screen = Do("tap About");
            Assert.Contains("text: 1.2.0.0", screen);
            Assert.Contains("text: EvlaBex: the daily feed", screen);
            Assert.Contains("phone: task: store review", Do("tap rate"));
            // About shows the version and title; rate and more apps hand off to the store.
            Assert.Contains("phone: launch: zune:search?publisher=LorvaNix", Do("tap more apps"));
        }

        [Fact]
        public void PinningMakesOrUpdatesATileThatReopensTheForum()
        {
            Start("/Pages/ForumsPage.xaml", "Phones");
            Assert.Contains("[Feature requests]", Do("tap General", "wait Feature requests"));
            Do("swipe left", "wait battery");
            var screen = Do("tap Pin to Start");
            // The first pin is accepted as either a new tile or an update of one the host already
            // has.
            Assert.True(screen.Contains("phone: tile created: Phones -> /Pages/ForumEntriesPage.xaml?ActiveId=2&") || screen.Contains("tile updated: Phones"));
            Assert.Contains("phone: message: Successfully updated Phones tile.", Do("tap Pin to Start"));
            // Starting at the tile's address reopens with Phones selected, and pinning from there
            // updates the same tile.
            Assert.Contains("pivot thePiv: GENERAL | *PHONES | OFF TOPIC", Start("/Pages/ForumEntriesPage.xaml?ActiveId=2&", "battery thread"));
            Assert.Contains("Successfully updated Phones tile.", Do("tap Pin to Start"));
            // On the News page, the pin address carries the selected feed.
            Assert.Contains("News -> /NewsPage.xaml?VMNews.SelectedEntries=Featured&", Start() + Do("tap Pin to Start"));
        }

        [Fact]
        public void AppBarNavigatesAndDisablesTheCurrentSection()
        {
            Start();
            // The current section's button is disabled, and Pin to Start is in the menu on News
            // but not on Sections.
            Assert.Contains("app bar: [News (disabled)] [Sections] [Forums] [Media] | menu: Pin to Start, Settings, Login, About", Do("tick"));
            Assert.Contains("app bar: [News] [Sections] [Forums] [Media (disabled)]", Do("tap Media"));
            Assert.Contains("app bar: [News] [Sections (disabled)] [Forums] [Media] | menu: Settings, Login, About", Do("tap Sections"));
            Assert.Contains("app bar: [News] [Sections] [Forums (disabled)] [Media]", Do("tap Forums"));
            Assert.Contains("== NewsPage", Do("tap News"));
        }
    }
}
