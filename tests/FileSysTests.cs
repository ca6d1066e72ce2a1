using System.IO;
using dlytmusic.DataAccess;
using Xunit;

namespace dlytmusic.Tests
{
    public class FileSysTests
    {
        [Fact]
        public void writeAccessOnlyWhereAFileCanBeMade()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The random folder has not been created yet, so no write access is expected.
            Assert.False(FileSys.hasWriteAccessToFolder(folder));

            Directory.CreateDirectory(folder);
            try
            {
                Assert.True(FileSys.hasWriteAccessToFolder(folder));
                // The check must leave no probe file behind.
                Assert.Empty(Directory.GetFiles(folder));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
