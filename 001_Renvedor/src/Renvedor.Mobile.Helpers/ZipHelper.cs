using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Renvedor.Mobile.Helpers
{
    public static class ZipHelper
    {
        private const int _BUFFER_SIZE = 4096;

        private static bool IsInsideFolder(string sFolder, string sPath)
        {
            string sBase = Path.GetFullPath(string.IsNullOrEmpty(sFolder) ? "." : sFolder);
            if (!sBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                sBase += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(sPath).StartsWith(sBase, StringComparison.Ordinal);
        }

        public static void ExtractAllTo(string sZipFile, string sExtractFolder)
        {
            Func<string, bool> funcExcludeFromDecompression = (fPath => false);
            ExtractAllTo(sZipFile, sExtractFolder, funcExcludeFromDecompression);
        }

        public static void ExtractAllTo(string sZipFile, string sExtractFolder, Func<string, bool> fExcludeFromDecompression)
        {
            try
            {
                using (FileStream fsIn = File.OpenRead(sZipFile))
                {
                    using (ZipFile zfZip = new ZipFile(fsIn))
                    {
                        foreach (ZipEntry zeZip in zfZip)
                        {
                            if (!fExcludeFromDecompression(zeZip.Name))
                            {
                                string sZipPath = Path.Combine(sExtractFolder, zeZip.Name);
                                if (!IsInsideFolder(sExtractFolder, sZipPath))
                                {
                                    continue;
                                }
                                string sZipDir = Path.GetDirectoryName(sZipPath);

                                if (sZipDir != null && (!string.IsNullOrEmpty(sZipDir) && !Directory.Exists(sZipDir)))
                                {
                                    Directory.CreateDirectory(sZipDir);
                                }

                                if (!zeZip.IsDirectory)
                                {
                                    byte[] bBuffer = new byte[_BUFFER_SIZE];
                                    using (Stream zipStream = zfZip.GetInputStream(zeZip))
                                    {
                                        using (FileStream fsOutput = File.Create(sZipPath))
                                        {
                                            StreamUtils.Copy(zipStream, fsOutput, bBuffer);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static void ExtractAllTo(ZipFile zfZipFile, string sExtractFolder)
        {
            Func<string, bool> funcExcludeFromDecompression = (fPath => false);
            ExtractAllTo(zfZipFile, sExtractFolder, funcExcludeFromDecompression);
        }

        public static void ExtractAllTo(ZipFile zfZipFile, string sExtractFolder, Func<string, bool> fExcludeFromDecompression)
        {
            try
            {
                foreach (ZipEntry zeZip in zfZipFile)
                {
                    if (!fExcludeFromDecompression(zeZip.Name))
                    {
                        string sZipPath = Path.Combine(sExtractFolder, zeZip.Name);
                        if (!IsInsideFolder(sExtractFolder, sZipPath))
                        {
                            continue;
                        }
                        string sZipDir = Path.GetDirectoryName(sZipPath);

                        if (sZipDir != null && (!string.IsNullOrEmpty(sZipDir) && !Directory.Exists(sZipDir)))
                        {
                            Directory.CreateDirectory(sZipDir);
                        }

                        if (!zeZip.IsDirectory)
                        {
                            byte[] bBuffer = new byte[_BUFFER_SIZE];
                            using (Stream zipStream = zfZipFile.GetInputStream(zeZip))
                            {
                                using (FileStream fsOutput = File.Create(sZipPath))
                                {
                                    StreamUtils.Copy(zipStream, fsOutput, bBuffer);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
