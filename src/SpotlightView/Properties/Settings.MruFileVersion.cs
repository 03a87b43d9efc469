/*
 * Holds the viewer's saved settings and display state as one shared instance, Settings.Default,
 * and moves them to and from an XML file named by _strFileName under App.WorkPath. SaveSetting
 * builds the whole document in memory, with one element per value plus the ScreenParam and
 * FolderParam lists, then writes it to the file in one step. LoadSetting first seeds SearchFolder,
 * then hands the reader to GetSettings. GetSettings assigns each known element and passes the two
 * lists on to ReadXmlScreen and ReadXmlFolder. LoadSetting then runs a cleanup when the stored
 * Version is below 17. Fonts and colors are kept as raw fields and exposed as computed FontFamily
 * and Brush properties, so their setters pass those property names to SetProperty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using ControlLibrary;

namespace SpotlightView.Properties
{
    /// <summary>
    /// Derives from ViewModelBase for SetProperty, which the size, text and selection-count setters
    /// and the two set methods go through.
    /// </summary>
    internal sealed class Settings : ViewModelBase
    {
        private string _selCount = string.Empty;
        private string _timeText = string.Empty;
        private string _dateText = string.Empty;
        /// <summary>
        /// Font names are kept as text and matched against App.FontList by the DateFont and
        /// TimeFont getters; these defaults apply until setFontName or a loaded file replaces them.
        /// </summary>
        private string _timeFont = "Yu Gothic UI";
        private string _dateFont = "Yu Gothic UI";

        private int _timeSize = 120;
        private int _dateSize = 30;

        private Color _timeColor = Colors.White;
        private Color _dateColor = Colors.White;

        private const string _strFileName = "Spotlight.xml";
        /// <summary>
        /// Starts as the current culture so LangCode and LangInfo have a value before any load;
        /// only a LangCode assignment that CultureInfo accepts replaces it.
        /// </summary>
        private CultureInfo? _cultureInfo = CultureInfo.CurrentCulture;
        /// <summary>
        /// The instance returned by Default; the constructor is public, so other instances can
        /// still be created apart from this one.
        /// </summary>
        private static Settings defaultInstance = new Settings();

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Set only from the file's Version element in GetSettings; it stays 0 when the file has
        /// none, which sends LoadSetting into its below-17 cleanup.
        /// </summary>
        public int Version { get; private set; }

        public string MainWindow { get; set; } = string.Empty;

        public string SettingDlg { get; set; } = string.Empty;

        public string BeforeFolder { get; set; } = string.Empty;

        public string SearchFolder { get; set; } = string.Empty;

        public CultureInfo? LangInfo
        {
            get
            {
                return _cultureInfo;
            }
        }

        /// <summary>
        /// _cultureInfo holds the current culture until a valid code is assigned.
        /// </summary>
        public int LangCode
        {
            get
            {
                // Before any load this is the current culture's LCID, for example 1033 for en-US,
                // and SaveSetting writes that number.
                return _cultureInfo.LCID;
            }
            set
            {
                // CultureInfo(int) throws for a code it does not recognise, and the empty catch
                // then leaves the previous culture in place.
                try
                {
                    _cultureInfo = new CultureInfo(value);

                }
                catch
                {

                }
            }
        }

        public bool YearDisp { get; set; }

        public bool TileDisp { get; set; } = true;

        /// <summary>
        /// A stored name not in App.FontList, e.g. an uninstalled font, gives the system's message
        /// font.
        /// </summary>
        public FontFamily DateFont
        {
            get
            {
                return App.FontList.FirstOrDefault(x => _dateFont == x.Source) ?? System.Windows.SystemFonts.MessageFontFamily;
            }
        }

        public FontFamily TimeFont
        {
            get
            {
                return App.FontList.FirstOrDefault(x => _timeFont == x.Source) ?? System.Windows.SystemFonts.MessageFontFamily;
            }
        }

        public Brush DateBrush
        {
            get
            {
                // Each read builds a new brush from the stored color rather than returning a
                // cached one.
                return new SolidColorBrush(_dateColor);
            }
        }

        public Brush TimeBrush
        {
            get
            {
                return new SolidColorBrush(_timeColor);
            }
        }

        public int DateSize
        {
            get
            {
                return _dateSize;
            }
            set
            {
                SetProperty(ref _dateSize, value);
            }
        }

        public int TimeSize
        {
            get
            {
                return _timeSize;
            }
            set
            {
                SetProperty(ref _timeSize, value);
            }
        }

        public string SelCount
        {
            get
            {
                return _selCount;
            }
            set
            {
                SetProperty(ref _selCount, value);
            }
        }

        /// <summary>
        /// ReadXmlScreen appends to this list, and WriteXmlScreen writes one Screen element per
        /// entry in list order.
        /// </summary>
        public List<string> Screen { get; set; } = new List<string>();

        public string DateText
        {
            get
            {
                return _dateText;
            }
            set
            {
                SetProperty(ref _dateText, value);
            }
        }

        public string TimeText
        {
            get
            {
                return _timeText;
            }
            set
            {
                SetProperty(ref _timeText, value);
            }
        }

        public MruFolder MruFolder { get; set; } = new MruFolder(20);

        public Settings()
        {
        }

        /// <summary>
        /// A null or empty name leaves that font unchanged, so one font can be updated alone; the
        /// change is reported under the DateFont or TimeFont name because those getters are what
        /// read the stored names.
        /// </summary>
        public void setFontName(string dateFont, string timeFont)
        {
            if (!string.IsNullOrEmpty(dateFont))
            {
                SetProperty(ref _dateFont, dateFont, "DateFont");
            }
            if (!string.IsNullOrEmpty(timeFont))
            {
                SetProperty(ref _timeFont, timeFont, "TimeFont");
            }
        }

        /// <summary>
        /// Colors.Transparent means keep the current color, so one color can be changed alone; for
        /// example, setFontColor(Colors.Red, Colors.Transparent) changes only the date brush.
        /// </summary>
        public void setFontColor(Color dateColor, Color timeColor)
        {
            if (Colors.Transparent != dateColor)
            {
                SetProperty(ref _dateColor, dateColor, "DateBrush");
            }
            if (Colors.Transparent != timeColor)
            {
                SetProperty(ref _timeColor, timeColor, "TimeBrush");
            }
        }

        public void SaveSetting()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true; //字下げする（改行だけだと意味無いが）
            settings.IndentChars = "    "; //字下げは4スペース

            string xmlFile = System.IO.Path.Combine(App.WorkPath, _strFileName);

            // Any write failure is ignored; the document is built in memory and written to the
            // file only when complete, so a failure leaves the previous file as it was.
            try
            {
                MemoryStream stream = new MemoryStream();
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartElement("Settings");

                    // Stamps the running app's App.VerInfo.VersionNum rather than the Version
                    // property read at load, so the next LoadSetting compares against the version
                    // that last saved the file.
                    writer.WriteElementString("Version", string.Format("{0}", App.VerInfo.VersionNum));

                    writer.WriteElementString("MainWindow", MainWindow);

                    writer.WriteElementString("SettingDlg", SettingDlg);

                    writer.WriteElementString("BeforeFolder", BeforeFolder);

                    writer.WriteElementString("SearchFolder", SearchFolder);

                    // LangCode is saved as the numeric LCID, and YearDisp and TileDisp are saved
                    // as bool text, "True" or "False".
                    writer.WriteElementString("LangCode", string.Format("{0}", LangCode));

                    writer.WriteElementString("YearDisp", string.Format("{0}", YearDisp));

                    writer.WriteElementString("TileDisp", string.Format("{0}", TileDisp));

                    writer.WriteElementString("DateFont", _dateFont);

                    writer.WriteElementString("TimeFont", _timeFont);

                    // A WPF Color formats as #AARRGGBB, so the default white is written as
                    // #FFFFFFFF; GetSettings reads this text back through Libs.CheckValue.
                    writer.WriteElementString("DateColor", string.Format("{0}", _dateColor));

                    writer.WriteElementString("TimeColor", string.Format("{0}", _timeColor));

                    WriteXmlScreen(writer);

                    WriteXmlFolder(writer);

                    writer.WriteEndElement();
                }
                // Runs after the using block, because disposing the writer flushes its buffered
                // output into the stream; taking the array earlier could write a truncated
                // document.
                File.WriteAllBytes(xmlFile, stream.ToArray());
            }
            catch
            {
            }
        }

        private void WriteXmlScreen(XmlWriter writer)
        {
            writer.WriteStartElement("ScreenParam");

            foreach (var elem in Screen)
            {
                writer.WriteElementString("Screen", elem);
            }

            writer.WriteEndElement();
        }

        private void WriteXmlFolder(XmlWriter writer)
        {
            writer.WriteStartElement("FolderParam");

            // Writes each entry's file value in list order; ReadXmlFolder passes them to
            // MruFolder.Add in the same order on load.
            foreach (MRUFile elem in MruFolder.List)
            {
                writer.WriteElementString("Folder", elem.file);
            }

            writer.WriteEndElement();
        }

        public void LoadSetting()
        {
            // Set before reading so SearchFolder holds Resources.M_Spotlight even when the file is
            // missing or has no SearchFolder element.
            SearchFolder = Resources.M_Spotlight;

            string xmlfile = System.IO.Path.Combine(App.WorkPath, _strFileName);

            try
            {
                // For the document SaveSetting writes, the outer loop sees only the root element;
                // GetSettings consumes everything up to the closing Settings tag, which leaves no
                // further elements for this loop.
                using (XmlReader reader = XmlReader.Create(xmlfile))
                {
                    while (reader.Read())
                    {
                        if (XmlNodeType.Element == reader.NodeType)
                        {
                            GetSettings(reader);
                        }
                    }
                }
            }
            catch
            {
                // A missing, unreadable or malformed file ends loading here; values assigned
                // before the error stay set, and the Version cleanup below is skipped.
                return;
            }

            // Version is still 0 here when the file had no Version element; the cleanup deletes
            // the .jpg files directly in App.WorkPath and clears MainWindow.
            if (Version < 17)
            {
                var dirInfo = new DirectoryInfo(App.WorkPath);

                foreach (var item in dirInfo.EnumerateFiles("*.jpg"))
                {
                    // Each deletion can fail on its own, for example on a locked file, without
                    // stopping the remaining deletions.
                    try
                    {
                        File.Delete(item.FullName);
                    }
                    catch
                    {
                    };
                }

                MainWindow = string.Empty;
            }
        }

        private void GetSettings(XmlReader reader)
        {
            while (reader.Read())
            {
                // Stops at the root's closing tag, so the rest of the file is left to the loop in
                // LoadSetting.
                if (XmlNodeType.EndElement == reader.NodeType && "Settings" == reader.Name)
                {
                    break;
                }

                if (XmlNodeType.Element == reader.NodeType)
                {
                    // Each case passes the current value as the second argument to
                    // Libs.CheckValue, except SearchFolder, which passes Resources.M_Spotlight,
                    // the same value LoadSetting assigned first.
                    switch (reader.Name)
                    {
                        case "Version":
                            Version = Libs.CheckValue(reader.ReadString(), Version);
                            break;

                        case "MainWindow":
                            MainWindow = Libs.CheckValue(reader.ReadString(), MainWindow);
                            break;

                        case "SettingDlg":
                            SettingDlg = Libs.CheckValue(reader.ReadString(), SettingDlg);
                            break;

                        case "BeforeFolder":
                            BeforeFolder = Libs.CheckValue(reader.ReadString(), BeforeFolder);
                            break;

                        case "SearchFolder":
                            SearchFolder = Libs.CheckValue(reader.ReadString(), Resources.M_Spotlight);
                            break;

                        case "LangCode":
                            // Goes through the LangCode setter, so a code that CultureInfo rejects
                            // leaves the culture unchanged.
                            LangCode = Libs.CheckValue(reader.ReadString(), LangCode);
                            break;

                        case "YearDisp":
                            YearDisp = Libs.CheckValue(reader.ReadString(), YearDisp);
                            break;

                        case "TileDisp":
                            TileDisp = Libs.CheckValue(reader.ReadString(), TileDisp);
                            break;

                        case "DateFont":
                            // Fonts and colors are written straight into their fields, so
                            // SetProperty is not called for them during loading.
                            _dateFont = Libs.CheckValue(reader.ReadString(), _dateFont);
                            break;

                        case "TimeFont":
                            _timeFont = Libs.CheckValue(reader.ReadString(), _timeFont);
                            break;

                        case "DateColor":
                            _dateColor = Libs.CheckValue(reader.ReadString(), _dateColor);
                            break;

                        case "TimeColor":
                            _timeColor = Libs.CheckValue(reader.ReadString(), _timeColor);
                            break;

                        case "ScreenParam":
                            // A self-closing ScreenParam has no end tag, so ReadXmlScreen would
                            // keep reading past it to look for one; the IsEmptyElement check skips
                            // the list instead.
                            if (XmlNodeType.EndElement == reader.NodeType || reader.IsEmptyElement)
                            {
                                break;
                            }
                            ReadXmlScreen(reader);
                            break;

                        case "FolderParam":
                            if (XmlNodeType.EndElement == reader.NodeType || reader.IsEmptyElement)
                            {
                                break;
                            }

                            ReadXmlFolder(reader);
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Appends to whatever Screen already holds, ignores elements not named Screen, and stops
        /// at the closing ScreenParam tag.
        /// </summary>
        private void ReadXmlScreen(XmlReader reader)
        {
            while (reader.Read())
            {
                if (XmlNodeType.EndElement == reader.NodeType && "ScreenParam" == reader.Name)
                {
                    break;
                }

                if (XmlNodeType.Element == reader.NodeType && "Screen" == reader.Name)
                {
                    Screen.Add(Libs.CheckValue(reader.ReadString(), string.Empty));
                }
            }

        }

        /// <summary>
        /// Hands the text of each Folder element to MruFolder.Add in file order, skips other
        /// elements, and stops at the closing FolderParam tag.
        /// </summary>
        private void ReadXmlFolder(XmlReader reader)
        {
            while (reader.Read())
            {
                if (XmlNodeType.EndElement == reader.NodeType && "FolderParam" == reader.Name)
                {
                    break;
                }

                if (XmlNodeType.Element == reader.NodeType && "Folder" == reader.Name)
                {
                    MruFolder.Add(Libs.CheckValue(reader.ReadString(), string.Empty));
                }
            }

        }
    }
}
