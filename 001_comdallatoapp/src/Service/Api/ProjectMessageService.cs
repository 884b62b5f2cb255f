/*
 * Turns sync events into stored project messages: each handler that creates a message builds it
 * with NewMessage, fills in sender, title and a JSON body, and passes it to Save. Save,
 * UpdateMessage and DeleteMessage write through ProjectMessageDao first and then broadcast the
 * message on MessagingCenter, so listeners see each change after it is stored. Deletion is soft:
 * is_deleted is set, and queries skip such rows, through FindMessages or, in GetMessage, an
 * explicit check. Notice bodies are serialized NoticeInfo, so later changes deserialize, edit and
 * reserialize them.
 */
using com.dallato.app.Dao;
using com.dallato.app.Model;
using com.dallato.app.Po;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Serialization;

namespace com.dallato.app.Service.Api
{
    /// <summary>
    /// The project message feed: the sync handlers turn notices, confirmations, comments, join
    /// requests and member changes into stored messages, and every change is announced through
    /// MessagingCenter ("project_message_new" / "_update" / "_delete").
    /// </summary>
    public class ProjectMessageService
    {
        /// <summary>
        /// Stored as a short in message.type; changing a value would make existing rows read as
        /// another kind.
        /// </summary>
        public enum MessageType : short
        {
            项目通知 = 1,
            我创建的通知 = 2,
            项目通知确认 = 3,
            项目加入申请 = 4,
            同意项目加入申请 = 5,
            项目成员 = 6,
            通知评论 = 7
        }

        static ProjectMessageService instance = new ProjectMessageService();

        public static ProjectMessageService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Resolved on each use, so an IJsonSerializer must be registered with Resolver before any
        /// handler runs.
        /// </summary>
        IJsonSerializer Serializer
        {
            get { return Resolver.Resolve<IJsonSerializer>(); }
        }

        #region Sync handlers
        /// <summary>
        /// A notice I received; extra_data keeps my notice_user id, which confirming sends.
        /// </summary>
        public async Task<DallatoResult<ProjectMessage>> Notice_New(long syncLogId, NoticeInfo notice, long subId, DateTime logCreateTime)
        {
            // NoticeMessage uses the notice id as outer_id and the owner as sender.
            var message = NoticeMessage(MessageType.项目通知, syncLogId, notice);
            // GetUserName gives an empty name instead of failing, so the message is saved even
            // when the lookup fails.
            message.from_user_name = await GetUserName(notice.owner_id);
            message.extra_data = subId.ToString();
            message.isAlert = true;
            // Save matches type, project and notice id, so a second Notice_New for the same notice
            // replaces the stored message, including its read state, with this new object.
            return Save(message);
        }

        /// <summary>
        /// A notice I sent: it is read already and has no notice_user id of mine.
        /// </summary>
        public async Task<DallatoResult<ProjectMessage>> Notice_My(long syncLogId, NoticeInfo notice)
        {
            var message = NoticeMessage(MessageType.我创建的通知, syncLogId, notice);
            message.from_user_name = await GetUserName(notice.owner_id);
            // Marked read so it never counts among GetNewMessages.
            message.read_status = true;
            message.read_time = DateTime.Now;
            return Save(message);
        }

        /// <summary>
        /// The notice has gone out: every message of it gets the server's copy.
        /// </summary>
        public async Task<DallatoResultObject> Notice_Sended(long noticeId, long subId)
        {
            // On a server failure that result is returned unchanged and no message is touched.
            var notice = await NoticeService.Instance.GetNotice_Server(noticeId);
            if (notice.statusCode != StatusCode.CODE_成功)
                return notice;
            // Both received and sent messages for this notice id are updated.
            foreach (var message in FindMessages(m => m.outer_id == noticeId).Where(IsNoticeMessage))
            {
                var body = Serializer.Deserialize<NoticeInfo>(message.body);
                // Only status and send_time are copied into the body; the message's own send_time
                // and send_time_string keep their creation values.
                body.status = notice.data.status;
                body.send_time = notice.data.send_time;
                message.body = Serializer.Serialize(body);
                // Each updated message is broadcast on its own.
                UpdateMessage(message);
            }
            return new DallatoResultObject { statusCode = StatusCode.CODE_成功 };
        }

        /// <summary>
        /// Someone confirmed my notice: it counts one more confirmation.
        /// </summary>
        public void Notice_Confirmed_AddUser(long noticeId, long subId)
        {
            var message = GetMySendNoticeMessage(noticeId);
            if (message == null)
                return;
            var notice = Serializer.Deserialize<NoticeInfo>(message.body);
            notice.confirmed_count++;
            // Clamped at 0: confirmed 2 and unconfirmed 5 become 3 and 4, while 3 and 0 become 4
            // and 0.
            notice.unconfirmed_count = (short)Math.Max(0, notice.unconfirmed_count - 1);
            message.body = Serializer.Serialize(notice);
            UpdateMessage(message);
        }

        /// <summary>
        /// Tells me who confirmed my notice; subId is the confirmer's notice_user id.
        /// </summary>
        public async Task<DallatoResultObject> Notice_Confirmed(long syncLogId, long noticeId, long subId, DateTime logCreateTime)
        {
            var mine = GetMySendNoticeMessage(noticeId);
            if (mine == null)
            {
                // Sent from another device: the notice comes from the server.
                var notice = await NoticeService.Instance.GetNotice(noticeId, true);
                if (notice.statusCode != StatusCode.CODE_成功)
                    return notice;
                // Built only for its project_id and body below; it is never saved.
                mine = NoticeMessage(MessageType.我创建的通知, 0, notice.data);
            }
            var users = await NoticeService.Instance.GetNoticeUsers_Server(noticeId);
            // A failed user list (null data) or an unknown subId leaves the sender as id 0 with an
            // empty name, so the title is just 确认了通知.
            var user = users.data == null ? null : users.data.FirstOrDefault(u => u.id == subId);
            var message = NewMessage(MessageType.项目通知确认, syncLogId, mine.project_id, noticeId, logCreateTime);
            message.from_user_id = user == null ? 0 : user.user_id;
            message.from_user_name = user == null ? "" : user.user_name;
            message.title = message.from_user_name + "确认了通知";
            // Carries the body of my notice message, so the confirmation shows the notice.
            message.body = mine.body;
            message.extra_data = subId.ToString();
            // Set true from the start, as in comment, approval and member messages; a received
            // notice gets it only through MessageConfirmed.
            message.op_status = true;
            // Save never merges confirmations, so each confirmation adds a new message.
            return Save(message);
        }

        /// <summary>
        /// I confirmed a notice on another device.
        /// </summary>
        public void Notice_Confirmed_MyConfirm(long noticeId)
        {
            // Only received-notice messages are marked; my sent message for the same notice is
            // left as it is.
            foreach (var message in FindMessages(m => m.outer_id == noticeId && m.type == (short)MessageType.项目通知))
            {
                MessageConfirmed(message, true);
            }
        }

        public async Task<DallatoResultObject> Comment_New(long syncLogId, long projectId, CommentInfo comment, DateTime logCreateTime)
        {
            // Either kind of notice message for the commented notice, used only to borrow its
            // body.
            var notice = GetNoticeMessageByNoticeId(comment.outer_id);
            var message = NewMessage(MessageType.通知评论, syncLogId, projectId, comment.outer_id, logCreateTime);
            message.from_user_id = comment.from_userId;
            // The name sent with the comment wins; only an empty one is looked up.
            message.from_user_name = string.IsNullOrEmpty(comment.from_username) ? await GetUserName(comment.from_userId) : comment.from_username;
            message.title = comment.content;
            // Without a stored notice the body is a NoticeInfo holding only id and project_id, so
            // readers of this body must cope with the other fields being empty.
            message.body = notice == null ? Serializer.Serialize(new NoticeInfo { id = comment.outer_id, project_id = projectId }) : notice.body;
            // The comment id, since outer_id already holds the notice id.
            message.extra_data = comment.id.ToString();
            message.op_status = true;
            return Save(message);
        }

        public Task<DallatoResult<ProjectMessage>> JoinRequest_New(long syncLogId, ProjectJoinRequest request, DateTime logCreateTime)
        {
            var message = NewMessage(MessageType.项目加入申请, syncLogId, request.project_id, request.id, logCreateTime);
            message.from_user_id = request.userid;
            message.from_user_name = request.person_name;
            message.title = request.person_name + "申请加入项目";
            message.body = Serializer.Serialize(request);
            // Nothing to await, so the saved result is wrapped in a completed task.
            return Task.FromResult(Save(message));
        }

        public async Task<DallatoResult<ProjectMessage>> JoinRequest_Allowed(long syncLogId, ProjectJoinRequest request, DateTime logCreateTime)
        {
            var message = NewMessage(MessageType.同意项目加入申请, syncLogId, request.project_id, request.id, logCreateTime);
            message.from_user_id = request.agree_user_id;
            // The approver's name is looked up from agree_user_id; the request carries only the
            // applicant's name.
            message.from_user_name = await GetUserName(request.agree_user_id);
            message.title = "您的项目加入申请已通过";
            message.body = Serializer.Serialize(request);
            message.op_status = true;
            return Save(message);
        }

        /// <summary>
        /// The request is settled: its request messages go.
        /// </summary>
        public Task ClearJoinRequest(long projectId, long joinRequestId)
        {
            // Soft-deletes every join-request message with this project and request id; the
            // approval message (type 同意项目加入申请) stays, and each deletion is broadcast.
            foreach (var message in FindMessages(m => m.project_id == projectId && m.outer_id == joinRequestId && m.type == (short)MessageType.项目加入申请))
            {
                DeleteMessage(message.id);
            }
            return Task.FromResult(0);
        }

        public Task<DallatoResult<ProjectMessage>> Member_New(long syncLogId, ProjectMember member, DateTime logCreateTime)
        {
            // All four member handlers share the type 项目成员 and use the member id as outer_id, so
            // Save merges them: Member_New then Member_Quit for member 7 of project 3 leaves one
            // message, retitled with 退出了项目.
            return Task.FromResult(Save(MemberMessage(syncLogId, member, logCreateTime, "加入了项目")));
        }

        public Task<DallatoResult<ProjectMessage>> Member_Delete(long syncLogId, ProjectMember member, DateTime logCreateTime)
        {
            return Task.FromResult(Save(MemberMessage(syncLogId, member, logCreateTime, "被移出了项目")));
        }

        public Task<DallatoResult<ProjectMessage>> Member_Quit(long syncLogId, ProjectMember member, DateTime logCreateTime)
        {
            return Task.FromResult(Save(MemberMessage(syncLogId, member, logCreateTime, "退出了项目")));
        }

        public Task<DallatoResult<ProjectMessage>> Member_InviteIn(long syncLogId, ProjectMember member, DateTime logCreateTime)
        {
            return Task.FromResult(Save(MemberMessage(syncLogId, member, logCreateTime, "已加入项目")));
        }
        #endregion

        #region Queries
        public ProjectMessage GetMessage(long id)
        {
            // The DAO lookup takes an int id; a soft-deleted row reads as null like a missing one.
            var message = new ProjectMessageDao().Get((int)id);
            return message == null || message.is_deleted ? null : message;
        }

        public ProjectMessage GetMessageBySyncId(long syncLogId)
        {
            // The first live match in DAO order; null when none.
            return FindMessages(m => m.sync_log_id == syncLogId).FirstOrDefault();
        }

        public ProjectMessage GetMySendNoticeMessage(long noticeId)
        {
            return FindMessages(m => m.outer_id == noticeId && m.type == (short)MessageType.我创建的通知).FirstOrDefault();
        }

        public ProjectMessage GetNoticeMessageByNoticeId(long noticeId)
        {
            // The first live received or sent notice message for this notice id.
            return FindMessages(m => m.outer_id == noticeId).FirstOrDefault(IsNoticeMessage);
        }

        /// <summary>
        /// Newest first; lastId 0 starts from the newest, otherwise the page goes on below lastId.
        /// </summary>
        public List<ProjectMessage> GetMessages(long projectId, int count, long lastId)
        {
            // Paging is by id: lastId 50 with count 20 gives up to 20 messages with ids below 50,
            // newest first, while lastId 0 starts at the newest.
            var messages = FindMessages(m => m.project_id == projectId);
            if (lastId > 0)
                messages = messages.Where(m => m.id < lastId);
            return messages.OrderByDescending(m => m.id).Take(count).ToList();
        }

        /// <summary>
        /// Unread messages, of one project or (projectId 0) of all.
        /// </summary>
        public IEnumerable<ProjectMessage> GetNewMessages(long projectId)
        {
            // projectId 0 means every project; ToList takes a snapshot, ordered newest first.
            return FindMessages(m => !m.read_status && (projectId == 0 || m.project_id == projectId)).OrderByDescending(m => m.id).ToList();
        }

        public int GetNewMessageCount(long projectId)
        {
            return GetNewMessages(projectId).Count();
        }

        public long GetLastMessageUserId(long projectId)
        {
            // The sender of the newest unread message, or 0 when nothing is unread.
            var message = GetNewMessages(projectId).FirstOrDefault();
            return message == null ? 0 : message.from_user_id;
        }
        #endregion

        #region Updates
        public void MessageViewed(ProjectMessage message)
        {
            // read_status is the only flag GetNewMessages checks, so this drops the message from
            // the unread count.
            message.read_status = true;
            message.read_time = DateTime.Now;
            UpdateMessage(message);
        }

        public void MessageConfirmed(ProjectMessage message, bool confirmed)
        {
            message.op_status = confirmed;
            UpdateMessage(message);
        }

        /// <summary>
        /// Changes should go through here or Save so that listeners hear of them; writing through
        /// the DAO alone sends nothing.
        /// </summary>
        public void UpdateMessage(ProjectMessage message)
        {
            new ProjectMessageDao().Update(message);
            Send(MessagingConstans.Message_ProjectMessageService_Update, message);
        }

        public void DeleteMessage(long id)
        {
            // A missing or already deleted id does nothing and broadcasts nothing.
            var message = GetMessage(id);
            if (message == null)
                return;
            message.is_deleted = true;
            new ProjectMessageDao().Update(message);
            Send(MessagingConstans.Message_ProjectMessageService_Delete, message);
        }
        #endregion

        IEnumerable<ProjectMessage> FindMessages(Func<ProjectMessage, bool> predicate)
        {
            // Reads the whole table and filters in memory; the result is lazy, so it is evaluated
            // only when enumerated.
            return new ProjectMessageDao().FindAll().Where(m => !m.is_deleted).Where(predicate);
        }

        static bool IsNoticeMessage(ProjectMessage message)
        {
            return message.type == (short)MessageType.项目通知 || message.type == (short)MessageType.我创建的通知;
        }

        ProjectMessage NewMessage(MessageType type, long syncLogId, long projectId, long outerId, DateTime sendTime)
        {
            // received_time is this device's local clock; send_time_string is fixed here in
            // yyyy-MM-dd HH:mm form.
            return new ProjectMessage
            {
                type = (short)type,
                sync_log_id = syncLogId,
                project_id = projectId,
                outer_id = outerId,
                send_time = sendTime,
                send_time_string = sendTime.ToString("yyyy-MM-dd HH:mm"),
                received_time = DateTime.Now
            };
        }

        /// <summary>
        /// The body holds the full notice JSON, which Notice_Sended and Notice_Confirmed_AddUser
        /// edit later.
        /// </summary>
        ProjectMessage NoticeMessage(MessageType type, long syncLogId, NoticeInfo notice)
        {
            var message = NewMessage(type, syncLogId, notice.project_id, notice.id, notice.send_time);
            message.from_user_id = notice.owner_id;
            message.title = notice.title;
            message.body = Serializer.Serialize(notice);
            return message;
        }

        ProjectMessage MemberMessage(long syncLogId, ProjectMember member, DateTime logCreateTime, string action)
        {
            var message = NewMessage(MessageType.项目成员, syncLogId, member.project_id, member.id, logCreateTime);
            message.from_user_id = member.user_id;
            message.from_user_name = member.name;
            message.title = member.name + action;
            message.body = Serializer.Serialize(member);
            message.op_status = true;
            return message;
        }

        /// <summary>
        /// Callers never fail on names: an unknown user or any exception gives an empty string.
        /// </summary>
        async Task<string> GetUserName(long userId)
        {
            try
            {
                var user = await UserService.Instance.GetUserIntro(userId);
                return user == null ? "" : user.name;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// A message of the same kind about the same object is updated in place, so a sync log
        /// applied twice makes no second message.
        /// </summary>
        DallatoResult<ProjectMessage> Save(ProjectMessage message)
        {
            var dao = new ProjectMessageDao();
            // Confirmations and comments are always inserted, since several can share one notice
            // id; every other type reuses the first live message with the same type, project and
            // outer_id.
            var old = message.type == (short)MessageType.项目通知确认 || message.type == (short)MessageType.通知评论 ? null
                : FindMessages(m => m.type == message.type && m.project_id == message.project_id && m.outer_id == message.outer_id).FirstOrDefault();
            if (old != null)
            {
                // Takes the old row's id so Update overwrites it; none of the old row's fields,
                // such as read state, are carried over.
                message.id = old.id;
                dao.Update(message);
                Send(MessagingConstans.Message_ProjectMessageService_Update, message);
            }
            else
            {
                dao.Insert(message);
                Send(MessagingConstans.Message_ProjectMessageService_New, message);
            }
            // Reports success whenever the DAO call returns.
            return new DallatoResult<ProjectMessage> { statusCode = StatusCode.CODE_成功, data = message };
        }

        void Send(string name, ProjectMessage message)
        {
            // Sent with ProjectMessageService as sender type and ProjectMessage as argument type;
            // subscribers must use those same types to receive it.
            MessagingCenter.Send(this, name, message);
        }
    }
}
