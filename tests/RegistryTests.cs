/*
 * Runs RegistryHelper against real keys under LocalMachine: settings values, mocked values, GUID
 * packing, previous-setup blocks, moving installed product codes into those blocks, and the bundle
 * version check. Each test creates its keys through TestKey, which deletes only the part of the
 * path it added, so keys that already existed survive. MockedValues is static and is reset in a
 * finally block so it cannot leak into other tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DTMSetup.Registry;
using Microsoft.Win32;
using Xunit;

namespace DTMSetup.Tests
{
    /// <summary>
    /// A key under LocalMachine made for a test; the part of its path that did not exist before is
    /// removed again. Mono's Close of one handle ends every open handle of that key, so each use opens it anew.
    /// </summary>
    public sealed class TestKey : IDisposable
    {
        /// <summary>
        /// Topmost key of the path that this instance created, or null when the whole path already
        /// existed; Dispose deletes the tree from here down.
        /// </summary>
        private readonly string created;

        private readonly string path;

        public TestKey( string path )
        {
            this.path = path;
            string[] names = path.Split( '\\' );
            // Walks the path from the root and stops at the first missing part. Example: for
            // Software\Classes\Installer\UpgradeCodes with only Software\Classes present, created
            // becomes Software\Classes\Installer; if every part exists it stays null and nothing
            // is deleted later.
            for( int i = 0; i < names.Length && created == null; i++ )
            {
                // Mono opens some keys that are not there, so the parent's list tells what exists.
                using( var parent = i == 0 ? null : Microsoft.Win32.Registry.LocalMachine.OpenSubKey( string.Join( "\\", names, 0, i ) ) )
                {
                    // The first part has no parent path, so LocalMachine's own subkey list is
                    // searched; names compare without case, as registry names do.
                    bool exists = ( parent ?? Microsoft.Win32.Registry.LocalMachine ).GetSubKeyNames().Contains( names[ i ], StringComparer.OrdinalIgnoreCase );
                    created = exists ? null : string.Join( "\\", names, 0, i + 1 );
                }
            }
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey( path ).Close();
        }

        public RegistryKey Key => Microsoft.Win32.Registry.LocalMachine.OpenSubKey( path, true );

        public void Dispose()
        {
            if( created != null )
            {
                // Passing false means no exception if the key is already gone, for example after
                // RegistryHelper has deleted it itself.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree( created, false );
            }
        }
    }

    public class RegistryTests
    {
        private const string SettingsPath = @"Software\Landezo+Dradalio Process Solutions AG\DTMSetupMSI\Settings";
        private const string UpgradeCodesPath = @"Software\Classes\Installer\UpgradeCodes";
        private const string ProductCode = "{11111111-2222-3333-4444-555555555555}";

        [Fact]
        public void SettingsAreSetReadAndRemoved()
        {
            using( var settings = new TestKey( SettingsPath ) )
            {
                settings.Key.SetValue( "InstallationPath", "/opt/dtm" );
                settings.Key.SetValue( "InstallationRootPath", "/opt" );

                // RegistryHelper writes these three values itself; the two above are set directly
                // so that their getters have something to read.
                RegistryHelper.SetRegistryContainerPath( "/opt/dtm/container.pkg" );
                RegistryHelper.SetRegistrySetupLanguage( 1031 );
                RegistryHelper.SetRegistryMigrationState( "done" );

                Assert.Equal( "/opt/dtm/container.pkg", RegistryHelper.GetRegistryContainerPath() );
                Assert.Equal( 1031, RegistryHelper.GetRegistrySetupLanguage() );
                Assert.Equal( "done", RegistryHelper.GetRegistryMigrationState() );
                Assert.Equal( "/opt/dtm", RegistryHelper.GetRegistryInstallationPath() );
                Assert.Equal( "/opt", RegistryHelper.GetInstallationRootPath() );

                RegistryHelper.RemoveRegistryContainerPath();
                RegistryHelper.RemoveRegistrySetupLanguage();
                RegistryHelper.RemoveRegistryMigrationState();

                // Once removed, the strings read back as empty and the language as 0, not as null
                // or an exception.
                Assert.Equal( string.Empty, RegistryHelper.GetRegistryContainerPath() );
                Assert.Equal( 0, RegistryHelper.GetRegistrySetupLanguage() );
                Assert.Equal( string.Empty, RegistryHelper.GetRegistryMigrationState() );
            }
        }

        [Fact]
        public void MockedValuesTakePrecedence()
        {
            // Mocked entries override the registry for the names they contain; any other name,
            // such as ContainerPath here, still comes from the registry.
            RegistryHelper.MockedValues = new Dictionary<string, object> { { "Language", 1036 }, { "InstallationPath", "/mocked" } };
            try
            {
                using( var settings = new TestKey( SettingsPath ) )
                {
                    settings.Key.SetValue( "Language", 1031 );
                    settings.Key.SetValue( "ContainerPath", "/opt/dtm/container.pkg" );

                    Assert.Equal( 1036, RegistryHelper.GetRegistrySetupLanguage() );
                    Assert.Equal( "/mocked", RegistryHelper.GetRegistryInstallationPath() );
                    Assert.Equal( "/opt/dtm/container.pkg", RegistryHelper.GetRegistryContainerPath() );
                }
            }
            finally
            {
                // MockedValues is static, so it must be cleared even if an assertion fails.
                RegistryHelper.MockedValues = null;
            }
        }

        [Fact]
        public void ConvertGuidPacksLikeTheInstaller()
        {
            // The first three groups are reversed whole (12345678 to 87654321, ABCD to DCBA, EF01
            // to 10FE) and the rest is swapped pair by pair (2345 to 3254, 6789ABCDEF01 to
            // 7698BADCFE10); braces and dashes are dropped, and null gives an empty string.
            Assert.Equal( "87654321DCBA10FE32547698BADCFE10", RegistryHelper.ConvertGuid( "{12345678-ABCD-EF01-2345-6789ABCDEF01}" ) );
            Assert.Equal( "87654321DCBA10FE32547698BADCFE10", RegistryHelper.ConvertGuid( "12345678-ABCD-EF01-2345-6789ABCDEF01" ) );
            Assert.Equal( string.Empty, RegistryHelper.ConvertGuid( null ) );
        }

        [Fact]
        public void PreviousSetupBlocksAreCreatedAndRemoved()
        {
            using( var codes = new TestKey( UpgradeCodesPath ) )
            {
                string code = RegistryBlocks.upgradeCodes[ 0 ];

                // A block is a subkey named by the first argument, holding an empty string value
                // named by the second; the Ex variant takes GUIDs and packs both with ConvertGuid
                // first.
                Assert.EndsWith( @"UpgradeCodes\ABC", RegistryHelper.CreatePreviousSetupBlock( "ABC", "DEF" ), StringComparison.OrdinalIgnoreCase );
                RegistryHelper.CreatePreviousSetupBlockEx( code, ProductCode );
                Assert.Equal( string.Empty, codes.Key.OpenSubKey( "ABC" ).GetValue( "DEF" ) );
                Assert.Equal( string.Empty, codes.Key.OpenSubKey( RegistryHelper.ConvertGuid( code ) ).GetValue( RegistryHelper.ConvertGuid( ProductCode ) ) );

                Assert.True( RegistryHelper.RemovePreviousSetupBlock( "ABC" ) );
                Assert.True( RegistryHelper.RemovePreviousSetupBlockEx( code ) );
                Assert.Empty( codes.Key.GetSubKeyNames() );

                RegistryHelper.CreatePreviousSetupBlocks( ProductCode );
                // One block per entry of RegistryBlocks.upgradeCodes, named by its packed form;
                // names are upper-cased and sorted so that neither their case nor their order
                // matters.
                Assert.Equal( RegistryBlocks.upgradeCodes.Select( RegistryHelper.ConvertGuid ).OrderBy( c => c ), codes.Key.GetSubKeyNames().Select( c => c.ToUpperInvariant() ).OrderBy( c => c ) );
                RegistryHelper.RemovePreviousSetupBlocks();
                Assert.Empty( codes.Key.GetSubKeyNames() );
            }
        }

        [Fact]
        public void GetInstalledProductCodesMovesThemToEveryBlock()
        {
            string installed = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes\" + RegistryHelper.ConvertGuid( RegistryBlocks.upgradeCodes[ 1 ] );
            string product = RegistryHelper.ConvertGuid( ProductCode );
            using( var codes = new TestKey( UpgradeCodesPath ) )
            using( var entry = new TestKey( installed ) )
            {
                entry.Key.SetValue( product, string.Empty );

                // The call returns the packed product code, copies it into a block for every known
                // upgrade code and deletes the entry it read; the asserts below check these steps
                // in that order.
                Assert.Equal( new[] { product }, RegistryHelper.GetInstalledProductCodes() );

                Assert.Equal( RegistryBlocks.upgradeCodes.Length, codes.Key.GetSubKeyNames().Length );
                Assert.Equal( string.Empty, codes.Key.OpenSubKey( RegistryHelper.ConvertGuid( RegistryBlocks.upgradeCodes[ 0 ] ) ).GetValue( product ) );
                using( var removed = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( installed ) )
                {
                    Assert.Null( removed );
                }
                // The created blocks are removed explicitly, because TestKey deletes nothing when
                // UpgradeCodes already existed.
                RegistryHelper.RemovePreviousSetupBlocks();
            }
        }

        [Theory]
        [InlineData( "2.1.0", true )]
        [InlineData( "1.9.0", false )]
        public void NewVersionAlreadyInstalledComparesTheBundleVersion( string bundleVersion, bool expected )
        {
            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            using( var bundle = new TestKey( uninstall + "DTMSetupBundle" ) )
            using( var other = new TestKey( uninstall + "OtherBundle" ) )
            {
                // Only the bundle carrying this upgrade code is compared: 2.1.0 is newer than
                // 2.0.0 and gives true, 1.9.0 gives false, and the other bundle's 9.0.0 does not
                // count.
                bundle.Key.SetValue( "BundleUpgradeCode", new[] { "{1F7F02E4-DC29-4748-B2A1-F9B0B6B793D1}" }, RegistryValueKind.MultiString );
                bundle.Key.SetValue( "BundleVersion", bundleVersion );
                other.Key.SetValue( "BundleUpgradeCode", new[] { ProductCode }, RegistryValueKind.MultiString );
                other.Key.SetValue( "BundleVersion", "9.0.0" );

                Assert.Equal( expected, RegistryHelper.NewVersionAlreadyInstalled( new Version( 2, 0, 0 ) ) );
            }
        }
    }
}
