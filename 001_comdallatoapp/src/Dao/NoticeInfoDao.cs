/*
 * Gives SuperDao storage for NoticeInfo through the connection named "NoticeInfo".
 */
using com.dallato.app.Po;

namespace com.dallato.app.Dao
{
    public class NoticeInfoDao : SuperDao<NoticeInfo>
    {
        public NoticeInfoDao() : base("NoticeInfo")
        {
        }
    }
}
