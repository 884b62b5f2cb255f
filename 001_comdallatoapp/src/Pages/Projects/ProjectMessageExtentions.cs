/*
 * Runs the current project's message list page, MessageList.html, and turns the page's named
 * actions into service calls and page navigation. These actions cover comments and replies, image
 * viewing, manual confirmation, revoking a notice, opening join requests, notice details and
 * profiles. The list is paged with the shared cursor _lastMessageId. LoadData resets the cursor
 * and refreshes each notice's confirmed and unconfirmed counts from the server before sending
 * "loaddata" with false. LoadMore continues from the cursor without refreshing counts, sends
 * "loaddata" with true and updates the new-message tag. UpdateMessage, DeleteMessage and ResetLoad
 * can be called from outside; they hop to the main thread before touching the page.
 */
using System;
using com.dallato.app.Model;
using com.dallato.app.Service.Api;
using Xamarin.Forms;
using com.dallato.app.Pages.HybridPage;
using System.Collections.Generic;
using com.dallato.app.Po;
using Acr.UserDialogs;
using com.dallato.app.Service;
using com.dallato.app.Model.Project;
using XLabs.Serialization;
using System.Linq;
using com.dallato.app.Service.Api.Sync;
using com.dallato.app.ViewModel.Project;
using com.dallato.app.Model.Po;
using com.dallato.app.Pages.Message;
using com.dallato.app.Pages.My;

namespace com.dallato.app.Pages.Projects
{
    public class ProjectMessageExtentions : HybridPageExtention
    {
        public ProjectMessageExtentions()
        {
            ShowLoading = true;
        }

        /// <summary>
        /// "more" and "reload" handle paging and syncing; the rest open pages or act on a single
        /// message, which is usually identified by its id in data.
        /// </summary>
        public override void RegisterExtentions()
        {
            RegisterCallback("more", MoreAction);
            RegisterCallback("reload", ReloadAction);
            RegisterCallback("view_message", ViewMessageAction);
            RegisterCallback("delete_notice", DeleteNoticeAction);
            RegisterCallback("on_check_join", CheckJoinAction);
            RegisterCallback("notice_detail", NoticeDetailsAction);
            RegisterCallback("on_newmessage", OnNewMessageAction);
            RegisterCallback("personalInfo_detail", PersonalInfoAction);
            RegisterCallback("manual_confirm", ManualConfirmAction);
            RegisterCallback("image_show", ImageShowAction);
            RegisterCallback("message_comment", MessageCommentAction);
            RegisterCallback("reply_comment", ReplyCommentAction);
        }

        public override void DoLoadFinished()
        {
            base.DoLoadFinished();

            // The first page of messages is requested only after the base load handling has run.
            LoadData();
        }

        protected override string HtmlPageFilename
        {
            get
            {
                return "MessageList.html";
            }
        }

        /// <summary>
        /// Comments sent from here are always stamped with the current user as sender and
        /// outer_type CommentType.Message, whatever the page sent for those fields.
        /// </summary>
        public Action<string> MessageCommentAction
        {
            get
            {
                return async data =>
                {
                    try
                    {
                        // data is a CommentInfo as JSON. After the server accepts it, PutComment
                        // is called with the id the server returned, and the resulting model is
                        // sent back to the page. On a non-success status nothing is shown.
                        var comment = serializer.Deserialize<CommentInfo>(data);
                        comment.from_userId = UserService.Instance.CurrentUserId;
                        comment.outer_type = (int)CommentType.Message;

                        DallatoResultLong result = await CommentService.Instance.NewComment_Server(comment);
                        if (result.statusCode == StatusCode.CODE_成功)
                        {
                            CommentInfo commentModel = await CommentService.Instance.PutComment(result.data);
                            CallbackFunction("messagecomment_callback", commentModel);
                        }
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.WarnToast(ex.Message);
                    }
                };
            }
        }

        public Action<string> ReplyCommentAction
        {
            get
            {
                return async data =>
                {
                    try
                    {
                        // data carries the id of the comment being answered and the reply text.
                        // That comment is loaded so the reply can reuse its outer_id.
                        var rpc = serializer.Deserialize<ReplyComment>(data);
                        var com = await CommentService.Instance.PutComment(rpc.commentId);
                        var comment = new CommentInfo();
                        comment.outer_id = com.outer_id;
                        comment.from_userId = com.from_userId;
                        // The reply is addressed to the current user, and its sender is the
                        // original comment's sender, or that comment's recipient if it had one.
                        // For example, an original comment from 5 to 0 gives a reply from 5, while
                        // one from 5 to 7 gives a reply from 7.
                        comment.to_userid = UserService.Instance.CurrentUserId;
                        Logger.Debug(com.to_userid);
                        if (com.to_userid > 0)
                        {
                            comment.from_userId = com.to_userid;
                        }
                        comment.outer_type = (int)CommentType.Message;
                        comment.content = rpc.content;

                        DallatoResultLong result = await CommentService.Instance.NewComment_Server(comment);
                        if (result.statusCode == StatusCode.CODE_成功)
                        {
                            CommentInfo commentModel = await CommentService.Instance.PutComment(result.data);
                            CallbackFunction("replyComment_callback", commentModel);
                        }
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.WarnToast(ex.Message);
                    }
                };
            }
        }

        /// <summary>
        /// Shape of the "reply_comment" payload.
        /// </summary>
        private class ReplyComment
        {
            public long commentId { get; set; }
            public string content { get; set; }
        }

        public Action<string> ImageShowAction
        {
            get
            {
                return data =>
                {
                    try
                    {
                        // The payload names a message and an image. The message body is NoticeInfo
                        // JSON, and its attachment list is opened in the viewer at imgId. An
                        // unknown message id does nothing.
                        var model = serializer.Deserialize<ImageShowModel>(data);
                        var message = ProjectMessageService.Instance.GetMessage(model.messageId);
                        if (message != null)
                        {
                            var noticeInfo = serializer.Deserialize<NoticeInfo>(message.body);
                            var page = new Message.ImgShowExtentions(noticeInfo.attachment,model.imgId);
                            AppHelper.PushPage(page.Page);
                        }
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.WarnToast(ex.Message);
                    }
                };
            }
        }

        private class ImageShowModel
        {
            public long messageId { get; set; }
            public long imgId { get; set; }
        }

        public Action<string> ManualConfirmAction
        {
            get
            {
                return async data =>
                {
                    try
                    {
                        // The server is asked to confirm first. The local message is marked
                        // confirmed only when the server reports success, so a rejected
                        // confirmation leaves local state unchanged.
                        var messageId = long.Parse(data);
                        var message = ProjectMessageService.Instance.GetMessage(messageId);
                        if (message != null)
                        {
                            var result = await NoticeService.Instance.NoticeConfirm(message);
                            if (result.statusCode == StatusCode.CODE_成功)
                            {
                                ProjectMessageService.Instance.MessageConfirmed(message, true);
                            }
                            else
                            {
                                UserDialogs.Instance.WarnToast(result.statusMessage);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.WarnToast(ex.Message);
                    }
                };
            }
        }

        public Action<string> DeleteNoticeAction
        {
            get
            {
                return async data =>
                {
                    try
                    {
                        // Nothing happens unless the user accepts the prompt.
                        var confirm = await Page.DisplayAlert("提示", "你确定撤销这条通知吗？", "确定", "取消");
                        if (!confirm) return;

                        var messageId = long.Parse(data);
                        var message = ProjectMessageService.Instance.GetMessage(messageId);
                        // The server delete uses the message's outer_id, while the local delete
                        // uses the message's own id. A message id that is not found leaves message
                        // null, and the resulting exception ends up in the warning toast.
                        var result = await NoticeService.Instance.DeleteNotice_Server(message.outer_id);
                        if (result.statusCode == StatusCode.CODE_成功)
                        {
                            ProjectMessageService.Instance.DeleteMessage(message.id);
                            await Page.DisplayAlert("提示", "已成功撤销消息", "确定");
                        }
                        else
                        {
                            UserDialogs.Instance.WarnToast("错误", result.statusMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.WarnToast(ex.Message);
                    }
                };
            }
        }

        public Action<string> PersonalInfoAction
        {
            get
            {
                return data =>
                {
                    // data is the user id of the profile to open.
                    var userId = long.Parse(data);

                    var page = new PersonInfoExtentions(userId);
                    AppHelper.PushPage(page.Page);
                };
            }
        }

        public Action<string> CheckJoinAction
        {
            get
            {
                return data =>
                {
                    // A join-request message opens the approval page with isNotification false.
                    var messageId = long.Parse(data);
                    var message = ProjectMessageService.Instance.GetMessage(messageId);
                    if(message != null)
                    {
                        OpenJoinRequest(message, false);
                    }
                };
            }
        }

        public Action<string> OnNewMessageAction
        {
            get
            {
                return data =>
                {
                    var page = new NoticeExtentions();
                    // When the pushed notice page closes, the list is reloaded from the first
                    // page, which also resets the paging cursor.
                    page.OnClose += (s, e) =>
                    {
                        LoadData();
                    };
                    AppHelper.PushPage(page.Page);
                };
            }
        }

        public Action<string> ViewMessageAction
        {
            get
            {
                return data =>
                {
                    try
                    {
                        // Marks one message as viewed. Any failure, including an id that does not
                        // parse, is swallowed with no feedback.
                        var messageId = long.Parse(data);
                        var message = ProjectMessageService.Instance.GetMessage(messageId);
                        if(message != null)
                        {
                            ProjectMessageService.Instance.MessageViewed(message);
                        }
                    }
                    catch
                    {

                    }
                };
            }
        }

        public Action<string> NoticeDetailsAction
        {
            get
            {
                return data =>
                {
                    // Unlike CheckJoinAction, this passes isNotification true when opening the
                    // page.
                    var messageId = long.Parse(data);
                    var message = ProjectMessageService.Instance.GetMessage(messageId);
                    if (message != null)
                    {
                        OpenNotice(message, true);
                    }
                };
            }
        }

        public void OpenJoinRequest(ProjectMessage message, bool isNotification)
        {
            // The page receives both the message's outer_id and its own id; isNotification is
            // passed on to PushPage.
            var page = new ProjectAllowJoinExtentions(message.outer_id, message.id);
            AppHelper.PushPage(page.Page, isNotification);
        }

        public void OpenNotice(ProjectMessage message, bool isNotification)
        {
            try
            {
                // If the details page cannot be built or pushed, the error is only logged and
                // nothing is shown.
                var page = new NoticeDetailsExtentions(message.id);
                AppHelper.PushPage(page.Page, isNotification);
            }
            catch(Exception ex)
            {
                Logger.Debug(ex.Message);
            }
        }

        public Action<string> MoreAction
        {
            get
            {
                return data =>
                {
                    LoadMore();
                };
            }
        }

        public Action<string> ReloadAction
        {
            get
            {
                return data =>
                {
                    try
                    {
                        // This only starts a sync and does not redraw the list itself; an
                        // exception thrown by Update is shown as a toast.
                        SyncService.Instance.Update();
                    }
                    catch(Exception ex)
                    {
                        UserDialogs.Instance.WarnToast(ex.Message);
                    }
                };
            }
        }

        /// <summary>
        /// Paging cursor shared by LoadData and LoadMore: the id of the last message sent to the
        /// page, where 0 asks for the first page.
        /// </summary>
        private long _lastMessageId = 0;

        public void LoadMore()
        {
            // With no current project, the page is told "noproject" and the cursor is not touched.
            var project = ProjectService.Instance.GetCurrentProjectInfo();
            if (project == null)
            {
                CallbackFunction("noproject", "");
                return;
            }
            var messages = ProjectMessageService.Instance.GetMessages(project.id, 20, _lastMessageId);
            try
            {
                if (messages != null && messages.Count > 0)
                {
                    // If a page comes back empty, the cursor stays where it is, so the next "more"
                    // asks for the same slice again.
                    _lastMessageId = messages.Last().id;
                }
                // The true flag marks this as a further page, while LoadData sends false for a
                // fresh list. Counts are not refreshed here, and any exception in this block is
                // swallowed.
                CallbackFunction("loaddata", messages, true);

                LoadNewMessageTag(project.id);
            }
            catch
            {

            }
        }


        public void ResetLoad()
        {
            // Marshals to the main thread so this can be called off the UI thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                CallbackFunction("resetload", "");
            });
        }

        public void UpdateMessage(ProjectMessage message)
        {
            // Refreshes one notice's counts from its user list, then sends the updated message to
            // the page. For example, 5 users with 3 confirmed gives confirmed_count 3 and
            // unconfirmed_count 2, both cast to short. On a non-success status the stored body is
            // sent unchanged.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var notice = serializer.Deserialize<NoticeInfo>(message.body);

                var result = await NoticeService.Instance.GetNoticeUsers_Server(notice.id);
                List<notice_user> users = new List<notice_user>();
                if (result.statusCode == StatusCode.CODE_成功)
                {
                    users = result.data;
                    notice.confirmed_count = (short)users.Where(c => c.confirmed).ToList().Count;
                    notice.unconfirmed_count = (short)users.Where(c => !c.confirmed).ToList().Count;

                    message.body = serializer.Serialize(notice);
                }

                CallbackFunction("update_message", message);

                // The tag uses the current project, not necessarily the message's own project.
                LoadNewMessageTag(ProjectService.Instance.CurrentProjectId);
            });
        }

        public void DeleteMessage(ProjectMessage message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Only tells the page to drop the row; local storage is not touched here.
                CallbackFunction("delete_message", message.id);
            });
        }

        /// <summary>
        /// async void, so callers cannot await it or catch its exceptions. The server is called
        /// once per message, one after another, and the page gets nothing until all of them finish;
        /// 20 messages means 20 sequential calls.
        /// </summary>
        public async void LoadData()
        {
            var project = ProjectService.Instance.GetCurrentProjectInfo();
            if (project == null)
            {
                return;
            }

            // Resetting the cursor first makes this a fresh first page that replaces whatever
            // paging state came before.
            _lastMessageId = 0;
            var messages = ProjectMessageService.Instance.GetMessages(project.id, 20, _lastMessageId);
            List<ProjectMessage> loadedMessages = new List<ProjectMessage>();
            foreach (var message in messages)
            {
                var notice = serializer.Deserialize<NoticeInfo>(message.body);

                // The user list is read again for every message so the confirmed and unconfirmed
                // counts in the stored body can be rewritten before display.
                var result = await NoticeService.Instance.GetNoticeUsers_Server(notice.id);
                List<notice_user> users = new List<notice_user>();
                if (result.statusCode == StatusCode.CODE_成功)
                {
                    users = result.data;

                    notice.confirmed_count = (short)users.Where(c => c.confirmed).ToList().Count;
                    notice.unconfirmed_count = (short)users.Where(c => !c.confirmed).ToList().Count;

                    message.body = serializer.Serialize(notice);
                }
                // Messages whose user list could not be fetched keep their stored counts.
                loadedMessages.Add(message);
            }
            try
            {
                if (loadedMessages != null && loadedMessages.Count > 0)
                {
                    // With nothing loaded the cursor stays 0, so the next "more" fetches the first page
                    // again.
                    _lastMessageId = loadedMessages.Last().id;
                }
                CallbackFunction("loaddata", loadedMessages, false);
            }
            catch(Exception ex)
            {
                Logger.Debug(ex.Message);
            }
        }

        private void LoadNewMessageTag(long projectId)
        {
            try
            {
                // Sends the project's new-message count and the user id of the last message as one
                // object. Errors are logged only.
                var model = new
                {
                    newMessageCount = ProjectMessageService.Instance.GetNewMessageCount(projectId),
                    userId = ProjectMessageService.Instance.GetLastMessageUserId(projectId)
                };
                CallbackFunction("load_newmessage", model);
            }
            catch(Exception ex)
            {
                Logger.Debug(ex.Message);
            }
        }

        protected override string[] DebugActions()
        {
            // The names of the debug actions offered for this page.
            return new[] { "lastId", "data" };
        }

        protected override void DoDebugAction(string action)
        {
            if(action == "lastId")
            {
                // Shows the current paging cursor.
                Page.DisplayAlert("lastId", _lastMessageId.ToString(), "取消");
            }
            else if(action == "data")
            {
                var project = ProjectService.Instance.GetCurrentProjectInfo();
                // Dumps the first 20 stored messages as raw serialized text, starting from 0 and
                // ignoring the current cursor.
                var messages = ProjectMessageService.Instance.GetMessages(project.id, 20, 0);

                AppHelper.PushPage(new TextViewPage(serializer.Serialize(messages)));
            }
        }
    }
}
