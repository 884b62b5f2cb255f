/*
 * Drives a phone app client through account flows against a shared server: login, a wrong
 * password, WeChat binding, registration with a check code, profile completion, password reset and
 * logout. Each test starts a PhoneApp, sends it text commands, and waits for expected output
 * lines. It then checks records read from the server through Server.State. Each test uses its own
 * phone number, so records in the shared server stay separate. Passing an earlier app's DataDir to
 * a new PhoneApp tests what survives a restart.
 */
using com.dallato.app.Model.Po;
using Dallato.Server;
using Xunit;

namespace Dallato.Tests;

/// <summary>Jobs A: account.</summary>
public class AccountTests
{
    static Server Server => Server.Shared;

    /// <summary>
    /// Single throws unless exactly one user has the phone, so these helpers assume one account per
    /// number.
    /// </summary>
    static User UserOf(long phone) => Server.State<User>("users").Single(u => u.Phone == phone);

    static user_intro_info IntroOf(long phone) => Server.State<user_intro_info>("intros").Single(i => i.user_id == UserOf(phone).Id);

    /// <summary>
    /// Logs in with "secret", the same password Register sets, and treats reaching
    /// ProjectMember.html as success; a non-null dataDir reuses stored app data.
    /// </summary>
    public static PhoneApp LoggedIn(long phone, string dataDir = null)
    {
        var app = new PhoneApp(dataDir);
        app.Expect("login.html");
        // Doubled braces become literal JSON braces, so phone 13100000001 sends login
        // {"phonenum":13100000001,"password":"secret"}.
        app.Send($"login {{\"phonenum\":{phone},\"password\":\"secret\"}}");
        app.Expect("ProjectMember.html");
        return app;
    }

    static void Register(PhoneApp app, long phone)
    {
        // sendCheckCode must come first so that Server.CheckCode(phone) has a code to put in the
        // register command.
        app.Send($"sendCheckCode {phone}");
        app.Send($"register {{\"phone_num\":{phone},\"checkCode\":\"{Server.CheckCode(phone)}\",\"password\":\"secret\"}}");
        app.Expect("regFinally.html");
    }

    [Fact]
    public void StartsOnTheLoginPage()
    {
        using var app = new PhoneApp();
        Assert.EndsWith("login.html", app.Expect("page: "));
        app.Expect("js: WeChatLogin");
    }

    [Fact]
    public async Task LogInOpensHomeAndAStoredTokenRestoresIt()
    {
        await Server.Account(13100000001, "甲");
        string dataDir;
        using (var app = LoggedIn(13100000001))
        {
            dataDir = app.DataDir;
            app.Send("show").Expect("top: HomePage");
        }
        // A new app on the same data directory skips login.html and opens ProjectMember.html
        // directly, showing the stored token was used.
        using var again = new PhoneApp(dataDir);
        again.Expect("ProjectMember.html");
        again.Send("show").Expect("top: HomePage");
        again.Expect("项目_Active");
        Assert.NotNull(UserOf(13100000001).XgToken);
    }

    [Fact]
    public async Task AWrongPasswordIsRefused()
    {
        await Server.Account(13100000002, "乙");
        using var app = new PhoneApp();
        app.Expect("login.html");
        app.Send("login {\"phonenum\":13100000002,\"password\":\"wrong\"}");
        app.Expect("toast: 用户名或密码不正确");
    }

    [Fact]
    public void WeChatWithoutAPhoneAsksForOneAndRegistrationBindsIt()
    {
        using var app = new PhoneApp(wechat: "wx-13100000003:小微");
        app.Expect("login.html");
        app.Send("wx_login").Expect("alert: 提示 | 您的微信没有绑定手机号，请用手机号登录");
        // "确定" dismisses the alert; Register then ties the WeChat identity to the new number,
        // which the UnionId check confirms.
        Register(app.Send("确定"), 13100000003);
        app.Expect("js: WeChatData({\"openid\":\"wx-13100000003\",\"unionid\":\"wx-13100000003\",\"nickname\":\"小微\"");
        Assert.Equal("wx-13100000003", UserOf(13100000003).UnionId);
    }

    [Fact]
    public void RegisterNeedsThePrintedCode()
    {
        using var app = new PhoneApp();
        app.Expect("login.html");
        // A code the server did not issue is refused, and the real registration still succeeds
        // afterwards on the same app.
        app.Send("register {\"phone_num\":13100000004,\"checkCode\":\"000000x\",\"password\":\"secret\"}");
        app.Expect("toast: 错误 验证码不正确");
        Register(app, 13100000004);
        Assert.Equal(Backend.Md5("secret"), UserOf(13100000004).PasswordMd5);
    }

    [Fact]
    public void CompletingTheProfileNeedsAvatarNameAndSexThenOpensHome()
    {
        var photo = Photo.Make();
        using var app = new PhoneApp();
        app.Expect("login.html");
        Register(app, 13100000005);
        // The profile is checked in order: missing avatar first, then empty name. Each raises an
        // alert that is dismissed with "确认" before the next attempt.
        app.Send("updateUserInfo {\"name\":\"丙\",\"sex\":\"1\"}").Expect("alert: 提示 | 请上传头像");
        app.Send("确认").Send("pickfile").Expect("sheet:  | 拍照 / 选取现有的 / 取消");
        app.Send("选取现有的").Expect("photo library: image file path?");
        app.Send(photo.Path).Expect("PicPro.html");
        app.Expect("js: initImage");
        // The page must answer the clipback data URI with pickimage_callback before the avatar
        // counts as set.
        app.Pause().Send("clipback " + photo.DataUri).Expect("js: pickimage_callback");
        app.Send("updateUserInfo {\"name\":\"\",\"sex\":\"1\"}").Expect("alert: 提示 | 请填写姓名");
        app.Send("确认").Send("updateUserInfo {\"name\":\"丙\",\"sex\":\"2\"}");
        app.Expect("ProjectMember.html");
        var intro = IntroOf(13100000005);
        // Sex "2" is stored as UserSex.女.
        Assert.Equal(("丙", UserSex.女), (intro.name, intro.sex));
        Assert.True(Server.State<Media>("media").Any(m => m.Info.Id == intro.icon_id));
    }

    [Fact]
    public async Task ResetPasswordThenLogInWithTheNewOne()
    {
        await Server.Account(13100000006, "丁", "old");
        using var app = new PhoneApp();
        app.Expect("login.html");
        app.Send("sendCheckCode 13100000006");
        app.Send($"updatePassword {{\"phone_num\":13100000006,\"password\":\"new/pass\",\"checkCode\":\"{Server.CheckCode(13100000006, 2)}\"}}");
        app.Expect("alert: 提示 | 修改成功");
        app.Send("确认").Expect("login.html");
        app.Send("login {\"phonenum\":13100000006,\"password\":\"new/pass\"}").Expect("ProjectMember.html");
    }

    [Fact]
    public async Task LogOutClearsTheTokenAndShowsLogin()
    {
        await Server.Account(13100000007, "戊");
        using var app = LoggedIn(13100000007);
        app.Pause().Send("tap 我").Expect("PersonnalEdit.html");
        app.Send("tap 退出登录").Expect("alert: 退出登录 | 您确认要退出吗？");
        app.Send("确认").Expect("login.html");
        // The assert reads server state directly, so the sleep gives the logout request time to
        // arrive before XgToken is checked.
        Thread.Sleep(500);
        Assert.Null(UserOf(13100000007).XgToken);
        // A fresh app on the same data directory opens login.html again, so the locally stored
        // token was cleared as well.
        using var again = new PhoneApp(app.DataDir);
        Assert.EndsWith("login.html", again.Expect("page: "));
    }
}
