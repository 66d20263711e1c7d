/*
 * Exception for failed Win32 calls that keeps the numeric error code alongside a message built
 * from it. Constructors taking a code format the message through GetString, while those taking
 * only a message leave ErrorCode at 0. The code survives serialization under the key errorCode.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Garlario.CID.Base.Communication.Shared.Win32
{
    /// <summary>
    /// The exception that is thrown when a win32 API call fails.
    /// </summary>
    [Serializable]
    public class Win32FileException : Exception
    {
        protected long errorCode;

        #region constructors

        /// <summary>
        /// Captures Marshal.GetLastWin32Error at construction, so it must be created straight after
        /// the failing call.
        /// </summary>
        public Win32FileException()
            : this(Marshal.GetLastWin32Error(), string.Empty)
        {
        }

        /// <summary>
        /// A null message means the formatted text gets no prefix.
        /// </summary>
        public Win32FileException(long errorCode)
            : this(errorCode, null)
        {
        }

        public Win32FileException(string message)
            : base(message)
        {
        }

        public Win32FileException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public Win32FileException(long errorCode, string message)
            : base(GetString(errorCode, message))
        {
            this.errorCode = errorCode;
        }

        #endregion

        #region public properties

        public long ErrorCode => errorCode;

        #endregion

        #region serialization

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("errorCode", errorCode);
            base.GetObjectData(info, context);
        }

        protected Win32FileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            errorCode = info.GetInt64("errorCode");
        }

        #endregion

        /// <summary>
        /// Adds the system text for the code when it is nonzero and fits in an int, then prefixes
        /// the message if one is given. Example: code 5 with message "open" gives "open: ErrorCode:
        /// 5: " followed by that text, and code 0 with message "open" gives "open: ".
        /// </summary>
        private static string GetString(long errorCode, string message)
        {
            var result = string.Empty;

            if (errorCode != 0 && errorCode <= int.MaxValue && errorCode >= int.MinValue)
            {
                result = "ErrorCode: " + errorCode + ": " + new Win32Exception((int)errorCode).Message;
            }

            if (!string.IsNullOrEmpty(message))
            {
                result = message + ": " + result;
            }

            return result;
        }

        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1602:EnumerationItemsMustBeDocumented", Justification = "Documentation in MSDN")]
        public enum SystemError
        {
            Success = 0,
            GenFailure = 31,
            InsufficientBuffer = 122,
            NoMoreItems = 259,
        }
    }
}
