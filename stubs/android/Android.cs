// Stand-in for the parts of Android (Mono.Android) that the app calls, and for its launcher: the
// program's entry point creates the activity marked MainLauncher, calls OnCreate, then hands the
// text screen the user's touches from standard input. Not Android itself.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Activity : Content.Context
    {
        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }

        internal void PerformCreate(OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }

    public static class Application
    {
        public static Content.Context Context { get; } = new Content.Context();
    }

    public static class Launcher
    {
        /// <summary>Creates the activity marked MainLauncher and calls its OnCreate.</summary>
        public static Activity Launch()
        {
            var type = Assembly.GetExecutingAssembly().GetTypes()
                               .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.PerformCreate(null);
            return activity;
        }

        static void Main()
        {
            Xamarin.Forms.Platform.Android.MainLooper.Run(() => Launch());
            Xamarin.Forms.Platform.Android.Screen.ReadTouches(Console.In);
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public Res.AssetManager Assets { get; } = new Res.AssetManager();
    }
}

namespace Android.Content.Res
{
    /// <summary>Reads the files in Assets/ beside the program.</summary>
    public class AssetManager
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.OS
{
    public class Bundle { }

    public static class Environment
    {
        /// <summary>The folder named by EXTERNAL_STORAGE, made if missing.</summary>
        public static DirectoryInfo ExternalStorageDirectory =>
            Directory.CreateDirectory(System.Environment.GetEnvironmentVariable("EXTERNAL_STORAGE") ?? "sdcard");
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDialogInfo = 17301659;
        }
    }
}
