using System;
using System.IO;
using dlytmusic.ViewModel;
using Xunit;

namespace dlytmusic.Tests
{
    // SetupItem reads and writes Settings.Default, so these run one after another in this class
    public class SetupItemTests
    {
        [Fact]
        public void blankSettingsGiveDefaultsAndSettersWriteThrough()
        {
            // The setters write through, so this blanks Settings.Default
            new SetupItem { URL = "", Filename = "", Folder = "", Qualidade = "", Formato = "", Prioridade = "" };

            var setup = new SetupItem();
            Assert.Equal("mp3", setup.Formato);
            Assert.Equal("2", setup.Prioridade);
            Assert.Equal("160K", setup.Qualidade);

            setup.URL = "https://www.youtube.com/watch?v=ndeUcNgaa74";
            setup.Formato = "opus";
            setup.Prioridade = "1";
            // A fresh instance reads the values back, showing that the setters stored them in
            // settings.
            var remembered = new SetupItem();
            Assert.Equal("https://www.youtube.com/watch?v=ndeUcNgaa74", remembered.URL);
            Assert.Equal("opus", remembered.Formato);
            Assert.Equal("1", remembered.Prioridade);
        }

        [Fact]
        public void validateSetupPutsBadValuesBack()
        {
            var setup = new SetupItem
            {
                Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()),
                Filename = "sub" + Path.DirectorySeparatorChar + "%(title)s",
                URL = "https://www.youtube.com/watch?v=ndeUcNgaa74&list=PLx1y2z3&index=6&t=21s"
            };
            // The folder does not exist and the filename holds a directory separator, so both are
            // expected to fall back to defaults.
            setup.validateSetup();
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), setup.Folder);
            Assert.Equal("%(title)s-%(id)s", setup.Filename);
            // Playlist, index and start-time parameters are dropped, leaving only the v parameter.
            Assert.Equal("https://www.youtube.com/watch?v=ndeUcNgaa74", setup.URL);
        }

        [Fact]
        public void linkRulesTakeOnlyWatchLinks()
        {
            Assert.True(SetupItem.okUrl("https://www.youtube.com/watch?v=ndeUcNgaa74&t=21s"));
            Assert.Equal("ndeUcNgaa74", SetupItem.getCode("https://www.youtube.com/watch?v=ndeUcNgaa74&t=21s"));

            // Short links and links with no v parameter are refused, and getCode returns null for
            // them.
            Assert.False(SetupItem.okUrl("https://youtu.be/ndeUcNgaa74"));
            Assert.Null(SetupItem.getCode("https://youtu.be/ndeUcNgaa74"));
            Assert.False(SetupItem.okUrl("https://www.youtube.com/watch?list=PLx1y2z3ndeUcNgaa74"));
            Assert.Null(SetupItem.getCode("https://www.youtube.com/watch?list=PLx1y2z3ndeUcNgaa74"));
        }
    }
}
