/*
 * Shows the current project's new messages in a hybrid page and routes the page's taps to detail,
 * profile, confirm and join-check actions. Reload loads the new messages and attaches the related
 * notice to each notice-comment message. It sends the list to the page and then marks the messages
 * viewed in the background. Actions that change a message read it again from ProjectMessageService
 * and push it back with "update_message", so the page can redraw that one entry. messId remembers
 * the last message opened through CheckJoinAction, and the back command uses it for a final update
 * before closing.
 */
using Acr.UserDialogs;
using com.dallato.app.Model;
using com.dallato.app.Model.Po;
using com.dallato.app.Pages.Projects;
using com.dallato.app.Po;
using com.dallato.app.Service;
using com.dallato.app.Service.Api;
using System;
using System.Threading.Tasks;
using XLabs.Caching;
using XLabs.Ioc;
using XLabs.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.dallato.app.Pages.Message
{
    public class NoticeExtentions : HybridPageExtention
    {
        private long messId;
        private TitleBar _titleBar;
        public NoticeExtentions():base(CreateTitleBar("组讯通知","返回",""))
        {

            var container = Page as HybridPage.HybridPage;
            _titleBar = container.TitleView as TitleBar;
            // The left title bar command is replaced so that closing first sends the update and
            // raises the close event before the page is popped.
            _titleBar.LeftCommand = new Command(() =>
            {
                try
                {
                    // messId is the message CheckJoinAction last opened; 0 skips the update.
                    if(messId!=0)
                    {
                        CallbackFunction("update_message", ProjectMessageService.Instance.GetMessage(messId));
                    }


                    DoCloseEventHandler();
                    AppHelper.PopPage(Page);
                }
                catch (Exception e)
                {
                    Logger.Debug(e.Message);
                    UserDialogs.Instance.WarnToast("错误", e.Message, 3000);
                }
            });
        }

        protected override string HtmlPageFilename
        {
            get
            {
                return "MessageNew.html";
            }
        }
        public override void RegisterExtentions()
        {
            RegisterCallback("notice_detail", NoticeDetailsAction);
            RegisterCallback("personalInfo_detail", PersonalInfoAction);
            RegisterCallback("manual_confirm", ManualConfirmAction);
            RegisterCallback("on_check_join", CheckJoinAction);
        }

        public Action<string> ManualConfirmAction
        {
            get
            {
                return async (data) =>
                 {
                     try
                     {
                         // data is the message id as decimal text, and an id with no stored
                         // message is ignored.
                         var messageId = long.Parse(data);
                         var message = ProjectMessageService.Instance.GetMessage(messageId);
                         if (message != null)
                         {
                             var result = await NoticeService.Instance.NoticeConfirm(message);
                             if (result.statusCode == StatusCode.CODE_成功)
                             {
                                 ProjectMessageService.Instance.MessageConfirmed(message, true);
                                 // The message is read again after MessageConfirmed so the page
                                 // receives its changed state.
                                 message=ProjectMessageService.Instance.GetMessage(messageId);
                                 CallbackFunction("update_message", message);
                             }
                             else
                             {
                                 UserDialogs.Instance.WarnToast(result.statusMessage, null, 3000);
                             }
                         }
                     }
                     catch(Exception e)
                     {
                         UserDialogs.Instance.WarnToast(e.Message, null, 3000);
                     }


                 };
            }
        }
        public Action<string> CheckJoinAction
        {
            get
            {
                return (data) =>
                {
                    // messId is set before the lookup, so the back command later refreshes this
                    // message.
                    messId = long.Parse(data);
                    var message=ProjectMessageService.Instance.GetMessage(messId);
                    var check = new ProjectAllowJoinExtentions(message.outer_id,message.id);
                    // When the join-check page closes, the message is read again, so whatever that
                    // page changed reaches the list.
                    check.OnClose += (s, e) =>
                      {
                          //刷新本地消息
                          message = ProjectMessageService.Instance.GetMessage(message.id);
                          CallbackFunction("update_message", message);
                      };
                    AppHelper.PushPage(check.Page);
                };
            }
        }
        public Action<string> PersonalInfoAction
        {
            get
            {
                return (data) =>
                {
                    var userId = long.Parse(data);
                    var personInfo = new com.dallato.app.Pages.My.PersonInfoExtentions(userId);
                    AppHelper.PushPage(personInfo.Page);
                };
            }
        }

        public Action<string> NoticeDetailsAction
        {
            get
            {
                return (data) =>
                {
                    var messageId = long.Parse(data);
                    var noticeInfo = new NoticeDetailsExtentions(messageId);
                    // The update is sent as soon as the details page is created. No OnClose
                    // handler is attached, so changes made on the details page are not pushed back
                    // from here.
                    CallbackFunction("update_message", ProjectMessageService.Instance.GetMessage(long.Parse(data)));
                    AppHelper.PushPage(noticeInfo.Page);
                };
            }
        }

        public override void DoLoadFinished()
        {
            base.DoLoadFinished();
            Reload();
        }
        public void Reload()
        {
            // Only messages for ProjectService's CurrentProjectId are loaded.
            var unMessage = ProjectMessageService.Instance.GetNewMessages(ProjectService.Instance.CurrentProjectId);

            foreach(var m in unMessage)
            {
                // For notice-comment messages, the notice found by outer_id is serialized into
                // transient_data, so the list entry carries the notice alongside the comment.
                if(m.type ==(int)ProjectMessageService.MessageType.通知评论)
                {
                    var temp = ProjectMessageService.Instance.GetNoticeMessageByNoticeId(m.outer_id);
                    m.transient_data = serializer.Serialize(temp);

                }
            }
            // The list is sent before the background loop, so the page still shows these as new;
            // they are marked viewed afterwards, off the UI thread.
            CallbackFunction("loaddata",unMessage);
            Task.Run(()=> {
                foreach(var message in unMessage)
                {
                    ProjectMessageService.Instance.MessageViewed(message);
                }
                
            });
        }

    }
}
