/*
 * Collects formatted log lines in memory so they can be fetched later, implementing ISetupLogging;
 * as a MarshalByRefObject it can be handed to the container's code as a remoting proxy rather than
 * as a copy. Each message is filtered by the current level, formatted by PrepareMessages according
 * to the log format, and enqueued under a static lock. GetLastLogEntry drains the queue in one
 * step. The queue is static, so all instances share it, and every constructor replaces it with a
 * new empty queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Remoting.Lifetime;
using System.Text;
using System.Threading;
using ZenbeFen.SetupTooling.GUIDomainAssemblyLoader;
using ZenbeFen.SetupTooling.Interfaces;

namespace DTMSetup.BoHelper.BOinterface
{
    public enum LogFormat
    {
        BaFormat = 0,
        MsiFormat,
    }

    public enum LogLevel
    {
        Fatal = 0,
        Error,
        Warning,
        Info,
        Debug
    }

    /// <summary>
    /// Setting a level enables that level and every level below it. For example, at Warning,
    /// IsWarnEnabled is true because Warning is greater than Error, while IsInfoEnabled is false
    /// because Warning is not greater than Warning.
    /// </summary>
    public class BoLogger : MarshalByRefObject, ISetupLogging, IDisposable
    {
        private static readonly object logBlock = new object();

        private static Queue<string> logQueue;

        private LogLevel logLevel { get; set; }

        private LogFormat logFormat { get; set; }

        #region constructors
        public BoLogger() : this( LogFormat.MsiFormat, LogLevel.Debug )
        {
        }

        public BoLogger( LogFormat logFormat ) : this( logFormat, LogLevel.Debug )
        {
        }

        public BoLogger( LogLevel logLevel ) : this( LogFormat.MsiFormat, logLevel )
        {
        }

        /// <summary>
        /// The format is set before the level because SetLogLevel logs a message, and that message
        /// must already use the chosen format.
        /// </summary>
        public BoLogger( LogFormat logFormat, LogLevel logLevel )
        {
            logQueue = new Queue<string>();
            SetLogFormat( logFormat );
            SetLogLevel( logLevel );
        }
        #endregion

        #region ISetupLogging implementation

        public bool IsDebugEnabled()
        {
            return ( logLevel > LogLevel.Info );
        }

        public bool IsInfoEnabled()
        {
            return ( logLevel > LogLevel.Warning );
        }

        public bool IsWarnEnabled()
        {
            return ( logLevel > LogLevel.Error );
        }

        public bool IsErrorEnabled()
        {
            return ( logLevel > LogLevel.Fatal );
        }

        public bool IsFatalEnabled()
        {
            return true;
        }


        public void LogDebug( string logSource, string message )
        {
            if( IsDebugEnabled() )
            {
                PrepareMessages( "Debug", logSource, message );
            }
        }

        public void LogInfo( string logSource, string message )
        {
            if( IsInfoEnabled() )
            {
                PrepareMessages( "Info", logSource, message );
            }
        }

        public void LogWarn( string logSource, string message )
        {
            if( IsWarnEnabled() )
            {
                PrepareMessages( "Warning", logSource, message );
            }
        }

        public void LogError( string logSource, string message )
        {
            if( IsErrorEnabled() )
            {
                PrepareMessages( "Error", logSource, message );

            }
        }

        /// <summary>
        /// Fatal messages bypass the level check and are always queued unless blank.
        /// </summary>
        public void LogFatal( string logSource, string message )
        {
            PrepareMessages( "Fatal", logSource, message );
        }

        #endregion

        public void SetLogLevel( LogLevel level )
        {
            logLevel = level;

            // This entry appears only at Info or Debug; at lower levels LogInfo drops it.
            LogInfo( "", "Log level set to '" + logLevel.ToString( "G" ).ToUpper() + "'" );
        }

        public void SetLogFormat( LogFormat lf )
        {
            logFormat = lf;
        }

        public String GetLastLogEntry()
        {
            var sb = new StringBuilder();

            lock( logBlock )
            {
                foreach( var logLine in GetLogQueueContent() )
                {
                    sb.Append( logLine );
                }

            }

            return sb.ToString();
        }


        /// <summary>
        /// Enqueues a string state under the same lock as synchronous logging, and ignores any
        /// state that is not a string.
        /// </summary>
        public void ThreadPoolCallback( object threadContext )
        {
            var message = threadContext as String;
            if( message != null )
            {
                lock( logBlock )
                {
                    logQueue.Enqueue( message );
                }
            }
        }


        /// <summary>
        /// Must be called while holding logBlock. Every formatted line begins with a line break, so
        /// in MSI format the break is removed from the first line of the batch so the text does not
        /// start with an empty line; BA format keeps it.
        /// </summary>
        private string[] GetLogQueueContent()
        {
            var queueSize = logQueue.Count;
            var logQueueClone = logQueue.ToArray();
            // flush the queue
            logQueue.Clear();

            if( queueSize > 0 && logFormat == LogFormat.MsiFormat && logQueueClone[ 0 ].StartsWith( "\r\n" ) )
            {
                logQueueClone[ 0 ] = logQueueClone[ 0 ].Substring( 2 );
            }

            return logQueueClone;
        }


        /// <summary>
        /// Null or whitespace messages are dropped. In MSI format square brackets in the message
        /// become parentheses.
        /// </summary>
        private void PrepareMessages( string msgType, string logSource, string message )
        {
            if( string.IsNullOrWhiteSpace( message ) )
            {
                return;
            }

            var fmt = string.Empty;
            var now = DateTime.Now;
            var pid = Process.GetCurrentProcess().Id;
            var tid = Thread.CurrentThread.ManagedThreadId;
            var cultureInfo = CultureInfo.CurrentUICulture;

            switch( logFormat )
            {
                case LogFormat.BaFormat:
                    // The process and thread ids are written as at least four hex digits and the
                    // time in sortable ISO form.
                    fmt = string.Format( "\r\n[{0:x4}:{1:x4}][{2:s}]i000: BO Logger ({3}): {4}", pid, tid, now, msgType, message );
                    break;
                case LogFormat.MsiFormat:
                    message = message.Replace( "[", "(" );
                    message = message.Replace( "]", ")" );
                    fmt = string.Format( "\r\nBO Logger ({0:x4}:{1:x4})({2}): ({3}): {4}", pid, tid, now.ToString( "HH:mm:ss:fff", cultureInfo ), msgType, message );
                    break;
                default:
                    // An unknown format leaves fmt empty, and AddToLogContent then queues nothing.
                    break;
            }

            AddToLogContent( fmt );
        }

        private void AddToLogContent( string message )
        {
            if( !string.IsNullOrEmpty( message ) )
            {
                lock( logBlock )
                {
                    // put message into internal log
                    logQueue.Enqueue( message );
                }
            }
        }

        private void AsyncAddToLogContent( string message )
        {
            ThreadPool.QueueUserWorkItem( ThreadPoolCallback, message );
        }

        /// <summary>
        /// Passes the lease created by the base class to RemotingLifetimeSponsor.RegisterSponsor
        /// before returning it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            object lease = base.InitializeLifetimeService();
            RemotingLifetimeSponsor.RegisterSponsor( lease as ILease );
            return lease;
        }

        internal void UnregisterLifetimeService()
        {
            RemotingLifetimeSponsor.UnregisterSponsor( this );
        }

        /// <summary>
        /// Disposing only unregisters this object from RemotingLifetimeSponsor; the queue stays
        /// usable afterwards.
        /// </summary>
        public void Dispose()
        {
            UnregisterLifetimeService();
        }
    }
}
