using System;
using System.IO;
using System.IO.Compression;
using Utilities;

namespace DriverExtraction
{
    /// <summary>
    /// Extracts the OS-specific folders of a ZIP driver pack into one driver set folder.
    /// </summary>
    public class Extract
    {
        /// <summary>
        /// extracts every file under the source folders into strOutputFolder\strOSSpecificDestinationFolder,
        /// keeping its sub-folders, and returns strOSSpecificDestinationFolder; returns null when the pack
        /// does not exist or holds none of the source folders
        /// </summary>
        public static string DriverPackExtraction(string strFullPath, string strOutputFolder, string[] strArrOSSpecificSourceFolder, string strOSSpecificDestinationFolder)
        {
            if (!File.Exists(strFullPath))
            {
                return null;
            }

            string destDir = strOutputFolder + Path.DirectorySeparatorChar + strOSSpecificDestinationFolder;
            bool bFound = false;
            // Source folders and entry names are compared the Windows way, ignoring case.
            string[] strArrSourcePrefix = Array.ConvertAll(strArrOSSpecificSourceFolder, strSourceFolder => strSourceFolder.Replace('/', '\\').TrimEnd('\\') + "\\");

            using (ZipArchive archive = ZipFile.OpenRead(strFullPath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Entry names may use / or \.
                    string entryName = entry.FullName.Replace('/', '\\');
                    foreach (string sourcePrefix in strArrSourcePrefix)
                    {
                        if (entryName.StartsWith(sourcePrefix, StringComparison.OrdinalIgnoreCase))
                        {
                            string relativePath = entryName.Substring(sourcePrefix.Length).Replace('\\', Path.DirectorySeparatorChar);
                            string filePath = destDir + Path.DirectorySeparatorChar + relativePath;
                            FileIOOperations.ConstructNestedFoldersIfNeeded(Path.GetDirectoryName(filePath));

                            // A folder entry has no name and only makes its folder.
                            if (entry.Name.Length > 0)
                            {
                                entry.ExtractToFile(filePath, true);
                            }
                            bFound = true;
                            break;
                        }
                    }
                }
            }

            if (bFound)
            {
                return strOSSpecificDestinationFolder;
            }
            return null;
        }
    }
}
