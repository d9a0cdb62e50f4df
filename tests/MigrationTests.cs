/*
 * Runs MigrationFile and ScannerFile against the real file system: writing, appending, reading,
 * dating and removing the migration list, and detecting and removing the scanner folder. Both
 * tests clean up in finally blocks, so a failed assertion leaves no folder behind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DTMSetup.Migration;
using Xunit;

namespace DTMSetup.Tests
{
    public class MigrationTests
    {
        [Fact]
        public void MigrationFileIsWrittenReadAndRemoved()
        {
            var file = new MigrationFile();
            string folder = Path.GetDirectoryName( file.MigrationFilePath );
            try
            {
                Assert.False( file.Exists() );
                // With no file yet, the date comes back as an empty string rather than an
                // exception.
                Assert.Equal( string.Empty, file.GetDate( CultureInfo.InvariantCulture ) );

                Assert.True( file.WriteList( new List<string> { "first", "second" } ) );
                // A second WriteList appends instead of overwriting, so the read returns all three
                // lines in order.
                Assert.True( file.WriteList( new List<string> { "third" } ) );
                file.GrantAccessRights();

                Assert.Equal( new[] { "first", "second", "third" }, file.ReadList() );
                // The date text must match 'dddd, dd. MMMM yyyy HH:mm:ss' exactly or ParseExact
                // throws; the five-minute window allows for the time the test takes.
                DateTime date = DateTime.ParseExact( file.GetDate( CultureInfo.InvariantCulture ), "dddd, dd. MMMM yyyy HH:mm:ss", CultureInfo.InvariantCulture );
                Assert.True( Math.Abs( ( DateTime.Now - date ).TotalMinutes ) < 5 );

                file.Remove();
                Assert.False( file.Exists() );
                Assert.Throws<FileNotFoundException>( () => file.ReadList() );
            }
            finally
            {
                // Deletes the migration file's whole folder recursively, however far the test got.
                Directory.Delete( folder, true );
            }
        }

        [Fact]
        public void ScannerFolderIsFoundAndRemoved()
        {
            var scanner = new ScannerFile();
            string parent = Path.GetDirectoryName( scanner.ScannerFileDir );
            bool parentExisted = Directory.Exists( parent );
            try
            {
                Assert.False( scanner.Exists() );
                Directory.CreateDirectory( Path.Combine( scanner.ScannerFileDir, "Scans" ) );
                File.WriteAllText( Path.Combine( scanner.ScannerFileDir, "Scans", "scan.xml" ), "<Scan/>" );

                Assert.True( scanner.Exists() );
                scanner.GrantAccessRights();
                Assert.True( File.Exists( Path.Combine( scanner.ScannerFileDir, "Scans", "scan.xml" ) ) );

                scanner.Remove();
                Assert.False( scanner.Exists() );
                // Removing a folder that is already gone must not throw.
                scanner.Remove();
            }
            finally
            {
                // The parent is deleted only if this test created it, so a folder that was there
                // before is left alone.
                if( !parentExisted && Directory.Exists( parent ) )
                {
                    Directory.Delete( parent, true );
                }
            }
        }
    }
}
