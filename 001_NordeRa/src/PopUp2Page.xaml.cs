/*
 * A popup bound to its own new PopUpVM, which forwards swipe gestures to that view model's Switch
 * as a step of 1 or -1.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using NordeRa.v3.viewsModel_2;

namespace NordeRa
{
	public partial class PopUp2Page : Popup
	{
		public PopUp2Page()
		{
			InitializeComponent();

			BindingContext = new PopUpVM();
		}

		void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e)
		{
			var instance = BindingContext as PopUpVM;

			// Only a Left swipe gives 1; every other direction gives -1.
			instance.Switch( e.Direction.Equals(SwipeDirection.Left) ? 1 : -1);
		}
	}
}
