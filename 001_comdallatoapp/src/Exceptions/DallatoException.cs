/*
 * Declares the app's own exception type, which has only a parameterless constructor.
 */
using System;

namespace com.dallato.app.Exceptions
{
    public class DallatoException : Exception
    {
        public DallatoException()
        {
        }
    }
}
