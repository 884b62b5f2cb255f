/*
 * Edits the settings of one project, loaded by id in the constructor, through projectManage.html.
 * Callbacks from the page either change _projectInfo in memory and mark the page dirty, or open
 * sub-pages for adding members, managing members, viewing details, editing the description and
 * choosing an icon. Nothing is saved until the title bar's right command sends the whole
 * _projectInfo with PutProjectInfo and, on success, pops the page.
 */
using System;
using com.dallato.app.Model;
using com.dallato.app.Model.Project;
using com.dallato.app.Po;
using com.dallato.app.Service;
using Xamarin.Forms;
using Acr.UserDialogs;
using com.dallato.app.Pages.HybridPage;
using XLabs.Ioc;
using XLabs.Platform.Services.Media;
using IO = System.IO;
using XLabs.Caching;
using PCLStorage;
using XLabs;

namespace com.dallato.app.Pages.Projects
{
	public partial class ProjectManageExtentions : HybridPageExtention
	{

		TitleBar _titleBar;
		private ProjectInfo _projectInfo;

		public ProjectManageExtentions ( long projectId )
			: base ( HybridPageExtention.CreateTitleBar ( "项目设置", "返回", "完成" ) )
		{

			try
			{
				_projectInfo = ProjectService.Instance.GetProject ( projectId );
				var page = Page as HybridPage.HybridPage;

				_titleBar = page.TitleView as TitleBar;
				AbortQuetion = "您确认要放弃修改吗？";
				if (_titleBar != null)
				{
					// On a failure status the page stays open with no message; only an exception
					// shows a toast.
					_titleBar.RightCommand = new Command(async () =>
					{
						try
						{
							var result = await ProjectService.Instance.PutProjectInfo(_projectInfo);
							if (result.statusCode == StatusCode.CODE_成功)
							{
								AppHelper.PopPage(Page);
							}
						}
						catch (Exception ex)
						{
							Logger.Debug(ex.Message);
							Acr.UserDialogs.UserDialogs.Instance.WarnToast("错误", ex.Message, 3000);
						}
					});

				}
			}
			catch ( Exception ex )
			{
				Logger.Debug ( ex.Message );
			}
		}

		public override void RegisterExtentions ()
		{
			RegisterCallback ( "projectPhoto_project", ProjectPhotoAction );
			RegisterCallback ( "hidephone_change",HidePhoneChangeAction );
			RegisterCallback ( "desc_change",DescChangeAction );
			RegisterCallback ( "add_member",AddMemberAction );
			RegisterCallback ( "manage_member",ManageMemberAction );
			RegisterCallback ( "manage_details", ProjectDetailsAction );
		}

		protected override string HtmlPageFilename { get { return "projectManage.html"; } }

		public override void DoLoadFinished ()
		{
			base.DoLoadFinished ();
			Device.BeginInvokeOnMainThread ( () =>
				{
					// The loaded ProjectInfo object is sent to the page as it is.
					CallbackFunction ( "loaddata", this._projectInfo);
				} );


		}

		public Action<string> HidePhoneChangeAction
		{
			get
			{
				return ( data ) =>
				{
					IsDirty = true;
				};
			}
		}

		public Action<string> DescChangeAction
		{
			get
			{
				return ( data ) =>
				{
					// The edited text is copied into _projectInfo only when ProjectDescPage raises
					// OnDescFinish, and it reaches the server only when the right command later
					// runs.
					var extension = new ProjectDescPage(_projectInfo.descscription);
					
					extension.OnDescFinish += ( object s, EventArgs e ) =>
					 {
						 IsDirty = true;
						 _projectInfo.descscription = (e as ProjectDescPage.ProjectDescEditEventArgs).Desc;
						
					};
					AppHelper.PushPage ( extension, false );
				};

			}
		}

		public Action<string> ProjectDetailsAction
		{
			get
			{
				return ( data ) =>
				{
					// Passes the fixed type "admin" to the detail page along with the project id.
					string admintype = "admin";
					var extension = new DetailProjectExtentions(_projectInfo.id,admintype);
					AppHelper.PushPage(extension.Page,false);
				};

			}
		}
		public Action<string> AddMemberAction
		{
			get
			{
				return ( data ) =>
				{
					try
					{
						var extension = new AddMemberExtentions(_projectInfo.id);
						AppHelper.PushPage(extension.Page, false);
					}
					catch (Exception ex)
					{
						Logger.Debug(ex.Message);
					}
				};
			}
		}

		public Action<string> ManageMemberAction
		{
			get
			{
				return ( data ) =>
				{
					var extension = new ProjectMemberManageExtentions ( _projectInfo.id );
					AppHelper.PushPage ( extension.Page, false );
				};
			}
		}

		public Action<string> ProjectPhotoAction
		{
			get
			{
				return async ( data ) =>
					{
						string action = await Page.DisplayActionSheet ( null, "取消", null, "示例图片", "拍照", "选取现有的" );

						// Cancel, or dismissing the sheet (a null result), returns before the
						// media picker is resolved.
						if ( action == "取消" || action == null ) return;

						var _mediaPicker = Resolver.Resolve<IMediaPicker> ();

						try
						{
							XLabs.Platform.Services.Media.MediaFile file = null;
							// The sample-icon branch leaves file null, so the clip step below is
							// skipped and the result arrives through Pse_OnFinishSelect instead.
							switch ( action )
							{
								case "示例图片":

									var pse = new ProjectSampleIconExtentions ( _projectInfo.icon_id );
									pse.OnFinishSelect += Pse_OnFinishSelect;
									AppHelper.PushPage ( pse.Page, false );
									break;
								case "拍照":
									file =
										await
											_mediaPicker.TakePhotoAsync ( new CameraMediaStorageOptions { DefaultCamera = CameraDevice.Front, MaxPixelDimension = 400 } );
									break;
								case "选取现有的":
									file =
										await
											_mediaPicker.SelectPhotoAsync ( new CameraMediaStorageOptions { DefaultCamera = CameraDevice.Front, MaxPixelDimension = 400 } );
									break;


							}
							if ( file != null )
							{

								var localImageFile = await FileSystem.Current.GetFileFromPathAsync ( file.Path );

								var cie = new com.dallato.app.Pages.Login.ClipImageExtentions ( localImageFile );
								// After clipping, the clipped file is resized to 400 by 400 and
								// uploaded as an icon. The returned id becomes the project's
								// icon_id and is sent to the page. Errors show a toast here
								// because this handler runs outside the surrounding try.
								cie.OnClipFinish += async( object r, EventArgs e ) =>
								{
									try
									{
										string _iconFile = cie.ClipLocalFilename;
	                                    var iconFiles = await FileSystem.Current.GetFileFromPathAsync(_iconFile);
										if ( _iconFile != null )
										{
                                        
	                                        var iconBuffer = await DependencyService.Get<IImageResizer>().ResizeImage(_iconFile, 400, 400);

			                                var resultInfo = await MediaFileService.Instance.Upload ( "icon.jpg", iconBuffer, FileType.Icon );
										
										
											_projectInfo.icon_id = resultInfo.Id;
											IsDirty = true;

											CallbackFunction ( "pickimage_callback", resultInfo.Id );
										}
									}
									catch ( Exception ex )
									{
										UserDialogs.Instance.WarnToast ( "错误", ex.Message, 3000 );
									}

								};

								AppHelper.PushPage ( cie.Page, false );
							}
						}
						catch ( Exception ex )
						{
							Logger.Debug ( ex.Message );
						}
					};
			}

		}

		/// <summary>
		/// Applies the icon chosen on ProjectSampleIconExtentions. The id is stored and sent to the
		/// page on the main thread, while the dirty flag is set right away.
		/// </summary>
		private void Pse_OnFinishSelect ( object sender, EventArgs e )
		{
			var arg  = e as ProjectSampleIconExtentions.SampleIconEventArgs;
			Device.BeginInvokeOnMainThread ( () =>
			{
				_projectInfo.icon_id = arg.icon_id;
			
				CallbackFunction ( "pickimage_callback", arg.icon_id );
			} );

			IsDirty = true;
			
		}


	}
}
