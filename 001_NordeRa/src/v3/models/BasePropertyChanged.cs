/*
 * View-model base that extends the shared CoreAutentico class with sizing values for bindings. The
 * global alias lets every file use this subclass under the short name. Init picks image and font
 * sizes from the display width, and it picks the entry padding from the platform.
 */
global using BasePropertyChanged = NordeRa.v3.models.BasePropertyChanged;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NordeRa.v3.models
{
    public class BasePropertyChanged : CoreAutentico.model.BasePropertyChanged
    {
        #region Bind property custom
        /// <summary>
        /// These auto-properties raise no change event, so Init must run before bindings read them.
        /// </summary>
        public Double ImageHeight { get; set; }
        public Double ImageTextFontSize { get; set; }

        public Double AllText { get; set; }
        public Double TitleFont { get; set; }

        public Double PaddingEntry { get; set; }
        #endregion

        public BasePropertyChanged()
        {

        }

        public void Init()
        {
            // The width is in pixels. For example, a 720-pixel screen gets ImageHeight 30 and
            // TitleFont 20, while a 1080-pixel screen gets 50 and 22.
            if(DeviceDisplay.MainDisplayInfo.Width <= 750)
            {
                ImageHeight = 30;
                ImageTextFontSize = 14;
                AllText = 10;
                TitleFont = 20;
            }
            else
            {
                ImageHeight = 50;
                ImageTextFontSize = 16;
                AllText = 12;
                TitleFont = 22;
            }

            // Android entries get 5 units of padding, and every other platform gets 0.
            if(Device.RuntimePlatform == "Android")
            {
                PaddingEntry = 5;
            }
            else
            {
                PaddingEntry = 0;
            }
        }
    }
}
