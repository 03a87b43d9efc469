/*
 * Loads an image file into a WPF ImageSource, picking a decoder by extension, and records its
 * size, path and a "WxH" title. A static method does the reverse, encoding an ImageSource to a
 * file chosen by extension. The constructor swallows every failure, so a failed load leaves Screen
 * and Original null, Width and Height zero and Title empty. Tip builds hover text in one of two
 * layouts chosen by the shared static Spotlight flag.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Text;

namespace ControlLibrary
{
	public class ImageInfo
	{
		#region 属性
		public ImageSource Screen	{get;private set;}
		public string	Tip	{get	{
			try{
				FileInfo info = new( Original );

				string dpath = Path.GetDirectoryName( Original );
				string fname = Path.GetFileName( Original );
				// With Spotlight set the text is "size:WxH" followed by the formatted byte size;
				// otherwise it is the directory, file name and size on three lines.
				return Spotlight ? string.Format( "size:{0}x{1}\n{2}.", Width, Height, ToFileSizeApi( info.Length ) )
								: dpath + "\n" + fname + "\n" + ToFileSizeApi( info.Length ) + ".";
			}	catch	{	}
			// Reached when reading the file fails, including after a failed load, where
			// FileInfo(null) throws and the result is "size:0x0".
			return string.Format( "size:{0}x{1}", Width, Height );
		}	}
		public string	Title	{get;private set;}	= string.Empty;
		public string	Original {get;private set;}
		public int		Width	{get;private set;}
		public int		Height	{get;private set;}
		public static bool	Spotlight {	get;set;	}	= false;
		#endregion

		[DllImport("Shlwapi.dll", CharSet=CharSet.Auto)]
		public static extern int StrFormatByteSize(long fileSize, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder buffer, int bufferSize);
		/// <summary>
		/// サイズをWindows API を使用して、日本語単位にしてる
		/// プレフィクスはKB,MB,GB、単位はB
		/// </summary>
		public static string ToFileSizeApi(long file_size)
		{
			// The capacity and the length passed to the API are both 20 characters; the API writes
			// the formatted size into this buffer.
			StringBuilder retApi = new(20);
			StrFormatByteSize(file_size, retApi, 20);
			// Only the Japanese unit word in the API output is replaced with "Byte"; other units
			// pass through unchanged.
			return retApi.ToString().Replace("バイト", "Byte");
		}

		public ImageInfo( string file )
		{
			try{
				Decode( file );
				// The ImageSource size is in WPF device-independent units, truncated to int.
				Width = (int)Screen.Width;
				Height = (int)Screen.Height;
				// Set only after Decode succeeded, so Original stays null for an unreadable file.
				Original = file;
				Title = string.Format("{0}x{1}", Width, Height);
			}	catch	{	}
		}
		/// <summary>
		/// A single reader shared by every instance for the .pbm, .pgm and .ppm cases.
		/// </summary>
		static PNMReader pnm = new PNMReader();	//	Singleton instance;
		#region 内部メソッド
		private void Decode(string file)
		{
			// Lowercased so that ".PPM" or ".Wmf" match the cases below.
			string extension = Path.GetExtension(file).ToLower();
			switch(extension)	{
				case ".pbm": case ".pgm": case ".ppm":
					Screen = pnm.Convert( file );
					break;
				case ".wmf": case ".emf": 
					Screen = Meta.Convert( file );
					break;
				default:
					BitmapImage img = new();
					img.BeginInit();
					// OnLoad reads the whole file during EndInit, so no stream stays open once the
					// constructor returns.
					img.CacheOption = BitmapCacheOption.OnLoad;
					img.CreateOptions = BitmapCreateOptions.None;
					img.UriSource = Libs.MediaUri( file );
					img.EndInit();
					// Freezing makes the bitmap read-only and usable from other threads.
					img.Freeze();
					Screen = img;
					break;
			}
		}
		#endregion

		#region ファイル操作
		/// <summary>
		/// Returns false for an extension not listed below or for any exception during encoding or
		/// writing.
		/// </summary>
		static public bool	SaveToFile(ImageSource image, string file)
		{
			try	{
				BitmapEncoder encoder;
				var extension = Path.GetExtension( file ).ToLower();
				switch( extension )	{
					case ".bmp":	encoder = new BmpBitmapEncoder();	break;
					case ".png":	encoder = new PngBitmapEncoder();	break;
					case ".gif":	encoder = new GifBitmapEncoder();	break;
					case ".wdp":	encoder = new WmpBitmapEncoder();	break;
					case ".jpg": case ".jpeg":
									encoder = new JpegBitmapEncoder();	break;
					case ".tif": case ".tiff":
									encoder = new TiffBitmapEncoder();	break;
					default:	return false;
				}
				// The frame is added before the file is opened, so an image that is not a
				// BitmapSource leaves an existing file untouched.
				encoder.Frames.Add( BitmapFrame.Create( (BitmapSource)image ) );
				// FileMode.Create truncates an existing file, so a failure inside Save can leave
				// it partly written.
				using( var fileStream = new FileStream( file, FileMode.Create ) )	{
					encoder.Save( fileStream );
				}
				return true;
			}	catch( Exception)	{	}
			return false;
		}
		#endregion
	}
}
