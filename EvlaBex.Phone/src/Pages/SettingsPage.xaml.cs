/*
 * Edits the app theme with a live preview: each change to the accent, the background or the
 * phone-theme option is written into Theme.Active and applied at once through Theme.SetTheme. The
 * constructor snapshots a copy of the theme, and leaving the page restores that copy unless
 * Confirm cleared the revert flag or the navigation was to the accent color picker. Confirm also
 * saves the chosen orientation and refreshes the header.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using EvlaBex.Phone.Controls;

namespace EvlaBex.Phone.Pages
{
	public partial class SettingsPage : BasePage
	{
		Theme OldTheme;
		Theme ActiveTheme { get { return DataContext as Theme; } }
		/// <summary>
		/// Dark only when the dark button is checked true; unchecked or null counts as Light.
		/// </summary>
		ThemeBackground SelectedBackground { get { return (btnDark.IsChecked == true) ? ThemeBackground.Dark : ThemeBackground.Light; } }

		public SettingsPage()
		{
			InitializeComponent();

			//Load the current accent color and check if it's the phone accent color
			Color theColor = Theme.Active.AccentColor;
			bool phoneAccentColorMatches = false;
			foreach (AccentColor ac in AccentColors.All)
			{
				this.accentColors.Items.Add(ac);
				if (ac.Color == theColor) { accentColors.SelectedItem = ac; }
				if (ac.Color == Theme.Phone.AccentColor) { phoneAccentColorMatches = true; }
			}
			// Makes the phone's own accent selectable, so ApplyCurrentTheme can find it when the
			// phone-theme option is on.
			if (!phoneAccentColorMatches)
			{
				//Add the phone accent color
				AccentColor phoneAccent = new AccentColor("Phone", Theme.Phone.AccentColor);
				this.accentColors.Items.Add(phoneAccent);
			}

			// Subscribed after the initial selection so that filling the list does not trigger
			// ApplyCurrentTheme.
			this.accentColors.SelectionChanged += AccentColors_SelectionChanged;

			this.lpOreintations.Items.Add(SupportedPageOrientation.Portrait | SupportedPageOrientation.Landscape);
			this.lpOreintations.Items.Add(SupportedPageOrientation.Portrait);
			this.lpOreintations.Items.Add(SupportedPageOrientation.Landscape);
			lpOreintations.SelectedItem = Theme.Active.SupportedOrientation;

			if (Theme.Active.Background == ThemeBackground.Light)
				btnLight.IsChecked = true;
			else
				btnDark.IsChecked = true;

			AppBarHelper.ConfirmAction = Confirm;
			AppBarHelper.CancelAction = () => { GoBack(true); };

			// DataContext is the live Theme.Active, not the copy, so edits through ActiveTheme
			// change the running theme while OldTheme keeps the values to revert to.
			OldTheme = Theme.Active.Copy();
			DataContext = Theme.Active;
			cbUsePhoneTheme.IsChecked = OldTheme.UsePhoneTheme;
		}


		#region Form

		private void AccentColors_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			LeavingBecauseOfAccentColorPicker = true;
		}

		private void ChangeBackground_Click(object sender, RoutedEventArgs e)
		{
			ApplyCurrentTheme();
		}

		void AccentColors_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ApplyCurrentTheme();
		}

		protected override void OnNavigatedFrom(NavigationEventArgs e)
		{
			base.OnNavigatedFrom(e);
			// Skips the revert once when the accent list opened its picker page, and clears the
			// flag so the next departure is handled normally.
			if (LeavingBecauseOfAccentColorPicker)
			{
				LeavingBecauseOfAccentColorPicker = false;
				return;
			}

			if (Revert)
			{
				Theme.SetTheme(OldTheme);
			}
		}

		bool Revert = true;
		bool LeavingBecauseOfAccentColorPicker = false;

		private void UsePhoneTheme_Click(object sender, RoutedEventArgs e)
		{
			if (cbUsePhoneTheme.IsChecked.HasValue)
			{
				ActiveTheme.UsePhoneTheme = cbUsePhoneTheme.IsChecked.Value;
			}
			ApplyCurrentTheme();
		}

		void ApplyCurrentTheme()
		{
			//If "Use Phone Theme" is selected, just change the display values
			if (ActiveTheme.UsePhoneTheme)
			{
				Color phoneThemeAccent = Theme.Phone.AccentColor;
				foreach (Object item in accentColors.Items)
				{
					AccentColor accent = (AccentColor)item;
					//Check if the accent color matches
					if (accent.Color == phoneThemeAccent)
					{
						//Accent color matched
						accentColors.SelectedItem = item;
						break;
					}
				}

				// Mirrors the phone's background into the radio buttons so that SelectedBackground
				// below reads it.
				btnDark.IsChecked = Theme.Phone.Background == ThemeBackground.Dark;
			}

			//Get all of the new theme settings
			Object bgAccent = accentColors.SelectedItem;

			//Set all the fields of the theme
			ActiveTheme.Background = SelectedBackground;
			ActiveTheme.AccentColor = ((AccentColor)bgAccent).Color;
			Theme.SetTheme(ActiveTheme);
		}

		void GoBack(bool revert)
		{
			// Set before navigating because OnNavigatedFrom reads it during GoBack; with no back
			// entry nothing navigates and the flag just stays set.
			Revert = revert;

			if (NavigationService.CanGoBack)
				NavigationService.GoBack();
		}

		#endregion


		#region Actions

		protected override bool IsMini { get { return false; } }
		protected override IEnumerable<IApplicationBarIconButton> Buttons
		{
			get
			{
				yield return AppBarHelper.ConfirmButton;
				yield return AppBarHelper.CancelButton;
			}
		}
		protected override IEnumerable<IApplicationBarMenuItem> MenuItems { get { return null; } }
		protected override SupportedPageOrientation OverridePageOrientation() { return SupportedPageOrientation.Portrait; }

		void Confirm()
		{
			// Without a selected accent, Confirm does nothing and the page stays open.
			if (accentColors.SelectedItem is AccentColor)
			{
				Color accentColor = ((AccentColor)accentColors.SelectedItem).Color;
				ActiveTheme.AccentColor = accentColor;
				ActiveTheme.Background = SelectedBackground;
				ActiveTheme.SupportedOrientation = (SupportedPageOrientation)lpOreintations.SelectedItem;
				Theme.SetTheme(ActiveTheme);
				HeaderControl.NotifyThemeUpdated();
				GoBack(false);
			}
		}
		#endregion
	}
}
