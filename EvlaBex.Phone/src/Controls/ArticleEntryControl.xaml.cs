/*
 * Renders one article as themed HTML in an embedded browser and slides the control in and out with
 * two storyboards. InitArticleViewer sizes the control and builds both storyboards, so it must run
 * before LoadEntry or Hide, which start them. LoadEntry stores the article, rewires the shared
 * application bar, builds the HTML and starts the show animation. Script in the page forwards link
 * taps to ScriptNotify, which opens them in the external browser. The comments and share overlays
 * swap the application bar buttons while they are open.
 */
using EvlaBex.Base;
using EvlaBex.Phone.Converters;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Text;

namespace EvlaBex.Phone.Controls {
    public partial class ArticleEntryControl : UserControl {

        /// <summary>
        /// Format template: {0} background, {1} foreground, {2} accent, {3} subtle colour as hex,
        /// {4} body markup, {5} and {6} body and title font size in percent, {7} viewport width;
        /// doubled braces become literal CSS and script braces.
        /// </summary>
        private const string HTML = @"
<?xml version=""1.0"" encoding=""UTF-8""?>
<!DOCTYPE html PUBLIC ""-//WAPFORUM//DTD XHTML Mobile 1.2//EN"" ""http://www.openmobilealliance.org/tech/DTD/xhtml-mobile12.dtd"">
<html>
	<head>
		<meta name=""viewport"" content=""width={7}"" />
		<style type=""text/css"">
			body {{
				background-color:{0};
				color:{1};
				font-size:{5}%
			}}
			a {{ color:{2}; }}

			.Title {{
				font-size:{6}%;
				color:{2};
			}}

			.Subtle {{
				color:{3};
			}}

			.SourceName {{
				background-color:{2};
				border:2px solid {0};
				color:{0};
				padding:3px 5px;
				float: left;
			}}

			.SourceLinkDiv {{
				background-color:{3};
				border:2px solid {0};
				padding:3px 5px;
				float: left;
			}}

			.SourceLink {{ 
				text-decoration:none;
				color:{0};
			}}

		</style>
	</head>

	<body>{4}</body>
	<script>
			window.onload = function() {{
				a = document.getElementsByTagName('a');
				for(var i=0; i < a.length; i++) {{
					a[i].attachEvent('onclick', notify);
					
				}}
			}}

			function notify(evt) {{
				window.external.Notify(evt.srcElement.href); 

				if (evt) {{
					evt.returnValue = false;
				}} 
				
				return false;
			}}
		</script>	
</html>";



        /// <summary>
        /// True while either overlay is open.
        /// </summary>
        public bool IsOverlayVisible { get { return commentsControl.IsVisible() || sharePane.IsVisible(); } }
        /// <summary>
        /// Also copied into App.MainVM.ActiveArticle, which the share commands read instead of this
        /// field.
        /// </summary>
        private ArticleEntry ActiveArticle;

        /// <summary>
        /// Shared by both storyboards as the target of their vertical slide, so it must exist
        /// before CreateStoryBoard runs.
        /// </summary>
        CompositeTransform moveTransform;
        public bool IsVisible { get; private set; }
        FromNowDateTimeConverter Conv = new FromNowDateTimeConverter();

        /// <summary>
        /// Both storyboards stay null until InitArticleViewer builds them.
        /// </summary>
        Storyboard showSB;
        Storyboard hideSB;
        Duration sbDuration = new Duration(TimeSpan.FromSeconds(0.250));

        /// <summary>
        /// The empty delegate lets the event be raised with no subscribers.
        /// </summary>
        public event EventHandler ArticleLoaded = delegate { };

        public ArticleEntryControl() {
            InitializeComponent();

            // Starts fully transparent; InitArticleViewer later moves it off screen by the real
            // height.
            RenderTransform = moveTransform = new CompositeTransform();
            Opacity = 0;
            moveTransform.TranslateY = ActualHeight;
        }

        public void InitArticleViewer(double width, double height) {
            Width = width;
            Height = height;

            // Hide slides from 0 down to the full height and fades out; show starts 20% down
            // (height 800 gives 160) and rises to 0 while fading in.
            CreateStoryBoard(ref hideSB, 0, height, 0);
            CreateStoryBoard(ref showSB, height * 0.20, 0, 1);

            // While hidden, keep the control parked just below the visible area at the new height.
            if (!IsVisible) {
                moveTransform.TranslateY = height;
            }
            RefreshArticle();
        }

        /// <summary>
        /// The fade has no From, so it runs from whatever opacity is current, and an interrupted
        /// animation does not jump.
        /// </summary>
        private void CreateStoryBoard(ref Storyboard sb, double fromY, double toY, double opacity) {
            var da = new DoubleAnimation {
                To = toY,
                From = fromY
            };

            var fader = new DoubleAnimation {
                To = opacity,
            };

            da.Duration = fader.Duration = sbDuration;

            sb = new Storyboard();
            sb.Children.Add(da);
            sb.Children.Add(fader);

            Storyboard.SetTarget(da, moveTransform);
            Storyboard.SetTarget(fader, this);
            Storyboard.SetTargetProperty(da, new PropertyPath(CompositeTransform.TranslateYProperty));
            Storyboard.SetTargetProperty(fader, new PropertyPath(UserControl.OpacityProperty));
        }

        /// <summary>
        /// Button set for reading the article; LoadEntry, HideOverlay and ToggleComments restore
        /// it.
        /// </summary>
        private IEnumerable<IApplicationBarIconButton> ArticleButtons {
            get {
                yield return AppBarHelper.IEButton;
                yield return AppBarHelper.ShareButton;
                yield return AppBarHelper.CommentsButton;
            }
        }

        private IEnumerable<IApplicationBarMenuItem> AppBarItems {
            get {
                yield return AppBarHelper.SettingsItem;
                yield return AppBarHelper.LoginItem;
            }
        }

        /// <summary>
        /// Button set shown while the comments overlay is open.
        /// </summary>
        private IEnumerable<IApplicationBarIconButton> CommentButtons {
            get {
                yield return AppBarHelper.AddCommentButton;
                yield return AppBarHelper.ShareButton;
                yield return AppBarHelper.CommentsButton;
            }
        }

        /// <summary>
        /// Closes one layer per call: the share pane first, and the comments only when the
        /// add-comment dialog is not open, so that dialog is never closed from here.
        /// </summary>
        public void HideOverlay(){
            if (sharePane.IsVisible()) {
                sharePane.Hide();
                return;
            }

            if( commentsControl.IsVisible() && !commentsControl.IsAddCommentDialogVisible ){
                commentsControl.Hide();
                AppBarHelper.Load(ArticleButtons, AppBarItems, false);
            }
        }

        /// <summary>
        /// Hands the application bar back to the page before sliding out.
        /// </summary>
        public void Hide() {
            AppBarHelper.LoadFromPage();
            IsVisible = false;
            hideSB.Begin();
        }

        #region View Controller
        /// <summary>
        /// Actions are assigned before the bar loads so its buttons act on this control;
        /// HideOverlay clears overlays left from the previous article, and RefreshArticle needs
        /// ActiveArticle already set.
        /// </summary>
        public void LoadEntry(ArticleEntry e) {
            ActiveArticle = App.MainVM.ActiveArticle = e;
            AppBarHelper.CommentsAction = ToggleComments;
            AppBarHelper.ShareAction = ToggleShare;
            AppBarHelper.Load(ArticleButtons, AppBarItems, false);
            HideOverlay();
            RefreshArticle();
            commentsControl.Load(e);
            IsVisible = true;
            showSB.Begin();
        }

        /// <summary>
        /// Repeats the whole LoadEntry, including the app bar reset and the show animation.
        /// </summary>
        public void Refresh() {
            if (ActiveArticle != null)
                LoadEntry(ActiveArticle);
        }

        public void RefreshArticle() {
            if (ActiveArticle != null)
                theBrowser.NavigateToString(CreateHtml(ActiveArticle));
        }

        /// <summary>
        /// Builds the body markup (title, optional photo, byline, article body, source lists), then
        /// drops it into the template with the current theme colours, font sizes and control width.
        /// </summary>
        private string CreateHtml(ArticleEntry e) {

            var sb = new StringBuilder();

            sb.AppendFormat("<p class='Title'>{0}</p>", Encode(e.Title));

            if (e.HasPhoto) {
                sb.AppendFormat("<img src='{0}' alt='Image' />", Encode(e.LargeImageUri));
            }

            // The publish date passes through the same relative-time converter used elsewhere,
            // then gets encoded like the other fields.
            sb.AppendFormat("<p>By <bold>{0}</bold> <span class='Subtle'>{1}</span></p>", Encode(e.AuthorName), Encode(Conv.Convert(e.PublishedOn, null, null, null)));

            // This is potentially an issue. The failure case being they change their URI and we can't replace it.
            // Replacing '//' with 'http://' at the beginning of an Image Src attribute fixes an issue where
            // the browser was trying to load the content using the file:// protocol
            sb.Append(e.Body.Replace(@"src=""//", @"src=""http://"));

            sb.Append(GetSourceList("VIA", e.ViaList));
            sb.Append(GetSourceList("SOURCE", e.SourceList));
            sb.Append("<br />");
            sb.Append("<br />");

            double size = Theme.Active.FontSize;
            // Title text is 1.375 times the body size, for example 100 gives 137.5 percent.
            double headerSize = size * 1.375;

            return string.Format(HTML,
                GetHex(BackColor),
                GetHex(ForegroundColor),
                GetHex(AccentColor),
                GetHex(SubtleColor),
                sb, size, headerSize, Width);
        }

        /// <summary>
        /// Returns an empty string for a null or empty list, so no label appears; otherwise it
        /// writes one label box and one floated link box per source, and the final div clears the
        /// floats.
        /// </summary>
        private static string GetSourceList(string sourceName, Source[] list) {
            if (list == null || list.Length == 0) {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<div class='SourceName'>{0}</div>", Encode(sourceName));

            foreach (var item in list) {
                sb.AppendFormat("<div class='SourceLinkDiv'><a class='SourceLink' href='{0}'>{1}</a></div>", Encode(item.Url), Encode(item.Name.ToUpper()));
            }
            sb.Append("<div style='clear:both;height:1px;' />");

            return sb.ToString();
        }

        /// <summary>
        /// Null becomes empty. Apostrophes are also encoded because the generated attributes use
        /// single quotes, so "it's" becomes "it&amp;#39;s".
        /// </summary>
        private static string Encode(object value) {
            if (value == null) {
                return string.Empty;
            }
            return HttpUtility.HtmlEncode(value.ToString()).Replace("'", "&#39;");
        }

        private Color AccentColor { get { return ThemeManager.Accent; } }
        private Color BackColor { get { return ThemeManager.Background; } }
        private Color ForegroundColor { get { return ThemeManager.Foreground; } }
        private Color SubtleColor { get { return ThemeManager.Subtle; } }

        /// <summary>
        /// Drops the alpha channel; R 255, G 128, B 0 gives "#FF8000".
        /// </summary>
        private static string GetHex(Color c) {
            return string.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
        }
        #endregion
        #region EventHandlers
        private void theBrowser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e) {
            ArticleLoaded(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises ArticleLoaded on failure too, so subscribers hear back whichever way loading
        /// ends.
        /// </summary>
        private void theBrowser_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e) {
            ArticleLoaded(this, EventArgs.Empty);
            MessageBox.Show("There was an error loading the page.");
        }

        /// <summary>
        /// e.Value is the href that the page script passed on; a relative or malformed value makes
        /// the Uri constructor throw, and the catch reports it.
        /// </summary>
        private void theBrowser_ScriptNotify(object sender, Microsoft.Phone.Controls.NotifyEventArgs e) {
            try {
                new WebBrowserTask {
                    Uri = new Uri(e.Value, UriKind.Absolute)
                }.Show();
            } catch (Exception) {
                MessageBox.Show("Unable to launch link. This could be do to a poorly formatted Uri or an invalid protocol.");
            }
        }
        #endregion

        #region Overlays
        /// <summary>
        /// Switches between the article and comment button sets, and closes the share pane either
        /// way.
        /// </summary>
        private void ToggleComments() {
            if (commentsControl.IsVisible()) {
                commentsControl.Hide();
                AppBarHelper.Load(ArticleButtons, AppBarItems, false);
            }
            else {
                commentsControl.Show();
                AppBarHelper.Load(CommentButtons, AppBarItems, false);
            }
            if (sharePane.IsVisible()) {
                sharePane.Hide();
            }
        }


        private void Copy_Click(object sender, RoutedEventArgs e) {
            ArticleExecutor(Copy);
        }

        private void Email_Click(object sender, RoutedEventArgs e) {
            ArticleExecutor(Email);
        }

        private void SMS_Click(object sender, RoutedEventArgs e) {
            ArticleExecutor(SMS);
        }

        private void Social_Click(object sender, RoutedEventArgs e) {
            ArticleExecutor(Social);
        }

        /// <summary>
        /// Closes the share pane before running the command, and does nothing when no article is
        /// active.
        /// </summary>
        private void ArticleExecutor(Action<ArticleEntry> action) {
            sharePane.Hide();

            ArticleEntry article = App.MainVM.ActiveArticle;

            if (article != null) {
                action(article);
            }
        }

        private void ToggleShare() {
            if (sharePane.IsVisible()) {
                sharePane.Hide();
                return;
            }

            sharePane.Show();
        }
        #endregion

        #region Command Handlers

        private void Copy(ArticleEntry article) {
            if (article == null) return;
            Clipboard.SetText(article.Url);
            MessageBox.Show(string.Format("'{0}' has been copied to your clipboard.", article.Url), "Link Copied", MessageBoxButton.OK);
        }

        private void Email(ArticleEntry article) {
            if (article == null) return;
            EmailComposeTask email = new EmailComposeTask();
            email.Subject = article.Title;
            email.Body = string.Format("'{0}'\n\n via EvlaBex Windows Phone App", article.Url);
            email.Show();
        }

        /// <summary>
        /// The message body is the quoted title, a blank line, then the link.
        /// </summary>
        private void SMS(ArticleEntry article) {
            if (article == null) return;
            SmsComposeTask sms = new SmsComposeTask();
            sms.Body = string.Format("'{0}'\n\n{1}", article.Title, article.Url);
            sms.Show();
        }

        private void Social(ArticleEntry article) {
            if (article == null) return;
            new ShareLinkTask {
                LinkUri = new Uri(article.Url),
                Title = article.Title
            }.Show();
        }

        #endregion
    }
}
