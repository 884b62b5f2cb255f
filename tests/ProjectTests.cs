/*
 * Tests project flows from the phone app: the home page, switching, creating, applying by search
 * or QR code, sharing, approving join requests, settings, inviting and editing members. Owner
 * registers an admin and one project through the server API. Further accounts, projects and
 * memberships are added the same way before the app starts. Outcomes are read from the server's
 * tables. Steps pause before taps so that page moves finish, and every Expect only looks past the
 * last matched line, so the expected lines must come in the order the app prints them.
 */
using com.dallato.app.Model.Po;
using Dallato.Server;
using Xunit;

namespace Dallato.Tests;

/// <summary>Jobs C: projects.</summary>
public class ProjectTests
{
    static Server Server => Server.Shared;

    static async Task<(string Token, long Project)> Owner(long phone, string project)
    {
        // The admin's name is 导演 plus the last two digits of the phone; for example 13400000009 %
        // 100 is 9, giving 导演9, which the share text in DetailsShareAndShowTheProjectCode expects.
        var token = await Server.Account(phone, "导演" + phone % 100);
        return (token, await Server.Project(token, project));
    }

    [Fact]
    public async Task HomeShowsTheNewestProjectAndItsMembers()
    {
        var (token, _) = await Owner(13400000001, "剧组甲一");
        // 剧组甲二 is created second and the photographer joins it. The home page is expected to show
        // that project with 2 members.
        await Server.Join(token, await Server.Account(13400000002, "摄影师"), await Server.Project(token, "剧组甲二"), "摄影师");
        using var app = AccountTests.LoggedIn(13400000001);
        app.Expect("js: loaddata({\"Item1\":");
        app.Send("show").Expect("剧组甲二");
        app.Expect("成员");
        app.Expect("2");
    }

    [Fact]
    public async Task SwitchingProjectShowsTheOther()
    {
        var (token, first) = await Owner(13400000003, "剧组乙一");
        await Server.Project(token, "剧组乙二");
        using var app = AccountTests.LoggedIn(13400000003);
        // Tapping the current project's name opens the switch page, which also lists 剧组乙一.
        app.Pause().Send("tap 剧组乙二").Expect("projectSwitch.html");
        app.Expect("剧组乙一");
        app.Pause().Send($"change_project {first}").Expect("剧组乙一");
        app.Pause().Send("show").Expect("top: HomePage");
        app.Expect("剧组乙一");
    }

    [Fact]
    public async Task CreatingAProjectChecksIconNameAndPosition()
    {
        await Server.Account(13400000004, "制片");
        using var app = AccountTests.LoggedIn(13400000004);
        // The menu opened right after the back press's toast outlives the toast.
        app.Pause().Send("back").Send("tap 主菜单按钮").Send("show").Expect("建立项目");
        Thread.Sleep(3500);
        app.Send("tap 建立项目").Expect("createProject.html");
        // The create form checks in order: icon, then name, then group and position. Each alert is
        // closed with 确定 before the next field is filled.
        app.Pause().Send("tap 确定").Expect("alert: 提示 | 请上传项目图片");
        app.Send("确定").Send("projectPhoto_project").Expect("sheet:  | 示例图片 / 拍照 / 选取现有的 / 取消");
        app.Send("示例图片").Expect("IconExample.html");
        // on_change answers for the example page with an icon id; the create page must get the
        // same id back through pickimage_callback.
        app.Send("on_change {\"icon_id\":1000000001295,\"icon_url\":\"\"}").Pause().Send("tap 确定").Expect("js: pickimage_callback(1000000001295)");
        app.Pause().Send("tap 确定").Expect("alert: 提示 | 请填写项目名称");
        app.Send("确定").Send("name_change_project 新剧组").Send("tap 确定").Expect("alert: 提示 | 请选择组别和职位");
        app.Send("确定").Send("myJobs").Expect("Job.html");
        // One job is picked, JobId 2 titled 制片人. The member row must then hold job_ids "2", that
        // title and the admin role.
        app.Send("on_change [{\"JobId\":2,\"JobName\":\"制片组\",\"JobTitle\":\"制片人\"}]").Pause().Send("tap 确定").Expect("js: selectJobs_callback");
        app.Pause().Send("tap 确定").Expect("alert: 提示 | 项目创建成功");
        var project = Server.State<project_info>("projects").Single(p => p.name == "新剧组");
        var member = Server.State<project_member>("members").Single(m => m.project_id == project.id);
        Assert.Equal(("2", "制片人", ProjectMemberRole.管理员), (member.job_ids, member.job_custom_titles, member.role));
        app.Send("确定").Pause().Send("show").Expect("新剧组");
    }

    [Fact]
    public async Task ApplyingSearchesAndSendsARequest()
    {
        var (_, project) = await Owner(13400000005, "剧组丙");
        await Server.Account(13400000006, "演员");
        using var app = AccountTests.LoggedIn(13400000006);
        app.Pause().Send("tap 项目管理").Expect("projectSwitch.html");
        app.Pause().Send("apply_project").Expect("addProject.html");
        app.Send("queryJoin_request ").Expect("alert: 提示 | 请输入要搜索的项目名称");
        // An empty search is refused with an alert. The named search must return the project, with
        // its id first in the result JSON.
        app.Send("确认").Send("queryJoin_request 剧组丙").Expect($"js: queryJoin_callback([{{\"id\":{project}");
        app.Send($"add_project {project}").Expect("alert: 提示 | 您的申请已提交");
        Assert.Single(Server.State<project_join_request>("joinrequests"), j => j.project_id == project && j.person_name == "演员");
        // Reopening apply_project lists the submitted request by project name.
        app.Pause().Send("确认").Pause().Send("apply_project").Expect("js: loaddata([{\"name\":\"剧组丙\"");
    }

    [Fact]
    public async Task ScanningAProjectQrOpensItsDetailsAndOtherCodesAreRefused()
    {
        var (_, project) = await Owner(13400000007, "剧组丁");
        // The project's QR image is found in media by the project's qrcode_img_id and written to a
        // temp file, so the scan reads the server's own code.
        var qr = Server.State<Media>("media").Single(m => m.Info.Id == Server.State<project_info>("projects").Single(p => p.id == project).qrcode_img_id);
        var image = Path.GetTempFileName();
        File.WriteAllBytes(image, qr.Bytes);
        // Three inputs are tried in turn: a QR code with foreign text, a text file with no code,
        // and the project's code.
        var foreign = Photo.Make();
        var notQr = Path.GetTempFileName();
        File.WriteAllText(notQr, "text");
        await Server.Account(13400000008, "灯光");
        using var app = AccountTests.LoggedIn(13400000008);
        app.Pause().Send("tap noicon").Expect("sheet:  | 扫描二维码 / 从相册中选取 / 取消");
        app.Send("扫描二维码").Expect("qr camera: image file path?");
        app.Send(foreign.Path).Expect("alert: 结果 | 外部二维码，请使用其他工具扫描");
        app.Send("确定").Send("tap noicon").Send("从相册中选取").Send(notQr).Expect("toast: 未发现可用的二维码");
        // Only the project's own code opens its details page with its id.
        app.Send("tap noicon").Send("从相册中选取").Send(image).Expect("projectDetails.html");
        app.Expect($"js: loaddata({{\"id\":{project}");
        // quit_project sent from the details page of a project the user is not in must leave one
        // join request on the server.
        app.Send($"quit_project {project}").Expect("项目申请成功，请耐心等待审核");
        Assert.Single(Server.State<project_join_request>("joinrequests"), j => j.project_id == project);
    }

    [Fact]
    public async Task DetailsShareAndShowTheProjectCode()
    {
        var (_, project) = await Owner(13400000009, "剧组戊");
        using var app = AccountTests.LoggedIn(13400000009);
        app.Pause().Send("tap 剧组戊").Expect("projectSwitch.html");
        app.Pause().Send($"detail_project {project}").Expect("projectDetails.html");
        // The share text must carry the admin's name 导演9 and the project name.
        app.Send($"wexin_share {project}").Expect("wechat share: 拍好戏，请入戏 | 导演9邀请您加入项目《剧组戊》");
        app.Pause().Send("tap 二维码").Expect("ProjectCode.html");
        var code = app.Expect("js: loaddata(");
        Assert.Contains($"\"id\":{project}", code);
        Assert.Contains("\"qrcode_img_id\":", code);
    }

    [Fact]
    public async Task ApprovingAJoinRequestFromTheFeedAddsTheMember()
    {
        var (_, project) = await Owner(13400000010, "剧组己");
        var applicant = await Server.Account(13400000011, "化妆");
        // The request is posted before the admin's app starts, so it reaches the feed as a
        // message.
        await Server.Post("project/create/joinrequest", new { projectId = project, userName = "化妆" }, applicant);
        using var app = AccountTests.LoggedIn(13400000010);
        app.Pause().Send("tap 动态").Expect("MessageList.html");
        app.Send("reload").Expect("\"title\":\"化妆申请加入项目\"");
        var message = Server.State<project_join_request>("joinrequests").Single(j => j.project_id == project);
        // on_check_join opens the job picker. An empty name and then a missing job are refused in
        // turn before the approval goes through.
        app.Send("on_check_join 1").Expect("Selectjob.html");
        app.Pause().Send("allow_changename ").Send("tap 确定").Expect("alert: 提示 | 请输入姓名");
        app.Send("确认").Send("allow_changename 小化").Send("tap 确定").Expect("alert: 提示 | 您没有选定组别或职位");
        app.Send("确认").Send("onJob_change [{\"JobId\":9,\"JobName\":\"服化道组\",\"JobTitle\":\"化妆师\"}]").Send("tap 确定");
        app.Expect("\"name\":\"小化\"");
        var member = Server.State<project_member>("members").Single(m => m.project_id == project && m.name == "小化");
        // Trim(',') strips leading and trailing commas before the ids and titles are compared.
        Assert.Equal(("9", "化妆师"), (member.job_ids.Trim(','), member.job_custom_titles.Trim(',')));
        Assert.True(message.is_agree);
    }

    /// <summary>Logged in, on the project's settings page, reached from the project switch.</summary>
    static PhoneApp OnSettings(long phone, string name, long project)
    {
        var app = AccountTests.LoggedIn(phone);
        app.Pause().Send($"tap {name}").Expect("projectSwitch.html");
        app.Pause().Send($"manage_project {project}").Expect("projectManage.html");
        return app;
    }

    [Fact]
    public async Task SettingsSaveTheDescriptionWithinThreeHundredCharacters()
    {
        var (_, project) = await Owner(13400000012, "剧组庚");
        using var app = OnSettings(13400000012, "剧组庚", project);
        // 301 characters, one over the limit, are typed and refused with a toast on 设置; a short
        // text then saves.
        app.Pause().Send("desc_change").Pause().Send("type " + new string('长', 301)).Send("show").Expect("top: ProjectDescPage");
        app.Send("tap 设置").Expect("toast: 简介内容不能超过300字");
        app.Send("type 古装戏").Send("tap 设置").Pause().Send("tap 完成").Expect("projectSwitch.html");
        Assert.Equal("古装戏", Server.State<project_info>("projects").Single(p => p.id == project).descscription);
    }

    [Fact]
    public async Task InvitingAMemberByPhone()
    {
        var (_, project) = await Owner(13400000013, "剧组辛");
        using var app = OnSettings(13400000013, "剧组辛", project);
        app.Pause().Send("add_member").Expect("addMember.html");
        // 完成 with no name is refused first.
        app.Pause().Send("tap 完成").Expect("alert: 提示 | 请输入姓名");
        app.Send("确认").Send("changename_member 场务").Send("changephone_member 13400000099")
            .Send("jobsCategory_member [{\"JobId\":10,\"JobName\":\"场务组\",\"JobTitle\":\"场务\"}]").Send("tap 完成").Expect("邀请成功");
        var member = Server.State<project_member>("members").Single(m => m.project_id == project && m.phone_num == 13400000099);
        // The invited member keeps the typed name and has user_id 0.
        Assert.Equal(("场务", 0L), (member.name, member.user_id));
    }

    [Fact]
    public async Task AnAdminEditsAMemberFromTheMemberList()
    {
        var (token, project) = await Owner(13400000014, "剧组壬");
        var memberId = await Server.Join(token, await Server.Account(13400000015, "道具"), project, "道具");
        using var app = OnSettings(13400000014, "剧组壬", project);
        app.Pause().Send("manage_member").Expect("ProjectMember.html");
        app.Expect("js: loaddata(");
        // memberAdmini names the member by project and phone and opens a sheet of actions.
        app.Pause().Send($"memberAdmini {{\"projectId\":{project},\"phoneNumber\":13400000015}}").Expect("sheet:  | 管理编辑 / 发通知 / 取消");
        app.Send("管理编辑").Expect("MemberEdit.html");
        app.Expect("js: loaddata(");
        // Name, admin role and hidden phone are changed together and saved with one 完成.
        app.Send("name_change 道具师").Send("isAdmin_change true").Send("hidephone_change true").Pause().Send("tap 完成");
        app.Expect("ProjectMember.html");
        var member = Server.State<project_member>("members").Single(m => m.id == memberId);
        Assert.Equal(("道具师", ProjectMemberRole.管理员, true), (member.name, member.role, member.hide_phone_num));
        // 发通知 from the same sheet opens compose, loaded with the member's id.
        app.Pause().Send($"memberAdmini {{\"projectId\":{project},\"phoneNumber\":13400000015}}").Send("发通知").Expect("SendNotice.html");
        app.Expect($"js: loaddata({{\"id\":{memberId},");
    }

    [Fact]
    public async Task TheMembersTabCallsAndShowsAPerson()
    {
        var (token, project) = await Owner(13400000016, "剧组癸");
        await Server.Join(token, await Server.Account(13400000017, "录音"), project, "录音");
        var userId = Server.State<User>("users").Single(u => u.Phone == 13400000017).Id;
        using var app = AccountTests.LoggedIn(13400000016);
        // The home page lists the project's members, so the recorder's name must appear.
        app.Expect("\"name\":\"录音\"");
        // From the list, call_user takes JSON; on the person page a bare user id is enough. Both
        // must dial the member's phone.
        app.Send($"call_user {{\"userId\":{userId},\"projectId\":{project},\"phoneNum\":13400000017}}").Expect("dial: 13400000017");
        app.Pause().Send($"person_info {userId}").Expect("PersonalInfo.html");
        app.Expect("js: loaddata({\"user\":{\"user_id\":" + userId);
        app.Send($"call_user {userId}").Expect("dial: 13400000017");
        app.Pause().Send("tap 编辑").Expect("MemberEdit.html");
    }

    [Fact]
    public async Task APersonOutsideTheCurrentProjectHasNoNumberToCall()
    {
        var (token, project) = await Owner(13400000018, "剧组子");
        await Server.Join(token, await Server.Account(13400000019, "场记"), project, "场记");
        // A second project is created. The test expects that calling a member of the first project
        // from there prints no error line within two seconds.
        await Server.Project(token, "剧组丑");
        var userId = Server.State<User>("users").Single(u => u.Phone == 13400000019).Id;
        using var app = OnSettings(13400000018, "剧组丑", project);
        app.Pause().Send("manage_member").Expect("\"name\":\"场记\"");
        app.Pause().Send($"person_info {userId}").Expect("js: loaddata({\"user\":{\"user_id\":" + userId);
        app.Send($"call_user {userId}");
        Assert.False(app.Sees("error:", 2));
    }
}
