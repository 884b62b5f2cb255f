namespace com.dallato.app.Model
{
    /// <summary>
    /// Typed result wrapper. The typed data property hides the base object-typed data, so a value
    /// set through the base reference is not seen through this one.
    /// </summary>
    public class DallatoResult<T> :DallatoResultObject
    {
        /// <summary>
        /// 数据项
        /// </summary>
        public T data { get; set; }
    }

    /// <summary>
    /// Closed non-generic subclasses give serializers and clients a concrete type for each common
    /// payload.
    /// </summary>
    public class DallatoResultBoolean : DallatoResult<bool>
    { }
    public class DallatoResultLong : DallatoResult<long>
    { }

    public class DallatoResultInt : DallatoResult<int>
    { }

    public class DallatoResultString : DallatoResult<string>
    { }


    /// <summary>
    /// Untyped result returned to clients. Check statusCode first, because data is only meaningful
    /// when it is CODE_成功.
    /// </summary>
    public class DallatoResultObject
    {
        /// <summary>
        /// 错误信息描述，不提供给客户端，供开发者查看
        /// </summary>
        public string statusMessage { get; set; }

        /// <summary>
        /// 状态码
        /// </summary>
        public StatusCode statusCode { get; set; }

        /// <summary>
        /// 数据项,data
        /// </summary>
        public System.Object data { get; set; }

        /// <summary>
        /// 系统发生异常时的唯一编码，用户告诉用户，以便日志查找
        /// </summary>
        public string exceptionGuid { get; set; }

    }

    /// <summary>
    /// Codes are grouped by the first three digits: 110 account, 120 project, 130 teleconference,
    /// 140 notice, 150 user, 160 media, 170 sync, 180 project message, 190 comment, 900 system.
    /// Clients compare the numbers, so never renumber an existing member.
    /// </summary>
    public enum StatusCode
    {
        /// <summary>
        /// 通用
        /// </summary>
        CODE_成功 = 0,

        #region 帐户相关

        /// <summary>
        /// Values within a group are not declared in numeric order; check the whole group for an
        /// unused number before adding one.
        /// </summary>
        Account_注册失败 = 110007,
        Account_密码重置失败 = 110008,
        /// <summary>
        /// 用户名不存在
        /// </summary>
        Account_用户名不存在 = 110001,

        /// <summary>
        /// 用户名或者密码不正确
        /// </summary>
        Account_用户名或者密码不正确 = 110002,

        /// <summary>
        /// 不明原因登陆失败
        /// </summary>
        Account_不明原因登陆失败 = 110003,

        /// <summary>
        /// 验证码不正确
        /// </summary>
        Account_验证码不正确 = 110004,

        /// <summary>
        /// 验证码发送失败
        /// </summary>
        Account_验证码发送失败 = 110006,

        /// <summary>
        /// 手机号已存在
        /// </summary>
        Account_手机号已存在 = 110005,
        /// <summary>
        /// 图片保存失败
        /// </summary>
        Account_图片保存失败=110009,
        /// <summary>
        /// 获取用户个人信息失败
        /// </summary>
        Account_获取用户信息失败 = 110010,

        /// <summary>
        /// 保存个人信息失败
        /// </summary>
        Account_保存用户信息失败 = 110011,

        /// <summary>
        /// 密码是错误
        /// </summary>
        Account_密码不正确 = 110012,

        /// <summary>
        /// 微信UnionId不存在
        /// </summary>
        Account_UnionId不存在 = 110013,

        /// <summary>
        /// 微信UnionId登录失败
        /// </summary>
        Account_UnionId登录失败 = 110014,

        #endregion



        #region 项目管理相关

        /// <summary>
        /// 项目创建失败
        /// </summary>
        Project_项目创建失败 = 120001,

        /// <summary>
        /// 提交申请加入项目失败
        /// </summary>
        Project_提交申请加入项目失败 = 120002,

        /// <summary>
        /// 这个手机号码已存在,不能重复添加
        /// </summary>
        Project_这个手机号码已存在_不能重复添加 = 120003,
        /// <summary>
        /// 当前项目不存在
        /// </summary>
        Project_项目不存在 = 120004,
        /// <summary>
        /// 根据加入申请Id 更新项目成员信息失败
        /// </summary>
        Project_更新项目成员信息失败 = 120005,
        /// <summary>
        /// 申请过的项目
        /// </summary>
        Project_申请过的项目 = 120006,
        /// <summary>
        /// 更新项目申请失败
        /// </summary>
        Project_更新项目申请失败 = 120007,
        /// <summary>
        /// 项目成员邀请失败
        /// </summary>
        Project_项目成员邀请失败 = 120008,
        /// <summary>
        /// 项目成员已存在
        /// </summary>
        Project_项目成员已存在 = 120009,

        /// <summary>
        /// 查询项目申请失败
        /// </summary>
        Project_获取本地项目申请失败 = 120010,
        /// <summary>
        /// 获取项目失败
        /// </summary>
        Project_获取项目失败 = 120011,

        /// <summary>
        /// This value has seven digits (1200012), so it falls outside the 120xxx range that the
        /// other project codes use.
        /// </summary>
        Project_获取项目成员信息失败 = 1200012,

        /// <summary>
        /// 查询项目申请失败
        /// </summary>
        Project_获取项目申请失败=120013,

        /// <summary>
        /// 允许加入项目申请操作失败
        /// </summary>
        Project_同意项目申请操作失败=120014,

        /// <summary>
        /// 在项目中删除项目成员信息
        /// </summary>
        Project_删除项目成员信息失败 = 120015,

        /// <summary>
        /// 删除加入项目申请
        /// </summary>
        Project_删除项目加入申请信息失败 = 120016,

        /// <summary>
        /// 更新项目信息失败
        /// </summary>
        Project_更新项目信息失败=120017,

        #endregion

        #region 电话会议

        /// <summary>
        /// 电话会议列表清单为空
        /// </summary>
        TeleConf_电话会议列表清单为空 = 130001,

        #endregion

        #region 通知与电话会议

        /// <summary>
        /// 文件上传失败
        /// </summary>
        Notice_文件上传失败 = 140001,
        /// <summary>
        /// 获取通知失败
        /// </summary>
        Notice_获取通知失败 = 140002,

        /// <summary>
        /// 发送通知失败
        /// </summary>
        Notice_发送通知失败 = 140003,

        /// <summary>
        /// 确认收到通知失败
        /// </summary>
        Notice_确认收到通知失败 = 140004,

        /// <summary>
        /// 电话会议创建失败
        /// </summary>
        Notice_电话会议创建失败 = 140005,

        /// <summary>
        /// 获取我发出的通知失败
        /// </summary>
        Notice_获取我发出的通知失败 = 140006,

        /// <summary>
        /// 删除消息失败
        /// </summary>
        Notice_删除消息失败 = 140007,

        #endregion


        #region 个人相关

        /// <summary>
        /// 获取头像失败
        /// </summary>
        UserService_获取头像失败 = 150001,

        /// <summary>
        /// 用户不存在
        /// </summary>
        UserService_用户不存在 = 150002,

        /// <summary>
        /// 修改个人信息失败
        /// </summary>
        UserService_更新用户信息失败 = 150003,

        /// <summary>
        /// 添加教育经历失败
        /// </summary>
        UserService_新增教育经历失败 = 150004,

        /// <summary>
        /// 添加项目经历失败
        /// </summary>
        UserService_新增项目经历失败 = 150005,

        /// <summary>
        /// 获取教育经历失败
        /// </summary>
        UserService_获取教育经历失败 = 150006,

        /// <summary>
        /// 获取项目经历失败
        /// </summary>
        UserService_获取项目经历失败 = 150007,

        UserService_修改教育经历失败 = 150008,
        UserService_修改项目经历失败 = 150009,
        UserService_删除项目经历失败 = 150010,
        UserService_删除教育经历失败 = 150011,
        #endregion

        /// <summary>
        /// Sole code of the 160 media group.
        /// </summary>
        MediaService_时间重置失败 = 160001,


        #region 项目同步

        /// <summary>
        /// 项目同步
        /// </summary>
        Sync_项目更新失败 = 170001,

        /// <summary>
        /// 根据传入类型没有找到对应的同步处理类
        /// </summary>
        Sync_未找到匹配的同步处理器 = 170002,

        /// <summary>
        /// 获取同步日志失败
        /// </summary>
        Sync_获取同步日志失败 = 170003,
        
        /// <summary>
        /// 绑定信鸽推送Token失败
        /// </summary>
        Sync_绑定信鸽推送Token失败 = 170004,

        #endregion

        #region 项目消息
        /// <summary>
        /// 项目消息
        /// </summary>

        ProjectMessage_添加消息失败 = 180001,

        /// <summary>
        /// Sits in the 180 project message group, not with the 120 project join-request codes.
        /// </summary>
        ProjectMessage_删除加入申请消息失败=180002,
        
        #endregion

        #region 评论

        /// <summary>
        /// Comment codes use the 190 group.
        /// </summary>
        Comment_评论失败 = 190001,
        Comment_获取指定评论失败 = 190002,
        Comment_新建评论消息失败 = 190003,

        #endregion

        /// <summary>
        /// 未知异常
        /// </summary>
        System_未知系统异常 = 900001

    }
}
