using Dallato.Server;
using Xunit;

namespace Dallato.Tests;

public class AccountTests
{
    static Server Server => Server.Shared;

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
        var dataDir = "";
        using (var app = new PhoneApp())
        {
            dataDir = app.DataDir;
            app.Expect("login.html");
            app.Send("login {\"phonenum\":13100000001,\"password\":\"secret\"}");
            app.Expect("ProjectMember.html");
            app.Send("show").Expect("top: HomePage");
        }
        using (var again = new PhoneApp(dataDir))
        {
            again.Expect("ProjectMember.html");
            again.Send("show").Expect("top: HomePage");
            again.Expect("项目管理");
        }
        Assert.NotNull(Server.State<User>("users").Single(u => u.Phone == 13100000001).XgToken);
    }
}
