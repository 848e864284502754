/*
 * Defines the app's Shell, whose content InitializeComponent loads from paired XAML markup.
 */
using NordeRa.v3.views;
using Xamarin.Forms;

namespace NordeRa
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
