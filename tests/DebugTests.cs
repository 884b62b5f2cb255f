/*
 * Drives the app process through its two hidden developer menus and its environment switch. Each
 * test first creates an account on the shared in-process server, then logs in through
 * AccountTests.LoggedIn. Every step sends a typed line to the app and waits with Expect for a
 * matching output line. Because Expect only searches past the last line it matched, expected lines
 * must come in the order the app prints them. The switch test closes the first app and starts a
 * second one on the same data directory, to check what the next start loads.
 */
using Xunit;

namespace Dallato.Tests;

/// <summary>Jobs H: the debug menus and the environment switch (G, crop and upload, runs inside A5, B4, C3 and D1).</summary>
public class DebugTests
{
    static Server Server => Server.Shared;

    /// <summary>
    /// Sends the same swipe line the given number of times and returns the app, so calls can chain;
    /// these tests open a developer menu with five swipes in a row.
    /// </summary>
    static PhoneApp Swipe(PhoneApp app, string side, int times)
    {
        for (var i = 0; i < times; i++)
            app.Send("swipe " + side);
        return app;
    }

    [Fact]
    public async Task ThePageDebugMenuShowsAddressSourceAndRunsScript()
    {
        await Server.Project(await Server.Account(13600000001, "开发"), "调试剧组");
        using var app = AccountTests.LoggedIn(13600000001);
        app.Expect("js: loaddata(");
        Swipe(app, "left", 5).Expect("sheet: 开发模式 | 页面地址 / 查看源码 / 执行js / 刷新数据 / 重新加载页面");
        app.Send("页面地址").Expect("alert: 提示 | file://");
        // 取消 closes the address alert before five more swipes reopen the menu. The test then
        // answers the get_page_source call itself by typing the show_page_source line with the
        // source.
        Swipe(app.Send("取消"), "left", 5).Send("查看源码").Expect("js: get_page_source(\"show_page_source\")");
        app.Send("show_page_source <html>源码</html>").Send("show").Expect("top: TextViewPage");
        app.Expect("<html>源码</html>");
        // tap X closes the text view, with pauses on both sides so the page moves finish before
        // the next swipes.
        Swipe(app.Pause().Send("tap X").Pause(), "left", 5).Send("执行js").Send("show").Expect("top: TextViewPage");
        app.Send("type 1+1").Pause().Send("tap X").Expect("js: eval(\"1+1\")");
        Swipe(app.Pause(), "left", 5).Send("刷新数据").Expect("js: loaddata({\"Item1\":");
    }

    [Fact]
    public async Task TheSystemDebugMenuShowsVariablesAndRefreshesCaches()
    {
        await Server.Account(13600000002, "测试");
        using var app = AccountTests.LoggedIn(13600000002);
        app.Pause().Send("tap 我").Expect("PersonnalEdit.html");
        Swipe(app, "right", 5).Expect("sheet: 开发模式 | 进入测试环境 / 数据库查询器 / 文件列表 / 文件查看器 / 初始化数据 / 初始化H5缓存 / 系统变量 / 关闭调试模式");
        app.Send("系统变量").Pause().Send("show").Expect("top: TextViewPage");
        app.Expect("接口地址: " + Server.Root);
        app.Expect("当前用户: ");
        // The system menu opens with swipes to the right. A single swipe is sent here, once the
        // sheet has been seen.
        app.Pause().Send("tap X").Pause().Send("swipe right").Send("初始化H5缓存").Expect("alert: 提示 | 您确认要初始化H5缓存吗？");
        app.Send("确认").Expect("toast: 成功");
        app.Send("swipe right").Send("初始化数据").Send("确认").Expect("alert: 提示 | 初始化完成");
        app.Send("确定").Send("swipe right").Expect("sheet: 开发模式");
        app.Send("关闭调试模式").Send("swipe right");
        // Sees waits two seconds and returns false on timeout, so this passes only if the swipe no
        // longer brings up the sheet once debug mode is off.
        Assert.False(app.Sees("sheet: 开发模式", 2));
    }

    [Fact]
    public async Task ThePageSwitchesToTheTestEnvironmentOnTheNextStart()
    {
        await Server.Account(13600000003, "切换");
        string dataDir;
        using (var app = AccountTests.LoggedIn(13600000003))
        {
            dataDir = app.DataDir;
            app.Pause().Send("tap 我").Expect("PersonnalEdit.html");
            app.Send("test").Expect("alert: 环境切换 | 您现在使用的是正式环境，需要切换到测试环境吗？");
            app.Send("确认");
            // Gives the app half a second to handle 确认 before the using block disposes it and
            // closes its input.
            Thread.Sleep(500);
        }
        // Same DataDir, so the second process starts from whatever the first one left there.
        using var again = new PhoneApp(dataDir);
        again.Expect("page: " + Server.Root + "html/ProjectMember.html?");
    }
}
