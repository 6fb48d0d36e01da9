using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.App;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorsaria.Tests
{
    /// <summary>
    /// The phone that the tests use, started as Android starts the app, with one storage folder and
    /// one personal folder for the run, and the cloud stand-in on the address of the shipped settings.
    /// </summary>
    static class Phone
    {
        public const string User = "ivan", Password = "tajna123", FirstAppliance = "A1-7F3C-0001", SecondAppliance = "A2-9B41-0002";
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), $"dorsaria-tests-{Environment.ProcessId}");
        static readonly List<string> alerts = new List<string>();
        static Microsoft.AspNetCore.Builder.WebApplication cloud;

        [ModuleInitializer]
        internal static void Prepare()
        {
            Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", Path.Combine(Folder, "sdcard"));
            Environment.SetEnvironmentVariable("HOME", Folder);
            Directory.CreateDirectory(Path.Combine(Folder, "Documents"));
            MessagingCenter.Subscribe<Page, AlertArguments>(alerts, Page.AlertSignalName, (page, alert) => { lock (alerts) alerts.Add(alert.Message); });
            StartCloud();
        }

        public static void StartCloud()
        {
            cloud = Cloud.Server.Build(new string[0]);
            cloud.StartAsync().Wait();
        }

        public static void StopCloud() => cloud.StopAsync().Wait();

        /// <summary>Starts the app; fresh empties the phone's storage and the app's own folder first, as on a new phone.</summary>
        public static MainPageCS Start(bool fresh = false)
        {
            if (fresh)
                foreach (var file in Directory.GetFiles(SHPersistentStorage.ExternalStorageDirectory).Concat(Directory.GetFiles(Path.Combine(Folder, "Documents"))))
                    File.Delete(file);
            lock (alerts)
                alerts.Clear();
            MainLooper.Run(() => Launcher.Launch());
            return (MainPageCS)Xamarin.Forms.Application.Current.MainPage;
        }

        public static void Touch(string line) => Screen.Touch(line);

        public static void WaitForAlert(string message) =>
            WaitUntil(() => { lock (alerts) return alerts.Contains(message); }, message);

        /// <summary>A new phone on which the user logs in; the sync leaves the first appliance's tabs.</summary>
        public static MainPageCS LogIn()
        {
            var main = Start(fresh: true);
            Touch($"type entryInput_UserName {User}");
            Touch($"type entryInput_Password {Password}");
            Touch("tap Вход");
            WaitForAlert("Успешна синхронизация.");
            return main;
        }

        public static string Tabs(MainPageCS main) => string.Join(" ", main.Children.Select(page => page.GetType().Name));

        public static T Tab<T>(MainPageCS main) where T : Page
        {
            var page = main.Children.OfType<T>().Single();
            Touch($"tab {main.Children.IndexOf(page)}");
            return page;
        }

        /// <summary>Checks on the main thread, as the screen shows it between two of its updates.</summary>
        public static void WaitUntil(Func<bool> condition, string what) =>
            Assert.True(SpinWait.SpinUntil(() => { var met = false; MainLooper.Run(() => met = condition()); return met; }, Wait), what);

        /// <summary>Logs in, starts again, opens the device's tab and waits until a report enables the control.</summary>
        public static T OpenAfterAReport<T>(string control) where T : Page
        {
            LogIn();
            var page = Tab<T>(Start());
            WaitUntil(() => page.FindByName<View>(control).IsEnabled, "a report");
            return page;
        }

        /// <summary>Another client in the appliance's hub group, collecting the device's reports.</summary>
        public static HubConnection Listen(string applianceID, string device, List<JObject> reports)
        {
            var hub = new HubConnectionBuilder().WithUrl("http://localhost:5000/hubs/sensorhub").AddNewtonsoftJsonProtocol().Build();
            hub.On<JObject>(device, report => { lock (reports) reports.Add(report); });
            hub.StartAsync().Wait();
            hub.InvokeAsync("SubscribeAfterMobileLogin", applianceID).Wait();
            return hub;
        }

        /// <summary>Taps and waits for a report of the device that the test asks for.</summary>
        public static void TapAndWaitForReport(string button, List<JObject> reports, Func<JObject, bool> report)
        {
            lock (reports)
                reports.Clear();
            Touch($"tap {button}");
            WaitUntil(() => { lock (reports) return reports.Any(report); }, $"report after {button}");
        }
    }
}
