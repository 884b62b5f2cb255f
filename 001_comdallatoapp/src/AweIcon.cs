/*
 * Enumerates icon identifiers; noicon comes first, so it is the default (zero) AweIcon value.
 */
namespace com.dallato.app
{
    public enum AweIcon
    {
        noicon,
        创建项目_弹出菜单,
        群组电话_弹出菜单,
        发通知_弹出菜单,
        项目_Active,
        项目_NoActive,
        我_Active,
        我_NoActive,
        主菜单按钮,
        扫一扫,
        二维码,
        项目下拉指示符,
        设置,
        X,
        建设中,
        搜索,
        小圆点
    }
}
