/*
 * Wraps the AutenticoProdotto from an offline tag read for binding. After storing it, the
 * constructor lets Dict.GetNomeCompleto update the object through a ref parameter.
 */
using CoreAutentico.model;
using NordeRa.v3.models;
using NordeRa.v3.prod_ext;

namespace NordeRa.v3.viewModel
{
    public class OfflineVM : BasePropertyChanged
    {
        private AutenticoProdotto autenticoProdotto;
        public AutenticoProdotto AutenticoProdotto
        {
            get
            {
                return autenticoProdotto;
            }
            set
            {
                autenticoProdotto = value;
                OnPropertyChanged(nameof(AutenticoProdotto));
            }
        }
        public OfflineVM(AutenticoProdotto autenticoProdotto)
        {
            Init();
            AutenticoProdotto = autenticoProdotto;
            // The ref argument is the constructor parameter, not the property. If the call
            // replaces the reference, AutenticoProdotto still holds the original object.
            Dict.GetNomeCompleto(ref autenticoProdotto);
        }
    }
}
