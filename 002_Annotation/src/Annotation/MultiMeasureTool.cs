/*
 * Measures distances from one anchor point to many corners: the first tap in tap mode stores the
 * anchor in Pattern, and each later tap appends a corner and may show its distance. Distance
 * results arrive as XML documents through SaveToDocument, and the document at index i labels the
 * line to points[i]. DrawPins draws one line per corner. WriteXml and ReadXml store corners as
 * mark_startpoint elements with optional od_msg children. HandleNudge toggles the mode, resets the
 * tool or undoes a step.
 */
using Android.Graphics;
using nornedex.Android.UI;
using System;
using System.Collections.ObjectModel;
using System.Xml;

namespace Annotation
{
	public class MultiMeasureTool : PinEditorBase, IMapTool
	{
		/// <summary>
		/// Set by a corner tap or by reading at least one mark_startpoint. Cleared by reset, or
		/// when undo removes the last corner.
		/// </summary>
		protected bool hasPoints = false;
		protected Collection<FloatPoint> points = new Collection<FloatPoint>();

		/// <summary>
		/// Paired with points by index only. If there are fewer entries than corners, the later
		/// corners draw no label and write no od_msg.
		/// </summary>
		private Collection<XmlDocument> pageDocuments = new Collection<XmlDocument>();
		private string displayName = AUIMDResources.Distance_PolygonPoints;

		public MultiMeasureTool()
		{}

		#region IMapTool Members

		public Guid GetToolId()
		{
			return new Guid("0b0d37d6-b3b2-4463-b023-f726e0baf818");
		}

		private bool IsDistanceEnabled()
		{
			return ReadBool("DwLoc座標", "座標");
		}

		/// <summary>
		/// 0 toggles scribble mode, 1 returns true and does nothing else, 2 resets, and 3 undoes
		/// one step. Any other value does nothing, and every case except 1 returns false.
		/// </summary>
		public bool HandleNudge(int command)
		{
			if (command == 0)
			{
				SetScribbleMode(!IsRunning);
			}
			else if (command == 1)
			{
				return true;
			}
			else if (command == 2)
			{
				// Re-initialises as inactive with the same settings, then drops the anchor, the
				// corners and the documents.
				AttachToView(HostView, false, SettingsElement);
				HasPattern = false;
				hasPoints = false;
				points = new Collection<FloatPoint>();
				pageDocuments = new Collection<XmlDocument>();
				HostView.SuperInvalidate();
			}
			else if (command == 3)
			{
				if (points != null && points.Count > 0)
				{
					// Undo removes the newest corner first. Only after the list is empty does a
					// further undo clear the anchor.
					points.RemoveAt(points.Count - 1);
					if (points.Count == 0)
					{
						hasPoints = false;
					}
					HostView.SuperInvalidate();
				}
				else
				{
					HasPattern = false;
					HostView.SuperInvalidate();
				}
			}
			return false;
		}

		public string GetOverlayElementName()
		{
			return "mark_corner";
		}

		public void AttachToView(TouchableImageView view, bool isActive, XmlElement settings)
		{
			Initialize(view, isActive, 2131099822, displayName, settings, "setPolyDistance");
		}

		public void DrawPins(Android.Graphics.Canvas canvas, Android.Graphics.Matrix matrix)
		{
			if (HasPattern)
			{
				if (hasPoints)
				{
					Android.Graphics.Paint paint = CreateStrokePaint();
					int i = 0;
					foreach (FloatPoint current in points)
					{
						RectF rectF = new RectF(Math.Min(Pattern.X, current.X), Math.Min(Pattern.Y, current.Y), Math.Max(Pattern.X, current.X), Math.Max(Pattern.Y, current.Y));
						RectF rectF2 = new RectF();
						bool flag = matrix.MapRect(rectF2, rectF);
						float[] array = new float[2];
						// Anchor and corner are mapped through the view matrix into canvas
						// coordinates, so the line follows the current transform.
						matrix.MapPoints(array, new float[]
						{
							Pattern.X,
							Pattern.Y
						});
						float[] array2 = new float[2];
						matrix.MapPoints(array2, new float[]
						{
							current.X,
							current.Y
						});
						canvas.DrawLine(array[0], array[1], array2[0], array2[1], paint);
						if (pageDocuments != null)
						{
							if (i < pageDocuments.Count)
							{
								// Only a document whose root element is od_msg gives a label. For
								// example, InnerText "12.5" draws "12.5 m".
								XmlNode xmlNode = pageDocuments[i].SelectSingleNode("od_msg");
								if (xmlNode != null)
								{
									if (!string.IsNullOrEmpty(xmlNode.InnerText))
									{
										DrawLabelBox(canvas, new IntPoint((int)array[0], (int)array[1]), new IntPoint((int)array2[0], (int)array2[1]), xmlNode.InnerText + " m", paint);
									}
								}
							}
						}
						i++;
					}
				}
			}
		}

		public bool HasPendingMeasure()
		{
			if (HasPattern)
			{
				if (hasPoints)
				{
					// Pending means anchor and corners exist and either at least one distance
					// document has arrived or distance display is off.
					if (pageDocuments.Count > 0 || !IsDistanceEnabled())
					{
						return true;
					}
				}
			}
			return false;
		}

		public string GetCategory()
		{
			return "MapDistanceClickBox";
		}

		public bool ApplyPinAction(int command)
		{
			return SelectButton(command);
		}

		public void WriteXml(XmlElement parent, int pageNumber)
		{
			// Each call writes one pin element holding every corner. An od_msg child is added only
			// when distance is enabled, a document exists at that index, and it has a message or
			// od_msg node.
			XmlElement xmlElement = AppendPinElement(parent, GetOverlayElementName(), pageNumber);
			int i = 0;
			foreach (FloatPoint current in points)
			{
				XmlElement xmlElement2 = ShapeXml.AppendPointElement(xmlElement, "mark_startpoint", current, pageNumber);
				if (IsDistanceEnabled())
				{
					XmlElement xmlElement3 = xmlElement2.OwnerDocument.CreateElement("od_msg");
					if (i < pageDocuments.Count)
					{
						// A "message" node is looked up first; the od_msg fallback matches
						// documents reloaded by ReadXml, whose root is od_msg.
						XmlNode messageNode = pageDocuments[i].SelectSingleNode("message") ?? pageDocuments[i].SelectSingleNode("od_msg");
						if (messageNode != null)
						{
							xmlElement3.InnerXml = messageNode.InnerXml;
							XmlNode xmlNode = xmlElement2.AppendChild(xmlElement3);
						}
					}
				}
				i++;
			}
		}

		public void ReadXml(XmlElement element)
		{
			LoadSettings(element);
			points = new Collection<FloatPoint>();
			pageDocuments = new Collection<XmlDocument>();
			// A document is appended only for corners that carry od_msg, so index pairing holds
			// only while every corner has one.
			foreach (XmlElement xmlElement in element.SelectNodes("mark_startpoint"))
			{
				points.Add(ShapeXml.ReadPoint(xmlElement, 1));
				hasPoints = true;
				XmlElement xmlElement2 = xmlElement.SelectSingleNode("od_msg") as XmlElement;
				if (xmlElement2 != null)
				{
					XmlDocument xmlDocument = new XmlDocument();
					// The od_msg element is reloaded as its own document so it becomes the root
					// that DrawPins and WriteXml look up.
					xmlDocument.LoadXml(xmlElement2.OuterXml);
					pageDocuments.Add(xmlDocument);
				}
			}
		}

		public bool HandleTouch(Android.Views.MotionEvent motionEvent, FloatPoint point)
		{
			// Only finger-up events count. Outside tap mode a hint is shown; in tap mode the first
			// tap sets the anchor, and every later tap adds a corner and returns true.
			if (motionEvent.Action == Android.Views.MotionEventActions.Up)
			{
				if (!InTapMode)
				{
					ShowHint(displayName);
				}
				else if (!HasPattern)
				{
					Android.Widget.Toast.MakeText(HostView.Context, AUIMDResources.AddCornerPoint, Android.Widget.ToastLength.Short).Show();
					HasPattern = true;
					Pattern = HostView.GetAbsolutePointF(point);
				}
				else
				{
					hasPoints = true;
					FloatPoint newPoint = HostView.GetAbsolutePointF(point);
					points.Add(newPoint);
					if (IsDistanceEnabled())
					{
						// Shows the anchor-to-corner distance using the view's metres-per-pixel
						// scale, only while the distance setting is on.
						ShapeXml.ShowDistance(Pattern, newPoint, HostView.MetresPerPixel, HostView);
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// SaveToDocument appends, so each document must arrive in the same order as its corner.
		/// </summary>
		public void SaveToDocument(XmlDocument document)
		{
			pageDocuments.Add(document);
		}

		#endregion
	}
}
