/*
 * Copies a project's model and furniture blueprint folders from an input tree into a project's
 * Content folder, reporting progress through a JSON status file. Main reads that file, stamps it
 * with the project name and a downloading state, then runs CopyFolder on each of the two folders
 * in turn. It rewrites the file with an error state and code on the first failure, or with a done
 * state after both copies succeed. CopyFolder walks a directory recursively and returns false
 * instead of throwing.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace DownloadModel
{
    /// <summary>
    /// Shape of the JSON status file; Newtonsoft maps its public fields by name, so renaming a
    /// field changes the file format.
    /// </summary>
    class Status
    {
        public string name;
        public string state; 
        public string msg;
        public Status(string n,string s,string m)
        {
            this.name = n;
            this.state = s;
            this.msg = m;
        }
    }
    /// <summary>
    /// Holds a total count, a done count and per-item results; the parameterless constructor starts
    /// with zero counts and an empty list, not null.
    /// </summary>
    class SyncDataResultCollection
    {
        public int allCount;
        public int doneCount;
        public List<SyncDataResult> syncDataResults;
        public SyncDataResultCollection(int allC,int doneC, List<SyncDataResult> resultCollections)
        {
            this.allCount = allC;
            this.doneCount = doneC;
            this.syncDataResults = resultCollections;
        }
        public SyncDataResultCollection()
        {
            this.allCount = 0;
            this.doneCount = 0;
            this.syncDataResults = new List<SyncDataResult>();
        }
    }
    class SyncDataResult
    {
        public string name;
        public bool done;
        public string msg;
        public SyncDataResult(string n, bool d, string m)
        {
            this.name = n;
            this.done = d;
            this.msg = m;
        }
    }
    class Program
    {
        static string inputPath;
        static string projectPath;
        static string projectName;
        static string statusPath;
        /// <summary>
        /// Expects input root, project root, project name and status file path, in that order; with
        /// fewer than four arguments it exits without touching the status file.
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                return;
            }
            inputPath = args[0];
            projectPath = args[1];
            projectName = args[2];
            statusPath = args[3];
            
            // The existing status file must hold valid JSON, since its deserialized object is
            // updated and written back.
            Status status = JsonConvert.DeserializeObject<Status>(File.ReadAllText(statusPath));
            status.name = projectName;
            status.state = "downloading model";
            status.msg = "";
            string statusJSON = JsonConvert.SerializeObject(status);
            File.WriteAllText(statusPath, statusJSON);

            // Paths are joined by plain concatenation, so both roots must end with a separator,
            // e.g. "in/" plus "p1" gives "in/p1/model/".
            string sourceDfPath = string.Format("{0}{1}/model/", inputPath, projectName);
            string desDfPath = string.Format("{0}Content/DataFactory/", projectPath);

            if (!CopyFolder(sourceDfPath, desDfPath))
            {
                status.state = "error";
                // Each copy step writes its own code (-1 for the model folder, -2 for blueprints),
                // so the status shows which step failed; files already copied are left in place.
                status.msg = "ioError -1";
                statusJSON = JsonConvert.SerializeObject(status);
                File.WriteAllText(statusPath, statusJSON);
                return;
            }

            string sourceFbpPath = string.Format("{0}{1}/furnitureBP/", inputPath, projectName);
            string desFbpPath = string.Format("{0}Content/FurnitureBP/", projectPath);
            if (!CopyFolder(sourceFbpPath, desFbpPath))
            {
                status.state = "error";
                status.msg = "iError -2";
                statusJSON = JsonConvert.SerializeObject(status);
                File.WriteAllText(statusPath, statusJSON);
                return;
            }
            status.state = "done";
            status.msg = "done";
            statusJSON = JsonConvert.SerializeObject(status);
            File.WriteAllText(statusPath, statusJSON);
        }
        /// <summary>
        /// 拷贝整个目录
        /// </summary>
        /// <param name="sourceFolder">源目录</param>
        /// <param name="destFolder">目标目录</param>
        public static bool CopyFolder(string sourceFolder, string destFolder)
        {
            try
            {
                // With a trailing separator, as Main passes, GetFileName yields no name, so the
                // contents go straight into destFolder. Recursive calls pass entries without one,
                // so "model/a" under "DataFactory/" becomes "DataFactory/a".
                string folderName = Path.GetFileName(sourceFolder);  //获取源文件夹名
                string destfolderdir = Path.Combine(destFolder, folderName); //目标目录 + 源文件夹名
                //将源文件下的所有文件复制到目标路径下
                string[] filenames = Directory.GetFileSystemEntries(sourceFolder);
                foreach (string file in filenames)
                {
                    if (Directory.Exists(file))
                    {
                        string currentdir = Path.Combine(destfolderdir, Path.GetFileName(file));
                        if (!Directory.Exists(currentdir))
                        {
                            Directory.CreateDirectory(currentdir);
                        }

                        // Passes the parent target, not currentdir, because the recursive call
                        // appends the subfolder name itself; a false result stops the walk at
                        // once.
                        if (!CopyFolder(file, destfolderdir))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        string destFileName = Path.Combine(destfolderdir, Path.GetFileName(file)); //目标文件名 (目标目录+源文件名)
                        if (!Directory.Exists(destfolderdir))
                        {
                            Directory.CreateDirectory(destfolderdir);   //创建目标文件夹
                        }
                        // File.Copy without the overwrite flag throws on an existing target, so
                        // the old file is deleted first.
                        if (File.Exists(destFileName))
                        {
                            File.Delete(destFileName);
                        }
                        File.Copy(file, destFileName);
                    }

                }
                return true;
            }
            catch(Exception e)
            {
                // Any IO or access failure is only printed to the console; the caller learns of it
                // from the false result.
                Console.WriteLine(e.ToString());
                return false;
            }

        }
    }
}
