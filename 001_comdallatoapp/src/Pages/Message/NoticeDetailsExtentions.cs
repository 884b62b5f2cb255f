/*
 * Shows one project notice message in a hybrid HTML page and lets the user confirm or revoke it
 * from the title bar. The constructor loads the message from ProjectMessageService and decides
 * which title bar action to offer; RevokeOrConfirm records that choice for the shared
 * RightCommand. After the HTML loads, Reload re-reads the message, fetches the notice's recipients
 * from the server and splits them into confirmed and unconfirmed lists. Page callbacks post
 * comments and replies, open attachments in ImgShowExtentions and open a member's profile, and
 * each successful comment is sent back to the page and the stored message is updated.
 */
using Acr.UserDialogs;
using com.dallato.app.Model;
using com.dallato.app.Model.Po;
using com.dallato.app.Pages.My;
using com.dallato.app.Po;
using com.dallato.app.Service;
using com.dallato.app.Service.Api;
using System;
using System.Linq;
using XLabs.Caching;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.dallato.app.Pages.Message
{
    public class NoticeDetailsExtentions : HybridPageExtention
    {
        /// <summary>
        /// Shape of the JSON the page sends with "reply_comment": the id of the comment being
        /// answered and the reply text.
        /// </summary>
        class ReplyComment
        {
            public long commentId { get; set; }
            public string content { get; set; }
        }

        /// <summary>
        /// Shape of the "image_show" payload: which message's attachments to open and which image
        /// was tapped.
        /// </summary>
        class ImageShowModel
        {
            public long messageId { get; set; }
            public long imgId { get; set; }
        }
        private TitleBar _titleBar;
        private Label _lbConfirm;

        private ProjectMessage message;

        /// <summary>
        /// true makes the title bar command confirm the notice, and false (the default) makes it
        /// take the revoke path.
        /// </summary>
        bool RevokeOrConfirm;

        public NoticeDetailsExtentions(long messageId):base(CreateTitleBar("组讯详情","返回",""))
        {

            // Any exception during setup is only written to the debug log, so the page still
            // opens, but every step after the failing one is skipped, including attaching
            // RightCommand.
            try
            {
                message = ProjectMessageService.Instance.GetMessage(messageId);
                var container = Page as HybridPage.HybridPage;
                _titleBar = container.TitleView as TitleBar;
                _lbConfirm = new Label() { TextColor = Color.White, HorizontalOptions = LayoutOptions.CenterAndExpand };
                // A message with no extra_data and of type 我创建的通知 gets the 撤销 button while
                // op_status is false. Every other message is treated as a received notice whose
                // body holds NoticeInfo JSON.
                if (string.IsNullOrEmpty(message.extra_data) && message.type == (int)ProjectMessageService.MessageType.我创建的通知)
                {
                    //草稿撤销发送过的
                    if (!message.op_status)
                    {
                        RevokeOrConfirm = false;
                        _lbConfirm.Text = "撤销";
                        _titleBar.RightView = new Frame() { Padding = new Thickness(8, 3, 8, 3), BackgroundColor = Color.FromHex("#64a0d7"), HorizontalOptions = LayoutOptions.EndAndExpand, InputTransparent = true, HasShadow = false, Content = _lbConfirm };
                    }
                }
                else
                {
                    NoticeInfo noticeInfo = Deserialize<NoticeInfo>(message.body);
                    // Only notices whose NoticeInfo sets manual_confirmation and whose op_status
                    // is still false get the 确定 button.
                    if (!message.op_status && noticeInfo.manual_confirmation)
                    {
                        RevokeOrConfirm = true;
                        _lbConfirm.Text = "确定";
                        // InputTransparent keeps the frame from taking touches itself.
                        _titleBar.RightView = new Frame() { Padding = new Thickness(8, 3, 8, 3), BackgroundColor = Color.FromHex("#64a0d7"), HorizontalOptions = LayoutOptions.EndAndExpand, InputTransparent = true, HasShadow = false, Content = _lbConfirm };
                    }
                }
                _titleBar.RightCommand = new Command(async () =>
                {
                    try
                    {
                        if (RevokeOrConfirm)
                        {
                            // Blocks a second tap while the confirm request is in flight; it is
                            // reset when the request fails, as the page closes on every other path.
                            if (IsSubmiting) return;
                            IsSubmiting = true;
                            // The server is asked first, and the local copy is marked confirmed
                            // only after a success status comes back.
                            var result = await NoticeService.Instance.NoticeConfirm(message);
                            if (result.statusCode == StatusCode.CODE_成功)
                            {
                                ProjectMessageService.Instance.MessageConfirmed(message, true);
                            }
                            else
                            {
                                // A refused confirmation keeps the page open and says why.
                                IsSubmiting = false;
                                UserDialogs.Instance.WarnToast("错误", result.statusMessage, 3000);
                                return;
                            }
                            DoCloseEventHandler();
                            AppHelper.PopPage(Page);
                        }
                        else
                        {
                            // Revoking asks the user first, and cancelling returns without any
                            // server call.
                            var result = await Page.DisplayAlert("提示", "你确定撤销这条通知吗?", "确定", "取消");
                            if (!result)
                            {
                                return;
                            }
                            // The server call takes outer_id, while the local delete below takes
                            // id. The local row is removed only after the server reports success.
                            var deleteResult = await NoticeService.Instance.DeleteNotice_Server(message.outer_id);
                            if (deleteResult.statusCode == StatusCode.CODE_成功)
                            {
                                ProjectMessageService.Instance.DeleteMessage(message.id);

                                await Page.DisplayAlert("提示", "已成功撤销消息", "确定");
                                DoCloseEventHandler();
                                AppHelper.PopPage(Page);
                            }
                            else
                            {
                                UserDialogs.Instance.WarnToast("错误", deleteResult.statusMessage, 3000);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception on either path also clears IsSubmiting, so confirming can
                        // be tried again.
                        IsSubmiting = false;
                        UserDialogs.Instance.WarnToast("错误", ex.Message, 3000);
                    }

                });
            }
            catch(Exception e)
            {
                Logger.Debug(e.Message);
            }

        }

        protected override string HtmlPageFilename
        {
            get
            {
                return "NoticeViewRecord.html";
            }
        }
        /// <summary>
        /// Pops the page without calling DoCloseEventHandler, unlike the title bar actions.
        /// </summary>
        public override bool OnBackButtonPress()
        {
            AppHelper.PopPage(Page);
            return false;
        }
        /// <summary>
        /// Each name is the one the HTML page uses to call into C#, and each handler receives the
        /// page's raw string payload.
        /// </summary>
        public override void RegisterExtentions()
        {
            RegisterCallback("personalInfo_detail", PersonalInfoAction);
            RegisterCallback("image_show", ImageShowAction);
            RegisterCallback("message_comment", MessageCommentAction);
            RegisterCallback("reply_comment", ReplyCommentAction);
        }
        public Action<string> MessageCommentAction
        {
            get
            {
                // The handler is async void, so this try block is the only place its errors are
                // caught, and they surface as a toast.
                return async (data) =>
                {
                    try
                    {
                        // The page supplies the comment fields as JSON. The sender and outer_type
                        // are overwritten here, whatever the page sent.
                        var comment = serializer.Deserialize<CommentInfo>(data);
                        comment.from_userId = UserService.Instance.CurrentUserId;
                        comment.outer_type = (int)CommentType.Message;

                        var result = await CommentService.Instance.NewComment_Server(comment);
                        if (result.statusCode == StatusCode.CODE_成功)
                        {
                            // The comment data returned by the server goes through PutComment, and
                            // the CommentInfo it yields is what the page receives.
                            var info = await CommentService.Instance.PutComment(result.data);
                            CallbackFunction("messagecomment_callback", info);
                            // The message is read again by id and passed to UpdateMessage after
                            // each successful comment.
                            ProjectMessageService.Instance.UpdateMessage(ProjectMessageService.Instance.GetMessage(message.id));
                        }

                    }
                    catch (Exception e)
                    {
                        UserDialogs.Instance.WarnToast(e.Message, null, 3000);
                    }
                };
            }
        }
        public Action<string> ReplyCommentAction
        {
            get
            {
                return async (data) =>
                {
                    try
                    {
                        ReplyComment replyComment = serializer.Deserialize<ReplyComment>(data);
                        // PutComment with the comment id gives the comment being answered, whose
                        // ids fill the new reply.
                        var reply = await CommentService.Instance.PutComment(replyComment.commentId);
                        var newComment = new CommentInfo();
                        newComment.outer_id = reply.outer_id;
                        newComment.from_userId = reply.from_userId;
                        // to_userid is always the current user. from_userId is the answered
                        // comment's to_userid when that is positive, otherwise its from_userId.
                        // For example, answering a comment with from_userId 5 and to_userid 0
                        // gives 5, and with to_userid 9 it gives 9.
                        newComment.to_userid = UserService.Instance.CurrentUserId;
                        Logger.Debug(reply.to_userid);
                        if (reply.to_userid > 0)
                        {
                            newComment.from_userId = reply.to_userid;
                        }
                        newComment.outer_type = (int)CommentType.Message;
                        newComment.content = replyComment.content;
                        var result = await CommentService.Instance.NewComment_Server(newComment);
                        if (result.statusCode == StatusCode.CODE_成功)
                        {
                            var comment = await CommentService.Instance.PutComment(result.data);
                            CallbackFunction("replyComment_callback", comment);
                            ProjectMessageService.Instance.UpdateMessage(ProjectMessageService.Instance.GetMessage(message.id));
                        }

                    }
                    catch (Exception e)
                    {
                        UserDialogs.Instance.WarnToast(e.Message, null, 3000);
                    }
                };
            }
        }

        public Action<string> ImageShowAction
        {
            get
            {
                return (data) =>
                {
                    try
                    {
                        // The message id comes from the page rather than from the message field,
                        // and an id with no stored message does nothing.
                        ImageShowModel showModel = serializer.Deserialize<ImageShowModel>(data);
                        var notice = ProjectMessageService.Instance.GetMessage(showModel.messageId);
                        if (notice != null)
                        {
                            //获取附件列表
                            var noticeInfo = serializer.Deserialize<NoticeInfo>(notice.body);
                            // The attachment string from the notice body is handed to the image
                            // page as is, together with the tapped image id.
                            var showInfo = new ImgShowExtentions(noticeInfo.attachment, showModel.imgId);
                            AppHelper.PushPage(showInfo.Page, true);
                        }

                    }
                    catch (Exception e)
                    {
                        UserDialogs.Instance.WarnToast(e.Message, null, 3000);
                    }
                };
            }
        }

        public Action<string> PersonalInfoAction
        {
            get
            {
                return (data) =>
                {
                    // data must be the user id in decimal text, and long.Parse throws on anything
                    // else.
                    var userId = long.Parse(data);
                    var personInfo = new My.PersonInfoExtentions(userId);
                    AppHelper.PushPage(personInfo.Page, true);
                };
            }
        }

        public override void DoLoadFinished()
        {
            base.DoLoadFinished();

            Reload();
        }
        /// <summary>
        /// Reads the message again by id so the page gets the latest stored copy. It then asks the
        /// server for recipients using the id held in the body's NoticeInfo rather than the message
        /// id.
        /// </summary>
        public async void Reload()
        {
            try
            {
                message = ProjectMessageService.Instance.GetMessage(message.id);

                var noticeInfo = serializer.Deserialize<NoticeInfo>(message.body);

                var result = await NoticeService.Instance.GetNoticeUsers_Server(noticeInfo.id);
                if (result.statusCode == StatusCode.CODE_成功)
                {
                    var users = result.data;
                    // Each user lands in exactly one list by the confirmed flag; for example, 3
                    // users with 2 confirmed give read 2 and unread 1.
                    var readList = users.Where(t => t.confirmed).ToList();
                    var unReadList = users.Where(t => !t.confirmed).ToList();
                    CallbackFunction("loaddata", new { msg=message, read= readList, unread= unReadList});
                }
                else
                {
                    UserDialogs.Instance.WarnToast("错误", result.statusMessage, 3000);
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.WarnToast("错误", ex.Message, 3000);
            }
        }


    }
}
