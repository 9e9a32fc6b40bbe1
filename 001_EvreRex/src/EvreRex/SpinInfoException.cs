using System;

namespace EvreRex
{
    /// <summary>
    /// Signals invalid spin settings; each constructor only forwards to Exception, so message and
    /// inner exception behave exactly as in the base class.
    /// </summary>
    public class SpinInfoException : Exception
    {
        /// <summary>
        /// Constructs an exception of type SpinInfoException with the default message.
        /// </summary>
        public SpinInfoException() : base() { }

        /// <summary>
        /// Constructs an exception of type SpinInfoException with a specified message.
        /// </summary>
        public SpinInfoException( string sMessage ) : base( sMessage ) { }

        /// <summary>
        /// Constructs an exception of type SpinInfoException with a specified message 
        /// and its inner exception.
        /// </summary>
        public SpinInfoException( string sMessage, Exception innerException ) 
            : base( sMessage, innerException ) { }
    }
}
