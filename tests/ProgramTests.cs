/*
 * Runs the compiled DownloadModel program as a separate dotnet process against folders built under
 * a fresh temp directory, then checks the JSON status file it leaves behind and the copied trees.
 * Each test seeds the status file with empty fields, lays out input and project folders, and calls
 * Run, which blocks until the process exits before reading the status back.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace DownloadModel.Tests
{
    // Runs the built program as a process on folders made in a temp directory.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Ends with a slash so every path below is built by plain string concatenation; the random
        /// suffix keeps each test instance's tree separate.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "DownloadModelTests-" + Guid.NewGuid().ToString("N")) + "/";
        readonly string statusPath;

        public ProgramTests()
        {
            Directory.CreateDirectory(root);
            statusPath = root + "status.json";
            // Seeded with empty fields so a run that never writes status leaves this exact text
            // for the test to compare.
            File.WriteAllText(statusPath, "{\"name\":\"\",\"state\":\"\",\"msg\":\"\"}");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        void Write(string path, string text)
        {
            // Creates missing parent folders so nested paths such as model/sub/deep work in one
            // call.
            Directory.CreateDirectory(Path.GetDirectoryName(root + path));
            File.WriteAllText(root + path, text);
        }

        string Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "DownloadModel.dll"));
            foreach (string arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            using (Process process = Process.Start(start))
            {
                // The exit code is never checked; the status file is the only result these tests
                // read.
                process.WaitForExit();
            }
            return File.ReadAllText(statusPath);
        }

        string RunP1()
        {
            // Argument order is input root, project root, name, then status path.
            return Run(root + "in/", root + "proj/", "p1", statusPath);
        }

        [Fact]
        public void CopiesModelAndFurnitureTrees()
        {
            Write("in/p1/model/a.txt", "a");
            Write("in/p1/model/sub/deep/b.txt", "b");
            Directory.CreateDirectory(root + "in/p1/model/empty");
            Write("in/p1/furnitureBP/c.txt", "c");
            // A pre-existing target file must be overwritten by the copy.
            Write("proj/Content/DataFactory/a.txt", "old");

            Assert.Equal("{\"name\":\"p1\",\"state\":\"done\",\"msg\":\"done\"}", RunP1());
            Assert.Equal("a", File.ReadAllText(root + "proj/Content/DataFactory/a.txt"));
            Assert.Equal("b", File.ReadAllText(root + "proj/Content/DataFactory/sub/deep/b.txt"));
            Assert.True(Directory.Exists(root + "proj/Content/DataFactory/empty"));
            Assert.Equal("c", File.ReadAllText(root + "proj/Content/FurnitureBP/c.txt"));
        }

        [Fact]
        public void ReportsEachFailedCopy()
        {
            Write("in/p1/furnitureBP/c.txt", "c");
            Assert.Equal("{\"name\":\"p1\",\"state\":\"error\",\"msg\":\"ioError -1\"}", RunP1());
            // Model is copied first, so its failure stops the run before FurnitureBP is created.
            Assert.False(Directory.Exists(root + "proj/Content/FurnitureBP"));

            Directory.Delete(root + "in/p1/furnitureBP", true);
            Write("in/p1/model/a.txt", "a");
            // Here the model copy succeeds before the furniture step fails.
            Assert.Equal("{\"name\":\"p1\",\"state\":\"error\",\"msg\":\"iError -2\"}", RunP1());
            Assert.Equal("a", File.ReadAllText(root + "proj/Content/DataFactory/a.txt"));

            // A file that cannot be copied inside a subfolder fails the whole step.
            Write("in/p1/furnitureBP/c.txt", "c");
            Write("in/p1/model/sub/b.txt", "b");
            // A directory at the target file path makes that one file copy fail.
            Directory.CreateDirectory(root + "proj/Content/DataFactory/sub/b.txt");
            Assert.Equal("{\"name\":\"p1\",\"state\":\"error\",\"msg\":\"ioError -1\"}", RunP1());
        }

        [Fact]
        public void FewerThanFourArgumentsLeaveStatusAlone()
        {
            Write("in/p1/model/a.txt", "a");
            Assert.Equal("{\"name\":\"\",\"state\":\"\",\"msg\":\"\"}", Run(root + "in/", root + "proj/", "p1"));
            Assert.False(Directory.Exists(root + "proj/Content"));
        }
    }
}
