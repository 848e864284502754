/*
 * Title bar view that adds a 15-unit top margin on iOS and binds its own XAML to itself.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NordeRa.v3.layout
{
    public partial class BarraTitolo : Xamarin.Forms.ContentView
    {
        public Thickness MarginValue { get; set; }

        public BarraTitolo()
        {
            InitializeComponent();
            if(Device.RuntimePlatform == Device.iOS)
            {
                MarginValue = new Thickness(0, 15, 0, 0);
            }
            // MarginValue raises no change notification, so the binding context is set after the
            // margin so that bindings read its final value.
            BindingContext = this;
        }

    }
}
