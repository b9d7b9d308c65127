/*
 * Loads a stored image into an action button and releases it again. SetImage reads the bytes by id
 * from the application store and leaves decoding to the image view factory, passing the button's
 * parent view. ClearImage recycles any bitmap the button shows and then detaches it.
 */
namespace App
{
	public class ImageSlotHolder : App.IImageSlotHolder
	{

		public ImageSlotHolder() : base()
		{
		}

		public void ClearImage(App.ActionButton button)
		{
			if (button != null)
			{
				global::Android.Graphics.Drawables.Drawable drawable = button.Drawable;
				if (drawable != null && drawable is global::Android.Graphics.Drawables.BitmapDrawable)
				{
					// Recycling frees the bitmap's pixel memory, so the button must stop pointing
					// at it, which SetImageBitmap(null) does.
					if (((global::Android.Graphics.Drawables.BitmapDrawable)drawable).Bitmap != null)
					{
						((global::Android.Graphics.Drawables.BitmapDrawable)drawable).Bitmap.Recycle();
					}
				}
				button.SetImageBitmap(null);
			}
		}

		public void SetImage(App.ActionButton button, long imageId, int width, int height)
		{
			if (button != null)
			{
				// Ids of zero or below mean no image, and the button is left unchanged.
				if (0 < imageId)
				{
					byte[] imageData = global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.ReadFileBytes(imageId);
					Android.Views.View parentView = button.Parent as Android.Views.View;
					App.ImageViewFactory.DecodeAndSetImage(button, imageData, width, height, parentView);
				}
			}
		}
	}
}
