/*
 * Exception carrying only a message, derived from SystemException rather than Exception directly.
 */
using System;

namespace com.sap.nw.nwbc.config
{
    public class InvalidFileAccessException : System.SystemException
    {
        // Constructor
        public InvalidFileAccessException(String message)
            : base(message)
        { }
    }
}
