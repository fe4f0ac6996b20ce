using System;

namespace Org.Mentalis.Utilities {
    /// <summary>
    /// This exception is thrown when an error occurs in a privilege related operation.
    /// </summary>
    public class PrivilegeException : Exception {
        /// <summary>
        /// Creates a new PrivilegeException instance.
        /// </summary>
        public PrivilegeException() {
        }

        /// <summary>
        /// Creates a new PrivilegeException instance.
        /// </summary>
        /// <param name="message">A message that describes the exception.</param>
        public PrivilegeException(string message) : base(message) {
        }
    }
}
