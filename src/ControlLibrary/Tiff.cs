/*
 * Opens a TIFF read-only, letting other readers share it, and returns only its first frame in the
 * stored pixel format.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace ControlLibrary
{
	class Tiff
	{
		/// <summary>Tiffを読み込む。</summary>
		/// <param name="file">TIFFファイルのパス</param>
		public static System.Windows.Media.ImageSource Convert(string file)
		{
			FileStream stream = new( file, FileMode.Open, FileAccess.Read, FileShare.Read );
			var decoder = new TiffBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			return decoder.Frames[0];
		}
	}
}
