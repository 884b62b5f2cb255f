// Stand-ins of the phone's devices: camera and photo library (the answer is an image file path),
// the dialer, the WeChat app (installed; signs in as the identity the head names), the XG push
// service and the analytics service. Each prints what it does.
using XLabs.Platform.Device;
using XLabs.Platform.Services;
using XLabs.Platform.Services.Media;

namespace Dallato.Phone;

public class PhoneDevice : IDevice
{
    public INetwork Network { get; } = new PhoneNetwork();

    class PhoneNetwork : INetwork { }
}

public class MediaPicker : IMediaPicker
{
    public Task<MediaFile> SelectPhotoAsync(CameraMediaStorageOptions options) => Pick("photo library");

    public Task<MediaFile> TakePhotoAsync(CameraMediaStorageOptions options) => Pick("camera");

    static async Task<MediaFile> Pick(string source) => new MediaFile(await Camera.Capture(source));
}

public static class Camera
{
    /// <summary>Waits for the image file path the user answers with.</summary>
    public static Task<string> Capture(string source)
    {
        Phone.Print(source + ": image file path?");
        return Phone.Ask();
    }
}

public class Dialer : IPhoneService
{
    public void DialNumber(string number) => Phone.Print("dial: " + number);
}

public static class WeChatApp
{
    public static bool IsInstalled => true;

    /// <summary>The identity the user signs in with, as "unionid:name".</summary>
    public static string Identity { get; set; } = "wx-union-1:微信用户";

    public static (string UnionId, string Name) Authorize()
    {
        var parts = Identity.Split(':', 2);
        Phone.Print("wechat auth: " + parts[0]);
        return (parts[0], parts.Length > 1 ? parts[1] : "");
    }

    public static void Share(string text) => Phone.Print("wechat share: " + text);
}

public static class XgPush
{
    public static string Register()
    {
        var token = Guid.NewGuid().ToString("N");
        Phone.Print("push token: " + token);
        return token;
    }
}

public static class Analytics
{
    public static void Log(string text) => Phone.Print("analytics: " + text);
}
