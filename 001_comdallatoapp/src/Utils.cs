/*
 * Turns a past time into a short Chinese phrase meaning days, hours or minutes ago, or just now.
 */
using System;

namespace com.dallato.app
{
    public class Utils
    {
        public static string GetTimeFromNow(DateTime fromTime)
        {
            TimeSpan span = DateTime.Now.Subtract(fromTime);

            // Only the largest nonzero unit is shown, so 1 day 5 hours gives 1天前. Anything under a
            // minute, or a time in the future, gives 刚刚.
            if(span.Days > 0)
            {
                return span.Days + "天前";
            }

            if(span.Hours > 0)
            {
                return span.Hours + "小时前";
            }

            if (span.Minutes > 0)
            {
                return span.Minutes + "分钟前";
            }

            return "刚刚";
        }
    }
}
