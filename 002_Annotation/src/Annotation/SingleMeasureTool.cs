/*
 * Measures a single radius: in tap mode the first tap stores the centre in Pattern, and the second
 * stores the end point and may show the distance. DrawPins draws the centre-to-end line, labelled
 * from the radius_msg root of the one document held. SaveToDocument replaces that document each
 * time it is called. Once an end point exists, further taps are ignored until undo clears it or
 * reset clears everything.
 */
using Android.Graphics;
using nornedex.Android.UI;
using System;
using System.Xml;

namespace Annotation
{
	public class SingleMeasureTool : PinEditorBase, IMapTool
	{
		private FloatPoint endPoint;
		private bool hasEndPoint;
		/// <summary>
		/// Only one document is held. Reset (command 2) sets it to null; undo (command 3) leaves it
		/// in place.
		/// </summary>
		private XmlDocument pageDocument;
		private string displayName = AUIMDResources.Distance_Circle;

		public SingleMeasureTool()
		{
		}

		#region IMapTool Members
		public Guid GetToolId()
		{
			return new Guid("fd9fffd3-b5dc-429e-b10f-aced0dd093f0");
		}

		private bool IsDistanceEnabled()
		{
			return ReadBool("DwLoc座標", "座標");
		}

		/// <summary>
		/// Same command meanings as the multi-point tool, except that 3 clears only the end point.
		/// The centre and document stay, so the next tap sets a new end point.
		/// </summary>
		public bool HandleNudge(int command)
		{
			switch (command)
			{
				case 0:
					SetScribbleMode(!IsRunning);
					break;
				case 1:
					return true;
				case 2:
					{
						AttachToView(HostView, false, SettingsElement);
						HasPattern = false;
						hasEndPoint = false;
						pageDocument = null;
						HostView.SuperInvalidate();
						break;
					}
				case 3:
					{
						hasEndPoint = false;
						HostView.SuperInvalidate();
						break;
					}
			}
			return false;
		}

		public string GetOverlayElementName()
		{
			return "circle_center";
		}

		public void AttachToView(TouchableImageView view, bool isActive, XmlElement settings)
		{
			Initialize(view, isActive, 2131099833, displayName, settings, "setCircleRADIUS");
		}

		public void DrawPins(Android.Graphics.Canvas canvas, Android.Graphics.Matrix matrix)
		{
			if (HasPattern)
			{
				if (hasEndPoint)
				{
					Android.Graphics.Paint paint = CreateStrokePaint();
					RectF rectF = new RectF(Math.Min(Pattern.X, endPoint.X), Math.Min(Pattern.Y, endPoint.Y), Math.Max(Pattern.X, endPoint.X), Math.Max(Pattern.Y, endPoint.Y));
					RectF rectF2 = new RectF();
					bool flag = matrix.MapRect(rectF2, rectF);
					float[] array = new float[2];
					// Centre and end point are mapped through the view matrix into canvas
					// coordinates before the line is drawn.
					matrix.MapPoints(array, new float[]
					{
						Pattern.X,
						Pattern.Y
					});
					float[] array2 = new float[2];
					matrix.MapPoints(array2, new float[]
					{
						endPoint.X,
						endPoint.Y
					});
					canvas.DrawLine(array[0], array[1], array2[0], array2[1], paint);
					if (pageDocument != null)
					{
						// A label appears only if the document's root is radius_msg with non-empty
						// text. For example, "30" draws "30 m".
						XmlNode xmlNode = pageDocument.SelectSingleNode("radius_msg");
						if (xmlNode != null)
						{
							if (!string.IsNullOrEmpty(xmlNode.InnerText))
							{
								DrawLabelBox(canvas, new IntPoint((int)array[0], (int)array[1]), new IntPoint((int)array2[0], (int)array2[1]), xmlNode.InnerText + " m", paint);
							}
						}
					}
				}
			}
		}

		public bool HasPendingMeasure()
		{
			if (HasPattern)
			{
				if (hasEndPoint)
				{
					// Pending needs a centre, an end point, and either a document or distance
					// display turned off.
					if (pageDocument != null || !IsDistanceEnabled())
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

		/// <summary>
		/// The end point is written under "circle_center". The message is copied from the page
		/// document's "message" node (or its radius_msg root when reloaded) into a new radius_msg
		/// child, and that child is appended only when a page document exists.
		/// </summary>
		public void WriteXml(XmlElement parent, int pageNumber)
		{
			XmlElement xmlElement = ShapeXml.AppendPointElement(AppendPinElement(parent, GetOverlayElementName(), pageNumber), "circle_center", endPoint, pageNumber);
			XmlElement xmlElement2 = xmlElement.OwnerDocument.CreateElement("radius_msg");
			if (pageDocument != null)
			{
				XmlNode messageNode = pageDocument.SelectSingleNode("message") ?? pageDocument.SelectSingleNode("radius_msg");
				if (messageNode != null)
				{
					xmlElement2.InnerXml = messageNode.InnerXml;
				}
				xmlElement.AppendChild(xmlElement2);
			}
		}

		/// <summary>
		/// ReadXml sets only the end point. The centre (Pattern) is not restored here. Any
		/// radius_msg is reloaded as its own document so that DrawPins can find it at the root.
		/// </summary>
		public void ReadXml(XmlElement element)
		{
			LoadSettings(element);
			XmlElement xmlElement = element.SelectSingleNode("circle_center") as XmlElement;
			if (xmlElement != null)
			{
				endPoint = ShapeXml.ReadPoint(xmlElement, 1);
				hasEndPoint = true;
				XmlElement xmlElement2 = xmlElement.SelectSingleNode("radius_msg") as XmlElement;
				if (xmlElement2 != null)
				{
					pageDocument = new XmlDocument();
					pageDocument.LoadXml(xmlElement2.OuterXml);
				}
			}
		}

		public bool HandleTouch(Android.Views.MotionEvent motionEvent, FloatPoint point)
		{
			// With both points set, a tap falls through and returns false. True is returned only
			// for the tap that sets the end point.
			if (motionEvent.Action == Android.Views.MotionEventActions.Up)
			{
				if (!InTapMode)
				{
					ShowHint(displayName);
				}
				else if (!HasPattern)
				{
					Android.Widget.Toast.MakeText(HostView.Context, AUIMDResources.addCircleCenterPoint, Android.Widget.ToastLength.Short).Show();
					HasPattern = true;
					Pattern = HostView.GetAbsolutePointF(point);
				}
				else if (!hasEndPoint)
				{
					hasEndPoint = true;
					endPoint = HostView.GetAbsolutePointF(point);
					if (IsDistanceEnabled())
					{
						// Distance is shown only while the setting is on, using the view's
						// metres-per-pixel scale.
						ShapeXml.ShowDistance(Pattern, endPoint, HostView.MetresPerPixel, HostView);
					}
					return true;
				}
			}
			return false;
		}

		public bool ApplyPinAction(int command)
		{
			return SelectButton(command);
		}

		public void SaveToDocument(XmlDocument document)
		{
			// Replaces any earlier document, unlike the multi-point tool, which appends.
			pageDocument = document;
		}
		#endregion
	}
}
