/*
 * Xamarin.Forms view whose whole layout is declared in XAML.
 */
using Xamarin.Forms;

namespace NordeRa.v3.rowView
{
    public partial class PremiRowView : ContentView
    {
        public PremiRowView()
        {
            // Builds the XAML-declared children before anything uses them.
            InitializeComponent();
        }
    }
}
