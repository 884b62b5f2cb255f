/*
 * Gives SuperDao storage for CommentInfo through the connection named "CommentDao".
 */
using com.dallato.app.Po;

namespace com.dallato.app.Dao
{
    public class CommentDao : SuperDao<CommentInfo>
    {
        public CommentDao() : base("CommentDao") { }
    }
}
