/*
 * Exception for data-access errors that passes its message straight to Exception.
 */
using System;

namespace com.dallato.app.Exceptions
{
    public class DaoException : Exception
    {
        public DaoException(string message) : base(message)
        {
        }
    }
}
