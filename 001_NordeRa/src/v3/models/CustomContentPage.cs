/*
 * Base page that sets the back-button title, installs BarraTitolo as the Shell title view, and
 * applies the app background color from resources.
 */
using NordeRa.v3.resources;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace NordeRa.v3.models
{
    public class CustomContentPage : ContentPage
    {
        public CustomContentPage()
        {
            NavigationPage.SetBackButtonTitle(this, "Indietro");
            Shell.SetTitleView(this, new layout.BarraTitolo());
            BackgroundColor = Color.FromHex(resources.Color.SfondoApp);
        }
    }
}
