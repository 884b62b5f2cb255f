/*
 * Keeps a local cache of projects, members and join requests in step with a REST server, and
 * answers project queries from that cache. Methods ending in _Server only build a URL from
 * ApiRestClient.Instance.ApiServer plus a path and send it through RestClient. Init and the
 * Update* methods call those, copy the API objects into local records, and write them through the
 * DAO classes. The query, permission and view-model methods read only the local tables. The
 * selected project id lives in SecureStorageService; changing it clears the cached view model,
 * stamps the project's last visit time and broadcasts a MessagingCenter message.
 */
using com.dallato.app.Dao;
using com.dallato.app.Model;
using com.dallato.app.Model.Po;
using com.dallato.app.Model.Project;
using com.dallato.app.Po;
using com.dallato.app.ViewModel.Project;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.dallato.app.Service
{
    /// <summary>
    /// Used through the single static Instance. Each method creates the DAO objects it needs
    /// instead of keeping them in fields. The only mutable in-memory state is the cached
    /// current-project view model.
    /// </summary>
    public class ProjectService
    {
        /// <summary>
        /// Built once by the static initializer when the type is first used, so every caller of
        /// Instance shares this object.
        /// </summary>
        private static ProjectService instance = new ProjectService();

        public static ProjectService Instance
        {
            get { return instance; }
        }
        /// <summary>
        /// 获取项目API
        /// </summary>
        private String ApiGetMyProjects
        {
            // Each URL property is rebuilt on every read, so a changed ApiServer value is picked
            // up by the next request.
            get { return ApiRestClient.Instance.ApiServer + "api/project"; }
        }
        private String ApiGetProject
        {
            // The {0} placeholder is filled by string.Format with the project id; with id 42 the
            // path ends in "api/project/42".
            get { return ApiRestClient.Instance.ApiServer + "api/project/{0}"; }
        }
        /// <summary>
        /// 修改项目API
        /// </summary>
        private String ApiPutProject
        {
            get { return ApiRestClient.Instance.ApiServer + "api/project/update"; }
        }
        /// <summary>
        /// 获取项目成员API
        /// </summary>
        private String ApiGetProjectMember
        {
            // Placeholders are the project id and then the member id, in the same order as
            // GetProjectMember_Server passes them.
            get { return ApiRestClient.Instance.ApiServer + "api/project/{0}/member/{1}"; }
        }
        private String ApiGetProjectMembers
        {
            get { return ApiRestClient.Instance.ApiServer + "api/project/{0}/members"; }
        }
        /// <summary>
        /// 获取项目加入请求API
        /// </summary>
        private String ApiGetProjectJoinRequest
        {
            // Placeholders are the project id and then the join request id.
            get { return ApiRestClient.Instance.ApiServer + "api/project/{0}/joinrequest/{1}"; }
        }
        private String ApiGetProjectJoinRequests
        {
            get { return ApiRestClient.Instance.ApiServer + "api/project/{0}/joinrequests"; }
        }
        /// <summary>
        /// 添加/修改项目成员API
        /// </summary>
        private String ApiPutProjectMember
        {
            get { return ApiRestClient.Instance.ApiServer + "api/project/member"; }
        }
        /// <summary>
        /// 创建项目API
        /// </summary>
        private String ApiCreateProject
        {
            get { return ApiRestClient.Instance.ApiServer + "api/project/create"; }
        }
        /// <summary>
        /// 创建项目加入请求API
        /// </summary>
        private String ApiCreateProjectJoinRequest
        {
            get { return ApiRestClient.Instance.ApiServer + "api/project/create/joinrequest"; }
        }
        /// <summary>
        /// 根据名称查询项目
        /// </summary>
        private String ApiGetProjectByName
        {
            // QueryProjectByName_Server escapes the name before it fills {0}.
            get { return ApiRestClient.Instance.ApiServer + "api/project/query/{0}"; }
        }
        /// <summary>
        /// 同意加入
        /// </summary>
        private String ApiAllowJoin
        {
            get { return ApiRestClient.Instance.ApiServer + "api/project/join/allow"; }
        }
        /// <summary>
        /// 邀请成员
        /// </summary>
        private String ApiInvitationMember
        {
            get { return ApiRestClient.Instance.ApiServer + "api/project/Invitation"; }
        }
        /// <summary>
        /// 扫描二维码
        /// </summary>
        private String ApiScanningQrCode
        {
            // The scanned text fills {0} exactly as it is passed in.
            get { return ApiRestClient.Instance.ApiServer + "api/project/qrcode/{0}"; }
        }
        /// <summary>
        /// 邀请成员
        /// </summary>
        public async Task<DallatoResultLong> InvitationMember_Server(CreateProjectMemberModel member)
        {
            // Posts the model as the request body and returns the server's answer unchanged; no
            // local table is touched.
            return await ApiRestClient.Instance.RestClient.PostAsync<DallatoResultLong>(ApiInvitationMember, member);
        }
        /// <summary>
        /// 扫描二维码
        /// </summary>
        public async Task<DallatoResultLong> ScanningQrCode_Server(string qrcode)
        {
            // Posts with no body, so the code reaches the server only through the URL path.
            return await ApiRestClient.Instance.RestClient.PostAsync<DallatoResultLong>(string.Format(ApiScanningQrCode, qrcode));
        }
        #region 通用业务方法
        /// <summary>
        /// 当前选择项目ID
        /// </summary>
        public long CurrentProjectId
        {
            // Any exception while reading the stored value makes the getter return 0 instead of
            // throwing.
            get
            {
                try
                {
                    return SecureStorageService.Instance.Get<long>(SecureStorageService.Key_CurrentProjectId);
                }
                catch { return 0; }
            }
            set
            {
                // Unlike the getter, this read is not wrapped in try/catch, so a storage failure
                // here reaches the caller before anything is written.
                var oldValue = SecureStorageService.Instance.Get<long>(SecureStorageService.Key_CurrentProjectId);
                // An unchanged id returns at once. Re-selecting the current project therefore
                // keeps the cached view model, leaves the visit time alone and sends no message.
                if (oldValue == value) return;
                // The new id is stored before the message goes out, so handlers that read
                // CurrentProjectId see the new project.
                SecureStorageService.Instance.Set<long>(SecureStorageService.Key_CurrentProjectId, value);
                // Drops the cached view model so GetCurrentProjectInfo rebuilds it for the new
                // project on its next call.
                _currentProjectInfo = null;
                // Stamps the newly chosen project. GetMyProjectsViewModel orders by this time, so
                // the selection moves toward the top of the list. A project that has no local
                // record is left unstamped.
                UpdateLastVisitTime(value);
                // Sent last, after the id, the cache and the timestamp are all updated.
                MessagingCenter.Send<ProjectService>(this, MessagingConstans.Message_ProjectService_Current_Changed);
            }
        }
        /// <summary>
        /// 切换当前选择项目
        /// </summary>
        /// <param name="projectId"></param>
        public void ChangeCurrentProject(long projectId)
        {
            // Goes through the setter, so an unchanged id has no effect and sends no message.
            this.CurrentProjectId = projectId;
        }


        /// <summary>
        /// 获取用户所有的项目信息(服务端)
        /// </summary>
        /// <returns></returns>
        public async Task<DallatoResult<List<project_info>>> GetMyProjects_Server()
        {
            // The server decides which projects are in the list. Init uses this list to replace
            // the whole local project table.
            return await ApiRestClient.Instance.RestClient.GetAsync<DallatoResult<List<project_info>>>(ApiGetMyProjects);
        }
        /// <summary>
        /// 获取项目基本信息(服务端)
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public async Task<DallatoResult<project_info>> GetProject_Server(long projectId)
        {
            // Called by GetProject when the project is missing locally, and by UpdateProjectInfo
            // to refresh the local row.
            return await ApiRestClient.Instance.RestClient.GetAsync<DallatoResult<project_info>>(string.Format(ApiGetProject, projectId));
        }
        /// <summary>
        /// 获取项目成员(服务端)
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="projectMemberId"></param>
        /// <returns></returns>
        public async Task<DallatoResult<project_member>> GetProjectMember_Server(long projectId, long projectMemberId)
        {
            return await ApiRestClient.Instance.RestClient.GetAsync<DallatoResult<project_member>>(string.Format(ApiGetProjectMember, projectId, projectMemberId));
        }
        /// <summary>
        /// 获取项目所有成员(服务端)
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public async Task<DallatoResult<List<project_member>>> GetProjectMembers_Server(long projectId)
        {
            // UpdateProjectMembers uses this list to replace all local members of the project.
            return await ApiRestClient.Instance.RestClient.GetAsync<DallatoResult<List<project_member>>>(string.Format(ApiGetProjectMembers, projectId));
        }
        /// <summary>
        /// 获取项目成员加入请求(服务端)
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="joinRequestId"></param>
        /// <returns></returns>
        public async Task<DallatoResult<project_join_request>> GetProjectJoinRequest_Server(long projectId, long joinRequestId)
        {
            return await ApiRestClient.Instance.RestClient.GetAsync<DallatoResult<project_join_request>>(string.Format(ApiGetProjectJoinRequest, projectId, joinRequestId));
        }
        /// <summary>
        /// 获取项目成员加入请求(服务端)
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public async Task<DallatoResult<List<project_join_request>>> GetProjectJoinRequests_Server(long projectId)
        {
            // UpdateProjectJoinRequests uses this list to replace all local join requests of the
            // project.
            return await ApiRestClient.Instance.RestClient.GetAsync<DallatoResult<List<project_join_request>>>(string.Format(ApiGetProjectJoinRequests, projectId));
        }
        /// <summary>
        /// 修改项目成员基础信息(服务端)
        /// </summary>
        public async Task<DallatoResultBoolean> PutProjectMember_Server(ProjectMember member)
        {
            // Server only; PutProjectMember is the variant that also refreshes the local copy.
            return await ApiRestClient.Instance.RestClient.PostAsync<DallatoResultBoolean>(ApiPutProjectMember, member);
        }
        /// <summary>
        /// 修改项目成员基础信息(服务端+本地)
        /// </summary>
        public async Task<DallatoResultBoolean> PutProjectMember(ProjectMember member)
        {
            ProjectMemberDao pmDao = new ProjectMemberDao();
            // Posts directly, with the same URL and body as PutProjectMember_Server.
            var result = await ApiRestClient.Instance.RestClient.PostAsync<DallatoResultBoolean>(ApiPutProjectMember, member);
            // The local row is refreshed only on success. It is fetched again from the server, so
            // it holds what the server stored, not the object passed in.
            if (result.statusCode == StatusCode.CODE_成功)
            {
                // The refresh's own result is ignored: a failed refresh still returns the
                // successful update result. An exception it throws, though, propagates to the
                // caller.
                await this.UpdateProjectMember(member.project_id, member.id);
            }
            return result;
        }
        #endregion

        #region 项目方法
        /// <summary>
        /// 创建项目请求
        /// </summary>
        /// <param name="createProject">项目基本信息</param>
        public async Task<DallatoResult<long>> CreateProject_Server(CreateProjectModel createProject)
        {
            // On success, data holds the id of the new project. Local tables are not touched here.
            return await ApiRestClient.Instance.RestClient.PostAsync<DallatoResult<long>>(ApiCreateProject, createProject);
        }
        /// <summary>
        /// 根据项目名称查询項目
        /// </summary>
        /// <param name="projectName">项目查询条件</param>
        public async Task<DallatoResult<System.Collections.Generic.List<project_info>>> QueryProjectByName_Server(string projectName)
        {
            // Uri.EscapeDataString keeps the name inside one path segment; "a b/c" becomes
            // "a%20b%2Fc". The request is a POST with no body.
            return await ApiRestClient.Instance.RestClient.PostAsync<DallatoResult<System.Collections.Generic.List<project_info>>>(string.Format(ApiGetProjectByName, Uri.EscapeDataString(projectName)));
        }
        /// <summary>
        /// 修改项目基本信息(服务端)
        /// </summary>
        public async Task<DallatoResultBoolean> PutProjectInfo_Server(ProjectInfo info)
        {
            // Server only; PutProjectInfo also refreshes the local row.
            return await ApiRestClient.Instance.RestClient.PostAsync<DallatoResultBoolean>(ApiPutProject, info);
        }
        /// <summary>
        /// 修改项目基本信息(服务端+本地)
        /// </summary>
        public async Task<DallatoResultBoolean> PutProjectInfo(ProjectInfo info)
        {
            ProjectInfoDao pDao = new ProjectInfoDao();
            // Calls PutProjectInfo_Server, so both variants send the same request.
            var result = await PutProjectInfo_Server(info);
            if (result.statusCode == StatusCode.CODE_成功)
            {
                // Refreshes only the project row (updateMembers is false). The refresh result is
                // ignored, and the server's update result is returned.
                await this.UpdateProjectInfo(info.id, false);
            }
            return result;
        }
        /// <summary>
        /// 获取自己加入的项目列表
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ProjectInfo> GetMyProjects(long userId=0)
        {
             //用户自己的项目
            ProjectInfoDao pDao = new ProjectInfoDao();
            // A userId of 0 means the signed-in user.
            if (userId == 0) userId = UserService.Instance.CurrentUserId;
            var memberDao = new ProjectMemberDao();
            // Only active memberships count.
            List<ProjectMember> alllist = memberDao.TableQuery.Where(m => m.status == (byte)ProjectMemberStatus.激活 && m.user_id == userId).ToList();
            // The member rows are first turned into a plain list of project ids, so the project
            // query can test each project against that fixed set.
            var ids = alllist.Select(m => m.project_id).ToList();
            // && binds tighter than ||. A project the user is a member of is returned whatever its
            // status. A project the user only owns is returned only when it is active.
            return pDao.TableQuery.Where(p => ids.Contains(p.id) || p.owner_id == userId && p.status == (byte)ProjectStatus.激活).ToList();
        }
        /// <summary>
        /// 获取我的第一个项目，按照创建时间倒序排列
        /// </summary>
        public ProjectInfo GetDefaultProject(long userId)
        {
            ProjectInfoDao pDao = new ProjectInfoDao();
            try
            {
                // Newest creation time first. First throws on an empty sequence, so a user with no
                // projects falls into the catch and gets null.
                var p = this.GetMyProjects(userId).OrderByDescending(p1 => p1.create_time).First();
                // Makes the found project the current one, through the setter. If the id differs
                // from the stored one, this also stamps the visit time and sends the change
                // message.
                CurrentProjectId = p.id;
                return p;
            }
            catch (Exception)
            {
                return null;
            }

        }
        /// <summary>
        /// 获取项目基本信息
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public ProjectInfo GetProject(long projectId, bool fetchServer=false,bool updateLocal = false)
        {
            ProjectInfoDao pDao = new ProjectInfoDao();
            // The local table is always tried first. The server is asked only when no local row
            // exists and fetchServer is true.
            var p = pDao.Get(projectId);
            if (p == null)
            {
                if (fetchServer)
                {
                    //从服务端获取
                    var rr = Task.Run<DallatoResult<project_info>>(async () =>
                    {
                        try
                        {
                            return await GetProject_Server(projectId);
                        }
                        catch (Exception ex)
                        {
                            Logger.Debug(ex.Message);
                            return null;
                        }
                    }).Result;
                    // A record is built only when the call succeeded and returned data; otherwise
                    // p stays null and null is returned.
                    if (rr != null && rr.statusCode == StatusCode.CODE_成功 && rr.data != null)
                    {
                        var project = rr.data;
                        // Same mapping as UpdateProjectInfo and Init. last_visit_time is seeded
                        // from update_time, member_count starts at 0 and qr_url at "". A count of
                        // 0 makes GetMyProjectsViewModel recount later.
                        p = new ProjectInfo()
                        {
                            create_time = project.create_time,
                            descscription = project.descscription,
                            guid = project.guid,
                            icon_id = project.icon_id,
                            id = project.id,
                            img_ids = project.img_ids,
                            name = project.name,
                            owner_id = project.owner_id,
                            qrcode_img_id = project.qrcode_img_id,
                            status = (byte)project.status,
                            update_time = project.update_time,
                            last_visit_time = project.update_time,
                            member_count = 0,
                            qr_url = ""
                        };
                        // Without updateLocal, the fetched record is returned but not saved, so
                        // the next call for that id goes to the server again.
                        if (updateLocal)
                        {
                            pDao.UpdateOrInsert(p);
                        }
                    }
                }
            }

            return p;
        }
        /// <summary>
        /// 获取项目成员列表
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public IEnumerable<ProjectMember> GetProjectMembers(long projectId)
        {
            ProjectMemberDao pmDao = new ProjectMemberDao();
            // The query is returned unexecuted. It runs each time it is enumerated;
            // GetProjectGroups enumerates it once per position group.
            var result = pmDao.TableQuery.Where(m => m.project_id == projectId);
            return result;
        }
        /// <summary>
        /// 获取项目成员信息
        /// </summary>
        /// <param name="projectMemberId"></param>
        /// <returns></returns>
        public ProjectMember GetProjectMember(long projectMemberId)
        {
            ProjectMemberDao pmDao = new ProjectMemberDao();
            try
            {
                // Any exception from the lookup is logged and null is returned.
                return pmDao.Get(projectMemberId);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// 根据项目和手机号查找项目成员信息
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="phoneNum"></param>
        /// <returns></returns>
        public ProjectMember GetProjectMember(long projectId, long phoneNum)
        {
            ProjectMemberDao pmDao = new ProjectMemberDao();
            try
            {
                // First throws when no row matches; the catch logs it and returns null. If several
                // rows share the phone number, the first one the query yields is returned.
                var result = pmDao.TableQuery.Where(m => m.project_id == projectId && m.phone_num == phoneNum).First();
                return result;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// 根据项目和用户ID查找项目成员信息
        /// </summary>
        public ProjectMember GetProjectMemberByUser(long projectId, long userid)
        {
            ProjectMemberDao dao = new ProjectMemberDao();
            try
            {
                // Same pattern as the phone lookup, but an exception is swallowed without logging.
                var result = dao.TableQuery.Where(m => m.project_id == projectId && m.user_id == userid).First();
                return result;
            }
            catch { return null; }
        }

        /// <summary>
        /// 更新项目图标url
        /// </summary>
        /// <param name="projectId"></param>
        public string UpdateProjectIconUrl(long projectId)
        {
            // Reads the local record only; the server is not asked.
            var pi = this.GetProject(projectId);
            // Blocks the calling thread until MediaFileService returns the URL for the icon id.
            string url = Task.Run<string>(async () =>
            {
                return await MediaFileService.Instance.GetUrl(pi.icon_id);
            }).Result;
            var dao = new ProjectInfoDao();
            dao.Update(pi);
            return url;
        }
        /// <summary>
        /// 更新项目qr url
        /// </summary>
        public string UpdateProjectQrUrl(long projectId)
        {
            var pi = this.GetProject(projectId);
            string url = Task.Run<string>(async () =>
            {
                // Blocks the calling thread until MediaFileService returns the URL for the QR
                // image id.
                return await MediaFileService.Instance.GetUrl(pi.qrcode_img_id);
            }).Result;
            // The URL is stored in qr_url and saved, so later reads of the local record carry it.
            pi.qr_url = url;
            var dao = new ProjectInfoDao();
            dao.Update(pi);
            return url;
        }
        /// <summary>
        /// 更新项目成员数量
        /// </summary>
        /// <param name="projectId"></param>
        public int UpdateProjectMemberCount(long projectId)
        {
            var pi = this.GetProject(projectId);
            // -1 tells the caller the project has no local record.
            if (pi == null) return -1;
            // With 5 member rows for the project, 3 of them active, member_count becomes 3 and 3
            // is returned. A result of 0 is also stored, which makes GetMyProjectsViewModel
            // recount on every call.
            var dao = new ProjectMemberDao();
            // Only active members are counted. The result is stored in member_count.
            pi.member_count = dao.TableQuery.Where(p => p.project_id == projectId && p.status == (byte)ProjectMemberStatus.激活).Count();
            var pDao = new ProjectInfoDao();
            pDao.Update(pi);
            return pi.member_count;
        }
        /// <summary>
        /// 更新项目成员的通话权限
        /// </summary>
        /// <param name="projectId"></param>
        public byte UpdateProjectMemberCanCall(long projectId, long toPhone)
        {
            // No member with that phone in the project returns 0, the "not decided" value, and
            // nothing is written.
            var projectMember = GetProjectMember(projectId, toPhone);
            if (projectMember == null) return 0;
            //通话权限 0=未判断 1=可以拨打 2=无法拨打
            if (CanCall(projectId, toPhone))
            {
                // The decision comes from CanCall, evaluated from the point of view of the
                // signed-in user.
                projectMember.canCall = 1;
            }
            else
            {
                projectMember.canCall = 2;
            }
            var dao = new ProjectMemberDao();
            // The stored value is reused by GetProjectGroups while it is nonzero.
            // UpdateProjectMember and UpdateProjectMembers reset it to 0, which forces a new
            // decision.
            dao.Update(projectMember);

            return projectMember.canCall;
        }
        /// <summary>
        /// 更新最后访问时间
        /// </summary>
        public void UpdateLastVisitTime(long projectId)
        {
            // Only projects with a local record get a timestamp.
            var pi = this.GetProject(projectId);
            if (pi != null)
            {
                // Local clock time. GetMyProjectsViewModel sorts the project list by this value.
                pi.last_visit_time = DateTime.Now;
                var dao = new ProjectInfoDao();
                dao.Update(pi);
            }
        }
        /// <summary>
        /// 获取项目进入基本信息ViewModel
        /// </summary>
        public List<ProjectInfoViewModel> GetMyProjectsViewModel(long projectId = 0)
        {
            long userid = UserService.Instance.CurrentUserId;

            // The current project is the default. A nonzero projectId argument takes its place as
            // the one moved to the front.
            long pId = CurrentProjectId;
            if (projectId != 0)
            {
                pId = projectId;
            }

            // Most recently visited first. Each project costs an IsAdmin check (up to two queries)
            // and a new-message count. A stored count of 0 also triggers UpdateProjectMemberCount,
            // which writes the project row.
            var myProjects = this.GetMyProjects().OrderByDescending(p => p.last_visit_time).Select(p => new ProjectInfoViewModel()
            {
                name = p.name,
                id = p.id,
                isadmin = Instance.IsAdmin(p.id, userid),
                icon_id = p.icon_id,
                new_message_count = Api.ProjectMessageService.Instance.GetNewMessageCount(p.id),
                member_count = p.member_count == 0 ? Instance.UpdateProjectMemberCount(p.id) : p.member_count
            }).ToList();
            try
            {
                // First throws when the chosen id is not in the list; the empty catch then keeps
                // the visit-time order. With B visited after A and A chosen, [B, A] becomes [A,
                // B].
                var currentPi = (from p in myProjects
                                 where p.id == pId
                                 select p).First();
                myProjects.Remove(currentPi);
                myProjects.Insert(0, currentPi);
            }
            catch { }

            return myProjects;
        }
        /// <summary>
        /// 判断是否是管理员
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool IsAdmin(long projectId, long userId)
        {
            ProjectMemberDao pmDao = new ProjectMemberDao();
            //项目管理员
            var count = pmDao.TableQuery.Where(m => m.role == (byte)ProjectMemberRole.管理员 && m.project_id == projectId && m.user_id == userId).Count();
            if (count > 0)
            {
                return true;
            }
            //项目管理员:创建者
            var pi = GetProject(projectId);
            if (pi != null && pi.owner_id == userId)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断是否可以打电话
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="toPhoneNum"></param>
        /// <returns></returns>
        public bool CanCall(long projectId, long toPhoneNum)
        {
            ProjectMemberDao pmDao = new ProjectMemberDao();
            // The signed-in user's own membership in the project. Without one, no call is allowed.
            var myInfo = GetProjectMemberByUser(projectId, UserService.Instance.CurrentUserId);
            if (myInfo == null) return false;
            // Any role other than 普通用户, or being a manager, allows calls to everyone.
            if (myInfo.role != (byte)ProjectMemberRole.普通用户 || myInfo.is_manager)
            {
                //管理员、呼叫中心坐席或者部门负责人，可以拨打
                return true;
            }
            // The callee is looked up by phone within the same project. An unknown number is
            // refused.
            var toPerson = GetProjectMember(projectId, toPhoneNum);
            if (toPerson == null) return false;
            if (!toPerson.is_manager) return true;//被叫是普通员工,可以拨打
            //is_manage为true，说明是部门负责人，进一步判断两人的职位有没有交集
            var myIds = myInfo.GetJobIds();
            var toPersonIds = toPerson.GetJobIds();
            if (myIds.Intersect(toPersonIds).Count() > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取指定用户创建的申请加入项目信息
        /// </summary>
        /// <returns></returns>
        public DallatoResult<List<ProjectJoinRequest>> GetMyJoinRequests(long userid)
        {
            DallatoResult<List<ProjectJoinRequest>> result = new DallatoResult<List<ProjectJoinRequest>>();
            try
            {
                ProjectJoinRequestDao pjDao = new ProjectJoinRequestDao();
                // Newest request first. Any database failure is reported as
                // Project_获取本地项目申请失败 instead of being thrown.
                result.data = pjDao.TableQuery.OrderByDescending(m => m.request_time).Where(m => m.userid == userid).ToList();
                result.statusCode = StatusCode.CODE_成功;
                return result;
            }
            catch (Exception ex)
            {
                result.statusCode = StatusCode.Project_获取本地项目申请失败;
                result.statusMessage = ex.Message;
                return result;
            }
        }
        /// <summary>
        /// 根据加入申请ID获取加入项目申请
        /// </summary>
        /// <param name="joinRequestId"></param>
        /// <returns></returns>
        public ProjectJoinRequest GetJoinRequest(long joinRequestId)
        {
            try
            {
                ProjectJoinRequestDao pjDao = new ProjectJoinRequestDao();
                // First throws when no row has this id; the catch returns null for that and for
                // any other error.
                return pjDao.TableQuery.Where(m => m.id == joinRequestId).First();
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// 根据项目ID、用户ID获取加入项目申请
        /// </summary>
        /// <returns></returns>
        public ProjectJoinRequest GetJoinRequest(long projectId, long userId)
        {
            try
            {
                ProjectJoinRequestDao pjDao = new ProjectJoinRequestDao();
                // If the user has several requests for the same project, the first one the query
                // yields is returned.
                return pjDao.TableQuery.Where(m => m.userid == userId && m.project_id == projectId).First();
            }
            catch (Exception)
            {
                return null;
            }
        }
        //=======================================================
        //以下是UI相关的业务对象，包括UI的转换
        //=======================================================
        private ProjectInfoViewModel _currentProjectInfo = null;
        /// <summary>
        /// 获取当前项目基本信息ViewModel
        /// </summary>
        public ProjectInfoViewModel GetCurrentProjectInfo()
        {
            // Built lazily and kept until it is cleared. The CurrentProjectId setter,
            // UpdateProjectInfo and UpdateProjectMember set it back to null for the current
            // project.
            if (_currentProjectInfo == null)
            {
                var pi = this.GetProject(this.CurrentProjectId);
                // With no local record for the current id, null is returned and nothing is cached,
                // so the next call tries again.
                if (pi == null)
                {
                    return null;
                }
                // The member count is recounted and saved whenever the cache is rebuilt, unlike
                // GetMyProjectsViewModel, which reuses a nonzero stored count.
                _currentProjectInfo = new ProjectInfoViewModel()
                {
                    name = pi.name,
                    id = pi.id,
                    icon_id = pi.icon_id,
                    isadmin = Instance.IsAdmin(pi.id, UserService.Instance.CurrentUserId),
                    member_count = Instance.UpdateProjectMemberCount(pi.id)
                };
            }

            return _currentProjectInfo;
        }
        /// <summary>
        /// 根据projectId获取项目的职位群组信息
        /// </summary>
        /// <returns></returns>
        public List<ProjectGroupViewModel> GetProjectGroups(long projectId)
        {
            var groups = new List<ProjectGroupViewModel>();
            var project = this.GetProject(projectId);
            // A lazy query: it runs again for every position group in the loop below.
            var members = this.GetProjectMembers(projectId);
            // One candidate group per position from SysDictService. The group id is the position's
            // dictionary id.
            var tags = from d in SysDictService.Instance.GetPositions()
                       select new ProjectGroupViewModel
                       {
                           groupid = d.id,
                           groupName = d.code_name,
                           memberCount = 0,
                           userlist = new List<ProjectMemberViewModel>()
                       };
            var list = tags.ToList();
            foreach (var g in list)
            {
                // A member joins every group whose id is among its job ids, so a member holding
                // two positions is listed in both groups.
                g.userlist = (from m in members
                              where m.GetJobIds().Contains(g.groupid)
                              select new ProjectMemberViewModel()
                              {
                                  groupid = g.groupid,
                                  id = m.id,
                                  user_id = m.user_id,
                                  admin_userid = m.admin_userid,
                                  isActive = m.user_id > 0 ? true : false,
                                  canCall = m.canCall == 0 ? this.UpdateProjectMemberCanCall(projectId, m.phone_num) : m.canCall,
                                  name = m.name,
                                  phone = m.phone_num,
                                  tag = m.GetTag(g.groupid),
                                  isAdmin = m.role == (byte)ProjectMemberRole.管理员,
                                  isManager = false,
                                  isHidePhone = false
                              }).ToList();
                g.memberCount = g.userlist.Count;
            }
            // Groups without members are dropped. The rest keep the order in which GetPositions
            // returned the positions.
            var rlist = list.Where(g => g.memberCount > 0).ToList();
            return rlist;
        }
        /// <summary>
        /// 获取当前项目的职位群组信息
        /// </summary>
        /// <returns></returns>
        public List<ProjectGroupViewModel> GetCurrentProjectGroups()
        {
            // Uses the stored current id. An id of 0, returned when storage cannot be read, is
            // passed on like any other id.
            return this.GetProjectGroups(this.CurrentProjectId);
        }
        #endregion

        #region  更新本地缓存数据方法
        /// <summary>
        /// 更新项目基本信息(服务端到本地)
        /// </summary>
        public async Task<DallatoResult<ProjectInfo>> UpdateProjectInfo(long projectId,bool updateMembers = false)
        {
            DallatoResult<ProjectInfo> result = new DallatoResult<ProjectInfo>();
            try
            {
                // A failed status with null data makes the next line throw. The catch reports that
                // as Project_更新项目信息失败.
                var serverResult = await this.GetProject_Server(projectId);

                var project = serverResult.data;
                // Built from server fields only, so the saved record has last_visit_time equal to
                // update_time, member_count 0 and an empty qr_url, not the values it had locally.
                ProjectInfo po = new ProjectInfo()
                {
                    create_time = project.create_time,
                    descscription = project.descscription,
                    guid = project.guid,
                    icon_id = project.icon_id,
                    id = project.id,
                    img_ids = project.img_ids,
                    name = project.name,
                    owner_id = project.owner_id,
                    qrcode_img_id = project.qrcode_img_id,
                    status = (byte)project.status,
                    update_time = project.update_time,
                    last_visit_time = project.update_time,
                    member_count = 0,
                    qr_url = ""
                };
                ProjectInfoDao pDao = new ProjectInfoDao();
                // Inserts the project when it is not cached yet, so this also brings a new project
                // into the local table.
                pDao.UpdateOrInsert(po);
                // The cached view model holds the name and icon, so it is dropped for the current
                // project.
                if (projectId == this.CurrentProjectId)
                    _currentProjectInfo = null;

                result.statusCode = StatusCode.CODE_成功;
                result.data = po;
                // Members are refreshed only on request, after the project row is saved. A failed
                // member refresh does not change the success result.
                if(updateMembers)
                {
                    await this.UpdateProjectMembers(projectId);
                }
                // Sent after every local write, including the member refresh, so handlers read
                // up-to-date tables.
                MessagingCenter.Send<ProjectService,ProjectInfo>(this, MessagingConstans.Message_ProjectService_ProjectInfoChanged, po);

                return result;
            }
            catch (Exception ex)
            {
                result.statusCode = StatusCode.Project_更新项目信息失败;
                result.statusMessage = ex.Message;
                return result;
            }
        }
        /// <summary>
        /// 删除项目基本信息
        /// </summary>
        public async Task<DallatoResult<ProjectInfo>> DeleteProjectInfo(long projectId)
        {
            DallatoResult<ProjectInfo> result = new DallatoResult<ProjectInfo>();

            ProjectInfoDao pDao = new ProjectInfoDao();
            // Local lookup only. A missing project gives a result with no data and no status set.
            var po = this.GetProject(projectId);
            if (po != null)
            {

                // Removes the project row, then its join requests, then its members. Nothing is
                // sent to the server.
                pDao.Delete(po);
                ClearProjectJoinRequests(projectId);
                ClearProjectMembers(projectId);
                result.data = po;
                result.statusCode = StatusCode.CODE_成功;
            }

            return result;
        }
        /// <summary>
        /// 清空本地某个项目的所有加入申请
        /// </summary>
        /// <param name="projectId"></param>
        private void ClearProjectJoinRequests(long projectId)
        {
            ProjectJoinRequestDao pjDao = new ProjectJoinRequestDao();
            // Every local join request of the project is deleted, one row at a time.
            var list = pjDao.TableQuery.Where(p => p.project_id == projectId);
            foreach (var model in list)
            {
                pjDao.Delete(model);
            }
        }
        /// <summary>
        /// 清空本地某个项目的所有成员
        /// </summary>
        /// <param name="projectId"></param>
        private void ClearProjectMembers(long projectId)
        {
            ProjectMemberDao pmDao = new ProjectMemberDao();
            // Every local member row of the project is deleted, one row at a time.
            // UpdateProjectMembers and DeleteProjectInfo call this.
            var list = pmDao.TableQuery.Where(p => p.project_id == projectId);
            foreach (var model in list)
            {
                pmDao.Delete(model);
            }
        }
        /// <summary>
        /// 更新项目成员(比如，编辑个人信息成功后)
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="projectMemberId"></param>
        public async Task<DallatoResult<ProjectMember>> UpdateProjectMember(long projectId, long projectMemberId)
        {
            DallatoResult<ProjectMember> ret = new DallatoResult<ProjectMember>();
            // Not inside try/catch, so an exception from the server call reaches the caller, for
            // example PutProjectMember.
            var serverR = await GetProjectMember_Server(projectId, projectMemberId);
            if (serverR.statusCode == StatusCode.CODE_成功)
            {
                var member = serverR.data;
                // canCall is reset to 0 because the role, manager flag or job ids may have
                // changed; the permission is decided again when next needed.
                var po = new ProjectMember()
                {
                    create_time = member.create_time,
                    id = member.id,
                    admin_userid = member.admin_userid,
                    job_custom_titles = member.job_custom_titles,
                    job_ids = member.job_ids,
                    name = member.name,
                    phone_num = member.phone_num,
                    project_id = member.project_id,
                    role = (byte)member.role,
                    status = (byte)member.status,
                    update_time = member.update_time,
                    hide_phone_num = member.hide_phone_num,
                    is_manager = member.is_manager,
                    canCall = 0,
                    user_id = member.user_id
                };
                ProjectMemberDao pmDao = new ProjectMemberDao();
                pmDao.UpdateOrInsert(po);
                ret.data = po;
                ret.statusCode = StatusCode.CODE_成功;
                // Recounted because the member's status may have changed whether it counts as
                // active.
                UpdateProjectMemberCount(projectId);
                // The cached view model holds the member count, so it is dropped for the current
                // project.
                if (projectId == this.CurrentProjectId)
                    _currentProjectInfo = null;
                // Sent only on success, after the row and the count are saved.
                MessagingCenter.Send<ProjectService, ProjectMember>(this, MessagingConstans.Message_ProjectService_ProjectMemberChanged, po);
            }
            else
            {
                // On failure the server's status and message are passed through and data stays
                // empty.
                ret.statusCode = serverR.statusCode;
                ret.statusMessage = serverR.statusMessage;
            }
            return ret;
        }
        /// <summary>
        /// 删除项目成员信息
        /// </summary>
        /// <param name="projectMemberId"></param>
        public async Task<DallatoResult<ProjectMember>> DeleteProjectMember(long projectId, long projectMemberId)
        {
            ProjectMemberDao pmDao = new ProjectMemberDao();
            DallatoResult<ProjectMember> result = new DallatoResult<ProjectMember>();
            // The lookup uses only projectMemberId. The row is deleted locally, and nothing is
            // sent to the server.
            var pmInfo = GetProjectMember(projectMemberId);
            if (pmInfo != null)
            {
                result.data = pmInfo;
                result.statusCode = StatusCode.CODE_成功;
                pmDao.Delete(pmInfo);
            }
            else
            {
                // A missing member is reported as a failure, not ignored.
                result.statusCode = StatusCode.Project_删除项目成员信息失败;
                result.statusMessage = "删除项目成员信息失败,未找到成员数据";
            }
            return result;
        }
        /// <summary>
        /// 更新项目成员
        /// </summary>
        /// <param name="projectId"></param>
        public async Task<DallatoResultBoolean> UpdateProjectMembers(long projectId)
        {

            DallatoResultBoolean result = new DallatoResultBoolean();
            try
            {
                ProjectMemberDao pmDao = new ProjectMemberDao();
                // Local members are cleared only after the server has answered with the list, so a
                // failed call keeps the cached members.
                var serverResult = await this.GetProjectMembers_Server(projectId);
                if (serverResult.statusCode != StatusCode.CODE_成功)
                    throw new Exception(serverResult.statusMessage);
                this.ClearProjectMembers(projectId);
                //批量插入表
                pmDao.InsertAll(from m in serverResult.data
                                select new ProjectMember()
                                {
                                    create_time = m.create_time,
                                    id = m.id,
                                    admin_userid = m.admin_userid,
                                    job_custom_titles = m.job_custom_titles,
                                    job_ids = m.job_ids,
                                    name = m.name,
                                    phone_num = m.phone_num,
                                    project_id = m.project_id,
                                    role = (byte)m.role,
                                    status = (byte)m.status,
                                    update_time = m.update_time,
                                    hide_phone_num = m.hide_phone_num,
                                    is_manager = m.is_manager,
                                    canCall = 0,
                                    user_id = m.user_id
                                }, true
                );

                // Recounts after the insert so member_count matches the new rows.
                UpdateProjectMemberCount(projectId);

                result.statusCode = StatusCode.CODE_成功;
            }
            catch (Exception ex)
            {
                result.statusCode = StatusCode.Project_更新项目成员信息失败;
                result.statusMessage = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// 更新项目加入客户端本地请求(服务端到本地)
        /// </summary>
        /// <param name="projectId"></param>
        public async Task<DallatoResult<ProjectJoinRequest>> UpdateProjectJoinRequest(long projectId, long joinRequestId)
        {
            DallatoResult<ProjectJoinRequest> result = new DallatoResult<ProjectJoinRequest>();
            try
            {

                // A failed status with null data throws on the next line. The catch reports it as
                // Project_更新项目申请失败.
                var serverResult = await this.GetProjectJoinRequest_Server(projectId, joinRequestId);
                var joinRequest = serverResult.data;
                ProjectJoinRequest apiModel = new ProjectJoinRequest()
                {
                    agree_time = joinRequest.agree_time,
                    agree_user_id = joinRequest.agree_user_id,
                    id = joinRequest.id,
                    userid = joinRequest.userid,
                    is_agree = joinRequest.is_agree,
                    job_title_ids = joinRequest.job_title_ids,
                    person_name = joinRequest.person_name,
                    phoneNumber = joinRequest.phoneNumber,
                    project_id = joinRequest.project_id,
                    remark = joinRequest.remark,
                    status = joinRequest.status,
                    request_time = joinRequest.request_time
                   
                };
                ProjectJoinRequestDao pjDao = new ProjectJoinRequestDao();
                // Inserts the request when it is new locally, otherwise replaces the stored one.
                pjDao.UpdateOrInsert(apiModel);
                result.statusCode = StatusCode.CODE_成功;
                result.data = apiModel;
            }
            catch (Exception ex)
            {
                result.statusCode = StatusCode.Project_更新项目申请失败;
                result.statusMessage = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// 更新项目加入客户端本地请求列表(服务端到本地)
        /// </summary>
        /// <param name="projectId"></param>
        public async Task<DallatoResultBoolean> UpdateProjectJoinRequests(long projectId)
        {
            DallatoResultBoolean result = new DallatoResultBoolean();
            try
            {

                // The existing rows are cleared once the server has answered, then the full list
                // from the server replaces them.
                ProjectJoinRequestDao pjDao = new ProjectJoinRequestDao();
                var serverResult = await this.GetProjectJoinRequests_Server(projectId);
                if (serverResult.statusCode != StatusCode.CODE_成功)
                    throw new Exception(serverResult.statusMessage);
                this.ClearProjectJoinRequests(projectId);
                //先清空所有，然后批量插入
                pjDao.InsertAll(from j in serverResult.data
                                select new ProjectJoinRequest()
                                {
                                    agree_time = j.agree_time,
                                    agree_user_id = j.agree_user_id,
                                    id = j.id,
                                    userid = j.userid,
                                    is_agree = j.is_agree,
                                    job_title_ids = j.job_title_ids,
                                    person_name = j.person_name,
                                    phoneNumber = j.phoneNumber,
                                    project_id = j.project_id,
                                    remark = j.remark,
                                    status = j.status,
                                    request_time = j.request_time
                                }, true);
                // data is set to true only on success; on failure it keeps its default.
                result.data = true;
                result.statusCode = StatusCode.CODE_成功;
            }
            catch (Exception ex)
            {
                result.statusCode = StatusCode.Project_更新项目申请失败;
                result.statusMessage = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// 删除项目加入客户端本地请求列表
        /// </summary>
        /// <param name="projectId"></param>
        public async Task<DallatoResultBoolean> DeleteProjectJoinRequest(long projectId, long joinRequestId)
        {
            DallatoResultBoolean result = new DallatoResultBoolean();
            try
            {
                ProjectJoinRequestDao pjDao = new ProjectJoinRequestDao();
                // A request that is already gone still ends in success, so deleting the same id
                // twice is not an error.
                var apiModel = pjDao.Get(joinRequestId);
                if (apiModel != null)
                {
                    pjDao.Delete(apiModel);
                }
                result.statusCode = StatusCode.CODE_成功;
                result.data = true;
            }
            catch (Exception ex)
            {
                result.statusCode = StatusCode.Project_删除项目加入申请信息失败;
                result.statusMessage = ex.Message;
            }
            return result;
        }
        #endregion

        #region  方法
        /// <summary>
        /// 初始化
        /// </summary>
        public async Task<DallatoResultObject> Init()
        {
            var serverResult = await this.GetMyProjects_Server();
            // A failed project list is returned as is, and the local tables are left untouched.
            if (serverResult.statusCode != StatusCode.CODE_成功)
            {
                return serverResult;
            }
            ProjectInfoDao pDao = new ProjectInfoDao();
            // Every local project row is deleted before the server list is inserted. Locally kept
            // visit times, counts and QR URLs are lost and reseeded as in the mapping below.
            pDao.DeleteAll();
            pDao.InsertAll(from p in serverResult.data
                           select new ProjectInfo()
                           {
                               create_time = p.create_time,
                               descscription = p.descscription,
                               guid = p.guid,
                               icon_id = p.icon_id,
                               id = p.id,
                               img_ids = p.img_ids,
                               name = p.name,
                               owner_id = p.owner_id,
                               qrcode_img_id = p.qrcode_img_id,
                               status = (byte)p.status,
                               update_time = p.update_time,
                               last_visit_time = p.update_time,
                               member_count = 0,
                               qr_url = ""
                           }, true);
            // Projects are handled one after another: members first, then join requests. Each call
            // reports failure in its result instead of throwing, and those results are ignored, so
            // one failing project does not stop the rest.
            foreach (var pi in serverResult.data)
            {
                await this.UpdateProjectMembers(pi.id);
                await this.UpdateProjectJoinRequests(pi.id);
                Logger.Debug("insert project member:" + pi.name);
                Logger.Debug("insert project join request:" + pi.name);
            }
            // Reported as success once the project list has been stored, whatever the per-project
            // refreshes returned.
            return new DallatoResultObject() { statusCode = StatusCode.CODE_成功 };
        }
        /// <summary>
        /// 创建项目成员加入请求
        /// </summary>
        public async Task<DallatoResultLong> CreateProjectJoinRequest(CreateProjectJoinRequestModel joinRequest)
        {
            // On success, data holds the id of the new join request.
            var createResult = await ApiRestClient.Instance.RestClient.PostAsync<DallatoResultLong>(ApiCreateProjectJoinRequest, joinRequest);
            if (createResult.statusCode == StatusCode.CODE_成功)
            {
                // Copies the new request into the local table by the returned id. The refresh
                // result is ignored.
                await this.UpdateProjectJoinRequest(joinRequest.projectId, createResult.data);
                return createResult;
            }
            else
            {
                // A new result carries only the status and message; data is left at its default.
                return new DallatoResultLong() { statusCode = createResult.statusCode, statusMessage = createResult.statusMessage };
            }
        }
        /// <summary>
        /// 同意加入
        /// </summary>
        public async Task<DallatoResultLong> AllowJoin_Server (AllowJoinModel model)
        {
            // Server only; no local member or join-request table is refreshed here.
            return await ApiRestClient.Instance.RestClient.PostAsync<DallatoResultLong>(ApiAllowJoin, model);
        }
        #endregion
    }
}
