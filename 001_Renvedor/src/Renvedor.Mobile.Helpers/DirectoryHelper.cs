/*
 * Moves directory trees and lists numbered XML files. MergeDirectories works in two steps: it
 * moves every file at one level into the target, then recurses into each subdirectory, creating
 * the matching target subdirectory first. GetCampgroundUpdateList reads one directory's file names
 * and returns those that are plain integers.
 */
using System.Collections.Generic;
using System.IO;

namespace Renvedor.Mobile.Helpers
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// String overload; it only wraps both paths in DirectoryInfo and delegates.
        /// </summary>
        public static void MergeDirectories(string sSource, string sTarget)
        {
            MergeDirectories(new DirectoryInfo(sSource), new DirectoryInfo(sTarget));
        }

        public static void MergeDirectories(DirectoryInfo diSource, DirectoryInfo diTarget)
        {
            // merge directory content only if the two directories are different
            //
            if (diSource.FullName.ToLower() == diTarget.FullName.ToLower())
            {
                return;
            }

            // check if the target directory exists, if not create it
            // 
            if (!Directory.Exists(diTarget.FullName))
            {
                Directory.CreateDirectory(diTarget.FullName);
            }

            // copy all the files and delete the original
            //
            foreach (var fileInfo in diSource.GetFiles())
            {
                // The copy overwrites an existing target file of the same name, and the source
                // file is deleted only after its copy succeeds. Source directories are left in
                // place, emptied of files.
                fileInfo.CopyTo(Path.Combine(diTarget.ToString(), fileInfo.Name), true);
                fileInfo.Delete();
            }


            // copy all the subdirectories
            //
            foreach (var directoryInfo in diSource.GetDirectories())
            {
                // CreateSubdirectory does nothing if the subdirectory already exists, so merging
                // into an existing tree keeps its other contents.
                DirectoryInfo nextSubDir = diTarget.CreateSubdirectory(directoryInfo.Name);
                MergeDirectories(directoryInfo, nextSubDir);
            }
        }

        /// <summary>
        /// A missing directory gives an empty list, not an error. For example, "123.xml" gives 123,
        /// while "abc.xml" and "12a.xml" fail int.TryParse and are skipped.
        /// </summary>
        public static List<int> GetCampgroundUpdateList(string sPath)
        {
            List<int> lIds = new List<int>();

            if (Directory.Exists(sPath))
            {
                DirectoryInfo diSource = new DirectoryInfo(sPath);
                FileInfo[] fiFiles = diSource.GetFiles("*.xml");

                foreach (FileInfo fi in fiFiles)
                {
                    string sTmlId = fi.Name.Replace(".xml", "");

                    int nTmpId = 0;
                    if (int.TryParse(sTmlId, out nTmpId))
                    {
                        lIds.Add(nTmpId);
                    }
                }
            }
            return lIds;
        }
    }
}
