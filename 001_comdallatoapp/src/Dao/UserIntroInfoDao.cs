using com.dallato.app.Po;

namespace com.dallato.app.Dao
{
    public class UserIntroInfoDao : SuperDao<UserIntroInfo>
    {
        public UserIntroInfoDao() : base("UserIntroInfo")
        {
        }
    }
}
