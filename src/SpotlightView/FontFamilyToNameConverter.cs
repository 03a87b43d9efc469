/*
 * Converts a FontFamily into a display name for binding: the family's name in the converter
 * culture's language, or its Source string when no name exists for that language; converting back
 * is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace SpotlightView
{
    public class FontFamilyToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FontFamily font = value as FontFamily;
            XmlLanguage currentLang = XmlLanguage.GetLanguage(culture.IetfLanguageTag);
            // When no key matches, FirstOrDefault yields a default pair whose Value is null, so
            // the ?? falls back to Source.
            return font.FamilyNames.FirstOrDefault(o => o.Key == currentLang).Value ?? font.Source;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
