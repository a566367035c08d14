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

		/// <summary>A blank placeholder: a plain square of a pale colour that differs by id.</summary>
		public Bitmap LoadLibraryBitmap(int id)
		{
			Bitmap bitmap = new Bitmap(ImageSize, ImageSize);
			using (Graphics graphics = Graphics.FromImage(bitmap))
				graphics.Clear(Color.FromArgb(160 + id * 37 % 96, 160 + id * 59 % 96, 160 + id * 83 % 96));
			return bitmap;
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
