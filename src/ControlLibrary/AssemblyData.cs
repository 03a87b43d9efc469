/*
 * Returns the folder for an assembly's data files: storeFolder when one is given, otherwise a
 * folder named after the assembly under the roaming application data folder, creating it first.
 */
using System.IO;
using System.Reflection;

namespace ControlLibrary
{
	/// <summary>
	/// アセンブリのデータフォルダー。
	/// </summary>
	public static class AssemblyData
	{
		/// <summary>
		/// storeFolder があればそこ、無ければ AppData\Roaming\アセンブリ名。無ければ作る。
		/// </summary>
		public static string GetFilePath(Assembly asm, string storeFolder)
		{
			string path = string.IsNullOrEmpty( storeFolder )
				? Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData ), asm.GetName().Name )
				: storeFolder;
			// CreateDirectory does nothing when the folder already exists, so every call can go
			// through it.
			Directory.CreateDirectory( path );
			return path;
		}
	}
}
