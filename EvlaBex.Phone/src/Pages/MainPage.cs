/*
 * Base for the main section pages, giving each one a full app bar with the same four section
 * buttons and three menu items. Each subclass names its section, and ConfigureButtons disables
 * only the button that leads to that section. For example, ForumsPage reports Forums, so the forum
 * button is disabled while News, Sections and Media stay enabled.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using EvlaBex.Base;
using EvlaBex.Base.Models;
using EvlaBex.Base.Platform;
using EvlaBex.Phone.Controls;

namespace EvlaBex.Phone.Pages
{
    public abstract class MainPage : BasePage
    {
        #region nested types
        protected enum PageSection
        {
            Forums,
            ForumsEntries,
            Media,
            News,
            Sections,
        }
        #endregion nested types

        #region methods
        protected override void ConfigureButtons()
        {
            AppBarHelper.ForumButton.IsEnabled = Section != PageSection.Forums;
            AppBarHelper.MediaButton.IsEnabled = Section != PageSection.Media;
            AppBarHelper.NewsButton.IsEnabled = Section != PageSection.News;
            AppBarHelper.SectionsButton.IsEnabled = Section != PageSection.Sections;
        }
        #endregion methods

        #region properties
        protected override bool IsMini
        {
            get { return false; }
        }
        protected override IEnumerable<IApplicationBarMenuItem> MenuItems
        {
            get
            {
                // Pin to Start is listed ahead of the settings and login items, which ArticlesPage
                // shows on its own.
                yield return AppBarHelper.PinToStartItem;
                yield return AppBarHelper.SettingsItem;
                yield return AppBarHelper.LoginItem;
            }
        }
        protected override IEnumerable<IApplicationBarIconButton> Buttons
        {
            get
            {
                yield return AppBarHelper.NewsButton;
                yield return AppBarHelper.SectionsButton;
                yield return AppBarHelper.ForumButton;
                yield return AppBarHelper.MediaButton;
            }
        }
        /// <summary>
        /// Read by ConfigureButtons to decide which section button to disable.
        /// </summary>
        protected abstract PageSection Section { get; }
        #endregion properties
    }
}
