/*
 * Writes a log through an ASCII StreamWriter to a file named from the base path plus a
 * string-table suffix, and recreates that file on each construction. Every line passes through
 * WriteLine2, which escapes carriage returns and non-ASCII characters. The structural helpers
 * (frames, tables, dividers, blocks) only emit string-table markers through it. Close2 writes a
 * closing marker, then flushes and closes the writer, after which further writes fail.
 */
using System;
using System.IO;
using System.Text;
using Android.App;
using System.Security.Cryptography;

namespace App.Files
{
	public class TextLog : IDisposable
	{
		private FileStream fileStream;
		private StreamWriter writer;
		private StreamReader reader;
		private FileList fileList;
		private string basePath;

		/// <summary>
		/// The header follows the open here; the two-argument constructor skips it and opens a
		/// reader on readerPath instead.
		/// </summary>
		public TextLog(string path)
		{
			Open(path);
			WriteHeader();
		}

		public TextLog(string path,string readerPath)
		{
			Open(path);
			reader = new StreamReader(readerPath);
		}

		public FileList Lines
		{
			get { return fileList; }
		}

		public StreamReader Reader
		{
			get { return reader;}
		}

		string LogFilePath
		{
			get { return basePath + StringTable.GetString(2018); }
		}

		private void Open(string path)
		{
			basePath = path;
			// FileMode.Create truncates an existing log, so each instance starts from an empty
			// file.
			fileStream = new FileStream(LogFilePath, FileMode.Create, FileAccess.Write);
			writer = new StreamWriter(fileStream, Encoding.ASCII);

			fileList = new FileList(LogFilePath);
		}

		public string AddEntry()
		{
			// The number is fileList.Count read before the Add, placed between two table strings
			// after basePath.
			var entry = basePath + StringTable.GetString(2027) + fileList.Count.ToString() + StringTable.GetString(2048);

			fileList.Add(entry);

			return entry;
		}

		public void Close2()
		{
			WriteLine2(StringTable.GetString(2057));
			writer.Flush();
			writer.Close();
		}

		public Stream BaseStream
		{
			get { return fileStream; }
		}

		private void WriteHeader()
		{
			WriteLine2(StringTable.GetString(2060));
		}

		public void WriteLine2(string text)
		{
			string strCode = "";
			// Codes below 128 are copied, with code 13 preceded by an extra table string; any code
			// from 128 up becomes its decimal value between two table strings, so 233 is written
			// as a prefix, then "233", then a suffix.
			for (int i = 0; i < text.Length; i++)
			{
				Char letter = text[i];
				int code = letter;
				if (code < 128)
				{
					if (code == 13) strCode += StringTable.GetString(2073); strCode += letter.ToString();
				}
				else
				{
					strCode = strCode + StringTable.GetString(2082) + code.ToString() + StringTable.GetString(2087);
				}
			}
			writer.WriteLine(strCode);
		}

		public void WriteLineWithGap(string text)
		{
			WriteLine2(text);
			WriteLine2(StringTable.GetString(2073));
		}

		public void WriteHeaded(string text)
		{
			WriteLine2(StringTable.GetString(2090));
			WriteLine2(text);
		}

		public void WriteFramed(string text)
		{
			WriteLine2(StringTable.GetString(2097));
			WriteLine2(text);
			WriteLine2(StringTable.GetString(2102));
		}

		public void WriteDivider()
		{
			WriteLine2(StringTable.GetString(2109));
		}

		/// <summary>
		/// cells must hold at least count entries; each cell is framed with a suffix, whereas the
		/// three-argument overload writes cells unframed and omits the leading divider.
		/// </summary>
		public void WriteTable(string[] cells,int count)
		{
			WriteDivider();
			WriteTableStyle();
			WriteColumnWidths(count);
			for (int i = 0; i < count; i++)
			{
				WriteFramed(cells[i] + StringTable.GetString(2120));
			}
			WriteLine2(StringTable.GetString(2133));
		}

		private void WriteColumnWidths(int count)
		{
			// Column i gets the cumulative width 4000 × (i + 1): three columns give 4000, 8000 and
			// 12000.
			for (int i = 0; i < count; i++)
			{
				WriteLine2(StringTable.GetString(2142) + (4000 * (i + 1)).ToString());
			}
		}

		public void WriteRule()
		{
			WriteDivider();
		}

		public void WriteTable(string[] cells,int count,int span)
		{
			WriteTableStyle();
			WriteColumnWidths(count);
			for (int i = 0; i < count; i++)
			{
				WriteLine2(cells[i] + StringTable.GetString(2120));
			}
			WriteLine2(StringTable.GetString(2133));
		}

		private void WriteTableStyle()
		{
			WriteLine2(StringTable.GetString(2155));
			WriteLine2(StringTable.GetString(2190));
		}

		public void WriteStartBlock()
		{
			WriteLine2(StringTable.GetString(2203));
		}

		public void WriteEndBlock()
		{
			WriteLine2(StringTable.GetString(2214));
		}

		public void WriteSeparator()
		{
			WriteLine2(StringTable.GetString(2225));
		}

		public void WriteBlankLines()
		{
			WriteLine2(StringTable.GetString(2073));
			WriteLine2(StringTable.GetString(2073));
		}

		public void Dispose()
		{
		}
	}
}
