/*
 * Tests notices end to end. Crew builds an admin and one member in a shared project through the
 * server API. Notices are sent either straight through the API or through the compose page, and
 * the member's or sender's app is driven through the feed, detail, comment, revoke and push flows.
 * Results are checked twice: on the app's output lines, and on the server's in-memory tables read
 * through Server.State. Each test uses its own pair of phone numbers so that tests on the one
 * shared server do not find each other's rows.
 */
using com.dallato.app.Model.Po;
using Dallato.Server;
using Xunit;

namespace Dallato.Tests;

/// <summary>Jobs D, E and F: notices, comments, the feed, sync and push.</summary>
public class NoticeTests
{
    static Server Server => Server.Shared;

    /// <summary>An admin and a member of one project; returns their tokens, the project and the member's user id.</summary>
    static async Task<(string Admin, string Member, long Project, long MemberId)> Crew(long adminPhone, long memberPhone)
    {
        // Account registers a user and completes the profile. Join then makes the member apply and
        // the admin accept, so the member belongs to the project before any notice is sent.
        var admin = await Server.Account(adminPhone, "导演");
        var member = await Server.Account(memberPhone, "演员");
        // The project name takes the last three digits of the admin's phone; for example
        // 13500000001 % 1000 is 1, giving 剧组1, so each test gets a distinct name.
        var project = await Server.Project(admin, "剧组" + adminPhone % 1000);
        await Server.Join(admin, member, project, "演员");
        // The member's user id comes from the server's users table, matched by phone; Single
        // throws if that phone was registered more than once.
        return (admin, member, project, Server.State<User>("users").Single(u => u.Phone == memberPhone).Id);
    }

    /// <summary>
    /// Posts one notice, sent at once, to a single recipient and returns the notice id from data.
    /// confirm becomes manual_confirmation; TheFeedPages turns it off for its 21 notices.
    /// </summary>
    static async Task<long> Notice(string token, long project, long userId, long phone, string content, bool confirm = true) =>
        (long)(await Server.Post("notice/sendnotice", new
        {
            projectId = project, isSendNow = true, content, manual_confirmation = confirm, noticeTypes = new[] { "入戏" },
            users = new[] { new { userId, phoneNumber = phone, userName = "演员" } }
        }, token))["data"];

    static PhoneApp OnFeed(long phone, string dataDir = null)
    {
        // Without a data dir, a fresh app logs in. With one, the app restarts on an existing login
        // and is expected to land on ProjectMember.html.
        var app = dataDir == null ? AccountTests.LoggedIn(phone) : new PhoneApp(dataDir);
        if (dataDir != null)
            app.Expect("ProjectMember.html");
        // Pause lets the previous page finish moving before the tab is tapped.
        app.Pause().Send("tap 动态").Expect("MessageList.html");
        return app;
    }

    /// <summary>Logged in, on the compose page the menu's 发通知 opens.</summary>
    static PhoneApp Compose(long phone)
    {
        var app = AccountTests.LoggedIn(phone);
        app.Pause().Send("tap 主菜单按钮").Pause().Send("tap 发通知").Expect("SendNotice.html");
        return app;
    }

    /// <summary>On the compose page: picks the member as the one recipient and sends the content.</summary>
    static void SendTo(PhoneApp app, long memberId, long phone, string content)
    {
        app.Pause().Send("select_user").Expect("ProjectMember.html");
        // count_change answers for the member picker with one selected user as JSON; the confirm
        // button is then tapped by its label 确认(1).
        app.Pause().Send($"count_change [{{\"userId\":{memberId},\"phoneNumber\":{phone},\"userName\":\"演员\"}}]").Send("tap 确认(1)");
        // The content is set before 发送. Only the success alert is checked here, so callers check
        // the server side themselves.
        app.Pause().Send($"content_change {content}").Send("tap 发送").Expect("alert: 提示 | 发送成功");
    }

    [Fact]
    public async Task SendingANoticeChecksRecipientsAndContent()
    {
        var crew = await Crew(13500000001, 13500000002);
        var photo = Photo.Make();
        using var app = Compose(13500000001);
        // The checks are hit one at a time, each alert closed with 确定: no recipient, then an empty
        // selection in the picker, then no content or attachment.
        app.Pause().Send("tap 发送").Expect("alert: 提示 | 请选择接收人");
        app.Send("确定").Send("select_user").Expect("ProjectMember.html");
        app.Expect("js: selectuser_callback(");
        app.Pause().Send("tap 确认").Expect("alert: 提示 | 请选择通知人员");
        app.Send("确定").Send($"count_change [{{\"userId\":{crew.MemberId},\"phoneNumber\":13500000002,\"userName\":\"演员\"}}]").Send("tap 确认(1)");
        app.Expect("js: selectuser_callback([{\"phoneNumber\":13500000002");
        app.Pause().Send("tap 发送").Expect("alert: 提示 | 请填写通知内容或添加附件");
        app.Send("确定").Send("content_change 明早八点开机").Send("sendTime_notice");
        // The typed send time 2030-01-01 08:00 is later checked on the server as a send_time in
        // year 2030.
        app.Pause().Send("type 2030-01-01 08:00").Send("tap 确定").Expect("js: editSendTime_callback");
        app.Send("enclosure_notice").Expect("sheet:  | 拍照 / 选取现有的 / 取消");
        // 选取现有的 waits for a file path; the generated QR png answers it.
        app.Send("选取现有的").Send(photo.Path).Expect("js: enclosure_callback");
        app.Pause().Send("tap 发送").Expect("alert: 提示 | 发送成功");
        var notice = Server.State<notice_info>("notices").Single(n => n.project_id == crew.Project);
        // Content, scheduled year, status 1 and a non-empty attachment are compared in one tuple.
        Assert.Equal(("明早八点开机", 2030, (byte)1, true), (notice.notice_content, notice.send_time.Year, notice.status, notice.attachment.Length > 0));
        // Exactly one sync_log row must link this notice to the member.
        Assert.Single(Server.State<sync_log>("synclogs"), l => l.receiver_user_id == crew.MemberId && l.main_object_id == notice.id);
    }

    [Fact]
    public async Task NineImagesAtMost()
    {
        await Crew(13500000003, 13500000004);
        var photo = Photo.Make();
        using var app = Compose(13500000003);
        // Nine images are added, each waiting for its callback before the next. The tenth
        // enclosure_notice then gets the limit alert.
        for (var i = 0; i < 9; i++)
            app.Send("enclosure_notice").Send("选取现有的").Send(photo.Path).Expect("js: enclosure_callback");
        app.Send("enclosure_notice").Expect("alert: 提示 | 图片最多能上传9张");
    }

    [Fact]
    public async Task ANewNoticeIsCountedReadAndConfirmed()
    {
        var crew = await Crew(13500000005, 13500000006);
        var noticeId = await Notice(crew.Admin, crew.Project, crew.MemberId, 13500000006, "今晚夜戏");
        using var app = OnFeed(13500000006);
        // reload makes the feed fetch again. MessageId pulls the message id out of the JSON line
        // holding the title 今晚夜戏, for use in the later commands.
        var id = PhoneApp.MessageId(app.Send("reload").Expect("\"title\":\"今晚夜戏\""), "今晚夜戏");
        app.Send("show").Expect("动态");
        app.Expect("  3");
        app.Pause().Send("on_newmessage").Expect("MessageNew.html");
        app.Expect($"js: loaddata([{{\"id\":{id},");
        app.Pause().Send($"notice_detail {id}").Expect("NoticeViewRecord.html");
        app.Expect($"js: loaddata({{\"msg\":{{\"id\":{id},");
        // 确定 on the detail page confirms the notice. The server's notice_user row must then be
        // confirmed, and the app reports a new-message count of 0.
        app.Pause().Send("tap 确定");
        app.Expect($"js: update_message({{\"id\":{id},");
        var nu = Server.State<notice_user>("noticeusers").Single(u => u.notice_id == noticeId);
        Assert.True(nu.confirmed);
        app.Expect("js: load_newmessage({\"newMessageCount\":0");
    }

    [Fact]
    public async Task TheSenderSeesTheConfirmationAndTheComment()
    {
        var crew = await Crew(13500000007, 13500000008);
        string senderData;
        // The sender sends from its own app and closes it. Its data dir is kept so the same login
        // can be reopened later.
        using (var sender = Compose(13500000007))
        {
            senderData = sender.DataDir;
            SendTo(sender, crew.MemberId, 13500000008, "明天转场");
        }
        using (var member = OnFeed(13500000008))
        {
            var id = PhoneApp.MessageId(member.Send("reload").Expect("\"title\":\"明天转场\""), "明天转场");
            // manual_confirm confirms straight from the feed, so the detail page no longer offers
            // 确定 and the app prints that there is nothing to tap.
            member.Send($"manual_confirm {id}").Expect($"js: update_message({{\"id\":{id},");
            member.Pause().Send("on_newmessage").Pause().Send($"notice_detail {id}").Expect("NoticeViewRecord.html");
            member.Pause().Send("tap 确定").Expect("nothing to tap: 确定");
            // The comment's outer_id is the notice id read from the server table, with to_userid
            // 0.
            member.Send("message_comment {\"outer_id\":" + Server.State<notice_info>("notices").Single(n => n.project_id == crew.Project).id + ",\"content\":\"收到\",\"to_userid\":0}");
            member.Expect("js: messagecomment_callback({\"id\":");
        }
        // Reopening the sender's data dir skips login. The reload must bring the confirmed count,
        // the confirmation message and the member's comment.
        using var again = OnFeed(13500000007, senderData);
        again.Send("reload");
        // The confirmed count sits inside an escaped JSON string within update_message, hence the
        // backslashes in the expected text.
        Assert.Contains("\\\"confirmed_count\\\":1", again.Expect("js: update_message({\"id\":1,"));
        var feed = again.Expect("\"title\":\"收到\"");
        Assert.Contains("\"title\":\"演员确认了通知\"", feed);
        var comment = Server.State<comment>("comments").Single(c => c.content == "收到");
        again.Send($"reply_comment {{\"commentId\":{comment.id},\"content\":\"好的\"}}").Expect("js: replyComment_callback({\"id\":");
        Assert.Equal(crew.MemberId, Server.State<comment>("comments").Single(c => c.content == "好的").from_userId);
    }

    [Fact]
    public async Task ACommentInAnotherProjectThanTheCurrentIsKept()
    {
        // The admin then creates a second project, and the test expects the feed for that newer
        // project to be empty.
        var crew = await Crew(13500000017, 13500000018);
        await Server.Project(crew.Admin, "另一剧组");
        var noticeId = await Notice(crew.Admin, crew.Project, crew.MemberId, 13500000018, "分场");
        using var app = OnFeed(13500000017);
        app.Expect("js: loaddata([]");
        // The member comments through the API while the admin's app is open. A reload still shows
        // nothing until the app switches to the project the notice belongs to.
        await Server.Post("comment/create", new { outer_id = noticeId, content = "收到", from_userId = crew.MemberId, to_userid = 0 }, crew.Member);
        app.Send("reload").Expect("js: loaddata([]");
        app.Pause().Send("tap 另一剧组").Expect("projectSwitch.html");
        app.Pause().Send($"change_project {crew.Project}").Expect("\"title\":\"收到\"");
    }

    [Fact]
    public async Task RevokingMyNoticeDeletesItsMessage()
    {
        var crew = await Crew(13500000009, 13500000010);
        using var app = Compose(13500000009);
        SendTo(app, crew.MemberId, 13500000010, "取消拍摄");
        // 确定 closes the send-success alert before the tab change.
        app.Send("确定").Pause().Send("tap 动态").Expect("MessageList.html");
        var id = PhoneApp.MessageId(app.Expect("\"title\":\"取消拍摄\""), "取消拍摄");
        app.Send($"delete_notice {id}").Expect("alert: 提示 | 你确定撤销这条通知吗？");
        app.Send("确定").Expect("alert: 提示 | 已成功撤销消息");
        app.Send("确定").Expect($"js: delete_message({id})");
        // After revoking, the app calls delete_message with the message id, and the notice's
        // status on the server must be 3.
        Assert.Equal(3, Server.State<notice_info>("notices").Single(n => n.project_id == crew.Project).status);
    }

    [Fact]
    public async Task AttachmentsAreShown()
    {
        var crew = await Crew(13500000011, 13500000012);
        // Sent through the API with the sample icon id as its only attachment, and with no
        // manual_confirmation field.
        var noticeId = (long)(await Server.Post("notice/sendnotice", new
        {
            projectId = crew.Project, isSendNow = true, content = "看图", attachments = new[] { Backend.SampleIconId },
            users = new[] { new { userId = crew.MemberId, phoneNumber = 13500000012, userName = "演员" } }
        }, crew.Admin))["data"];
        using var app = OnFeed(13500000012);
        var id = PhoneApp.MessageId(app.Send("reload").Expect("\"title\":\"看图\""), "看图");
        // image_show passes the message and image ids as JSON. The viewer page must be loaded with
        // that same id as both imgs and cid.
        app.Pause().Send($"image_show {{\"messageId\":{id},\"imgId\":{Backend.SampleIconId}}}").Expect("imgShow.html");
        app.Expect($"js: loaddata({{\"imgs\":\"{Backend.SampleIconId}\",\"cid\":{Backend.SampleIconId}}})");
        // close_pic must leave HomePage on top.
        app.Pause().Send("close_pic").Send("show").Expect("top: HomePage");
    }

    [Fact]
    public async Task TheFeedPagesAndAnUnknownSyncChangesNothing()
    {
        var crew = await Crew(13500000013, 13500000014);
        // 21 notices without confirmation, more than the first page shows: the first load has 通知20
        // but not 通知0, and more brings 通知0.
        for (var i = 0; i < 21; i++)
            await Notice(crew.Admin, crew.Project, crew.MemberId, 13500000014, "通知" + i, false);
        ((List<sync_log>)Backend.State("synclogs")).Add(new sync_log
        {
            id = 9_000_000, receiver_user_id = crew.MemberId, main_category = SyncLogMainCategoryType.评论,
            sub_category = SyncLogSubCategoryType.评论完成_通知组讯创建人, main_object_id = 1, create_time = DateTime.Now
        });
        // The hand-made sync_log is added straight to the server's list before the app starts. It
        // uses an id far from the others and points at object 1 under a comment category.
        using var app = OnFeed(13500000014);
        app.Send("reload");
        var first = app.Expect("js: loaddata([{");
        Assert.Contains("\"title\":\"通知20\"", first);
        Assert.DoesNotContain("\"title\":\"通知0\"", first);
        var more = app.Send("more").Expect("js: loaddata([{");
        Assert.Contains("\"title\":\"通知0\"", more);
        // The second page's loaddata line must end with a true argument.
        Assert.EndsWith(", true)", more);
        // A reload after paging must produce resetload.
        app.Send("reload").Expect("js: resetload");
        app.Send($"view_message {PhoneApp.MessageId(first, "通知20")}").Expect("js: load_newmessage({\"newMessageCount\":22");
    }

    [Fact]
    public async Task APushOpensItsNotice()
    {
        var crew = await Crew(13500000015, 13500000016);
        var noticeId = await Notice(crew.Admin, crew.Project, crew.MemberId, 13500000016, "紧急通知");
        // A push carries the sync log id, not the notice id, so the one sync_log row pointing at
        // the notice is looked up on the server.
        var syncId = Server.State<sync_log>("synclogs").Single(l => l.main_object_id == noticeId).id;
        using var app = OnFeed(13500000016);
        app.Send("reload").Expect("\"title\":\"紧急通知\"");
        app.Pause().Send($"push {{\"sync_id\":{syncId}}}").Expect("NoticeViewRecord.html");
        app.Expect("\"title\":\"紧急通知\"");
    }
}
