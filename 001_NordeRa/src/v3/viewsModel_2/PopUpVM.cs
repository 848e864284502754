/*
 * Holds the state of a four-slide popup: the current slide index, the image to show, and four
 * indicator brushes where the selected one is gray and the rest white. The constructor starts at
 * slide 0, and Switch moves by an offset, rebuilding every bound value through Init so the view
 * updates via property-change notifications.
 */
using System;
using Xamarin.Forms;

namespace NordeRa.v3.viewsModel_2
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class PopUpVM : models.BasePropertyChanged
    {
        private SolidColorBrush color1;
        private SolidColorBrush color2;
        private SolidColorBrush color3;
        private SolidColorBrush color4;
        private ImageSource image;

        /// <summary>
        /// The public setter bypasses Init, so writing Index directly leaves the image and colors
        /// unchanged until the next Switch.
        /// </summary>
        public int Index { get; set; }

        public SolidColorBrush Color1
        {
            get { return color1; }
            set
            {
                color1 = value;
                OnPropertyChanged("Color1");
            }
        }

        public SolidColorBrush Color2
        {
            get { return color2; }
            set
            {
                color2 = value;
                OnPropertyChanged("Color2");
            }
        }

        public SolidColorBrush Color3
        {
            get { return color3; }
            set
            {
                color3 = value;
                OnPropertyChanged("Color3");
            }
        }

        public SolidColorBrush Color4
        {
            get { return color4; }
            set
            {
                color4 = value;
                OnPropertyChanged("Color4");
            }
        }

        public ImageSource Image
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        public PopUpVM()
        {
            Init(0);
        }

        /// <summary>
        /// Sets all five bound properties for the given slide and raises a change notification for
        /// each; an index outside 0 to 3 is stored in Index but matches no case, so the previous
        /// values stay.
        /// </summary>
        private void Init(int index)
        {
            Index = index;

            switch (Index)
            {
                case 0:
                    Color1 = new SolidColorBrush(Color.FromHex(resources.Color.LightGray));
                    Image = "storia3.png";
                    // The chained assignment gives the three unselected dots one shared white
                    // brush instance.
                    Color2 = Color3 = Color4 = new SolidColorBrush(Color.White);
                    break;
                case 1:
                    Color2 = new SolidColorBrush(Color.FromHex(resources.Color.LightGray));
                    Image = "storia5.png";
                    Color1 = Color3 = Color4 = new SolidColorBrush(Color.White);
                    break;
                case 2:
                    Color3 = new SolidColorBrush(Color.FromHex(resources.Color.LightGray));
                    Image = "storia7.png";
                    Color2 = Color1 = Color4 = new SolidColorBrush(Color.White);
                    break;
                case 3:
                    Color4 = new SolidColorBrush(Color.FromHex(resources.Color.LightGray));
                    Image = "storia9.png";
                    Color2 = Color3 = Color1 = new SolidColorBrush(Color.White);
                    break;
            }
        }

        /// <summary>
        /// Applies the offset only if the result stays within 0 to 3; for example, at Index 3 a +1
        /// is ignored, while -1 goes to slide 2.
        /// </summary>
        public void Switch(int modificatore)
        {
            if(Index+modificatore >= 0 && Index + modificatore <= 3)
            {
                Init(Index + modificatore);
            }
        }
    }
}
