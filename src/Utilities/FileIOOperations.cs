using System.IO;

namespace Utilities
{
    /// <summary>
    /// File system helpers for the driver pack code.
    /// </summary>
    public class FileIOOperations
    {
        /// <summary>
        /// makes the folder with any missing parents; does nothing when it exists
        /// </summary>
        /// <param name="strFolder"></param>
        public static void ConstructNestedFoldersIfNeeded(string strFolder)
        {
            Directory.CreateDirectory(strFolder);
        }
    }
}
