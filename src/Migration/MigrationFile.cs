/*
 * Keeps a plain-text list of lines in a fixed file under the machine-wide application data folder.
 * The constructor resolves the path and creates the folder, so every instance can rely on the
 * directory existing; the file itself is only created by WriteList, which appends. Exists guards
 * Remove, GrantAccessRights and GetDate, while ReadList leaves that check to the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DTMSetup.Migration
{

    public class MigrationFile
    {
        // The name of the migration file
        private string migrationFilePath;
        private const string subFolder = "Landezo+Dradalio\\DTM Library";
        private const string migrationFileName = "MigrationList.txt";
        public string MigrationFilePath { get { return migrationFilePath; } }

        public MigrationFile()
        {
            // Create the path and name of the migration file
            string dtmDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), subFolder);
            // Constructing the object has a side effect on disk: CreateDirectory also creates any
            // missing parent folders.
            if (!Directory.Exists(dtmDir))
            {
                Directory.CreateDirectory(dtmDir);
            }
            migrationFilePath = Path.Combine(dtmDir, migrationFileName);
        }

        public bool Exists() => File.Exists(migrationFilePath);

        public void Remove()
        {
            if (Exists())
            {
                File.Delete(migrationFilePath);
            }
        }

        public void GrantAccessRights()
        {
            if (Exists())
            {
                try
                {
                    // The FileInfo overload does its own existence check and swallows
                    // access-control failures itself, so this catch only sees errors from building
                    // the FileInfo.
                    ScannerFile.SetFullAccessRightsForAuthenticatedUsers(new FileInfo(migrationFilePath));
                }
                catch
                {
                    // Ignore the file/rights creation permissions. The container is not able to create the file, but a file exists with a valid oppertunity
                }
            }
        }

        public string GetDate(CultureInfo ci)
        {
            string result = string.Empty;
            if (this.Exists())
            {
                // Uses the file's local creation time; the culture picks the day and month names
                // while the pattern stays fixed, and a missing file gives an empty string.
                result = File.GetCreationTime(migrationFilePath).ToString("dddd, dd. MMMM yyyy HH:mm:ss", ci);
            }
            return result;
        }

        public List<string> ReadList()
        {
            List<string> result = new List<string>();
            try
            {
                // A missing file makes StreamReader throw, and the catch below rethrows it, so
                // callers check Exists first.
                using (StreamReader sr = new StreamReader(migrationFilePath))
                {
                    while (sr.Peek() > 0)
                    {
                        result.Add(sr.ReadLine());
                    }
                }
            }
            catch
            {
                result.Clear();
                throw;
            }
            return result;
        }

        public bool WriteList(List<string> list)
        {
            bool result = false;
            // Append mode creates the file when absent and keeps earlier lines, so repeated calls
            // accumulate entries; a null list still opens or creates the file but returns false.
            using (StreamWriter writer = new StreamWriter(migrationFilePath, true))
            {
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        writer.WriteLine(item);
                    }
                    result = true;
                }
            }
            return result;
        }
    }
}
