using DTMSetup.BoHelper.XML.Status;
using System;

namespace ZenbeFen.SetupTooling.BoHelper.Extensions
{
    /// <summary>
    /// Extension to the <see cref="SetupStatus"/> type, that provides some useful
    /// methods to handle the status codes.
    /// </summary>
    public static class SetupStatusFactory
    {
        /// <summary>
        /// Create a <see cref="SetupStatus"/> object that contains an exception.
        /// </summary>
        /// <returns>A SetupStatus instance</returns>
        public static SetupStatus CreateFromException(Exception ex)
        {
            // Every exception maps to status code 14. InnerException and MessageParameters are not
            // copied.
            return new SetupStatus
            {
                Classification = StatusType.Error,
                Message = ex.Message,
                StackTrace = ex.StackTrace,
                StatusCode = 14u,
            };
        }

        /// <summary>
        /// Create a <see cref="SetupStatus"/> object with error classification and a status by code.
        /// </summary>
        /// <returns>A SetupStatus instance</returns>
        public static SetupStatus Error(uint statusCode, string message = "")
        {
            // StackTrace and MessageParameters stay null, and the message defaults to an empty
            // string, not null.
            return new SetupStatus
            {
                Classification = StatusType.Error,
                Message = message,
                StatusCode = statusCode
            };
        }

        /// <summary>
        /// Create a <see cref="SetupStatus"/> object with the success state.
        /// </summary>
        /// <returns>A SetupStatus instance</returns>
        public static SetupStatus Success
        {
            get
            {
                // Each read returns a new instance, so a caller that changes it does not affect
                // other results.
                return new SetupStatus
                {
                    Classification = StatusType.Success,
                    StatusCode = 0u
                };
            }
        }
    }
}
