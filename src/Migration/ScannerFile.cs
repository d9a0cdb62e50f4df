using System;
using System.Linq;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace DTMSetup.Migration
{
    public class ScannerFile
    {
        // The path and name of the scanner file
        private string scannerFileDir;

        // The name of the sub folder
        private const string subFolder = @"Landezo+Dradalio";
        public const string HostName = @"DTMSetup2";

        public string ScannerFileDir { get { return scannerFileDir; } }

        public ScannerFile()
        {
            // This is a HostName subfolder below the same vendor folder that MigrationFile uses
            // under common application data.
            scannerFileDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), subFolder, HostName);
        }

        public bool Exists() => Directory.Exists(scannerFileDir);

        public void Remove()
        {
            if (Exists())
            {
                // The recursive delete removes all contents. A read-only or open file makes it
                // throw to the caller.
                Directory.Delete(scannerFileDir, true);
            }
        }

        public void GrantAccessRights()
        {
            if (Exists())
            {
                try
                {
                    SetFullAccessRightsForAuthenticatedUsers(new DirectoryInfo(scannerFileDir));
                }
                catch
                {
                    // Ignore the file/rights creation permissions. The container is not able to create the file, but a file exists with a valid oppertunity
                }
            }
        }

        /// <summary>
        /// Gives access rights to the authenticated users for the given directory.
        /// </summary>
        /// <param name="directoryInfo">The directory to set the access rights to.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public static void SetFullAccessRightsForAuthenticatedUsers(DirectoryInfo directoryInfo)
        {
            // A null argument throws. A directory that does not exist is left alone without error.
            if (directoryInfo == null) { throw new ArgumentNullException("directoryInfo"); }
            // Check if the building directory exists
            if (directoryInfo.Exists)
            {
                // The rule carries no inheritance flags, so it applies only to this directory.
                // That is why each file and subdirectory is visited explicitly below. Any
                // exception ends the walk silently and leaves later children unchanged.
                try
                {
                    // Get the SID-Object with all authenticated users (Could be deu, eng, ...)
                    FileSystemAccessRule fsRule = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), FileSystemRights.FullControl, AccessControlType.Allow);
                    // Get the directory's access control rights
                    DirectorySecurity dSecurity = Directory.GetAccessControl(directoryInfo.FullName);
                    // Add the wrapped auth user object to the list
                    dSecurity.AddAccessRule(fsRule);
                    // Save the rights back to the directory
                    Directory.SetAccessControl(directoryInfo.FullName, dSecurity);
                    //Check if the directory has files
                    foreach (FileInfo subFileInfo in directoryInfo.GetFiles()) { SetFullAccessRightsForAuthenticatedUsers(subFileInfo); }
                    //Grant access to the sub directories
                    directoryInfo.GetDirectories().ToList().ForEach(subDirectoryInfo => { SetFullAccessRightsForAuthenticatedUsers(subDirectoryInfo); });
                }
                catch (Exception)
                {
                    //Ignore
                }
            }
        }

        /// <summary>
        /// Gives access rights to the authenticated users for the given file.
        /// </summary>
        /// <param name="fileInfo">The file where to set the access rights to</param>
        /// <exception cref="ArgumentNullException"></exception>
        public static void SetFullAccessRightsForAuthenticatedUsers(FileInfo fileInfo)
        {
            if (fileInfo == null) { throw new ArgumentNullException("fileInfo"); }
            // Check if the building directory exists
            if (fileInfo.Exists)
            {
                try
                {
                    // Get the SID-Object with all authenticated users (Could be deu, eng, ...)
                    FileSystemAccessRule fsRule = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), FileSystemRights.FullControl, AccessControlType.Allow);
                    //Retrive the access rules from the given fileInfo
                    FileSecurity fileSecurity = fileInfo.GetAccessControl();
                    // AddAccessRule merges with an existing Allow rule for the same SID and keeps
                    // the file's other entries.
                    fileSecurity.AddAccessRule(fsRule);
                    // The rule exists only in memory until it is written back here.
                    fileInfo.SetAccessControl(fileSecurity);
                }
                catch (Exception)
                {
                    //Ignore
                }

            }
        }
    }
}
