/*
 * Opens setup packages read-only and builds a GUIContainerAssemblyLoader for them. With a source
 * path, the loader comes from whichever of source and target has the higher assembly version,
 * falling back to the source alone when the target cannot be opened or read. Without a source
 * path, the target is used. Every package is closed before the loader is returned.
 */
using System.IO;
using System.IO.Packaging;
using ZenbeFen.SetupTooling.GUIDomainAssemblyLoader;
using DTMSetup.BoHelper.XML;


namespace DTMSetup.BoHelper.BOinterface
{
    internal static class ContainerLoaderFactory
    {
        #region public Members
        public static GUIContainerAssemblyLoader CreateContainerLoader( string sourceContainerPath, string targetContainerPath, BoLogger logger )
        {
            GUIContainerAssemblyLoader loader = null;

            if( !string.IsNullOrEmpty( sourceContainerPath ) )
            {
                loader = CreateContainerLoaderForNewInstallation( sourceContainerPath, targetContainerPath, logger );
            }
            else
            {
                loader = CreateContainerLoaderForMaintenanceInstallation( targetContainerPath, logger );
            }

            return loader;
        }
        #endregion

        #region Private members
        private static GUIContainerAssemblyLoader CreateContainerLoaderForNewInstallation( string sourceContainerPath, string targetContainerPath, BoLogger logger )
        {
            GUIContainerAssemblyLoader loader = null;

            // The target is opened inside the try, so a missing or unreadable target falls back to
            // loading from the source alone.
            // Both packages are closed even when no loader can be created.
            var source = Package.Open( sourceContainerPath, FileMode.Open, FileAccess.Read );
            Package target = null;

            try
            {
                target = Package.Open( targetContainerPath, FileMode.Open, FileAccess.Read );
                loader = ContainerAssemblyAccess.CreateContainerAssemblyLoader( FindNewestAssembly( source, target, logger ), logger );
            }
            catch
            {
                // Covers any failure in opening the target or comparing the two packages; if
                // loading from the source alone also fails, that exception propagates.
                loader = ContainerAssemblyAccess.CreateContainerAssemblyLoader( source, logger );
            }
            finally
            {
                target?.Close();
                source.Close();
            }

            return loader;
        }

        /// <summary>
        /// Builds temporary loaders only to compare their AssemblyVersion, disposing them
        /// afterwards. Equal versions favour the source, and a target that yields no loader leaves
        /// the source selected. Null packages fall back to the other one, and null is returned only
        /// when both are null.
        /// </summary>
        private static Package FindNewestAssembly( Package sourceContainer, Package targetContainer, BoLogger logger )
        {
            Package result = null;

            if( sourceContainer != null )
            {
                if( targetContainer != null )
                {
                    using( var sourceLoader = ContainerAssemblyAccess.CreateContainerAssemblyLoader( sourceContainer, logger ) )
                    {
                        result = sourceContainer;
                        try
                        {
                            using( var targetLoader = ContainerAssemblyAccess.CreateContainerAssemblyLoader( targetContainer, logger ) )
                            {
                                if( sourceLoader.AssemblyVersion >= targetLoader.AssemblyVersion )
                                {
                                    result = sourceContainer;
                                }
                                else
                                {
                                    result = targetContainer;
                                }
                            }
                        }
                        catch
                        {
                            // no SetupTooling assembly in target - so fall back to default source assembly.
                        }
                    }
                }
                else
                {
                    result = sourceContainer;
                }
            }
            else if( targetContainer != null )
            {
                result = targetContainer;
            }

            return result;
        }

        /// <summary>
        /// No fallback exists here: a failure to open the target or to create its loader propagates
        /// to the caller, and the package is closed in either case.
        /// </summary>
        private static GUIContainerAssemblyLoader CreateContainerLoaderForMaintenanceInstallation( string targetContainerPath, BoLogger logger )
        {
            GUIContainerAssemblyLoader loader;
            var target = Package.Open( targetContainerPath, FileMode.Open, FileAccess.Read );
            try
            {
                loader = ContainerAssemblyAccess.CreateContainerAssemblyLoader( target, logger );
            }
            finally
            {
                target.Close();
            }

            return loader;
        }
        #endregion
    }
}
