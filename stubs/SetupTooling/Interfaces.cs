// Stand-in for the setup tooling's interfaces assembly, which can't be had here: the logging
// interface the container logs through and the callback type it notifies progress with.
namespace ZenbeFen.SetupTooling.Interfaces
{
    /// <summary>
    /// Called by the container with a serialised Notification.
    /// </summary>
    public delegate void DelegateCallbackNotification( string notification );

    public interface ISetupLogging
    {
        bool IsDebugEnabled();

        bool IsInfoEnabled();

        bool IsWarnEnabled();

        bool IsErrorEnabled();

        bool IsFatalEnabled();

        void LogDebug( string logSource, string message );

        void LogInfo( string logSource, string message );

        void LogWarn( string logSource, string message );

        void LogError( string logSource, string message );

        void LogFatal( string logSource, string message );
    }
}
