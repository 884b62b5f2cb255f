/*
 * Backs a hybrid HTML page for composing and sending a notice. The constructor builds a
 * NoticeSendModel with defaults: one notice type, send now, manual confirmation and the current
 * project. It can also add one preselected recipient, then wires the title bar's send command.
 * RegisterExtentions maps the page's named callbacks to actions that either write into that model
 * or open helper pages, whose finish events update the model and report back through
 * CallbackFunction. Attachment ids live in a separate list that uploads fill and deletions trim,
 * and DoLoadFinished sends the preselected member to the page once loading ends.
 */
using com.dallato.app;
using com.dallato.app.Pages;
using com.dallato.app.Pages.HybridPage;
using com.dallato.app.Pages.Message;
using com.dallato.app.Pages.Sys;
using com.dallato.app.Po;
using com.dallato.app.Service;
using com.dallato.app.ViewModel.Project;
using com.dallato.Model.Notice;
using PCLStorage;
using System.Collections.Generic;
using System.Linq;
using System;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Platform.Services.Media;
using XLabs.Serialization;
using Acr.UserDialogs;
using com.dallato.app.Model;

namespace com.dallato.app.Pages.Message
{
    /// <summary>
    /// Code-behind for SendNotice.html that keeps a NoticeSendModel in step with the page's
    /// callbacks and sends it from the title bar's right button. attachmentIds holds the uploaded
    /// attachment ids, and it becomes the model's attachment list only at send time.
    /// </summary>
    public class MessageExtentions : HybridPageExtention
    {
        private TitleBar _titleBar;
        private string _imageFile;
        private NoticeSendModel _sendModel;
        List<long> attachmentIds;
        /// <summary>
        /// Set only when the constructor receives a positive userId; otherwise it stays null, and
        /// DoLoadFinished passes that null to the page's loaddata callback.
        /// </summary>
        private ProjectMember pm;
        /// <summary>
        /// userId defaults to 0, which means no preselected recipient; any positive id is looked up
        /// in the current project and added as the first recipient.
        /// </summary>
        public MessageExtentions(long userId=0)
            : base(HybridPageExtention.CreateTitleBar("", "取消", "发送"))
        {

                        // Every exception in the setup below is caught by the outer handler and
                        // only logged, so a failure stops the remaining steps, such as the title
                        // bar wiring, without failing construction.
                        try
            {
                attachmentIds = new List<long>();
                _sendModel = new NoticeSendModel();
                _sendModel.manual_confirmation = true;
                _sendModel.users = new List<SendNoticeUser>();
                _sendModel.attachments = new List<long>();
                _sendModel.noticeTypes = new List<string>();
                // The notice type list holds this single entry until NoticeTypeAction replaces the
                // whole list with the page's selection.
                _sendModel.noticeTypes.Add("入戏");
                _sendModel.sendTime = DateTime.Now;
                _sendModel.isSendNow = true;
                _sendModel.content = "";
                _sendModel.projectId = ProjectService.Instance.CurrentProjectId;  
                if(userId>0)
                {
                    // The member's id, phone number and name are copied into the recipient entry;
                    // if the lookup yields null, dereferencing pm throws into the outer catch and
                    // the title bar is never set up.
                    pm = ProjectService.Instance.GetProjectMemberByUser(ProjectService.Instance.CurrentProjectId, userId);
                    _sendModel.users.Add(new SendNoticeUser{
                                           userId=pm.user_id,
                                           phoneNumber=pm.phone_num,
            userName=pm.name
                    });
                }
                // The cast yields null when Page is not a HybridPage, and reading TitleView on
                // that null throws into the outer catch; the null check below covers only a
                // TitleView that is not a TitleBar.
                var p = Page as HybridPage.HybridPage;
                _titleBar = p.TitleView as TitleBar;
                var pmodel=ProjectService.Instance.GetCurrentProjectInfo();
                if (_titleBar != null)
                {

                    // Without current project info the title falls back to a fixed caption, the
                    // right icon is hidden and no send command is attached, so the page has no way
                    // to submit.
                    if(pmodel==null)
                    {
                        _titleBar.Title = "发送通知";
                        _titleBar.RightIcon = AweIcon.noicon;
                    }
                    else
                    {
                        _titleBar.Title = pmodel.name;
                        _titleBar.RightCommand = new Command(async () =>
                        {
                            // IsSubmiting blocks a second tap while a send is in flight; every
                            // early exit below clears it again except the success path, which
                            // leaves the page instead.
                            if (IsSubmiting)
                                return;
                            try
                            {
                                IsSubmiting = true;
                                UserDialogs.Instance.ShowLoading("发送中...");
                                // AttachmentChangeAction replaces attachmentIds with a new list rather
                                // than editing it. The model's list is therefore reassigned here
                                // so that it reflects deletions made after construction.
                                _sendModel.attachments = attachmentIds;
                                Logger.Debug(_sendModel.users.Count.ToString());
                                Logger.Debug(_sendModel.content);
                                // Recipients are checked before content, so a notice with neither
                                // recipients nor content reports only the missing recipients.
                                if (_sendModel.users.Count <= 0)
                                {
                                    UserDialogs.Instance.HideLoading();
                                    await Page.DisplayAlert("提示", "请选择接收人", "确定");
                                    IsSubmiting = false;
                                    return;
                                }
                                // Either text or at least one attachment is enough; for example,
                                // empty content with one uploaded id passes.
                                if (string.IsNullOrEmpty(_sendModel.content) && _sendModel.attachments.Count <= 0)
                                {
                                    UserDialogs.Instance.HideLoading();
                                    await Page.DisplayAlert("提示", "请填写通知内容或添加附件", "确定");
                                    IsSubmiting = false;
                                    return;
                                }
                                var result= await NoticeService.Instance.SendNotice(_sendModel);
                                // On a non-success status code the loading dialog is hidden, the
                                // guard is cleared and the server's message is shown, which leaves
                                // the page open for another attempt.
                                if (result.statusCode == StatusCode.CODE_成功)
                                {
                                    UserDialogs.Instance.HideLoading();
                                    await Page.DisplayAlert("提示", "发送成功", "确定");
                                    AppHelper.PopPage(Page);
                                    return;
                                }
                                else
                                {
                                    UserDialogs.Instance.HideLoading();
                                    IsSubmiting = false;
                                    UserDialogs.Instance.WarnToast ("错误", result.statusMessage, 3000);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Exceptions from the dialogs or the service call land here, so
                                // the loading dialog is dismissed and the guard released on that
                                // path too.
                                UserDialogs.Instance.HideLoading();
                                Logger.Debug(ex.Message);
                                IsSubmiting = false;
                                UserDialogs.Instance.WarnToast ("错误", ex.Message, 3000);
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
                IsSubmiting = false;
            }
          
        }



        /// <summary>
        /// Supplies, through the base class override, the HTML file this extension's page is built
        /// from.
        /// </summary>
        protected override string HtmlPageFilename
        {
            get
            {
                return "SendNotice.html";
            }
        }

        /// <summary>
        /// Each name must match the string the HTML page uses when invoking the callback, spelling
        /// included, as with attarchment_change.
        /// </summary>
        public override void RegisterExtentions()
        {

            RegisterCallback("select_user", SelectUserAction);
            RegisterCallback("sendTime_notice", EditSendTimeAction);
            RegisterCallback("enclosure_notice", EnclosureAction);
            RegisterCallback("noticetype_change", NoticeTypeAction);
            RegisterCallback("content_change", ContentChangeAction);
            RegisterCallback("project_change", ProjectChangeAction);
            RegisterCallback("attarchment_change", AttachmentChangeAction);
            RegisterCallback("manual_confirm_change", ManualConfirmAction);
            RegisterCallback("image_show", ImageShowAction);


        }



        public Action<string> AttachmentChangeAction
        {
            get
            {
                // data is the attachment id as a decimal string. The page gets
                // attarchmentchange_callback with that id when the attachment was removed, and
                // with an empty string when the user cancelled or parsing failed, so it can tell
                // whether to drop the item.
                return async (data) =>
                {
                    if(string.IsNullOrEmpty(data))
                    {
                        await Page.DisplayAlert("提示", "信息有误", "确定");
                        return;
                    }
                    try
                    {
                        var result = await Page.DisplayAlert("提示", "是否确认删除此附件？", "确认", "取消");
                        if(result)
                        {
                            IsDirty = true;
                            Logger.Debug(attachmentIds.Count.ToString());
                            // Every entry equal to the parsed id is removed, so [5, 8, 5] with
                            // data "5" becomes [8]; a non-numeric string makes long.Parse throw
                            // into the catch below.
                            attachmentIds = attachmentIds.Where(s => s != long.Parse(data)).ToList();
                            Logger.Debug(attachmentIds.Count.ToString());
                            CallbackFunction("attarchmentchange_callback", data);
                        }
                        else
                        {
                            CallbackFunction("attarchmentchange_callback", "");
                        }
                    }
                    catch (Exception)
                    {
                        CallbackFunction("attarchmentchange_callback","");
                    }
                };

            }
        }


		/// <summary>
		/// Shape of the JSON that image_show sends: imgId carries a numeric id as text, and
		/// attachments is passed unchanged to ImgShowExtentions.
		/// </summary>
		private class ImageShowModel
		{
			public string attachments{get;set;}
			public string imgId{get;set;}
		}

		public Action<string> ImageShowAction
		{
			get
			{
				return (data) =>
				{
					try{
						// Deserialization or long.Parse failures are caught below, logged and
						// shown as a toast instead of opening the viewer.
						var m=this.Deserialize<ImageShowModel>(data);
					var page=new ImgShowExtentions(m.attachments,long.Parse(m.imgId));
						AppHelper.PushPage(page.Page, false);
					}
					catch(Exception ex)
					{
						Logger.Debug(ex.Message);
						UserDialogs.Instance.WarnToast(ex.Message, null, 3000);
					}
				};
			}
		}

        public Action<string> NoticeTypeAction
        {
            get
            {
                return (data) =>
                {
                    IsDirty = true;
                    // The page sends a JSON string array that replaces the whole list, the default
                    // entry included; a malformed payload throws out of this lambda because
                    // nothing here catches it.
                    _sendModel.noticeTypes = this.serializer.Deserialize<List<string>>(data);
                 };

            }
        }

        public Action<string> ContentChangeAction
        {
            get {
                return (data) =>
                {
                    IsDirty = true;
                    // The raw text is stored as-is; an empty string is accepted here and is only
                    // checked at send time, together with the attachments.
                    _sendModel.content = data;
                };
                 
            }
        }


        public Action<string> ProjectChangeAction
        {
            get
            {
                return (data) =>
                {
                    try
                    {
                        // A value that does not parse keeps the previous projectId; unlike the
                        // other model callbacks, this one does not set IsDirty.
                        _sendModel.projectId = long.Parse(data);
                    }
                    catch(Exception e)
                    {
                        Logger.Debug(e.Message);
                    }
                };

            }
        }


        public Action<string> ManualConfirmAction
        {
            get
            {
                return (data) =>
                {
                    IsDirty = true;
                    // bool.Parse accepts only true or false, in any letter case; any other text
                    // throws, since nothing here catches it.
                    _sendModel.manual_confirmation = bool.Parse(data);
                };

            }
        }


        public Action<string> SelectUserAction
        {
            get
            {
               return (data) =>
                    {
                        // The current recipients and project are handed to the selection page so
                        // it can open with them; a new handler is attached each time this action
                        // runs.
                        var page=new SelectUserExtentions(_sendModel.users,_sendModel.projectId);
                        page.OnSelectUserFinish += SelectUser_OnSelectUserFinish;

                        AppHelper.PushPage(page.Page, true);
                    };

            }
        }

        /// <summary>
        /// Runs when the selection page finishes. It switches the notice to the project chosen
        /// there, shows that project's name in the title, replaces the recipients with the
        /// deserialized selection and echoes them to the HTML page. The steps run in order inside a
        /// catch that swallows everything, so a failure partway keeps the assignments already made
        /// and sends no callback.
        /// </summary>
        void SelectUser_OnSelectUserFinish(object sender, EventArgs e)
        {
            try{
                IsDirty=true;
                var users=(e as SelectUserExtentions.SelectUserEventArgs).SelectedUsers;
                var project=(e as SelectUserExtentions.SelectUserEventArgs).projectInfo;

                _sendModel.projectId=project.id;

                _titleBar.Title=project.name;
                _sendModel.users =
                                    this.serializer.Deserialize<List<SendNoticeUser>>(users);
                                CallbackFunction("selectuser_callback", _sendModel.users);
            }
            catch{}
        }

        public Action<string> EditSendTimeAction
        {
            get
            {
                return (data) =>
                {
                    // Shows the stored time only for a scheduled notice. Otherwise it shows the
                    // same "send now" text that SendRetime_OnSendTimeFinish checks for.
                    var initdata = _sendModel.sendTime.ToString();
                    if (_sendModel.isSendNow)
                        initdata = "立即发送";

                    var page=new SendRetimePage  (initdata);
                    page.OnSendTimeFinish += SendRetime_OnSendTimeFinish;

                    AppHelper.PushPage(page, true);
                };

            }
        }


        void SendRetime_OnSendTimeFinish(object sender, EventArgs e)
        {
            IsDirty = true;
            var date = (e as SendRetimePage.SendTimeEventArges).sendTime;

            // The fixed text is the value the time page returns for an immediate send; any other
            // string is parsed with DateTime.Parse under the current culture and marks the notice
            // as scheduled.
            if (date == "立即发送")
            {
                _sendModel.sendTime = DateTime.Now;
                _sendModel.isSendNow = true;
            }
            else
            {
                _sendModel.sendTime = DateTime.Parse(date);
                _sendModel.isSendNow = false;
            }
            // The page receives the same string that came back from the time page, either the
            // immediate-send text or the chosen time.
            CallbackFunction("editSendTime_callback", date);
        }

        public Action<string> EnclosureAction
        {
            get
            {
                return async (data) =>
                {
                    Logger.Debug(attachmentIds.Count.ToString());
                                // Checks the limit of 9 before opening the picker, so no photo is
                                // taken or uploaded once the limit is reached. Each successful
                                // upload adds exactly one id.
                                if(attachmentIds.Count>=9)
                                {
                                    await Page.DisplayAlert("提示", "图片最多能上传9张", "确定");
                                    return;
                                }
                                // A null result from a dismissed sheet and the cancel button both
                                // end the action before the picker is resolved.
                                var action =
                                      await
                                      Page.DisplayActionSheet(null, "取消", null, "拍照", "选取现有的");
                                if (action == "取消" || action == null)
                                    return;

                                var _mediaPicker = Resolver.Resolve<IMediaPicker>();


                                try
                                {
                                    XLabs.Platform.Services.Media.MediaFile media = null;
                                    switch (action)
                                    {
                                        case "拍照":
                                            // The camera and gallery paths use identical options:
                                            // the front camera and a 400-pixel maximum dimension.
                                            CameraMediaStorageOptions opts = new CameraMediaStorageOptions
                                            {
                                                DefaultCamera = CameraDevice.Front,
                                                MaxPixelDimension = 400
                                            };
                                            media = (
                                                await _mediaPicker.TakePhotoAsync(opts));
                                            break;
                                        case "选取现有的":
                                            CameraMediaStorageOptions opts1 = new CameraMediaStorageOptions
                                            {
                                                DefaultCamera = CameraDevice.Front,
                                                MaxPixelDimension = 400
                                            };
                                            media = (
                                                await _mediaPicker.SelectPhotoAsync(opts1));
                                            break;
                                    }
                                    // media is null when the picker returns nothing, and then no
                                    // file is read and no message is shown.
                                    if (media != null)
                                    {
                                        var file =
                                            await
                                                FileSystem.Current.GetFileFromPathAsync (media.Path);
                                        _imageFile = file.Path;

                                        if (_imageFile != null)
                                        {

                                            // The image is resized to 400 by 400 before upload,
                                            // and the bytes are uploaded under the fixed name
                                            // icon.jpg.
                                            var imageData = await DependencyService.Get<IImageResizer>().ResizeImage(_imageFile, 400, 400);
                                            var attachment =
                                                await
                                                    MediaFileService.Instance.Upload("icon.jpg", imageData, 7, null);
                                            // This result object is built locally rather than
                                            // returned by the server; it wraps the new id with a
                                            // success code so the page receives it through
                                            // enclosure_callback.
                                            var result = new DallatoResultObject();
                                            result.data = new { id = attachment.Id };
                                            result.statusCode = StatusCode.CODE_成功;
                                            // The id is recorded only after a successful upload. A
                                            // failed upload throws into the catch, which logs it
                                            // and shows a toast, so attachmentIds and the page stay
                                            // consistent.
                                            attachmentIds.Add(attachment.Id);
                                            IsDirty = true;
                                            CallbackFunction("enclosure_callback", result);
                                        }
                                        else
                                        {
                                            UserDialogs.Instance.WarnToast ("图片保存失败", null, 3000);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.Debug(ex.Message);
                                    UserDialogs.Instance.WarnToast("错误", ex.Message, 3000);
                                }
                     };
            }
        }


        /// <summary>
        /// The base load handling runs first, then the page receives the preselected member, or
        /// null when the constructor got no userId.
        /// </summary>
        public override void DoLoadFinished()
        {
            base.DoLoadFinished();
            CallbackFunction("loaddata", pm);
        }


    }
	}
