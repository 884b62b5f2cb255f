using System;

namespace com.dallato.app.Model.Po
{
    /// <summary>
    /// 同步类型
    /// </summary>
    public enum SyncLogMainCategoryType : short
    {
        /// <summary>
        /// 项目
        /// </summary>
        项目 = 1,

        /// <summary>
        /// 项目消息
        /// </summary>
        通知 = 2,

        /// <summary>
        /// 项目成员
        /// </summary>
        项目成员 = 3,

        /// <summary>
        /// 加入项目加入申请
        /// </summary>
        项目加入申请 = 4,

        /// <summary>
        /// 评论
        /// </summary>
        评论 = 5,
    }

    /// <summary>
    /// 同步状态类型
    /// </summary>
    public enum SyncLogSubCategoryType : short
    {
        #region 项目的同步

        /// <summary>
        /// 项目新增
        /// </summary>
        项目新增 = 101,

        /// <summary>
        /// 项目修改
        /// </summary>
        项目修改 = 102,

        /// <summary>
        /// 项目删除
        /// </summary>
        项目删除 = 103,

        #endregion

        #region 项目联络表

        /// <summary>
        /// 项目成员新增
        /// </summary>
        项目成员新增 = 201,

        /// <summary>
        /// 项目成员修改
        /// </summary>
        项目成员修改 = 202,

        /// <summary>
        /// 项目成员删除
        /// </summary>
        项目成员删除 = 203,

        /// <summary>
        /// 项目成员退出
        /// </summary>
        项目成员退出 = 204,

        /// <summary>
        /// 新增项目成员
        /// 这是当经由我同意成员加入本项目时出现
        /// </summary>
        项目成员_被加入项目 = 205,

        /// <summary>
        /// 项目加入申请新增
        /// </summary>
        项目加入申请新增 = 305,
        /// <summary>
        /// 项目加入申请删除
        /// </summary>
        项目加入申请删除 = 306,
        /// <summary>
        /// 项目加入申请允许
        /// </summary>
        项目加入申请通过 = 307,

        #endregion

        #region 项目消息

        /// <summary>
        /// 通知创建
        /// </summary>
        通知创建 = 401,

        /// <summary>
        /// 通知发送完成
        /// </summary>
        通知发送完成 = 402,

        /// <summary>
        /// 通知发送完成_通知创建人
        /// </summary>
        通知发送完成_通知创建人 = 405,

        /// <summary>
        /// 通知删除
        /// </summary>
        通知删除 = 403,

        /// <summary>
        /// 通知确认
        /// </summary>
        通知确认 = 404,

        /// <summary>
        /// 通知确认本人
        /// </summary>
        通知确认_本人 = 406,

        #endregion

        #region 评论

        /// <summary>
        /// 新建评论
        /// 这个方法需要向组讯所有接收人发送消息
        /// 组讯所有接收人都接收到同样的Log
        /// </summary>
        新建评论 = 501,
        /// <summary>
        /// 通知创建人，有人跟帖了
        /// </summary>
        评论完成_通知组讯创建人 = 502,

        #endregion
    }

    /// <summary>
    /// 同步记录状态
    /// </summary>
    public enum SyncLogStatusType : byte
    {
        /// <summary>
        /// 准备同步
        /// </summary>
        未接收 = 0,

        /// <summary>
        /// 已接收
        /// </summary>
        已接收 = 1
    }

    /// <summary>
    /// 同步状态
    /// </summary>
    public class sync_log
    {
        /// <summary>
        /// One row for each receiving user and each change. Clients pull the rows that are still
        /// unreceived.
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// User this entry is meant for; the same change is logged once for each receiver.
        /// </summary>
        public long receiver_user_id { get; set; }

        /// <summary>
        /// 数据同步类型
        /// </summary>
        public SyncLogMainCategoryType main_category { get; set; }

        /// <summary>
        /// 子类型
        /// </summary>
        public SyncLogSubCategoryType sub_category { get; set; }

        /// <summary>
        /// 主要领域Id
        /// 项目同步产生的ProjectItemUpdate这个领域
        /// </summary>
        public long main_object_id { get; set; }

        /// <summary>
        /// 次要领域Id
        /// 项目同步产生的ProjectMemerUpdate这个领域
        /// </summary>
        public long sub_object_id { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime create_time { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public SyncLogStatusType status { get; set; }
    }
}
