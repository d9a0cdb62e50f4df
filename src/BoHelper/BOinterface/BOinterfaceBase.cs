/*
 * Wraps a setup container loaded through a GUIContainerAssemblyLoader and drives it by calling
 * named functions ("Initialize", "GetFeatureList", "Install" and so on) with object arrays passed
 * by ref, where the container writes its result as SetupStatus XML into the last array slot.
 * InitialiseContainer must succeed before most other calls do anything, since they check
 * IsInitialised and silently return an empty, false or null result otherwise. The current feature
 * list is cached twice, as XML in xmlString and as the deserialised FeatureList in boFeatures, and
 * CreateFeatureObjects and CreateFeatureXML keep the two in step. The feature-state methods edit
 * NewState on the cached packages and re-serialise them, so their returned XML reflects the edits.
 * ReleaseContainer closes the container and disposes both the loader and the logger.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Packaging;
using System.Linq;
using ZenbeFen.SetupTooling.BoHelper.Extensions;
using ZenbeFen.SetupTooling.GUIDomainAssemblyLoader;
using ZenbeFen.SetupTooling.Interfaces;
using DTMSetup.BoHelper.XML;
using DTMSetup.BoHelper.XML.Features;
using DTMSetup.BoHelper.XML.Status;

namespace DTMSetup.BoHelper.BOinterface
{
    // FxCop cannot analyse content for references constructed via GUIContainerAssemblyLoader
    [ExcludeFromCodeCoverage]
    public class BOinterfaceBase
    {

        #region Constructor

        /// <summary>
        /// Uses the default BoLogger, which starts in MSI format at Debug level.
        /// </summary>
        public BOinterfaceBase()
        {
            _logger = new BoLogger();

            IsInitialised = false;
            Loader = null;
        }

        public BOinterfaceBase( LogFormat logFormat, LogLevel logLevel )
        {
            _logger = new BoLogger( logFormat, logLevel );

            IsInitialised = false;
            Loader = null;
        }
        #endregion

        #region Properties

        public BoLogger Logger => _logger;

        private BoLogger _logger;

        /// <summary>
        /// Deserialised form of xmlString; null until a feature list is parsed and reset to null
        /// whenever parsing or a container call for the list fails.
        /// </summary>
        protected FeatureList boFeatures { get; set; }

        private string xmlString { get; set; }

        /// <summary>
        /// Setting this writes only the XML and does not reparse boFeatures, so the two caches can
        /// differ until CreateFeatureObjects runs.
        /// </summary>
        public string XmlString
        {
            get { return xmlString; }
            set { xmlString = value; }
        }

        private GUIContainerAssemblyLoader Loader { get; set; }

        private bool IsInitialised { get; set; }

        public bool IsContainerInitialised => IsInitialised;

        public bool CancelExecuted { get; set; }

        #endregion

        /// <summary>
        /// Resets the logger to MSI format and Debug level; SetLogLevel also queues an info entry
        /// announcing the new level.
        /// </summary>
        public void InitialiseBOInterfaceLogger()
        {
            if( _logger != null )
            {
                _logger.SetLogFormat( LogFormat.MsiFormat );
                _logger.SetLogLevel( LogLevel.Debug );
            }

        }


        /// <summary>
        /// A second call after success returns Success at once without building a new loader. The
        /// loader is created before initialisation is attempted and stays assigned even when it
        /// fails, so ReleaseContainer can still dispose it. After success the feature list is
        /// fetched and cached; its return value is ignored here, but an exception from it
        /// propagates to the caller.
        /// </summary>
        public SetupStatus InitialiseContainer( string sourceContainerPath, string targetContainerPath, string identifier, int lcid )
        {
            if( IsInitialised )
            {
                return SetupStatusFactory.Success;
            }

            // A non-empty sourceContainerPath selects the new-installation path, which may load
            // the newer of source and target; an empty one loads from the target only.
            Loader = ContainerLoaderFactory.CreateContainerLoader( sourceContainerPath, targetContainerPath, _logger );

            SetupStatus status = ExecuteInitializationFunction( sourceContainerPath, targetContainerPath, lcid );
            IsInitialised = status != null && status.Classification == StatusType.Success;

            if( IsInitialised )
            {
                GetFeatureList();
            }

            return status;
        }

        /// <summary>
        /// Slot order is logger, target path, source path, lcid, then an output slot at index 4
        /// that the container fills with status XML; note that target comes before source, unlike
        /// this method's own parameters. Any exception, including one from the loader call, is
        /// turned into a SetupStatus rather than thrown.
        /// </summary>
        private SetupStatus ExecuteInitializationFunction( string sourceContainerPath, string targetContainerPath, int lcid )
        {
            try
            {
                object[] parameters = { _logger, targetContainerPath, sourceContainerPath, lcid, string.Empty };

                Loader.ExecuteFunction( "Initialize", ref parameters );

                // If the output slot holds no deserialisable status, a fixed error status is
                // returned instead of null.
                return BOSerialiser.DeserialiseObject<SetupStatus>( parameters[4] as string ) ?? SetupStatusFactory.Error( 5u, "" );
            }
            catch( Exception ex )
            {
                return SetupStatusFactory.CreateFromException( ex );
            }
        }

        /// <summary>
        /// Does not check IsInitialised, so it relies on Loader having been created by
        /// InitialiseContainer. The status comes back in slot 5, after the callback. A non-success
        /// status is rethrown as an Exception carrying the message of its InnerException, so true
        /// is the only value ever returned.
        /// </summary>
        public bool Cleanup( string sourceContainerPath, string targetContainerPath, string identifier, int lcid, DelegateCallbackNotification callback )
        {
            try
            {
                object[] parameters = { _logger, targetContainerPath, sourceContainerPath, lcid, callback, string.Empty };
                Loader.ExecuteFunction( "Cleanup", ref parameters );

                SetupStatus statusResult = BOSerialiser.DeserialiseObject<SetupStatus>( parameters[5] as string );

                if( statusResult.Classification != StatusType.Success )
                {
                    throw new Exception( statusResult.InnerException.Message );
                }
            }
            catch( Exception ex )
            {
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Close is sent to the container before the loader is disposed, since the call needs the
        /// loader alive. The loader of a failed initialisation and the logger are disposed too.
        /// </summary>
        public void ReleaseContainer()
        {
            if( IsInitialised )
            {
                if( Loader != null )
                {
                    object[] parameters = { };
                    Loader.ExecuteFunction( "Close", ref parameters );
                }

                // Cleared before the loader is disposed, so later calls see an uninitialised
                // container and skip the container functions.
                IsInitialised = false;
            }

            if( Loader != null )
            {
                Loader.Dispose();
                Loader = null;
            }

            if( _logger != null )
            {
                // _logger is not set to null, so Logger and GetLastLogEntry still return the same
                // object afterwards.
                _logger.Dispose();
            }

        }

        /// <summary>
        /// CancelExecuted ends up true only when NotifyCancel returns without throwing; this
        /// includes the case of an uninitialised container, where nothing is sent. Exceptions are
        /// logged as errors and not rethrown.
        /// </summary>
        public void CancelContainer()
        {
            try
            {
                // Initialize flag to false
                CancelExecuted = false;

                // Notify cancel to the Interface
                NotifyCancel();

                CancelExecuted = true;

            }
            catch( Exception ex )
            {
                Logger.LogError( "CancelContainer", ex.Message );
            }
        }

        /// <summary>
        /// Derived classes can override this; the base version sends "NotifyCancel" only when a
        /// loader exists and initialisation succeeded.
        /// </summary>
        protected virtual void NotifyCancel()
        {
            if( IsInitialised && Loader != null )
            {
                object[] parameters = { };
                Loader.ExecuteFunction( "NotifyCancel", ref parameters );
            }

        }

        /// <summary>
        /// The XML is passed through unchanged and the status is read from slot 1. Nothing happens
        /// when the container is not initialised; a non-success status is thrown as an Exception
        /// with the message of its InnerException.
        /// </summary>
        public void SetContainerProperty( string xmlProperty )
        {
            if( IsInitialised )
            {
                object[] parameters = { xmlProperty, string.Empty };
                Loader.ExecuteFunction( "SetSetupProperties", ref parameters );

                SetupStatus statusResult = BOSerialiser.DeserialiseObject<SetupStatus>( parameters[1] as string );
                if( statusResult.Classification != StatusType.Success )
                {
                    throw new Exception( statusResult.InnerException.Message );
                }
            }
        }

        /// <summary>
        /// The container writes the feature XML into slot 0 and the status into slot 1. The cached
        /// XML is returned only when the status is Success and the XML parses; a non-success status
        /// returns an empty string and leaves the previous cache as it was. Any exception clears
        /// both caches before it is rethrown.
        /// </summary>
        public string GetFeatureList()
        {
            string featureList = string.Empty;

            if( IsInitialised )
            {
                try
                {
                    object[] parameters = { string.Empty, string.Empty };
                    Loader.ExecuteFunction( "GetFeatureList", ref parameters );

                    var statusResult = BOSerialiser.DeserialiseObject<SetupStatus>( parameters[1] as string );
                    if( statusResult.Classification == StatusType.Success )
                    {
                        var featureListXml = parameters[0] as string;
                        if( CreateFeatureObjects( featureListXml ) )
                        {
                            featureList = xmlString;
                        }
                    }
                }
                catch
                {
                    xmlString = string.Empty;
                    boFeatures = null;
                    throw;
                }
            }

            return featureList;
        }

        /// <summary>
        /// On success the XML that was sent, not any reply from the container, becomes the new
        /// cache. False is returned when the container is not initialised, when the status is not
        /// Success, or when the XML is null or empty.
        /// </summary>
        public bool SetFeatureList( string xmlFeatureList )
        {
            bool result = false;
            if( IsInitialised )
            {
                try
                {
                    object[] parameters = { xmlFeatureList, string.Empty };
                    Loader.ExecuteFunction( "SetFeatureList", ref parameters );

                    var statusResult = BOSerialiser.DeserialiseObject<SetupStatus>( parameters[1] as string );
                    if( statusResult.Classification == StatusType.Success )
                    {
                        if( CreateFeatureObjects( xmlFeatureList ) )
                        {
                            result = true;
                        }
                    }
                }
                catch
                {
                    xmlString = string.Empty;
                    boFeatures = null;
                    throw;
                }
            }
            return result;

        }

        /// <summary>
        /// Returns null when not initialised; otherwise returns the container's status from slot 1,
        /// which is null if that slot held no status XML. Repair and Verify follow the same
        /// pattern.
        /// </summary>
        public SetupStatus InstallFeatureList( DelegateCallbackNotification callback )
        {
            SetupStatus statusResult = null;
            if( IsInitialised )
            {
                object[] parameters = { callback, string.Empty };
                Loader.ExecuteFunction( "Install", ref parameters );
                statusResult = BOSerialiser.DeserialiseObject<SetupStatus>( parameters[1] as string );
            }

            return statusResult;
        }

        public SetupStatus RepairFeatureList( DelegateCallbackNotification callback )
        {
            SetupStatus statusResult = null;
            if( IsInitialised )
            {
                object[] parameters = { callback, string.Empty };
                Loader.ExecuteFunction( "Repair", ref parameters );
                statusResult = BOSerialiser.DeserialiseObject<SetupStatus>( parameters[1] as string );
            }

            return statusResult;
        }

        public SetupStatus VerifyFeatureList( DelegateCallbackNotification callback )
        {
            SetupStatus statusResult = null;
            if( IsInitialised )
            {
                object[] parameters = { callback, string.Empty };
                Loader.ExecuteFunction( "Verify", ref parameters );
                statusResult = BOSerialiser.DeserialiseObject<SetupStatus>( parameters[1] as string );
            }

            return statusResult;
        }


        /// <summary>
        /// Every activated or available package is marked notavailable, while deployed and
        /// notavailable packages are left alone. NewStateSpecified must be set as well, because
        /// XmlSerializer writes an optional value only when its matching Specified flag is true.
        /// When no list is cached, the XML already held in xmlString is returned unchanged.
        /// </summary>
        public string RemoveAllFeatures()
        {
            if( boFeatures != null )
            {
                // iterate over all features
                foreach( FeatureListFeature feature in boFeatures.Feature )
                {
                    foreach( PackagePropertiesType fi in feature.FeatureItem )
                    {
                        if( fi.State == PackageStateType.activated || fi.State == PackageStateType.available )
                        {
                            fi.NewStateSpecified = true;
                            fi.NewState = PackageStateType.notavailable;
                        }
                    }
                }
            }

            CreateFeatureXML();

            return xmlString;
        }

        /// <summary>
        /// Reads the totals from the Summary of the cached list instead of counting packages, and
        /// makes the disk space positive, so a TotalDiskSpace of -2048 gives a size of 2048. count
        /// and size are left untouched when no list is cached.
        /// </summary>
        public void GetRemovedFeatureCountAndSize( ref long count, ref long size )
        {
            if( boFeatures != null )
            {
                size = System.Math.Abs( boFeatures.Summary.TotalDiskSpace );
                count = boFeatures.Summary.NumberOfPackagesToRemove;
            }

        }

        /// <summary>
        /// Counts activated and available packages. Each adds its PackedSize, and activated ones
        /// also add their DeployedSize: an activated package with sizes 10 and 40 plus an available
        /// one with PackedSize 5 gives a count of 2 and a size of 55. Both values are reset to zero
        /// only when a list is cached.
        /// </summary>
        public void GetVerifyFeatureCountAndSize( ref long count, ref long size )
        {
            if( boFeatures != null )
            {
                count = 0;
                size = 0;
                // iterate over all features to count active packages to be verified
                foreach( FeatureListFeature feature in boFeatures.Feature )
                {
                    foreach( PackagePropertiesType fi in feature.FeatureItem )
                    {
                        if( fi.State == PackageStateType.activated || fi.State == PackageStateType.available )
                        {
                            count++;
                            size += fi.PackedSize;
                            if( fi.State == PackageStateType.activated )
                            {
                                size += fi.DeployedSize;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns all entries queued since the last call, joined together, and empties the
        /// logger's queue.
        /// </summary>
        public string GetLastLogEntry()
        {
            string message = string.Empty;
            if( _logger != null )
            {
                message = _logger.GetLastLogEntry();
            }

            return message;
        }


        #region Feature list operations

        /// <summary>
        /// A null or empty input returns false and keeps the old cache. A parse failure clears both
        /// caches and rethrows, so boFeatures and xmlString are only ever replaced together.
        /// </summary>
        protected bool CreateFeatureObjects( string xmlFeatureList )
        {
            bool result = false;

            if( !string.IsNullOrEmpty( xmlFeatureList ) )
            {
                try
                {
                    boFeatures = BOSerialiser.DeserialiseObject<FeatureList>( xmlFeatureList );
                    xmlString = xmlFeatureList;
                    result = true;
                }
                catch
                {
                    xmlString = string.Empty;
                    boFeatures = null;
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// On a serialisation failure xmlString is cleared but boFeatures is kept, so the two
        /// caches differ until the next successful parse or serialisation.
        /// </summary>
        protected void CreateFeatureXML()
        {
            if( boFeatures != null )
            {
                try
                {
                    xmlString = BOSerialiser.SerialiseObject<FeatureList>( boFeatures );
                }
                catch
                {
                    xmlString = string.Empty;
                    throw;
                }
            }
        }

        public string InstallOrUpdateFeatures()
        {
            Version missingVersion = new Version();
            foreach( FeatureListFeature boFeature in boFeatures.Feature )
            {
                Version installedVersion = GetInstalledVersion( boFeature );
                Version availableVersion = GetAvailableVersion( boFeature );

                // new Version() is 0.0 with undefined build and revision, and any four-part
                // version compares greater than it, even 0.0.0.0. So "missing" means no activated
                // package for the installed side, and no packages at all for the available side.
                var hasInstalledVersion = ( installedVersion != missingVersion );
                var hasAvailableVersion = ( availableVersion != missingVersion );

                if( !hasInstalledVersion && hasAvailableVersion )
                {
                    SetFeatureStateAsToBeInstalled( boFeature );
                }
                else if( hasInstalledVersion && hasAvailableVersion && availableVersion > installedVersion )
                {
                    SetFeatureStateAsToBeUpdated( boFeature );
                }
                else
                {
                    SetFeatureStateAsUnchanged( boFeature );
                }
            }

            CreateFeatureXML();

            return XmlString;
        }

        /// <summary>
        /// Activates the package with the highest version; the caller guarantees that one exists.
        /// </summary>
        private static void SetFeatureStateAsToBeInstalled( FeatureListFeature boFeature )
        {
            var availablePackage = GetAvailableFeatureItem( boFeature );
            availablePackage.NewStateSpecified = true;
            availablePackage.NewState = PackageStateType.activated;
        }

        /// <summary>
        /// When the installed package is not the highest one, it is marked notavailable and the
        /// highest is marked activated; when both are the same package, nothing is changed.
        /// </summary>
        private static void SetFeatureStateAsToBeUpdated( FeatureListFeature boFeature )
        {
            var installedPackage = GetInstalledFeatureItem( boFeature );
            var availablePackage = GetAvailableFeatureItem( boFeature );

            if( availablePackage != installedPackage )
            {
                if( installedPackage != null )
                {
                    installedPackage.NewStateSpecified = true;
                    installedPackage.NewState = PackageStateType.notavailable;
                }

                if( availablePackage != null )
                {
                    availablePackage.NewStateSpecified = true;
                    availablePackage.NewState = PackageStateType.activated;
                }
            }
        }

        /// <summary>
        /// Copies the current State into NewState, so the serialised list requests no change for
        /// this feature.
        /// </summary>
        private static void SetFeatureStateAsUnchanged( FeatureListFeature boFeature )
        {
            PackagePropertiesType installedPackage = GetInstalledFeatureItem( boFeature );
            PackagePropertiesType availablePackage = GetAvailableFeatureItem( boFeature );

            if( installedPackage != null )
            {
                installedPackage.NewStateSpecified = true;
                installedPackage.NewState = installedPackage.State;
            }

            if( availablePackage != null )
            {
                availablePackage.NewStateSpecified = true;
                availablePackage.NewState = availablePackage.State;
            }
        }

        /// <summary>
        /// Only the first activated package counts; any later activated package is ignored.
        /// </summary>
        protected static Version GetInstalledVersion( FeatureListFeature feature )
        {
            foreach( PackagePropertiesType item in feature.FeatureItem )
            {
                if( item.State == PackageStateType.activated )
                {
                    return new Version( item.Version.Major, item.Version.Minor, item.Version.Build, item.Version.Revision );
                }
            }
            return new Version();
        }

        /// <summary>
        /// Takes the highest version over all packages regardless of state, and returns 0.0 for a
        /// feature with no packages.
        /// </summary>
        protected static Version GetAvailableVersion( FeatureListFeature feature )
        {
            var maxVersion = new Version();
            foreach( var packageVersion in feature.FeatureItem.Select( ToVersion ) )
            {
                if( packageVersion > maxVersion )
                {
                    maxVersion = packageVersion;
                }
            }

            return maxVersion;
        }

        /// <summary>
        /// System.Version throws ArgumentOutOfRangeException for a negative component, so a package
        /// with such a version makes the comparisons above throw.
        /// </summary>
        protected static Version ToVersion( PackagePropertiesType packagePropertiesType )
        {
            var packageVersion = packagePropertiesType.Version;
            return new Version(
                packageVersion.Major,
                packageVersion.Minor,
                packageVersion.Build,
                packageVersion.Revision );
        }

        protected static PackagePropertiesType GetAvailableFeatureItem( FeatureListFeature feature )
        {
            var maxVersion = new Version();
            int index = -1;
            int maxIndex = -1;
            foreach( VersionType itemVersion in feature.FeatureItem.Select( featureItem => featureItem.Version ))
            {
                index++;
                var packageVersion = new Version( itemVersion.Major, itemVersion.Minor, itemVersion.Build, itemVersion.Revision );
                if( packageVersion > maxVersion )
                {
                    maxVersion = packageVersion;
                    maxIndex = index;
                }
            }

            return maxIndex > -1 ? feature.FeatureItem[ maxIndex ] : null;
        }


        protected static PackagePropertiesType GetInstalledFeatureItem( FeatureListFeature feature )
        {
            foreach( PackagePropertiesType item in feature.FeatureItem )
            {
                if( item.State == PackageStateType.activated )
                {
                    return item;
                }
            }
            return null;
        }
        #endregion
    }
}
