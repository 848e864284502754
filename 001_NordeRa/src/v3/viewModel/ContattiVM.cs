/*
 * Calls the base Init when constructed and adds no members of its own.
 */
using NordeRa.v3.models;
using Xamarin.Forms;
using Plugin.Connectivity;
using CoreAutentico.utils;

namespace NordeRa.v3.viewModel
{
    public class ContattiVM : BasePropertyChanged
    {
        public ContattiVM()
        {
            Init();
        }
    }
}
