/*
 * Defines the exceptions raised when container calls fail; the two derived types build a fixed
 * message that names the failing container method and appends the error details.
 */
using DTMSetup.BoHelper.XML.Status;
using System;
using System.Globalization;

namespace ZenbeFen.SetupTooling.BoHelper.Exceptions
{
    public class ContainerException : Exception
    {
        public ContainerException(string message) : base(message)
        {
        }

        public ContainerException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ContainerInitializationException : ContainerException
    {
        /// <summary>
        /// The status object is kept for callers; a null Message just leaves the details line
        /// empty.
        /// </summary>
        public ContainerInitializationException(SetupStatus status) : base(FormatMessage(status.Message))
        {
            Status = status;
        }

        /// <summary>
        /// Status stays null on this path, so callers check it before use.
        /// </summary>
        public ContainerInitializationException(Exception innerException) : base(FormatMessage(innerException.Message), innerException)
        {
        }

        public SetupStatus Status { get; }

        private static string FormatMessage(string details)
        {
            // {0} receives the details and {1} the method name; nameof yields only the last
            // identifier, so the text shows Initialize.
            return string.Format(CultureInfo.CurrentCulture, "Feature Selection: Container function '{1}' aborted due to error!\r\nError Message:\r\n{0}", details, nameof(BoHelper.Initialize));
        }
    }

    public class ContainerUpdateException : ContainerException
    {
        /// <summary>
        /// Details are always empty here, so the message ends right after the error heading line.
        /// </summary>
        public ContainerUpdateException() : base(FormatMessage(string.Empty))
        {
        }
        private static string FormatMessage(string details)
        {
            return string.Format(CultureInfo.CurrentCulture, "Overview: Container function '{1}' aborted due to error!\r\nError Message:\r\n{0}", details, nameof(BoHelper.SetFeatureList));
        }
    }
}
