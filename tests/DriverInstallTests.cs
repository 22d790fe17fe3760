/*
 * Tests DriverInstall end to end by building throwaway ZIP packs, running Write into a target
 * folder, and checking the extracted files, the DPInst copies and the batch file text. Expected
 * batch text is rebuilt from the embedded template resource plus one pair of lines for each set
 * Write returns, in call order.
 */
using System;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace DriverInstallPack.Tests
{
    public class DriverInstallTests
    {
        static readonly string NL = Environment.NewLine;
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own GUID-named temp folder.
        /// </summary>
        readonly string m_strTemp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        string MakePack(params string[] strArrEntry)
        {
            Directory.CreateDirectory(m_strTemp);
            string strPack = Path.Combine(m_strTemp, Guid.NewGuid() + ".zip");
            using (ZipArchive archive = ZipFile.Open(strPack, ZipArchiveMode.Create))
            {
                foreach (string strEntry in strArrEntry)
                {
                    // Entries are created empty, so each one extracts as a zero-byte file, or as a
                    // folder when the name ends with a slash.
                    archive.CreateEntry(strEntry);
                }
            }
            return strPack;
        }

        static string Template()
        {
            return new StreamReader(typeof(DriverInstall).Assembly.GetManifestResourceStream("DriverInstallPack.DellDrvrInstall.bat")).ReadToEnd();
        }

        static string BatchLines(string strSet)
        {
            // For example, "Legacy" gives an echo line, then a DPInst call on
            // "..\..\Drivers\Legacy" with /q.
            return "echo applying " + strSet + NL + "start /w .\\DPInst /PATH \"..\\..\\Drivers\\" + strSet + "\" /q" + NL;
        }

        [Fact]
        public void WriteExtractsTwoSetsAndAppendsTheirInstallLines()
        {
            string strTarget = Path.Combine(m_strTemp, "out");
            // "Win7/X64/net/a.inf" matches "win7\x64" despite case and slash style and lands as
            // net\a.inf; the x86 entry is left out.
            DriverInstall first = new DriverInstall(MakePack("Win7/X64/net/a.inf", "win7/x86/b.inf"), new[] { "win7\\x64" }, "Win7x64");
            // Two source folders merge into the single set Legacy.
            DriverInstall second = new DriverInstall(MakePack("xp\\x86\\c.inf", "vista/x86/d.inf"), new[] { "xp\\x86", "vista\\x86" }, "Legacy");

            Assert.Equal("Win7x64", first.Write(strTarget));
            Assert.Equal("Legacy", second.Write(strTarget));
            // A second run replaces the files extracted before.
            Assert.Equal("Win7x64", first.Write(strTarget));

            string strRaw = DriverInstall.GetBatchFileContainingFolder(strTarget);
            Assert.True(File.Exists(Path.Combine(strRaw, "Drivers", "Win7x64", "net", "a.inf")));
            Assert.False(File.Exists(Path.Combine(strRaw, "Drivers", "Win7x64", "b.inf")));
            Assert.True(File.Exists(Path.Combine(strRaw, "Drivers", "Legacy", "c.inf")));
            Assert.True(File.Exists(Path.Combine(strRaw, "Drivers", "Legacy", "d.inf")));
            Assert.True(File.Exists(Path.Combine(strRaw, "DPInst", "32Bit", "DPInst.exe")));
            Assert.True(File.Exists(Path.Combine(strRaw, "DPInst", "64Bit", "DPInst.exe")));
            // Each Write appends its lines again, so Win7x64 appears twice.
            Assert.Equal(Template() + NL + BatchLines("Win7x64") + BatchLines("Legacy") + BatchLines("Win7x64"),
                File.ReadAllText(DriverInstall.MakeBatchFileURI(strRaw)));
        }

        [Fact]
        public void DirCreationWritesTheTemplateOnceAndKeepsLaterContent()
        {
            string strBatch = DriverInstall.DirCreation(m_strTemp);
            Assert.Equal(DriverInstall.MakeBatchFileURI(m_strTemp), strBatch);

            File.AppendAllText(strBatch, "echo kept");
            DriverInstall.DirCreation(m_strTemp);
            // The existing batch file is not rewritten, so the appended text survives.
            Assert.Equal(Template() + NL + "echo kept", File.ReadAllText(strBatch));
        }

        [Fact]
        public void WriteGivesNullOrNoBatchLineWhenThereIsNothingToInstall()
        {
            string strPack = MakePack("win7/x64/readme.txt");
            string strTarget = Path.Combine(m_strTemp, "out");

            // An empty target gives null and creates no folders.
            Assert.Null(new DriverInstall(strPack, new[] { "win7\\x64" }, "Win7x64").Write(""));
            Assert.False(Directory.Exists(strTarget));
            // A pack holding only a readme still returns the set name, yet the final assertion
            // expects no batch file.
            Assert.Equal("Win7x64", new DriverInstall(strPack, new[] { "win7\\x64" }, "Win7x64").Write(strTarget));
            Assert.Null(new DriverInstall(strPack + ".missing", new[] { "win7\\x64" }, "A").Write(strTarget));
            Assert.Null(new DriverInstall(strPack, new[] { "win10\\x64" }, "B").Write(strTarget));
            Assert.False(File.Exists(DriverInstall.MakeBatchFileURI(DriverInstall.GetBatchFileContainingFolder(strTarget))));
        }
    }
}
