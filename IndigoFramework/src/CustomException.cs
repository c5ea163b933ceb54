using System;

namespace Indigo.Framework
{
    /// <summary>
    /// Base of the framework's own exceptions.
    /// </summary>
    public class CustomException : Exception
    {
        public CustomException(string message)
            : base(message)
        {
        }
    }
}
