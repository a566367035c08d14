using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace VippieCommon
{
	/// <summary>
	/// The parts' strings and images by resource id. The strings come from the plain string
	/// table strings.txt (one "id TAB text" a line) shipped inside this assembly; the images are
	/// blank placeholders.
	/// </summary>
	public class DataLibEx
	{
		public static readonly DataLibEx Inst = new DataLibEx();

		private const int ImageSize = 16;

		private readonly Dictionary<int, string> strings = new Dictionary<int, string>();

		private DataLibEx()
		{
			using (Stream stream = typeof(DataLibEx).Assembly.GetManifestResourceStream("VippieCommon.strings.txt"))
			using (StreamReader reader = new StreamReader(stream))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int tab = line.IndexOf('\t');
					if (tab > 0)
						strings[int.Parse(line.Substring(0, tab))] = line.Substring(tab + 1);
				}
			}
		}

		/// <summary>The string with this id; an id the table lacks gives an empty string.</summary>
		public string LoadLibraryString(int id)
		{
			string text;
			return strings.TryGetValue(id, out text) ? text : string.Empty;
		}

		public Bitmap LoadLibraryBitmap(int id)
		{
			return new Bitmap(ImageSize, ImageSize);
		}

		public Image LoadPNGorBitmap(int id)
		{
			return LoadLibraryBitmap(id);
		}

		public Image LoadPNGorBitmap16(int id)
		{
			return LoadLibraryBitmap(id);
		}
	}
}
