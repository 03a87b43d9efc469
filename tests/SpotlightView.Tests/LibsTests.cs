using System;
using System.IO;
using ControlLibrary;
using Xunit;

namespace SpotlightView.Tests
{
    public class LibsTests
    {
        [Fact]
        public void CheckValueReadsBackWhatSaveSettingWrites()
        {
            Assert.Equal(17, Libs.CheckValue("17", 0));
            Assert.True(Libs.CheckValue(string.Format("{0}", true), false));
            Assert.False(Libs.CheckValue(string.Format("{0}", false), true));
            Assert.Equal(@"C:\Pictures", Libs.CheckValue(@"C:\Pictures", string.Empty));
        }

        [Fact]
        public void CheckValueGivesDefaultForEmptyOrUnconvertibleText()
        {
            Assert.Equal(5, Libs.CheckValue(string.Empty, 5));
            Assert.Equal(5, Libs.CheckValue("five", 5));
            Assert.True(Libs.CheckValue("maybe", true));
            Assert.Equal("def", Libs.CheckValue(string.Empty, "def"));
        }

        [Fact]
        public void ArgumentSplitKeepsPlainArguments()
        {
            var args = new[] { "/s", "/ja" };
            Assert.Equal(args, Libs.ArgumentSplit(args, App.ArgsURL, out var arg));
            Assert.Equal(string.Empty, arg);
        }

        [Fact]
        public void ArgumentSplitDecodesTheUrlForm()
        {
            var result = Libs.ArgumentSplit(new[] { App.ArgsURL + "/p65552%20/dark" }, App.ArgsURL, out var arg);
            Assert.Equal(new[] { "/p65552", "/dark" }, result);
            Assert.Equal("/p65552 /dark", arg);
        }

        [Fact]
        public void CurrentAppAllowsOneHolderOfANameAtATime()
        {
            var name = "SpotlightViewTest" + Guid.NewGuid().ToString("N");
            var first = new CurrentApp();
            var second = new CurrentApp();

            Assert.True(first.CheckCurrent(name, string.Empty, false));
            Assert.False(second.CheckCurrent(name, string.Empty, false));
            Assert.Equal(Environment.ProcessId, first.SearchCurrent(name)?.Id);

            first.Close();
            Assert.Null(second.SearchCurrent(name));
            Assert.True(second.CheckCurrent(name, string.Empty, false));
            second.Close();
        }
    }
}
