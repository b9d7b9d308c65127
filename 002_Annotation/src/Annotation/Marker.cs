/*
 * Holds one marker's placement (position, scale, rotation), identity, normal and selected bitmaps,
 * text labels, ordering and group id, each exposed through a read/write property. Constructors set
 * different subsets of these, and whatever a constructor skips stays at its default: rotation 0,
 * null selected image and description, null titles, 0 order and an empty group Guid. GetBounds
 * turns the position and the Image size into a rectangle, so Image must be set before it is
 * called.
 */
using System;
using Android.Graphics;

namespace Annotation {
	public class Marker
	{
		private FloatPoint p;
    private Guid _uid;
    private float _ms;
    private float _rot;
    private string _name;
    private Bitmap _image;
    private Bitmap _maskImage;

    private string _prefix;
    private string _reference;
    private int _modelId;
    private Guid _kpModelUniqueId;

    /// <summary>
    /// Starts false with every constructor; nothing in this class reads or changes it.
    /// </summary>
    public bool isVisible = false;

    /// <summary>
    /// Leaves rotation at 0 and the selected image and description null.
    /// </summary>
    public Marker(FloatPoint p,
                    Guid uid,
                    float ms,
                    Bitmap image)
    {
      this.p = p;
      this._uid = uid;
      this._ms = ms;
      this._image = image;
      this._rot = 0;
    }

    public Marker(FloatPoint p,
                    Guid uid,
                    float ms,
                    Bitmap image,
                    float rot)
    {
      this.p = p;
      this._uid = uid;
      this._ms = ms;
      this._image = image;
      this._rot = rot;
    }

    public Marker(FloatPoint p,
                    Guid uid,
                    float ms,
                    Bitmap image,
                    Bitmap maskImage)
    {
      this.p = p;
      this._uid = uid;
      this._ms = ms;
      this._image = image;
      this._rot = 0;
      this._maskImage = maskImage;
    }

    public Marker(FloatPoint p,
                    Guid uid,
                    float ms,
                    Bitmap image,
                    float rot,
                    Bitmap maskImage)
    {
      this.p = p;
      this._uid = uid;
      this._ms = ms;
      this._image = image;
      this._rot = rot;
      this._maskImage = maskImage;
    }

    public Marker(FloatPoint p,
                    Guid uid,
                    float ms,
                    Bitmap image,
                    float rot,
                    Bitmap maskImage,
                    string name)
    {
      this.p = p;
      this._uid = uid;
      this._ms = ms;
      this._image = image;
      this._rot = rot;
      this._maskImage = maskImage;
      this._name = name;
    }

    public FloatPoint Position {
        get { return p; }
        set { p = value; }
    }

    public Guid Id {
        get { return _uid; }
        set { _uid = value; }
    }

    public float Scale {
        get { return _ms; }
        set { _ms = value; }
    }

    public float Rotation {
        get { return _rot; }
        set { _rot = value; }
    }

    public string Description {
        get { return _name; }
        set { _name = value; }
    }

    public Bitmap Image {
        get { return _image; }
        set { _image = value; }
    }

    public Bitmap SelectedImage {
        get { return _maskImage; }
        set { _maskImage = value; }
    }

    public string Title {
        get { return _prefix; }
        set { _prefix = value; }
    }

    /// <summary>
    /// Returns the text last set here when it is non-empty, otherwise falls back to Title; setting
    /// null or "" therefore brings Title back.
    /// </summary>
    public string DisplayTitle {
        get { if (string.IsNullOrEmpty(_reference))
                  return _prefix;
              else
                  return _reference; }
        set { _reference = value; }
    }

    public int Order {
        get { return _modelId; }
        set { _modelId = value; }
    }

    public Guid GroupId {
        get { return _kpModelUniqueId; }
        set { _kpModelUniqueId = value; }
    }

    /// <summary>Returns the corner rectangle coordinates for the marker</summary>
    /// <param name="interactivity">Edit or scroll mode</param>
    public RectF GetBounds(bool interactivity)
    {
      FloatPoint p = this.Position;
      Bitmap image = this.Image;

      float w = image.Width;
      float h = image.Height;

      // Interactive mode treats Position as the bottom-centre of the scaled image, e.g. a 40x60
      // image at (100,200) with Scale 0.5 gives w=20, h=30 and the rectangle (90,170,110,200).
      if (interactivity)
      {
        // interactive mode: size scaled by the marker's scale
        w *= this.Scale;
        h *= this.Scale;
        return new RectF(p.X - w / 2, p.Y - h, p.X + w / 2, p.Y);
      }
      else
      {
        // Otherwise the unscaled image is centred on Position, so the same 40x60 image at
        // (100,200) gives (80,170,120,230) and Scale is ignored.
        return new RectF(p.X - w / 2, p.Y - h / 2, p.X + w / 2, p.Y + h / 2);
      }
    }
	}
}
