using System;
using System.Runtime.Serialization;

namespace Garlario.IoTClient.Common.Util
{
    /// <summary>
    /// Thrown in case the service address could not be retrieved
    /// </summary>
    [Serializable]
    public class ServiceAddressException : Exception
    {
        //
        // For guidelines regarding the creation of new exception types, see
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconerrorraising.asp
        // and
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp
        //

        public ServiceAddressException() : this((Exception)null) { }

        /// <summary>
        /// Without a message, this fixed text is used. The parameterless constructor also routes
        /// here, with a null inner exception.
        /// </summary>
        public ServiceAddressException(Exception innerException) 
            : base("The service address could not be retrieved.", innerException)
        { }

        public ServiceAddressException(string message) : base(message) { }
        public ServiceAddressException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Needed so this [Serializable] type can be rebuilt from serialized data.
        /// </summary>
        protected ServiceAddressException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
