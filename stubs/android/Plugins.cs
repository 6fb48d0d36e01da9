// Stand-ins for Acr.UserDialogs and Plugin.Toasts (not served here): the loading dialog is a printed line.
using System;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Loading(string title, Action onCancel);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; private set; }

        public static void Init(Android.App.Activity activity) => Instance = new UserDialogs();

        public IDisposable Loading(string title, Action onCancel)
        {
            // Only prints the title, whereas Acr.UserDialogs shows a progress dialog until it is
            // disposed.
            Console.WriteLine($"[{title}]");
            return new ProgressDialog();
        }

        class ProgressDialog : IDisposable
        {
            public void Dispose() { }
        }
    }
}

namespace Plugin.Toasts
{
    public class ToastNotification
    {
        public static void Init(Android.App.Activity activity, PlatformOptions options) { }
    }

    public class PlatformOptions
    {
        public int SmallIconDrawable { get; set; }
    }
}
