/*
 * Gives SuperDao storage for NoticeUser through the connection named "NoticeUser".
 */
using com.dallato.app.Po;

namespace com.dallato.app.Dao
{
    public class NoticeUserDao : SuperDao<NoticeUser>
    {
        public NoticeUserDao() : base("NoticeUser") { }
    }
}
