using System;
using System.IO;
using System.IO.Compression;
using DriverInstallPack;
using Xunit;

namespace DriverInstallPack.Tests
{
    public class DriverInstallTests
    {
        static readonly string NL = Environment.NewLine;
        readonly string m_strTemp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        string MakePack(string strName, params string[] strArrEntry)
        {
            Directory.CreateDirectory(m_strTemp);
            string strPack = Path.Combine(m_strTemp, strName);
            using (ZipArchive archive = ZipFile.Open(strPack, ZipArchiveMode.Create))
            {
                foreach (string strEntry in strArrEntry)
                {
                    using (StreamWriter sw = new StreamWriter(archive.CreateEntry(strEntry).Open()))
                    {
                        sw.Write(strEntry);
                    }
                }
            }
            return strPack;
        }

        static string Template()
        {
            Stream stream = typeof(DriverInstall).Assembly.GetManifestResourceStream("DriverInstallPack.DellDrvrInstall.bat");
            using (StreamReader sRdr = new StreamReader(stream))
            {
                return sRdr.ReadToEnd();
            }
        }

        static string BatchLines(string strSet)
        {
            return "echo applying " + strSet + NL + "start /w .\\DPInst /PATH \"..\\..\\Drivers\\" + strSet + "\" /q" + NL;
        }

        [Fact]
        public void WriteExtractsTwoSetsAndAppendsTheirInstallLines()
        {
            string strPack1 = MakePack("a.zip", "Win7/X64/net/a.inf", "Win7/X64/net/a.sys", "win7/x86/other.inf");
            string strPack2 = MakePack("b.zip", "xp\\x86\\b.inf", "vista/x86/c.inf");
            string strTarget = Path.Combine(m_strTemp, "out");
            DriverInstall first = new DriverInstall(strPack1, new[] { "win7\\x64" }, "Win7x64");
            DriverInstall second = new DriverInstall(strPack2, new[] { "xp\\x86", "vista\\x86" }, "Legacy");

            Assert.Equal("Win7x64", first.Write(strTarget));
            Assert.Equal("Legacy", second.Write(strTarget));

            string strDrivers = Path.Combine(strTarget, "RawDrivers", "Drivers");
            Assert.Equal("Win7/X64/net/a.inf", File.ReadAllText(Path.Combine(strDrivers, "Win7x64", "net", "a.inf")));
            Assert.True(File.Exists(Path.Combine(strDrivers, "Win7x64", "net", "a.sys")));
            Assert.False(File.Exists(Path.Combine(strDrivers, "Win7x64", "other.inf")));
            Assert.True(File.Exists(Path.Combine(strDrivers, "Legacy", "b.inf")));
            Assert.True(File.Exists(Path.Combine(strDrivers, "Legacy", "c.inf")));
            Assert.True(File.Exists(Path.Combine(strTarget, "RawDrivers", "DPInst", "32Bit", "DPInst.exe")));
            Assert.True(File.Exists(Path.Combine(strTarget, "RawDrivers", "DPInst", "64Bit", "DPInst.exe")));

            string strBatch = DriverInstall.MakeBatchFileURI(DriverInstall.GetBatchFileContainingFolder(strTarget));
            Assert.Equal(Template() + NL + BatchLines("Win7x64") + BatchLines("Legacy"), File.ReadAllText(strBatch));

            // A second run replaces the files it extracted before.
            Assert.Equal("Win7x64", first.Write(strTarget));
        }

        [Fact]
        public void DirCreationWritesTheTemplateOnceAndKeepsLaterContent()
        {
            string strFolder = Path.Combine(m_strTemp, "RawDrivers");

            string strBatch = DriverInstall.DirCreation(strFolder);
            Assert.Equal(DriverInstall.MakeBatchFileURI(strFolder), strBatch);
            Assert.Equal(Template() + NL, File.ReadAllText(strBatch));

            File.AppendAllText(strBatch, "echo kept" + NL);
            DriverInstall.DirCreation(strFolder);
            Assert.Equal(Template() + NL + "echo kept" + NL, File.ReadAllText(strBatch));
        }

        [Fact]
        public void WriteGivesNullOrNoBatchLineWhenThereIsNothingToInstall()
        {
            string strPack = MakePack("c.zip", "win7/x64/readme.txt");
            string strTarget = Path.Combine(m_strTemp, "out");
            string strBatch = DriverInstall.MakeBatchFileURI(DriverInstall.GetBatchFileContainingFolder(strTarget));

            Assert.Null(new DriverInstall(strPack, new[] { "win7\\x64" }, "Win7x64").Write(""));
            Assert.False(Directory.Exists(strTarget));

            Assert.Equal("Win7x64", new DriverInstall(strPack, new[] { "win7\\x64" }, "Win7x64").Write(strTarget));
            Assert.False(File.Exists(strBatch));

            Assert.Null(new DriverInstall(Path.Combine(m_strTemp, "missing.zip"), new[] { "win7\\x64" }, "Win7x64").Write(strTarget));
            Assert.Null(new DriverInstall(strPack, new[] { "win10\\x64" }, "Win10x64").Write(strTarget));
            Assert.False(File.Exists(strBatch));
        }
    }
}
