/*
 * Code-behind for a row view whose whole layout comes from its XAML.
 */
using Xamarin.Forms;

namespace NordeRa.v3.rowView
{
    public partial class RowView : ContentView
    {
        public RowView()
        {
            InitializeComponent();
        }
    }
}
