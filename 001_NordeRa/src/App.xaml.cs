/*
 * Prepares the app at startup. It copies connection settings from resources into the shared
 * connection model, loads the XAML, configures NFC on Android only, and keeps the resource culture
 * in step with the localization manager. It then overwrites the device profile file and shows the
 * shell, without waiting for the file write to finish.
 */
using NordeRa.v3.markupExt;
using NordeRa.v3.models;
using System;
using System.IO;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace NordeRa
{
    public partial class App : Application
    {
        public App()
        {
            InitApp();
            InitializeComponent();
            if (Device.RuntimePlatform == "Android")
            {
                CrossNFCext.SetConfiguration();
            }

            // Subscribed before Init, so a culture change raised during Init also reaches
            // Lang.Culture.
            LocalizationResourceManager.Current.PropertyChanged += Current_PropertyChanged;
            LocalizationResourceManager.Current.Init(v3.resources.Lang.ResourceManager);
            resetlingua();
            MainPage = new AppShell();
        }

        private void InitApp()
        {
            CoreAutentico.model.Connections.Api = v3.resources.Connection.Api_path;
            CoreAutentico.model.Connections.DispatcherBase = v3.resources.Connection.Dispatcher_base;
            CoreAutentico.model.Connections.DispatcherUrl = v3.resources.Connection.Dispatcher_url;
            CoreAutentico.model.Connections.Protocol = v3.resources.Connection.Protocol;
        }

        private void Current_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            v3.resources.Lang.Culture = LocalizationResourceManager.Current.CurrentCulture;
        }

        public async void resetlingua()
        {
            // File.CreateText creates or truncates this file, so any earlier profile content is
            // replaced by one empty line.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DeviceProfile.txt");
            using (var writer = File.CreateText(path))
            {
                await writer.WriteLineAsync("");
            }
        }
    }
}
