/*
 * An Exception subclass that adds a settable integer Status alongside the message and the inner
 * exception. Constructors without a status argument leave Status at 0, which cannot be told apart
 * from an explicit 0.
 */
using System;

namespace com.dallato.Service
{
    public class WebRestException : Exception
    {
        public WebRestException()
        {
            
        }

        public WebRestException(string message)
            : base(message)
        {
        }

        public WebRestException(int status, string message)
            : base(message)
        {
            Status = status;
        }

        public WebRestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public WebRestException(int status, string message, Exception innerException)
            : base(message, innerException)
        {
            Status = status;
        }

        public int Status { get; set; }
    }
}
