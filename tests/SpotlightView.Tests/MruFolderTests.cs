/*
 * Tests for the recent-folder list: ordering on update, trimming to a cap, marking the spotlight
 * entry as special, and adding tips for folders that do not exist. The constructor takes the cap
 * first and the number of special entries allowed second, as the cases with 3 and 1 show.
 */
using System;
using System.IO;
using System.Linq;
using SpotlightView;
using SpotlightView.Properties;
using Xunit;

namespace SpotlightView.Tests
{
    public class MruFolderTests
    {
        static string[] Folders(MruFolder mru) => mru.List.Select(x => x.folder).ToArray();

        [Fact]
        public void UpdatePutsFolderFirstAndMovesExistingIgnoringCase()
        {
            var mru = new MruFolder(20, 1);
            mru.Update(@"C:\Pictures");
            mru.Update(@"D:\Photos");
            Assert.Equal(new[] { @"D:\Photos", @"C:\Pictures" }, Folders(mru));

            // The match ignores case, and the entry keeps the casing it was first stored with.
            mru.Update(@"c:\pictures");
            Assert.Equal(new[] { @"C:\Pictures", @"D:\Photos" }, Folders(mru));
        }

        [Fact]
        public void UpdateTrimsToCountAndKeepsSpecialInside()
        {
            // The worked example: cap 3 and [A,B,C,S,D] give [A,B,S].
            var mru = new MruFolder(3, 1);
            foreach (var name in new[] { "A", "B", "C", Resources.M_Spotlight, "D" })
                mru.Add(name);
            // An empty path adds no entry here and only trims. C and D are dropped instead of the
            // special entry, which moves up into the third slot.
            mru.Update(string.Empty);
            Assert.Equal(new[] { "A", "B", Resources.M_Spotlight }, Folders(mru));
            Assert.True(mru.List[2].special);
        }

        [Fact]
        public void CreateMarksSpotlightSpecialUpToMaxAndTipsMissingFolders()
        {
            var mru = new MruFolder(20, 1);
            var first = mru.Create(Resources.M_Spotlight);
            // With a limit of one, only the first spotlight entry is special.
            var second = mru.Create(Resources.M_Spotlight);
            // A fresh GUID under the temp folder does not exist, so the entry gets the not-found
            // tip.
            var missing = mru.Create(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            var present = mru.Create(Path.GetTempPath());

            Assert.True(first.special);
            Assert.Null(first.tip);
            Assert.False(second.special);
            Assert.Equal(1, mru.Special);
            Assert.False(missing.special);
            Assert.Equal(Resources.E_NotFound, missing.tip);
            Assert.False(present.special);
            Assert.Null(present.tip);
        }

        [Fact]
        public void IsSpotlightMatchesTheSpotlightEntryOnly()
        {
            Assert.True(MruFolder.isSpotlight(Resources.M_Spotlight));
            Assert.False(MruFolder.isSpotlight(Path.GetTempPath()));
        }
    }
}
