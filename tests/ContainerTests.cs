/*
 * xUnit tests drive BOinterfaceBase against two container packages, Container.v1.pkg and
 * Container.v2.pkg, in the test output folder. They check which container is loaded and what the
 * feature list and its summary counts hold. They also cover notifications from install, repair and
 * verify, and cancel, error and release handling. xUnit makes a new ContainerTests object per
 * test, so each test has its own BOinterfaceBase and its own temp folder, and Dispose releases the
 * container and deletes that folder. The assembly attribute makes the tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using DTMSetup.BoHelper.BOinterface;
using DTMSetup.BoHelper.XML.Features;
using DTMSetup.BoHelper.XML.Status;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace DTMSetup.Tests
{
    /// <summary>
    /// Collects the container's notifications, called across the container's domain.
    /// </summary>
    public class NotificationCollector : MarshalByRefObject
    {
        /// <summary>
        /// Notifications are added in the order the container sends them, which the install
        /// assertions rely on.
        /// </summary>
        public List<Notification> Received { get; } = new List<Notification>();

        public void Notify( string xmlNotification )
        {
            Received.Add( NotificationSerializer.Deserialize( xmlNotification ) );
        }
    }

    public class ContainerTests : IDisposable
    {
        private static readonly string V1 = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Container.v1.pkg" );
        private static readonly string V2 = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Container.v2.pkg" );

        /// <summary>
        /// The Guid in "N" format is 32 hex digits without hyphens, so each test object gets a
        /// folder name of its own.
        /// </summary>
        private readonly string folder = Path.Combine( Path.GetTempPath(), "DTMSetupTests" + Guid.NewGuid().ToString( "N" ) );

        private readonly BOinterfaceBase setup = new BOinterfaceBase();

        public ContainerTests()
        {
            Directory.CreateDirectory( folder );
        }

        public void Dispose()
        {
            setup.ReleaseContainer();
            Directory.Delete( folder, true );
        }

        /// <summary>
        /// Nothing ever creates this file, so it stands for a target container that does not exist
        /// yet.
        /// </summary>
        private string Missing => Path.Combine( folder, "missing.pkg" );

        /// <summary>
        /// A copy of the v1 package leaving out the parts whose names end with one of the given endings.
        /// </summary>
        private string PackageWithout( string ending )
        {
            // Every call writes to the same partial.pkg, and FileMode.Create overwrites it, so one
            // test can hold only one such package at a time.
            string path = Path.Combine( folder, "partial.pkg" );
            using( var source = Package.Open( V1, FileMode.Open, FileAccess.Read ) )
            using( var target = Package.Open( path, FileMode.Create ) )
            {
                // Only one ending is taken, and each kept part is copied with its Uri and content
                // type unchanged.
                foreach( var part in source.GetParts().Where( p => !p.Uri.OriginalString.EndsWith( ending ) ) )
                {
                    using( var from = part.GetStream( FileMode.Open, FileAccess.Read ) )
                    using( var to = target.CreatePart( part.Uri, part.ContentType ).GetStream() )
                    {
                        from.CopyTo( to );
                    }
                }
            }
            return path;
        }

        private void Initialise( string source, string target )
        {
            Assert.Equal( StatusType.Success, setup.InitialiseContainer( source, target, "Test", 1033 ).Classification );
        }

        [Theory]
        [InlineData( "v1", null, "1.0.0.0" )]
        [InlineData( "v2", "v1", "2.0.0.0" )]
        [InlineData( "v1", "v2", "2.0.0.0" )]
        public void NewInstallationLoadsTheNewerContainer( string source, string target, string loaded )
        {
            // A null target maps to Missing, as in a fresh installation.
            Initialise( source == "v1" ? V1 : V2, target == null ? Missing : target == "v1" ? V1 : V2 );

            Assert.True( setup.IsContainerInitialised );
            Assert.Equal( 3, FeatureListSerializer.Deserialize( setup.XmlString ).Feature.Length );
            Assert.Contains( "Container " + loaded + " initialised from '" + ( source == "v1" ? V1 : V2 ) + "'", setup.GetLastLogEntry() );
        }

        [Fact]
        public void NewInstallationWithoutAssemblyInTargetUsesSource()
        {
            // The target has every part of v1 except its .dll part, so the only assembly available
            // is the source's, version 2.0.0.0.
            Initialise( V2, PackageWithout( ".dll" ) );

            Assert.Contains( "Container 2.0.0.0", setup.GetLastLogEntry() );
        }

        [Fact]
        public void MaintenanceOpensTheTarget()
        {
            // An empty source with an existing target is the maintenance case, and the list is
            // read from the target.
            Initialise( string.Empty, V1 );

            Assert.Contains( "initialised from '" + V1 + "'", setup.GetLastLogEntry() );
            // A second InitialiseContainer on the same object, with an empty source and a target
            // that does not exist, still answers Success.
            Assert.Equal( StatusType.Success, setup.InitialiseContainer( string.Empty, Missing, "Test", 1033 ).Classification );
        }

        [Fact]
        public void ContainerErrorLeavesItUninitialised()
        {
            // Leaving out the .xml parts removes the feature list from the package, so
            // initialisation fails.
            SetupStatus status = setup.InitialiseContainer( PackageWithout( ".xml" ), Missing, "Test", 1033 );

            Assert.Equal( StatusType.Error, status.Classification );
            Assert.False( setup.IsContainerInitialised );
            // Once initialisation has failed, each call answers its own way: GetFeatureList gives
            // an empty string, SetFeatureList false and InstallFeatureList null.
            Assert.Equal( string.Empty, setup.GetFeatureList() );
            Assert.False( setup.SetFeatureList( setup.XmlString ) );
            Assert.Null( setup.InstallFeatureList( null ) );

            setup.ReleaseContainer();
            // Loader is non-public, so reflection reads it to show that release drops it.
            Assert.Null( typeof( BOinterfaceBase ).GetProperty( "Loader", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ).GetValue( setup ) );
        }

        [Fact]
        public void RejectedFeatureListKeepsTheOldOne()
        {
            Initialise( V1, Missing );
            string list = setup.GetFeatureList();

            // The Summary element is written without a prefix, so this plain text match finds it.
            Assert.Contains( "<Summary>", list );
            // Malformed XML is refused, and XmlString keeps the list GetFeatureList returned.
            Assert.False( setup.SetFeatureList( "<FeatureList>" ) );
            Assert.Equal( list, setup.XmlString );

            string removed = setup.RemoveAllFeatures();
            Assert.True( setup.SetFeatureList( removed ) );
            Assert.Equal( removed, setup.XmlString );
        }

        [Fact]
        public void InstallOrUpdatePlansNewestPackages()
        {
            Initialise( V1, Missing );

            FeatureList planned = FeatureListSerializer.Deserialize( setup.InstallOrUpdateFeatures() );
            var newStates = planned.Feature.SelectMany( f => f.FeatureItem ).Select( i => i.NewState ).ToArray();
            // The four packages across the three features are planned as: the first removed, the
            // other three activated.
            Assert.Equal( new[] { PackageStateType.notavailable, PackageStateType.activated, PackageStateType.activated, PackageStateType.activated }, newStates );

            setup.SetFeatureList( setup.XmlString );
            setup.GetFeatureList();
            long count = 0, size = 0;
            setup.GetRemovedFeatureCountAndSize( ref count, ref size );
            // Planning removes one package, and the reported size is 180.
            Assert.Equal( new long[] { 1, 180 }, new[] { count, size } );
            setup.GetVerifyFeatureCountAndSize( ref count, ref size );
            // The verify pair counts all four packages, 790 in all, the same total that removing
            // every feature reports.
            Assert.Equal( new long[] { 4, 500 + 120 + 50 + 120 }, new[] { count, size } );
        }

        [Fact]
        public void RemoveAllFeaturesFreesAllSpace()
        {
            Initialise( V1, Missing );

            setup.SetFeatureList( setup.RemoveAllFeatures() );
            setup.GetFeatureList();
            long count = 0, size = 0;
            setup.GetRemovedFeatureCountAndSize( ref count, ref size );

            Assert.Equal( new long[] { 4, 500 + 120 + 50 + 120 }, new[] { count, size } );
        }

        [Fact]
        public void ContainerPropertyIsPassedOrRejected()
        {
            Initialise( V1, Missing );

            setup.SetContainerProperty( PropertyHelper.BuildContainerProperty( "INSTALLDIR", "/opt/dtm" ) );
            Assert.Contains( "Property 'INSTALLDIR' set", setup.GetLastLogEntry() );

            // Assert.Throws matches the exact type, so malformed properties must surface as a
            // plain Exception, not a subclass.
            var ex = Assert.Throws<Exception>( () => setup.SetContainerProperty( "<ContainerProperties>" ) );
            Assert.False( string.IsNullOrEmpty( ex.Message ) );
        }

        [Fact]
        public void InstallRepairAndVerifyNotify()
        {
            Initialise( V1, Missing );
            setup.SetFeatureList( setup.InstallOrUpdateFeatures() );
            var installed = new NotificationCollector();
            var repaired = new NotificationCollector();
            var verified = new NotificationCollector();

            Assert.Equal( StatusType.Success, setup.InstallFeatureList( installed.Notify ).Classification );
            Assert.Equal( StatusType.Success, setup.RepairFeatureList( repaired.Notify ).Classification );
            Assert.Equal( StatusType.Success, setup.VerifyFeatureList( verified.Notify ).Classification );

            // Install reports only packages whose state changes: the first Core package is
            // removed, the second Core package is activated, and Documentation is activated. The
            // Tools package gives no notification at install.
            Assert.Equal( new[] { "Core 1 notavailable", "Core 1 activated", "Documentation 2 activated" },
                installed.Received.Select( n => n.Feature + " " + n.Version.Major + " " + n.State ) );
            // Repair reports each activated package, one per feature here, in feature-list order.
            Assert.Equal( new[] { "Core", "Documentation", "Tools" }, repaired.Received.Select( n => n.Feature ) );
            Assert.Equal( 3, verified.Received.Count );
        }

        [Fact]
        public void CancelStopsInstallThenCleanupAndRelease()
        {
            Initialise( V1, Missing );
            setup.SetFeatureList( setup.InstallOrUpdateFeatures() );
            var notifications = new NotificationCollector();

            // The cancel comes before the install starts, so the install stops before its first
            // package and sends no notification.
            setup.CancelContainer();
            SetupStatus status = setup.InstallFeatureList( notifications.Notify );

            Assert.True( setup.CancelExecuted );
            Assert.Equal( StatusType.Error, status.Classification );
            Assert.Equal( "Installation cancelled", status.InnerException.Message );
            Assert.Empty( notifications.Received );
            // Cleanup still succeeds after a cancelled install.
            Assert.True( setup.Cleanup( V1, Missing, "Test", 1033, notifications.Notify ) );

            setup.ReleaseContainer();
            Assert.False( setup.IsContainerInitialised );
            // After release, InstallFeatureList answers null instead of a status, the same as when
            // initialisation failed.
            Assert.Null( setup.InstallFeatureList( notifications.Notify ) );
        }
    }
}
