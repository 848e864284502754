using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NordeRa.v3.views
{
    /// <summary>
    /// Pagina che mostra i premi
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PremioPage : ContentPage
    {
        /// <param name="nome">Nome per interrogare i premi del colleghio</param>
        public PremioPage(string nome)
        {
            InitializeComponent();
            // The XAML's ListaPremi binding reads from this view model, so each page lists only
            // this name's prizes.
            BindingContext = new viewModel.PremioVM(nome);
        }
    }
}
