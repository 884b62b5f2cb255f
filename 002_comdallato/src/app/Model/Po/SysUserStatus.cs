/*
 * States run from 1 to 4, so a default-initialized value of 0 matches no named state.
 */
namespace com.dallato.app.Model.Po
{
    /// <summary>
    /// 用户状态
    /// </summary>
    public enum SysUserStatus
    {
        激活 = 1,
        审核 = 2,
        锁定 = 3,
        删除 = 4
    }
}
