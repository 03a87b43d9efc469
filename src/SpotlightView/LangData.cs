/*
 * Holds one language choice: its numeric code, display name and a flag image that is loaded from
 * the given URI when the object is constructed.
 */
using System;
using System.Windows.Media.Imaging;

namespace SpotlightView {
    public class LangData {
        public int LangCode { get; private set; }
        public string FlagName { get; private set; }
        public BitmapImage FlagIcon { get; private set; }

        public LangData(int code, string name, string url) {
            LangCode = code;
            FlagName = name;
            FlagIcon = new BitmapImage(new Uri(url));
        }
    }
}
