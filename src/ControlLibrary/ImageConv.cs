using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ControlLibrary
{
	/// <summary>
	/// System.Drawing の画像を WPF の ImageSource にする。
	/// </summary>
	public static class ImageConv
	{
		/// <summary>
		/// PNG を経由するので透過も残る。Freeze 済み。
		/// </summary>
		public static ImageSource ToImageSource(System.Drawing.Bitmap bmp)
		{
			using var stream = new MemoryStream();
			bmp.Save( stream, System.Drawing.Imaging.ImageFormat.Png );
			stream.Position = 0;
			var img = new BitmapImage();
			img.BeginInit();
			img.CacheOption = BitmapCacheOption.OnLoad;
			img.StreamSource = stream;
			img.EndInit();
			img.Freeze();
			return img;
		}
	}
}
