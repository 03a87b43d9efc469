using System;
using System.Windows.Media.Imaging;

namespace SpotlightView
{
    /// <summary>
    /// Pairs a language code with a flag name and its icon.
    /// </summary>
    public class LangData
    {
        public int LangCode { get; private set; }
        public string FlagName { get; private set; }
        public BitmapImage FlagIcon { get; private set; }
        public LangData(int code, string name, string url)
        {
            LangCode = code;
            FlagName = name;
            // The URL must be absolute, because the Uri constructor used here rejects relative
            // paths.
            FlagIcon = new BitmapImage(new Uri(url));
        }
    }
}
