using com.dallato.app.Po;

namespace com.dallato.app.Dao
{
    public class SyncLogDao : SuperDao<SyncLog>
    {
        public SyncLogDao() : base("SyncLog") { }
    }
}
