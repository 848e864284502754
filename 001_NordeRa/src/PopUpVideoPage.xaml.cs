/*
 * Hosts a popup that creates its own view model and turns each swipe into a one-step move through
 * that model's slides.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NordeRa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpVideoPage : Popup
    {
        public PopUpVideoPage()
        {
            InitializeComponent();

            BindingContext = new v3.viewsModel_2.PopUpVM();
        }

        /// <summary>
        /// Left gives +1; right, up and down all give -1.
        /// </summary>
        void SwipeGestureRecognizer_Swiped(System.Object sender, SwipedEventArgs e)
        {
            (BindingContext as v3.viewsModel_2.PopUpVM).Switch(e.Direction.Equals(SwipeDirection.Left)?1:-1);
        }
    }
}
