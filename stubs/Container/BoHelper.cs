// Stand-in for the setup container's host side, the maker's code that can't be had here: it reads its
// feature list out of its package, plans nothing itself, applies the new states the installer sets and
// reports progress. It answers every call with a serialised SetupStatus and has no install engine.
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;
using ZenbeFen.SetupTooling.Interfaces;

namespace ZenbeFen.SetupTooling.BoHelper
{
    public class BoHelper
    {
        private static readonly XNamespace StatusNs = "http://schemas.zenbefen.biz/setup-tooling/setupstatus";
        private static readonly XNamespace FeatureListNs = "http://schemas.zenbefen.biz/setup-tooling/featurelist";
        private static readonly XNamespace NotificationNs = "http://schemas.zenbefen.biz/setup-tooling/notification";
        private static readonly XNamespace TypesNs = "http://schemas.zenbefen.biz/setup-tooling/types";

        private const string FeatureListPart = "/FeatureList.xml";
        private const string Source = "Container";

        private ISetupLogging logger;

        private XDocument featureList;

        private bool cancelled;

        /// <summary>
        /// Reads the feature list from the source container when a source is given, else from the
        /// target.
        /// </summary>
        public void Initialize( ISetupLogging logger, string targetContainerPath, string sourceContainerPath, int lcid, ref string status )
        {
            this.logger = logger;
            string path = string.IsNullOrEmpty( sourceContainerPath ) ? targetContainerPath : sourceContainerPath;
            status = Run( () =>
            {
                using( var package = Package.Open( path, FileMode.Open, FileAccess.Read ) )
                using( var stream = package.GetPart( new Uri( FeatureListPart, UriKind.Relative ) ).GetStream( FileMode.Open, FileAccess.Read ) )
                {
                    featureList = XDocument.Load( stream );
                }
                cancelled = false;
                logger.LogInfo( Source, string.Format( "Container {0} initialised from '{1}' for language {2}", typeof( BoHelper ).Assembly.GetName().Version, path, lcid ) );
            } );
        }

        /// <summary>
        /// Hands back the list with its summary computed from the new states.
        /// </summary>
        public void GetFeatureList( ref string featureListXml, ref string status )
        {
            string result = null;
            status = Run( () =>
            {
                CheckInitialised();
                long diskSpace = 0;
                uint toRemove = 0;
                foreach( var item in featureList.Descendants( FeatureListNs + "FeatureItem" ) )
                {
                    string state = (string)item.Element( TypesNs + "State" );
                    string newState = (string)item.Element( TypesNs + "NewState" ) ?? state;
                    diskSpace += DiskSpace( item, newState ) - DiskSpace( item, state );
                    if( newState == "notavailable" && state != "notavailable" )
                    {
                        toRemove++;
                    }
                }

                featureList.Root.Element( FeatureListNs + "Summary" )?.Remove();
                featureList.Root.Add( new XElement( FeatureListNs + "Summary",
                    new XElement( FeatureListNs + "TotalDiskSpace", diskSpace ),
                    new XElement( FeatureListNs + "NumberOfPackagesToRemove", toRemove ) ) );
                result = featureList.ToString();
            } );
            featureListXml = result;
        }

        public void SetFeatureList( string xmlFeatureList, ref string status )
        {
            status = Run( () =>
            {
                CheckInitialised();
                var list = XDocument.Parse( xmlFeatureList );
                if( list.Root.Name != FeatureListNs + "FeatureList" )
                {
                    throw new InvalidDataException( "The feature list's root is '" + list.Root.Name + "'" );
                }
                featureList = list;
                logger.LogDebug( Source, "Feature list set" );
            } );
        }

        public void SetSetupProperties( string xmlProperty, ref string status )
        {
            status = Run( () =>
            {
                CheckInitialised();
                var root = XDocument.Parse( xmlProperty ).Root;
                if( root.Name.LocalName != "ContainerProperties" )
                {
                    throw new InvalidDataException( "The properties' root is '" + root.Name + "'" );
                }
                foreach( var property in root.Descendants( TypesNs + "Name" ) )
                {
                    logger.LogInfo( Source, "Property '" + property.Value + "' set to '" + (string)property.Parent.Element( TypesNs + "Value" ) + "'" );
                }
            } );
        }

        /// <summary>
        /// Applies each package's new state and notifies once per changed package; stops with an
        /// error once a cancel was notified.
        /// </summary>
        public void Install( DelegateCallbackNotification callback, ref string status )
        {
            status = Run( () =>
            {
                CheckInitialised();
                foreach( var item in featureList.Descendants( FeatureListNs + "FeatureItem" ).ToList() )
                {
                    if( cancelled )
                    {
                        throw new OperationCanceledException( "Installation cancelled" );
                    }

                    var newState = item.Element( TypesNs + "NewState" );
                    if( newState != null )
                    {
                        newState.Remove();
                        var state = item.Element( TypesNs + "State" );
                        if( state.Value != newState.Value )
                        {
                            state.Value = newState.Value;
                            Notify( callback, item, newState.Value );
                        }
                    }
                }
                logger.LogInfo( Source, "Install finished" );
            } );
        }

        public void Repair( DelegateCallbackNotification callback, ref string status )
        {
            status = Run( () => NotifyActivated( callback, "Repair" ) );
        }

        public void Verify( DelegateCallbackNotification callback, ref string status )
        {
            status = Run( () => NotifyActivated( callback, "Verify" ) );
        }

        public void NotifyCancel()
        {
            cancelled = true;
            logger?.LogWarn( Source, "Cancel requested" );
        }

        public void Cleanup( ISetupLogging logger, string targetContainerPath, string sourceContainerPath, int lcid, DelegateCallbackNotification callback, ref string status )
        {
            status = Run( () => logger.LogInfo( Source, "Cleanup of '" + ( string.IsNullOrEmpty( sourceContainerPath ) ? targetContainerPath : sourceContainerPath ) + "'" ) );
        }

        public void Close()
        {
            logger?.LogInfo( Source, "Container closed" );
            featureList = null;
            logger = null;
        }

        private void NotifyActivated( DelegateCallbackNotification callback, string function )
        {
            CheckInitialised();
            foreach( var item in featureList.Descendants( FeatureListNs + "FeatureItem" ) )
            {
                if( (string)item.Element( TypesNs + "State" ) == "activated" )
                {
                    Notify( callback, item, "activated" );
                }
            }
            logger.LogInfo( Source, function + " finished" );
        }

        private static void Notify( DelegateCallbackNotification callback, XElement item, string state )
        {
            var notification = new XElement( NotificationNs + "Notification",
                new XElement( NotificationNs + "Feature", (string)item.Parent.Element( FeatureListNs + "Name" ) ),
                new XElement( NotificationNs + "Version", item.Element( TypesNs + "Version" ).Elements() ),
                new XElement( NotificationNs + "State", state ) );
            callback?.Invoke( notification.ToString() );
        }

        /// <summary>
        /// Activated packages take their packed and deployed size, available ones their packed size.
        /// </summary>
        private static long DiskSpace( XElement item, string state )
        {
            long packed = (long)item.Element( TypesNs + "PackedSize" );
            switch( state )
            {
                case "activated":
                    return packed + (long)item.Element( TypesNs + "DeployedSize" );
                case "available":
                    return packed;
                default:
                    return 0;
            }
        }

        private void CheckInitialised()
        {
            if( featureList == null )
            {
                throw new InvalidOperationException( "The container is not initialised" );
            }
        }

        /// <summary>
        /// Runs a function and answers Success, or Error with the exception's message.
        /// </summary>
        private string Run( Action function )
        {
            var status = new XElement( StatusNs + "SetupStatus" );
            try
            {
                function();
                status.Add( new XElement( StatusNs + "StatusCode", 0 ), new XElement( StatusNs + "Classification", "Success" ) );
            }
            catch( Exception ex )
            {
                logger?.LogError( Source, ex.Message );
                status.Add( new XElement( StatusNs + "StatusCode", 1 ), new XElement( StatusNs + "Classification", "Error" ),
                    new XElement( StatusNs + "Message", ex.Message ),
                    new XElement( StatusNs + "InnerException", new XElement( TypesNs + "Message", ex.Message ) ) );
            }
            return status.ToString();
        }
    }
}
