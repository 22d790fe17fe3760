/*
 * Extracts a driver pack into a RawDrivers\Drivers folder under the given target. When the
 * extracted content holds any .inf file, it stages 32- and 64-bit DPInst executables and a batch
 * script, then appends a DPInst call for that driver. The constructor only stores the pack path
 * and OS folder mapping, and Write drives everything. Write calls the extraction and then
 * DirCreation, which creates the folders, copies DPInst and writes the batch file from an embedded
 * resource only if it does not yet exist. Repeated Write calls against one target therefore share
 * one batch file that grows by an echo and a command per pack with .inf files.
 */
using System.IO;
using System.Reflection;
using Utilities;

namespace DriverInstallPack
{
    public class DriverInstall
    {
        string[] m_strArrOSSpecificSourceFolder;
        string m_strFullPath;
        string m_strOSSpecificDestinationFolder;


        public DriverInstall(string strFullPath, string[] strArrOSSpecificSourceFolder, string strOSSpecificDestinationFolder)
        {
            m_strFullPath = strFullPath;
            m_strOSSpecificDestinationFolder = strOSSpecificDestinationFolder;
            m_strArrOSSpecificSourceFolder = strArrOSSpecificSourceFolder;
        }

        /// <summary>
        /// makes dirs if needed (or tries to), and returns a string containing the 
        /// place of the batch file for adding the drivers
        /// </summary>
        /// <param name="strOutTarget"></param>
        /// <returns></returns>
        public static string DirCreation(string strOutTarget)
        {
            // The DPInst folders sit under the target passed in, which from Write is the
            // RawDrivers folder, giving for example ...\RawDrivers\DPInst\32Bit.
            string outTargetAuto = strOutTarget + Path.DirectorySeparatorChar + "DPInst";
            string destDir32 = outTargetAuto + Path.DirectorySeparatorChar + "32Bit";
            string destDir64 = outTargetAuto + Path.DirectorySeparatorChar + "64Bit";

            //++++
            // Copy the DPInst files into the '32Bit' and '64Bit' OEM directories
            //----

            DirectoryInfo di = new DirectoryInfo(Assembly.GetExecutingAssembly().Location);
            string currentDir = di.Parent.FullName;
            // The source executables are found relative to the folder holding the running
            // assembly, not the current working directory.
            string path32 = currentDir + Path.DirectorySeparatorChar + "DPInst\\x86\\DPInst.exe";
            string path64 = currentDir + Path.DirectorySeparatorChar + "DPInst\\x64\\DPInst.exe";

            string dpInstOutTarget32 = Path.Combine(destDir32, "DPInst.exe");
            string dpInstOutTarget64 = Path.Combine(destDir64, "DPInst.exe");

            FileIOOperations.ConstructNestedFoldersIfNeeded(destDir32);
            FileIOOperations.ConstructNestedFoldersIfNeeded(destDir64);

            // Overwrite is true, so a repeated call replaces copies made earlier instead of
            // throwing.
            File.Copy(path32, dpInstOutTarget32, true);
            File.Copy(path64, dpInstOutTarget64, true);

            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            // The resource name is the assembly name plus the batch file name, so the script must
            // be embedded under exactly that name.
            StreamReader sRdr = new StreamReader(currentAssembly.GetManifestResourceStream(currentAssembly.GetName().Name + ".DellDrvrInstall.bat"));

            
            string strDriverInstallStringFinal = sRdr.ReadToEnd();
            sRdr.Close();
            string strBatchFileAbsoluteURI = MakeBatchFileURI(strOutTarget);
            
            // The template is written only when the file is first created, so commands appended by
            // earlier Write calls survive. The template is still read on every call.
            if (!File.Exists(strBatchFileAbsoluteURI))
            {

                StreamWriter sWriteDrvrInstall = new StreamWriter(strBatchFileAbsoluteURI);
                sWriteDrvrInstall.Write(strDriverInstallStringFinal);
                sWriteDrvrInstall.WriteLine();
                sWriteDrvrInstall.Close();
            
            }

            return strBatchFileAbsoluteURI;
        }

        public static string MakeBatchFileURI(string strOutTarget)
        {
            return strOutTarget + Path.DirectorySeparatorChar + "DellDrvrInstall.bat";
        }

        public static string GetBatchFileContainingFolder(string strOutTarget)
        {
            return strOutTarget + Path.DirectorySeparatorChar + "RawDrivers";
        }


        public string Write(string strOutTarget)
        {
            // An empty target returns null before any extraction runs.
            if (strOutTarget.Length == 0)
            {
                return null;
            }

            string strCommand = "";
            string batchFileContainingFolder = GetBatchFileContainingFolder(strOutTarget);
            string outputFolder = batchFileContainingFolder + Path.DirectorySeparatorChar + "Drivers";
            // The returned value is joined to outputFolder as a relative folder name. A null
            // result makes Write return null.
            string driverInfo = DriverExtraction.Extract.DriverPackExtraction(m_strFullPath, outputFolder, m_strArrOSSpecificSourceFolder, m_strOSSpecificDestinationFolder);

            if (driverInfo != null)
            {
                string absoluteURI = outputFolder + Path.DirectorySeparatorChar + driverInfo;
                
                DirectoryInfo di = new DirectoryInfo(absoluteURI);
                // The search covers all nested folders. If no .inf is found, no DPInst copy or
                // batch line is made, but driverInfo is still returned.
                FileInfo[] fi = di.GetFiles("*.inf", SearchOption.AllDirectories);
               
                if (fi.Length > 0)
                {
                    string strBatchFileurl = DirCreation(batchFileContainingFolder);

                    // The path is resolved from a DPInst\32Bit or DPInst\64Bit folder, where two
                    // levels up is RawDrivers. For example, driverInfo "Video" gives
                    // ..\..\Drivers\Video.
                    string outputFolderSpecified = @"..\..\Drivers\" + driverInfo;
                    // start /w makes the batch wait for each DPInst run to finish before the next
                    // line.
                    strCommand = "start /w .\\DPInst /PATH \"" + outputFolderSpecified + "\" /q";

                    // AppendText adds to the end of the batch file that DirCreation returned.
                    StreamWriter batchFileWrite = File.AppendText(strBatchFileurl);
                    //strCommand contains the driver location
                    batchFileWrite.WriteLine("echo applying {0}", driverInfo);

                    batchFileWrite.WriteLine(strCommand);

                    batchFileWrite.Close();
                }
                return driverInfo;
            }
            return null;
        }
    }
}
