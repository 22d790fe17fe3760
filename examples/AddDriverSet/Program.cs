using System;
using System.Linq;
using DriverInstallPack;

namespace AddDriverSet
{
    /// <summary>
    /// Adds one driver set from a ZIP driver pack to a target folder:
    /// AddDriverSet pack.zip target setName sourceFolder...
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("usage: AddDriverSet <pack.zip> <target folder> <set name> <source folder in the pack>...");
                return;
            }

            string[] strArrOSSpecificSourceFolder = args.Skip(3).ToArray();
            string driverInfo = new DriverInstall(args[0], strArrOSSpecificSourceFolder, args[2]).Write(args[1]);

            if (driverInfo == null)
            {
                Console.WriteLine("No driver set was extracted.");
                return;
            }
            Console.WriteLine(driverInfo);
            Console.WriteLine(DriverInstall.MakeBatchFileURI(DriverInstall.GetBatchFileContainingFolder(args[1])));
        }
    }
}
