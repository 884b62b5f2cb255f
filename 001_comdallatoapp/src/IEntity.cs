/*
 * Constraint on SuperDao's T; GetPoName names the entity in NotFoundDaoException messages.
 */
namespace com.dallato.app
{
    public interface IEntity
    {
        string GetPoName();
    }
}
