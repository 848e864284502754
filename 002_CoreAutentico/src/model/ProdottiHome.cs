/*
 * Bindable list item in which each setter stores the value and then raises PropertyChanged through
 * OnPropertyChanged, so bound views refresh. Show and Hide set Selected and SelectedHeight
 * together. The constructor calls Hide, so every new item starts unselected.
 */
using Xamarin.Forms;

namespace CoreAutentico.model
{
    public class ProdottiHome : BasePropertyChanged
    {
        private string nome;
        public string Nome
        {
            set
            {
                nome = value;
                // The string must match the property name exactly, or bindings to Nome will not
                // refresh, so update it when renaming the property.
                OnPropertyChanged("Nome");
            }
            get
            {
                return nome;
            }
        }

        private FileImageSource img;
        public FileImageSource Img
        {
            get
            {
                return img;
            }
            set
            {
                img = value;
                OnPropertyChanged("Img");
            }
        }

        private bool selected;
        public bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;
                OnPropertyChanged("Selected");
            }
        }

        private GridLength selectedHeight;
        public GridLength SelectedHeight
        {
            get
            {
                return selectedHeight;
            }
            set
            {
                selectedHeight = value;
                OnPropertyChanged("SelectedHeight");
            }
        }

        private string location_tag;
        public string Location_tag
        {
            get
            {
                return location_tag;
            }
            set
            {
                location_tag = value;
                OnPropertyChanged("Location_tag");
            }
        }

        public ProdottiHome()
        {
            Hide();
        }

        public void Show()
        {
            Selected = true;
            // Selecting an item collapses its row to zero absolute height.
            SelectedHeight = new GridLength(0, GridUnitType.Absolute);
        }
        public void Hide()
        {
            Selected = false;
            // An unselected item takes a half-star share of the free space; next to a 1-star row,
            // for example, it gets 0.5 / 1.5, or one third.
            SelectedHeight = new GridLength(0.5, GridUnitType.Star);
        }
    }
}
