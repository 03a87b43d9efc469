/*
 * Unit tests for helpers in the shared control library and the app: converting settings text,
 * splitting command-line arguments, finding a store package's local folder, change notification in
 * the view-model base, and claiming a name for one holder at a time. Tests that touch the disk or
 * a named claim use a fresh GUID, so separate runs do not collide, and they remove or release what
 * they create.
 */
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
            // The type of the default picks the conversion: an int default parses "17", a bool
            // default parses the formatted text of true and false, and a string default returns
            // the text unchanged.
            Assert.Equal(17, Libs.CheckValue("17", 0));
            Assert.True(Libs.CheckValue(string.Format("{0}", true), false));
            Assert.False(Libs.CheckValue(string.Format("{0}", false), true));
            Assert.Equal(@"C:\Pictures", Libs.CheckValue(@"C:\Pictures", string.Empty));
        }

        [Fact]
        public void CheckValueGivesDefaultForEmptyOrUnconvertibleText()
        {
            // Empty text and text that cannot be converted both give back the default, for ints,
            // bools and strings alike.
            Assert.Equal(5, Libs.CheckValue(string.Empty, 5));
            Assert.Equal(5, Libs.CheckValue("five", 5));
            Assert.True(Libs.CheckValue("maybe", true));
            Assert.Equal("def", Libs.CheckValue(string.Empty, "def"));
        }

        [Fact]
        public void ArgumentSplitKeepsPlainArguments()
        {
            // Arguments without the URL prefix come back as the same array, and the out text is
            // empty.
            var args = new[] { "/s", "/ja" };
            Assert.Equal(args, Libs.ArgumentSplit(args, App.ArgsURL, out var arg));
            Assert.Equal(string.Empty, arg);
        }

        [Fact]
        public void ArgumentSplitDecodesTheUrlForm()
        {
            // The prefix is stripped and the rest is percent-decoded, so "%20" becomes a space.
            // The decoded text is then split on that space, and the out text keeps the whole
            // decoded string.
            var result = Libs.ArgumentSplit(new[] { App.ArgsURL + "/p65552%20/dark" }, App.ArgsURL, out var arg);
            Assert.Equal(new[] { "/p65552", "/dark" }, result);
            Assert.Equal("/p65552 /dark", arg);
        }

        [Fact]
        public void StoreInstallGivesThePackageLocalFolderAsWorkPath()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The executable sits in a package folder named as name, version, architecture and
            // publisher id. The expected local folder under Packages keeps only the name and
            // publisher id, followed by LocalState.
            var package = Path.Combine(root, "WindowsApps", "21568MelvoLia.SpotlightView_1.7.0.0_x64__p8rz4ke2s1n6m");
            Assert.True(Libs.GetStoreLocal(Path.Combine(package, "SpotlightView", "SpotlightView.exe"), "21568MelvoLia.SpotlightView", out var folder));
            Assert.EndsWith(Path.Combine("Packages", "21568MelvoLia.SpotlightView_p8rz4ke2s1n6m", "LocalState"), folder);

            // An executable outside a WindowsApps folder is not a store install, and the out
            // folder is empty.
            Assert.False(Libs.GetStoreLocal(Path.Combine(root, "Tools", "SpotlightView.exe"), "21568MelvoLia.SpotlightView", out var none));
            Assert.Equal(string.Empty, none);
            // A package folder whose name does not match the requested package also fails.
            Assert.False(Libs.GetStoreLocal(Path.Combine(root, "WindowsApps", "Other.App_1.0.0.0_x64__abc", "SpotlightView.exe"), "21568MelvoLia.SpotlightView", out _));

            // The store folder is the work path, created when missing.
            var store = Path.Combine(root, "LocalState");
            Assert.Equal(store, AssemblyData.GetFilePath(typeof(Libs).Assembly, store));
            Assert.True(Directory.Exists(store));
            Directory.Delete(root, true);
        }

        /// <summary>
        /// SetFont writes the same backing field as Text but notifies under an explicit name, which
        /// shows that the name given to SetProperty is the one reported.
        /// </summary>
        class Model : ViewModelBase
        {
            string _text = string.Empty;
            public string Text { get => _text; set => SetProperty(ref _text, value); }
            public bool SetFont(string font) => SetProperty(ref _text, font, "DateFont");
        }

        [Fact]
        public void SetPropertyNotifiesOnlyChangesUnderTheGivenName()
        {
            var model = new Model();
            var names = new System.Collections.Generic.List<string>();
            model.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            model.Text = "9:05";
            // Setting the same value again raises no event, and SetProperty returns false, as the
            // repeated SetFont call shows.
            model.Text = "9:05";
            Assert.True(model.SetFont("Meiryo"));
            Assert.False(model.SetFont("Meiryo"));
            Assert.Equal(new[] { "Text", "DateFont" }, names);
        }

        [Fact]
        public void CurrentAppAllowsOneHolderOfANameAtATime()
        {
            var name = "SpotlightViewTest" + Guid.NewGuid().ToString("N");
            var first = new CurrentApp();
            var second = new CurrentApp();

            // While the first instance holds the name, a second instance is refused, and a search
            // finds this process.
            Assert.True(first.CheckCurrent(name, string.Empty, false));
            Assert.False(second.CheckCurrent(name, string.Empty, false));
            Assert.Equal(Environment.ProcessId, first.SearchCurrent(name)?.Id);

            // Closing releases the name, so the search finds nothing and the second instance can
            // claim it.
            first.Close();
            Assert.Null(second.SearchCurrent(name));
            Assert.True(second.CheckCurrent(name, string.Empty, false));
            second.Close();
        }
    }
}
