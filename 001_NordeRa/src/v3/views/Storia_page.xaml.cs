/*
 * Page whose only behaviour beyond loading its XAML layout is showing a PopUp2Page popup whenever
 * the ApriPopup handler runs.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using NordeRa.v3.models;

namespace NordeRa.v3.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Storia_page : CustomContentPage
    {
        public Storia_page()
        {
            InitializeComponent();
        }

        private void ApriPopup(object sender, System.EventArgs e)
        {
            // ShowPopup is the Xamarin Community Toolkit navigation extension, imported above.
            Navigation.ShowPopup(new PopUp2Page());
        }
    }
}
