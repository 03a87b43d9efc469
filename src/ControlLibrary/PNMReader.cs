/*
 * Convert reads the whole file and parses the header through Token, which skips whitespace and
 * comments by way of Skip. It then fills a buffer with one byte per channel, Gray8 or Rgb24,
 * scaling each sample through Scale. Plain types read a token per sample, or a single digit per
 * pixel for P1 through Bit, while binary types index the raw bytes directly. Bad numbers, a wrong
 * magic and truncated plain data raise exceptions.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ControlLibrary
{
	/// <summary>
	/// PBM/PGM/PPM (P1-P6) を読む。ヘッダーの # コメントを飛ばし、maxval は 255 に合わせる。
	/// 読めないファイルは例外。
	/// </summary>
	public class PNMReader
	{
		public ImageSource Convert(string file)
		{
			byte[] data = File.ReadAllBytes( file );
			int pos = 0;
			string magic = Token( data, ref pos );
			if( magic.Length != 2 || magic[0] != 'P' || magic[1] < '1' || '6' < magic[1] )	{
				throw new InvalidDataException( "not PNM" );
			}
			int type = magic[1] - '0';
			// P1 and P4 are bitmaps, with no maxval in the header, so it is fixed at 1.
			bool bits = ( 1 == type || 4 == type );
			int channels = ( 3 == type || 6 == type ) ? 3 : 1;
			int width = int.Parse( Token( data, ref pos ) );
			int height = int.Parse( Token( data, ref pos ) );
			int maxval = bits ? 1 : int.Parse( Token( data, ref pos ) );
			int stride = width * channels;
			var pixels = new byte[stride * height];
			if( type <= 3 )	{
				// プレーン: 空白区切りの数値 (P1 は空白なしの 0/1 も可)
				for( int i = 0; i < pixels.Length; i++ )	{
					int v = bits ? Bit( data, ref pos ) : int.Parse( Token( data, ref pos ) );
					pixels[i] = Scale( v, maxval, bits );
				}
			}	else	{
				// バイナリ: ヘッダーの後の空白 1 文字から
				pos++;
				if( bits )	{
					// Each bitmap row is padded to whole bytes: a width of 10 takes 2 bytes, and
					// pixel x = 0 is bit 7 of the first byte.
					int row = ( width + 7 ) / 8;
					for( int y = 0; y < height; y++ )	{
						for( int x = 0; x < width; x++ )	{
							int v = ( data[pos + y * row + x / 8] >> ( 7 - x % 8 ) ) & 1;
							pixels[y * stride + x] = Scale( v, 1, true );
						}
					}
				}	else	{
					// A maxval above 255 means two bytes per sample, high byte first.
					int size = ( 255 < maxval ) ? 2 : 1;
					for( int i = 0; i < pixels.Length; i++ )	{
						int v = ( 2 == size ) ? ( data[pos + i * 2] << 8 ) | data[pos + i * 2 + 1] : data[pos + i];
						pixels[i] = Scale( v, maxval, false );
					}
				}
			}
			var bmp = BitmapSource.Create( width, height, 96, 96,
				( 3 == channels ) ? PixelFormats.Rgb24 : PixelFormats.Gray8, null, pixels, stride );
			bmp.Freeze();
			return bmp;
		}

		/// <summary>PBM の 1 は黒。</summary>
		static byte Scale(int v, int maxval, bool bits)
		{
			// A bit of 0 becomes white (255) and 1 becomes black (0).
			if( bits )	return (byte)( 0 == v ? 255 : 0 );
			// Samples above maxval are clamped before scaling. For example, maxval 1023 and v =
			// 512 give 512 * 255 / 1023 = 127.
			return (byte)( Math.Min( v, maxval ) * 255 / maxval );
		}
		static void Skip(byte[] data, ref int pos)
		{
			while( pos < data.Length )	{
				// A comment runs to the end of its line; the line break itself is then consumed as
				// whitespace on the next pass.
				if( '#' == data[pos] )	{
					while( pos < data.Length && '\n' != data[pos] && '\r' != data[pos] )	pos++;
				}	else if( char.IsWhiteSpace( (char)data[pos] ) )	{
					pos++;
				}	else	{
					break;
				}
			}
		}
		static string Token(byte[] data, ref int pos)
		{
			Skip( data, ref pos );
			int start = pos;
			while( pos < data.Length && ! char.IsWhiteSpace( (char)data[pos] ) && '#' != data[pos] )	pos++;
			// A token ends at whitespace or '#', so "255#x" yields "255". Reaching the end of the
			// data with no characters throws.
			if( start == pos )	throw new EndOfStreamException();
			return System.Text.Encoding.ASCII.GetString( data, start, pos - start );
		}
		static int Bit(byte[] data, ref int pos)
		{
			Skip( data, ref pos );
			if( data.Length <= pos )	throw new EndOfStreamException();
			// P1 digits need no separators, so "0110" yields four pixels. Whatever the character,
			// the result is its code minus '0'.
			return data[pos++] - '0';
		}
	}
}
