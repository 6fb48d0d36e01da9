/*
 * Starts the Android app as a portrait-locked activity, bringing up App Center analytics and crash
 * reporting, Forms, toasts and dialogs before loading App. Before that, it copies the bundled
 * database asset to external storage, so the database exists at the path SHPersistentStorage
 * names.
 */
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Acr.UserDialogs;
using AndroidApp = Android.App.Application;
using Plugin.Toasts;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Dorsaria.Droid
{
    [Activity(Label = "DORSARIA Remote", Icon = "@drawable/platformlogo_1", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            AppCenter.Start("YOUR_APPCENTER_SECRET",
                           typeof(Analytics), typeof(Crashes));
            global::Xamarin.Forms.Forms.Init(this, bundle);

            Xamarin.Forms.DependencyService.Register<ToastNotification>();
            ToastNotification.Init(this, new PlatformOptions { SmallIconDrawable = global::Android.Resource.Drawable.IcDialogInfo });

            UserDialogs.Init(this);
            string dbPath = Path.Combine(SHPersistentStorage.ExternalStorageDirectory, SHPersistentStorage.DBName);
            // The copy runs only when no file exists, so an existing database is never overwritten
            // by the asset.
            if (!File.Exists(dbPath))
            {
                using (BinaryReader br = new BinaryReader(AndroidApp.Context.Assets.Open(SHPersistentStorage.DBName)))
                {
                    using (BinaryWriter bw = new BinaryWriter(new FileStream(dbPath, FileMode.Create)))
                    {
                        byte[] buffer = new byte[2048];
                        int length = 0;
                        // Copies in 2048-byte chunks until Read returns 0, writing only the bytes
                        // read so a short final chunk is not padded.
                        while ((length = br.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            bw.Write(buffer, 0, length);
                        }
                    }
                }
            }

            LoadApplication(new App());
        }
    }
}
