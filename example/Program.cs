/*
 * Runs one install pass: the container package SampleContainer.pkg beside the executable is
 * installed into a target under the temp folder. Main initialises the container through
 * BOinterfaceBase and prints each package's current state from the feature list. It then plans an
 * install or update and hands that plan back to the container. The install runs while Progress
 * prints each notification it receives. Last come the removal and verify counts and sizes and the
 * last log entry, then the container is released; exit code 1 means initialisation did not
 * succeed.
 */
using System;
using System.IO;
using DTMSetup.BoHelper.BOinterface;
using DTMSetup.BoHelper.XML.Features;
using DTMSetup.BoHelper.XML.Status;

namespace DTMSetup.Example
{
    /// <summary>
    /// Receives the container's notifications; it lives in this domain and is called across the
    /// container's.
    /// </summary>
    public class Progress : MarshalByRefObject
    {
        public void Notify( string xmlNotification )
        {
            // The argument is the XML of a Notification, turned back into the generated class
            // before its fields are printed.
            Notification notification = NotificationSerializer.Deserialize( xmlNotification );
            Console.WriteLine( "  {0} {1}.{2} is {3}", notification.Feature, notification.Version.Major, notification.Version.Minor, notification.State );
        }
    }

    public static class Program
    {
        public static int Main()
        {
            string source = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "SampleContainer.pkg" );
            // Nothing is installed yet, so the target container does not exist.
            string target = Path.Combine( Path.GetTempPath(), "DTMSetupExample", "Installed.pkg" );

            var setup = new BOinterfaceBase();
            SetupStatus status = setup.InitialiseContainer( source, target, "Example", 1033 );
            Console.WriteLine( "Initialise: " + status.Classification );
            // Any classification other than Success, not only Error, ends the run here, before the
            // feature list is read.
            if( status.Classification != StatusType.Success )
            {
                return 1;
            }

            foreach( FeatureListFeature feature in FeatureListSerializer.Deserialize( setup.XmlString ).Feature )
            {
                foreach( PackagePropertiesType package in feature.FeatureItem )
                {
                    Console.WriteLine( "{0} {1}.{2} is {3}", feature.Name, package.Version.Major, package.Version.Minor, package.State );
                }
            }

            setup.SetFeatureList( setup.InstallOrUpdateFeatures() );
            // GetFeatureList comes after SetFeatureList and before the count queries, the same
            // order the tests keep.
            setup.GetFeatureList();

            Console.WriteLine( "Install:" );
            // The callback's target derives from MarshalByRefObject, so the container's domain
            // calls back into this domain by reference rather than getting a copy of Progress.
            status = setup.InstallFeatureList( new Progress().Notify );
            Console.WriteLine( "Install: " + status.Classification );

            long count = 0;
            long size = 0;
            // count and size are reused: each query overwrites both, so each pair must be printed
            // before the next query.
            setup.GetRemovedFeatureCountAndSize( ref count, ref size );
            Console.WriteLine( "To remove: {0} package(s), disk space change {1}", count, size );
            setup.GetVerifyFeatureCountAndSize( ref count, ref size );
            Console.WriteLine( "To verify: {0} package(s), {1} in all", count, size );

            Console.WriteLine( "Log:" );
            Console.WriteLine( setup.GetLastLogEntry() );
            setup.ReleaseContainer();
            return 0;
        }
    }
}
