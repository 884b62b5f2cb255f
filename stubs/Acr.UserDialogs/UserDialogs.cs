// Stand-in of the Acr.UserDialogs library (the old 4.x API the app calls): each loading dialog and
// toast prints one line on the console phone instead of showing on a screen.
using System;

namespace Acr.UserDialogs
{
    public enum MaskType { Gradient }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        void WarnToast(string title, string description = null, int timeoutMillis = 3000);
        void ErrorToast(string title, string description = null, int timeoutMillis = 3000);
        void ShowError(string message, int timeoutMillis = 2000);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        public void ShowLoading(string title = null, MaskType? maskType = null) => Console.WriteLine("loading: " + title);

        public void HideLoading() { }

        public void WarnToast(string title, string description = null, int timeoutMillis = 3000) => Toast(title, description);

        public void ErrorToast(string title, string description = null, int timeoutMillis = 3000) => Toast(title, description);

        public void ShowError(string message, int timeoutMillis = 2000) => Toast(message, null);

        static void Toast(string title, string description) =>
            Console.WriteLine("toast: " + title + (string.IsNullOrEmpty(description) ? "" : " " + description));
    }
}
