/*
 * Shows the active podcast's show notes in a web browser and drives its play, seek and skip
 * controls. On arrival the page starts a half-second timer and subscribes to the player's
 * play-state event, and both call UpdateState to sync the play/pause button and the position
 * slider; leaving stops the timer and unsubscribes. Dragging the slider suspends timer updates
 * until the drag ends and a seek is sent. The notes come from a themed HTML template whose script
 * routes every link click back to the page, which opens it in the external browser.
 */
using Coding4Fun.Toolkit.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using EvlaBex.Base.Models;
using EvlaBex.Base.Platform;
using EvlaBex.Phone.Controls;

namespace EvlaBex.Phone.Pages
{
	public partial class PodcastPage : BasePage
	{
		/// <summary>
		/// Format template with {0} for background, {1} for foreground, {2} for accent, {3} for
		/// subtle color and {4} for body markup; the CSS and script braces are doubled so
		/// string.Format emits them literally.
		/// </summary>
		private const string HTML = @"
<!DOCTYPE html PUBLIC ""-//WAPFORUM//DTD XHTML Mobile 1.2//EN"" ""http://www.openmobilealliance.org/tech/DTD/xhtml-mobile12.dtd"">
<html>
	<head>
		<meta name=""viewport"" content=""width=480"" />
		<style type=""text/css"">
			body {{
				background-color:{0};
				color:{1};
				font-size:128%;
			}}
			a {{ color:{2}; }}

			.Title {{
				font-size:176%;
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

		public PodcastPage()
		{
			InitializeComponent();

			_timer.Interval = TimeSpan.FromSeconds(0.5d);
			_timer.Tick += UpdateState;

		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			VMPodcast podcast = GetActivePodcast();

			_timer.Start();

			// Runs once immediately so the controls are correct before the first timer tick.
			UpdateState(null, null);

			webBrowser.NavigateToString(CreateHtml(podcast));
			App.MainVM.Media.Podcasts.PlayStateChanged += Podcasts_PlayStateChanged;
		}


		protected override void OnNavigatedFrom(NavigationEventArgs e)
		{
			base.OnNavigatedFrom(e);

			App.MainVM.Media.Podcasts.PlayStateChanged -= Podcasts_PlayStateChanged;
			_timer.Stop();
		}

		private void Rewind_Click(object sender, RoutedEventArgs e)
		{
			VMPodcast podcast = GetActivePodcast();
			podcast.Rewind();
		}

		private void Forward_Click(object sender, RoutedEventArgs e)
		{
			VMPodcast podcast = GetActivePodcast();
			podcast.FastForward();
		}

		private void Play_Click(object sender, RoutedEventArgs e)
		{
			VMPodcast podcast = GetActivePodcast();
			podcast.PlayPause();
		}

		private void Podcasts_PlayStateChanged(object sender, EventArgs e)
		{
			UpdateState(null, null);
		}

		DispatcherTimer _timer = new DispatcherTimer();
		/// <summary>
		/// Cleared while the user touches or drags the slider so UpdateState does not move the
		/// thumb away from the finger; it is restored after the seek in ManipulationCompleted.
		/// </summary>
		volatile bool _canUpdatePosition = true;

		private void PositionIndicator_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_canUpdatePosition = false;
		}

		private void PositionIndicator_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
		{
			_canUpdatePosition = false;
		}

		private void PositionIndicator_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
		{
			VMPodcast podcast = GetActivePodcast();
			// Slider units are seconds, matching the Maximum that UpdateState sets from the track
			// duration.
			var newPos = TimeSpan.FromSeconds(positionIndicator.Value);
			podcast.Seek(newPos);

			_canUpdatePosition = true;
		}

		private void UpdateState(object sender, EventArgs e)
		{
			VMPodcast podcast = GetActivePodcast();

			VMPodcasts host = App.MainVM.Media.Podcasts;

			// When another track or no track is active, the controls show a stopped state and the
			// slider is disabled.
			if (!host.IsActiveTrack(podcast))
			{
				btnPP.ContentTemplate = (DataTemplate)Application.Current.Resources["dtPlay"];
				positionIndicator.Value = 0.0d;
				positionIndicator.Maximum = int.MaxValue;
				positionIndicator.IsEnabled = false;

				return;
			}

			positionIndicator.IsEnabled = true;
	
			switch (host.PlayState)
			{
				case AudioPlayState.Playing:
					btnPP.ContentTemplate = (DataTemplate)Application.Current.Resources["dtPause"];
					break;
				case AudioPlayState.Paused:
					btnPP.ContentTemplate = (DataTemplate)Application.Current.Resources["dtPlay"];
					break;
				case AudioPlayState.Closed:
				case AudioPlayState.Stopped:
					btnPP.ContentTemplate = (DataTemplate)Application.Current.Resources["dtPlay"];
					break;
			}

			TimeSpan p = host.CurrentAudioPosition;
			TimeSpan d = host.CurrentAudioDuration;

			// Runs only when the duration changes, so Maximum and the remaining-time converter are
			// not reset on every tick; once Duration is set, the converter shows time left instead
			// of time elapsed.
			if (positionIndicator.Maximum != d.TotalSeconds)
			{
				positionIndicator.Maximum = d.TotalSeconds;

				var conv = (TotalSecondsFriendStringConverter)Resources["remainingConv"];
				conv.Duration = d;
			}

			if (_canUpdatePosition)
			{
				positionIndicator.Value = p.TotalSeconds;
			}
		}

	    private VMPodcast GetActivePodcast()
	    {
	        return App.MainVM.Media.Podcasts.ActivePodcast;
	    }

		private EvlaBex.Phone.Converters.FromNowDateTimeConverter _conv = new EvlaBex.Phone.Converters.FromNowDateTimeConverter();

		/// <summary>
		/// Title and author are HTML-encoded, the date goes through FromNowDateTimeConverter, and
		/// the body is appended as markup after CleanBody; two line breaks pad the end.
		/// </summary>
		private string CreateHtml(VMPodcast e)
		{
			StringBuilder body = new StringBuilder();
			body.AppendFormat("<p class='Title'>{0}</p>", System.Net.HttpUtility.HtmlEncode(e.Title ?? string.Empty));
			body.AppendFormat(@"<p>By <bold>{0}</bold> <span class='Subtle'>{1}</span></p>", System.Net.HttpUtility.HtmlEncode(e.Author ?? string.Empty), _conv.Convert(e.PublishedOn, null, null, null));

			string cleanBody = CleanBody(e.Body);
			body.Append(cleanBody);

			body.Append("<br />");
			body.Append("<br />");
			return string.Format(HTML,
							 GetHex(BackColor),
							 GetHex(ForegroundColor),
							 GetHex(AccentColor),
							 GetHex(SubtleColor),
							 body);
		}

		private Color AccentColor
		{
			get { return ThemeManager.Accent; }
		}

		private Color BackColor
		{
			get { return ThemeManager.Background; }
		}

		private Color ForegroundColor
		{
			get { return ThemeManager.Foreground; }
		}

		private Color SubtleColor
		{
			get { return ThemeManager.Subtle; }
		}

		/// <summary>
		/// Alpha is dropped because the CSS takes #RRGGBB; for example R=255, G=0, B=128 gives
		/// "#FF0080".
		/// </summary>
		static string GetHex(Color c)
		{
			return string.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
		}

		/// <summary>
		/// Returns the text before the first "&lt;p&gt;&lt;br id=" marker when that marker appears
		/// after the start; null or empty input yields an empty string, and a body without the
		/// marker is returned whole.
		/// </summary>
		private static string CleanBody(string body)
		{
			if (string.IsNullOrEmpty(body))
				return string.Empty;

			int idx = body.IndexOf("<p><br id=");
			if (idx > 0)
				return body.Substring(0, idx);

			return body;
		}

		/// <summary>
		/// Receives the href posted by the template's notify script; relative or malformed values
		/// make the Uri constructor throw, and that is reported in a message box instead of
		/// crashing the page.
		/// </summary>
		private void theBrowser_ScriptNotify(object sender, NotifyEventArgs e)
		{
			try
			{
				var wbt = new WebBrowserTask { Uri = new Uri(e.Value, UriKind.Absolute) };
				wbt.Show();
			}
			catch (Exception)
			{
				MessageBox.Show("Unable to launch link. This could be do to a poorly formatted Uri or an invalid protocol.");
			}
		}

		protected override bool IsMini 
		{ 
			get { return false; } 
		}

		protected override IEnumerable<Microsoft.Phone.Shell.IApplicationBarIconButton> Buttons 
		{ 
			get { return null; } 
		}

		protected override IEnumerable<Microsoft.Phone.Shell.IApplicationBarMenuItem> MenuItems 
		{ 
			get { return null; } 
		}
	}

	/// <summary>
	/// One-way converter from a seconds value to hh:mm:ss text; once UpdateState sets Duration, it
	/// shows the time remaining.
	/// </summary>
	public class TotalSecondsFriendStringConverter : System.Windows.Data.IValueConverter
	{
		private const string FS = "{0:d2}:{1:d2}:{2:d2}";

		public TimeSpan Duration { get; set; }

		public TotalSecondsFriendStringConverter()
		{
			Duration = TimeSpan.Zero;
		}

		/// <summary>
		/// Example: a duration of 1:05:00 and a position of 90 s leave 1:03:30, shown as
		/// "-01:03:30"; a position past the end gives an empty string.
		/// </summary>
		private static string GetTimeRemainingString(TimeSpan position, TimeSpan duration)
		{
			TimeSpan remaining = duration - position;
			if (remaining < TimeSpan.Zero)
			{
				return string.Empty;
			}

			return GetString(remaining, "-{0:d2}:{1:d2}:{2:d2}");
		}

		private static string GetString(TimeSpan ts, string fs)
		{
			return string.Format(fs, ts.Hours, ts.Minutes, ts.Seconds);
		}

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				var s = (double)value;
				TimeSpan ts = TimeSpan.FromSeconds(s);

				if (Duration != TimeSpan.Zero)
				{
					return GetTimeRemainingString(ts, Duration);
				}

				return GetString(ts, FS);
			}
			catch
			{
				// Any value that isn't a boxed double fails the cast and is passed through
				// unchanged.
				return value;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
