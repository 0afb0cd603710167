// Stand-in for the Unity engine's UnityEngine.Application and SystemLanguage: opened addresses are printed,
// the language comes from this machine's culture, screenshots are blank PNG files of the screen's size.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// This stub has seven languages, so any other culture comes out as Unknown; Unity's enum has
	/// many more entries, and its values are numbered differently.
	/// </summary>
	public enum SystemLanguage
	{
		Dutch,
		English,
		French,
		German,
		Italian,
		Portuguese,
		Spanish,
		Unknown
	}

	public static class Application
	{
		private static string _persistentDataPath;

		/// <summary>
		/// Always false in this stub, whereas Unity gives true when the game runs inside its
		/// editor.
		/// </summary>
		public static bool isEditor
		{
			get { return false; }
		}

		/// <summary>The save folder: the one given to EngineHost.Reset, else the working folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				if(_persistentDataPath == null)
				{
					_persistentDataPath = Directory.GetCurrentDirectory();
				}
				return _persistentDataPath;
			}
			internal set { _persistentDataPath = value; }
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				switch(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "nl": return SystemLanguage.Dutch;
					case "en": return SystemLanguage.English;
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "it": return SystemLanguage.Italian;
					case "pt": return SystemLanguage.Portuguese;
					case "es": return SystemLanguage.Spanish;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		/// <summary>
		/// This stub only prints the address, whereas Unity hands it to the system, which opens it.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}

		/// <summary>Writes a blank (black) PNG of Screen.width x Screen.height to persistentDataPath/filename.</summary>
		public static void CaptureScreenshot(string filename)
		{
			int width = Math.Max(1, Screen.width);
			int height = Math.Max(1, Screen.height);
			string path = Path.Combine(persistentDataPath, filename);
			string folder = Path.GetDirectoryName(path);
			if(!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}
			File.WriteAllBytes(path, CreateBlankPng(width, height));
			Console.WriteLine("Screenshot: " + path + " (" + width + "x" + height + ")");
		}

		private static byte[] CreateBlankPng(int width, int height)
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);

			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)width);
			WriteBigEndian(header, 4, (uint)height);
			header[8] = 8;	// bits per channel
			header[9] = 2;	// RGB
			WriteChunk(png, "IHDR", header);

			// Each row: filter type 0, then width RGB pixels, all zero.
			MemoryStream compressed = new MemoryStream();
			using(ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * 3];
				for(int y = 0; y < height; y++)
				{
					zlib.Write(row, 0, row.Length);
				}
			}
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] typeBytes = Encoding.ASCII.GetBytes(type);
			byte[] buffer = new byte[4];
			WriteBigEndian(buffer, 0, (uint)data.Length);
			stream.Write(buffer, 0, 4);
			stream.Write(typeBytes, 0, 4);
			stream.Write(data, 0, data.Length);
			uint crc = UpdateCrc(0xFFFFFFFFu, typeBytes);
			crc = UpdateCrc(crc, data) ^ 0xFFFFFFFFu;
			WriteBigEndian(buffer, 0, crc);
			stream.Write(buffer, 0, 4);
		}

		private static uint UpdateCrc(uint crc, byte[] data)
		{
			foreach(byte b in data)
			{
				crc ^= b;
				for(int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
				}
			}
			return crc;
		}

		private static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}
	}
}
