/*
 * Exception type with the three usual constructors: none, a message, or a message and an inner
 * exception.
 */
using System;

namespace VelbeRex.Revit.Addin
{
    public class StructuredStorageException : Exception
    {
        public StructuredStorageException()
        {
        }

        public StructuredStorageException(string message) : base(message)
        {
        }

        public StructuredStorageException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
