// The app's platform services, as the platform project provides them on a phone.
using System.Security.Cryptography;
using System.Text;
using com.dallato.app.Pages.Login;
using com.dallato.app.Service;
using Dallato.Phone;
using SkiaSharp;
using SQLite;
using Xamarin.Forms;
using ZXing;

namespace com.dallato.app.Host;

/// <summary>One folder of databases per user; until a switch, the stored user's.</summary>
public class SQLiteService : ISQLite
{
    /// <summary>
    /// Shared by every instance and keyed by full file path, so each database file is opened once
    /// per process; the lock guards the dictionary.
    /// </summary>
    static readonly Dictionary<string, SQLiteConnection> connections = new();
    /// <summary>
    /// Null until the first GetConnection or a switch; once set it stays, so a later change of the
    /// current user matters only through SwitchUserDb.
    /// </summary>
    static long? userId;

    public SQLiteConnection GetConnection(string dbName)
    {
        userId ??= UserService.Instance.CurrentUserId;
        // E.g. user 42 and dbName project give DataDir/db/42/project.db3.
        var folder = Path.Combine(Program.DataDir, "db", userId.ToString());
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, dbName + ".db3");
        lock (connections)
        {
            if (!connections.TryGetValue(path, out var connection))
                connections[path] = connection = new SQLiteConnection(path);
            return connection;
        }
    }

    /// <summary>
    /// Affects later GetConnection calls only; the previous user's connections stay cached.
    /// </summary>
    public void SwitchUserDb(long userId) => SQLiteService.userId = userId;
}

public class Cryptography : ICryptography
{
    /// <summary>
    /// Lowercase hex MD5 of the UTF-8 bytes, 32 characters, e.g. abc gives
    /// 900150983cd24fb0d6963f7d28e17f72.
    /// </summary>
    public string Md532(string str) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(str))).ToLowerInvariant();
}

public class FileHelper : IFileHelper
{
    /// <summary>
    /// The trailing slash makes the URI a folder, so relative page paths resolve inside html rather
    /// than beside it.
    /// </summary>
    public string GetHtmlDir() => new Uri(Path.Combine(Program.DataDir, "html") + "/").AbsoluteUri;

    /// <summary>
    /// Recursive; existing files are overwritten and extra files already in the destination are
    /// left alone.
    /// </summary>
    public void CopyDirectory(string sourceDir, string destinationDir)
    {
        Directory.CreateDirectory(destinationDir);
        foreach (var file in Directory.GetFiles(sourceDir))
            File.Copy(file, Path.Combine(destinationDir, Path.GetFileName(file)), true);
        foreach (var dir in Directory.GetDirectories(sourceDir))
            CopyDirectory(dir, Path.Combine(destinationDir, Path.GetFileName(dir)));
    }
}

public class ImageResizer : IImageResizer
{
    public Task<byte[]> ResizeImage(string path, int maxWidth, int maxHeight)
    {
        using var bitmap = SKBitmap.Decode(path);
        // Never above 1, so images only shrink, and the tighter side wins: 4000x3000 into
        // 1000x1000 gives min(0.25, 0.33) = 0.25, so 1000x750 with the aspect ratio kept.
        var scale = Math.Min(1, Math.Min((double)maxWidth / bitmap.Width, (double)maxHeight / bitmap.Height));
        // Each side is at least 1 pixel.
        using var resized = bitmap.Resize(new SKImageInfo((int)Math.Max(1, bitmap.Width * scale), (int)Math.Max(1, bitmap.Height * scale)), new SKSamplingOptions(SKFilterMode.Linear));
        // Always JPEG at quality 90, whatever the source format; the returned task is already
        // complete.
        using var data = resized.Encode(SKEncodedImageFormat.Jpeg, 90);
        return Task.FromResult(data.ToArray());
    }
}

public class QrScanner : IQrScanner
{
    public async Task<Result> Scan() => Decode(await Camera.Capture("qr camera"));

    public Result Decode(string filename)
    {
        using var bitmap = SKBitmap.Decode(filename);
        // A file SkiaSharp cannot decode gives null; a picture with no readable code also gives
        // null from the reader.
        if (bitmap == null)
            return null;
        // Converted so the bytes match the BGRA32 layout given to the luminance source.
        using var rgba = bitmap.Copy(SKColorType.Bgra8888);
        var source = new RGBLuminanceSource(rgba.Bytes, rgba.Width, rgba.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
        return new BarcodeReaderGeneric().Decode(source);
    }
}

/// <summary>WeChat sign-in and sharing through the phone's WeChat app.</summary>
public class WechatService : WechatServiceBase
{
    public override bool IsWxInstalled => WeChatApp.IsInstalled;

    public override bool Login()
    {
        // The same id fills both openid and unionid below.
        var (unionId, name) = WeChatApp.Authorize();
        // Posted to the UI thread: the auth message goes out before any pending WeChat sign-in
        // resumes, and Login returns true without waiting for either.
        Device.BeginInvokeOnMainThread(() =>
        {
            MessagingCenter.Send<object, WechatUserInfo>(this, MessagingConstans.Message_Wechat_Auth_Success,
                new WechatUserInfo { openid = unionId, unionid = unionId, nickname = name });
            // Back from the WeChat app the activity resumes and finishes the pending sign-in.
            if (LoginExtentions.Instance != null && LoginExtentions.Instance.WechatLoginRunning)
                LoginExtentions.Instance.WechatLogin();
        });
        return true;
    }

    public override bool SendMessage(string url, string title, string description, string imageUrl)
    {
        WeChatApp.Share($"{title} | {description} | {url}");
        return true;
    }
}

public class OnlineAnalytics : IOnlineAnalytics
{
    public void OnPageStart(string pagename) => Analytics.Log("page start " + pagename);
    public void OnPageEnd(string pagename) => Analytics.Log("page end " + pagename);
    public void OnEvent(string eventId) => Analytics.Log("event " + eventId);
    public void OnEvent(string eventId, int value) => Analytics.Log($"event {eventId} {value}");
}
