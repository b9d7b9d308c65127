/*
 * Builds a text report from the current form's XML nodes and the application store, turns a
 * serialized stroke drawing into an Android bitmap, and writes header and body lines while keeping
 * a running line count. BuildReport reads values through ReadNodeValue, ReadValue and the store,
 * and picks one of three layouts from the field type. For the diagnostic layout it calls
 * DecodeBitmap, which uses ReadHeaderValue to consume an optional header giving the stroke
 * thickness and then draws each path with DrawSegment. WriteHeader resets lineCount and the Append
 * methods add to it, so WriteHeader must run before them for the count to cover every line
 * written.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using nornedex.General;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using App.Configuration;
using Annotation;

namespace App
{
	public partial class FormXmlProcessor : IPageProvider
	{
		/// <summary>
		/// Concatenates decoded templates into one string, section by section: header, identity
		/// block, values block, an optional item table with totals and, for the diagnostic layout
		/// only, a drawing section. Values the store or the XML lack come through as empty strings
		/// rather than stopping the report.
		/// </summary>
		private string BuildReport(string sFieldType)
		{
			// At most one of these flags can be true, because both compare the same string. When
			// neither matches, the third, general layout is used.
			bool bArithField = sFieldType == StringDecoder.DecodeString(180782);
			bool bDiagField = sFieldType == StringDecoder.DecodeString(180813);

			string strHeader = StringDecoder.DecodeString(180832);
			strHeader += StringDecoder.DecodeString(181540);
			strHeader += StringDecoder.DecodeString(181591);
			int nRecordId = -1;
			// The node can be an element, which carries the id in an attribute, or a plain value,
			// which is used as text. A null node leaves the id empty.
			object recordNode = ReadNodeValue(-1, StringDecoder.DecodeString(181853), 0);
			string strRecordId = "";
			if (recordNode is XmlElement) {
				strRecordId = ((XmlElement)recordNode).GetAttribute(StringDecoder.DecodeString(3100));
			}
			else if (recordNode != null) {
				strRecordId = recordNode.ToString();
			}
			// TryParse writes its out value even when it fails, so an empty or non-numeric id
			// gives 0, not the initial -1. That 0 is then used for the store lookup below.
			int.TryParse(strRecordId, out nRecordId);

			string strKind = bArithField ? StringDecoder.DecodeString(181897) : StringDecoder.DecodeString(181866);
			// The arithmetic layout takes its first value from the secondary record and leaves the
			// second and third empty. The other two layouts read all three from the source's
			// settings.
			string strFirstValue = bArithField
				? ConfiguredApplication.theApp.Store.GetRecordValue(Context.SecondaryId, StringDecoder.DecodeString(181961))
				: ConfiguredApplication.theApp.Store.GetSettingValue(Context.SourceId, StringDecoder.DecodeString(181938));
			string strSecondValue = bArithField ? "" : ConfiguredApplication.theApp.Store.GetSettingValue(Context.SourceId, StringDecoder.DecodeString(181972));
			string strThirdValue = bArithField ? "" : ConfiguredApplication.theApp.Store.GetSettingValue(Context.SourceId, StringDecoder.DecodeString(181995));

			string strReport = strHeader;
			strReport += StringDecoder.DecodeString(182018);
			strReport += StringDecoder.DecodeString(3888);

			string strName = bArithField
				? Context.SecondaryName
				: Context.PrimaryName + StringDecoder.DecodeString(114530) + Context.SecondaryName + StringDecoder.DecodeString(66379);
			// Names longer than 75 characters are split across two lines. A 90-character name
			// prints its first 75 characters here and the remaining 15 on the continuation line.
			int nNameLength = strName.Length > 75 ? 75 : strName.Length;
			strReport += string.Format(StringDecoder.DecodeString(182073), strName.Substring(0, nNameLength));
			if (strName.Length > 75) {
				strReport += StringDecoder.DecodeString(3888);
				strReport += string.Format(StringDecoder.DecodeString(182098), strName.Substring(75));
			}
			strReport += StringDecoder.DecodeString(3888);
			strReport += string.Format(StringDecoder.DecodeString(182115), Context.SecondaryDetail);
			strReport += StringDecoder.DecodeString(3888);
			strReport += string.Format(StringDecoder.DecodeString(182130), "");
			strReport += StringDecoder.DecodeString(3888);
			strReport += string.Format(StringDecoder.DecodeString(182185), "", ReadValue(StringDecoder.DecodeString(182212), 0, -1));
			strReport += StringDecoder.DecodeString(3888);

			// This line is written only when the record has a non-empty value for this key.
			string strExtra = ConfiguredApplication.theApp.Store.GetRecordValue(Context.SecondaryId, StringDecoder.DecodeString(182227));
			if (!string.IsNullOrEmpty(strExtra)) {
				strReport += string.Format(StringDecoder.DecodeString(182244), strExtra);
			}
			string strSubKind = bDiagField ? StringDecoder.DecodeString(182268) : StringDecoder.DecodeString(182259);
			strReport += StringDecoder.DecodeString(3888);
			strReport += StringDecoder.DecodeString(3888);
			strReport += string.Format(StringDecoder.DecodeString(182277), strKind, strSubKind);
			strReport += StringDecoder.DecodeString(3888);
			strReport += string.Format(StringDecoder.DecodeString(182342), ReadValue(StringDecoder.DecodeString(181853), 0, -1), strFirstValue);
			strReport += StringDecoder.DecodeString(3888);
			strReport += string.Format(StringDecoder.DecodeString(182409),
				ConfiguredApplication.theApp.Store.GetRecordValue(nRecordId, StringDecoder.DecodeString(74832)), strSecondValue);
			strReport += StringDecoder.DecodeString(3888);
			strReport += string.Format(StringDecoder.DecodeString(182476), ReadValue(StringDecoder.DecodeString(182543), 0, -1), strThirdValue);
			strReport += StringDecoder.DecodeString(182568);
			strReport += StringDecoder.DecodeString(182593);

			// The whole item table and its total are left out when there is no items element. The
			// closing string at 162 is appended either way.
			XmlElement itemsElement = ReadNodeValue(-1, StringDecoder.DecodeString(182704), 0) as XmlElement;
			if (itemsElement != null) {
				int nTotal = 0;
				strReport += StringDecoder.DecodeString(3888);
				strReport += StringDecoder.DecodeString(3888);
				strReport += StringDecoder.DecodeString(3888);
				strReport += StringDecoder.DecodeString(3888);
				// The arithmetic and general headers have four or five columns from the same
				// labels. The diagnostic header drops the first label.
				if (bArithField) {
					strReport += string.Format(StringDecoder.DecodeString(182725), new object[] {
						StringDecoder.DecodeString(182792),
						StringDecoder.DecodeString(182803),
						StringDecoder.DecodeString(70074),
						StringDecoder.DecodeString(182820),
						StringDecoder.DecodeString(182827)
					});
				}
				else if (bDiagField) {
					strReport += string.Format(StringDecoder.DecodeString(182834),
						StringDecoder.DecodeString(182803),
						StringDecoder.DecodeString(70074),
						StringDecoder.DecodeString(182820));
				}
				else {
					strReport += string.Format(StringDecoder.DecodeString(182873), new object[] {
						StringDecoder.DecodeString(182792),
						StringDecoder.DecodeString(182803),
						StringDecoder.DecodeString(70074),
						StringDecoder.DecodeString(182820)
					});
				}
				strReport += StringDecoder.DecodeString(3888);

				// foreach casts every selected node to XmlElement, so a matched node that is not
				// an element throws InvalidCastException.
				foreach (XmlElement itemElement in itemsElement.SelectNodes(StringDecoder.DecodeString(63472))) {
					string strItemId = itemElement.GetAttribute(StringDecoder.DecodeString(136034));
					string strItemName = "";
					string strItemFirst = "";
					string strItemSecond = "";
					string strItemNote = XmlHelper.GetNodeText(itemElement, StringDecoder.DecodeString(137258));
					// Without an id attribute the name and both values stay empty. A non-numeric
					// id makes int.Parse throw, which ends the whole report.
					if (!string.IsNullOrEmpty(strItemId)) {
						int nItemId = int.Parse(strItemId);
						strItemName = ConfiguredApplication.theApp.Store.GetRecordName(nItemId);
						strItemFirst = ConfiguredApplication.theApp.Store.GetRecordValue(nItemId, StringDecoder.DecodeString(182924));
						strItemSecond = ConfiguredApplication.theApp.Store.GetRecordValue(nItemId, StringDecoder.DecodeString(182945));
					}
					// A missing quantity attribute counts as 0, both in the row and in the total.
					int nQuantity = XmlHelper.GetIntAttribute(itemElement, StringDecoder.DecodeString(119669), 0);
					if (bArithField) {
						strReport += string.Format(StringDecoder.DecodeString(182966), new object[] { strItemFirst, strItemSecond, strItemName, nQuantity, strItemNote });
					}
					else if (bDiagField) {
						strReport += string.Format(StringDecoder.DecodeString(183035), StringDecoder.DecodeString(183078) + strItemSecond, strItemName, nQuantity);
					}
					else {
						strReport += string.Format(StringDecoder.DecodeString(183085), new object[] { strItemFirst, strItemSecond, strItemName, nQuantity });
					}
					strReport += StringDecoder.DecodeString(3888);
					nTotal += nQuantity;
				}

				// Only the arithmetic layout adds these three summary lines, which are read as
				// child text of the items element.
				if (bArithField) {
					strReport += StringDecoder.DecodeString(3888);
					strReport += string.Format(StringDecoder.DecodeString(183140), StringDecoder.DecodeString(183165),
						XmlHelper.GetNodeText(itemsElement, StringDecoder.DecodeString(137403)));
					strReport += StringDecoder.DecodeString(3888);
					strReport += string.Format(StringDecoder.DecodeString(183140), StringDecoder.DecodeString(133655),
						XmlHelper.GetNodeText(itemsElement, StringDecoder.DecodeString(63479)));
					strReport += StringDecoder.DecodeString(3888);
					strReport += string.Format(StringDecoder.DecodeString(183140), StringDecoder.DecodeString(133662),
						XmlHelper.GetNodeText(itemsElement, StringDecoder.DecodeString(137424)));
				}
				strReport += StringDecoder.DecodeString(3888);
				strReport += StringDecoder.DecodeString(3888);
				// nTotal is the sum of every row's quantity. With rows of 2, 0 and 5 it prints 7.
				strReport += string.Format(StringDecoder.DecodeString(183184), StringDecoder.DecodeString(183209), nTotal);
			}
			strReport += StringDecoder.DecodeString(182568);

			if (bDiagField) {
				strReport += StringDecoder.DecodeString(183252);
				strReport += string.Format(StringDecoder.DecodeString(183329), ReadValue(StringDecoder.DecodeString(183396), 0, -1));
				string strDrawing = ReadValue(StringDecoder.DecodeString(183423), 0, -1);
				if (!string.IsNullOrEmpty(strDrawing)) {
					// The lead-in text is appended before decoding, so it stays in the report even
					// when no image gets written.
					strReport += string.Format(StringDecoder.DecodeString(183430));
					// Any exception from decoding or saving the drawing is caught, and the report
					// carries on without the image reference.
					try {
						Bitmap drawing = DecodeBitmap(strDrawing, Color.White, Color.Black);
						if (drawing != null) {
							string strImagePath = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, StringDecoder.DecodeString(183463));
							// The previous file at the same fixed path is deleted before saving.
							// The report refers to the file by its relative name, not the full
							// path.
							FileHelper.DeleteFile(strImagePath);
							ViewHelpers.SaveBitmap(drawing, strImagePath);
							strReport += string.Format(StringDecoder.DecodeString(183486), StringDecoder.DecodeString(183463));
						}
					}
					catch (Exception) {
					}
				}
			}
			strReport += StringDecoder.DecodeString(183541);
			return strReport;
		}

		/// <summary>
		/// Returns the value stored in an optional header, or DefaultValue. When a matching header
		/// is present, the reader is left after the header. When there is no header, the reader is
		/// rewound to the start.
		/// </summary>
		private static int ReadHeaderValue(System.IO.BinaryReader binReader){
			bool bAreWeCompatible = false;
			// ReadChars can return fewer characters than asked for near the end of the stream.
			// That case is treated the same as a mismatch.
			char[] chMagicNumber = binReader.ReadChars(Delimiters.GetLength(0));
			if (chMagicNumber.Length != Delimiters.GetLength(0))
			{
				bAreWeCompatible = true;
			}
			else {
				for (int i = 0; i < Delimiters.GetLength(0); ++i)
				{
					if (chMagicNumber[i] != Delimiters[i])
					{
						bAreWeCompatible = true;
						break;
					}
				}
			}
			// Without a recognised header, a seekable stream is rewound so the caller reads the
			// data from offset 0. A stream that cannot seek has already lost those characters, so
			// this throws instead.
			if (bAreWeCompatible)
			{
				if (binReader.BaseStream.CanSeek)
				{
					binReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
					return DefaultValue;
				}
				throw new Exception(StringDecoder.DecodeString(142426));
			}
			// The int after the delimiters must equal 1 for the next int to be read as the value.
			// Any other number gives DefaultValue and leaves the reader just after that int.
			if (binReader.ReadInt32() == 1)
			{
				return binReader.ReadInt32();
			}
			return DefaultValue;
		}

		/// <summary>
		/// Adds 0.5, because decimal(5,0,0,false,1) is 5 scaled by 10^-1, and then casts to int,
		/// which truncates toward zero. For example, 3 × 1.25 = 3.75, plus 0.5 gives 4.25, which
		/// becomes 4. A result outside the int range throws OverflowException.
		/// </summary>
		public static int ScaleToInt( int num, decimal ndec ){
			return (( (int) (num * ndec + ( new decimal( 5, 0, 0, false, 1) ) ) ));
		}

		/// <summary>
		/// Draws one straight stroke on the bitmap, using the pencil's colour and its thickness as
		/// the stroke width. A new Canvas is created and disposed for each segment.
		/// </summary>
		private static void DrawSegment(Bitmap bitmap, LineStyle pencil, float fStartX, float fStartY,
									float fEndX, float fEndY) {
			Paint paint = new Paint();
			paint.Color = pencil.Color;
			paint.TextSize = pencil.Thickness;
			paint.StrokeWidth = pencil.Thickness;
			paint.SetStyle(Paint.Style.Stroke);
			using (Canvas canvas = new Canvas(bitmap)) {
				canvas.DrawLine(fStartX, fStartY, fEndX, fEndY, paint);
			}
		}

		/// <summary>
		/// The data layout is an optional header, then width, height and path count as int32, then
		/// for each path a point count followed by X,Y int32 pairs. Invalid base64 throws
		/// FormatException. Data that ends early throws EndOfStreamException.
		/// </summary>
		public static Android.Graphics.Bitmap DecodeBitmap(string base64Bmp, Android.Graphics.Color backColor, Android.Graphics.Color pencilColor){

			Bitmap returnValue = null;
			using (MemoryStream memStream = new MemoryStream(Convert.FromBase64String(base64Bmp)))
			{
				System.IO.BinaryReader binReader = new System.IO.BinaryReader(memStream);
				int bitPos = ReadHeaderValue(binReader);

				// The pencil is always black with the thickness from the header, whatever colours
				// are passed in.
				using (LineStyle pencil = new LineStyle(Android.Graphics.Color.Black, bitPos)){
					int nWidth = binReader.ReadInt32();
					int nHeight = binReader.ReadInt32();
					// Argb8888 uses four bytes per pixel, so the pixel byte count must fit in an
					// int. For example, 30000 × 20000 × 4 = 2.4e9 is rejected.
					if (nWidth <= 0 || nHeight <= 0 || (long)nWidth * nHeight * 4 > int.MaxValue)
					{
						throw new InvalidDataException();
					}
					returnValue = Bitmap.CreateBitmap(nWidth, nHeight, Android.Graphics.Bitmap.Config.Argb8888);

					int iPathCount = binReader.ReadInt32();
					// Every path needs at least its 4-byte point count, so more paths than the
					// remaining bytes divided by 4 cannot be genuine. For example, 40 bytes left
					// allows at most 10 paths.
					if (iPathCount > (memStream.Length - memStream.Position) / 4)
					{
						throw new InvalidDataException();
					}
					for (int nPath = 0; nPath < iPathCount; ++nPath)
					{
						int nPointCount = binReader.ReadInt32();
						// Each point takes 8 bytes, two int32 values. With 100 bytes left, at most
						// 12 points are accepted.
						if (nPointCount < 0 || nPointCount > (memStream.Length - memStream.Position) / 8)
						{
							throw new InvalidDataException();
						}
						IntPoint[] pTempArray = new IntPoint[nPointCount];
						int nX1 = -1;
						int nY1 = -1;
						for (int i = 0; i < nPointCount; ++i)
						{
							int nx = ScaleToInt(binReader.ReadInt32(), decimal.One);
							int ny = ScaleToInt(binReader.ReadInt32(), decimal.One);
							// Each point after the first joins the previous one, so a path with
							// one point draws nothing and a path with n points draws n−1 segments.
							if (i > 0)
							{
								DrawSegment(returnValue, pencil, nX1, nY1, nx, ny);
							}
							pTempArray[i].X = nx;
							pTempArray[i].Y = ny;
							nX1 = nx;
							nY1 = ny;
						}
					}
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Writes six padded header fields and then three text lines. If both section flags are
		/// set, the diagnostic field texts win, because that block runs last.
		/// </summary>
		private void WriteHeader(bool bPrintMode, string strFirstLine, string strSecondLine, string strText, bool bMakeArithSection, bool bMakeDiagSection)
		{
			string strField1 = bPrintMode ? StringDecoder.DecodeString(183595) : StringDecoder.DecodeString(183570);
			string strField2 = StringDecoder.DecodeString(183624);
			string strField3 = StringDecoder.DecodeString(183651);
			string strField4 = StringDecoder.DecodeString(183668);
			string strField5 = StringDecoder.DecodeString(183683);
			string strField6 = StringDecoder.DecodeString(183700);
			if (bMakeArithSection) {
				strField1 = StringDecoder.DecodeString(183723);
				strField2 = StringDecoder.DecodeString(183742);
				strField3 = StringDecoder.DecodeString(183809);
				strField4 = StringDecoder.DecodeString(183828);
				strField5 = StringDecoder.DecodeString(183865);
				strField6 = StringDecoder.DecodeString(183906);
			}
			if (bMakeDiagSection) {
				strField1 = StringDecoder.DecodeString(183927);
				strField2 = StringDecoder.DecodeString(183964);
				strField3 = StringDecoder.DecodeString(184007);
				strField4 = StringDecoder.DecodeString(184046);
				strField5 = StringDecoder.DecodeString(184079);
				strField6 = StringDecoder.DecodeString(184096);
			}
			WritePaddedField(cacheLimit, strField1);
			WritePaddedField(cacheLimit, strField2);
			WritePaddedField(cacheLimit, strField3);
			WritePaddedField(cacheLimit, strField4);
			WritePaddedField(cacheLimit, strField5);
			// Only the sixth field gets an extra decoded prefix.
			WritePaddedField(cacheLimit, StringDecoder.DecodeString(184119) + strField6);
			WriteLine(strFirstLine);
			WriteLine(strSecondLine);
			WriteLine(strText.Replace(StringDecoder.DecodeString(75096), StringDecoder.DecodeString(184144)));
			// This sets the count rather than adding to it. Text containing two '\r' characters
			// splits into 3 parts, which gives 11.
			lineCount = 8 + strText.Split('\r').Length;
		}

		/// <summary>
		/// Null or empty messages are skipped without writing anything or changing lineCount.
		/// Otherwise the line is written with a prefix and counted as one.
		/// </summary>
		private void AppendLine(string strMessage) {
			if (strMessage != null) {
				if (!(strMessage == "")) {
					WriteLine(StringDecoder.DecodeString(184155) + strMessage);
					lineCount++;
				}
			}
		}

		/// <summary>
		/// Follows the same skip rule as AppendLine but uses a different decoded prefix.
		/// </summary>
		private void AppendLabeledLine(string strLabeled) {
			if (strLabeled != null) {
				if (strLabeled != "") {
					WriteLine(StringDecoder.DecodeString(184176) + strLabeled);
					lineCount++;
				}
			}
		}

		private void AppendMultiline(string strText) {
			if (strText != null) {
				if (strText != "") {
					WriteLine(strText.Replace(StringDecoder.DecodeString(75096), StringDecoder.DecodeString(184144)));
					// The count grows by the number of '\r'-separated parts. Text without '\r'
					// adds 1, and text ending in '\r' also counts the empty part after it.
					lineCount += strText.Split('\r').Length;
				}
			}
		}
	}
}
