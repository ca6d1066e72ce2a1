using System;
using System.IO;

namespace dlytmusic.DataAccess
{
    public static class FileSys
    {
        #region Folder checks

        // True only if a file can really be created in the folder. The test file is deleted
        // when it is closed.
        public static bool hasWriteAccessToFolder(string folderPath)
        {
            try
            {
                string testfile = Path.Combine(folderPath, Path.GetRandomFileName());
                using (new FileStream(testfile, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
