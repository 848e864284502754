/*
 * This Android activity starts the app. It sets up the platform plugins and dialogs, then loads
 * the Forms App. It sends every NFC intent to both CrossNFC and NfcExtension. An intent stored in
 * BackgroundIntent before the activity was created is replayed once, after the app is loaded. NFC
 * listening starts only when a "Nfc" message is received through MessagingCenter.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Plugin.CurrentActivity;
using Plugin.NFC;
using Plugin.Permissions;
using Xamarin.Forms;

namespace NordeRa.Droid
{
    /// <summary>
    /// With SingleTop, an intent that arrives while this activity is on top goes to OnNewIntent
    /// instead of starting a new instance. Rotation and size changes do not recreate the activity.
    /// </summary>
    [Activity(Label = "NordeRa",
        Theme = "@style/MainTheme",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// The NFC intent that launched the app, handed on by SplashActivity and read once the
        /// app is loaded.
        /// </summary>
        public static Intent BackgroundIntent { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // These plugins are set up before LoadApplication, so App code can use them as soon as
            // it is created.
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Acr.UserDialogs.UserDialogs.Init(this);
            CrossNFC.Init(this);

            // The home page asks for NFC listening once it is ready for tags.
            MessagingCenter.Subscribe<string>(this, "Nfc", s => CrossNFC.Current.StartListening());

            LoadApplication(new App());

            // The stored intent is handled only after LoadApplication, so NfcExtension finds the
            // app loaded. It is then cleared so a later OnCreate does not handle it again.
            if (BackgroundIntent != null)
            {
                OnNewIntent(BackgroundIntent);
                BackgroundIntent = null;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // CrossNFC is told about every resume.
            CrossNFC.OnResume();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Each intent goes first to CrossNFC and then to NfcExtension's own handler.
            CrossNFC.OnNewIntent(intent);
            NfcExtension.OnNewIntent_new(intent);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // The permission result is passed to both Xamarin.Essentials and Plugin.Permissions,
            // so any permission request waiting in either one can finish.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
