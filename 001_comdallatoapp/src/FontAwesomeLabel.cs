/*
 * Declares a Label subclass that adds Size, Icon and FontName properties, which Label itself does
 * not use. It also declares a static table that maps AweIcon values to one-character strings.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace com.dallato.app
{
    public class FontAwesomeLabel : Label
    {
        public int Size { get; set; }

        private AweIcon _icon;
        public AweIcon Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }

        public FontName FontName { get; set; }
    }

    public static class FontUtil
    {
        public static Dictionary<AweIcon, string> FontAwesomeDic;


        /// <summary>
        /// Runs once, before FontUtil is first used. Dictionary.Add throws on a duplicate key, so
        /// each AweIcon can be listed only once. Values that are not listed, such as
        /// AweIcon.noicon, have no entry, so lookups of them need TryGetValue or ContainsKey.
        /// </summary>
        static FontUtil()
        {
            var dic = new Dictionary<AweIcon, string>();
            dic.Add(AweIcon.创建项目_弹出菜单, "\ue610");
            dic.Add(AweIcon.群组电话_弹出菜单, "\ue612");
            dic.Add(AweIcon.发通知_弹出菜单, "\ue614");
            dic.Add(AweIcon.项目_Active, "\ue60a");
            dic.Add(AweIcon.项目_NoActive, "\ue608");
            dic.Add(AweIcon.我_Active, "\ue601");
            dic.Add(AweIcon.我_NoActive, "\ue609");
            dic.Add(AweIcon.主菜单按钮, "\ue6f0");
            dic.Add(AweIcon.扫一扫, "\ue617");
            dic.Add(AweIcon.二维码, "\ue60f");
            dic.Add(AweIcon.项目下拉指示符, "\ue695");
            dic.Add(AweIcon.设置, "\ue7af");
            dic.Add(AweIcon.X, "\ue613");
            dic.Add(AweIcon.建设中, "\ue62c");
            dic.Add(AweIcon.搜索, "\ue61f");
            dic.Add(AweIcon.小圆点, "\ue611");

			FontAwesomeDic = dic;
        }
    }
}
