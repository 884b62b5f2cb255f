/*
 * Turns an exception into a warning toast through Acr.UserDialogs: a WebException gets a fixed
 * no-network message, and any other exception shows its own Message.
 */
using System.Net.Http;
using Acr.UserDialogs;

namespace com.dallato.app.Common
{
    public class ExceptionToastHelper
    {
        public static void Toast(System.Exception ex)
        {
            if (ex is System.Net.WebException)
            {
                UserDialogs.Instance.WarnToast("没网，没网，没网，重要的事情说三遍！");
            }
            else
            {
                UserDialogs.Instance.WarnToast(ex.Message);
            }
        }
    }
}
