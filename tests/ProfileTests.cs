/*
 * Tests the 我 tab. Each test registers an account, logs the app in, opens the tab and edits one
 * part of the profile, then reads the stored row back from the server tables by the user's id.
 * IdOf and IntroOf find rows by phone through the users table, so each test needs its own phone
 * number. OnMyTab returns only after the page's loaddata carries the user's id and name, so later
 * steps start on a loaded page.
 */
using com.dallato.app.Model.Po;
using Dallato.Server;
using Xunit;

namespace Dallato.Tests;

/// <summary>Jobs B: my profile, on the 我 tab.</summary>
public class ProfileTests
{
    static Server Server => Server.Shared;

    /// <summary>
    /// Single throws if no user, or more than one, has this phone.
    /// </summary>
    static long IdOf(long phone) => Server.State<User>("users").Single(u => u.Phone == phone).Id;

    static user_intro_info IntroOf(long phone) => Server.State<user_intro_info>("intros").Single(i => i.user_id == IdOf(phone));

    static async Task<PhoneApp> OnMyTab(long phone, string name)
    {
        await Server.Account(phone, name);
        var app = AccountTests.LoggedIn(phone);
        app.Pause().Send("tap 我").Expect("PersonnalEdit.html");
        app.Expect($"js: loaddata({{\"user_id\":{IdOf(phone)},\"name\":\"{name}\"");
        return app;
    }

    [Fact]
    public async Task NameSexAndAddressAreSaved()
    {
        using var app = await OnMyTab(13300000001, "张");
        app.Send("edit_name 张三").Expect("js: editName_callback");
        // edit_sex 1 opens a sheet with 男 ticked. Choosing 女 sends 2 to the page and stores
        // UserSex.女.
        app.Send("edit_sex 1").Expect("sheet:  | 男 √ / 女 　 / 取消");
        app.Send("女").Expect("js: editSex_callback(2)");
        app.Send("edit_address 北京市").Expect("js: editAdress_callback(\"北京市\")");
        var intro = IntroOf(13300000001);
        Assert.Equal(("张三", UserSex.女, "北京市"), (intro.name, intro.sex, intro.area_address));
    }

    [Fact]
    public async Task AvatarIsCroppedAndUploaded()
    {
        var photo = Photo.Make();
        using var app = await OnMyTab(13300000002, "李");
        app.Send("edit_icon").Expect("sheet:");
        // 拍照 waits for an image path. The generated png opens the crop page, and clipback sends
        // the cropped data URI back.
        app.Send("拍照").Expect("camera: image file path?");
        app.Send(photo.Path).Expect("PicPro.html");
        app.Pause().Send("clipback " + photo.DataUri);
        var line = app.Expect("js: editIcon_callback(");
        Assert.Contains(IntroOf(13300000002).icon_id.ToString(), line);
        // The stored icon id must appear in the callback and differ from the sample icon set at
        // registration.
        Assert.NotEqual(Backend.SampleIconId, IntroOf(13300000002).icon_id);
    }

    [Fact]
    public async Task IntroductionIsEditedOnItsOwnPage()
    {
        using var app = await OnMyTab(13300000003, "王");
        app.Send("editIntro");
        app.Pause().Send("type 我是摄影师").Send("tap 完成").Expect("js: editIntro_callback(\"我是摄影师\")");
        Assert.Equal("我是摄影师", IntroOf(13300000003).introduction);
    }

    [Fact]
    public async Task EducationIsAddedCheckedAndDeleted()
    {
        using var app = await OnMyTab(13300000004, "赵");
        app.Send("my_useredu").Expect("education.html");
        app.Pause().Send("add_useredu").Expect("addeducation.html");
        // Saving with only the school filled in is refused.
        app.Send("change_edu_school 北京电影学院").Send("tap 保存").Expect("alert: 提示 | 您的经历没有填写完整");
        // change_edu_education 0 opens a sheet of levels; choosing 本科 is stored as education 3.
        app.Send("确定").Send("change_edu_major 摄影").Send("change_edu_education 0").Expect("sheet:");
        app.Send("本科").Expect("js: education_callback");
        // The range 2010.09-2014.06 yields a startTime in 2010.
        app.Send("change_edu_time 2010.09-2014.06").Pause().Send("tap 保存").Expect("alert: 提示 | 保存成功");
        app.Send("确定").Expect("js: loaddata([{");
        var edu = Server.State<user_edu>("edus").Single(e => e.user_id == IdOf(13300000004));
        Assert.Equal(("北京电影学院", "摄影", (byte)3, 2010), (edu.school, edu.major, edu.education, edu.startTime.Year));
        app.Pause().Send($"edit_useredu {edu.id}").Expect("js: loaddata({\"id\":" + edu.id);
        app.Send($"delete_useredu {edu.id}").Expect("alert: 提示 | 确定删除当前教育经历？");
        app.Send("确定").Expect("删除成功");
        // Status is read from the object fetched before the delete, and the test expects it to be
        // 0 afterward.
        Assert.Equal(0, edu.status);
    }

    [Fact]
    public async Task EducationStopsAtTwenty()
    {
        await Server.Account(13300000005, "钱");
        // A fresh login token is used for the 20 direct API inserts, each with education 3.
        var token = (string)(await Server.Post("user/login", new { PhoneNum = 13300000005, PasswordMd5 = Backend.Md5("secret") }))["data"]["Token"];
        // Twenty entries fill the limit, so add_useredu in the app must be refused with an alert.
        for (var i = 0; i < 20; i++)
            await Server.Post("user/crate_edu", new { school = "学校" + i, major = "专业", education = 3 }, token);
        using var app = AccountTests.LoggedIn(13300000005);
        app.Pause().Send("tap 我").Expect("PersonnalEdit.html");
        app.Send("my_useredu").Expect("education.html");
        app.Expect("js: loaddata([{");
        app.Send("add_useredu").Expect("alert: 提示 | 教育经历最多只能添加20条");
    }

    [Fact]
    public async Task WorkHistoryIsAdded()
    {
        using var app = await OnMyTab(13300000006, "孙");
        app.Send("my_userjobs").Expect("experience.html");
        app.Pause().Send("add_userjobs").Expect("addHistory.html");
        app.Send("change_jobs_name 长城").Send("change_jobs_position 摄影指导").Send("change_jobs_introduction 拍摄")
            .Send("change_jobs_time 2015.01-2016.12").Send("tap 保存").Expect("alert: 提示 | 保存成功");
        var job = Server.State<user_jobs>("jobs").Single(j => j.user_id == IdOf(13300000006));
        // Year 2016 comes from the end of the typed range 2015.01-2016.12.
        Assert.Equal(("长城", "摄影指导", 2016), (job.project_name, job.project_position, job.endTime.Year));
    }
}
