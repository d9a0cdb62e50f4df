/*
 * Exercises BoLogger through its public calls: level filtering, the two output formats, draining
 * of the collected text, and the remoting lease that keeps a marshalled logger alive. Each test
 * builds its own logger, so the only shared state is the process-wide lease poll time set in the
 * remoting test.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Threading;
using DTMSetup.BoHelper.BOinterface;
using Xunit;

namespace DTMSetup.Tests
{
    /// <summary>
    /// A logger whose lease would run out at once unless something renews it.
    /// </summary>
    public class ShortLeaseLogger : BoLogger
    {
        public override object InitializeLifetimeService()
        {
            // Lease properties can only be set while the lease is still in its initial state, so
            // they are changed here, before the lease is returned to the remoting runtime.
            var lease = (ILease)base.InitializeLifetimeService();
            lease.InitialLeaseTime = TimeSpan.FromMilliseconds( 100 );
            lease.RenewOnCallTime = TimeSpan.FromMilliseconds( 100 );
            return lease;
        }
    }

    public class LoggerTests
    {
        [Fact]
        public void LevelsFilterMessages()
        {
            // Warning admits itself and every more severe level, so Fatal, Error and Warn are on
            // and Info and Debug are off.
            var logger = new BoLogger( LogLevel.Warning );

            Assert.Equal( new[] { true, true, true, false, false },
                new[] { logger.IsFatalEnabled(), logger.IsErrorEnabled(), logger.IsWarnEnabled(), logger.IsInfoEnabled(), logger.IsDebugEnabled() } );
            logger.LogDebug( "Test", "debug" );
            logger.LogInfo( "Test", "info" );
            logger.LogWarn( "Test", "warn" );
            logger.LogError( "Test", "error" );
            logger.SetLogLevel( LogLevel.Fatal );
            logger.LogError( "Test", "hidden" );
            logger.LogFatal( "Test", "fatal" );

            // One read returns everything logged since the previous read, so this single string
            // covers all the calls above.
            string log = logger.GetLastLogEntry();
            Assert.DoesNotContain( "debug", log );
            Assert.DoesNotContain( "info", log );
            Assert.DoesNotContain( "hidden", log );
            Assert.Contains( "(Warning): warn", log );
            Assert.Contains( "(Error): error", log );
            Assert.Contains( "(Fatal): fatal", log );
            // A logger built without a level starts at DEBUG and records that choice as an Info
            // entry.
            Assert.Contains( "(Info): Log level set to 'DEBUG'", new BoLogger().GetLastLogEntry() );
        }

        [Fact]
        public void FormatsAndDrainsEntries()
        {
            var logger = new BoLogger( LogFormat.MsiFormat, LogLevel.Error );
            logger.LogError( "Test", "value [1]" );
            logger.LogError( "Test", "   " );
            logger.LogError( "Test", "second" );

            Assert.Matches( @"^BO Logger \([0-9a-f]{4,}:[0-9a-f]{4,}\)\(\d\d:\d\d:\d\d:\d{3}\): \(Error\): value \(1\)\r\nBO Logger .*: second\z", logger.GetLastLogEntry() );
            Assert.Equal( string.Empty, logger.GetLastLogEntry() );

            logger.SetLogFormat( LogFormat.BaFormat );
            logger.LogError( "Test", "value [1]" );
            Assert.Matches( @"^\r\n\[[0-9a-f]{4,}:[0-9a-f]{4,}\]\[\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d\]i000: BO Logger \(Error\): value \[1\]\z", logger.GetLastLogEntry() );
        }

        [Fact]
        public void RemotingLeaseIsSponsored()
        {
            // A short poll interval makes the lease manager check the 100 ms lease often, so a
            // lease that nothing renewed would expire well within the one-second sleep.
            LifetimeServices.LeaseManagerPollTime = TimeSpan.FromMilliseconds( 50 );
            var logger = new ShortLeaseLogger();
            RemotingServices.Marshal( logger );
            var lease = (ILease)RemotingServices.GetLifetimeService( logger );

            Thread.Sleep( 1000 );

            Assert.Equal( LeaseState.Active, lease.CurrentState );
            // More than ten seconds left shows the lease was extended far beyond its own 100 ms,
            // not merely renewed by a call.
            Assert.True( lease.CurrentLeaseTime > TimeSpan.FromSeconds( 10 ) );
            logger.Dispose();
            RemotingServices.Disconnect( logger );
        }
    }
}
