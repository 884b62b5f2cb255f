// Replacement of the app's backend (shared/API.md): users, projects, notices, comments, media,
// sync logs and push tokens, kept in memory for the life of the process, and the app's HTML
// pages under /html/. There is no SMS: each check code is printed as "checkcode <phone> <code>".
using System.Security.Cryptography;
using System.Text;
using com.dallato.app.Model;
using com.dallato.app.Model.Po;
using com.dallato.app.Model.Project;
using com.dallato.app.Model.Tele;
using com.dallato.app.Model.XgPush;
using com.dallato.Model.Notice;
using com.dallato.Model.User;
using Microsoft.Extensions.FileProviders;
using Newtonsoft.Json;
using QRCoder;

namespace Dallato.Server;

public class User
{
    public long Id;
    public long Phone;
    public string PasswordMd5;
    public string UnionId;
    public string XgToken;
}

public class Media
{
    public media_file_info Info;
    public byte[] Bytes;
}

public static class Backend
{
    public const long SampleIconId = 1000000001295;
    public const string QrPrefix = "http://m.dallato.example/project/qr/";
    static readonly string[] Positions = { "导演组", "制片组", "编剧组", "演员组", "摄影组", "灯光组", "美术组", "录音组", "服化道组", "场务组" };

    static readonly object Lock = new();
    static long lastId = 1000;
    static readonly List<User> Users = new();
    static readonly Dictionary<string, long> Tokens = new();
    static readonly Dictionary<long, string> CheckCodes = new();
    static readonly List<user_intro_info> Intros = new();
    static readonly List<user_edu> Edus = new();
    static readonly List<user_jobs> Jobs = new();
    static readonly List<project_info> Projects = new();
    static readonly List<project_member> Members = new();
    static readonly List<project_join_request> JoinRequests = new();
    static readonly List<notice_info> Notices = new();
    static readonly List<notice_user> NoticeUsers = new();
    static readonly List<comment> Comments = new();
    static readonly List<ConfCall> ConfCalls = new();
    static readonly Dictionary<long, Media> Medias = new();
    static readonly List<sync_log> SyncLogs = new();

    /// <summary>The server's state, for the tests that check it.</summary>
    public static IEnumerable<object> State(string table) => table switch
    {
        "users" => Users, "intros" => Intros, "edus" => Edus, "jobs" => Jobs, "projects" => Projects,
        "members" => Members, "joinrequests" => JoinRequests, "notices" => Notices, "noticeusers" => NoticeUsers,
        "comments" => Comments, "confcalls" => ConfCalls, "synclogs" => SyncLogs, _ => Medias.Values
    };

    static long NextId() => Interlocked.Increment(ref lastId);

    public static string Md5(string text) =>
        Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        lock (Lock)
        {
            if (!Medias.ContainsKey(SampleIconId))
                AddMedia(SampleIconId, Qr("dallato"), "icon.png", 0);
        }
        var html = FindHtmlRoot();
        if (html != null)
            app.UseFileServer(new FileServerOptions { FileProvider = new PhysicalFileProvider(html), RequestPath = "/html" });
        MapUsers(app);
        MapProjects(app);
        MapNotices(app);
        MapMedia(app);
        return app;
    }

    static string FindHtmlRoot()
    {
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                var path = Path.Combine(dir.FullName, "001_comdallatoapp", "html");
                if (Directory.Exists(path))
                    return path;
            }
        return null;
    }

    #region plumbing
    static IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8);

    static IResult Ok(object data) => Json(new { statusCode = StatusCode.CODE_成功, statusMessage = "成功", data });

    static IResult Err(StatusCode code, string message, object data = null) => Json(new { statusCode = code, statusMessage = message, data });

    static async Task<T> Body<T>(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body, Encoding.UTF8);
        var text = await reader.ReadToEndAsync();
        // Read leniently: a value the client leaves null or empty keeps the member's default.
        return string.IsNullOrWhiteSpace(text) ? default : JsonConvert.DeserializeObject<T>(text,
            new JsonSerializerSettings { Error = (sender, e) => e.ErrorContext.Handled = true });
    }

    /// <summary>The user whose token the request carries, or null.</summary>
    static User Caller(HttpRequest request)
    {
        var token = request.Headers[AccessTokenData.Key_Header_Token].ToString();
        return Tokens.TryGetValue(token, out var id) ? Users.FirstOrDefault(u => u.Id == id) : null;
    }

    static void Log(long receiver, SyncLogMainCategoryType main, SyncLogSubCategoryType sub, long mainId, long subId = 0)
    {
        SyncLogs.Add(new sync_log
        {
            id = NextId(), receiver_user_id = receiver, main_category = main, sub_category = sub,
            main_object_id = mainId, sub_object_id = subId, create_time = DateTime.Now, status = SyncLogStatusType.未接收
        });
    }

    static byte[] Qr(string text)
    {
        using var data = new QRCodeGenerator().CreateQrCode(text, QRCodeGenerator.ECCLevel.Q);
        return new PngByteQRCode(data).GetGraphic(10);
    }

    static media_file_info AddMedia(long id, byte[] bytes, string filename, int expireDays)
    {
        var info = new media_file_info
        {
            Id = id, Size = bytes.Length, Filename = filename, Ext = Path.GetExtension(filename), UpdateTime = DateTime.Now,
            ExpiredTime = expireDays == 0 ? DateTime.MaxValue : DateTime.Now.AddDays(expireDays)
        };
        Medias[id] = new Media { Info = info, Bytes = bytes };
        return info;
    }

    static media_file_info WithUrl(HttpRequest request, media_file_info info)
    {
        info.Url = $"{request.Scheme}://{request.Host}/media/{info.Id}/file{info.Ext}";
        return info;
    }

    static AccessTokenData NewToken(User user)
    {
        var token = Guid.NewGuid().ToString("N");
        Tokens[token] = user.Id;
        return new AccessTokenData { Token = token, UserId = user.Id, PhoneNum = user.Phone, CreateTime = DateTime.Now, ExpiredTime = DateTime.Now.AddYears(10) };
    }

    static project_member Membership(long projectId, long userId) =>
        Members.FirstOrDefault(m => m.project_id == projectId && m.user_id == userId && m.status == ProjectMemberStatus.激活);

    static bool IsAdmin(project_info project, User user) =>
        user != null && (project.owner_id == user.Id || Membership(project.id, user.Id)?.role == ProjectMemberRole.管理员);

    static IEnumerable<long> ActiveMemberUsers(long projectId) =>
        Members.Where(m => m.project_id == projectId && m.status == ProjectMemberStatus.激活 && m.user_id > 0).Select(m => m.user_id).Distinct();

    static IEnumerable<long> Admins(project_info project) =>
        ActiveMemberUsers(project.id).Where(id => IsAdmin(project, Users.First(u => u.Id == id))).Append(project.owner_id).Distinct();
    #endregion

    static void MapUsers(WebApplication app)
    {
        app.MapPost("/api/user/login", async (HttpRequest request) =>
        {
            var model = await Body<LoginModel>(request);
            lock (Lock)
            {
                User user;
                if (model.PhoneNum > 0)
                {
                    user = Users.FirstOrDefault(u => u.Phone == model.PhoneNum);
                    if (user == null)
                        return Err(StatusCode.Account_用户名不存在, "用户名不存在");
                    if (!string.Equals(user.PasswordMd5, model.PasswordMd5, StringComparison.OrdinalIgnoreCase))
                        return Err(StatusCode.Account_用户名或者密码不正确, "用户名或密码不正确");
                    if (!string.IsNullOrEmpty(model.UnionId))
                        user.UnionId = model.UnionId;
                }
                else
                {
                    user = string.IsNullOrEmpty(model.UnionId) ? null : Users.FirstOrDefault(u => u.UnionId == model.UnionId);
                    if (user == null)
                        return Err(StatusCode.Account_UnionId不存在, "微信没有绑定手机号");
                }
                return Ok(NewToken(user));
            }
        });
        app.MapGet("/api/user/checkcode/{phone}", (long phone) =>
        {
            var code = Random.Shared.Next(100000, 1000000).ToString();
            lock (Lock)
                CheckCodes[phone] = code;
            Console.WriteLine($"checkcode {phone} {code}");
            return Ok(true);
        });
        app.MapPost("/api/user/registe", async (HttpRequest request) =>
        {
            var model = await Body<RegisteModel>(request);
            lock (Lock)
            {
                if (!CheckCodes.TryGetValue(model.phone_num, out var code) || code != model.checkCode)
                    return Err(StatusCode.Account_验证码不正确, "验证码不正确");
                if (Users.Any(u => u.Phone == model.phone_num))
                    return Err(StatusCode.Account_手机号已存在, "手机号已存在");
                if (model.phone_num <= 0 || string.IsNullOrEmpty(model.password))
                    return Err(StatusCode.Account_注册失败, "注册失败");
                CheckCodes.Remove(model.phone_num);
                var user = new User { Id = NextId(), Phone = model.phone_num, PasswordMd5 = Md5(model.password), UnionId = model.union_id };
                Users.Add(user);
                Intros.Add(new user_intro_info { user_id = user.Id, update_time = DateTime.Now });
                foreach (var member in Members.Where(m => m.phone_num == user.Phone && m.user_id == 0))
                    member.user_id = user.Id;
                return Ok(NewToken(user));
            }
        });
        app.MapGet("/api/user/intro/updatepassword/{phone}/{password}/{checkCode}", (long phone, string password, string checkCode) =>
        {
            password = Uri.UnescapeDataString(password);
            lock (Lock)
            {
                if (!CheckCodes.TryGetValue(phone, out var code) || code != checkCode)
                    return Err(StatusCode.Account_验证码不正确, "验证码不正确", false);
                var user = Users.FirstOrDefault(u => u.Phone == phone);
                if (user == null)
                    return Err(StatusCode.Account_用户名不存在, "用户名不存在", false);
                if (string.IsNullOrEmpty(password))
                    return Err(StatusCode.Account_密码重置失败, "密码重置失败", false);
                CheckCodes.Remove(phone);
                user.PasswordMd5 = Md5(password);
                return Ok(true);
            }
        });
        app.MapGet("/api/user/{userId:long}/intro", (long userId) =>
        {
            lock (Lock)
            {
                var intro = Intros.FirstOrDefault(i => i.user_id == userId);
                if (intro == null)
                    return Err(StatusCode.UserService_用户不存在, "用户不存在");
                intro.user_edu = Edus.Where(e => e.user_id == userId && e.status == 1).ToList();
                intro.user_jobs = Jobs.Where(j => j.user_id == userId && j.status == 1).ToList();
                return Ok(intro);
            }
        });
        app.MapGet("/api/user/{userId:long}/name", (long userId) =>
        {
            lock (Lock)
            {
                var intro = Intros.FirstOrDefault(i => i.user_id == userId);
                return intro == null ? Err(StatusCode.UserService_用户不存在, "用户不存在") : Ok(intro.name);
            }
        });
        app.MapPost("/api/user/intro/update", async (HttpRequest request) =>
        {
            var model = await Body<Newtonsoft.Json.Linq.JObject>(request);
            lock (Lock)
            {
                var caller = Caller(request);
                var intro = caller == null ? null : Intros.FirstOrDefault(i => i.user_id == caller.Id);
                if (intro == null)
                    return Err(StatusCode.UserService_更新用户信息失败, "更新用户信息失败", false);
                model.Remove("user_edu");
                model.Remove("user_jobs");
                model["user_id"] = caller.Id;
                JsonConvert.PopulateObject(model.ToString(), intro);
                intro.update_time = DateTime.Now;
                return Ok(true);
            }
        });
        MapHistory(app, "edu", "crate_edu", Edus, e => e.id, (e, id) => e.id = id, e => e.user_id, (e, u) => e.user_id = u,
            (e, s) => e.status = s, e => e.create_time = DateTime.Now,
            StatusCode.UserService_新增教育经历失败, StatusCode.UserService_修改教育经历失败, StatusCode.UserService_删除教育经历失败);
        MapHistory(app, "jobs", "create_jobs", Jobs, j => j.id, (j, id) => j.id = id, j => j.user_id, (j, u) => j.user_id = u,
            (j, s) => j.status = s, j => j.create_time = DateTime.Now,
            StatusCode.UserService_新增项目经历失败, StatusCode.UserService_修改项目经历失败, StatusCode.UserService_删除项目经历失败);
        app.MapPost("/api/xgtoken/bind", async (HttpRequest request) =>
        {
            var model = await Body<RegisterTokenModel>(request);
            lock (Lock)
            {
                var caller = Caller(request);
                if (caller == null)
                    return Err(StatusCode.Sync_绑定信鸽推送Token失败, "绑定推送失败", false);
                caller.XgToken = model.Token;
                return Ok(true);
            }
        });
        app.MapGet("/api/xgtoken/logoff", (HttpRequest request) =>
        {
            lock (Lock)
            {
                var caller = Caller(request);
                if (caller != null)
                    caller.XgToken = null;
                return Ok(caller != null);
            }
        });
    }

    /// <summary>Education (user_edu) and work history (user_jobs) share their rules.</summary>
    static void MapHistory<T>(WebApplication app, string name, string create, List<T> table, Func<T, long> id, Action<T, long> setId,
        Func<T, long> owner, Action<T, long> setOwner, Action<T, byte> setStatus, Action<T> stamp,
        StatusCode createError, StatusCode updateError, StatusCode deleteError)
    {
        app.MapPost($"/api/user/{create}", async (HttpRequest request) =>
        {
            var item = await Body<T>(request);
            lock (Lock)
            {
                var caller = Caller(request);
                if (caller == null || item == null)
                    return Err(createError, "新增失败", 0);
                setId(item, NextId());
                setOwner(item, caller.Id);
                setStatus(item, 1);
                stamp(item);
                table.Add(item);
                return Ok(id(item));
            }
        });
        app.MapPost($"/api/user/update/user_{name}", async (HttpRequest request) =>
        {
            var item = await Body<T>(request);
            lock (Lock)
            {
                var caller = Caller(request);
                var index = table.FindIndex(t => id(t) == id(item) && owner(t) == caller?.Id);
                if (index < 0)
                    return Err(updateError, "修改失败", false);
                setOwner(item, caller.Id);
                setStatus(item, 1);
                table[index] = item;
                return Ok(true);
            }
        });
        app.MapGet($"/api/user/{name}/{{itemId:long}}/delete", (HttpRequest request, long itemId) =>
        {
            lock (Lock)
            {
                var caller = Caller(request);
                var item = table.FirstOrDefault(t => id(t) == itemId && owner(t) == caller?.Id);
                if (item == null)
                    return Err(deleteError, "删除失败", 0);
                setStatus(item, 0);
                return Ok(caller.Id);
            }
        });
    }

    static void MapProjects(WebApplication app)
    {
        app.MapGet("/api/project", (HttpRequest request) =>
        {
            lock (Lock)
            {
                var caller = Caller(request);
                return Ok(Projects.Where(p => p.status == ProjectStatus.激活 && caller != null
                    && (p.owner_id == caller.Id || Membership(p.id, caller.Id) != null)).ToList());
            }
        });
        app.MapGet("/api/project/{id:long}", (long id) =>
        {
            lock (Lock)
            {
                var project = Projects.FirstOrDefault(p => p.id == id);
                return project == null ? Err(StatusCode.Project_项目不存在, "项目不存在") : Ok(project);
            }
        });
        app.MapPost("/api/project/update", async (HttpRequest request) =>
        {
            var model = await Body<project_info>(request);
            lock (Lock)
            {
                var caller = Caller(request);
                var project = Projects.FirstOrDefault(p => p.id == model.id);
                if (project == null)
                    return Err(StatusCode.Project_项目不存在, "项目不存在", false);
                if (!IsAdmin(project, caller))
                    return Err(StatusCode.Project_更新项目信息失败, "只有管理员可以修改项目", false);
                project.name = model.name;
                project.descscription = model.descscription;
                project.icon_id = model.icon_id;
                project.img_ids = model.img_ids;
                project.update_time = DateTime.Now;
                foreach (var user in ActiveMemberUsers(project.id).Where(u => u != caller.Id))
                    Log(user, SyncLogMainCategoryType.项目, SyncLogSubCategoryType.项目修改, project.id);
                return Ok(true);
            }
        });
        app.MapGet("/api/project/{pid:long}/member/{mid:long}", (long pid, long mid) =>
        {
            lock (Lock)
            {
                var member = Members.FirstOrDefault(m => m.project_id == pid && m.id == mid);
                return member == null ? Err(StatusCode.Project_获取项目成员信息失败, "成员不存在") : Ok(member);
            }
        });
        app.MapGet("/api/project/{pid:long}/members", (long pid) =>
        {
            lock (Lock)
                return Ok(Members.Where(m => m.project_id == pid && m.status == ProjectMemberStatus.激活).ToList());
        });
        app.MapGet("/api/project/{pid:long}/joinrequest/{id:long}", (HttpRequest request, long pid, long id) =>
        {
            lock (Lock)
            {
                var caller = Caller(request);
                var project = Projects.FirstOrDefault(p => p.id == pid);
                var jr = JoinRequests.FirstOrDefault(j => j.project_id == pid && j.id == id);
                if (jr == null || project == null || !(jr.userid == caller?.Id || IsAdmin(project, caller)))
                    return Err(StatusCode.Project_获取项目申请失败, "申请不存在");
                return Ok(jr);
            }
        });
        app.MapGet("/api/project/{pid:long}/joinrequests", (long pid) =>
        {
            lock (Lock)
                return Ok(JoinRequests.Where(j => j.project_id == pid).ToList());
        });
        app.MapPost("/api/project/member", async (HttpRequest request) =>
        {
            var model = await Body<project_member>(request);
            lock (Lock)
            {
                var caller = Caller(request);
                var member = Members.FirstOrDefault(m => m.id == model.id);
                var project = member == null ? null : Projects.FirstOrDefault(p => p.id == member.project_id);
                if (project == null || !IsAdmin(project, caller))
                    return Err(StatusCode.Project_更新项目成员信息失败, "更新项目成员信息失败", false);
                member.name = model.name;
                member.job_ids = model.job_ids;
                member.job_custom_titles = model.job_custom_titles;
                member.is_manager = model.is_manager;
                member.role = model.role;
                member.hide_phone_num = model.hide_phone_num;
                member.update_time = DateTime.Now;
                foreach (var user in ActiveMemberUsers(project.id).Where(u => u != caller.Id))
                    Log(user, SyncLogMainCategoryType.项目成员, SyncLogSubCategoryType.项目成员修改, project.id, member.id);
                return Ok(true);
            }
        });
        app.MapPost("/api/project/create", async (HttpRequest request) =>
        {
            var model = await Body<CreateProjectModel>(request);
            lock (Lock)
            {
                var caller = Caller(request);
                if (caller == null || model?.project == null || string.IsNullOrEmpty(model.project.name))
                    return Err(StatusCode.Project_项目创建失败, "项目创建失败", 0);
                var project = model.project;
                project.id = NextId();
                project.guid = Guid.NewGuid();
                project.owner_id = caller.Id;
                project.create_time = project.update_time = DateTime.Now;
                project.status = ProjectStatus.激活;
                project.qrcode_img_id = AddMedia(NextId(), Qr(QrPrefix + project.guid), "qrcode.png", 0).Id;
                Projects.Add(project);
                var member = model.projectMember ?? new project_member();
                member.id = NextId();
                member.project_id = project.id;
                member.user_id = caller.Id;
                member.phone_num = caller.Phone;
                member.role = ProjectMemberRole.管理员;
                member.status = ProjectMemberStatus.激活;
                member.admin_userid = caller.Id;
                member.create_time = member.update_time = DateTime.Now;
                Members.Add(member);
                return Ok(project.id);
            }
        });
        app.MapPost("/api/project/create/joinrequest", async (HttpRequest request) =>
        {
            var model = await Body<CreateProjectJoinRequestModel>(request);
            lock (Lock)
            {
                var caller = Caller(request);
                var project = Projects.FirstOrDefault(p => p.id == model.projectId && p.status == ProjectStatus.激活);
                if (project == null || caller == null)
                    return Err(StatusCode.Project_项目不存在, "项目不存在", 0);
                if (project.owner_id == caller.Id || Membership(project.id, caller.Id) != null)
                    return Err(StatusCode.Project_项目成员已存在, "您已是项目成员", 0);
                if (JoinRequests.Any(j => j.project_id == project.id && j.userid == caller.Id && j.status == 0))
                    return Err(StatusCode.Project_申请过的项目, "您已申请过该项目", 0);
                var jr = new project_join_request
                {
                    id = NextId(), project_id = project.id, person_name = model.userName, userid = caller.Id,
                    phoneNumber = model.phoneNumber > 0 ? model.phoneNumber : caller.Phone, request_time = DateTime.Now
                };
                JoinRequests.Add(jr);
                foreach (var admin in Admins(project))
                    Log(admin, SyncLogMainCategoryType.项目加入申请, SyncLogSubCategoryType.项目加入申请新增, project.id, jr.id);
                return Ok(jr.id);
            }
        });
        app.MapPost("/api/project/query/{name}", (string name) =>
        {
            name = Uri.UnescapeDataString(name);
            lock (Lock)
                return Ok(Projects.Where(p => p.status != ProjectStatus.删除 && p.name.Contains(name)).ToList());
        });
        app.MapPost("/api/project/join/allow", async (HttpRequest request) =>
        {
            var model = await Body<AllowJoinModel>(request);
            lock (Lock)
            {
                var caller = Caller(request);
                var jr = JoinRequests.FirstOrDefault(j => j.id == model.join_request_id);
                var project = jr == null ? null : Projects.FirstOrDefault(p => p.id == jr.project_id);
                if (project == null || !IsAdmin(project, caller) || jr.status != 0)
                    return Err(StatusCode.Project_同意项目申请操作失败, "同意项目申请操作失败", 0);
                if (Membership(project.id, jr.userid) != null)
                    return Err(StatusCode.Project_项目成员已存在, "项目成员已存在", 0);
                jr.status = 1;
                jr.is_agree = true;
                jr.agree_time = DateTime.Now;
                jr.agree_user_id = caller.Id;
                var member = new project_member
                {
                    id = NextId(), project_id = project.id, user_id = jr.userid, phone_num = jr.phoneNumber,
                    name = string.IsNullOrEmpty(model.personName) ? jr.person_name : model.personName, job_ids = model.job_ids,
                    job_custom_titles = model.job_titles, role = ProjectMemberRole.普通用户, status = ProjectMemberStatus.激活,
                    admin_userid = caller.Id, create_time = DateTime.Now, update_time = DateTime.Now
                };
                Members.Add(member);
                Log(jr.userid, SyncLogMainCategoryType.项目加入申请, SyncLogSubCategoryType.项目加入申请通过, project.id, jr.id);
                Log(jr.userid, SyncLogMainCategoryType.项目成员, SyncLogSubCategoryType.项目成员_被加入项目, project.id, jr.userid);
                foreach (var user in ActiveMemberUsers(project.id).Where(u => u != caller.Id && u != jr.userid))
                    Log(user, SyncLogMainCategoryType.项目成员, SyncLogSubCategoryType.项目成员新增, project.id, member.id);
                return Ok(member.id);
            }
        });
        app.MapPost("/api/project/Invitation", async (HttpRequest request) =>
        {
            var model = await Body<CreateProjectMemberModel>(request);
            lock (Lock)
            {
                var caller = Caller(request);
                var project = Projects.FirstOrDefault(p => p.id == model.projectId);
                if (project == null || !IsAdmin(project, caller) || model.phoneNumber <= 0)
                    return Err(StatusCode.Project_项目成员邀请失败, "项目成员邀请失败", 0);
                if (Members.Any(m => m.project_id == project.id && m.phone_num == model.phoneNumber && m.status == ProjectMemberStatus.激活))
                    return Err(StatusCode.Project_这个手机号码已存在_不能重复添加, "这个手机号码已存在，不能重复添加", 0);
                var invitee = Users.FirstOrDefault(u => u.Phone == model.phoneNumber);
                var member = new project_member
                {
                    id = NextId(), project_id = project.id, user_id = invitee?.Id ?? 0, phone_num = model.phoneNumber,
                    name = model.memberName, job_ids = model.jobIds, job_custom_titles = model.job_custom_titles,
                    role = ProjectMemberRole.普通用户, status = ProjectMemberStatus.激活, admin_userid = caller.Id,
                    create_time = DateTime.Now, update_time = DateTime.Now
                };
                Members.Add(member);
                foreach (var user in ActiveMemberUsers(project.id).Where(u => u != caller.Id && u != member.user_id))
                    Log(user, SyncLogMainCategoryType.项目成员, SyncLogSubCategoryType.项目成员新增, project.id, member.id);
                if (invitee != null)
                    Log(invitee.Id, SyncLogMainCategoryType.项目成员, SyncLogSubCategoryType.项目成员_被加入项目, project.id, invitee.Id);
                return Ok(member.id);
            }
        });
        app.MapPost("/api/project/qrcode/{code}", (string code) =>
        {
            lock (Lock)
            {
                var project = Guid.TryParse(code, out var guid) ? Projects.FirstOrDefault(p => p.guid == guid) : null;
                return project == null ? Err(StatusCode.Project_项目不存在, "项目不存在", 0) : Ok(project.id);
            }
        });
        app.MapGet("/api/sys/positions", () =>
            Json(Positions.Select((name, i) => new sys_dict { id = i + 1, category = "职位", category_id = 1, code_id = i + 1, code_name = name, custom_id = i + 1 })));
        app.MapGet("/api/sync/{count:int}", (HttpRequest request, int count) =>
        {
            lock (Lock)
            {
                var caller = Caller(request);
                if (caller == null)
                    return Err(StatusCode.Sync_获取同步日志失败, "获取同步日志失败", new List<sync_log>());
                var logs = SyncLogs.Where(l => l.receiver_user_id == caller.Id && l.status == SyncLogStatusType.未接收).OrderBy(l => l.id).Take(count).ToList();
                logs.ForEach(l => l.status = SyncLogStatusType.已接收);
                return Ok(logs);
            }
        });
    }

    static void MapNotices(WebApplication app)
    {
        app.MapPost("/api/notice/sendnotice", async (HttpRequest request) =>
        {
            var model = await Body<NoticeSendModel>(request);
            lock (Lock)
            {
                var caller = Caller(request);
                var project = model == null ? null : Projects.FirstOrDefault(p => p.id == model.projectId);
                if (caller == null || project == null || model.users == null || model.users.Count == 0)
                    return Err(StatusCode.Notice_发送通知失败, "发送通知失败", 0);
                var types = model.noticeTypes ?? new List<string>();
                bool Has(string type) => types.Any(t => string.Equals(t, type, StringComparison.OrdinalIgnoreCase));
                var content = model.content ?? "";
                var notice = new notice_info
                {
                    id = NextId(), project_id = project.id, owner_id = caller.Id, notice_content = content,
                    title = content.Length > 20 ? content.Substring(0, 20) : content,
                    is_send_by_sms = Has("Sms"), is_send_by_wechat = Has("Wechat"), is_send_by_app = Has("App") || Has("入戏"), is_send_by_email = Has("Email"),
                    is_send_by_phone = Has("Phone"), is_send_now = model.isSendNow,
                    send_time = model.isSendNow ? DateTime.Now : model.sendTime,
                    attachment = string.Join(",", model.attachments ?? new List<long>()),
                    create_time = DateTime.Now, update_time = DateTime.Now, status = (byte)(model.isSendNow ? 2 : 1),
                    unconfirmed_count = (short)model.users.Count, manual_confirmation = model.manual_confirmation
                };
                Notices.Add(notice);
                foreach (var to in model.users)
                {
                    var nu = new notice_user
                    {
                        id = NextId(), notice_id = notice.id, phone_num = to.phoneNumber, user_id = to.userId, user_name = to.userName,
                        has_send_by_app = notice.is_send_by_app, has_send_by_sms = notice.is_send_by_sms,
                        has_send_by_wechat = notice.is_send_by_wechat, has_send_by_email = notice.is_send_by_email,
                        has_send_by_phone = notice.is_send_by_phone
                    };
                    NoticeUsers.Add(nu);
                    if (to.userId > 0)
                        Log(to.userId, SyncLogMainCategoryType.通知, SyncLogSubCategoryType.通知创建, notice.id, nu.id);
                }
                return Ok(notice.id);
            }
        });
        app.MapGet("/api/notice/{id:long}", (HttpRequest request, long id) =>
        {
            lock (Lock)
            {
                var caller = Caller(request);
                var notice = Notices.FirstOrDefault(n => n.id == id);
                if (notice == null || caller == null || !(notice.owner_id == caller.Id || NoticeUsers.Any(u => u.notice_id == id && u.user_id == caller.Id)))
                    return Err(StatusCode.Notice_获取通知失败, "获取通知失败");
                return Ok(notice);
            }
        });
        app.MapGet("/api/notice/confirm/{noticeUserId:long}", (HttpRequest request, long noticeUserId) =>
        {
            lock (Lock)
            {
                var caller = Caller(request);
                var nu = NoticeUsers.FirstOrDefault(u => u.id == noticeUserId);
                var notice = nu == null ? null : Notices.FirstOrDefault(n => n.id == nu.notice_id);
                var project = notice == null ? null : Projects.FirstOrDefault(p => p.id == notice.project_id);
                if (notice == null || caller == null || !(nu.user_id == caller.Id || IsAdmin(project, caller)))
                    return Err(StatusCode.Notice_确认收到通知失败, "确认收到通知失败", false);
                if (!nu.confirmed)
                {
                    nu.confirmed = true;
                    nu.confirm_type = (byte)(nu.user_id == caller.Id ? 1 : 2);
                    nu.confirm_time = DateTime.Now;
                    notice.confirmed_count = (short)NoticeUsers.Count(u => u.notice_id == notice.id && u.confirmed);
                    notice.unconfirmed_count = (short)NoticeUsers.Count(u => u.notice_id == notice.id && !u.confirmed);
                    Log(notice.owner_id, SyncLogMainCategoryType.通知, SyncLogSubCategoryType.通知确认, notice.id, nu.id);
                }
                return Ok(true);
            }
        });
        app.MapGet("/api/notice/{id:long}/users", (long id) =>
        {
            lock (Lock)
                return Ok(NoticeUsers.Where(u => u.notice_id == id).ToList());
        });
        app.MapPost("/api/notice/confcall", async (HttpRequest request) =>
        {
            var model = await Body<ConfCall>(request);
            lock (Lock)
            {
                if (model?.phone_nums == null || model.phone_nums.Count == 0)
                    return Err(StatusCode.TeleConf_电话会议列表清单为空, "电话会议列表清单为空", 0);
                ConfCalls.Add(model);
                return Ok(model.phone_nums.Count);
            }
        });
        app.MapGet("/api/notice/{id:long}/schedule", (HttpRequest request, long id) =>
        {
            lock (Lock)
            {
                var caller = Caller(request);
                var notice = Notices.FirstOrDefault(n => n.id == id);
                if (notice == null || notice.owner_id != caller?.Id)
                    return Err(StatusCode.Notice_删除消息失败, "撤销通知失败");
                notice.status = 3;
                notice.update_time = DateTime.Now;
                return Ok(notice);
            }
        });
        app.MapPost("/api/comment/create", async (HttpRequest request) =>
        {
            var model = await Body<comment>(request);
            lock (Lock)
            {
                var caller = Caller(request);
                var notice = model == null ? null : Notices.FirstOrDefault(n => n.id == model.outer_id);
                if (caller == null || notice == null || string.IsNullOrEmpty(model.content))
                    return Err(StatusCode.Comment_评论失败, "评论失败", 0);
                model.id = NextId();
                model.send_time = DateTime.Now;
                model.status = CommentStatus.正常;
                Comments.Add(model);
                var receivers = NoticeUsers.Where(u => u.notice_id == notice.id && u.user_id > 0).Select(u => u.user_id).Append(notice.owner_id);
                foreach (var user in receivers.Distinct().Where(u => u != caller.Id))
                    Log(user, SyncLogMainCategoryType.评论, SyncLogSubCategoryType.新建评论, model.id, notice.id);
                return Ok(model.id);
            }
        });
        app.MapGet("/api/comment/{id:long}", (long id) =>
        {
            lock (Lock)
            {
                var item = Comments.FirstOrDefault(c => c.id == id);
                return item == null ? Err(StatusCode.Comment_获取指定评论失败, "获取指定评论失败") : Ok(item);
            }
        });
        app.MapGet("/api/comments/{outerId:long}", (long outerId) =>
        {
            lock (Lock)
                return Ok(Comments.Where(c => c.outer_id == outerId).ToList());
        });
    }

    static void MapMedia(WebApplication app)
    {
        app.MapPost("/api/notice/file/{expireDays:int}", async (HttpRequest request, int expireDays) =>
        {
            var form = await request.ReadFormAsync();
            var file = form.Files["uploadfile"];
            lock (Lock)
            {
                if (Caller(request) == null || file == null)
                    return Err(StatusCode.Notice_文件上传失败, "文件上传失败");
            }
            using var stream = new MemoryStream();
            await file.CopyToAsync(stream);
            lock (Lock)
            {
                var info = WithUrl(request, AddMedia(NextId(), stream.ToArray(), file.FileName, expireDays));
                return Ok(new AttachmentModel { Id = info.Id, type = AttachmentType.图片, Url = info.Url, Filename = info.Filename });
            }
        });
        app.MapGet("/api/media/{id:long}/meta", (HttpRequest request, long id) =>
        {
            lock (Lock)
                return Medias.TryGetValue(id, out var media) ? Json(WithUrl(request, media.Info)) : Results.NotFound();
        });
        app.MapGet("/api/media/{id:long}/url", (HttpRequest request, long id) =>
        {
            lock (Lock)
                return Medias.TryGetValue(id, out var media) ? Json(WithUrl(request, media.Info).Url) : Results.NotFound();
        });
        app.MapGet("/api/media/SetExpiredTime/{id:long}", (long id) =>
        {
            lock (Lock)
            {
                if (!Medias.TryGetValue(id, out var media))
                    return Err(StatusCode.MediaService_时间重置失败, "时间重置失败", false);
                media.Info.ExpiredTime = DateTime.MaxValue;
                return Ok(true);
            }
        });
        app.MapGet("/media/{id:long}/{name}", (long id) =>
        {
            lock (Lock)
                return Medias.TryGetValue(id, out var media) ? Results.Bytes(media.Bytes, "application/octet-stream") : Results.NotFound();
        });
    }
}
