/*
 * Lets the user report a product with a note, a status and up to three photos. On appearing, the
 * page loads the product list into its SegnalaVM binding context. The camera handler fills one of
 * three photo slots, and the close handler empties one. The send handler turns the filled slots
 * into Base64 text and submits them with the selected product's Id. Each slot is a Close_status
 * flag paired with an Img property in the view model, and the flag decides whether that image is
 * sent.
 */
using System;
using Acr.UserDialogs;
using NordeRa.v3.layout;
using NordeRa.v3.models;
using NordeRa.v3.utils;
using NordeRa.v3.viewModel;
using CoreAutentico.model;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NordeRa.v3.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SegnalaPage_new : CustomContentPage
    {
        public SegnalaPage_new(AutenticoProdotto autenticoProdotto = null)
        {
            InitializeComponent();
            // Every handler below casts BindingContext back to SegnalaVM, so it must stay that
            // type.
            this.BindingContext = new SegnalaVM(autenticoProdotto);
        }

        protected override async void OnAppearing()
        {
            var context = this.BindingContext as SegnalaVM;

            // The list is fetched only while ListaProdotti is null, so showing the page again
            // after a load does not repeat the request.
            if(context.ListaProdotti== null) {
                UserDialogs.Instance.ShowLoading("Recupero informazioni in corso...");
                context.ListaProdotti = await context.AutenticoProdotto.GetProdotti(false);
                UserDialogs.Instance.HideLoading();
            }

        }

        private async void InviaSegnalazione(object sender, EventArgs e)
        {
            try {
                var context = this.BindingContext as SegnalaVM;

                // Sending requires ProdottoDB to be set; without it the user is only told to pick
                // a product from the list.
                if(context.ProdottoDB!=null){

                    string img1 = "";
                    string img2 = "";
                    string img3 = "";

                    // A slot is encoded only when its flag is true. Unfilled slots go as empty
                    // strings, so the call still gets all three image arguments.
                    if(context.Close_status_1) img1 = Convert.ToBase64String(Utility.ImageSourceToByteArray(context.Img_1));
                    if(context.Close_status_2) img2 = Convert.ToBase64String(Utility.ImageSourceToByteArray(context.Img_2));
                    if(context.Close_status_3) img3 = Convert.ToBase64String(Utility.ImageSourceToByteArray(context.Img_3));
                    // The boolean result picks the success or retry alert, and any exception
                    // raised above ends in the same retry alert from the catch.
                    if(await context.AutenticoProdotto.SegnalaProdotto(context.ProdottoDB.Id, context.Note,context.Status_segnalazione,img1,img2,img3,""))
                        UserDialogs.Instance.Alert("La tua segnalazione è stata inviata con successo");
                    else 
                        UserDialogs.Instance.Alert("C'è stato un errore nell'invio della segnalazione. Riprova tra qualche secondo.");
                }else
                    await UserDialogs.Instance.AlertAsync("Devi selezionare un prodotto dalla lista.");

            }catch(Exception){
                UserDialogs.Instance.Alert("C'è stato un errore nell'invio della segnalazione. Riprova tra qualche secondo.");
            }
        }

        private async void Camera_Clicked(object sender, EventArgs e)
        {
            try {
                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();

                // If either permission is missing, both are requested, camera first, and the
                // statuses are replaced by the request results before the check below.
                if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                {
                    cameraStatus = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
                    storageStatus = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();

                }

                if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                {

                    // Medium size at compression quality 50 keeps the photo, and so the Base64
                    // string later sent, smaller.
                    var opt = new StoreCameraMediaOptions
                    {
                        CompressionQuality = 50,
                        PhotoSize = PhotoSize.Medium,
                    };
                    var photo = await CrossMedia.Current.TakePhotoAsync(opt);

                    // If no photo comes back, no slot changes.
                    if(photo!=null)
                    {
                        // The button's CommandParameter picks the slot: 0 gives slot 1, 1 gives
                        // slot 2, and any other number, such as 2, gives slot 3. A non-numeric
                        // parameter throws and lands in the catch.
                        uint identificativo = Convert.ToUInt32((sender as ImageButton).CommandParameter.ToString());
                        var context = this.BindingContext as SegnalaVM;

                        if(identificativo == 0)
                        {
                            context.Close_status_1 = true;
                            // GetStream is passed as a method, so the image source can reopen the
                            // photo's stream whenever it loads the image.
                            context.Img_1 = ImageSource.FromStream(photo.GetStream);
                        }else if(identificativo == 1)
                        {
                            context.Close_status_2 = true;
                            context.Img_2 = ImageSource.FromStream(photo.GetStream);
                        }else
                        {
                            context.Close_status_3 = true;
                            context.Img_3 = ImageSource.FromStream(photo.GetStream);
                        }
                    }


                }
                else
                {
                    // Only the "Apri Impostazioni" choice opens the app settings; "Annulla" just
                    // closes the sheet.
                    var val = await UserDialogs.Instance.ActionSheetAsync("I permessi sono stati negati e sono necessari per procedere alla segnalazione.", "Annulla", null,null,"Apri Impostazioni");
                    if (val.Equals("Apri Impostazioni")) CrossPermissions.Current.OpenAppSettings();
                }

            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex);

                await UserDialogs.Instance.AlertAsync("Errore durante l'apertura della camera. Riprovare.");
            }
        }

        private void Close_Clicked(object sender, EventArgs e)
        {

            // Uses the same slot mapping as Camera_Clicked. Clearing the flag also stops
            // InviaSegnalazione from encoding that slot.
            uint identificativo = Convert.ToUInt32((sender as ImageButton).CommandParameter.ToString());
			var context = this.BindingContext as SegnalaVM;
			if (identificativo == 0)
			{
				context.Close_status_1 = false;
				context.Img_1 = null;
			}
			else if (identificativo == 1)
			{
				context.Close_status_2 = false;
				context.Img_2 = null;
			}
			else
			{
				context.Close_status_3 = false;
				context.Img_3 = null;
			}
        }
                
    }
}
