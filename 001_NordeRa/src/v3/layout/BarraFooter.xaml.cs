/*
 * Code-behind for the footer bar, which only loads its XAML layout.
 */
using Xamarin.Forms;

namespace NordeRa.v3.layout
{
    public partial class BarraFooter : Xamarin.Forms.Grid
    {
        public BarraFooter()
        {
            InitializeComponent();
        }
    }
}
