/*
 * Holds the viewer's preferences in one shared instance, reached through Default, and moves them
 * to and from Spotlight.xml in App.WorkPath. SaveSetting writes a flat Settings element followed
 * by ScreenParam and FolderParam lists, and LoadSetting walks the same layout with a forward-only
 * XmlReader, handing each group to GetSettings, ReadXmlScreen and ReadXmlFolder. Clock fonts and
 * colours are kept as raw names and Color values, and the DateFont, TimeFont, DateBrush and
 * TimeBrush getters turn them into WPF objects on each read. Changeable display values go through
 * SetProperty from ViewModelBase, with setFontName and setFontColor passing the name of the
 * derived getter rather than the field.
 */
using ControlLibrary;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml;

namespace SpotlightView.Properties {
    internal sealed class Settings : ViewModelBase {

        /// <summary>
        /// Created once by the static initializer; every caller shares it through Default, so
        /// values set anywhere are the ones SaveSetting writes.
        /// </summary>
        static Settings defaultInstance = new Settings();
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        const string _strFileName = "Spotlight.xml";
        /// <summary>
        /// Written in place of the special Spotlight entry of the folder list, whose text is a
        /// localized string, so a file written under one language can be read under another, where
        /// ReadXmlFolder maps the marker back to Resources.M_Spotlight.
        /// </summary>
        const string _spotlight = "*Special*";
        /// <summary>
        /// Stays 0 when the file has no Version element, which LoadSetting treats the same as a
        /// version below 17.
        /// </summary>
        public int Version { get; private set; }

        public string MainWindow { get; set; } = string.Empty;
        public string SettingDlg { get; set; } = string.Empty;
        public string BeforeFolder { get; set; } = string.Empty;
        public string SearchFolder { get; set; } = string.Empty;

        public bool TileDisp { get; set; } = true;

        /// <summary>
        /// The current culture until LangCode is assigned; LangInfo returns it as is.
        /// </summary>
        private CultureInfo _cultureInfo = CultureInfo.CurrentCulture;
        public CultureInfo LangInfo {
            get { return _cultureInfo; }
        }

        public int LangCode {
            get { return _cultureInfo.LCID; }
            set {
                // A number that CultureInfo rejects throws and is ignored here, so the previous
                // culture stays in place.
                try { _cultureInfo = new CultureInfo(value); } catch { }
            }
        }

        public bool YearDisp { get; set; }

        private string _timeFont = "Yu Gothic UI";
        private string _dateFont = "Yu Gothic UI";
        private int _timeSize = 120, _dateSize = 30;
        private Color _timeColor = Colors.White, _dateColor = Colors.White;
        private string _selCount = string.Empty;
        private string _timeText = string.Empty;
        private string _dateText = string.Empty;

        /// <summary>
        /// One string per Screen element in the file; the strings are written and read back
        /// verbatim and are not interpreted here.
        /// </summary>
        public List<string> Screen { get; set; } = new();

        public FontFamily DateFont {
            // A stored name that is not the Source of an entry in App.FontList, e.g. a font
            // uninstalled since it was chosen, gives the system's message font instead.
            get { return App.FontList.FirstOrDefault(x => _dateFont == x.Source) ?? System.Windows.SystemFonts.MessageFontFamily; }
        }
        public FontFamily TimeFont {
            get { return App.FontList.FirstOrDefault(x => _timeFont == x.Source) ?? System.Windows.SystemFonts.MessageFontFamily; }
        }
        public Brush DateBrush {
            // A new brush is built on every read, so a caller holding one keeps the colour it had
            // when it was read.
            get { return new SolidColorBrush(_dateColor); }
        }
        public Brush TimeBrush {
            get { return new SolidColorBrush(_timeColor); }
        }

        public int DateSize {
            get { return _dateSize; }
            set { SetProperty(ref _dateSize, value); }
        }
        public int TimeSize {
            get { return _timeSize; }
            set { SetProperty(ref _timeSize, value); }
        }

        public string SelCount {
            get { return _selCount; }
            set { SetProperty(ref _selCount, value); }
        }
        public string DateText {
            get { return _dateText; }
            set { SetProperty(ref _dateText, value); }
        }
        public string TimeText {
            get { return _timeText; }
            set { SetProperty(ref _timeText, value); }
        }

        /// <summary>
        /// font setting
        /// </summary>
        /// <param name="dateFont">date font name</param>
        /// <param name="timeFont">time font name</param>
        public void setFontName(string dateFont, string timeFont) {
            // A null or empty name leaves the current font, so a caller can change only one of the
            // two by passing empty for the other; the change is reported under DateFont because
            // that getter, not the field, is what readers use.
            if (!string.IsNullOrEmpty(dateFont)) {
                _ = SetProperty(ref _dateFont, dateFont, nameof(DateFont));
            }
            if (!string.IsNullOrEmpty(timeFont)) {
                _ = SetProperty(ref _timeFont, timeFont, nameof(TimeFont));
            }
        }

        /// <summary>
        /// font setting
        /// </summary>
        /// <param name="dateColor">date font color</param>
        /// <param name="timeColor">time font color</param>
        public void setFontColor(Color dateColor, Color timeColor) {
            // Colors.Transparent serves as the keep-current value, so a transparent clock colour
            // can never be stored through this method.
            if (Colors.Transparent != dateColor) {
                _ = SetProperty(ref _dateColor, dateColor, nameof(DateBrush));
            }
            if (Colors.Transparent != timeColor) {
                _ = SetProperty(ref _timeColor, timeColor, nameof(TimeBrush));
            }
        }

        public MruFolder MruFolder { get; set; } = new MruFolder(20, 1);

        /// <summary>
        /// Save settings
        /// </summary>
        public void  SaveSetting() {
            XmlWriterSettings settings = new() {
                Indent = true,
                IndentChars = "    "
            };

            string strFilePath = Path.Combine(App.WorkPath, _strFileName);

            // The document is built in memory and written to the file only once it is complete,
            // so a failure leaves the previous file as it was; any exception is swallowed, so a
            // failed save is silent.
            try {
                using MemoryStream stream = new();
                using XmlWriter writer = XmlWriter.Create(stream, settings);
                writer.WriteStartElement("Settings");
                // Records the running program's version, which the next LoadSetting compares
                // against 17.
                writer.WriteElementString("Version", string.Format("{0}", App.VerInfo.VersionNum));
                writer.WriteElementString("MainWindow", MainWindow);
                writer.WriteElementString("SettingDlg", SettingDlg);
                writer.WriteElementString("BeforeFolder", BeforeFolder);
                writer.WriteElementString("SearchFolder", SearchFolder);
                writer.WriteElementString("LangCode", string.Format("{0}", LangCode));
                // Booleans are written as True or False.
                writer.WriteElementString("YearDisp", string.Format("{0}", YearDisp));
                writer.WriteElementString("TileDisp", string.Format("{0}", TileDisp));
                writer.WriteElementString("DateFont", _dateFont);
                writer.WriteElementString("TimeFont", _timeFont);
                // A Color formats as #AARRGGBB text, e.g. white becomes #FFFFFFFF, and that text
                // is what GetSettings reads back for DateColor and TimeColor.
                writer.WriteElementString("DateColor", string.Format("{0}", _dateColor));
                writer.WriteElementString("TimeColor", string.Format("{0}", _timeColor));
                // Both lists come after the scalar values and inside the Settings element, the
                // layout GetSettings expects.
                WriteXmlScreen(writer);
                WriteXmlFolder(writer);
                writer.WriteEndElement();
                writer.Flush();
                File.WriteAllBytes(strFilePath, stream.ToArray());
            } catch { }
        }

        /// <summary>
        /// Write screen XML
        /// </summary>
        /// <param name="writer">Xml Writer</param>
        private void WriteXmlScreen(XmlWriter writer) {
            writer.WriteStartElement("ScreenParam");
            foreach(string screen in Screen) {
                writer.WriteElementString("Screen", screen);
            }
            writer.WriteEndElement();
        }
        
        /// <summary>
        /// Write folder XML
        /// </summary>
        /// <param name="writer">Xml Writer</param>
        private void WriteXmlFolder(XmlWriter writer) {
            writer.WriteStartElement("FolderParam");
            foreach(MRUFolder path in MruFolder.List) {
                // Special entries are always written as the marker, never as their folder text.
                if (path.special) {
                    writer.WriteElementString("Folder", _spotlight);
                } else {
                    writer.WriteElementString("Folder", path.folder);
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Load settings
        /// </summary>
        public void LoadSetting() {
            // Set before reading so the search folder is Spotlight when the file or its
            // SearchFolder element is missing.
            SearchFolder = Resources.M_Spotlight;
            string strFilePath = Path.Combine(App.WorkPath, _strFileName);

            try {
                using XmlReader reader = XmlReader.Create(strFilePath);
                while (reader.Read()) {
                    if (reader.NodeType == XmlNodeType.Element) {
                        GetSettings(reader);
                    }
                }
            } catch {
                // A missing or malformed file ends loading here, before the cleanup, the Spotlight
                // insertion and the search-folder sync below; values read before the failure stay
                // set.
                return;
            }

            // remove from version 1.6
            if (Version < 17) {
                // Reached for stored versions below 17, e.g. 16 or a file with no Version, but not
                // 17: every .jpg directly in App.WorkPath is deleted and the saved main window
                // layout is cleared; a file that cannot be deleted is skipped so the rest still
                // go.
                DirectoryInfo dirInfo = new(App.WorkPath);
                foreach (FileInfo fileinfo in dirInfo.EnumerateFiles("*.jpg")) {
                    try {
                        File.Delete(fileinfo.FullName);
                    } catch { }
                }
                MainWindow = string.Empty;
            }
            // When MruFolder.Special reports zero, the localized Spotlight name is added so the
            // list gets the Spotlight entry.
            if (MruFolder.Special == 0) {
                MruFolder.Add(Resources.M_Spotlight);
            }
            // The first entry of the folder list takes precedence over any SearchFolder element
            // read from the file; with an empty list SearchFolder keeps the value read, or
            // Spotlight.
            if (0 < MruFolder.Count) {
                if (MruFolder.List[0].folder != SearchFolder) {
                    SearchFolder = MruFolder.List[0].folder;
                }
            }
        }

        /// <summary>
        /// Gets the xml value
        /// </summary>
        /// <param name="reader">Xml Reader<br/>move next position.</param>
        private void GetSettings(XmlReader reader) {
            // Entered with the reader on the root element and loops until the Settings end tag, so
            // the loop in LoadSetting only sees what follows the root; element names not listed in
            // the switch are passed over.
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Settings") {
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element) {
                    switch (reader.Name) {
                    case "Version":
                        // Each value is read with ReadString, which consumes the element's text,
                        // and passed to Libs.CheckValue together with a value of the target type;
                        // most keys pass the current value, while SearchFolder passes
                        // Resources.M_Spotlight.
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
                        LangCode = Libs.CheckValue(reader.ReadString(), LangCode);
                        break;
                    case "YearDisp":
                        YearDisp = Libs.CheckValue(reader.ReadString(), YearDisp);
                        break;
                    case "TileDisp":
                        TileDisp = Libs.CheckValue(reader.ReadString(), TileDisp);
                        break;
                    case "DateFont":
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
                    // The nested lists are read by their own loops, which return on the matching
                    // end tag so this loop continues with the next sibling; an empty list is
                    // written self-closing and has no end tag, so it is not entered.
                    case "ScreenParam":
                        if (!reader.IsEmptyElement) {
                            ReadXmlScreen(reader);
                        }
                        break;
                    case "FolderParam":
                        if (!reader.IsEmptyElement) {
                            ReadXmlFolder(reader);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the screen value
        /// </summary>
        /// <param name="reader">Xml Reader<br/>move next position.</param>
        private void ReadXmlScreen(XmlReader reader) {
            // Screen elements are appended to the existing Screen list, which is not cleared
            // first; any other element inside ScreenParam is skipped.
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.EndElement) {
                    if (reader.Name == "ScreenParam") {
                        break;
                    }
                }
                if (reader.NodeType == XmlNodeType.Element) {
                    if ("Screen" == reader.Name) {
                        Screen.Add(Libs.CheckValue(reader.ReadString(), string.Empty));
                    }
                }
            }
        }

        /// <summary>
        /// Gets the foldername
        /// </summary>
        /// <param name="reader">Xml Reader<br/>move next position.</param>
        private void ReadXmlFolder(XmlReader reader) {
            // Folders are handed to MruFolder.Add in file order, and the marker is replaced by the
            // current language's Spotlight name before adding.
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.EndElement) {
                    if (reader.Name == "FolderParam") {
                        break;
                    }
                }
                if (reader.NodeType == XmlNodeType.Element) {
                    if ("Folder" == reader.Name) {
                        string folderName = Libs.CheckValue(reader.ReadString(), string.Empty);
                        if (_spotlight == folderName) {
                            folderName = Resources.M_Spotlight;
                        }
                        MruFolder.Add(folderName);
                    }
                }
            }
        }
    }
}
