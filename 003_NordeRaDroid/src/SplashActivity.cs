/*
 * Launcher and NFC entry activity that shows the splash theme briefly and then opens MainActivity.
 * When it is started by an NDEF discovery, it hands its intent to MainActivity through the static
 * BackgroundIntent field before starting it. NoHistory keeps it off the back stack once it is
 * left.
 */
using Android;
using AndroidX.AppCompat.App;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Threading.Tasks;


namespace NordeRa.Droid
{

    [Activity(Label = "Sample Leather NFC",
        Icon = "@mipmap/ic_lornenor",
        Theme = "@style/MyTheme.Splash",
        MainLauncher = true,
        ScreenOrientation = ScreenOrientation.Portrait,        
        Exported = true, NoHistory = true)]    
    [IntentFilter(new[] { "android.nfc.action.NDEF_DISCOVERED" },
    Categories = new[] { "android.intent.category.DEFAULT" },
     DataScheme = "vnd.android.nfc", DataHost = "ext", DataPathPrefix = "/android.com:pkg")]


    public class SplashActivity : Activity
    {

        protected override void OnCreate(Bundle savedInstanceState)
        {

            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;

            base.OnCreate(savedInstanceState);

            // Runs the delayed start on a thread-pool task, so OnCreate returns at once and the
            // splash theme stays visible during the wait.
            new Task(() =>
            {


                OpenSplashScreen();

            }).Start();
        }

        /// <summary>
        /// Aprono lo splash screen.
        /// </summary>
        private async void OpenSplashScreen()
        {
            await Task.Delay(500);

            if (this.Intent.Action == "android.nfc.action.NDEF_DISCOVERED")
            {
                // Set before StartActivity so the intent is already in place when MainActivity
                // starts; other launches leave the field as it was.
                MainActivity.BackgroundIntent = this.Intent;
            }




            Intent intent = new Intent(global::Android.App.Application.Context, typeof(MainActivity));
            this.StartActivity(intent);
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            // Forwards the results to the permissions plugin before the base handling runs.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

    }


}
