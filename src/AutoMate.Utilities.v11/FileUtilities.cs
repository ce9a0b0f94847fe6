/*
 * Thin wrappers over System.IO for text files, deletion and opening streams. WriteAllText creates
 * any missing folders first. The Open overload that takes FileSystemRights turns the read and
 * write rights into a FileAccess for FileStream.
 */
using System.IO;
using System.Security.AccessControl;

namespace AutoMate.Utilities.v11
{
    public static class FileUtilities
    {
        #region Text Files
        public static void WriteAllText(string PathAndFilename, string Contents)
        {
            // GetFullPath lets a bare relative name resolve to a folder (the current one), and
            // CreateDirectory makes any missing folders along the path.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(PathAndFilename)));
            File.WriteAllText(PathAndFilename, Contents);
        }
        public static string ReadAllText(string PathAndFilename)
        {
            return File.ReadAllText(PathAndFilename);
        }
        public static void Delete(string PathAndFilename)
        {
            // File.Delete does not throw when the file is already gone.
            File.Delete(PathAndFilename);
        }
        #endregion

        #region Streams
        public static FileStream Open(string PathAndFilename, FileMode Mode)
        {
            return File.Open(PathAndFilename, Mode);
        }
        public static FileStream Open(string PathAndFilename, FileMode Mode, FileSystemRights Rights, FileShare Share, int BufferSize, FileOptions Options)
        {
            // Mono's FileStream takes no FileSystemRights: ask for the access that the rights grant.
            FileAccess access = 0;
            // For example, ReadData | WriteData gives FileAccess.ReadWrite, and AppendData alone
            // gives Write. With none of these rights, access stays 0, which the FileStream
            // constructor rejects.
            if ((Rights & FileSystemRights.ReadData) != 0)
                access |= FileAccess.Read;
            if ((Rights & (FileSystemRights.WriteData | FileSystemRights.AppendData)) != 0)
                access |= FileAccess.Write;
            return new FileStream(PathAndFilename, Mode, access, Share, BufferSize, Options);
        }
        #endregion
    }
}
