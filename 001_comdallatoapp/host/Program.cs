// The app's platform head: what the platform project does on a phone (settings, services,
// push registration, App), then the phone stand-in's loop.
using com.dallato.app;
using com.dallato.app.Service;
using com.dallato.app.Service.Api;
using Dallato.Phone;
using PCLStorage;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Platform.Device;
using XLabs.Platform.Services;
using XLabs.Platform.Services.Media;
using XLabs.Serialization;
using XLabs.Web;

namespace com.dallato.app.Host;

public static class Program
{
    /// <summary>
    /// Absolute data root, set from --data at the start of Main; the databases, secure storage,
    /// local storage and copied html pages all sit under it, so it has to be set before those
    /// services are used.
    /// </summary>
    public static string DataDir { get; private set; }

    public static void Main(string[] args)
    {
        // Gives the argument right after the first occurrence of name, else fallback: with args
        // --api x it gives x, while --api as the last argument gives fallback.
        string Setting(string name, string fallback)
        {
            var i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
        }
        DataDir = Path.GetFullPath(Setting("--data", "./appdata"));
        WeChatApp.Identity = Setting("--wechat", WeChatApp.Identity);
        Directory.CreateDirectory(DataDir);
        FileSystem.LocalStoragePath = Path.Combine(DataDir, "local");

        Phone.Init();

        var serializer = new JsonSerializer();
        Resolver.Register<IJsonSerializer>(serializer);
        Resolver.Register<IRestClient>(new JsonRestClient(serializer));
        Resolver.Register<ISecureStorage>(new FileSecureStorage(Path.Combine(DataDir, "secure")));
        Resolver.Register<IDevice>(new PhoneDevice());
        Resolver.Register<IMediaPicker>(new MediaPicker());
        Resolver.Register<IPhoneService>(new Dialer());

        DependencyService.Register<ISQLite, SQLiteService>();
        DependencyService.Register<ICryptography, Cryptography>();
        DependencyService.Register<IFileHelper, FileHelper>();
        DependencyService.Register<IImageResizer, ImageResizer>();
        DependencyService.Register<IQrScanner, QrScanner>();
        DependencyService.Register<IWechatService, WechatService>();
        DependencyService.Register<IOnlineAnalytics, OnlineAnalytics>();

        ConfigService.Instance.RestApiServer = Setting("--api", "http://127.0.0.1:5080/");
        ConfigService.Instance.HtmlServerRoot = Setting("--html", "http://127.0.0.1:5080/html/");
        var html = new FileHelper();
        // Copies the html folder shipped next to the executable into DataDir/html, overwriting
        // same-named files; GetHtmlDir returns a file URI, so LocalPath turns it back into a
        // directory path.
        html.CopyDirectory(Path.Combine(AppContext.BaseDirectory, "html"), new Uri(html.GetHtmlDir()).LocalPath);

        AppHelper.XgToken = XgPush.Register();
        // Payloads without custom content are ignored; otherwise the sync_id they carry is handed
        // to XgService.
        Phone.PushReceived += json =>
        {
            var content = XgService.Instance.GetCustomContent(json);
            if (content != null)
                XgService.Instance.ProcessNotification(content.sync_id);
        };
        // Three parts only, e.g. 1.2.3 from version 1.2.3.4.
        AppHelper.Version = typeof(App).Assembly.GetName().Version.ToString(3);

        // Comes last so that the App built by the factory finds every registration made above.
        Phone.Run(Console.In, () => new App());
    }
}
