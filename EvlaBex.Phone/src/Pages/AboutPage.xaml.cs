/*
 * Fills the about page with the executing assembly's version and description. Its buttons open a
 * store search for other apps and the store review page for this app.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Reflection;
using Microsoft.Phone.Tasks;
using EvlaBex.Phone.Controls;

namespace EvlaBex.Phone.Pages
{
    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            InitializeComponent();
            var currentAssembly = Assembly.GetExecutingAssembly();
            var name = new AssemblyName(currentAssembly.FullName);
            version.Text = name.Version.ToString();
            // Reads the text of the AssemblyDescription attribute set on the assembly.
            var desc = currentAssembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false).OfType<AssemblyDescriptionAttribute>().FirstOrDefault();
            tbDescription.Text = desc.Description;
        }

        private async void MoreFrom_Click(object sender, RoutedEventArgs e)
        {
            // Hands a store-search URI to the OS and awaits the launch request.
            await Windows.System.Launcher.LaunchUriAsync(new Uri("zune:search?publisher=LorvaNix"));
        }

        private void Rate_Click(object sender, RoutedEventArgs e)
        {
            MarketplaceReviewTask task = new MarketplaceReviewTask();
            task.Show();           
        }
    }
}
