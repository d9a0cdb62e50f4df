// Stand-in for the setup tooling's container assembly loader, which can't be had here: it reads the
// container's assembly out of its package, loads it into an AppDomain of its own and calls the
// container's functions there by name.
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;

namespace ZenbeFen.SetupTooling.GUIDomainAssemblyLoader
{
    public static class ContainerAssemblyAccess
    {
        /// <summary>
        /// The container's assembly is the package's .dll part. Throws when the package holds none.
        /// </summary>
        public static GUIContainerAssemblyLoader CreateContainerAssemblyLoader( Package package, object logger )
        {
            PackagePart part = package.GetParts().First( p => p.Uri.OriginalString.EndsWith( ".dll", StringComparison.OrdinalIgnoreCase ) );
            using( var stream = part.GetStream( FileMode.Open, FileAccess.Read ) )
            using( var memory = new MemoryStream() )
            {
                stream.CopyTo( memory );
                return new GUIContainerAssemblyLoader( memory.ToArray() );
            }
        }
    }

    public class GUIContainerAssemblyLoader : IDisposable
    {
        private AppDomain domain;

        private readonly ContainerHost host;

        internal GUIContainerAssemblyLoader( byte[] assembly )
        {
            // The new domain finds this assembly, and the interfaces both sides share, by name.
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory };
            domain = AppDomain.CreateDomain( "SetupContainer", null, setup );
            host = (ContainerHost)domain.CreateInstanceAndUnwrap( typeof( ContainerHost ).Assembly.FullName, typeof( ContainerHost ).FullName );
            AssemblyVersion = host.Load( assembly );
        }

        public Version AssemblyVersion { get; }

        /// <summary>
        /// Calls the container function of that name; values it writes to ref parameters come back in
        /// the array.
        /// </summary>
        public void ExecuteFunction( string name, ref object[] parameters )
        {
            host.Execute( name, ref parameters );
        }

        public void Dispose()
        {
            if( domain != null )
            {
                AppDomain.Unload( domain );
                domain = null;
            }
        }
    }

    /// <summary>
    /// Lives in the container's domain and holds the container's object there.
    /// </summary>
    public class ContainerHost : MarshalByRefObject
    {
        private const string ContainerClass = "ZenbeFen.SetupTooling.BoHelper.BoHelper";

        private object container;

        public Version Load( byte[] assembly )
        {
            Assembly loaded = Assembly.Load( assembly );
            container = Activator.CreateInstance( loaded.GetType( ContainerClass, true ) );
            return loaded.GetName().Version;
        }

        public void Execute( string name, ref object[] parameters )
        {
            container.GetType().GetMethod( name ).Invoke( container, parameters );
        }

        public override object InitializeLifetimeService()
        {
            // Lives as long as its domain.
            return null;
        }
    }

    /// <summary>
    /// Keeps remoting leases renewed while they are registered.
    /// </summary>
    public static class RemotingLifetimeSponsor
    {
        private static readonly ClientSponsor sponsor = new ClientSponsor();

        public static void RegisterSponsor( ILease lease )
        {
            lease?.Register( sponsor );
        }

        public static void UnregisterSponsor( object obj )
        {
            var marshalled = obj as MarshalByRefObject;
            var lease = marshalled == null ? null : RemotingServices.GetLifetimeService( marshalled ) as ILease;
            lease?.Unregister( sponsor );
        }
    }
}
