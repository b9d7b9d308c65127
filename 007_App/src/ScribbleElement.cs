/*
 * Shows a drawing layer over a background page image inside a form, and saves the strokes and
 * marker options to XML and loads them back. The image comes either from a linked selector field
 * (comboHost), from a linked editor's name (backgroundImageFileName), or from a fixed site id. The
 * constructors call UpdateSelection, which calls LoadBackgroundImage; that in turn may call
 * ResetScribbleBackground to rebuild the stored background element. SetValue(XmlElement) restores
 * state and BuildXml writes it back, and the shared isDataModified flag decides whether BuildXml
 * returns the stored background element as it is or serializes the view afresh. LoadKeyOptions
 * builds the key-point marker extender from store records, and the live-update handlers refresh
 * it. Marker taps and live drawings go through OnOptionsReceived, SelectOption and LoadScribbles,
 * which open popup edit activities or create store entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using nornedex.Android.UI;
using App.Configuration;
using App.Files;
using Storage;
using Annotation;
using Transfers;

namespace App
{
	/// <summary>
	/// A form field wrapping a TouchableImageView. pageImage, zoom and siteId together describe
	/// which image is shown and at what sample size; every coordinate written to XML is scaled back
	/// up by zoom.
	/// </summary>
	public class ScribbleElement : PickerFieldBase
	{
		/// <summary>
		/// The same instance the base class holds as MainView, cast to its concrete type so the
		/// drawing-specific members can be used.
		/// </summary>
		private TouchableImageView imageView;
		private PageImage pageImage;
		/// <summary>
		/// Selector field whose selected id chooses the background image; null when the image comes
		/// from a file name or a fixed site id.
		/// </summary>
		private IComboHost comboHost;
		/// <summary>
		/// When set, the image is loaded by name through PageImageLoader.Load instead of being
		/// resolved from siteId.
		/// </summary>
		private string backgroundImageFileName;
		/// <summary>
		/// Cached XML for the field. BuildXml returns it verbatim while isDataModified is true, so
		/// it carries the state across a reload that has not finished yet.
		/// </summary>
		private XmlElement scribbleBackground;
		/// <summary>
		/// Parsed "&lt;Options" payload from the last OnOptionsReceived; OnLocationClick and
		/// OnOptionItemClick read from it later.
		/// </summary>
		private XmlDocument optionsDocument;
		private XmlListControl optionList;
		private ButtonGrid buttonGrid;
		/// <summary>
		/// An int entity id or a Guid held while the yes/no dialog from ConfirmSetTemplate is open;
		/// OnClearConfirmed consumes it.
		/// </summary>
		private object pendingTemplateSource;
		/// <summary>
		/// -1 means no site is selected; otherwise it is the selector id the image was last loaded
		/// for, or the fixed id passed in.
		/// </summary>
		private int siteId = -1;
		/// <summary>
		/// Bitmap sample size: 1 is full resolution and 4 is a quarter of each side.
		/// WriteSourceAttributes and GetValue use it to map view coordinates back to source pixels.
		/// </summary>
		private int zoom = 1;
		/// <summary>
		/// -1 means no default pen colour. It is filled from stored XML in SetValue(XmlElement) and
		/// passed to SetScribbleFromBytes.
		/// </summary>
		private int defaultPenColour = -1;
		/// <summary>
		/// Scale whose entries feed the key-point markers; set by LoadKeyOptions and passed on to
		/// every popup edit activity.
		/// </summary>
		private int keyScaleId = -1;
		/// <summary>
		/// Starts true so the first UpdateSelection always takes the loading branch, even when the
		/// selector already matches siteId.
		/// </summary>
		private bool isDataModified = true;
		/// <summary>
		/// Prefix for the "&lt;prefix&gt;.CacheDefaultData" attribute that LoadKeyOptions reads. It
		/// matches the flag that adds the key-point extender in AttachImageHandlers.
		/// </summary>
		private string keyPrefix = "IsKeyPointAllowed";
		/// <summary>
		/// Template id handed to StartEditActivity by OpenPopupTemplate; only
		/// OpenConstructionTemplate assigns it.
		/// </summary>
		private int popupTemplateId = -1;

		/// <summary>
		/// Constructor for a field whose image depends on another field. The lookup-table name is
		/// resolved to a sibling field, which then drives the background image.
		/// </summary>
		public ScribbleElement(ControlNode parentNode, XmlElement element, int column, int row, bool exclusiveLiveDrawing) : base(parentNode, element, new TouchableImageView(parentNode.Activity, exclusiveLiveDrawing), false)
		{	
			imageView = this.MainView as TouchableImageView;
			// Wires dialog and drawing callbacks and adds one extender per enabled IsKey...Allowed
			// attribute before any image is loaded.
			this.AttachImageHandlers(this.imageView);
		
			ViewHelpers.ConfigureTab(imageView, parentNode.View);
			imageView.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(
				-1, -2);
			
			// The lookup-table name must be resolved before UpdateSelection. LoadBackgroundImage
			// picks Load or Resolve depending on whether comboHost or backgroundImageFileName is
			// set.
			string imageSource = this.getLookupTable();
			if(!string.IsNullOrEmpty(imageSource))
			{
				// The search is limited to the same repeat instance (previous sibling count) and
				// root level, so repeated rows bind to their own selector.
				TabNode sourceField = this.Activity.FindField(imageSource, 
					this.CountPreviousSiblings(), this.Root.Level);
				
				// A selector host is registered as a dependency so that changes to its selection
				// can reach this field through the store.
				comboHost = sourceField as IComboHost;
				if(comboHost != null)
					ConfiguredApplication.Instance.Store.RegisterDependency((UploadFieldBase)comboHost, this);
				else if(sourceField is ConfirmEditor || sourceField is TextSettingEditor) 
				{
					// For confirm and text editors the lookup name itself becomes the background
					// file name, and no selector is used.
					this.backgroundImageFileName = imageSource;
					this.comboHost = null;
					ConfiguredApplication.Instance.Store.RegisterDependency((UploadFieldBase)sourceField, this);
				}
			}
			
			this.siteId = -1;
			// Passing -1 as the zoom level makes LoadBackgroundImage start at sample size 1.
			this.UpdateSelection(false, -1);
			
			this.Activity.TrackingActive = true;
		}
		/// <summary>
		/// Constructor for a fixed site. It skips the lookup-table binding and the IsKey...Allowed
		/// extenders and registers only the dialog and live-drawing callbacks.
		/// </summary>
		public ScribbleElement(ControlNode parentNode, XmlElement element, 
		int column, int row, int initialSiteId, bool exclusiveLiveDrawing) : base(parentNode, element, new TouchableImageView(parentNode.Activity, exclusiveLiveDrawing), false)
		{	
			imageView = this.MainView as TouchableImageView;
		
			ViewHelpers.ConfigureTab(imageView, parentNode.View);
			imageView.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(
				-1, -2);
			
			// With comboHost null, UpdateSelection resolves the image from this id through
			// PageImageLoader.Resolve.
			this.siteId = initialSiteId;
			this.backgroundImageFileName = null;
			this.UpdateSelection(false, -1);
			
			imageView.SetGenericDialogLauncher(new GenericDialogLauncher(this.OnOptionsReceived), this.Element, new 
				ExtenderConfigCallback(this.RefreshOptionExtender));
				imageView.SetLiveDrawingHandler(new LiveDrawingHandler(this.OnLiveDrawingReceived), new 
				IconMovedHandler(this.OnIconAdjusted));
				
			this.Activity.TrackingActive = true;
		}
		
		/// <summary>
		/// The handlers are set on this.imageView, so the constructor must assign it before calling
		/// this. Each true IsKey...Allowed attribute adds one extender bound to this field's XML
		/// element, and all five are optional.
		/// </summary>
		private void AttachImageHandlers(TouchableImageView view)
		{
			if(view != null)
			{
				this.imageView.SetGenericDialogLauncher(new GenericDialogLauncher(this.OnOptionsReceived), this.Element, new 
				ExtenderConfigCallback(this.RefreshOptionExtender));
				
			this.imageView.SetLiveDrawingHandler(new LiveDrawingHandler(this.OnLiveDrawingReceived),
				new IconMovedHandler(this.OnIconAdjusted));
			
				if(this.GetBoolAttribute("IsKeyVisionAllowed", false))
					view.AddExtender(
						StringDecoder.DecodeString(97727), 
						this.Element);
					
				if(this.GetBoolAttribute("IsKeyDistanceAllowed", false))
					view.AddExtender(
						StringDecoder.DecodeString(97813),
						this.Element);
					
				if(this.GetBoolAttribute("IsKeyDirectionAllowed", false))
					view.AddExtender(
						StringDecoder.DecodeString(97885),
						this.Element);
					
				// This extender class is the one LoadKeyOptions later removes and rebuilds with
				// the key-point markers.
				if(this.GetBoolAttribute("IsKeyPointAllowed", false))
					view.AddExtender(
						StringDecoder.DecodeString(97959),
						this.Element);
					
				if(this.GetBoolAttribute("IsKeyPredominantZoneAllowed", false))
					view.AddExtender(
						StringDecoder.DecodeString(98037),
						this.Element);
				
			}
		}
		
		/// <summary>
		/// Reloads the image when there is no selector, no site yet, the selection differs from
		/// siteId, or isDataModified is set; otherwise it only clears the flag. Afterwards
		/// isDataModified is true only if LoadBackgroundImage returned Reload; NotFound also clears
		/// it.
		/// </summary>
		public void UpdateSelection(bool notify, int zoomLevel)
		{
			if(this.comboHost == null || this.siteId == -1 || this.comboHost.GetComboBox().SelectedId() != this.siteId || this.isDataModified)
			{
				// When the selector moved away from a known site, the stored background belongs to
				// the old image. Dropping it makes ResetScribbleBackground rebuild it instead of
				// returning early.
				if(this.siteId != -1 && this.comboHost != null)
					if(this.comboHost.GetComboBox().SelectedId() != this.siteId)
						this.scribbleBackground = null;
			if(this.comboHost != null)
				if(this.comboHost.GetComboBox() != null)
					this.siteId = this.comboHost.GetComboBox().SelectedId();
				
			// siteId must be refreshed from the selector first, because Resolve and the
			// metres-per-pixel lookup both read it.
			ScribbleElement.LoadStatus status = this.LoadBackgroundImage(zoomLevel);
				
				if(notify)
					this.Root.Reposition(this);
				
				
				if(status == ScribbleElement.LoadStatus.Reload)
				{
					isDataModified = true;
				}
				else
				{
					isDataModified = false;
				}
			}
			else
			{
				isDataModified = false;
				
			}
		}
		
		private void Log(string message)
		{
			ViewHelpers.LogInfo("PgeScribbleObjectView", message);
		}
		
		/// <summary>
		/// Exposes isDataModified so callers can force or check a pending reload; setting it true
		/// makes BuildXml return scribbleBackground unchanged.
		/// </summary>
		public bool NeedsRedraw
		{
			get
			{
				return this.isDataModified;
			}
			
			set
			{
				this.isDataModified = value;
			}
		}
	
		/// <summary>
		/// Rebuilds the cached background element for a new image. It returns early when the cached
		/// element already records the same image index and key, using the same two attribute names
		/// it writes at the end.
		/// </summary>
		private void ResetScribbleBackground(int sourceImageId, string storedFileName)
	{
		this.Log("Scribble.ImgData.SourceImageId = " + sourceImageId.ToString() + "; storedFileName = " + storedFileName);
			if(this.scribbleBackground != null)
			{
				XmlElement sourceElement = null;
				if(this.scribbleBackground != null)
				{
					// A root named ScribbleBackground keeps the source attributes on a child node;
					// any other element is read directly.
					if(this.scribbleBackground.Name == "ScribbleBackground")
						sourceElement = this.scribbleBackground.SelectSingleNode(StringDecoder.DecodeString(92874)) as XmlElement;
					else
						sourceElement = this.scribbleBackground;
				}
			
				// Null is turned into "" so the string comparison below matches the "" default
				// that ReadAttribute returns when the attribute is absent.
				if(storedFileName == null)
					storedFileName = "";
				
				if(XmlHelper.GetIntAttribute(sourceElement, StringDecoder.DecodeString(98149), -1) == sourceImageId)
					if(XmlHelper.ReadAttribute(sourceElement, StringDecoder.DecodeString(98174), "") == storedFileName)
						return;
			}
				
			if(this.Activity is XmlDocumentActivity)
			{
				XmlDocument workingDocument = ((XmlDocumentActivity)this.Activity).HandlerContext.WorkingDocument;
				if(workingDocument != null)
					this.scribbleBackground = base.BuildXml(workingDocument);
		
				if(this.GetBoolAttribute("ScribbleParseOK", false)
				|| this.imageView.ExclusiveLiveDrawingMode)
				{
					// Rebuilds the key-point markers for the new image, replacing the existing
					// extender (mergeOnly false).
					this.LoadKeyOptions(true, false);
				}
			}
			else
			{
				// Outside a document activity there is no working document, so an empty
				// ScribbleBackground element acts as the placeholder.
				XmlDocument backgroundDocument = new XmlDocument();
				backgroundDocument.LoadXml("<ScribbleBackground></ScribbleBackground>");
				this.scribbleBackground = backgroundDocument.DocumentElement;
			}
			
			if(this.scribbleBackground != null)
			{
			// Records which image the element belongs to; the early-return check above compares
			// against these two values.
			this.scribbleBackground.SetAttribute(StringDecoder.DecodeString(98149), this.pageImage.Index.ToString());
			this.scribbleBackground.SetAttribute(StringDecoder.DecodeString(98174), this.pageImage.Key);
			
			this.Log("Destination ScribbleBackground:" + this.scribbleBackground.OuterXml);
		}
		else
			this.Log("Destination ScribbleBackground: null");
		}
	
		/// <summary>
		/// Picks the page image and loads it as a bitmap small enough to display. It returns Reload
		/// when the image changed while its tab is not showing, NotFound when the file is missing
		/// or cannot be decoded, and Loaded otherwise, including when nothing changed.
		/// </summary>
		private ScribbleElement.LoadStatus LoadBackgroundImage(int zoomLevel)
		{
			this.Log("Set ScribbleView (zoom = " + this.siteId.ToString()
			+ ", backgroundImageFileName = " + this.backgroundImageFileName);
		
			// Kept so the new image can be compared with the old one by Id, Index and Key.
			PageImage previousImage = this.pageImage;
			
			Guid contextId = Guid.Empty;
			if(this.Activity is XmlDocumentActivity)
				contextId = 
				((XmlDocumentActivity)
				this.Activity).HandlerContext.ContextId;
			
			// A selector or file name goes through Load; a fixed site id goes through Resolve,
			// together with the document activity's context id (Guid.Empty elsewhere).
			this.pageImage = (this.comboHost != null || !string.IsNullOrEmpty(this.backgroundImageFileName))
				? PageImageLoader.Load(
				this.xmlElement, this.comboHost != null ? (IFormHost)this.comboHost.GetComboBox() : null,
				this.backgroundImageFileName)
				: PageImageLoader.Resolve(this.siteId, this.backgroundImageFileName, contextId);
			
			if(this.pageImage != null)
			{
				// Reload only when the image identity changed or the view has no bitmap; an
				// unchanged image falls through and returns Loaded.
				if(previousImage == null
				|| this.pageImage.Id != previousImage.Id
				|| this.pageImage.Index != previousImage.Index ||
				this.pageImage.Key != previousImage.Key
				|| this.imageView.BaseImage == null)
				{
					// Strokes and extenders drawn on the old image are cleared because their
					// coordinates refer to that image.
					if(previousImage != null && this.imageView.BaseImage != null)
					{
						this.Log("ClearScribble and New Image");
						this.imageView.SetBaseImage(null);
						this.imageView.ClearScribblesAndExtenders();
						isDataModified = true;
						this.ResetScribbleBackground(this.pageImage.Index, this.pageImage.Key);
					}

					// On a tab that is not showing, decoding is deferred. The background is reset
					// and Reload keeps isDataModified true, so a later UpdateSelection tries
					// again.
					if(this.Activity is TabbedActivity)
					{
						if(((TabbedActivity)this.Activity).CurrentTabPage != Root)
						{
							this.Log("ParceCommonTOS != this");
							this.ResetScribbleBackground(this.pageImage.Index, this.pageImage.Key);
							this.isDataModified = true;
							return ScribbleElement.LoadStatus.Reload;
						}
					}
					if(this.Activity is TabbedActivity2)
					{
						if(((TabbedActivity2)this.Activity).CurrentTab != Root)
						{
							this.Log("ParceCommonTOS != this (4)");
							this.ResetScribbleBackground(this.pageImage.Index, this.pageImage.Key);
							this.isDataModified = true;
							return ScribbleElement.LoadStatus.Reload;
						}
					}
					// LocationTabActivity resets the background and clears the flag but still
					// decodes the bitmap below.
					if(this.Activity is LocationTabActivity
					&& this.isDataModified)
					{
						this.ResetScribbleBackground(this.pageImage.Index, this.pageImage.Key);
						this.isDataModified = false;
					}
					
					// A zero or negative level (the constructors pass -1) becomes sample size 1.
					this.zoom = zoomLevel > 0 ? zoomLevel : 1;
					
		// Up to 20 decode attempts, each doubling the sample size after a failure; lowMemory stays
		// false in this method, so only success or the attempt limit ends the loop.
		int maxAttempts = 20;
		int attempts = 0;
		int maxSide = 15000; // android max size for image
		Bitmap bitmap = null;
		bool lowMemory = false;
		
				this.Log("Set Scribble Background Image from File, zoom = " + this.zoom.ToString());
				// The missing-file case is reported with a toast and a return before any decode is
				// tried.
				if(!File.Exists(this.pageImage.Path))
				{
					Toast.MakeText(this.Activity, "storedFileName does not exist", ToastLength.Long).Show();
					return ScribbleElement.LoadStatus.NotFound;
				}

				// Saved pan and zoom state for this image index, written earlier by
				// PersistImageState and reapplied by SetBaseImage below.
				Annotation.MatrixTransformState settings = ConfiguredApplication.Instance.LoadSettingsDocument(this.pageImage.Index);
				
				while(bitmap == null && attempts < maxAttempts	&& !lowMemory)
				{
					BitmapFactory.Options options = new BitmapFactory.Options()
					{
						InDither = false,                     //Disable Dithering mode
						InJustDecodeBounds = false,           //If set to true, the decoder will return null (no bitmap)
						InPurgeable = true,                   //Tell to gc that whether it needs free memory, the Bitmap can be cleared
						InScaled = true
					};
					// RGB565 uses two bytes per pixel instead of four, halving memory for the
					// background.
					options.InPreferredConfig = Bitmap.Config.Rgb565;   //Default is ARGB_8888
					
					// create scaled down bitmap
					
					options.InDither = true;
					// The sample size divides each side; a 4000x3000 file decoded with 4 becomes
					// 1000x750.
					options.InSampleSize = this.zoom;
					
					bitmap = ViewHelpers.LoadBitmapWithOptions(this.Activity,
						this.pageImage.Path,
						options);
					this.Log("Bitmap Options.InSampleSize = " + this.zoom.ToString());
					
						// attempts is incremented before any retry sets zoom to 2^attempts, so the
						// retries use 2, 4, 8 and so on whatever the starting level was.
						attempts++;
						
					if(bitmap != null)
					{
						this.Log("Bitmap file loaded, width = " + bitmap.Width.ToString()
							+ ", height = " + bitmap.Height.ToString());

					// Either side over maxSide discards this bitmap and retries at the next power
					// of two. A 20000-pixel side at zoom 1 becomes 10000 at zoom 2, which then
					// passes.
					if(bitmap.Width > maxSide
					|| bitmap.Height > maxSide)
					{
						bitmap.Recycle();
						this.zoom = (int)Math.Pow(2, attempts); // 2,4, etc
						this.Log("Bitmap scale increased to: " + this.zoom.ToString());
						bitmap = null;
					}
					else
					{
						this.Log("Bitmap size : " + bitmap.Width.ToString()
							+ ", height = " + bitmap.Height.ToString() + ", min configurable side = " 
							+ bitmap.GetConfig()?.ToString());
						
						Bitmap scribbleBitmap = null;
						try
						{
							this.Log("Creating ScribbleBitmap");
								// An Alpha8 overlay the same size as the background is allocated
								// up front for the strokes. If that allocation fails, the next
								// loop pass retries at a smaller size.
								scribbleBitmap = Bitmap.CreateBitmap(
							bitmap.Width,
							bitmap.Height, Bitmap.Config.Alpha8);
						}
						catch(Exception ex)
						{
							bitmap.Recycle();
							this.zoom = (int)Math.Pow(2, attempts); // 2,4, etc
							this.Log("Bitmap scale increased to: " + this.zoom.ToString()
								+ StringDecoder.DecodeString(5396) + ex.ToString());
							bitmap = null;
							continue;
						}
						
						imageView.SetImageBitmap(bitmap);
						// These recorded dimensions are the sampled bitmap's, and GetValue and
						// WriteSourceAttributes write them out alongside zoom.
						imageView.OriginalBitmapWidth = bitmap.Width;
						imageView.OriginalBitmapHeight = bitmap.Height;
						imageView.Overlay = null;
						imageView.SetBaseImage(bitmap, settings);
						
						imageView.ZoomableScribblesBitmapPreAllocated = scribbleBitmap;
						
						this.Log("Setting zoom mode");
						imageView.SetZoomMode();
						this.Log("Finished setting zoom mode");
						
						// The site for scale lookup follows the live selector when there is one,
						// otherwise the fixed siteId.
						int entitySiteId = this.comboHost != null
							? this.comboHost.GetComboBox().SelectedId()
							: this.siteId;
						this.Log("EntitySiteId = " + entitySiteId.ToString());
						// Metres per pixel is read only for a positive site id; otherwise the view
						// keeps its previous value.
						if(entitySiteId > 0)
						{
							imageView.MetresPerPixel = 
								(double)ConfiguredApplication.Instance.Store.GetDecimalAttribute(
									entitySiteId, StringDecoder.DecodeString(99644), Decimal.Zero);
							this.Log("EntitySiteId = " + entitySiteId.ToString() +", Metres/Pixel = " + imageView.MetresPerPixel.ToString());
						}
						
						ViewHelpers.ShowView(imageView);
					}
					}
					else
					{
						// A decode that returned null is also retried at the next power of two.
						this.zoom = (int)Math.Pow(2, attempts); // 2,4, etc
						this.Log(StringDecoder.DecodeString(99763) + this.zoom.ToString());
					}
				}
				this.Log("End of scale reduction loop, nZoom = " + this.zoom.ToString());
				
				// The loop ended without a bitmap: the details are logged and shown, and a
				// permission request is attempted for the path.
				if(bitmap == null && lowMemory == false)
				{
					string message = "imgFileName: ";
					if(this.pageImage != null)
					{
						message = message + StringDecoder.DecodeString(5396) + this.pageImage.Index.ToString();
						message = message + StringDecoder.DecodeString(5396) + this.pageImage.Id.ToString();
						message = message + StringDecoder.DecodeString(5396) + this.pageImage.Label;
					}
					
					Misc.WriteLog("ScrbOpenFile", message + ",Path=" + this.pageImage.Path);
					
					ConfiguredApplication.ShowMessage(message);
					
					try
					{
						// Failures from the permission request are ignored so the NotFound result
						// is still returned.
						this.Activity.EnsureLocationPermission(this.pageImage.Path);
					}
					catch(Exception)
					{
					}
					
					return ScribbleElement.LoadStatus.NotFound;
				}
				
			}
			}
			else
			{				
				// No image resolved: the bitmap, strokes and cached background are all cleared.
				imageView.SetImageBitmap(null);
				imageView.SetBaseImage(null);
				imageView.ClearScribblesAndExtenders();
				this.scribbleBackground = null;
				if(this.comboHost != null)
					if(this.comboHost.GetComboBox() != null)
						if(this.comboHost.GetComboBox().SelectedId() > 0)
				{
					// A selected site with no image is reported as NotFound so the page cannot be
					// saved silently without an image.
					Toast.MakeText(this.Activity, "You need to choose a New Image in order to save this page !", ToastLength.Long).Show();
					return ScribbleElement.LoadStatus.NotFound;
				}
			}
			
			this.Log("End of set scribble background image from file" + this.zoom.ToString());
			
			return ScribbleElement.LoadStatus.Loaded;
		}
		
		public bool HasBaseImage()
		{
			if(this.imageView != null)
				if(this.imageView.BaseImage != null)
					return (true);
					
			return (false);
		}
		
		/// <summary>
		/// Editable means a background is present and the view is not in exclusive live-drawing
		/// mode.
		/// </summary>
		public bool HasEditableImage()
		{
			if(this.imageView != null)
				if(this.imageView.BaseImage != null)
					return !this.imageView.ExclusiveLiveDrawingMode;
					
			return (false);
		}
		
		/// <summary>
		/// Encodes all strokes with the bitmap size, pen width and zoom so they can be mapped back
		/// to source pixels; returns "" when there is no view or no strokes.
		/// </summary>
		public override string GetValue()
		{
			if(this.imageView != null)
			{
				ArrayList scribbleLines = this.imageView.GetScribbleLines();
				
				if(scribbleLines != null)
				{
					if(scribbleLines.Count > 0)
					{
						int penWidth = this.imageView.GetScribblePenWidth();
						
						return ChartPanel.EncodeSeries(
							this.imageView.OriginalBitmapWidth,
							this.imageView.OriginalBitmapHeight, penWidth, scribbleLines, this.zoom);
					}
				}
			}
			return ("");
		}
		
		public int SelectedId2
		{
			get
			{
				return this.siteId;
			}
		}
		
		/// <summary>
		/// Guid.Empty when no page image is loaded.
		/// </summary>
		public Guid PageGuid
		{
			get
			{
				if(this.pageImage != null)
					return this.pageImage.Id;
					
				return Guid.Empty;
			}
		}

		/// <summary>
		/// Scales a view-space point by zoom and stamps the image identity and geometry on the
		/// element. With zoom 4, point (100,50) is written as (400,200). The site-id and file-name
		/// attributes use the same names ResetScribbleBackground writes and SetValue(XmlElement)
		/// reads.
		/// </summary>
		private void WriteSourceAttributes(XmlElement element, IntPoint point)
		{
			int x = point.X * this.zoom;
			int y = point.Y * this.zoom;
			element.SetAttribute(StringDecoder.DecodeString(100377), this.pageImage.Id.ToString());
			element.SetAttribute(StringDecoder.DecodeString(100420), x.ToString());
			element.SetAttribute(StringDecoder.DecodeString(100439), y.ToString());
			element.SetAttribute(StringDecoder.DecodeString(100458), this.zoom.ToString());
			if(this.imageView != null)
			{
				element.SetAttribute(StringDecoder.DecodeString(100481), this.imageView.OriginalBitmapWidth.ToString());
				element.SetAttribute(StringDecoder.DecodeString(100508), this.imageView.OriginalBitmapHeight.ToString());
				// -1 means no default colour, so the attribute is left off in that case.
				if(this.imageView.DefaultPenColourARGB != -1)
					element.SetAttribute(StringDecoder.DecodeString(100537), this.imageView.DefaultPenColourARGB.ToString());
			}
			if(this.siteId != -1)
				element.SetAttribute(StringDecoder.DecodeString(98149), this.siteId.ToString());
			if(!string.IsNullOrEmpty(this.backgroundImageFileName))
				element.SetAttribute(StringDecoder.DecodeString(98174), this.backgroundImageFileName);
		}

		/// <summary>
		/// While isDataModified is true the cached background element is returned unchanged
		/// (possibly null) and nothing is serialized from the view. Otherwise the base XML is
		/// extended with source attributes and the output of each qualifying extender, and the
		/// view's image state is saved.
		/// </summary>
		public override XmlElement BuildXml(XmlDocument document)
		{		
		ViewHelpers.LogInfo("PgeScribbleObjectView.ToXML() { ");
		
			if(this.isDataModified)
			{
				ViewHelpers.LogInfo(" fIsDataModified() = true");
				if(this.scribbleBackground != null)
				{
					ViewHelpers.LogInfo(" xnScribbleBackGround = " + this.scribbleBackground.OuterXml);
				}
				return this.scribbleBackground;
			}
			else
			{
				XmlElement element = base.BuildXml(document);
				
					bool hasSource = false;
				ViewHelpers.LogInfo("ToXref: (1) attributes processed");
				
				
				if(this.pageImage != null)
				{
					ViewHelpers.LogInfo("ToXref: (2) scribbleFile is not null");
					// With useAverage false this is the first stroke point, not a true centre;
					// (-1,-1) means there are no strokes.
					IntPoint centre = this.GetScribbleCentre(false);
					
					if(centre.X != -1) {
					ViewHelpers.LogInfo("ToXref: (3) context = " + centre.X.ToString() + " " + centre.Y.ToString());
						this.WriteSourceAttributes(
							element, centre);
							hasSource = true;
					}
				}
				ViewHelpers.LogInfo("ToXref: (4) sourceImage has been processed");
				if(this.imageView != null)
				{
					if(this.imageView.OptionExtenders != null)
					{
						ViewHelpers.LogInfo("ToXref: (6) Yes it has OptionExtenders");
						foreach(IMapTool extender in this.imageView.OptionExtenders)
						{
							// An extender is written when it has a pending measure, or
							// unconditionally when the field is marked IsOmit, provided it allows
							// new images.
							if(extender.HasPendingMeasure()
							|| this.GetBoolAttribute("IsOmit", false))
							{
								ViewHelpers.LogInfo("ToXref: (7) Yes it IsOptionSelected");
								if(extender.IsOptionNewImageAllowed())
								{
									ViewHelpers.LogInfo("ToXref: (8) Yes it IsOptionNewImageAllowed");
									extender.WriteXml(
										element, this.zoom);
									// Without strokes, the first written extender's pattern point
									// supplies the source position, so the source attributes are
									// written only once.
									if(!hasSource)
									{
									FloatPoint extenderCentre = extender.GetPattern();
									this.WriteSourceAttributes(
										element, new IntPoint((int)extenderCentre.X,
										(int)extenderCentre.Y));
										hasSource = true;
									}
								}
							}
						}
					}
					
					
					// Saves pan and zoom for this image index so the next LoadBackgroundImage
					// restores it.
					this.PersistImageState();
				}
				ViewHelpers.LogInfo("ToXref: (8) OptionExtenders processed");
				return (element);
			}
		}
		
		/// <summary>
		/// Returns the first stroke point, or with useAverage the integer mean of all points: (0,0)
		/// and (3,5) give (1,2). (-1,-1) means there are no points.
		/// </summary>
		private IntPoint GetScribbleCentre(bool useAverage)
		{
		ArrayList scribbleLines = this.imageView.GetScribbleLines();
		int sumX = 0;
		int sumY = 0;
		int pointCount = 0;
		
		if(scribbleLines != null)
		{
			foreach(IntPoint[] line in scribbleLines)
			{
				foreach(IntPoint point in line)
				{
					if(useAverage == false)
						return new IntPoint(point.X, point.Y);
					
					sumX += point.X;
					sumY += point.Y;
					pointCount++;
				}
			}
			
			if(pointCount > 0)
				return new IntPoint(sumX / pointCount, sumY / pointCount);
		}
		
		return new IntPoint(-1, -1);
		}
		
		
		/// <summary>
		/// A non-empty value is decoded with the current zoom and pen colour, so zoom must already
		/// be set. An empty value only adds 50 pixels of top padding to the caption when this is at
		/// least the third child.
		/// </summary>
		public override void SetValue(string value)
		{	
			if(value != "")
			{
				ViewHelpers.LogInfo("PgeScribbleObjectView", "From XML:" + value);
				
				this.imageView.SetScribbleFromBytes(value,
					JobMode.FromXml, false,
					this.zoom, this.defaultPenColour);
			}
			else
			{
				if(this.PrefixView != null)
				if(this.parent.Children.IndexOf(this) > 1)
				{
					this.PrefixView.SetPadding(
					this.PrefixView.PaddingLeft, 50,
					this.PrefixView.PaddingRight,
					this.PrefixView.PaddingBottom);
				}
				
			}
		}
		
		/// <summary>
		/// Restores site, file name, pen colour and zoom from the element's attributes, then
		/// reloads the image. The stored zoom attribute is the one WriteSourceAttributes writes, so
		/// decoding starts at the saved sample size.
		/// </summary>
		public override void SetValue(XmlElement aElement)
		{
			string scribbleValue = aElement.GetAttribute(StringDecoder.DecodeString(3100));
			
				this.siteId = XmlHelper.GetIntAttribute(aElement, StringDecoder.DecodeString(98149), -1);
				this.backgroundImageFileName = XmlHelper.ReadAttribute(
						aElement, StringDecoder.DecodeString(98174), null);
				this.defaultPenColour = XmlHelper.GetIntAttribute(
						aElement, StringDecoder.DecodeString(100537), -1);
			
		// Cached first, so that if the load is deferred (Reload), BuildXml returns this same
		// element and the stored strokes are preserved.
		this.scribbleBackground = aElement;
		
		ViewHelpers.LogInfo("PgeScribbleObjectView", "PgeScribbleObjectView.FromXML()");
		
		if(aElement != null)
		{
			ViewHelpers.LogInfo("PgeScribbleObjectView", aElement.OuterXml);
		}
		
		this.UpdateSelection(false, XmlHelper.GetIntAttribute(
						aElement, StringDecoder.DecodeString(100458), -1));
		
		// After a deferred load the strokes and options are not applied to the view; they stay in
		// scribbleBackground until a later reload.
		if(this.isDataModified)
		{
			ViewHelpers.LogInfo("PgeScribbleObjectView", "isDataModified = true");
		}
		else
		{
			ViewHelpers.LogInfo("PgeScribbleObjectView", "isDataModified = false, calling LoadXml");
			
			// Runs after UpdateSelection, so the strokes decode at the zoom the retry loop settled
			// on.
			this.SetValue(scribbleValue);
			
			if(this.imageView != null)
			{
				ViewHelpers.LogInfo("PgeScribbleObjectView", "aElement.OuterXml = " + aElement.OuterXml);
				ViewHelpers.LogInfo("PgeScribbleObjectView", "aElement.OuterXml = " + aElement.SelectNodes("Option").Count.ToString());
				foreach(XmlElement optionElement in aElement.SelectNodes("Option"))
				{
					ViewHelpers.LogInfo("PgeScribbleObjectView", "LoadScribbleOptionsXML from xml element: " + optionElement.OuterXml);
					
					bool replaceExisting = false;
				// For IsOmit fields a saved key-point option replaces the extender added by
				// AttachImageHandlers instead of adding a second one.
				if(this.GetBoolAttribute("IsOmit", false))
				{
					if(optionElement.GetAttribute("Class") == StringDecoder.DecodeString(97959))
					{
						this.imageView.RemoveExistingExtender(
							StringDecoder.DecodeString(97959));
						replaceExisting = true;
					}
				}
				
					IMapTool extender = ShapeFactory.CreateShapeFromXml(
						optionElement, this.imageView,
						false, this.Element, replaceExisting);
						
					if(extender != null)
					this.imageView.AddExtender(extender);
				}
				ViewHelpers.LogInfo("PgeScribbleObjectView", StringDecoder.DecodeString(101635));
				// IsOmit fields get the live-drawing extender; other fields rebuild key points
				// when parsing succeeded or exclusive live drawing is on.
				if(this.GetBoolAttribute("IsOmit", false))
				{
					this.imageView.ActivateAndMaybeCreateLiveDrawingExtender(this.Element);
				}
				else if(this.GetBoolAttribute("ScribbleParseOK", false)
				|| this.imageView.ExclusiveLiveDrawingMode)
				{
					this.LoadKeyOptions(true, false);
				}
			}
		}
		}
		
		/// <summary>
		/// Builds an XML list of marker Options from the key scale's entries and dependent choices,
		/// then either installs it as a new key-point extender (mergeOnly false) or merges it into
		/// the live-drawing extender. Nothing is built without a page image index above 0.
		/// </summary>
		private void LoadKeyOptions(bool includeAll, bool mergeOnly)
		{
		if(mergeOnly == false)
			this.imageView.RemoveExistingExtender(StringDecoder.DecodeString(97959));
		
		// Runs after the removal, so a missing image still clears old key points when mergeOnly is
		// false.
		if(this.pageImage == null || this.pageImage.Index <= 0)
			return;
		
		string keyAttribute = this.ReadAttribute(
			"KeyPhotoAttributeName", "");
		
		bool isOmit = this.GetBoolAttribute("IsOmit", false);
		int keyAttributeId = -1;
		
		Guid keyGuid = Guid.Empty;
		
		if(!string.IsNullOrEmpty(keyAttribute))
		{
		// The key may be an integer id or a GUID; ParseInt returning -1 sends the same text to
		// ReadGuid.
		keyAttributeId = this.Activity.ParseInt(keyAttribute);
		
		this.Log("cKeyAttributeId = " + keyAttributeId.ToString() + " instring(" + keyAttribute);
			if(keyAttributeId == -1)
			{
				keyGuid = this.Activity.ReadGuid(keyAttribute);
			}
		}
		
		
	string linkAttributeName = this.ReadAttribute(
			"PhotoLinkGroupAttributeName", "");
		
		string photoLinkGroupCode =
			this.ReadAttribute(
			"PhotoLinkGroupAttributeCode", "Data");
			
		// A positive value here means the site has a linked scale, and the site-ownership filters
		// below are then skipped.
		int linkedScaleId = ConfiguredApplication.Instance.Store.GetItemInt(
			this.siteId, photoLinkGroupCode, -1);
			
		bool noLinkedScale = linkedScaleId <= 0;
			
		if(isOmit == false)
		{
			if(noLinkedScale == true && keyAttributeId <= 0)
			{
				this.Log("No key found on site, returning without activating extension");
				return;
			}
			
			// With IsOmit, keyScaleId becomes -1 and the whole block below is skipped, so only the
			// removal above has an effect.
			this.keyScaleId = noLinkedScale == false ? linkedScaleId
				: ConfiguredApplication.Instance.Store.FindRecordById(
					keyAttributeId).GetInt("ScaleId", -1);
		}
		else
		{
			this.keyScaleId = -1;
		}

		this.Log("EntityScribbleZoom = " + this.keyScaleId.ToString()
			+ ", SiteId = " + this.siteId.ToString()
			+ ", storedFileName = " + this.pageImage.Index.ToString()
			+ ", attributeValue = " + keyAttribute);
		
		if(this.keyScaleId > 0)
		{
		// Read as "IsKeyPointAllowed.CacheDefaultData" through keyPrefix; a missing or empty list
		// is reported and stops the build.
		int cacheId = this.GetIntAttribute(
			this.keyPrefix + ".CacheDefaultData", -1);
			
		if(cacheId < 0)
		{
			ConfiguredApplication.ShowMessage("Error: Key not specified");
				return;
		}

		EntryList cacheEntries = ConfiguredApplication.Instance.Store.GetEntries(cacheId);
		if(cacheEntries == null || cacheEntries.Count == 0)
		{
			ConfiguredApplication.ShowMessage("Error: Key has no options");
				return;
		}
		
		// Only a full rebuild subscribes to live updates; merges come from those updates, so
		// subscribing again there is avoided.
		if(mergeOnly == false)
			this.SubscribeToKey(this.keyScaleId);
		
		Guid entityGuid = ConfiguredApplication.Instance.Store.GetPageGuid(
		this.pageImage.Index);
		
		string linkCode = AnnotationImages.PrimaryTag;
		
		OrderedSection linkContext  
			= AnnotationImages.BuildResolution(cacheEntries,
				linkCode, ConfiguredApplication.Instance.Store);
		OrderedDictionary linkOptions = linkContext.Entries;
		// Without a resolved key there is nothing to resolve callback GUIDs against, so no markers
		// are produced.
		if(linkContext.Key == Guid.Empty)
			return;
		
		Collection<string> linkedCodes = new Collection<string>();
		if(this.Layout != null)
		{
			// Collects the distinct non-empty link values from this layout's child documents;
			// options whose id is in this set get the JazzCode attribute.
			List<Guid> linkedGuids
			 = ConfiguredApplication.Instance.Store.ListChildIds(
			this.Layout.ContextId2);
			
			if(linkedGuids != null)
			foreach(Guid linkedGuid in linkedGuids)
			{
				XmlDocument linkedDocument = ConfiguredApplication.Instance.Store.LoadDocument(linkedGuid);
				if(linkedDocument != null)
				{
					XmlAttribute linkAttribute = linkedDocument.SelectSingleNode(StringDecoder.DecodeString(102376)) as XmlAttribute;
					if(linkAttribute != null)
					if(!string.IsNullOrEmpty(linkAttribute.Value))
					{
						if(!linkedCodes.Contains(linkAttribute.Value))
							linkedCodes.Add(linkAttribute.Value);
					}
				}
			}
		}
		
		string captionAttribute = this.ReadAttribute(
				"LinkKeyGoesOnAttributeValue", AnnotationImages.SecondaryTag);
		
		XmlDocument aDoc = new XmlDocument();
		// Root of the option list. Its Class is the key-point extender class, which lets
		// ShapeFactory build the matching extender type.
		aDoc.LoadXml("<ScribbleLinkOption KeyDependent=\"1\" />");
		aDoc.DocumentElement.SetAttribute("Class", "", StringDecoder.DecodeString(97959));
		
		EntryList defaultItems = 
			ConfiguredApplication.Instance.Store.GetEntries(this.keyScaleId);
		this.Log("mEntityCacheDefaultItem.mItemsCollection.Count= " + defaultItems.Count.ToString());
			
		Dictionary<int, string> callbackCodes = new Dictionary<int, string>();
		
		int maxCodedOptions = this.GetIntAttribute("MaximumCodedOptions",
			-1);
			
		// When the option count reaches the limit, pins start hidden: with a limit of 50, 50 or 60
		// entries hide them and 49 keeps them.
		if(maxCodedOptions != -1)
		if(defaultItems.Count >= maxCodedOptions)
			imageView.AllPinsVisible = false;
		
		foreach(ConfigEntry entry in defaultItems)
		{
			// Entries other than the key are skipped only when includeAll is false.
			if(keyAttributeId > 0)
			if(entry.Id != keyAttributeId)
			if(!includeAll)
			{
				this.Log("Skipping AttrbuteValue because it is not relevant: AttributeId = " + entry.Id.ToString());
				continue;
			}
		
			
			ItemRecord2 record = 
				ConfiguredApplication.Instance.Store.FindRecordById(entry.Id);
				
			// Without a linked scale a record must belong to this image, either through its SiteId
			// or through a GuidEntityCode equal to the page GUID. Records that match neither are
			// skipped.
			if(noLinkedScale == true)
			{
				
				int recordSiteId = record.GetInt("SiteId", -1);
				
				if(recordSiteId <= 0)
				{
					string guidEntityCode = record.ReadAttribute("GuidEntityCode", "");
					if(!string.IsNullOrEmpty(guidEntityCode))
					{
						this.Log("SiteId inferred from Guid option attribute");
						// new Guid throws FormatException when the text is not a GUID.
						if((new Guid(guidEntityCode)) == entityGuid)
							recordSiteId = this.pageImage.Index;
					}
					
				}
				
				if(recordSiteId <= 0
				|| recordSiteId   != this.pageImage.Index)
				{
					this.Log("Skipping AttrbuteValue because it is not relevant: AttributeId = " + entry.Id.ToString()
					 + " but Site is " + recordSiteId.ToString());
					continue;
				}
			}
			
			// Only records with both X and Y properties become markers, since the position comes
			// from them.
			if(record.Properties != null)
			if(record.Properties.ContainsKey("X"))
			if(record.Properties.ContainsKey("Y"))
			{
				XmlElement aItem = aDoc.CreateElement("Option");
				aDoc.DocumentElement.AppendChild(aItem);

				string caption = record.Name;
				// A configured caption attribute overrides the record name when the record has it.
				if(!string.IsNullOrEmpty(captionAttribute))
				{
					caption = record.ReadAttribute(captionAttribute, caption);
				}
				
				aItem.SetAttribute("Caption", caption);
				aItem.SetAttribute(
					"X", record.Properties["X"] as string
				);
				aItem.SetAttribute(
					"Y", record.Properties["Y"] as string
				);
				
				aItem.SetAttribute(
					"Number", (entry.Id).ToString()
				);
				
				if(linkedCodes.Contains(
					(entry.Id).ToString()))
				{
					aItem.SetAttribute("JazzCode", "89F8F4B0-447B-3851-A95B-2236107040CD");
				}
				
				// Integer entries pass their id and Guid.Empty; the second loop passes -1 and the
				// choice GUID. callbackCodes is shared between the two loops.
				Guid callbackGuid = AnnotationImages.ResolveCachedGuid(
					record,
					entry.Id,
					Guid.Empty,
					keyAttributeId,
					keyGuid,
					linkOptions,
					captionAttribute,
					callbackCodes,
					linkCode,
					ConfiguredApplication.Instance.Store);
				if(callbackGuid != Guid.Empty)
				{
					aItem.SetAttribute("GuidCallbackData", callbackGuid.ToString());
				}
				
				this.Log("Building optionXml: " + record.Properties["X"].ToString());

			}
		}
		
		// Second source of markers: GUID-keyed child entries of the key scale, filtered the same
		// way but without checking for X and Y.
		Collection<ChildEntry> dependentChoices =
		ConfiguredApplication.Instance.Store.FindPageInfos(
		
		this.keyScaleId, null);
		this.Log("mEntityCacheScribbleLinkDependentOptionAttributes.mItemsCollection.Count= " + dependentChoices.Count.ToString());
			
		foreach(ChildEntry choice in dependentChoices)
		{
			if(keyAttributeId > 0)
			if(choice.Id != keyGuid)
			if(!includeAll)
			{
				this.Log("Skipping AttrbuteValue because it is not relevant: AttributeId = " + choice.Id.ToString());
				continue;
			}
		
			ItemRecord2 record = 
				ConfiguredApplication.Instance.Store.FindRecordByGuid(choice.Id);
			
			if(noLinkedScale == true)
			{
				int recordSiteId = record.GetInt("SiteId", -1);
				if(recordSiteId <= 0)
				{
					string guidEntityCode = record.ReadAttribute("GuidEntityCode", "");
					if(!string.IsNullOrEmpty(guidEntityCode))
					{
						this.Log("SiteId inferred from Guid option attribute");
						if((new Guid(guidEntityCode)) == entityGuid)
							recordSiteId = this.pageImage.Index;
					}
					
				}
				
				if(recordSiteId <= 0
				|| recordSiteId   != this.pageImage.Index)
				{
					this.Log("Skipping AttrbuteValue because it is not relevant: AttributeId = " + choice.Id.ToString()
					 + " but Site is " + recordSiteId.ToString());
					continue;
				}
			}
			
				XmlElement aItem = aDoc.CreateElement("Option");
				aDoc.DocumentElement.AppendChild(aItem);
				
				string caption = record.Name;
				if(!string.IsNullOrEmpty(captionAttribute))
				{
					caption = record.ReadAttribute(captionAttribute, caption);
				}				
				
				aItem.SetAttribute("Caption", caption);
				aItem.SetAttribute("X", record.Properties["X"] as string);
				aItem.SetAttribute(
					"Y", record.Properties["Y"] as string
				);
				
				aItem.SetAttribute(
					"Number", choice.Id.ToString()
				);
				
				if(linkedCodes.Contains(
					choice.Id.ToString()))
				{
					aItem.SetAttribute("JazzCode", "89F8F4B0-447B-3851-A95B-2236107040CD");
				}
				
				Guid callbackGuid = AnnotationImages.ResolveCachedGuid(
					record,
					-1,
					choice.Id,
					keyAttributeId,
					keyGuid,
					linkOptions,
					captionAttribute,
					callbackCodes,
					linkCode,
					ConfiguredApplication.Instance.Store);
				if(callbackGuid != Guid.Empty)
				{
					aItem.SetAttribute("GuidCallbackData", callbackGuid.ToString());
				}
				
				this.Log("Building optionXml: " + record.Properties["X"].ToString());
		}
		
		if(mergeOnly == false)
		{
			// Passing true replaces the existing extender; SelectButton(-1) starts with no marker
			// selected.
			IMapTool extender = ShapeFactory.CreateShapeFromXml(aDoc.DocumentElement, this.imageView, false, this.Element, true);
			this.imageView.AddExtender(extender, true);
			extender.SelectButton(-1);
			return;
		}
		
		this.imageView.MergeMarkersIntoLiveDrawingExtender(aDoc.DocumentElement);
		}
		}
		
		/// <summary>
		/// Registers HandleLiveUpdate for changes to the key scale; HandleLiveUpdate re-arms itself
		/// through Navigator.Continue.
		/// </summary>
		private void SubscribeToKey(int keyId)
		{
			Navigator.Export(
				ConfiguredApplication.Instance.AppState,
					this.Activity,
					new SyncUpdateHandler(this.HandleLiveUpdate),
					"LinkKeyGoesOnAttributeName", keyId, 0);
		}
		
		/// <summary>
		/// Callback for key-scale updates. A Refresh not yet processed updates the sync indicator
		/// (and for IsOmit merges the new markers), re-arms the subscription and marks the args
		/// processed so a repeated delivery does nothing. Any exception is logged, not rethrown.
		/// </summary>
		public void HandleLiveUpdate(string message, UiCallbackDispatcher args)
		{
			try
			{
			if(TypeCodeChecks.IsTextLikeType(args.Status))
			{
				if(args.Status == ColumnKind.Refresh)
				{
					if(!args.Processed)
					{
						if(this.imageView != null && this.imageView.ExclusiveLiveDrawingMode)
						{
							// Positive outcomes mean the key data changed. IsOmit fields merge the
							// markers straight away and clear the indicator; other fields only
							// show that updates are waiting.
							if(args.Kind.TotalOutcomes > 0)
							{
								this.imageView.SetSyncIndicatorHaveUpdates();
								
								if(this.GetBoolAttribute("IsOmit", false))
								{
									this.LoadKeyOptions(true, true);
									this.imageView.SetSyncIndicatorOff();
								}
							}
							else if(this.imageView != null)
							if(this.imageView.ExclusiveLiveDrawingMode)
								this.imageView.SetSyncIndicatorOff();
						}
							
						int keyId =
							this.GetIntAttribute(
							"LinkKeyGoesOnAttributeName", -1);
							
				// A negative or absent attribute ends the subscription chain.
				if(keyId >= 0)
				Navigator.Continue(
					ConfiguredApplication.Instance.AppState,
					args,
					this.Activity,
					new SyncUpdateHandler(this.HandleLiveUpdate),
					keyId
					);
					
						args.Processed = true;
					}
				}
			}
			else if(args.Status == ColumnKind.SetEntityObjectName && this.imageView != null)
			{
				if(this.imageView.ExclusiveLiveDrawingMode)
					this.imageView.SetSyncIndicatorOn();
			}
			}
			catch(Exception ex)
			{
				Misc.WriteLog(ConfiguredApplication.Instance.DataDirectory, "Exception: " + ex.ToString());
			}
		}
		
		/// <summary>
		/// Callback after a refresh request. The indicator shows pending updates if any
		/// AttributeValue, Entity or AttributeCodedValueId line has a positive integer as its
		/// second ':'-separated field, and otherwise turns off. Only exclusive live-drawing mode
		/// touches the indicator.
		/// </summary>
		public void HandleLiveMessage(string message, UiCallbackDispatcher args)
		{
			try
			{
			if(args.Status == ColumnKind.SetEntityObjectName)
			{
				if(this.imageView != null && this.imageView.ExclusiveLiveDrawingMode)
					this.imageView.SetSyncIndicatorOn();
			}
			else if(args.Status == ColumnKind.Refresh)
			{
				if(this.imageView != null && this.imageView.ExclusiveLiveDrawingMode)
				{
				StringEnumerator lines
					= Storage.ConfigXmlBuilder.SplitToCollection(
							message, "Refresh", "", '\n', true).GetEnumerator();
				while(lines.MoveNext())
				{
					string line = lines.Current;
					if(line.StartsWith("AttributeValue[") || line.StartsWith("Entity[")
						|| line.StartsWith("AttributeCodedValueId["))
					{
						StringCollection parts = Storage.ConfigXmlBuilder.SplitToCollection(
							line, "", "", ':', true);
						
						if(parts.Count > 1)
						{
							if(ViewHelpers.ParseIntOrDefault(parts[1], -1) > 0 && this.imageView != null)
							{
								if(this.imageView.ExclusiveLiveDrawingMode)
								{
									this.imageView.SetSyncIndicatorHaveUpdates();
									// The first matching line is enough, so the method returns
									// before the indicator is turned off.
									return;
								}
							}
						}
					}
				
				}
					
					if(this.imageView != null)
						if(this.imageView.ExclusiveLiveDrawingMode)
							this.imageView.SetSyncIndicatorOff();
				}
			}
			else if(args.Status == ColumnKind.GetEntityObject && this.imageView != null && this.imageView.ExclusiveLiveDrawingMode)
			{
				this.imageView.SetSyncIndicatorOff();
			}
			}
			catch(Exception ex)
			{
				Misc.WriteLog(ConfiguredApplication.Instance.DataDirectory, "Exception: " + ex.ToString());
			}
		}

		/// <summary>
		/// With an ImageSize attribute the image is placed at the left edge below the caption
		/// instead of using the standard captioned layout, so it can be wider than the normal
		/// widget column.
		/// </summary>
		public override void LayoutItem(int top, int width)
		{
			if(this.xmlElement.GetAttribute("ImageSize") != "")
			{
				int desiredY = top;
				
				if(this.PrefixView != null)
				{
					ViewHelpers.SetPosition(
					this.PrefixView, App.Layout.Margin, top);
					desiredY = this.PrefixView.Bottom + App.Layout.Margin;
				}
				ViewHelpers.SetPosition(
						this.MainView, 0, desiredY);
			}
			else
			{
				this.arrangeCaptionedWidget(top, this.PrefixView,
				this.MainView, width, true, false, true);
			}
		}
		
		public override void OnBindComplete()
		{
		
		ViewHelpers.LogInfo("PgeScribbleObjectView", "PgeScribbleObjectView.Activated (pre Base) {");
		
			if(this.imageView != null)
			{
				// Bitmaps are released before the base binding runs; the image is decoded again on
				// the next UpdateSelection.
				this.ClearBitmaps();
			}
			
			base.OnBindComplete();
		
		}
		
		/// <summary>
		/// Expects imageView to be non-null.
		/// </summary>
		public void ClearBitmaps()
		{
			this.Log("PgeScribbleObjectView: resetting bitmap");
			this.imageView.SetBaseImage(null);
			this.imageView.Overlay = null;
			this.imageView.ClearOptionExpanderImages();
		}
		
		/// <summary>
		/// Snapshots the current state into scribbleBackground and drops the bitmap. Setting
		/// isDataModified makes later BuildXml calls return this snapshot until the image reloads.
		/// If the flag was already set, BuildXml returns the existing cached element, so the
		/// snapshot is that element.
		/// </summary>
		public void ApplyState(XmlDocument document)
		{
			ViewHelpers.LogInfo("PgeScribbleObjectView",
				"OptionData Post ");
			
			if(this.imageView != null)
			{
				this.scribbleBackground = this.BuildXml(document);
				if(this.scribbleBackground != null)
				ViewHelpers.LogInfo("PgeScribbleObjectView", "New Xml is" + this.scribbleBackground.OuterXml);
				else
				ViewHelpers.LogInfo("PgeScribbleObjectView", "New Xml is null");
				
				this.imageView.SetBaseImage(null);
				this.imageView.Overlay = null;
				this.isDataModified = true;
			}
		}
		
		public void ApplyPopupResult(XmlDocument result)
		{
			ViewHelpers.LogInfo("PgeScribbleObjectView",
				"OnOptionDialogResult");
			if(this.imageView != null)
			{
				this.imageView.SetPopupResultForOptionExtender(result);
			}
		}
		
		/// <summary>
		/// Entry point for the view's dialog launcher. "&lt;Options" payloads offer a choice or
		/// select the single option directly; any other data opens an edit activity. Calls are
		/// ignored while ShowProgress is set by a launch already in progress.
		/// </summary>
		public void OnOptionsReceived(string data)
		{
			if(this.Activity.ShowProgress)
				return;
		
		if(data.StartsWith("<Options"))
		{
			// The document and image state are saved first so they survive the activities that
			// follow.
			if(this.Activity is XmlDocumentActivity)
			{
				((XmlDocumentActivity)this.Activity).PersistDocument();
			}
			this.PersistImageState();
			
			this.optionsDocument = new XmlDocument();
			this.optionsDocument.LoadXml(data);
			int optionCount = this.optionsDocument.SelectNodes("Options/Option").Count;
			
			// Several options: for each cache entry without a LinkGuidValue, a button row and a
			// list of the options are added below the item, and this field is disabled until
			// OnLocationClick or OnCloseOptions re-enables it.
			if(optionCount > 1)
			{
				
				CacheItem cacheItem
					= ConfiguredApplication.Instance.Store.GetCacheItem(this.Layout.ContextId2);
					
				int cacheId = 
					XmlHelper.GetIntAttribute(cacheItem.Element, 
					"CacheDefaultData", -1);
					
				if(cacheId > 0)
				{
					foreach(ConfigEntry entry in ConfiguredApplication.Instance.Store.GetEntries(cacheId))
					{
						if(XmlHelper.ReadAttribute(Storage.ConfigXmlBuilder.BuildXmlDocument(ConfiguredApplication.Instance.Store.FindRecordById(entry.Id)).DocumentElement,
							"LinkGuidValue", "") == "")
						{
							string defaultValue = ConfiguredApplication.Instance.Store.GetItemValue(
								entry.Id, "AttributeScaleDefaultValue");
								
							
							Collection<object> items = new Collection<object>();
							
							foreach(XmlElement optionElement in this.optionsDocument.SelectNodes("Options/Option"))
							{
								int number = XmlHelper.GetIntAttribute(optionElement, 
									"Number", -1);
								Guid callbackGuid = XmlHelper.GetGuidAttribute(optionElement, 
									"GuidCallbackData");
									
								
								// Integer-numbered options become ConfigEntry items, GUID options
								// become ChildEntry items, and options with neither are left out.
								if(number != -1)
									items.Add(new ConfigEntry(number, ""));
								else if(callbackGuid != Guid.Empty)
									items.Add(new ChildEntry(callbackGuid, ""));
									
							}				
							
							XmlElement aNewElement = this.FindElement("IndicativeHint");
							
							this.AddOptionElement(aNewElement, "L Location");
							
							this.AddOptionElement(aNewElement, "L Action");
							
							EventHandler[] handlers = new EventHandler[]
							{
								new EventHandler(this.OnLocationClick),
								new EventHandler(this.OnCloseOptions)
							};
							this.buttonGrid = this.Item.AddButtonElement(aNewElement, handlers);
							
							XmlElement aPropertiesSheet = this.Activity.ToXmlElement();
							
							this.optionList = new XmlListControl(
								this.Item, aPropertiesSheet, items,
								new EventHandler<Android.Widget.AdapterView.ItemClickEventArgs>(this.OnOptionItemClick),
								defaultValue,
		      false, // auto size bottom
		
							WorkOrderActivity2.GetEntries(cacheItem),
							false);
							
		
							this.Item.Children.Add(this.optionList);
		
							this.SetEnabledState(false);
							
							this.Root.MoveBefore(
									this.Item
								);
						}
					}
				}
			}
			else
			{
				// One option is selected straight away; none opens the construction template.
				if(optionCount == 1)
				{
					XmlElement aElem = this.optionsDocument.SelectSingleNode("Options/Option") as XmlElement;
					
					this.SelectOption(aElem);
				}
				else
				{
					this.OpenConstructionTemplate();
				}
			}
		}
		else
		{
			
			// Set before launching so that further option callbacks are ignored until the activity
			// returns.
			this.Activity.ShowProgress = true;
			ConfiguredApplication.Instance.StartEditActivity(
					this.Activity, "", this.Layout.ContextId, this.Name,
					this.CountPreviousSiblings(), this.Root.Level, data, -1, -1,
					Guid.Empty,
					this.keyScaleId, this.Template.SecondaryId, this.Template.SourceId);
		}
		}
		
		private void AddOptionElement(XmlElement parentElement, string caption)
		{						
			XmlElement aElem = this.FindElement("OPTION");
			aElem.SetAttribute("Caption", caption);
			parentElement.AppendChild(aElem);
		}
		
		/// <summary>
		/// Needs a positive ConstructionPopupTemplateId. The template opens only if ValidatePages
		/// agrees, and OpenPopupTemplate loads it from the view's PopupTemplateId.
		/// </summary>
		private void OpenConstructionTemplate()
		{
			int constructionTemplateId =
								this.GetIntAttribute("ConstructionPopupTemplateId", -1);
			if(constructionTemplateId <= 0)
				return;
		
			this.imageView.PopupTemplateId = constructionTemplateId;
			
			int templateId = constructionTemplateId;
			
				if(templateId > 0)
				{
					this.popupTemplateId = templateId;
					if(ConfiguredApplication.theApp.ValidatePages(this.Activity, templateId, this))
						this.OpenPopupTemplate();
				}
		}
		
		/// <summary>
		/// Loads the template by the view's PopupTemplateId but passes popupTemplateId to the edit
		/// activity; OpenConstructionTemplate sets both to the same value. Nothing opens when the
		/// template or its node is missing.
		/// </summary>
		public void OpenPopupTemplate()
		{					
			XmlDocument aDoc = ConfiguredApplication.Instance.Store.LoadPopupTemplate(
				this.imageView.PopupTemplateId);
								
			if(aDoc != null)
			{
				XmlElement aElem = aDoc.SelectSingleNode(StringDecoder.DecodeString(104003)) as XmlElement;
				
				if(aElem != null)
				{
					string templateXml = aElem.OuterXml;
					
					this.Activity.ShowProgress = true;
					ConfiguredApplication.Instance.StartEditActivity(
					this.Activity, "", this.Layout.ContextId, this.Name,
					this.CountPreviousSiblings(), this.Root.Level, templateXml, this.popupTemplateId, -1, Guid.Empty,
					this.keyScaleId,
					this.Template.SecondaryId, this.Template.SourceId);
			}
			}
		}

		/// <summary>
		/// Reads X and Y from the options root (-1 when absent), places a temporary icon there, and
		/// disables the chooser while this field is re-enabled.
		/// </summary>
		private void OnLocationClick(object sender, EventArgs e)
		{
		float x = XmlHelper.GetFloatAttribute(this.optionsDocument.DocumentElement, "X", -1.0f);
		float y = XmlHelper.GetFloatAttribute(this.optionsDocument.DocumentElement, "Y", -1.0f);
							
		this.imageView.CreateTemporaryIcon(new FloatPoint(
			x, y));
		
		this.optionList.SetEnabledState(false);
		this.buttonGrid.SetEnabledState(false);
		this.SetEnabledState(true);
		
		this.Root.MoveBefore(this.Item);
		}
		
		/// <summary>
		/// Safe to call when the chooser was never shown, which is why the live-drawing and dialog
		/// paths call it with null arguments.
		/// </summary>
		private void OnCloseOptions(object sender, System.EventArgs e)
		{
			if(this.optionList != null)
			{
			this.Item.Children.Remove(this.optionList);
			this.optionList.DetachViews();
			this.optionList = null;
			}
			if(this.buttonGrid != null)
			{
			this.Item.Children.Remove(this.buttonGrid);
			this.buttonGrid.DetachViews();
			this.buttonGrid = null;
			}

			this.SetEnabledState(true);
			

			this.Root.MoveBefore(this.Item);
		}

		/// <summary>
		/// Maps the tapped grid item back to its option: an int tag matches Number, a Guid tag
		/// matches GuidCallbackData. Every matching option is selected.
		/// </summary>
		private void OnOptionItemClick(object sender, EventArgs e)
		{
			CheckableGridView gridView = sender as CheckableGridView;
			
			if(gridView != null)
			{
			if(this.optionsDocument != null)
			{
			int position = gridView.SelectedPosition;
			if(position != -1)
			{
				ItemGroup item = gridView.Items[position];
				
				if(item != null)
				{
					int selectedNumber = -1;
					if(item.Tag is int)
						selectedNumber = (int) item.Tag;
					Guid selectedGuid = Guid.Empty;
					if(item.Tag is Guid)
						selectedGuid = (Guid) item.Tag;
					foreach(XmlElement optionElement in this.optionsDocument.SelectNodes("Options/Option"))
					{
						int number = XmlHelper.GetIntAttribute(optionElement, "Number", -1);
						Guid callbackGuid = XmlHelper.GetGuidAttribute(optionElement, "GuidCallbackData");
						if(
							(
							number != -1
							&&
							number == selectedNumber
							)
							||
							(
							callbackGuid		!= Guid.Empty
							&&
							callbackGuid == selectedGuid
							)
							
						)
							SelectOption(optionElement);
					}
				}
			}
			}
			}
		}
		
		/// <summary>
		/// Needs a positive Number or a GUID and a positive NamedPopupTemplateId. It marks the
		/// chosen icon at X and Y (0 when absent) and opens the named popup filled for that option,
		/// passing -1 as the template id.
		/// </summary>
		private void SelectOption(XmlElement optionElement)
		{
			int number = XmlHelper.GetIntAttribute(optionElement, "Number", -1);
			Guid callbackGuid = XmlHelper.GetGuidAttribute(optionElement, "GuidCallbackData");
			
							float x = XmlHelper.GetFloatAttribute(optionElement, "X", 0f);
							float y = XmlHelper.GetFloatAttribute(optionElement, "Y", 0f);
							
							if(number > 0
							|| callbackGuid != Guid.Empty)
							{
								int newTemplateId = -1; // NewPopupTemplate
								
								int namedTemplateId = this.GetIntAttribute(
									"NamedPopupTemplateId", -1);
								if(namedTemplateId <= 0)
									return;
									
								this.imageView.PopupTemplateId = namedTemplateId; 
								
								string popupXml = BuildPopupXml(
									this.imageView.PopupTemplateId, number, callbackGuid);
									
								this.imageView.OneIconSelectedEitherWithOneTapOrFromChoice(new FloatPoint(
									 x, y
								), number, callbackGuid
								);
								
									this.Activity.ShowProgress = true;
									ConfiguredApplication.Instance.StartEditActivity(
							this.Activity, "", this.Layout.ContextId, this.Name,
							this.CountPreviousSiblings(), this.Root.Level, popupXml, newTemplateId, -1,
							Guid.Empty,
							this.keyScaleId,
							this.Template.SecondaryId, this.Template.SourceId);
							}
		}
		
		/// <summary>
		/// Returns the template's node XML with the option element tagged by the id (positive) or
		/// otherwise the GUID, plus its data-source count. Returns null when the template or node
		/// is missing; the template comes back unchanged when it has no option element.
		/// </summary>
		public static string BuildPopupXml(int templateId, int attributeId, Guid attributeGuid)
		{
			string optionElementName = StringDecoder.DecodeString(104053);
			
			XmlDocument templateDocument = ConfiguredApplication.Instance.Store.LoadPopupTemplate(templateId);
			
			if(templateDocument != null)
			{
				XmlElement templateElement = templateDocument.SelectSingleNode(StringDecoder.DecodeString(104003)) as XmlElement;
				
				if(templateElement != null)
				{
					XmlElement optionElement = templateElement.SelectSingleNode(string.Format(
					StringDecoder.DecodeString(104064),
					optionElementName)) as XmlElement;
				
				if(optionElement != null)
				{
					optionElement.SetAttribute("JazzCode", (attributeId > 0) ? attributeId.ToString() : attributeGuid.ToString());
					int dataSource = (attributeId > 0) ?
						ConfiguredApplication.Instance.Store.ConfigStore.GetCountByName(attributeId.ToString())
						: ConfiguredApplication.Instance.Store.ConfigStore.GetCountByName(attributeGuid.ToString());
						
					optionElement.SetAttribute("NamedDataSource", dataSource.ToString());
				}
				
				return templateElement.OuterXml;
			}
			}
			return null;
		}
		
		/// <summary>
		/// Saves only when there is a real image index (&gt; 0), a state object and a loaded base
		/// image; LoadBackgroundImage reads the saved state back by the same index.
		/// </summary>
		public void PersistImageState()
		{
			if(this.pageImage != null)
			{
				if(this.pageImage.Index > 0)
				{
				if(this.imageView.ImageState != null && this.imageView.BaseImage != null)
					ConfiguredApplication.Instance.SaveSettingsDocument(this.pageImage.Index, this.imageView.ImageState);
				}
			}
		}
		
		/// <summary>
		/// Handles a drawing against a settings document. A KeyAttributeCode value asks for a toast
		/// and a KeyAttributeId value asks for the template dialog; otherwise each valid
		/// AttributeScale element creates or updates store entries. Non-positive settingsId or
		/// scaleId, or missing settings, give an all-false result.
		/// </summary>
		public static ScribbleElement.ScribbleLoadResult LoadScribbles(int entityId,
Guid entityGuid,
int settingsId, XmlDocument document, IntPoint position,
ListItemRecord context, int contextId, XmlDocument targetDocument,
int scaleId, LocationActivity activity,
ScribbleElement element)
		{
			if(settingsId <= 0 || scaleId <= 0)
				return new ScribbleElement.ScribbleLoadResult();
			SettingsDocument2 settings = SettingsDocument2.FromId(
				settingsId);
				
			if(settings == null)
				return new ScribbleElement.ScribbleLoadResult();
			
			XmlNodeList scaleElements = settings.SelectNodes("AttributeScales/AttributeScale");
			FormXmlProcessor processor = 
				new FormXmlProcessor(settings, document, Guid.Empty);
			processor.Context = context;
			bool updated = false;
			Guid targetGuid = Guid.Empty;
			Guid createdGuid = Guid.Empty;
			
			if(!string.IsNullOrEmpty(processor.ReadValue("KeyAttributeCode", 0, -1)))
			{
				return new ScribbleElement.ScribbleLoadResult(true, Guid.Empty, false);
			}
			
			if(!string.IsNullOrEmpty(processor.ReadValue("KeyAttributeId", 0, -1)))
			{
				return new ScribbleElement.ScribbleLoadResult(false, Guid.Empty, false, true);
			}
			
			foreach(XmlElement scaleElement in scaleElements)
			{
				if(processor.ValidateAttributes(scaleElement, activity))
				{
					string elementName = scaleElement.Name;
					
					// Existing entities get a new entry written into the target document;
					// non-positive entity ids and failed creations are skipped.
					if(elementName == "AttributeCode")
					{
						if(entityId <= 0)
							continue;
						
						Guid entryGuid = processor.CreateEntry(scaleElement, entityId, contextId, activity);
						if(entryGuid == Guid.Empty)
							continue;
						
						FormXmlProcessor.WriteDocument("AttributeScale", entityId, 
							entryGuid,
							targetDocument,
							contextId);
						updated = true;
					}
					else if(elementName == StringDecoder.DecodeString(104379))
					{
						// Position values passed to the store update; the new entry takes X and Y
						// from the drawing point.
						Hashtable values = new Hashtable();
						values.Add("X", position.X);
						values.Add("Y", position.Y);
						values.Add(StringDecoder.DecodeString(104447), position.X);
						values.Add(StringDecoder.DecodeString(104464), position.Y);
						
						// -1 means no entity exists yet, so a code is built and an entry is saved
						// for it before the update.
						if(entityId == -1)
						{
							string codeTemplate = XmlHelper.ReadAttribute(scaleElement, StringDecoder.DecodeString(104481), StringDecoder.DecodeString(104504));
							string code = processor.ExpandTemplate(codeTemplate, null, activity, null);
							
							if(processor.WorkingDocument.SelectNodes("BitJazz.Link[@JazzCode]").Count > 0)
							{
								values.Add(StringDecoder.DecodeString(104592), code);
								XmlAttribute jazzCode = processor.WorkingDocument.SelectSingleNode(
									"BitJazz.Link/@JazzCode") as XmlAttribute;
								if(jazzCode != null)
								{
									values.Add("LinkUnique", jazzCode.Value);
									
									// The second ':' part of the link picks the id source.
									// "x:FootPath" with SourceId 12 gives "FootPath12"; unknown
									// kinds add nothing.
									string[] codeParts = jazzCode.Value.Split(':');
									if(codeParts.Length > 1)
									{
										string linkKind = codeParts[1];
										string linkPrefix = "";
										int linkId = -1;
										if(linkKind == "IncomingJunction")
										{
											linkPrefix = "IncomingJunction";
											linkId = processor.Context.SecondaryId;
										}
										else if(linkKind == "FootPath")
										{
											linkPrefix = "FootPath";
											linkId = processor.Context.SourceId;
										}
										else if(linkKind == "Conduit")
										{
											linkPrefix = "Conduit";
											linkId = ConfiguredApplication.Instance.CurrentUser.UserId;
										}
										if(!string.IsNullOrEmpty(linkPrefix))
										{
											values.Add(StringDecoder.DecodeString(104787), linkPrefix + linkId.ToString());
										}
									}
								}
							}
							else
							{
								string codeKind = XmlHelper.ReadAttribute(scaleElement, StringDecoder.DecodeString(94874), "");
								string expandedCode;
								// parentCode is "" unless the kind is FCAim or FCAdj, so the
								// NextFreeNumber branch below then numbers from an empty parent.
								if(codeKind != "FCAim" && codeKind != "FCAdj")
									expandedCode = "";
								else
									expandedCode = processor.ExpandTemplate(codeTemplate, null, activity, null);
								string parentCode = expandedCode;
								
								// For a code like "AB-7" the part after '-' is re-padded: FCAim
								// gives "AB000007", FCAdj gives "AB00000007", and FCAdj with 250
								// gives "AB00000250". Other kinds give "AB00007".
								string[] sequenceParts = code.Split('-');
								if(sequenceParts.Length > 1)
								{
									int sequence = ViewHelpers.ParseIntOrDefault(
										sequenceParts[1], -1);
									if(sequence != -1)
									{
										code = sequenceParts[0] + "0000";
										if(codeKind == "FCAim")
										{
											if(sequence < 10)
												code += "0";
										}
										else if(codeKind == "FCAdj")
										{
											if(sequence < 10)
												code += "0";
											if(sequence < 100)
												code += "0";
											if(sequence < 1000)
												code += "0";
										}
										
										code += sequence.ToString();
									}
								}
								else if(!string.IsNullOrEmpty(codeKind))
								{
									// Codes without '-' take the next free number under the
									// parent, e.g. parent "P1" with FCAim and sequence 3 gives
									// "P103".
									int sequence = ConfiguredApplication.Instance.Store.NextFreeNumber(
										parentCode,
										scaleId);
									code = parentCode;
									if(codeKind == "FCAim")
									{
										if(sequence < 10)
											code += "0";
									}
									else if(codeKind == "FCAdj")
									{
										if(sequence < 10)
											code += "0";
										if(sequence < 100)
											code += "0";
										if(sequence < 1000)
											code += "0";
									}
									
									code += sequence.ToString();
								}
							}
							
							// Only the first new-entity element saves an entry; later elements
							// reuse the same GUID.
							if(createdGuid == Guid.Empty)
							{
								createdGuid = ConfiguredApplication.Instance.Store.SaveEntry(scaleId, code, values, null, NuggetFlags.None);
							}
						}
						
						values.Add(StringDecoder.DecodeString(104842), entityId > 0 ? entityId.ToString() : createdGuid.ToString(StringDecoder.DecodeString(104855)));
						Guid updatedGuid = processor.UpdateEntry(scaleElement, contextId, activity, values, element);
						// The first non-empty GUID from an element with this flag becomes the
						// target that closes the activity.
						if(XmlHelper.GetBoolAttribute(scaleElement, StringDecoder.DecodeString(104858), false))
						{
							if(updatedGuid != Guid.Empty && targetGuid == Guid.Empty)
								targetGuid = updatedGuid;
						}
					}
				}
			}
			
			return (new ScribbleElement.ScribbleLoadResult(updated, targetGuid, false));
		}

		private void ConfirmSetTemplate()
		{
			ConfiguredApplication.ShowMessage("New scribble on pge tos - Make sure to OK to save ?", "New scribble on pge tos", DialogTheme.YesNo,
				DialogKind.Question, DialogOptions.DefaultButton2, new EventHandler<DialogClickEventArgs>(this.OnClearConfirmed));
		}
		/// <summary>
		/// -1 is the Android positive-button value. On yes, the pending entity is flagged as a
		/// popup template; if nothing is pending the method returns before the merge. Otherwise the
		/// pending source is cleared, the markers are merged again and the chooser is closed.
		/// </summary>
		public void OnClearConfirmed(object sender, Android.Content.DialogClickEventArgs e)
		{
			if(e.Which == -1)
			{
				if(this.pendingTemplateSource == null)
					return;
			
				ConfiguredApplication.Instance.Store.SetTemplateFlag(pendingTemplateSource, 2, StringDecoder.DecodeString(104053));
			}
				
				this.pendingTemplateSource = null;
				
			
			this.LoadKeyOptions(true, true);
			this.OnCloseOptions(null, null);
			
		}
		
		private static void SetAsPopupTemplate(object source)
		{
			ConfiguredApplication.Instance.Store.SetTemplateFlag(source, 2, StringDecoder.DecodeString(104053));
			
		}
		
		/// <summary>
		/// A Guid is accepted as it is; an int counts only when the store knows a page GUID for it.
		/// </summary>
		private static bool CanSetTemplate(object source)
		{
			if(source is Guid)
				return true;
					
			if(source is int)
				return
				(
					ConfiguredApplication.Instance.Store.GetPageGuid((int) source) != Guid.Empty
				);
					
			return (false);
		}
		
		/// <summary>
		/// Applies LoadScribbles with this field's template, layout and key scale, then acts on
		/// each flag in turn: refresh plus toast, finish with the target GUID, nudger mode, and a
		/// confirmed template set.
		/// </summary>
		public void OnLiveDrawingReceived(int entityId,
Guid entityGuid,
int settingsId, XmlDocument document, IntPoint position)
		{
		ScribbleElement.ScribbleLoadResult result = ScribbleElement.LoadScribbles(
		entityId,
		entityGuid,
		settingsId, document, position, this.Template, 
			this.Layout.ContextId2,
		this.Layout.BaseDocument,
		this.keyScaleId,
		
		this.Activity, this);
						
		
		if(result.ShowToast)
		{
			Navigator.RequestRefresh(
				ConfiguredApplication.Instance.AppState,
					this.Activity,
					new SyncUpdateHandler(this.HandleLiveMessage));
						
			Android.Widget.Toast.MakeText(this.Activity,
				"Please select a valid LEGAL POLYGON, Scale ",
				ToastLength.Short).Show();
		}
		
		if(result.TargetGuid != Guid.Empty)
		{
			this.Activity.Preferences
				= new GuidResult(
					ButtonKind.Cancel,
					 result.TargetGuid);
						
			ViewHelpers.FinishActivity(this.Activity);
			
		}
		
		if(result.NeedsNudge)
		{
			this.imageView.SetAdjustingModeForIcon(entityId, entityGuid);
			this.imageView.InNudgerMode = true;
			this.imageView.Invalidate();
			Android.Widget.Toast.MakeText(this.Activity,
			"Nudger Mode: If required add more icons, then END NUDGER", ToastLength.Long).Show();
			
			OnCloseOptions(null, null);
		}
		
		
		if(result.ShowDialog)
		{
			// A positive entity id takes priority over the GUID as the template source.
			object templateSource = null;
			if(entityId > 0)
			{
				templateSource = entityId;
			}
			else
			{
				templateSource = entityGuid;
			}
			
			if(CanSetTemplate(templateSource))
			{
				this.pendingTemplateSource = templateSource;
				this.ConfirmSetTemplate();
			}
			else
			{
				ConfiguredApplication.ShowMessage("Not able to locate data for setting a pop up template");
			}
		}
		
		}
		
		/// <summary>
		/// Variant without a field instance. The entity id also fills the scale-id slot, so a
		/// non-positive entityId gives an empty result. There is no target document, and the
		/// template flag is set without asking.
		/// </summary>
		public static void ProcessLiveDrawing(int entityId,
Guid entityGuid,
int settingsId, XmlDocument document, IntPoint position,
ListItemRecord context, ScribbleElement element,
FormXmlProcessor processor, LocationActivity activity)
		{
			ScribbleElement.ScribbleLoadResult result = ScribbleElement.LoadScribbles(
		entityId,
		entityGuid,
		settingsId, document, position, context, 
			processor.ContextId2,
		null,
		entityId,
		
		activity, element);			
		
			if(result.ShowToast)
			{
				Navigator.RequestRefresh(
					ConfiguredApplication.Instance.AppState,
					activity, null);
			}
				
			if(result.TargetGuid != Guid.Empty)
			{
				activity.Preferences
					= new GuidResult(
						ButtonKind.Cancel,
						 result.TargetGuid);
						
				ViewHelpers.FinishActivity(activity);
			}
			
			if(result.NeedsNudge)
			{
				ConfiguredApplication.BuildDialog("Restart Nudger", "Please resume this page first", StringDecoder.DecodeString(4936), null);
			}
			
		if(result.ShowDialog)
		{
			object templateSource = null;
			if(entityId > 0)
			{
				templateSource = entityId;
			}
			else
			{
				templateSource = entityGuid;
			}
			
			if(CanSetTemplate(templateSource))
			{
				SetAsPopupTemplate(templateSource);
			}
			else
			{
				ConfiguredApplication.ShowMessage("Not able to locate data for setting a pop up template");
			}
		}
		
		}
		
		
		/// <summary>
		/// Ends adjusting mode before storing the moved icon's X and Y on the entity.
		/// </summary>
		public void OnIconAdjusted(int entityId, Guid entityGuid, IntPoint position)
		{
			this.imageView.SetAdjustingModeForIcon(-1, Guid.Empty);
			ConfiguredApplication.Instance.Store.SetAttributeValue(entityId, entityGuid, "X",
				position.X.ToString());
			ConfiguredApplication.Instance.Store.SetAttributeValue(entityId, entityGuid, "Y",
				position.Y.ToString());
		}
		
		/// <summary>
		/// Fills an extender from its "&lt;overlay&gt;_TemplateId" and
		/// "&lt;overlay&gt;.CacheDefaultData" attributes: photo-link groups from the template
		/// entries, and one cached image per file of each cache entry.
		/// </summary>
		public void RefreshOptionExtender(IMapTool extender)
		{
			int templateId = this.GetIntAttribute(extender.GetOverlayElementName() + "_TemplateId", -1);

			if(templateId > 0)
			{
				EntryList templateEntries
					= ConfiguredApplication.Instance.Store.GetEntries(templateId);
					if(templateEntries != null)
					{
						foreach(ConfigEntry entry in templateEntries)
						{
							string photoLinkGroupCode = ConfiguredApplication.Instance.Store.GetItemValue(entry.Id,  "MobilePhotoLinkGroupAttributeCode");
							
						if(!string.IsNullOrEmpty(photoLinkGroupCode))
						{
							extender.AddPhotoLinkGroup(photoLinkGroupCode);
						}
					}
				}
			}
			
			int cacheId = this.GetIntAttribute(extender.GetOverlayElementName() + ".CacheDefaultData", -1);
			
			if(cacheId > 0)
			{
				EntryList cacheEntries = ConfiguredApplication.Instance.Store.GetEntries(cacheId);
				if(cacheEntries != null)
				{
					bool notSelected = !extender.HasPendingMeasure();
					bool isExpanded = extender.GetIsVisible();
					// A selected (pending) extender that is collapsed is cleared and reset before
					// its images are added again.
					if(!notSelected && !isExpanded)
					{
						extender.ClearImages();
						extender.ResetSelection();
					}
					
					foreach(ConfigEntry entry in cacheEntries)
					{
						Collection<FileEntry> files = ConfiguredApplication.Instance.Store.ConfigStore.MergeEntriesByName(StringDecoder.DecodeString(63949), entry.Id);
						if(files != null)
						{
							foreach(FileEntry file in files)
							{
								string fileName = Misc.BuildFileName(file.FileName, StringDecoder.DecodeString(3782) + file.Id.ToString());
								string filePath = Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, fileName);
								if(!string.IsNullOrEmpty(filePath))
								{
									Bitmap image = ConfiguredApplication.Instance.LoadCachedImage(this.Activity, false, filePath, false);
									if(image != null)
									{
										bool firstFlag = false;
										bool fcAimFlag = false;
										// The two extra flags are read from the record only when
										// nothing is selected; otherwise they stay false.
										if(notSelected)
										{
											XmlDocument recordDocument = Storage.ConfigXmlBuilder.BuildXmlDocument(ConfiguredApplication.Instance.Store.FindRecordById(entry.Id));
											firstFlag = XmlHelper.GetBoolAttribute(recordDocument.DocumentElement, StringDecoder.DecodeString(105573), false);
											fcAimFlag = XmlHelper.GetBoolAttribute(recordDocument.DocumentElement, "FCAim", false);
										}
										extender.AddImage(image, file.Id, entry.Name, !notSelected, firstFlag, fcAimFlag);
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Result of LoadScribbles that callers act on: a toast plus refresh, a target GUID that
		/// ends the activity, nudger mode, and the popup-template dialog.
		/// </summary>
		public class ScribbleLoadResult
		{
			private bool showToast;
			private Guid targetGuid;
			private bool needsNudge;
			private bool showDialog;
			
			/// <summary>
			/// showDialog keeps its default of false.
			/// </summary>
			public ScribbleLoadResult()
			{
				this.showToast = false;
				this.targetGuid = Guid.Empty;
				this.needsNudge = false;
			}
			
			public ScribbleLoadResult(bool showToast, Guid targetGuid, bool needsNudge)
			{
				this.showToast = showToast;
				this.targetGuid = targetGuid;
				this.needsNudge = needsNudge;
				this.showDialog = false;
			}
			
			public ScribbleLoadResult(bool showToast, Guid targetGuid, bool needsNudge, bool showDialog)
			{
				this.showToast = showToast;
				this.targetGuid = targetGuid;
				this.needsNudge = needsNudge;
				this.showDialog = showDialog;
			}
			
			public bool ShowToast
			{
				get
				{
					return this.showToast;
				}
			}
			
			public bool NeedsNudge
			{
				get
				{
					return this.needsNudge;
				}
			}
			
			public Guid TargetGuid
			{
				get
				{
					return this.targetGuid;
				}
			}
			
			public bool ShowDialog
			{
				get
				{
					return this.showDialog;
				}
			}
		}
		
		/// <summary>
		/// Result of LoadBackgroundImage. Reload means the image was reset while its tab was hidden
		/// and decoding is still pending; UpdateSelection keeps isDataModified set only for Reload.
		/// </summary>
		private enum LoadStatus : int
		{
			Loaded = 0,
			Reload = 1,
			NotFound = 2,
		}
	}
}
