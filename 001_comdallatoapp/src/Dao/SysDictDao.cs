using com.dallato.app.Po;

namespace com.dallato.app.Dao
{
    public class SysDictDao : SuperDao<SysDict>
    {
        public SysDictDao() : base("SysDict"){}

    }
}
