/*
 * Holds one measured stroke as plain data: an ordered point collection with the stroke width,
 * colour and page number that go with it; every property reads or writes its backing field
 * directly, with no checks.
 */
using System.Collections.ObjectModel;
using Android.Graphics;

namespace Annotation
{
	public class MeasurePath
	{
		public Collection<FloatPoint> Points
		{
			get
			{
				return this.points;
			}
			set
			{
				this.points = value;
			}
		}

		public float StrokeWidth
		{
			get
			{
				return this.strokeWidth;
			}
			set
			{
				this.strokeWidth = value;
			}
		}

		public Color StrokeColor
		{
			get
			{
				return this.strokeColor;
			}
			set
			{
				this.strokeColor = value;
			}
		}

		public int PageNumber
		{
			get
			{
				return this.pageNumber;
			}
			set
			{
				this.pageNumber = value;
			}
		}

		public MeasurePath(float strokeWidth, Color strokeColor, int pageNumber)
		{
			// Starts from an empty collection, so Points is non-null until a caller assigns
			// something else.
			this.points = new Collection<FloatPoint>();
			this.strokeWidth = strokeWidth;
			this.strokeColor = strokeColor;
			this.pageNumber = pageNumber;
		}

		public MeasurePath(Collection<FloatPoint> points, float strokeWidth, Color strokeColor, int pageNumber)
		{
			// Keeps the caller's collection reference, so later edits to that collection are seen
			// through Points.
			this.points = points;
			this.strokeWidth = strokeWidth;
			this.strokeColor = strokeColor;
			this.pageNumber = pageNumber;
		}

		private Collection<FloatPoint> points;

		private float strokeWidth;

		private Color strokeColor;

		private int pageNumber;
	}
}
