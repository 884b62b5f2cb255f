/*
 * Wraps the user REST endpoints, the login sequence and a local cache of user profile records
 * behind one shared service. Login sends an MD5 digest of the password and, on success, switches
 * to that user's local database, installs the new token on the REST client, then initializes
 * project, notice and dictionary services in that order, returning null if project or dictionary
 * setup fails. The access token lives in a field that is lazily read from secure storage;
 * assigning it persists the value and broadcasts a user-changed message. Profile reads copy server
 * data into a local record, turning education and job lists into sorted JSON strings, and write it
 * through a DAO. Edit and delete calls go to the server first and refresh the cache through
 * UpdateUserInfo only when the server reports success.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using XLabs.Serialization;
using System.Linq;
using XLabs.Ioc;
using Acr.UserDialogs;
using com.dallato.Model.User;
using com.dallato.app.Service;

namespace com.dallato.app.Service
{
	/// <summary>
	/// 用户相关功能的服务类
	/// </summary>
	public class UserService
	{
		/// <summary>
		/// Created once when the class loads; Instance hands this object to callers, so the lazily
		/// loaded token and the last view model are held here.
		/// </summary>
		private static UserService instance = new UserService();
		public static UserService Instance
		{
			get
			{
				return UserService.instance;
			}
		}
		//API相关URL
		private string ApiGetUserIntro { get { return ApiRestClient.Instance.ApiServer + "api/user/{0}/intro"; } } 
        /// <summary>
        /// Every URL property is rebuilt on each read from ApiRestClient.Instance.ApiServer, so a
        /// changed server base applies to the next call; the {n} placeholders are filled with
        /// string.Format by the calling methods.
        /// </summary>
        private string ApiGetUserName { get { return ApiRestClient.Instance.ApiServer + "api/user/{0}/name"; } } 
        private string ApiUpdateUserIntro { get { return ApiRestClient.Instance.ApiServer + "api/user/intro/update"; } } 
        private string ApiLogin { get { return ApiRestClient.Instance.ApiServer + "api/user/login"; } } 
        private string ApiCheckCode { get { return ApiRestClient.Instance.ApiServer + "api/user/checkcode/{0}"; } } 
        private string ApiRegiste { get { return ApiRestClient.Instance.ApiServer + "api/user/registe"; } } 
        /// <summary>
        /// Phone number, password and check code are all placed in the path; UpdatePassword_Server
        /// escapes the last two before formatting.
        /// </summary>
        private string ApiUpdatePassword { get { return ApiRestClient.Instance.ApiServer + "api/user/intro/updatepassword/{0}/{1}/{2}"; } }
        private string ApiCreateUserEdu { get { return ApiRestClient.Instance.ApiServer + "api/user/crate_edu"; } }
        private string ApiDeleteUserEdu { get { return ApiRestClient.Instance.ApiServer + "api/user/edu/{0}/delete"; } }
        private string ApiCreateUserJobs { get { return ApiRestClient.Instance.ApiServer + "api/user/create_jobs"; } }
        private string ApiDeleteUserJob { get { return ApiRestClient.Instance.ApiServer + "api/user/jobs/{0}/delete"; } }
        private string ApiUpdateUserEdu { get { return ApiRestClient.Instance.ApiServer + "api/user/update/user_edu"; } }
        private string ApiUpdateUserJob { get { return ApiRestClient.Instance.ApiServer + "api/user/update/user_jobs"; } }
		//Json序列化器
		private IJsonSerializer serializer = Resolver.Resolve<IJsonSerializer>();

        /// <summary>
        /// 登录成功后的用户基本信息
        /// </summary>
        private com.dallato.app.Model.AccessTokenData _accessToken;

		public UserService()
		{
		}

		#region 登录相关
        /// <summary>
        /// 获取本地登录状态的用户Id
        /// </summary>
        public long CurrentUserId
        {
            get
            {
				// Reading AccessToken may trigger the lazy load from secure storage; 0 stands for
				// "no logged-in user" when nothing is stored.
				return this.AccessToken == null ? 0 : this.AccessToken.UserId ;
            }
        }

        /// <summary>
        /// 获取本地登陆状态的用户的手机号
        /// </summary>
        public long CurrentUserPhone
        {
            get
            {
                // Same rule as CurrentUserId: 0 when no token is present.
                return this.AccessToken == null ? 0 : this.AccessToken.PhoneNum;
            }
        }

        /// <summary>
        /// 用户信息
        /// </summary>
        private UserInfoViewModel currentUser;

        /// <summary>
        /// 自己的基本信息
        /// </summary>
        /// <returns>用户ViewModel</returns>
        public UserInfoViewModel GetCurrentUser()
        {

            // Runs the async fetch on the thread pool and blocks on Result until it finishes.
            // GetUserIntro catches its own network errors and yields null, and with no login the
            // id requested is 0.
            var user = Task.Run(async () => await GetUserIntro(CurrentUserId)).Result;

            // Each call replaces the stored view model with one built from the freshly fetched
            // record.
            this.currentUser = new UserInfoViewModel(user);

            return currentUser;
        }

        /// <summary>
        /// 尝试登录
        /// </summary>
        /// <param name="phoneNum"></param>
        /// <param name="password"></param>
        /// <param name="unionId"></param>
        /// <returns>访问令牌数据</returns>
        public async Task<com.dallato.app.Model.AccessTokenData> Login(long phoneNum, string password, string unionId)
        {
            // This dialog is replaced by a second message after the database switch; the failure
            // branches and the catch block hide it before leaving.
            UserDialogs.Instance.ShowLoading("登录中...");

            try
            {

                // Resolved per call through Xamarin's DependencyService, so the platform project
                // supplies the hashing implementation.
                var cryptography = DependencyService.Get<ICryptography>();

                // Only the MD5 digest of the password goes over the wire, together with the phone
                // number and union id.
                var response = await ApiRestClient.Instance.RestClient.PostAsync<com.dallato.app.Model.DallatoResult<com.dallato.app.Model.AccessTokenData>>(this.ApiLogin, new LoginModel()
                {

                    UnionId = unionId,
                    PhoneNum = phoneNum,
                    PasswordMd5 = cryptography.Md532(password)
                });

                Logger.Debug(response.statusCode);

                //如果登录成功，存储认证数据
                if (response.statusCode == Model.StatusCode.CODE_成功 && response.data != null && response.data.Token != null)
                {

                    //切换数据库
                    DependencyService.Get<ISQLite>().SwitchUserDb(response.data.UserId);

                    //更改弹窗提示
                    UserDialogs.Instance.HideLoading();
                    // The order below matters: the per-user database is already active and the
                    // token header is reset before ProjectService.Init, so the preload requests
                    // carry the new token and their data lands in this user's database.
                    UserDialogs.Instance.ShowLoading("正在初始化数据...");

                    //更改RestClient的Token。
                    ApiRestClient.Instance.ResetTokenHeader(response.data.Token);

					//预下载与当前用户相关的项目信息
					var initProject = await ProjectService.Instance.Init();
					// A failed project preload returns null even though the database switch and
					// token header change have already happened; Login itself never assigns
					// AccessToken.
					if (initProject.statusCode != Model.StatusCode.CODE_成功) {

						UserDialogs.Instance.HideLoading ();
						UserDialogs.Instance.WarnToast ("项目信息初始化失败", initProject.statusMessage, 3000);

						//任何初始化失败，都会返回错误的状态
						return null;
					} else {
						// 项目信息与当前用户相关
						ProjectService.Instance.CurrentProjectId = 0;
					}

                    //预下载与当前用户相关的通知信息
                    await NoticeService.Instance.Init();

					//预下载系统字典表
					if (!await SysDictService.Instance.Init ()) {

						// SysDictService.Init reports failure as false rather than a status code,
						// so the toast has no server message. The notice init just above has no
						// success check, so its outcome never decides the return value.
						UserDialogs.Instance.HideLoading ();
						UserDialogs.Instance.WarnToast ("系统信息初始化失败", null, 3000);

						//任何初始化失败，都会返回错误的状态
						return null;
					}

                    // Success yields the token data to the caller, who decides what to do with it.
                    return response.data;
                }
                else
                {
                    //关闭弹窗提示
                    UserDialogs.Instance.HideLoading();
                    // Null results here cover a non-success status code, missing data, and data
                    // with a null token.
                    return null;
                }
            }
            catch
            {
                //关闭弹窗提示
                UserDialogs.Instance.HideLoading();
                // Rethrows with the original stack trace after closing the dialog, so network or
                // deserialization errors still reach the caller.
                throw;
            }
        }


		#endregion

        #region 用户基本信息


        /// <summary>
        /// 获取任意一个用户（服务器）
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<com.dallato.app.Model.DallatoResult<com.dallato.app.Model.Po.user_intro_info>> GetUserIntro_Server(long id)
        {
            // Server-only read: the raw result wrapper is returned and nothing is cached locally.
            return await ApiRestClient.Instance.RestClient.GetAsync<com.dallato.app.Model.DallatoResult<com.dallato.app.Model.Po.user_intro_info>>(

                     string.Format(this.ApiGetUserIntro,id)
                );
        }

        /// <summary>
        /// Server-only lookup of a user's name, returned in the string result wrapper.
        /// </summary>
        public async Task<com.dallato.app.Model.DallatoResultString> GetUserName_Server(long id)
        {
            return await ApiRestClient.Instance.RestClient.GetAsync<com.dallato.app.Model.DallatoResultString>(

                     string.Format(this.ApiGetUserName, id)
                );
        }

		/// <summary>
		/// 获取时时的用户Icon（只能获取当前状态下的用户uid）
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public async Task<com.dallato.app.Model.DallatoResult<long>> GetUserIconId(long id)
		{
			// Every branch below fills data and statusCode before returning this wrapper.
			var result = new com.dallato.app.Model.DallatoResult<long>();

			// GetUserIntro already turns server and network exceptions into null, so those cases
			// usually land in the "user not found" branch; this catch covers errors it lets
			// through.
			try
			{
				//本地以及服务器下载的用户信息，里面包含用户的IconId
				var user = await GetUserIntro (id);

				//用户存在状况
				if(user!=null)
				{
					// The icon id comes from the record GetUserIntro read back from the local DAO
					// after caching.
					result.data = user.icon_id;
					result.statusCode = Model.StatusCode.CODE_成功;
					return result;
				}else{
					result.data = 0;
					// A null user means either no such user or a failed fetch, since GetUserIntro
					// returns null for both.
					result.statusCode = Model.StatusCode.UserService_用户不存在;
					result.statusMessage = "用户不存在";
					return result;
				}
			}
			catch(Exception e)
			{
				result.data = 0;
				result.statusCode = Model.StatusCode.UserService_获取头像失败;
				result.statusMessage = e.Message;
				return result;
			}
		}

		/// <summary>
		/// 返回自身RESTApi的网络请求(仅仅将用户资料放在服务器上，没有缓存到本地)
		/// </summary>
        /// <param name="poUii"></param>
		/// <returns></returns>
		private async Task<com.dallato.app.Model.DallatoResultBoolean> PutUserInfo_Server(com.dallato.app.Po.UserIntroInfo poUii)
		{
            // Sends the record as the POST body; the local cache is untouched here.
            return await ApiRestClient.Instance.RestClient.PostAsync<com.dallato.app.Model.DallatoResultBoolean>(this.ApiUpdateUserIntro,poUii);
		}

        /// <summary>
		/// 提交更新自己的基本信息(包括自动修改本地数据)
        /// </summary>
        /// <param name="poUii"></param>
		/// <returns></returns>
		public async Task<com.dallato.app.Model.DallatoResultBoolean> PutUserInfo(com.dallato.app.Po.UserIntroInfo poUii)
		{

            // Server first; the local copy is refreshed only after the server accepts the change.
            var rs = await this.PutUserInfo_Server(poUii);

			// The refresh uses poUii.user_id; its bool result is ignored, and any exception it
			// throws propagates to the caller.
			if(rs.statusCode == Model.StatusCode.CODE_成功)
			{
				//更新成功后，要去服务器重新刷新一遍自身信息，并缓存
				await this.UpdateUserInfo(poUii.user_id);
			}

            //返回服务器端的结果字符串
            Logger.Debug(rs.statusMessage);

            // Callers get the server's answer, not the outcome of the cache refresh.
            return rs;

		}

		/// <summary>
		/// 从服务器过去最新的用户数据信息
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		public async Task<bool> UpdateUserInfo(long userId)
		{

			// Unlike GetUserIntro, nothing here catches exceptions, so a network failure reaches
			// the caller instead of becoming false.
			var dao = new Dao.UserIntroInfoDao();

			var remoteUii = await GetUserIntro_Server (userId);
			var intro = remoteUii.data;
			// With no data from the server nothing is written and false is returned; the record
			// built below uses the same field mapping as GetUserIntro.
			if (intro == null) return false;

			//仅仅缓存Po里面的数据，对于有List的，是缓存成String
			dao.UpdateOrInsert(new com.dallato.app.Po.UserIntroInfo
			{
				user_id = intro.user_id,
				name = intro.name,
				icon_id = intro.icon_id,
				qrcode_pic_id = intro.qrcode_pic_id,
				nickname = intro.nickname,
				sex = (byte)intro.sex,
				birthday = intro.birthday,
				area_country = intro.area_country,
				area_province = intro.area_province,
				area_city = intro.area_city,
				area_district = intro.area_district,
				area_address = intro.area_address,

				edu_info = intro.edu_info,
                user_edu = intro.user_edu == null || intro.user_edu.Count <= 0 ? "" : serializer.Serialize (
																										   		  intro.user_edu
                                                                                                                      .OrderByDescending(e => e.startTime)
                                                                                                                      .ThenByDescending(e => e.create_time)
                                                                                                                      .ToList()),
				job_title_ids = intro.job_title_ids,
				job_custom_title = intro.job_custom_title,
                user_jobs = intro.user_jobs == null || intro.user_jobs.Count <= 0 ? "" : serializer.Serialize (
																												   		intro.user_jobs
                                                                                                                        .OrderByDescending(e => e.startTime)
                                                                                                                        .ThenByDescending(e=>e.create_time)
                                                                                                                        .ToList()),
				introduction = intro.introduction,
				update_time = intro.update_time,

				qr_url = null
			});

			// True means the DAO was given a fresh copy of the server profile.
			return true;
		}

        #endregion


        /// <summary>
        /// 发送验证码给指定的手机号
        /// </summary>
        /// <param name="phoneNum"></param>
        /// <returns></returns>
        public async Task<com.dallato.app.Model.DallatoResultBoolean> SendCheckCode_Server(long phoneNum)
        {
            // Plain GET with the phone number in the path; the result wrapper carries the server's
            // boolean.
            return await ApiRestClient.Instance.RestClient.GetAsync<com.dallato.app.Model.DallatoResultBoolean>(
                
                string.Format(this.ApiCheckCode, phoneNum));

        }

		/// <summary>
		/// Returns the server's token result only; none of the database switching, header reset or
		/// preloading that Login performs happens here.
		/// </summary>
		public async Task<com.dallato.app.Model.DallatoResult<com.dallato.app.Model.AccessTokenData>> Register_Server(RegisteModel reg)
        {
            return await ApiRestClient.Instance.RestClient.PostAsync<com.dallato.app.Model.DallatoResult<com.dallato.app.Model.AccessTokenData>>(ApiRegiste,reg);
        }

        /// <summary>
        /// 修改用户密码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<com.dallato.app.Model.DallatoResultBoolean> UpdatePassword_Server(RegisteModel model)
        {
            // Escaping keeps characters such as '/', '?' or '&' in the password or code from
            // altering the path; the phone number is formatted as is.
            return await ApiRestClient.Instance.RestClient.GetAsync<com.dallato.app.Model.DallatoResultBoolean>(

                string.Format(this.ApiUpdatePassword, model.phone_num, Uri.EscapeDataString(model.password), Uri.EscapeDataString(model.checkCode)));

        }

		/// <summary>
		/// 获取用户的基本信息（从服务器获取，并缓存到本地）
		/// </summary>
		/// <param name="id">用户的Id</param>
		/// <returns>用户基本信息表的实体对象</returns>
		public async Task<com.dallato.app.Po.UserIntroInfo> GetUserIntro(long id)
		{
			// The DAO is created outside the try, so a failure constructing it is not turned into
			// null.
			var dao = new com.dallato.app.Dao.UserIntroInfoDao();

			// Placeholder only; it is replaced by the mapped record or the method returns early.
			var uii = new com.dallato.app.Po.UserIntroInfo ();

			try{

				var newData = await this.GetUserIntro_Server(id);

                var intro = newData.data;

                // A missing user or an error status leaves data null, and the cache is left
                // unchanged.
                if(intro == null)
                {
                    return null;
                }

				// Lists are cached as JSON strings sorted by startTime descending, then
				// create_time descending: entries starting 2015 and 2018 are stored 2018 first,
				// and two with the same start put the later created one first. A null or empty
				// list becomes "", sex is narrowed to byte, and qr_url is set to null.
				uii = new com.dallato.app.Po.UserIntroInfo
				{
					user_id = intro.user_id,
					name = intro.name,
					icon_id = intro.icon_id,
					qrcode_pic_id = intro.qrcode_pic_id,
					nickname = intro.nickname,
					sex = (byte)intro.sex,
					birthday = intro.birthday,
					area_country = intro.area_country,
					area_province = intro.area_province,
					area_city = intro.area_city,
					area_district = intro.area_district,
					area_address = intro.area_address,

					edu_info = intro.edu_info,
                    user_edu = intro.user_edu == null || intro.user_edu.Count <= 0 ? "" : serializer.Serialize(
																											   		intro.user_edu
                                                                                                                    .OrderByDescending(e => e.startTime)
                                                                                                                    .ThenByDescending(e => e.create_time)
                                                                                                                    .ToList()),
					job_title_ids = intro.job_title_ids,
					job_custom_title = intro.job_custom_title,
                    user_jobs = intro.user_jobs == null || intro.user_jobs.Count <= 0 ? "" : serializer.Serialize(
																													   		intro.user_jobs
                                                                                                                    .OrderByDescending(e => e.startTime)
                                                                                                                    .ThenByDescending(e => e.create_time)
                                                                                                                    .ToList()),
					introduction = intro.introduction,
					update_time = intro.update_time,

					qr_url = null
				};

				// Writes or overwrites the cached row for this user.
				dao.UpdateOrInsert (uii);

				// Reads the row back so callers receive exactly what the DAO stored, not the
				// object built above.
				uii = dao.Get (id);
								
			}
			catch(Exception e)
			{
				//到这里表示服务器异常或者网络异常
				Logger.Debug (e.Message);

				// Server and network exceptions are logged and swallowed, so callers see the same
				// null as for a missing user.
				return null;
			}

			return uii;
			
		}

		#region AccessToken 服务下载与本地存储
		/// <summary>
		/// Shared login state: CurrentUserId, CurrentUserPhone and the logout reset all go through
		/// this property.
		/// </summary>
		public com.dallato.app.Model.AccessTokenData AccessToken
        {
            get
            {
                // While storage holds no token the field stays null, so each read queries secure
                // storage again until a value is assigned.
                if (this._accessToken == null)
                {
                    _accessToken = SecureStorageService.Instance.Get<com.dallato.app.Model.AccessTokenData>(SecureStorageService.Key_AccessToken);
                }
                return this._accessToken;
            }
            set
            {

                // Assigning null is the logout path; it also clears the current project id.
                if (value == null)
                {
                    //退出登录时，将当前项目id 清0
                    ProjectService.Instance.CurrentProjectId = 0;
                }

                this._accessToken = value;

                // The new value, null included, is handed to secure storage so it survives
                // restarts.
                SecureStorageService.Instance.Set<com.dallato.app.Model.AccessTokenData>(SecureStorageService.Key_AccessToken, this._accessToken);
				// Sent on every assignment, even if the value did not change, so subscribers
				// refresh their user-dependent state.
				MessagingCenter.Send<UserService>(this,MessagingConstans.Message_UserService_UserChanged);
            }
        }
		#endregion

        /// <summary>
        /// 用户创建教育经历
        /// </summary>
        /// <param name="edu"></param>
        /// <returns></returns>
        public async Task<com.dallato.app.Model.DallatoResult<long>> CreateUserEdu_Server(com.dallato.app.Model.Po.user_edu edu)
        {

            // Server-only create; the long in the result is whatever the server returns, and the
            // cache is not refreshed.
            return await ApiRestClient.Instance.RestClient.PostAsync<com.dallato.app.Model.DallatoResult<long>>(this.ApiCreateUserEdu,edu);
        }
        /// <summary>
        /// 用户创建工作经历
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<com.dallato.app.Model.DallatoResult<long>> CreateUserJobs_Server(com.dallato.app.Model.Po.user_jobs model)
        {

            // Server-only create for a job entry; PutUserJobs wraps it with a cache refresh.
            return await ApiRestClient.Instance.RestClient.PostAsync<com.dallato.app.Model.DallatoResult<long>>(this.ApiCreateUserJobs, model);
        }

        /// <summary>
        /// 用户更新工作经历
        /// </summary>
        /// <param name="jobs"></param>
        /// <returns></returns>
        public async Task<com.dallato.app.Model.DallatoResultBoolean> UpdateUserJobs_Server(com.dallato.app.Model.Po.user_jobs jobs)
        {
			// Server-only update; PutUserJobs wraps it with a cache refresh.
			return await ApiRestClient.Instance.RestClient.PostAsync<com.dallato.app.Model.DallatoResultBoolean>(ApiUpdateUserJob, jobs);
        }


        /// <summary>
        /// 用户更新教育经历
        /// </summary>
        /// <param name="edu"></param>
        /// <returns></returns>
        public async Task<com.dallato.app.Model.DallatoResultBoolean> UpdateUserEdu_Server(com.dallato.app.Model.Po.user_edu edu)
		{
            // Server-only update; UpdateUserEdu and PutUserEdu add the cache refresh.
            return await ApiRestClient.Instance.RestClient.PostAsync<com.dallato.app.Model.DallatoResultBoolean>(this.ApiUpdateUserEdu, edu);
        }

        /// <summary>
        /// 用户删除工作经历
        /// </summary>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public async Task<com.dallato.app.Model.DallatoResult<long>> DeleteUserJobs_Server(long jobId)
        {

            // Deletion is a GET with the id in the path; DeleteUserJobs treats the returned long
            // as the user id to refresh.
            return await ApiRestClient.Instance.RestClient.GetAsync<com.dallato.app.Model.DallatoResult<long>>(string.Format(this.ApiDeleteUserJob,jobId));
        }

        /// <summary>
        /// 用户删除教育经历
        /// </summary>
        /// <param name="eduId"></param>
        /// <returns></returns>
        public async Task<com.dallato.app.Model.DallatoResult<long>> DeleteUserEdu_Server(long eduId)
        {

            // Same pattern as the job delete; DeleteUserEdu uses the returned long as the user id
            // to refresh.
            return await ApiRestClient.Instance.RestClient.GetAsync<com.dallato.app.Model.DallatoResult<long>>(string.Format(this.ApiDeleteUserEdu,eduId));
        }

		/// <summary>
		/// 上传用户的工作经历,带更新函数重载
		/// </summary>
		/// <param name="userid">当前用户Id</param>
		/// <param name="jobs">工作经历数据</param>
		/// <returns>布尔状态</returns>
		public async Task<com.dallato.app.Model.DallatoResultBoolean> PutUserJobs(long userid, com.dallato.app.Model.Po.user_jobs jobs)
		{
			// Returned wrapper: data is true only when the server call succeeded.
			var result = new com.dallato.app.Model.DallatoResultBoolean ();

			//jobsId小于等于0，表示这是一个新添加的工作经历 
			if(jobs.id<=0)
			{
				// An id of 0 or below selects create; for example a new entry with id 0 goes here,
				// while id 12 goes to the update branch.
				var create = await CreateUserJobs_Server (jobs);

				if(create.statusCode == Model.StatusCode.CODE_成功)
				{
					//更新客户端的userinfo的缓存
					await UpdateUserInfo(userid);

					// Set after the refresh completes; the refresh's bool result does not affect
					// this value.
					result.data = true;
					result.statusCode = Model.StatusCode.CODE_成功;

				}else{
					result.data = false;
					// Server status and message are passed through so the caller can show the real
					// reason.
					result.statusCode = create.statusCode;
					result.statusMessage = create.statusMessage;

				}

			}else{

				//更新已存在的工作经历
				var update = await UpdateUserJobs_Server (jobs);

				// Update succeeded on the server; the cache is refreshed the same way as after a
				// create.
				if(update.statusCode == Model.StatusCode.CODE_成功)
				{
					//更新本地数据库中的缓存

					await UpdateUserInfo(userid);

					result.data = true;
					result.statusCode = Model.StatusCode.CODE_成功;

				}else{
					result.data = false;
					result.statusCode = update.statusCode;
					result.statusMessage = update.statusMessage;

				}

			}

			// Any exception from the server or refresh calls is not caught here and propagates to
			// the caller.
			return result;
		}

		/// <summary>
		/// 上传用户的教育经历,带更新函数重载（自动修改客户端数据，会自动下载新数据）
		/// </summary>
		/// <param name="userid">当前用户Id</param>
		/// <param name="edu">教育经历数据</param>
		/// <returns>布尔状态</returns>
		public async Task<com.dallato.app.Model.DallatoResultBoolean> PutUserEdu(long userid, com.dallato.app.Model.Po.user_edu edu)
		{
			// Mirrors PutUserJobs for education entries: id of 0 or below creates, a positive id
			// updates.
			var result = new com.dallato.app.Model.DallatoResultBoolean ();	
			
			//eduId小于等于0，表示这是一个新添加的教育经历 
			if(edu.id<=0)
			{
				// Creating a new education entry; the returned new id is not used.
				var create = await CreateUserEdu_Server (edu);

				if(create.statusCode == Model.StatusCode.CODE_成功)
				{
					//更新客户端的userinfo的缓存
					await UpdateUserInfo(userid);

					result.data = true;
					result.statusCode = Model.StatusCode.CODE_成功;

				}else{
					result.data = false;
					result.statusCode = create.statusCode;
					result.statusMessage = create.statusMessage;

				}

			}else{

				//更新已存在的教育经历
				var update = await UpdateUserEdu_Server (edu);

				// Server accepted the update; the refresh below reloads the whole profile, not
				// just this entry.
				if(update.statusCode == Model.StatusCode.CODE_成功)
				{
					//更新本地数据库中的缓存

					await UpdateUserInfo(userid);

					result.data = true;
					result.statusCode = Model.StatusCode.CODE_成功;

				}else{
					// Failure keeps the local cache as it was and forwards the server's status.
					result.data = false;
					result.statusCode = update.statusCode;
					result.statusMessage = update.statusMessage;

				}

			}

			// Exceptions from the server calls or the refresh propagate to the caller.
			return result;
		}

		/// <summary>
		/// 更新用户的教育经历
		/// </summary>
		/// <param name="userId"></param>
		/// <param name="edu"></param>
		/// <returns></returns>
		public async Task<com.dallato.app.Model.DallatoResultBoolean> UpdateUserEdu(long userId,com.dallato.app.Model.Po.user_edu edu)
		{
			// Update-only path; PutUserEdu covers the same case plus creation.
			var rs = await UpdateUserEdu_Server (edu);

			// The cache is refreshed for the userId passed in, not for an id taken from the entry.
			if(rs.statusCode == Model.StatusCode.CODE_成功)
			{
				//更新客户端的userinfo的缓存
				await UpdateUserInfo (userId);
			}

			return rs;
		}


        /// <summary>
        /// 用户删除教育经历
        /// </summary>
        /// <param name="eduId"></param>
        /// <returns></returns>
        public async Task<com.dallato.app.Model.DallatoResult<long>> DeleteUserEdu(long eduId)
		{
            var rs =  await this.DeleteUserEdu_Server(eduId);

			if (rs.statusCode == Model.StatusCode.CODE_成功) {
				// The refresh uses the long the server returned, not the deleted eduId.
				await UpdateUserInfo (rs.data);
			}

			return rs;
        }

        /// <summary>
        /// 用户删除工作经历
        /// </summary>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public async Task<com.dallato.app.Model.DallatoResult<long>> DeleteUserJobs(long jobId)
		{
            var rs = await this.DeleteUserJobs_Server(jobId);

			if (rs.statusCode == Model.StatusCode.CODE_成功) {
				// As with education deletes, rs.data is the user id handed to UpdateUserInfo.
				await UpdateUserInfo (rs.data);
			}

			return rs;
        }

	}
}
