/*
 * Shows an image view for a stored path and, once a DataSource is assigned, a side button beside
 * it. The constructor creates the image view, editable unless readOnly. Setting DataSource creates
 * the side button, and LayoutItem then changes layout: the image becomes a square beside the
 * button instead of a fixed slice of the row. BindView loads the image from the saved path, and
 * ResetBackground clears it.
 */
using Android.Content.Res;
using System;
using Android.Graphics;
using Android.Text.Method;
using Android.Views;
using System.Xml;
using Android.Widget;
using nornedex.General.Forms;

#region "Classes: FieldRow" 
namespace App
{
    public  class FieldRow : DocumentField
    {
        private ActionButton imageButton;
        private System.Net.NetworkCredential dataSource;
        private Button sideButton;
        private bool isSelected;
        private string imagePath;
        private ControlNode ownerNode;
        /// <summary>
        /// Keeps the path and node so BindView can load the image later; the fourth argument to the
        /// factory is the inverse of readOnly.
        /// </summary>
        public FieldRow(ControlNode node, XmlElement element, string path, bool readOnly)
        : base(node, element)
        {
            imagePath = path;
            ownerNode = node;
            imageButton = ImageViewFactory.CreateImageView(
            node.Activity,
            View,
            path,
            !readOnly
            );
       	}
       	public bool IsSelected
       	{
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
            }
      	}
     	/// <summary>
     	/// Uses one of two layouts, depending on whether a DataSource has been assigned and so
     	/// created the side button.
     	/// </summary>
     	public override void LayoutItem(
     	int top, int width)
       	{
            if (sideButton != null)
			{
				// The image is made square with the button's width as its side, so the button must
				// already have its measured width here.
				ViewHelpers.SetSize(
                imageButton,
                sideButton.Width, sideButton.Width);
				ViewHelpers.SetPosition(
                imageButton,
                2*ScaleWidth(App.Layout.Margin),
                top);
				// The button is centred on the image's height, e.g. an image 100 high and a button
				// 60 high give an offset of (100-60)/2 = 20 from top.
				ViewHelpers.SetPosition(
                sideButton,
                imageButton.Right +
                ScaleWidth(App.Layout.Margin),
                top +
                (imageButton.Height
                -sideButton.Height)/2);
                return;
			}
			// With no side button the image is a width/8 square starting at 3*width/8, e.g. width
			// 800 gives a 100x100 image spanning x 300 to 400.
			ViewHelpers.SetSize(
            imageButton, width/8, width/8);
			ViewHelpers.SetPosition(
            imageButton, 3*width/8, top);
       	}
       	public override int Width
       	{
            get
            {
                return imageButton.Bottom;
            }
      	}
       	public override int Height
       	{
            get
            {
                return imageButton.Top;
            }
       	}
       	/// <summary>
       	/// Write-only; each assignment stores the value and makes sure the side button exists,
       	/// creating it at most once.
       	/// </summary>
       	public System.Net.NetworkCredential DataSource
       	{
       	    set
       	    {
                dataSource = value;
                EnsureSideButton();
       	    }
       	}
       	/// <summary>
       	/// The null check keeps repeated DataSource assignments from adding more buttons to the
       	/// view.
       	/// </summary>
       	private void EnsureSideButton()
       	{
            if (sideButton == null)
            {
                sideButton = CreateButton(
                nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427395),
                this.OnSideButtonClick, View);
            }
       	}
       	private void OnSideButtonClick(object sender, EventArgs e)
       	{
       	}
		/// <summary>
		/// Loads the image at the path given to the constructor into the image view, using the
		/// owner node's activity.
		/// </summary>
		public void BindView()
		{
      		ImageViewFactory.LoadImageInto(
            ownerNode.Activity, imageButton, imagePath);
       	}
       	/// <summary>
       	/// Passes null as the bitmap, which clears the image view's picture.
       	/// </summary>
       	public  void ResetBackground()
 		{
            ViewHelpers.SetImageBitmapIfPresent(imageButton, null);
	    }
    }
}
#endregion 
