/*
 * Checks on the generated resource strings: the version floor and switching culture. Parallel runs
 * are turned off for the whole assembly because Resources.Culture is static and other tests read
 * these strings.
 */
using System.Globalization;
using ControlLibrary;
using SpotlightView.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpotlightView.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void OwnVersionIsNotBelowTheCleanupVersion()
        {
            // LoadSetting deletes the stored saver backgrounds when the saved version is below 17.
            Assert.True(17 <= new VersionInfo(typeof(Resources).Assembly).VersionNum);
        }

        [Fact]
        public void JapaneseCultureTakesTheJapaneseStrings()
        {
            // The English text is captured first, and the finally block sets Culture back to null
            // so later tests read the default strings.
            var english = Resources.M_Spotlight;
            try
            {
                Resources.Culture = new CultureInfo("ja-JP");
                Assert.NotEqual(english, Resources.M_Spotlight);
                Assert.Contains(Resources.M_Spotlight, c => c >= 0x3040);
            }
            finally
            {
                Resources.Culture = null;
            }
        }
    }
}
