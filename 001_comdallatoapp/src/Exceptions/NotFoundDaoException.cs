/*
 * Signals missing data; its message appends the entity's GetPoName result to a fixed prefix.
 */
namespace com.dallato.app.Exceptions
{
    public class NotFoundDaoException : DaoException
    {
        public NotFoundDaoException(IEntity entity) : base(string.Format("数据未找到：{0}", entity.GetPoName()))
        {
        }
    }
}
