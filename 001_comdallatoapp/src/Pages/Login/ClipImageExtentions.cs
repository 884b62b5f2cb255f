/*
 * Shows an HTML clipping page for one image file and returns the clipped result. When the page
 * finishes loading, the image is resized with 800 by 800 bounds and sent to the page as a JPEG
 * data URI through "initImage". When the page calls "clipback", the returned data URI is decoded
 * and written to a local icon.jpeg. Its path is then stored in ClipLocalFilename, OnClipFinish is
 * raised and the page is popped.
 */
using System;
using Xamarin.Forms;
using Acr.UserDialogs;
using PCLStorage;
using com.dallato.app.Model;
using com.dallato.app.Service;

namespace com.dallato.app.Pages.Login
{
	public class ClipImageExtentions:HybridPageExtention
	{
		IFile _image;

		/// <summary>
		/// Set only after the clipped bytes are written, so OnClipFinish handlers can read it.
		/// </summary>
		public string ClipLocalFilename;

		public ClipImageExtentions(IFile imageFile)
		{
			_image = imageFile;
			ShowLoading = true;
		}

		public event EventHandler OnClipFinish;

		public override void RegisterExtentions()
		{
			RegisterCallback("clipback", ClipBackAction);
		}

		protected override string HtmlPageFilename
		{
			get
			{
				return "PicPro.html";
			}
		}


		public Action<string> PageReadyAction
		{
			get
			{
				return async (data) =>
				{
				};
			}
		}
		public async override void DoLoadFinished()
		{
			base.DoLoadFinished();

			var result = new DallatoResultObject();

			try
			{
				var imgData = await DependencyService.Get<IImageResizer>()
						.ResizeImage(_image.Path, 800, 800);

				string base64String = Convert.ToBase64String(imgData);
				// The prefix turns the bare base64 into a data URI the page can use as an image
				// source.
				base64String = "data:image/jpeg;base64," + base64String;

				result.statusCode = StatusCode.CODE_成功;
				result.data = base64String;
				CallbackFunction("initImage", result);
				
			}
			catch (Exception ex)
			{
				Logger.Debug(ex.Message);
				UserDialogs.Instance.WarnToast("错误", ex.Message, 3000);
			}

		}

		public Action<string> ClipBackAction
		{
			get
			{
				return async (data) =>
				{

					// A data URI splits at the comma into its "data:...;base64" header and the
					// payload. Only input with exactly two parts is processed; any other input
					// does nothing.
					string[] dataSplit = data.Split(",".ToCharArray());
					if (dataSplit.Length == 2)
					{
						try
						{
							var imageBytes = Convert.FromBase64String(dataSplit[1]);
							

							IFile file = await FileService.CreateOtherFile("icon.jpeg");
							Logger.Debug(file.Path);
							using (var stream = await file.OpenAsync(FileAccess.ReadAndWrite))
							{
								Logger.Debug(imageBytes.Length + "");
								stream.Write(imageBytes, 0, imageBytes.Length);
							}
							ClipLocalFilename = file.Path;

							// Raised before the pop, once the file is written and its path
							// recorded.
							if (OnClipFinish != null)
							{
								OnClipFinish(this, null);
							}
							AppHelper.PopPage(Page);

						}
						catch (Exception ex)
						{
							UserDialogs.Instance.WarnToast(ex.Message);
						}
					}
				};
			}
		}


	}
}
