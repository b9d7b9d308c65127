/*
 * Shows a bitmap under a matrix transform that the user can pinch-zoom and drag within clamped
 * bounds. On top of it the view draws a scribble bitmap, a delivery scribble, a highlighted
 * overlay with an optional key, the pins of each option extender and a row of option buttons.
 * OnTouchEvent routes each touch using tap mode, scribble mode and the current option extender. A
 * touch can hit a button (ProcessedOption), pan or zoom the matrix, record a stroke into m_points,
 * m_lines and the scribble bitmap, place live-drawing pins, or sample the overlay colour for the
 * touch responder. m_matrix and ImageMatrix are kept equal, and view-to-image conversion reads
 * scale and translation from m_matrix. Stored scribbles can be rebuilt from a base64 binary
 * stream, and bitmaps the view owns are recycled and disposed when replaced.
 */
using System.IO;
using System.Xml;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;

using Android.Widget;
using Annotation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace nornedex.Android.UI {
	/// <summary>
	/// Most state is held in mutable fields shared by touch handling, measuring and drawing. OnDraw
	/// renders nothing until SetBaseImage has supplied a bitmap, and m_optionRects stays null until
	/// SetZoomMode has run, so no standard buttons are drawn or hit-tested before then.
	/// </summary>
	public class TouchableImageView : ImageView {

		/// <summary>
		/// Four-character marker expected at the start of a stored scribble stream;
		/// ProcessMagicNumberAndPreamble reads exactly this many characters and compares them one
		/// by one.
		/// </summary>
		public static char[] MAGIC_NUMBER = new char[] {'A', 'N', 'D', 'Y'};
		private const int SERIALISATION_VERSION = 1;

		/// <summary>
		/// Template extenders added by AddExtender(string, ...). While no extender is current,
		/// their anchor bitmaps are drawn as extra buttons after the standard ones, and a hit
		/// creates a fresh shape with the same element name.
		/// </summary>
		private Collection<IMapTool> m_registeredOptionExtenders;
		/// <summary>
		/// Live extenders whose pins OnDraw draws every frame. The clear button and
		/// ClearScribblesAndExtenders replace this collection with an empty one.
		/// </summary>
		private Collection<IMapTool> m_optionExtenders;
		/// <summary>
		/// When true, OnTouchEvent returns false immediately, so the view takes no touches at all.
		/// </summary>
		public bool InhibitOptions;

		/// <summary>
		/// The extender that owns touch input while set. Null means the standard buttons and
		/// registered anchors are shown and hit-tested; DrawButtons, ProcessedOption and both mode
		/// helpers branch on it.
		/// </summary>
		IMapTool m_currentOptionExtender = null;

		public Collection<IMapTool> OptionExtenders {
			get { return m_optionExtenders; }
		}

		/// <summary>
		/// Empties the recorded stroke list and swaps in an empty extender collection. The scribble
		/// bitmap and m_currentOptionExtender are left as they are.
		/// </summary>
		public void ClearScribblesAndExtenders() {
			ClearScribbleLines();
			m_optionExtenders = new Collection<IMapTool>();
		}

		/// <summary>
		/// Lower and upper bounds that ScaleOnMeasure keeps m_saveScale within.
		/// </summary>
		private float m_minScale = 0.1f;
		private float m_maxScale = 30f;
		
		/// <summary>
		/// Working copy of the transform. Each change is copied into ImageMatrix through new
		/// Matrix(...), so the two never share an instance; coordinate conversion and
		/// GetRenderedRect read this copy.
		/// </summary>
		private Matrix m_matrix;
		private Matrix m_identityMatrix = new Matrix();

		private TouchMode mode;

		private double m_metresPerPixel;

		public double MetresPerPixel {
			get { return m_metresPerPixel; }
			set { m_metresPerPixel = value; }
		}

		/// <summary>
		/// Previous touch position for drag deltas, and the position at touch down used for the
		/// wobble test on release.
		/// </summary>
		FloatPoint m_last = new FloatPoint();
		FloatPoint m_start = new FloatPoint();
		/// <summary>
		/// Cumulative scale from bitmap pixels to view pixels. Measure sets it to the fit scale,
		/// and pinch gestures multiply it.
		/// </summary>
		float m_saveScale = 1f;
		/// <summary>
		/// Cleared by OnMeasure and SetBaseImage; OnDraw runs Measure once and then sets it again.
		/// </summary>
		bool m_measureUpToDate;
		/// <summary>
		/// Scratch array for matrix values, allocated in SetMatrix and filled by fixTrans and by
		/// the tap path in OnTouchEvent.
		/// </summary>
		float[] m_m;
		/// <summary>
		/// Letterbox space left over after fitting, e.g. a 1080x1500 view showing a 2000x1000
		/// bitmap at scale 0.54 leaves 0 horizontally and 960 vertically.
		/// </summary>
		float m_redundantXSpace;
		float m_redundantYSpace;
		int m_viewWidth;
		int m_viewHeight;
		/// <summary>
		/// Display width at the last measure. A different width means the screen has rotated, and
		/// Measure then refits from scratch.
		/// </summary>
		int m_screenWidthWhenMeasured;
		/// <summary>
		/// Size of the fitted image in view pixels, i.e. view size minus the letterbox space.
		/// </summary>
		protected float m_origWidth, m_origHeight;

		public TouchMode Mode {
			get { return mode; }
			set { mode = value; }
		}

		/// <summary>
		/// Snapshot that SetMatrix can restore. The state's TranslateX/Y carry the letterbox
		/// spaces, RotationDegrees carries the measured screen width and PivotX/Y carry the fitted
		/// size.
		/// </summary>
		public MatrixTransformState ImageState {
			get {
				return new MatrixTransformState(ImageMatrix, m_saveScale, m_viewWidth, m_viewHeight, m_redundantXSpace, m_redundantYSpace, m_screenWidthWhenMeasured, m_origWidth, m_origHeight);
			}
		}

		private ScaleGestureDetector m_scaleDetector;
		private Context m_context;

		/// <summary>
		/// Applies one pinch step. If the product leaves the scale range, the factor is cut to what
		/// remains: at scale 20 a factor of 2 would give 40, so the scale becomes 30 and the factor
		/// applied is 1.5.
		/// </summary>
		public void ScaleOnMeasure(ScaleGestureDetector detector) {
			float scaleFactor = detector.ScaleFactor;

			float origScale = m_saveScale;
			m_saveScale *= scaleFactor;
			if (m_saveScale > m_maxScale) {
				m_saveScale = m_maxScale;
				scaleFactor = m_maxScale / origScale;
			} else if (m_saveScale < m_minScale) {
				m_saveScale = m_minScale;
				scaleFactor = m_minScale / origScale;
			}
			m_matrix = new Matrix(ImageMatrix);

			// While the scaled image is no larger than the view in either dimension, the zoom
			// pivots on the view centre; otherwise it pivots on the fingers' focus point.
			if (m_origWidth * m_saveScale <= m_viewWidth || m_origHeight * m_saveScale <= m_viewHeight) {
				m_matrix.PostScale(scaleFactor, scaleFactor, m_viewWidth / 2, m_viewHeight / 2);
			} else {
				bool result = m_matrix.PostScale(scaleFactor, scaleFactor, detector.FocusX, detector.FocusY);
			}

			// Copies back so ImageMatrix holds its own instance, separate from m_matrix.
			ImageMatrix = new Matrix(m_matrix);
		}

		/// <summary>
		/// Converts 3 dp to pixels with the display density, so at density 2 the limit is 6 px. A
		/// release counts as a click only if it moved strictly less than that on both axes.
		/// </summary>
		public bool ClickWobbleIsSatisfactory(int xDiff, int yDiff) {
			int maxWobbleDp = 3;
			int maxWobblePixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, maxWobbleDp, Context.Resources.DisplayMetrics);

			return xDiff < maxWobblePixels && yDiff < maxWobblePixels;
		}

		/// <summary>
		/// Logs the nine matrix values in row-major order, followed by the caller's label.
		/// </summary>
		private void DumpImageMatrix(string p) {
			float[] m = new float[9];
			ImageMatrix.GetValues(m);
			InfoLog(string.Format("Image matrix - {0},{1},{2} {3},{4},{5} {6},{7},{8}  {9}", m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], p));
		}

		/// <summary>
		/// Ids carried through a live-drawing popup and handed back to m_liveDrawingHandler in
		/// SetPopupResultForOptionExtender.
		/// </summary>
		private int m_popupTemplateId;
		int m_assetListItemId;
		Guid m_assetListItemGuid;

		public int PopupTemplateId {
			get { return m_popupTemplateId; }
			set { m_popupTemplateId = value; }
		}

		/// <summary>
		/// Default stroke width. It is used when the settings give none, when a stored stream has
		/// no version-1 header, and by GetScribblePenWidth before a pen exists.
		/// </summary>
		static int PEN_WIDTH = 5;
		private static int ICON_NUDGE_INCREMENT = 1;

		private bool m_inScribbleMode;
		private bool m_inZoomAndPanMode;
		/// <summary>
		/// Set by SetZoomModeCCL; when true, releases in pan mode are never treated as clicks.
		/// </summary>
		private bool m_allowTapMode;

		/// <summary>
		/// Tap-mode flag consulted by NewRegimeInTapMode only while no extender is current.
		/// </summary>
		bool m_inTapMode;

		public bool InTapMode {
			get { return m_inTapMode; }
			set { m_inTapMode = value; }
		}
		
		/// <summary>
		/// Last image-space point saved for live drawing, passed to the live-drawing handler with
		/// the popup result.
		/// </summary>
		private IntPoint m_tappedPoint;

		/// <summary>
		/// Button images decoded in SetZoomMode. m_bmpOptionZoomOn also sets the size of every
		/// option and supplementary rect.
		/// </summary>
		global::Android.Graphics.Bitmap m_bmpOptionScribbleOn;
		global::Android.Graphics.Bitmap m_bmpOptionScribbleOff;
		global::Android.Graphics.Bitmap m_bmpOptionZoomOn;
		global::Android.Graphics.Bitmap m_bmpOptionZoomOff;
		global::Android.Graphics.Bitmap m_bmpOptionClear;
		global::Android.Graphics.Bitmap m_bmpFilter;

		global::Android.Graphics.Bitmap m_buttonExpandCurrentlyShowing;
		global::Android.Graphics.Bitmap m_buttonExpandCurrentlyHiding;

		/// <summary>
		/// Created lazily on the first draw or move, so the colour and width come from whatever
		/// settings are in place by then.
		/// </summary>
		private ScribblePen m_recordingPen;
		/// <summary>
		/// Stroke layer at the original image's pixel size, plus an optional bitmap prepared in
		/// advance to be used for it on the first scribble.
		/// </summary>
		private global::Android.Graphics.Bitmap m_zoomableScribblesBitmap;
		private global::Android.Graphics.Bitmap m_zoomableScribblesBitmapPreAllocated;
		/// <summary>
		/// Job mode remembered from construction so the pen colour can be chosen when the pen is
		/// finally created.
		/// </summary>
		private JobMode m_jobModeJustSoWeCanCreatedThePenAfterWeveGotTheSettings;

		/// <summary>
		/// Recycles and disposes the previous prepared bitmap before storing the new one.
		/// </summary>
		public global::Android.Graphics.Bitmap ZoomableScribblesBitmapPreAllocated {
			set {
				if (m_zoomableScribblesBitmapPreAllocated != null) {
					m_zoomableScribblesBitmapPreAllocated.Recycle();
					m_zoomableScribblesBitmapPreAllocated.Dispose();
				}
				m_zoomableScribblesBitmapPreAllocated = value;
			}
		}


		public global::Android.Graphics.Bitmap ZoomableScribblesBitmap {
			get {return m_zoomableScribblesBitmap;}
			// Recycles the old layer only when a prepared bitmap exists and the old layer is a
			// different object, so the prepared bitmap itself is not recycled through this setter.
			set {
				if (m_zoomableScribblesBitmap != null) {
					if (m_zoomableScribblesBitmapPreAllocated != null) {
						if (m_zoomableScribblesBitmap != m_zoomableScribblesBitmapPreAllocated) {
							m_zoomableScribblesBitmap.Recycle();
							m_zoomableScribblesBitmap.Dispose();
						}
					}
				}
				m_zoomableScribblesBitmap = value;
			}
		}

		private bool m_inAssetMode;
		/// <summary>
		/// Size used when OnTouchEvent has to create the scribble layer on demand.
		/// </summary>
		private int m_originalBitmapWidth;
		private int m_originalBitmapHeight;

		/// <summary>
		/// Hit and draw rects of the standard buttons (zoom, scribble, clear). Null until
		/// SetZoomMode, and empty in exclusive live drawing mode.
		/// </summary>
		private Collection<global::Android.Graphics.Rect> m_optionRects;

		/// <summary>
		/// True from a scribble down until the matching up; move events only draw while it is set.
		/// </summary>
		private bool m_collectPoints;
		/// <summary>
		/// Previous image-space point, the start of the next line segment.
		/// </summary>
		private IntPoint m_lastPoint = new IntPoint(0, 0);

		/// <summary>
		/// Second stroke layer, drawn after the zoomable one without a tinting paint.
		/// </summary>
		global::Android.Graphics.Bitmap m_deliveryScribblesBitmap;

		/// <summary>
		/// Source overlay. m_mutableOverlay and m_overlayKey are ARGB_8888 mutable copies of it,
		/// passed to and replaced by the highlighter and key drawer callbacks in OnDraw.
		/// </summary>
		private global::Android.Graphics.Bitmap m_overlay;
		global::Android.Graphics.Bitmap m_baseImage;
		TiledImageDrawable m_baseImageTiledSubstitute;
		global::Android.Graphics.Bitmap m_mutableOverlay;
		global::Android.Graphics.Bitmap m_overlayKey;
		private TouchResponder m_touchResponder;
		private GenericDialogLauncher m_genericDialogLauncher;
		private ExtenderConfigCallback m_complexExtenderConfig;
		private Drawable[] m_drawingLayers = new Drawable[2];
		private bool m_allPinsVisible = true;

		/// <summary>
		/// When true, supplementary buttons continue the top row after the state buttons; otherwise
		/// they stack in columns at the right edge.
		/// </summary>
		private bool m_moveSupplementaryToTop;

		public bool InScribbleMode {
			get { return m_inScribbleMode; }
			// Acts only on a real change. Entering scribble mode makes the view clickable and
			// focusable in touch mode and requests focus.
			set {
				if (m_inScribbleMode != value) {
					m_inScribbleMode = value;
					InfoLog("InScribbleMode changed to " + m_inScribbleMode.ToString());
					if (m_inScribbleMode) {
						int[] location = new int[2];
						this.GetLocationOnScreen(location);
						this.Clickable = true;
						this.Focusable = true;
						this.FocusableInTouchMode = true;
						this.RequestFocus();
					}
				}
			}
		}

		public bool InNudgerMode {
			get { return m_inNudgerMode; }
			set { m_inNudgerMode = value; }
		}

		public bool AllPinsVisible {
			get { return m_allPinsVisible; }
			set { m_allPinsVisible = value; }
		}

		public bool InAssetMode {
			get { return m_inAssetMode; }
			// Logs only on a real change. ActivateAndMaybeCreateLiveDrawingExtender writes the
			// field directly and bypasses this setter.
			set {
				if (m_inAssetMode != value) {
					m_inAssetMode = value;
					InfoLog("InAssetMode changed to " + m_inAssetMode.ToString());
				}
			}
		}

		public global::Android.Graphics.Bitmap Overlay {
			get { return m_overlay; }
			// Recycles the old overlay, then rebuilds both mutable copies from the new one;
			// setting null leaves both copies null.
			set {
				if (m_overlay != null) {
					m_overlay.Recycle();
					m_overlay.Dispose();
				}
				m_overlay = value;
				ReBuildDamageOverlay();
				ReBuildOverlayKey();
			}

		}

		public global::Android.Graphics.Bitmap BaseImage {
			get { return m_baseImage; }
		}

		/// <summary>
		/// Convenience overload that passes no saved state, so SetMatrix keeps the current fields
		/// and resets only the transform to identity.
		/// </summary>
		public void SetBaseImage(global::Android.Graphics.Bitmap newImage) {
			SetBaseImage(newImage, null);
		}

		/// <summary>
		/// Takes ownership of newImage and recycles the previous bitmap. The view is hidden during
		/// the swap and both scribble layers and the delivery scribble are dropped, since their
		/// pixels belong to the old image.
		/// </summary>
		public void SetBaseImage(global::Android.Graphics.Bitmap newImage, MatrixTransformState imageState) {
			SetMatrix(imageState);
			this.Visibility = ViewStates.Invisible;

			if (m_baseImage != null) {
				m_baseImage.Recycle();
				m_baseImage.Dispose();
			}
			m_baseImage = newImage;
			
			// Zeroing the width makes the next Measure derive the view size and fit scale afresh.
			m_measureUpToDate = false;
			m_viewWidth = 0;
			
			if (m_zoomableScribblesBitmap != null) {
				m_zoomableScribblesBitmap.Recycle();
				m_zoomableScribblesBitmap.Dispose();
				m_zoomableScribblesBitmap = null;
			}
			if (m_zoomableScribblesBitmapPreAllocated != null) {
				// The recycle is guarded so the field is still cleared if the bitmap cannot be
				// released.
				try {
					m_zoomableScribblesBitmapPreAllocated.Recycle();
					m_zoomableScribblesBitmapPreAllocated.Dispose();
				} catch (Exception exc) {
				}
				m_zoomableScribblesBitmapPreAllocated = null;
			}

			// Releases any suspension left by a button press on the previous image.
			m_suspendTouchResponses = false;
			SetDeliveryScribble(null);

			SetDrawingLayer();

			this.Visibility = ViewStates.Visible;

			// Requests a generation-0 collection after the large bitmaps have been released.
			GC.Collect(0);			
		}

		/// <summary>
		/// Replaces the mutable overlay copy with a fresh ARGB_8888 copy of m_overlay and refreshes
		/// the drawable; with no overlay it just releases the copy.
		/// </summary>
		public void ReBuildDamageOverlay() {
			if (m_mutableOverlay != null) {
				m_mutableOverlay.Recycle();
				m_mutableOverlay.Dispose();
				m_mutableOverlay = null;
			}
			if (m_overlay != null) {
				m_mutableOverlay = m_overlay.Copy(global::Android.Graphics.Bitmap.Config.Argb8888, true);
				SetDrawingLayer();
			}
		}

		/// <summary>
		/// Prefers the real bitmap, wrapped in a new BitmapDrawable, over the tiled substitute;
		/// with neither it leaves the drawable untouched.
		/// </summary>
		private void SetDrawingLayer() {
			if (m_baseImage != null) {
				SetImageDrawable(new BitmapDrawable(m_baseImage));
			}
			else if (m_baseImageTiledSubstitute != null) {
				SetImageDrawable(m_baseImageTiledSubstitute);
			}
		}

		/// <summary>
		/// Same pattern as ReBuildDamageOverlay for the key copy, without touching the drawable.
		/// </summary>
		private void ReBuildOverlayKey() {
			if (m_overlayKey != null) {
				m_overlayKey.Recycle();
				m_overlayKey.Dispose();
				m_overlayKey = null;
			}
			if (m_overlay != null) {
				m_overlayKey = m_overlay.Copy(global::Android.Graphics.Bitmap.Config.Argb8888, true);
			}
		}

		/// <summary>
		/// Releases, through ActivityBase.RecycleBitmap, the anchor bitmaps of every registered
		/// extender and the state and button bitmaps of the current extender. The collections still
		/// hold the references afterwards.
		/// </summary>
		public void ClearOptionExpanderImages() {
			if (m_registeredOptionExtenders != null) {
				foreach (var extender in m_registeredOptionExtenders) {
					if (extender.GetAnchorBitmaps() != null) {
						foreach (var bmp in extender.GetAnchorBitmaps()) {
							ActivityBase.RecycleBitmap(bmp);
						}
					}
				}
			}
			if (m_currentOptionExtender != null) {
				if (m_currentOptionExtender.GetStateBitmaps() != null) {
					foreach (var bmp in m_currentOptionExtender.GetStateBitmaps()) {
						ActivityBase.RecycleBitmap(bmp);
					}
				}
			}
			if (m_currentOptionExtender != null) {
				if (m_currentOptionExtender.GetButtons() != null) {
					foreach (var item in m_currentOptionExtender.GetButtons()) {
						ActivityBase.RecycleBitmap(item.Bitmap);
					}
				}
			}
		}

		/// <summary>
		/// Takes ownership of the new delivery layer, recycling any previous one; null just
		/// releases it.
		/// </summary>
		public void SetDeliveryScribble(global::Android.Graphics.Bitmap deliveryScribble) {
			if (m_deliveryScribblesBitmap != null) {
				m_deliveryScribblesBitmap.Recycle();
				m_deliveryScribblesBitmap.Dispose();
			}
			m_deliveryScribblesBitmap = deliveryScribble;
		}

		/// <summary>
		/// Enters zoom-and-pan mode and decodes the button images through the owning activity. The
		/// images must be decoded before GetOptionRect runs, since the rects take their size from
		/// m_bmpOptionZoomOn. In exclusive live drawing mode the list stays empty, so no standard
		/// buttons appear.
		/// </summary>
		public void SetZoomMode() {
			m_inZoomAndPanMode = true;
			InScribbleMode = false;
			InfoLog("TouchableImageView has been put into zoom mode m_inScribbleMode = false, m_inZoomAndPanMode = true");
			m_bmpOptionZoomOn = DecodeResource(Resources, nornedex.android.ui.NuggetHost.Resource.Drawable.toggle_custom_work_order_order_photo);
			m_bmpOptionScribbleOn = DecodeResource(Resources, nornedex.android.ui.NuggetHost.Resource.Drawable.toggle_damage_work_order_photo);
			m_bmpOptionZoomOff = DecodeResource(Resources, nornedex.android.ui.NuggetHost.Resource.Drawable.toggle_custom_work_order_order_action);
			m_bmpOptionScribbleOff = DecodeResource(Resources, nornedex.android.ui.NuggetHost.Resource.Drawable.toggle_edit_grey);
			m_bmpOptionClear = DecodeResource(Resources, nornedex.android.ui.NuggetHost.Resource.Drawable.txClear);
			m_buttonExpandCurrentlyShowing = DecodeResource(Resources, nornedex.android.ui.NuggetHost.Resource.Drawable.extender_button_expand_on_light);
			m_buttonExpandCurrentlyHiding = DecodeResource(Resources, nornedex.android.ui.NuggetHost.Resource.Drawable.extender_button_expand_off_light);
			m_optionRects = new Collection<Rect>();
			if (!m_exclusiveLiveDrawingMode) { //kludge
				for (int i = 0; i < 3; i++) { // was 2, but we want zoom, scribble & clear for now.
					Rect theRect = this.GetOptionRect(i);
					m_optionRects.Add(theRect);
				}
			}
		}

		/// <summary>
		/// Delegates to the owning ActivityBase and returns null when the context is not one.
		/// </summary>
		public Bitmap DecodeResource(global::Android.Content.Res.Resources res, int resourceId) {
			ActivityBase owner = Context as ActivityBase;
			if (owner != null) {
				return owner.GetBitmap(res, resourceId);
			}

			return null;
		}

		/// <summary>
		/// Uses a hardware layer from API 21, a software layer on API 16 to 20, and the default
		/// below that. It then builds the scale detector and empty extender collections that the
		/// rest of the class expects to be non-null.
		/// </summary>
		private void Init(JobMode jobMode, bool exclusiveLiveDrawingMode) {
			m_jobModeJustSoWeCanCreatedThePenAfterWeveGotTheSettings = jobMode;
			if ((int) Build.VERSION.SdkInt >= 21) {
				this.SetLayerType(LayerType.Hardware, (Paint) null);
			} else if ((int) Build.VERSION.SdkInt >= 16) {
				this.SetLayerType(LayerType.Software, (Paint) null);
			}
			m_scaleDetector = new ScaleGestureDetector(m_context, new ZoomGestureListener(this));
			m_optionExtenders = new Collection<IMapTool>();
			m_registeredOptionExtenders = new Collection<IMapTool>();
			m_exclusiveLiveDrawingMode = exclusiveLiveDrawingMode;
		}

		/// <summary>
		/// Every constructor stores the context and calls Init. Unless given, the job mode defaults
		/// to Standard and exclusive live drawing mode is off.
		/// </summary>
		public TouchableImageView(Context context) : base(context) {
			m_context = context;
			Init(JobMode.Standard, false);
		}

		public TouchableImageView(Context context, bool exclusiveLiveDrawingMode) : base(context) {
			m_context = context;
			Init(JobMode.Standard, exclusiveLiveDrawingMode);
		}

		public TouchableImageView(Context context, JobMode jobMode) : base(context) {
			m_context = context;
			Init(jobMode, false);
		}
		
		public TouchableImageView(Context context, IAttributeSet atts) : base(context, atts) {
			m_context = context;
			Init(JobMode.Standard, false);
		}

		/// <summary>
		/// Restores everything from a newly constructed MatrixTransformState; ResetZoomEtc uses
		/// this.
		/// </summary>
		private void SetMatrix() {
			SetMatrix(new MatrixTransformState());
		}

		/// <summary>
		/// Loads transform, scale and size fields from the snapshot and switches to
		/// ScaleType.Matrix so ImageView draws through ImageMatrix. A null snapshot means an
		/// identity transform with the current field values.
		/// </summary>
		public void SetMatrix(MatrixTransformState savedState) {
			m_m = new float[9];
			if (savedState == null) {
				savedState = new MatrixTransformState(m_identityMatrix, m_saveScale, m_viewWidth, m_viewHeight, m_redundantXSpace, m_redundantYSpace, m_screenWidthWhenMeasured, m_origWidth, m_origHeight);
			}

			m_matrix = new Matrix(savedState.Transform);
			ImageMatrix = new Matrix(savedState.Transform);
			SetScaleType(ScaleType.Matrix);

			m_saveScale = savedState.Scale;
			m_viewWidth = savedState.ViewWidth;
			m_viewHeight = savedState.ViewHeight;
			m_redundantXSpace = savedState.TranslateX;
			m_redundantYSpace = savedState.TranslateY;
			m_screenWidthWhenMeasured = savedState.RotationDegrees;
			m_origWidth = savedState.PivotX;
			m_origHeight = savedState.PivotY;

			if (m_viewWidth > 0 && m_viewHeight > 0) {
				LayoutParameters = new LinearLayout.LayoutParams(m_viewWidth, m_viewHeight); // If we have zero, then an overshoot exception will occur - and it will do it on subsequent views too, even if initialize starts again.
			} // if zero then we'll wait for the OnMeasure() call and take the squish it gives us.
		}

		/// <summary>
		/// Fits the image inside the view the way FitCenter would. Example: a 1080x1500 view and a
		/// 2000x1000 bitmap give scaleX 0.54 and scaleY 1.5, so the scale is 0.54 and the image
		/// renders at 1080x540. SetScale replaces the whole matrix, so translation starts at 0, and
		/// fixTrans leaves it there because 0 lies inside the allowed range of 0 to 960; the image
		/// sits at the top left.
		/// </summary>
		private void Measure() {
			if (m_baseImage == null && m_baseImageTiledSubstitute == null) {
				return;
			}

			// Any change in display width counts as a rotation and forces a full refit.
			if (m_screenWidthWhenMeasured != ((Activity) Context).WindowManager.DefaultDisplay.Width) {
				// We have been rotated.
				m_screenWidthWhenMeasured = ((Activity) Context).WindowManager.DefaultDisplay.Width;
				m_viewWidth = 0;
			}
			//We need to do the same "squish" that one gets in ImageView.OnMeasure() so that our coordinates map
			//properly. Basically what that method does is :
			//we have a width, a height and potentially paddings
			//we have a base image with a size
			//we know we want FitCenter, so now we need to
			//- work out a scale for width & height
			//- pick the min
			//- then check that this preserves the aspect ratio
			//- work out how what we have
			//we then use the scale that we have just derived.

			bool newImage = false;
			// A width of 0 means the view size is unknown. Inside a horizontal LinearLayout with
			// siblings the laid-out width is used, and the laid-out height too unless that layout
			// is the last child of its parent. Anything still zero is filled from the view's
			// screen position to the display edge, e.g. a 1080-wide display with the view at x = 0
			// gives 1080.
			if (m_viewWidth == 0) {
				// we will have been initialized with a width of 0
				// ... and thus we need to work out what the screen aspect is.
				int[] location = new int[2];
				GetLocationOnScreen(location);
				m_viewHeight = 0;
				var thisParent = this.Parent as LinearLayout;
				if (thisParent != null && thisParent.Orientation == Orientation.Horizontal && thisParent.ChildCount != 1) {
					m_viewWidth = this.Width;
					if (thisParent.Parent is ViewGroup) {
						var viewGroup = thisParent.Parent as ViewGroup;
						if (viewGroup.IndexOfChild(thisParent) != viewGroup.ChildCount - 1) {
							m_viewHeight = this.Height;
						}
					}
				} 
				if (m_viewWidth == 0) {
					m_viewWidth = ((Activity) Context).WindowManager.DefaultDisplay.Width - location[0];
				}
				if (m_viewHeight == 0) {
					m_viewHeight = ((Activity) Context).WindowManager.DefaultDisplay.Height - location[1];
				}
				newImage = true;
			}
			float scale = m_saveScale;
			int baseWidth = BaseImageWidth();
			int baseHeight = BaseImageHeight();
			if (newImage) {
				LayoutParameters = new LinearLayout.LayoutParams(m_viewWidth, m_viewHeight);

				float scaleX = (float) m_viewWidth / baseWidth;
				float scaleY = (float) m_viewHeight / baseHeight;
				scale = System.Math.Min(scaleX, scaleY);
				m_matrix = new Matrix(ImageMatrix);
				m_matrix.SetScale(scale, scale);
				m_redundantXSpace = (m_viewWidth - (scale * baseWidth));
				m_redundantYSpace = (m_viewHeight - (scale * baseHeight));
				m_origWidth = m_viewWidth - m_redundantXSpace;
				m_origHeight = m_viewHeight - m_redundantYSpace;
				m_saveScale = scale;
				fixTrans();
			}
		}
		/// <summary>
		/// Marks the fit stale so the next OnDraw calls Measure; Measure refits only after a
		/// rotation or when the width has been reset to 0.
		/// </summary>
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

			m_measureUpToDate = false;
		}

		/// <summary>
		/// Draws nothing without a base bitmap. Layers go in order: base image, tiled substitute,
		/// zoomable scribbles, delivery scribbles, overlay highlight and key, extender pins, then
		/// buttons, so later layers cover earlier ones.
		/// </summary>
		protected override void OnDraw(Canvas canvas) {
			if (m_baseImage == null) {
				return;
			}
			if (!m_measureUpToDate) {
				Measure(); 
				m_measureUpToDate = true;
			}
		
			//we try to let the base class handle the matrices as much as possible.
			//ensuring that GetClientToScreenTransform etc are as close to
			// reality as possible
			if (m_baseImage != null) {
				canvas.DrawBitmap(m_baseImage, ImageMatrix, null);
			}
			if (m_baseImageTiledSubstitute != null) {
				m_baseImageTiledSubstitute.Draw(canvas);
			}

			float[] m = new float[9];
			m_matrix.GetValues(m);
			// m_matrix and ImageMatrix are meant to stay equal; a difference is only logged.
			if (!m_matrix.Equals(ImageMatrix)) {
				InfoLog("Margin is mismatched with m_Matrix");
			}

			Matrix swapMatrix = new Matrix();
			Rect imageRenderedRect = new Rect();
			Rect damageRect = new Rect();
			// Maps the on-screen image rect back through the inverse transform to get the visible
			// part in bitmap pixels. The scribble and overlay layers share the base image's pixel
			// size, so drawing that source rect into the on-screen rect keeps them aligned at any
			// zoom. Example: scale 2 with x-translation -100 on a 1000 px bitmap gives an
			// on-screen span of -100 to 1900 and a bitmap span of 0 to 1000. If the matrix cannot
			// be inverted, the remaining layers are skipped.
			if (ImageMatrix.Invert(swapMatrix)) {
				RectF imageRectF = new RectF(GetRenderedRect());
				RectF bitmapImageRectF = new RectF();
				if (swapMatrix.MapRect(bitmapImageRectF, imageRectF)) {
					bitmapImageRectF.Round(imageRenderedRect); //like scooping up the image with a net, given the water is murky - no problem if too big - thus the rounding
					imageRectF.Round(damageRect);
				}
			} else {
				InfoLog("OH OH - can't invert ImageMatrix, this is very bad");
				return;
			}

			if (m_zoomableScribblesBitmap != null) {

				// The layer normally comes from SafeGetBitmap as Alpha8, and Android colours an
				// Alpha8 bitmap with the paint's colour, so this paint gives the strokes the pen
				// colour (red until a pen exists).
				Paint paint = new Paint();
				paint.SetARGB(255, 255, 0, 0);
				if (m_recordingPen == null) {
					m_recordingPen = new ScribblePen(GetPenColour(m_jobModeJustSoWeCanCreatedThePenAfterWeveGotTheSettings, -1), GetPenWidth());
				}
				if (m_recordingPen != null) {
					paint.SetARGB(m_recordingPen.Color.A, m_recordingPen.Color.R, m_recordingPen.Color.G, m_recordingPen.Color.B);
				}

				InfoLog("Just about to do zoomable pen draw bmp = non-null?" + (m_zoomableScribblesBitmap != null).ToString());
				canvas.DrawBitmap(m_zoomableScribblesBitmap, imageRenderedRect, damageRect, paint);
			} 
			if (m_deliveryScribblesBitmap != null) {
				InfoLog("Just about to do delivery pen draw");
				canvas.DrawBitmap(m_deliveryScribblesBitmap, imageRenderedRect, damageRect, null);
			}

			if (m_baseImage != null || m_baseImageTiledSubstitute != null) {
				// The highlighter receives the current mutable copy and returns the bitmap to
				// draw, which replaces the stored copy; it is drawn at alpha 128, half opacity.
				if (m_overlay != null && m_overlayHighlighter!=null) {
					InfoLog("Just about to do overlay highlights draw");
					m_mutableOverlay = m_overlayHighlighter(null, m_mutableOverlay, m_overlay);
					Paint blackPaint = new Paint();
					blackPaint.Alpha = (128);
					canvas.DrawBitmap(m_mutableOverlay, imageRenderedRect, damageRect, blackPaint);

					// The key, toggled by ToggleOverlayKey, is produced the same way and shares
					// the half-opacity paint.
					if (m_showOverlayKey) {
						m_overlayKey = m_overlayKeyDrawer(null, m_overlayKey, m_overlay);
						InfoLog("Just about to do overlay key draw");
						canvas.DrawBitmap(m_overlayKey, imageRenderedRect, damageRect, blackPaint);

					}
				}
			}

			// Each extender draws its pins with ImageMatrix, so the pins follow pan and zoom.
			if (m_optionExtenders != null) {
				InfoLog("About to process option extenders, count = " + m_optionExtenders.Count.ToString()); 
				foreach (var optionExtender in m_optionExtenders) {
					optionExtender.DrawPins(canvas, ImageMatrix);
				}
			}

			if (m_baseImage != null) {
				DrawButtons(canvas);
			}

		}

		/// <summary>
		/// Fills with a fully transparent paint whose avoid mode targets the given colour, so only
		/// pixels exactly matching that colour are changed.
		/// </summary>
		public void MakeTransparent(global::Android.Graphics.Canvas offscreenCanvas, string colour) {
			global::Android.Graphics.Paint paint = GetPaint(Color.Transparent, 0, colour);
			offscreenCanvas.DrawPaint(paint);
		}

		private Paint GetPaint(Color colourToPaint, int transparency) {
			return GetPaint(colourToPaint, transparency, null);
		}

		/// <summary>
		/// Sets every paint flag and then switches anti-aliasing off. colourToTarget is hex without
		/// a leading '#', e.g. "FF0000", and adds an AvoidXfermode in Target mode with zero
		/// tolerance so drawing lands only on pixels of exactly that colour.
		/// </summary>
		private Paint GetPaint(Color colourToPaint, int transparency, string colourToTarget) {
			Paint paint = new Paint();
			paint.Flags = unchecked((PaintFlags) (-1));
			paint.AntiAlias = false; //issues with trying to be fancy here so I went hard aliased - given the context.
			paint.SetARGB(transparency, colourToPaint.R, colourToPaint.G, colourToPaint.B);
			paint.Alpha = transparency;
			if (!string.IsNullOrEmpty(colourToTarget)) {
				paint.SetXfermode(new global::Android.Graphics.AvoidXfermode(Color.ParseColor("#" + colourToTarget), 0, global::Android.Graphics.AvoidXfermode.Mode.Target));
			}
			return paint;
		}

		/// <summary>
		/// Pixel-array variants of the Make* methods: matching pixels become opaque red, opaque
		/// green or fully transparent white.
		/// </summary>
		public void MakeRedJB(int[] testPixels, int[] targetPixels, string colour) {
			TranslateColour(testPixels, targetPixels, colour, 0xFF, 0xFF0000);
		}

		public void MakeGreenJB(int[] testPixels, int[] targetPixels, string colour) {
			TranslateColour(testPixels, targetPixels, colour, 0xFF, 0x00FF00);
		}

		public void MakeTransparentJB(int[] testPixels, int[] targetPixels, string colour) {
			TranslateColour(testPixels, targetPixels, colour, 0x00, 0xFFFFFF);
		}

		/// <summary>
		/// Compares the RGB of each test pixel, ignoring alpha, with the parsed hex value and
		/// writes the new ARGB into the same index of targetPixels. Example: "00FF00" matches
		/// 0x8000FF00, and MakeRedJB then writes 0xFFFF0000. A null or empty colour changes
		/// nothing, and targetPixels must be at least as long as testPixels.
		/// </summary>
		private void TranslateColour(int[] testPixels, int[] targetPixels, string hexColourToTarget, int alphaValueToSet, int colourToSet) {
			if (!string.IsNullOrEmpty(hexColourToTarget)) {
				int toTarget = int.Parse(hexColourToTarget, NumberStyles.HexNumber);
				for (int i = 0; i < testPixels.Length; i++) {
					if ((testPixels[i] & 0xFFFFFF) == toTarget) {
						targetPixels[i] = (alphaValueToSet << 24) | colourToSet;
					}
				}
			}
		}

		/// <summary>
		/// Tints pixels matching the given colour with half-alpha red or green.
		/// </summary>
		public void MakeRed(global::Android.Graphics.Canvas offscreenCanvas, string colour) {
			global::Android.Graphics.Paint paint = GetPaint(Color.Red, 128, colour);
			offscreenCanvas.DrawPaint(paint);
		}

		public void MakeGreen(global::Android.Graphics.Canvas offscreenCanvas, string colour) {
			global::Android.Graphics.Paint paint = GetPaint(Color.Green, 128, colour);
			offscreenCanvas.DrawPaint(paint);
		}

		/// <summary>
		/// "transparent" clears matching pixels; any other hex colour paints matching pixels with
		/// that same colour at alpha 0x40, about a quarter opacity.
		/// </summary>
		public void MakeOverlayKey(global::Android.Graphics.Canvas offscreenCanvas, string colour, decimal multiplier) {
			if (colour == "transparent") {
				MakeTransparent(offscreenCanvas, colour);
				return;
			}
			global::Android.Graphics.Paint paint = GetPaint(new Color((int) Color.ParseColor("#" + colour)), 0x40, colour);
			offscreenCanvas.DrawPaint(paint);
		}

		private bool m_exclusiveLiveDrawingMode;

		public bool ExclusiveLiveDrawingMode {
			get { return m_exclusiveLiveDrawingMode; }
		}

		/// <summary>
		/// Flips whether OnDraw draws the overlay key and redraws.
		/// </summary>
		public void ToggleOverlayKey() {
			m_showOverlayKey = !m_showOverlayKey;
			SuperInvalidate();
		}

		/// <summary>
		/// Does nothing when there is no live-drawing extender.
		/// </summary>
		public void MergeMarkersIntoLiveDrawingExtender(XmlElement documentElement) {
			PinOverlayView liveDrawingExtender = GetLiveDrawingExtender();
			if (liveDrawingExtender != null) {
				liveDrawingExtender.LoadFromXml(documentElement);
			}
		}

		/// <summary>
		/// Buttons sit side by side along the top edge, each the size of the zoom image, with a 2
		/// px gap added for each button after the second. With 64 px buttons, index 0 spans 0 to
		/// 64, index 1 spans 64 to 128 and index 2 spans 130 to 194.
		/// </summary>
		private Rect GetOptionRect(int i) {
			int optionWidth = m_bmpOptionZoomOn.Width;
			int optionHeight = m_bmpOptionZoomOn.Height;
			int xOffset = i * (optionWidth) ;
			if (i > 0) {
				xOffset += (i - 1) * 2;
			}
			return new Rect(xOffset, 0, xOffset + optionWidth, optionHeight);
		}

		/// <summary>
		/// Set after a button hit so the rest of that gesture neither pans nor reaches the touch
		/// responder; cleared when a finger lifts.
		/// </summary>
		private bool m_suspendTouchResponses;
		/// <summary>
		/// Last result from the touch responder; while true, touches still reach the responder even
		/// when responses are suspended.
		/// </summary>
		private bool m_haveSwitchedImage;
		private DrawHandler m_drawHandler;
		private OverlayRenderer m_overlayHighlighter;
		private OverlayRenderer m_overlayKeyDrawer;
		private bool m_showOverlayKey;
		private bool m_inNudgerMode;
		private XmlElement m_parentSettings;
		private LiveDrawingHandler m_liveDrawingHandler;
		private float m_proportion;
		private float m_scaledHeight;

		public bool SuspendTouchResponses {
			get { return m_suspendTouchResponses; }
			set { m_suspendTouchResponses = value; }
		}

		public int OriginalBitmapWidth {
			get { return m_originalBitmapWidth; }
			set { m_originalBitmapWidth = value; }
		}

		public int OriginalBitmapHeight {
			get { return m_originalBitmapHeight; }
			set { m_originalBitmapHeight = value; }
		}

		public float ScaledHeight {
			get { return m_scaledHeight; }
			set { m_scaledHeight = value; }
		}

		private IconMovedHandler m_iconMovedHandler;

		public void SetDrawHandler(DrawHandler handler) {
			m_drawHandler = handler;
		}

		public void SetOverlayHighlighter(OverlayRenderer handler) {
			m_overlayHighlighter = handler;
		}

		public void SetOverlayKeyDrawer(OverlayRenderer handler) {
			m_overlayKeyDrawer = handler;
		}

		public void SetTouchResponder(TouchResponder responder) {
			m_touchResponder = responder;
		}

		public void SetGenericDialogLauncher(GenericDialogLauncher launcher, XmlElement parentSettings, ExtenderConfigCallback complexConfig) {
			m_genericDialogLauncher = launcher;
			m_parentSettings = parentSettings;
			m_complexExtenderConfig = complexConfig;
		}

		public void SetLiveDrawingHandler(LiveDrawingHandler handler, IconMovedHandler iconMovedHandler) {
			m_liveDrawingHandler = handler;
			m_iconMovedHandler = iconMovedHandler;
		}

		/// <summary>
		/// On-screen rect of the drawn image, from the matrix translation plus the bitmap size
		/// times m_saveScale. It assumes the matrix holds no rotation or skew and that its scale
		/// equals m_saveScale.
		/// </summary>
		private RectF GetRenderedRect() {
			float[] m = new float[9];
			m_matrix.GetValues(m);
			float renderedLeft = m[2];
			float renderedTop = m[5];
			float actualRenderedDrawingWidth = this.BaseImageWidth() * m_saveScale;
			float actualRenderedDrawingHeight = this.BaseImageHeight() * m_saveScale;
			return new RectF(renderedLeft, renderedTop, renderedLeft + actualRenderedDrawingWidth, renderedTop + actualRenderedDrawingHeight);
		}

		/// <summary>
		/// Needs all three standard rects. The zoom button shows its "off" image and the scribble
		/// button its "on" image while in scribble mode.
		/// </summary>
		private void DrawImageWideButtons(Canvas canvas) {
			if (m_optionRects.Count >= 3) {
				this.DrawButtonAtOffset(canvas, m_optionRects[0], m_inScribbleMode ? m_bmpOptionZoomOff : m_bmpOptionZoomOn);
				this.DrawButtonAtOffset(canvas, m_optionRects[1], m_inScribbleMode ? m_bmpOptionScribbleOn : m_bmpOptionScribbleOff);
				this.DrawButtonAtOffset(canvas, m_optionRects[2], m_bmpOptionClear);
			}
		}

		/// <summary>
		/// With no current extender, the standard buttons are drawn, then each registered anchor
		/// bitmap at the next index, e.g. the first anchor at index 3. With a current extender, its
		/// state bitmaps take the top row from index 0, an expander sits at the top right when it
		/// has enabled buttons, and while expanded those buttons follow.
		/// </summary>
		private void DrawButtons(Canvas canvas) {
			if (m_optionRects != null) {
				if (m_currentOptionExtender == null) {
					this.DrawImageWideButtons(canvas);
					if (m_registeredOptionExtenders != null) {
						int count = m_optionRects.Count;
						foreach (IMapTool extender in m_registeredOptionExtenders) {
							IEnumerator<global::Android.Graphics.Bitmap> enumerator;
							using (enumerator = extender.GetAnchorBitmaps().GetEnumerator()) {
								while (enumerator.MoveNext()) {
									Bitmap option = enumerator.Current;
									Rect optionRect = this.GetOptionRect(count);
									this.DrawButtonAtOffset(canvas, optionRect, option);
									count++;
								}
							}
						}
					}
					
				} else {
					int count = 0;
					if (m_currentOptionExtender.GetIsVisible()) {
						IEnumerator<global::Android.Graphics.Bitmap> enumerator;
						using (enumerator = m_currentOptionExtender.GetStateBitmaps().GetEnumerator()) {
							while (enumerator.MoveNext()) {
								Bitmap option = enumerator.Current;
								Rect optionRect = this.GetOptionRect(count);
								this.DrawButtonAtOffset(canvas, optionRect, option);
								count++;
							}
						}
					}
					
					if (m_currentOptionExtender.GetEnabledButtons().Count > 0) {
						Bitmap expander = m_currentOptionExtender.GetIsVisible() ? m_buttonExpandCurrentlyShowing : m_buttonExpandCurrentlyHiding;
						if (expander != null) {
							Rect expanderRect = this.GetSupplementaryExpanderRect();
							this.DrawButtonAtOffset(canvas, expanderRect, expander);
							if (m_currentOptionExtender.GetIsVisible()) {
								// In the column layout, numbering restarts at 0 because
								// GetSupplementaryOptionRect counts from below the expander.
								count = m_moveSupplementaryToTop ? count : 0;
								foreach (var supplementaryOption in m_currentOptionExtender.GetEnabledButtons()) {
									Rect optionRect = m_moveSupplementaryToTop ? this.GetOptionRect(count) : this.GetSupplementaryOptionRect(count);
									if (supplementaryOption.Bitmap != null) {
										this.DrawButtonAtOffset(canvas, optionRect, supplementaryOption.Bitmap);
									} else {
										// A button with no bitmap is drawn as a tinted circle,
										// outlined in black when it is the selected one.
										this.DrawVirtualButtonAtOffset(canvas, optionRect, supplementaryOption.Tint, m_currentOptionExtender.IsButtonSelected(supplementaryOption));
									}
									count++;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The value named diameter is passed to DrawCircle as the radius: a 64 px button gives 32
		/// - 15 = 17 px. The fill is half-alpha and the selection ring is an opaque 10 px black
		/// stroke.
		/// </summary>
		private void DrawVirtualButtonAtOffset(Canvas canvas, Rect destRect, Color colour, bool isCurrent) {
			int padding = 15;
			float diameter = destRect.Width() / 2 - padding;

			{
				Paint paint = GetPaint(colour, 0x80);
				paint.SetStyle(Paint.Style.FillAndStroke);

				canvas.DrawCircle(destRect.CenterX(), destRect.CenterY(), diameter, paint);
			}

			if (isCurrent) {
				Paint paint = GetPaint(Color.Black, 0xFF);
				paint.StrokeWidth = 10;
				paint.SetStyle(Paint.Style.Stroke);

				canvas.DrawCircle(destRect.CenterX(), destRect.CenterY(), diameter, paint);
			}
		}

		/// <summary>
		/// Stretches the whole bitmap into the destination rect.
		/// </summary>
		private void DrawButtonAtOffset(Canvas canvas, Rect destRect, Bitmap bitmap) {
			canvas.DrawBitmap(bitmap, new Rect(0, 0, bitmap.Width, bitmap.Height), destRect, null);
		}

		/// <summary>
		/// Tries Alpha8 first, then Rgb565, and if both fail shows a toast and returns null;
		/// callers must allow for null.
		/// </summary>
		private Bitmap SafeGetBitmap(int width, int height, string creationMode) {
			Bitmap bitmap = null;
			try {
				bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Alpha8);
			} catch (Exception) {
				try {
					bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Rgb565);
				} catch (Exception) {
					try {
						Toast.MakeText(Context, "Unable to create the drawing layer " + creationMode + ".", ToastLength.Long).Show();
					} catch (Exception) {
					}
				}
			}
			return bitmap;
		}

		/// <summary>
		/// With a current extender, tap mode comes from the extender itself rather than from
		/// m_inTapMode.
		/// </summary>
		private bool NewRegimeInTapMode() {
			if (m_currentOptionExtender == null) {
				return m_inTapMode;
			}
			return m_currentOptionExtender.GetInTapMode();
		}

		/// <summary>
		/// With a current extender, scribble mode means the extender reports itself paused.
		/// </summary>
		private bool NewRegimeInScribbleMode() {
			if (m_currentOptionExtender == null) {
				return m_inScribbleMode;
			}
			return m_currentOptionExtender.GetIsPaused();
		}

		/// <summary>
		/// Routes each touch. Inhibited touches are refused. Outside tap mode, scribble gestures
		/// are handled first; then an extender that is neither paused nor running gets a button
		/// check; otherwise touches pan and zoom or act as taps. In tap mode with an extender,
		/// releases are checked against its buttons. Anything left over falls through to
		/// scribbling, then the touch responder, and finally waits out a suspension.
		/// </summary>
		public override bool OnTouchEvent(MotionEvent e) {
			if (InhibitOptions) {
				return false;
			}
			InfoLog("OnTouchEvent " + e?.ToString());
			if (!NewRegimeInTapMode()) {
				InfoLog("Not in tap mode");
				if (NewRegimeInScribbleMode()) {
					InfoLog("In scribble mode, using free pen = " + UsingFreePenInsteadOfDefault().ToString());
					// The scribble layer is created on the first scribble touch with the default
					// pen, from the prepared bitmap if there is one, else at the original bitmap
					// size.
					if (ZoomableScribblesBitmap == null) {
						if (!UsingFreePenInsteadOfDefault()) {
							InfoLog("Creating the zoomable scribbles bitmap");
							if (m_zoomableScribblesBitmapPreAllocated != null) {
								ZoomableScribblesBitmap = m_zoomableScribblesBitmapPreAllocated;
							} else {
								ZoomableScribblesBitmap = SafeGetBitmap(m_originalBitmapWidth, m_originalBitmapHeight, string.Format("with OriginalBitmapWidth={0}, OriginalBitmapHeight={1}", m_originalBitmapWidth, m_originalBitmapHeight));
							}
							TurnOnBaseScroll();
						}
					}
					DrawingOverlay freePen = m_currentOptionExtender as DrawingOverlay;
					// On touch down, buttons are checked before any stroke starts; a true result
					// from DownMouse means an option consumed the touch.
					if (e.Action == MotionEventActions.Down) {
						if (DownMouse(e)) {
							return true;
						}
					} else if (UsingFreePenInsteadOfDefault() && freePen.IsDirty) {
						if (e.Action == MotionEventActions.Up) {
							freePen.IsDirty = false;
							TurnOnBaseScroll();
						}
					} else if (e.Action == MotionEventActions.Up) {
						ScribbleOnMouseUp(new IntPoint((int) e.GetX(), (int) e.GetY()));
						TurnOnBaseScroll();
					} else if (e.Action == MotionEventActions.Move) {
						ScribbleOnMouseMove(new IntPoint((int) e.GetX(), (int) e.GetY()));
					}
					return base.OnTouchEvent(e);
				}

				// An extender that is neither paused nor running only has its buttons checked; the
				// result is not used and the event continues to the checks below.
				if (m_currentOptionExtender != null && !m_currentOptionExtender.GetIsPaused() && !m_currentOptionExtender.GetIsRunning()) {
					bool processed = ProcessedOption(e);
				} else if (!m_suspendTouchResponses) {
					// The scale detector sees every event first, so a pinch can run alongside the
					// drag handling.
					bool scaleHandled = m_scaleDetector.OnTouchEvent(e);
					FloatPoint current = new FloatPoint(e.GetX(), e.GetY());
					switch (e.Action) {
					case MotionEventActions.Down:
						m_last.X = current.X;
						m_last.Y = current.Y;
						m_start.X = m_last.X;
						m_start.Y = m_last.Y;
						mode = TouchMode.Drag;
						TurnOffBaseScroll();
						break;
					case MotionEventActions.Move:
						// The finger delta is multiplied by the current scale, e.g. a 10 px move
						// at scale 2 translates by 20 px, and there is no movement on an axis
						// where the image fits. fixTrans then clamps the result to the image
						// edges.
						if (mode == TouchMode.Drag) {
							float deltaX = current.X - m_last.X;
							float deltaY = current.Y - m_last.Y;
							int imageWidth = BaseImageWidth();
							int imageHeight = BaseImageHeight();
							float fixTransX = getFixDragTrans(deltaX * m_saveScale, m_viewWidth, m_saveScale * imageWidth);
							float fixTransY = getFixDragTrans(deltaY * m_saveScale, m_viewHeight, m_saveScale * imageHeight);
							m_matrix = new Matrix(ImageMatrix);
							m_matrix.PostTranslate(fixTransX, fixTransY);
							fixTrans();
							m_last.X = current.X;
							m_last.Y = current.Y;
						}
						break;
					case MotionEventActions.Up:
						// A release that moved less than the wobble limit is a tap, unless
						// SetZoomModeCCL has switched that off.
						if (!m_inScribbleMode) {
							mode = TouchMode.None;
							int xDiff = (int) Math.Abs(current.X - m_start.X);
							int yDiff = (int) Math.Abs(current.Y - m_start.Y);
							if (ClickWobbleIsSatisfactory(xDiff, yDiff) && !m_allowTapMode) {
								m_matrix.GetValues(m_m);
								int[] location = new int[2];
								this.GetLocationOnScreen(location);
								// View-relative coordinates, raw position minus the view's screen
								// location, are used for supplementary hit-tests, and image-pixel
								// coordinates for pins.
								int viewX = (int) e.RawX - location[0];
								int viewY = (int) e.RawY - location[1];
								IntPoint absolutePoint = GetAbsolutePoint(current);
								PinOverlayView liveDrawingExtender = GetLiveDrawingExtender();
								if (liveDrawingExtender != null) {
									if (!ActivatedButtonLiveDrawing(e)) {
										if (!SupplementaryButtonInLiveDrawingMode(viewX, viewY)) {
											FloatPoint pinPoint = new FloatPoint(absolutePoint.X, absolutePoint.Y);
											bool hasPendingPin = liveDrawingExtender.HasPendingPin();
											bool hasSelectedPin = liveDrawingExtender.HasSelectedPin();
											// A tap on the pending pin saves its position and
											// shows the markers there. A tap elsewhere moves the
											// pending pin to the tapped point unless nudger mode
											// places it through TryPlacePin.
											if (hasPendingPin) {
												if (liveDrawingExtender.IsPointOnPendingPin(pinPoint)) {
													SavePointForLiveDrawingResults(new IntPoint((int) liveDrawingExtender.PendingPin.Position.X, (int) liveDrawingExtender.PendingPin.Position.Y));
													ShapeXml.ShowMarkers(null, this, liveDrawingExtender.PendingPin.Position);
												} else if (!InNudgerMode || !liveDrawingExtender.TryPlacePin(pinPoint, ICON_NUDGE_INCREMENT, liveDrawingExtender.PendingPin)) {
													liveDrawingExtender.PendingPin.Position = pinPoint;
												}
											}
											// A tap on the selected pin reports its current
											// position to m_iconMovedHandler; a tap elsewhere
											// moves it there unless TryPlacePin handles the move.
											if (hasSelectedPin) {
												if (liveDrawingExtender.IsPointOnSelectedPin(pinPoint)) {
													Marker selectedPin = liveDrawingExtender.SelectedPin;
													m_iconMovedHandler(selectedPin.Order, selectedPin.GroupId, new IntPoint((int) selectedPin.Position.X, (int) selectedPin.Position.Y));
													Toast.MakeText(Context, "Icon position saved", ToastLength.Short).Show();
												} else if (!liveDrawingExtender.TryPlacePin(pinPoint, ICON_NUDGE_INCREMENT, liveDrawingExtender.SelectedPin)) {
													liveDrawingExtender.SelectedPin.Position = pinPoint;
												}
											} else if (!hasPendingPin) {
												Collection<Marker> pinsAtPoint = liveDrawingExtender.GetPinsAt(pinPoint);
												if (pinsAtPoint != null) {
													ShapeXml.ShowMarkers(pinsAtPoint, this, pinPoint);
												} else {
													CreateTemporaryIcon(pinPoint);
												}
											}
										}
										// Any tap that reaches the live-drawing extender is
										// consumed here.
										return true;
									} else if (!InNudgerMode) {
										Marker selectedPin = liveDrawingExtender.SelectedPin;
										if (selectedPin != null) {
											m_iconMovedHandler(selectedPin.Order, selectedPin.GroupId, new IntPoint((int) selectedPin.Position.X, (int) selectedPin.Position.Y));
											Toast.MakeText(Context, "Icon position saved", ToastLength.Short).Show();
										}
									}
								}
								// Starts the recorded stroke at the tapped image point, in the
								// default list or in the free pen.
								if (!UsingFreePenInsteadOfDefault()) {
									m_points.Clear();
									m_points.Add(absolutePoint);
								} else {
									FreePenModeClearAndAdd(absolutePoint);
								}
								// Outside exclusive live drawing mode, a tap that hits no button
								// switches to scribble mode and locks the parent from scrolling. A
								// button hit that leaves an extender current other than "Ascribe"
								// does the same and also lifts the suspension.
								if (!m_exclusiveLiveDrawingMode) {
									if (!ProcessedOption(e)) {
										InScribbleMode = true;
										m_inZoomAndPanMode = false;
										TurnOffBaseScroll();
									} else if (m_currentOptionExtender != null) {
										if (m_currentOptionExtender.GetOverlayElementName() != "Ascribe") {
											InScribbleMode = true;
											m_inZoomAndPanMode = false;
											TurnOffBaseScroll();
											m_suspendTouchResponses = false;
										}
									}
								}
							}
							if (!InScribbleMode) {
								TurnOnBaseScroll();
							}
						}
						break;
					case MotionEventActions.PointerUp:
						mode = TouchMode.None;
						break;
					}
					// Redraws the whole ancestor chain and consumes the event.
					SuperInvalidate();
					return true;
				}

				// Reached after the extender button check above or while responses are suspended;
				// a release lifts the suspension and ends any free-pen stroke.
				if (e.Action == MotionEventActions.Up) {
					InfoLog("Touch released, resuming touch responses " + e?.ToString());
					m_suspendTouchResponses = false;
					if (UsingFreePenInsteadOfDefault()) {
						(m_currentOptionExtender as DrawingOverlay).IsDirty = false;
						m_collectPoints = false;
					}
				}
			} else if (m_currentOptionExtender != null) {
				DrawingOverlay freePen = m_currentOptionExtender as DrawingOverlay;
				if (e.Action == MotionEventActions.Up) {
					bool processed = true;
					if (freePen != null) {
						InfoLog("Tap mode release with m_suspendTouchResponses=" + m_suspendTouchResponses.ToString() + " paused=" + freePen.GetIsPaused().ToString());
						m_collectPoints = false;
						freePen.IsDirty = false;
					}
					if (!m_suspendTouchResponses) {
						InfoLog("Tap mode release - checking the options");
						processed = ProcessedOption(e);
						InfoLog("Tap mode release - option processed = " + processed.ToString());
					}
					m_suspendTouchResponses = false;
					if (processed || freePen == null) {
						InfoLog("Tap mode release handled");
						return true;
					}
				}
			}

			// Handles scribble events that fell through from the branches above; the free pen
			// needs focus so that it keeps receiving events.
			if (NewRegimeInScribbleMode()) {
				InfoLog("Scribble mode action " + e.Action.ToString());
				if (UsingFreePenInsteadOfDefault()) {
					if (!FocusableInTouchMode) {
						FocusableInTouchMode = true;
					}
					RequestFocus();
				}
				if (e.Action == MotionEventActions.Down) {
					ScribbleOnMouseDown(new IntPoint((int) e.GetX(), (int) e.GetY()));
					if (!FocusableInTouchMode) {
						FocusableInTouchMode = true;
					}
					RequestFocus();
				} else if (e.Action == MotionEventActions.Up) {
					ScribbleOnMouseUp(new IntPoint((int) e.GetX(), (int) e.GetY()));
				} else if (e.Action == MotionEventActions.Move) {
					InfoLog("Scribble move");
					ScribbleOnMouseMove(new IntPoint((int) e.GetX(), (int) e.GetY()));
				}
				return base.OnTouchEvent(e);
			}

			// Location in window overwrites the screen location, so x and y are relative to the
			// window. Only touch down reaches the responder, through OnMouseDown.
			if (!m_suspendTouchResponses || m_haveSwitchedImage) {
				InfoLog("Passing touch to the touch responder " + e?.ToString());
				int[] location = new int[2];
				this.GetLocationOnScreen(location);
				this.GetLocationInWindow(location);
				int x = (int) e.RawX - location[0];
				int y = (int) e.RawY - location[1];
				if (e.Action == MotionEventActions.Down) {
					InfoLog("Touch down for the touch responder " + e?.ToString());
					OnMouseDown(new IntPoint(x, y));
				}
				return base.OnTouchEvent(e);
			}

			// While suspended, events are passed to the base class until a release lifts the
			// suspension.
			InfoLog("Touch responses suspended " + e?.ToString());
			if (e.Action == MotionEventActions.Up) {
				InfoLog("Touch released, resuming touch responses " + e?.ToString());
				m_suspendTouchResponses = false;
			}
			return base.OnTouchEvent(e);
		}

		/// <summary>
		/// If an option is hit with the default pen, the view redraws and returns true. If it is
		/// hit with the free pen, the free pen is resumed with focus, scrolling is locked and true
		/// is returned. If no option is hit, a stroke starts, scrolling is locked and false is
		/// returned so the caller carries on.
		/// </summary>
		private bool DownMouse(MotionEvent e) {
			InfoLog("In DownMouse");
			bool finished = true;
			bool optionProcessed = false;
			if (ProcessedOption(e)) {
				InfoLog("DownMouse - an option was processed");
				if (!UsingFreePenInsteadOfDefault()) {
					InfoLog("DownMouse - default pen");
				} else {
					InfoLog("DownMouse - free pen, taking focus");
					if (!FocusableInTouchMode) {
						FocusableInTouchMode = true;
					}
					RequestFocus();
					this.Clickable = true;
					this.Focusable = true;
					this.FocusableInTouchMode = true;
					RequestFocus();
					((DrawingOverlay) m_currentOptionExtender).Resume();
					finished = false;
				}
				if (finished) {
					SuperInvalidate();
					return true;
				}
				optionProcessed = true;
			}
			InfoLog("DownMouse - continuing");
			if (!optionProcessed) {
				InfoLog("DownMouse - starting a scribble");
				ScribbleOnMouseDown(new IntPoint((int) e.GetX(), (int) e.GetY()));
			}
			TurnOffBaseScroll();
			if (optionProcessed) {
				InfoLog("DownMouse - option handled");
				return true;
			}
			return false;
		}

		/// <summary>
		/// True only when the current extender is a DrawingOverlay that reports itself paused.
		/// </summary>
		private bool UsingFreePenInsteadOfDefault() {
			DrawingOverlay freePen = m_currentOptionExtender as DrawingOverlay;
			if (freePen == null) {
				InfoLog("Not using the free pen - current option extender is not a drawing overlay");
				return false;
			}
			InfoLog("Free pen paused = " + freePen.GetIsPaused().ToString());
			return freePen.GetIsPaused();
		}

		/// <summary>
		/// Tests only the first standard rect, the zoom button, and only while no extender is
		/// current.
		/// </summary>
		private bool ZoomButtonTapped(MotionEvent e) {
			FloatPoint pressedPoint = new FloatPoint(e.GetX(), e.GetY());
			int i = 0;
			if (m_optionRects != null) {
				if (m_optionRects.Count > 0 && m_currentOptionExtender == null) {
					{
						if (pressedPoint.X >= m_optionRects[i].Left) {
							if (pressedPoint.Y >= m_optionRects[i].Top) {
								if (pressedPoint.X <= m_optionRects[i].Right) {
									if (pressedPoint.Y <= m_optionRects[i].Bottom) {
										return true;
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Hit-tests in priority order. Standard button 0 leaves scribble mode, 1 enters it, and 2
		/// clears the strokes, erases the layer once a pen exists and drops all extenders.
		/// Registered anchors come next at the following indices; a hit creates a new shape of that
		/// element name, makes it current and adds it to the live list. Every hit suspends the rest
		/// of the gesture.
		/// </summary>
		private bool ProcessedOption(MotionEvent e) {
			var pressedPoint = new FloatPoint(e.GetX(), e.GetY());
			InfoLog("About to test for hits in ProcessedOption " + e.ToString() + ":" + pressedPoint.X + ":" + pressedPoint.Y);
			if (m_optionRects != null) {
				if (m_currentOptionExtender == null) {
					int i = 0;
					while (i < m_optionRects.Count) {
						InfoLog("IN Loop " + m_optionRects[i].Left.ToString() + ":" + m_optionRects[i].Top.ToString() + ":" + m_optionRects[i].Right.ToString() + ":" + m_optionRects[i].Bottom.ToString());
						if (pressedPoint.X >= m_optionRects[i].Left) {
							if (pressedPoint.Y >= m_optionRects[i].Top) {
								if (pressedPoint.X <= m_optionRects[i].Right) {
									if (pressedPoint.Y <= m_optionRects[i].Bottom) {
										InfoLog("Got a hit on m_optionRects " + i.ToString());
										if (i == 0) {
											if (InScribbleMode) {
												InScribbleMode = false;
											}
										} else if (i == 1) {
											if (!InScribbleMode) {
												InScribbleMode = true;
											}
										} else if (i == 2) {
											ClearScribbleLines();
											if (ZoomableScribblesBitmap != null && m_recordingPen != null) {
												ZoomableScribblesBitmap.EraseColor((int) Color.Transparent);
											}
											m_optionExtenders = new Collection<IMapTool>();
										}
										m_suspendTouchResponses = true;
										return true;
									}
								}
							}
						}
						i++;
					}
					int supplementaryRectsStartIndex = m_optionRects.Count;
					foreach (IMapTool extender in m_registeredOptionExtenders) {
						foreach (var registeredOption in extender.GetAnchorBitmaps()) {
							if (this.GetOptionRect(supplementaryRectsStartIndex).Contains((int) pressedPoint.X, (int) pressedPoint.Y)) {
								InfoLog("Got a hit on supplementary " + supplementaryRectsStartIndex.ToString() + " for " + extender.GetType().ToString());
								string name = extender.GetOverlayElementName();
								m_currentOptionExtender = ShapeFactory.CreateShape(name, this, false, m_parentSettings, null, false);
								InfoLog("Supplementary option is of type " + (m_currentOptionExtender == null ? "NULL" : m_currentOptionExtender.ToString()));

								m_optionExtenders.Add(m_currentOptionExtender);
								// "Ascribe" goes straight into scribble mode, with the new editor
								// resumed in non-scribble mode and the parent locked from
								// scrolling.
								if (name == "Ascribe") {
									InfoLog("Hit on Ascrbe supplementary option " + name);
									this.InScribbleMode = true;
									this.m_inZoomAndPanMode = false;
									InfoLog("TouchableImageView has been put into scribble mode m_inScribbleMode = true, m_inZoomAndPanMode = false");
									((PinEditorBase) m_currentOptionExtender).SetScribbleMode(false);
									((PinEditorBase) m_currentOptionExtender).Resume();
									TurnOffBaseScroll();
									SuperInvalidate();
								}
								SuperInvalidate();
								m_suspendTouchResponses = true;
								return true;
							}
							supplementaryRectsStartIndex++;
						}
					}
				}
			}
			// With an extender current, its state buttons, expander and supplementary buttons are
			// checked in turn before the extender itself gets the touch. A DrawingOverlay returns
			// its own result, so an unhandled touch can go on to drawing; any other extender
			// always consumes it.
			if (m_currentOptionExtender != null) {
				InfoLog("Going to evaluate for buttons since we're in option mode");

				if (ActivatedButton((int) pressedPoint.X, (int) pressedPoint.Y)) {
					return true;
				}
				if (this.SupplementaryButtonExpander((int) pressedPoint.X, (int) pressedPoint.Y)) {
					InfoLog("Seems this was an expander");

					return true;
				}
				if (this.SupplementaryButton((int) pressedPoint.X, (int) pressedPoint.Y)) {
					InfoLog("Seems this was a supplementary");
					if (m_currentOptionExtender is DrawingOverlay) {
						InfoLog("Free hand pen (in any mode) - we need switch scribble on - this may be because we entered free hand pen from a full set of 3 standard options");
					}

					return true;
				}

				InfoLog("Passing unprocessed event " + e.ToString() + ":" + pressedPoint.ToString() +" to m_currentOptionExtender");
				bool processed = m_currentOptionExtender.HandleTouch(e, pressedPoint);
				if (processed) {
					InfoLog("TouchableImageView.ProcessedOption established that OptionExtender processed it");
					this.SuperInvalidate();
				}
				// NB if we have drilled down to reveal free hand pen we won't do anything else after this call
				if (m_currentOptionExtender is DrawingOverlay) {
					InfoLog("Choosing NOT to return right now, process will return when an option box a la free pen toolbar is clicked.=------------------------------------------------");
					return processed;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// A true result from HandleNudge means the extender is finished, so control returns to the
		/// standard buttons with scribble mode on.
		/// </summary>
		private bool ActivatedButton(int x, int y) {
			int count = 0;
			foreach (var option in m_currentOptionExtender.GetStateBitmaps()) {
				if (this.GetOptionRect(count).Contains(x, y)) {
					InfoLog("Got a hit on an extender option, index = " + count.ToString());
					if (m_currentOptionExtender.HandleNudge(count)) {
						InfoLog("Got a hit on an extender option, index = " + count.ToString() + " - must be back to choosing option extenders.");
						m_currentOptionExtender = null;
						m_inZoomAndPanMode = true;
						this.InScribbleMode = true;
						InfoLog("TouchableImageView has set mode to normal - in scribble, probably displaying the 3 options");
						this.SuperInvalidate();
					}
					m_suspendTouchResponses = true;
					return true;
				}
				count++;
			}
			return false;
		}

		/// <summary>
		/// Same hit-test as ActivatedButton, but the extender stays current; false when nothing is
		/// hit or the nudge is declined.
		/// </summary>
		private bool ActivatedButtonLiveDrawing(MotionEvent e) {
			FloatPoint pressedPoint = new FloatPoint(e.GetX(), e.GetY());
			if (m_currentOptionExtender == null) {
				return false;
			}
			for (int i = 0; i < m_currentOptionExtender.GetStateBitmaps().Count; i++) {
				if (this.GetOptionRect(i).Contains((int) pressedPoint.X, (int) pressedPoint.Y)) {
					InfoLog("Got a hit on an extender option, index = " + i.ToString());
					if (m_currentOptionExtender.HandleNudge(i)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Tests the enabled buttons at their drawn positions. In the column layout, indices 0 to
		/// n-1 map to GetSupplementaryOptionRect(0) to (n-1). ApplyPinAction returning true ends
		/// the extender as in ActivatedButton.
		/// </summary>
		private bool SupplementaryButton(int x, int y) {
			var supplementaryStartIndex = m_moveSupplementaryToTop ? m_optionRects.Count : 0;
			for (int count = supplementaryStartIndex; count < supplementaryStartIndex + m_currentOptionExtender.GetEnabledButtons().Count; count++) {
				if ((m_moveSupplementaryToTop ? this.GetOptionRect(count) : this.GetSupplementaryOptionRect(count)).Contains(x, y)) {
					if (m_currentOptionExtender.ApplyPinAction(count)) {
						m_currentOptionExtender = null;
						m_inZoomAndPanMode = true;
						this.InScribbleMode = true;
						SuperInvalidate();
					}
					m_suspendTouchResponses = true;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// In the top-row layout, positions are offset by the number of state bitmaps;
		/// ApplyPinAction always gets the 0-based button index, and the touch is not suspended.
		/// </summary>
		private bool SupplementaryButtonInLiveDrawingMode(int x, int y) {
			int count = 0;
			if (m_currentOptionExtender == null) {
				return false;
			}
			foreach (var supplementaryOption in m_currentOptionExtender.GetEnabledButtons()) {
				Rect optionRect = m_moveSupplementaryToTop ? this.GetOptionRect(count + m_currentOptionExtender.GetStateBitmaps().Count) : this.GetSupplementaryOptionRect(count);
				if (optionRect.Contains(x, y)) {
					m_currentOptionExtender.ApplyPinAction(count);
					SuperInvalidate();
					return true;
				}
				count++;
			}
			return false;
		}

		/// <summary>
		/// Shows or hides the extender's supplementary buttons and suspends the rest of the
		/// gesture.
		/// </summary>
		private bool SupplementaryButtonExpander(int x, int y) {
			if (GetSupplementaryExpanderRect().Contains(x, y)) {
				m_currentOptionExtender.ToggleVisible();
				this.SuperInvalidate();
				m_suspendTouchResponses = true;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Unlocks touch on the nearest FormLayout ancestor so the form scrolls again; it only logs
		/// when there is none.
		/// </summary>
		private void TurnOnBaseScroll() {
			int[] parentLocation = new int[2];
			this.GetLocationOnScreen(parentLocation);
			var scrollView = ParentScrollView(this);
			if (scrollView != null) {
				InfoLog("Scroll view set to scrollable");
				scrollView.TouchLocked = false;
			} else {
				InfoLog("Scroll view expected and not found in TurnOffBaseScroll");
			}

			this.GetLocationOnScreen(parentLocation);
		}

		/// <summary>
		/// Locks the nearest FormLayout ancestor so that drags move the image or draw instead of
		/// scrolling the form.
		/// </summary>
		private void TurnOffBaseScroll() {
			int[] parentLocation = new int[2];
			this.GetLocationOnScreen(parentLocation);
			InfoLog("Just started TurnOffBaseScroll parentLocation : " + parentLocation[0].ToString() + " : " + parentLocation[1].ToString());
			var scrollView = ParentScrollView(this);
			if (scrollView != null) {
				InfoLog("Scroll view initially set to " + "scrollable" + " and this should have been a decent time to switched it");
				scrollView.TouchLocked = true;
			} else {
				InfoLog("Scroll view expected and not found in TurnOffBaseScroll");
			}
			InfoLog("Just ended TurnOffBaseScroll parentLocation : " + parentLocation[0].ToString() + " : " + parentLocation[1].ToString());
		}

		//If you multiply the TRANSFORM_MATRIX by the point in the canvas, you will
		//get a translate from the point inside the canvas back to the point 
		//in absolute coordinates on the image itself.

		//If you do your math correctly, you can get the scale_x from transform_matrix[0],
		//then use that to calculate the x location.

		//Here is a trick however that makes it a little easier.
		//Notice the translate_x value? While it is part of the transformation matrix,
		//it is itself in the coordinate space of the canvas.
		//It is the distance from the canvas' left edge that the image has been placed.

		//Simply subtract that from the x,y values and you have reduced the coordinates 
		//from a double transform to a single transform.
		//To get the actual translate, it would then be:
		//(value - translate_n) / scale_n

		public FloatPoint GetAbsolutePointF(FloatPoint clickedPoint) {
			// Example: scale 2 and translation (-100, 40) map a click at (300, 240) to ((300 +
			// 100) / 2, (240 - 40) / 2) = (200, 100). Skew terms are ignored.
			float[] transformMatrix = new float[9];
			this.m_matrix.GetValues(transformMatrix);
			float absoluteClickedX = (clickedPoint.X - transformMatrix[2]) / transformMatrix[0];
			float absoluteClickedY = (clickedPoint.Y - transformMatrix[5]) / transformMatrix[4];

			return new FloatPoint(absoluteClickedX, absoluteClickedY);
		}

		/// <summary>
		/// Same mapping, truncated toward zero, so -0.5 becomes 0 and points just left of or above
		/// the image land on the first row or column.
		/// </summary>
		public IntPoint GetAbsolutePoint(FloatPoint clickedPoint) {
			float[] transformMatrix = new float[9];
			this.m_matrix.GetValues(transformMatrix);
			float absoluteClickedXF = (clickedPoint.X - transformMatrix[2]) / transformMatrix[0];
			float absoluteClickedYF = (clickedPoint.Y - transformMatrix[5]) / transformMatrix[4];
			int absoluteClickedXI = (int) absoluteClickedXF;
			int absoluteClickedYI = (int) absoluteClickedYF;

			return new IntPoint(absoluteClickedXI, absoluteClickedYI);
		}

		protected void OnMouseDown(IntPoint e) {
			GeneralMouse(e, "up");
		}

		protected void OnMouseUp(IntPoint e) {
			GeneralMouse(e, "up");
		}

		protected void OnMouseMove(IntPoint e) {
			GeneralMouse(e, "move");
		}

		/// <summary>
		/// Turns the touch into an image pixel and reads the overlay's RGB there, alpha masked off,
		/// as a region value; it is -1 off the overlay or when there is none. The responder's
		/// return value sets m_haveSwitchedImage. Only a tiled substitute without a real bitmap
		/// stops it early.
		/// </summary>
		private void GeneralMouse(IntPoint e, string op) {
			if (m_baseImage == null && m_baseImageTiledSubstitute != null) {
				return;
			}
			IntPoint clickedPoint = GetAbsolutePoint(new FloatPoint(e.X, e.Y));
			int i = -1;
			int x = clickedPoint.X;
			int y = clickedPoint.Y;
			if (m_overlay != null) {
				if (x < m_overlay.Width) {
					if (y < m_overlay.Height) {
						if (x >= 0 && y >= 0) {
							i = m_overlay.GetPixel(x, y);
							i &= 0xFFFFFF;
						}
					}
				}
			}
			if (m_touchResponder != null) {
				m_haveSwitchedImage = m_touchResponder.Invoke(i, x, y);
			}
		}

		/// <summary>
		/// m_lines holds each finished stroke as an IntPoint[] in image pixels; m_points holds the
		/// stroke in progress. Both are ArrayLists, so the points are boxed and cast back on read.
		/// </summary>
		private ArrayList m_lines = new ArrayList();
		private ArrayList m_points = new ArrayList();

		/// <summary>
		/// Returns the first PinOverlayView that is either not editable or editable with
		/// multi-select; editable single-select views are skipped, and null comes back when none
		/// qualify.
		/// </summary>
		private PinOverlayView GetLiveDrawingExtender() {
			if (this.OptionExtenders != null) {
				PinOverlayView theExtender = null;
				foreach (var optionExtender in this.OptionExtenders) {
					theExtender = optionExtender as PinOverlayView;
					if (theExtender != null) {
						if (theExtender.CanEdit()) {
							if (!theExtender.IsMultiSelectEnabled) {
								continue; // must be ordinary markers
							}
						}
						return theExtender;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Each of these swaps item 0 of the live-drawing extender; the "off" and "have updates"
		/// states use the same drawable.
		/// </summary>
		public void SetSyncIndicatorOn() {
			this.SetSyncIndicator(0, nornedex.android.ui.NuggetHost.Resource.Drawable.aopmp_sync_meter);
		}

		public void SetSyncIndicatorOff() {
			this.SetSyncIndicator(0, nornedex.android.ui.NuggetHost.Resource.Drawable.aopmp_sync_rr_meter);
		}

		public void SetSyncIndicatorHaveUpdates() {
			this.SetSyncIndicator(0, nornedex.android.ui.NuggetHost.Resource.Drawable.aopmp_sync_rr_meter);
		}

		/// <summary>
		/// Skipped in nudger or asset mode; the view redraws only when the replacement succeeds.
		/// </summary>
		private void SetSyncIndicator(int itemNo, int resourceId) {
			if (!InNudgerMode && !this.InAssetMode) { // don't make ourselves flush
				PinOverlayView liveDrawingExtender = GetLiveDrawingExtender();
				if (liveDrawingExtender != null) {
					if (liveDrawingExtender.ReplaceBitmap(itemNo, this.DecodeResource(Resources, resourceId))) {
						SuperInvalidate();
					}
				}
			}
		}

		private Rect GetSupplementaryExpanderRect() {
			return GetSupplementaryRect(0);
		}

		private Rect GetSupplementaryOptionRect(int i) {
			return GetSupplementaryRect(i + 1);
		}

		/// <summary>
		/// Index 0 is the expander at the top right. Later buttons fill a column downward from
		/// below the expander, then start a new column one button width further left. Example: a
		/// 700 px tall view and 64 px buttons give (700 - 64 - 2) / 64 = 9 per column, so
		/// supplementary index 10 lands in column 1, row 1, at y = 132 and right edge Right - 66.
		/// </summary>
		private Rect GetSupplementaryRect(int i) {

			int padding = 2;
			int optionWidth = m_bmpOptionZoomOn.Width;
			int optionHeight = m_bmpOptionZoomOn.Height;
			if (i == 0) {
				// the expander button
				return new Rect(Right - optionWidth - padding, 0, Right - padding, optionHeight);
			} else {
				int optionsPerRow = (Bottom - Top - optionHeight - padding) / optionHeight;
				if (optionsPerRow == 0) {
					optionsPerRow = 1;
				}
				i = i - 1; // correct to ignore the expander
				var rowNo = i / optionsPerRow;
				int yOffset = optionHeight + padding; // skip the expander
				var colOffset = i % optionsPerRow;
				if (colOffset > 0) {
					yOffset = yOffset + (colOffset * (optionHeight + padding));
				}
				int xOffset = Right - (rowNo * (optionWidth + padding));
				return new Rect(xOffset - optionWidth, yOffset, xOffset, yOffset + optionHeight);
			}
		}

		/// <summary>
		/// Stops releases in pan mode from being treated as clicks.
		/// </summary>
		public void SetZoomModeCCL() {
			m_allowTapMode = true;
		}

		/// <summary>
		/// Both size helpers prefer the real bitmap, then the tiled substitute's intrinsic size,
		/// and return 0 when there is neither.
		/// </summary>
		private int BaseImageHeight() {
			if (m_baseImage != null) {
				return m_baseImage.Height;
			} else if (m_baseImageTiledSubstitute != null) {
				return m_baseImageTiledSubstitute.IntrinsicHeight;
			}
			return 0;
		}

		private int BaseImageWidth() {
			if (m_baseImage != null) {
				return m_baseImage.Width;
			} else if (m_baseImageTiledSubstitute != null) {
				return m_baseImageTiledSubstitute.IntrinsicWidth;
			}
			return 0;
		}

		/// <summary>
		/// Pulls the translation back inside the allowed range, copies the result into ImageMatrix
		/// and redraws.
		/// </summary>
		private void fixTrans() {
			m_matrix.GetValues(m_m);
			float transX = m_m[Matrix.MtransX];
			float transY = m_m[Matrix.MtransY];
			int imageWidth = BaseImageWidth();
			int imageHeight = BaseImageHeight();
			float fixTransX = getFixTrans(transX, m_viewWidth, m_saveScale * imageWidth);
			float fixTransY = getFixTrans(transY, m_viewHeight, m_saveScale * imageHeight);
			if (fixTransX != 0 || fixTransY != 0) {
				bool result = m_matrix.PostTranslate(fixTransX, fixTransY);
			}
			this.ImageMatrix = new Matrix(m_matrix);

			this.SuperInvalidate();
		  }

		/// <summary>
		/// Posts an invalidate to every View ancestor up the parent chain, then invalidates this
		/// view.
		/// </summary>
		public void SuperInvalidate() {
			{
				IViewParent parentOrAncestor = this.Parent;
				while (parentOrAncestor != null) {
					if (parentOrAncestor is View) {
						var parentView = parentOrAncestor as View;
						parentView.PostInvalidate();
					}
					parentOrAncestor = parentOrAncestor.Parent;
				}
			}
			this.Invalidate();
		}

		/// <summary>
		/// For content larger than the view the allowed translation is from view - content up to 0,
		/// and for smaller content from 0 up to view - content; the return value is the correction.
		/// Example: view 1000, content 2000: a translation of 50 returns -50 and one of -1200
		/// returns +200.
		/// </summary>
		private float getFixTrans(float trans, float viewSize, float contentSize) {
			float minTrans, maxTrans;
			if (contentSize <= viewSize) {
				minTrans = 0;
				maxTrans = viewSize - contentSize;
			} else {
				minTrans = viewSize - contentSize;
				maxTrans = 0;
			}
			if (trans < minTrans)
				return -trans + minTrans;
			if (trans > maxTrans)
				return -trans + maxTrans;
			return 0;
		}

		/// <summary>
		/// Blocks drag movement along an axis where the whole image already fits.
		/// </summary>
		private float getFixDragTrans(float delta, float viewSize, float contentSize) {
			if (contentSize <= viewSize) {
				return 0;
			}
			return delta;
		}

		private static FormLayout ParentScrollView(View view) {
			{
				IViewParent parentOrAncestor = view.Parent;
				while (parentOrAncestor != null) {
					if (parentOrAncestor is FormLayout) {
						return (FormLayout) parentOrAncestor;
					}
					parentOrAncestor = parentOrAncestor.Parent;
				}
			}
			return null;
		}

		/// <summary>
		/// A repeated down while a stroke is being collected is ignored. Both branches convert to
		/// image pixels the same way, then start a fresh stroke in m_points or in the free pen.
		/// </summary>
		protected void ScribbleOnMouseDown(IntPoint e) {
			InfoLog("In ScribbleOnMouseDown m_collectPoints=" + m_collectPoints.ToString() + " m_inScribbleMode=" + m_inScribbleMode.ToString());
			if (!m_collectPoints) {
				m_collectPoints = true;

				IntPoint clickedPoint;
				if (!m_inScribbleMode) {
					clickedPoint = GetAbsolutePoint(new FloatPoint(e.X, e.Y));
					InfoLog("Setting clicked point e.X=" + e.X.ToString() + " e.Y=" + e.Y.ToString());
					InfoLog("Setting clicked point clickedPoint.X=" + clickedPoint.X.ToString() + " clickedPoint.Y=" + clickedPoint.Y.ToString());
				} else {
					// for the API representing the added elements to present the points in the same way as from the formal UI
					// or another open API
					// which have no zoom so m_saveScale will have been set at 1 upon initialisation.
					clickedPoint = GetAbsolutePoint(new FloatPoint(e.X, e.Y));
				}
				m_lastPoint = clickedPoint;
				if (!UsingFreePenInsteadOfDefault()) {
					m_points.Clear();
					m_points.Add(m_lastPoint);
				} else {
					FreePenModeClearAndAdd(clickedPoint);
				}
			}
		}

		/// <summary>
		/// Adds the point to the free pen's current stroke; anything other than a DrawingOverlay is
		/// ignored.
		/// </summary>
		private void FreePenModeClearAndAdd(IntPoint clickedPoint) {
			if (m_currentOptionExtender != null) {
				if (m_currentOptionExtender is DrawingOverlay) {
					((DrawingOverlay) m_currentOptionExtender).AddPointToCurrentStroke(clickedPoint);
				}
			}
		}

		/// <summary>
		/// With the default pen, the boxed points are copied into an IntPoint[] appended to
		/// m_lines. With the free pen, the stroke is closed using the detector's scale factor
		/// truncated to an int.
		/// </summary>
		protected void ScribbleOnMouseUp(IntPoint e) {
			InfoLog("In ScribbleOnMouseUp m_collectPoints=" + m_collectPoints.ToString() + " m_inScribbleMode=" + m_inScribbleMode.ToString());

			if (!UsingFreePenInsteadOfDefault()) {
				if (m_collectPoints) {
					m_collectPoints = false;
					IntPoint[] lineArray = new IntPoint[m_points.Count];
					for (int i = 0; i < m_points.Count; i++) {
						IntPoint messyArrayListItem = (IntPoint) m_points[i];
						lineArray[i].X = messyArrayListItem.X;
						lineArray[i].Y = messyArrayListItem.Y;
					}
					m_lines.Add(lineArray);
					m_points.Clear();
				}
			} else {
				FreePenDuplicatingTheStuffAbove((int)m_scaleDetector.ScaleFactor);
			}
		}

		/// <summary>
		/// Closes the free-pen stroke only while points are being collected, clearing the dirty
		/// flag and calling StartStroke with the given factor.
		/// </summary>
		private void FreePenDuplicatingTheStuffAbove(int scaleFactor) {
			if (m_currentOptionExtender != null) {
				if (m_currentOptionExtender is DrawingOverlay && m_collectPoints) {
					m_collectPoints = false;
					((DrawingOverlay) m_currentOptionExtender).IsDirty = false;
					((DrawingOverlay) m_currentOptionExtender).StartStroke(scaleFactor);
				}
			}
		}

		/// <summary>
		/// Converts to image pixels so strokes are stored at bitmap resolution whatever the zoom,
		/// creates the pen on first use, appends the point and draws the segment from the previous
		/// point into the scribble layer.
		/// </summary>
		protected void ScribbleOnMouseMove(IntPoint e) {
			InfoLog("In ScribbleOnMouseMove m_collectPoints=" + m_collectPoints.ToString() + " m_inScribbleMode=" + m_inScribbleMode.ToString());
			IntPoint clickedPoint = GetAbsolutePoint(new FloatPoint(e.X, e.Y));
			if (m_collectPoints) {
				if (m_recordingPen == null) {
					m_recordingPen = new ScribblePen(GetPenColour(m_jobModeJustSoWeCanCreatedThePenAfterWeveGotTheSettings, -1), GetPenWidth());
				}
			}
			if (!UsingFreePenInsteadOfDefault()) {
				if (m_collectPoints) {
					int x = m_points.Add(clickedPoint);
					InfoLog("m_collectPoints?=" + m_collectPoints.ToString() + " about to draw line from " + m_lastPoint.X.ToString() + " " + m_lastPoint.Y.ToString() + " to " + clickedPoint.X.ToString() + " " + clickedPoint.Y.ToString());

					DrawLine(m_zoomableScribblesBitmap, m_recordingPen, m_lastPoint.X, m_lastPoint.Y, clickedPoint.X, clickedPoint.Y);
				}
			} else {
				FreePenDuplicateAllOfAboveIncludingm_CollectPoints(clickedPoint);
			}
			if (m_collectPoints) {
				m_lastPoint = clickedPoint;
				this.SuperInvalidate();
			}
		}

		/// <summary>
		/// Extends the free pen's last stroke only while points are being collected.
		/// </summary>
		private void FreePenDuplicateAllOfAboveIncludingm_CollectPoints(IntPoint position) {
			if (m_currentOptionExtender != null) {
				if (m_currentOptionExtender is DrawingOverlay && m_collectPoints) {
					((DrawingOverlay) m_currentOptionExtender).AddPointToLastStroke(position);
					this.SuperInvalidate();
				}
			}
		}

		/// <summary>
		/// Returns the live list itself, so later clears and additions show through to the caller.
		/// </summary>
		public ArrayList GetScribbleLines() {
			return m_lines;
		}

		/// <summary>
		/// Reports -1 by -1 when no scribble layer exists.
		/// </summary>
		public Dimensions GetScribbleDimensions() {
			if (m_zoomableScribblesBitmap != null) {
				return new Dimensions(m_zoomableScribblesBitmap.Width, m_zoomableScribblesBitmap.Height);
			} else {
				return new Dimensions(-1, -1);
			}
		}

		public int GetScribblePenWidth() {
			if (m_recordingPen != null) {
				return m_recordingPen.Width;
			} else {
				return PEN_WIDTH;
			}
		}

		/// <summary>
		/// A null bitmap makes this a no-op. The line is stroked at the pen width on a temporary
		/// canvas that is disposed afterwards.
		/// </summary>
		private void DrawLine(global::Android.Graphics.Bitmap bitmap, ScribblePen pen, float startX, float startY, float endX, float endY) {
			if (bitmap != null) {
				global::Android.Graphics.Paint paint = new global::Android.Graphics.Paint();
				paint.Color = pen.Color;
				paint.TextSize = pen.Width;
				paint.StrokeWidth = pen.Width;
				paint.SetStyle(Paint.Style.Stroke);
				using (global::Android.Graphics.Canvas c = new global::Android.Graphics.Canvas(bitmap)) {
					c.DrawLine(startX, startY, endX, endY, paint);
				}
			}
		}

		private void InfoLog(string text) {
			int ret = global::Android.Util.Log.Info("TouchableImageView", text);
		}

		/// <summary>
		/// Non-empty data rebuilds the layer and disables the view so no more lines can be drawn;
		/// empty data drops the layer and the stroke list.
		/// </summary>
		public void SetScribbleFromBytes(string scribbleBytes, JobMode jobMode, bool readOnly, int scaleFactor, int defaultPenARGB) {
			InfoLog("Just about to set scribble bytes");
			if (!string.IsNullOrEmpty(scribbleBytes)) {
				InfoLog("non-Empty scribble bytes");
				ZoomableScribblesBitmap = SetScribbleFromStoredBytes(scribbleBytes, jobMode, readOnly, scaleFactor, defaultPenARGB);
				this.Enabled = false; //so no more line drawing
			} else {
				InfoLog("Empty scribble bytes");
				ZoomableScribblesBitmap = null;
				m_lines.Clear();
			}
			SuperInvalidate();
		}

		/// <summary>
		/// Precedence: Delivery is green, Damage is red, then an explicit ARGB where -1 means none,
		/// then the DefaultPenColour setting. At that last step colourToUse is still black, so the
		/// setting's fallback is "Black".
		/// </summary>
		private Color GetPenColour(JobMode jobMode, int defaultPenARGB) {
			Color colourToUse = Color.Black;
			if (jobMode == JobMode.Delivery) {
				colourToUse = Color.Green;
			} else if (jobMode == JobMode.Damage) {
				colourToUse = Color.Red;
			} else if (defaultPenARGB != -1) {
				colourToUse = new Color(defaultPenARGB);
			} else if (m_parentSettings != null) {
				colourToUse = ShapeXml.GetColorAttributeOrDefault(m_parentSettings, "DefaultPenColour", colourToUse == Color.Green ? "Green" : "Black");
			}
			return colourToUse;
		}

		/// <summary>
		/// Reports the pen's colour once the pen exists, otherwise the colour it would be created
		/// with.
		/// </summary>
		public int DefaultPenColourARGB {
			get {
				if (m_recordingPen != null) {
					return m_recordingPen.Color.ToArgb();
				} else {
					return (int)GetPenColour(m_jobModeJustSoWeCanCreatedThePenAfterWeveGotTheSettings, -1);
				}
			}
		}

		/// <summary>
		/// Reads DefaultPenWidth from the parent settings, falling back to "5".
		/// </summary>
		private int GetPenWidth() {
			return ShapeXml.GetIntAttribute(m_parentSettings, "DefaultPenWidth", PEN_WIDTH.ToString());
		}

		/// <summary>
		/// Scaled to a multiplier - binary or decimal maths as appropriate
		/// </summary>
		public int ScaledInteger(int numerator, decimal multiplier) {
			// Example: 100 × 0.75 = 75.0 gives 75, and 3 × 0.5 = 1.5 becomes 2.0 and gives 2.
			// Casting a decimal truncates toward zero, so -1.5 becomes -1.0 and gives -1.
			decimal preInteger = numerator * multiplier;
			int ret = (int) (preInteger + 0.5M); // rounds to the nearest pixel
			return ret;
		}

		/// <summary>
		/// Decodes a base64 stream of little-endian Int32 values. The layout is an optional header,
		/// then source width and height, a line count, and for each line a point count followed by
		/// x,y pairs. Points are rescaled by BaseImage.Width / source width: stored at 1000 wide
		/// onto a 2000 px image, (10, 20) becomes (20, 40). Returns null when there is no base
		/// image or the bitmap cannot be created. Unless readOnly, m_lines is replaced by the
		/// decoded lines.
		/// </summary>
		public Bitmap SetScribbleFromStoredBytes(string base64String, JobMode jobMode, bool readOnly, int scaleFactor, int defaultPenARGB) {
			Bitmap bmp = null;

			if (!readOnly) {
				m_lines.Clear();
			}

			byte[] data = Convert.FromBase64String(base64String);
			using (MemoryStream memoryStream = new MemoryStream(data)) {
				InfoLog("Have loaded memoryStream");

				BinaryReader binReader = new BinaryReader(memoryStream);

				PenWidthAndSerialisationVersion params1 = ProcessMagicNumberAndPreamble(binReader);
				int serialisationVersion = params1.SerialisationVersion;
				int penWidth = params1.PenWidth;

				using (ScribblePen pen = new ScribblePen(GetPenColour(jobMode, defaultPenARGB), penWidth)) {

					int srcWidth = binReader.ReadInt32();
					int srcHeight = binReader.ReadInt32();
					// A stored width of 0 is replaced by the base image width, which keeps the
					// multiplier finite.
					if (srcWidth == 0) {
						if (m_baseImage != null || m_baseImageTiledSubstitute != null) {
							srcWidth = BaseImageWidth();
						}
					}
					if (srcHeight == 0) { // we never ship the newer version of the software with zero contents - but saved jobs may start off like this.
						if (m_baseImage != null || m_baseImageTiledSubstitute != null) {
							int baseImageHeight = BaseImageHeight();
						}
					}
					InfoLog("Have read int32 values in scribble file");
					if (BaseImage != null) { // if null then we are presenting a still image from a different location to the job image.
						InfoLog("scribbles layers base dimentions matched original");

						bmp = SafeGetBitmap(BaseImage.Width, BaseImage.Height, string.Format("with BaseImage.Width={0}, BaseImage.Height={1}", BaseImage.Width, BaseImage.Height));
					}
					if (bmp != null) {
						InfoLog("Are making sure bitmaps are not null");
						decimal multiplier = BaseImage.Width / (decimal) srcWidth;
						// The point counts are trusted as read; a truncated stream raises an
						// end-of-stream exception from BinaryReader.
						int lineCount = binReader.ReadInt32();
						for (int lineNo = 0; lineNo < lineCount; lineNo++) {
							int pointsInLine = binReader.ReadInt32();
							IntPoint[] thisPoints = new IntPoint[pointsInLine];
							int penX = -1, penY = -1;
							for (int pointCount = 0; pointCount < pointsInLine; pointCount++) {

								int pointX = ScaledInteger(binReader.ReadInt32(), multiplier);
								int pointY = ScaledInteger(binReader.ReadInt32(), multiplier);

								// The first point only positions the pen; each later point draws a
								// segment from the previous one.
								if (pointCount > 0) {
									DrawLine(bmp, pen, penX, penY, pointX, pointY);
								}
								thisPoints[pointCount].X = pointX;
								thisPoints[pointCount].Y = pointY;
								penX = pointX;
								penY = pointY;
							}
							if (!readOnly) {
								m_lines.Add(thisPoints);
							}
						}
					}
					InfoLog("Scribble decoding complete");
				}

			}

			return bmp;
		}

		/// <summary>
		/// Reads as many characters as the marker holds and compares them. With no marker, the
		/// stream is rewound to the start and treated as headerless: default width, version 0. A
		/// stream that cannot seek throws instead. After a marker, version 1 carries a pen width;
		/// any other version returns the defaults without reading further.
		/// </summary>
		private PenWidthAndSerialisationVersion ProcessMagicNumberAndPreamble(BinaryReader bReader) {
			bool hasMagicNumber = true;
			char[] fileMagicNumber = bReader.ReadChars(MAGIC_NUMBER.GetLength(0));
			if (fileMagicNumber.Length != MAGIC_NUMBER.GetLength(0)) {
				hasMagicNumber = false;
			} else {
				for (int magicCounter = 0; magicCounter < MAGIC_NUMBER.GetLength(0); magicCounter++) {
					if (fileMagicNumber[magicCounter] != MAGIC_NUMBER[magicCounter]) {
						hasMagicNumber = false;
						break;
					}
				}
			}
			if (!hasMagicNumber) {
				if (bReader.BaseStream.CanSeek) {
					long ret = bReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
					return new PenWidthAndSerialisationVersion(PEN_WIDTH, 0);
				} else {
					throw new System.Exception("input is broken - no magic number, means no back and forth either");
				}
			} else {
				int serialisationVersion = bReader.ReadInt32();
				if (serialisationVersion == 1) {
					int penWidth = bReader.ReadInt32();
					return new PenWidthAndSerialisationVersion(penWidth, serialisationVersion);
				} else {
					return new PenWidthAndSerialisationVersion(PEN_WIDTH, 0);
				}
			}
		}

		/// <summary>
		/// Holder for the two header values returned by ProcessMagicNumberAndPreamble.
		/// </summary>
		private class PenWidthAndSerialisationVersion {
			public int PenWidth;
			public int SerialisationVersion;

			public PenWidthAndSerialisationVersion(int penWidth, int serialisationVersion) {
				PenWidth = penWidth;
				SerialisationVersion = serialisationVersion;
			}
		}

		public void ClearScribbleLines() {
			m_lines.Clear();
		}

		internal int ScaleQuickFix() {
			// Truncates the detector's last scale factor, so 1.8 becomes 1.
			return (int) m_scaleDetector.ScaleFactor;
		}

		/// <summary>
		/// Resets the transform through the parameterless SetMatrix.
		/// </summary>
		internal void ResetZoomEtc() {
			SetMatrix();
		}

		/// <summary>
		/// Passes the configuration string to the dialog launcher, if one is set.
		/// </summary>
		internal void GeneralDialog(string thisWillBeTheConfig) {
			if (m_genericDialogLauncher != null) {
				m_genericDialogLauncher(thisWillBeTheConfig);
			}
		}

		public void ComplexExtenderConfig(IMapTool extender) {
			if (m_complexExtenderConfig != null) {
				m_complexExtenderConfig(extender);
			}
		}

		// Called by the Fragment so the TouchImageView can know the results of an activity that was
		// created on the base of parent activity - used for multiple decoration pin pop-up configuration
		// which is gathered in the same fashion as the original activity.
		public void SetPopupResultForOptionExtender(XmlDocument resultDocument) {
			// In exclusive live drawing mode with a handler, the popup result goes out with the
			// stored asset ids, template id and tapped point. Otherwise the current extender saves
			// it into its own document and the view redraws.
			if (m_exclusiveLiveDrawingMode) {
				if (m_liveDrawingHandler != null) {
					m_liveDrawingHandler(m_assetListItemId, m_assetListItemGuid, m_popupTemplateId, resultDocument, m_tappedPoint);
					return;
				}
			}
			if (m_currentOptionExtender != null) {
				m_currentOptionExtender.SaveToDocument(resultDocument);
				SuperInvalidate();
            }
        }

		/// <summary>
		/// Creates the named shape through ShapeFactory and registers it as an anchor template
		/// shown among the option buttons.
		/// </summary>
		public void AddExtender(string extenderName, XmlElement parentNuggetSettings) {
			if (m_registeredOptionExtenders != null) {
				m_registeredOptionExtenders.Add(ShapeFactory.CreateShape(extenderName, this, true, parentNuggetSettings, null, false));
			}
		}

		public void AddExtender(string extenderName, XmlElement parentNuggetSettings, Dictionary<string, string> jobDetails) {
			if (m_registeredOptionExtenders != null) {
				m_registeredOptionExtenders.Add(ShapeFactory.CreateShape(extenderName, this, true, parentNuggetSettings, null, false));
			}
		}

		public void AddExtender(IMapTool optionExtender) {
			AddExtender(optionExtender, false);
		}

		/// <summary>
		/// Appends to the live list, creating it if needed, and makes the extender current.
		/// </summary>
		public void AddExtender(IMapTool optionExtender, bool makeCurrent) {
			if (m_optionExtenders == null) {
				m_optionExtenders = new Collection<IMapTool>();
			}
			m_optionExtenders.Add(optionExtender);
			m_currentOptionExtender = optionExtender;
		}

		/// <summary>
		/// Gathers the matches first and removes them afterwards, so the collection is not changed
		/// while it is being enumerated. m_currentOptionExtender is left unchanged.
		/// </summary>
		public void RemoveExistingExtender(string extenderName) {
			if (m_optionExtenders == null) { return; }
			Collection<IMapTool> toRemove = new Collection<IMapTool>();
			foreach (var option in m_optionExtenders) {
				if (option.GetOverlayElementName() == extenderName) {
					toRemove.Add(option);
				}
			}
			foreach (var item in toRemove) {
				bool result = m_optionExtenders.Remove(item);
            }
        }

        /// <summary>
        /// Asks the live-drawing extender to select the pin for the given asset; does nothing when
        /// there is no such extender.
        /// </summary>
        public void SetAdjustingModeForIcon(int assetListItemId, Guid assetLocalGuid) {
			PinOverlayView liveDrawingExtender = this.GetLiveDrawingExtender();
			if (liveDrawingExtender != null) { // the first time through we have nothing to record a move of.
				liveDrawingExtender.FindSelectedPin(assetListItemId, assetLocalGuid);
			}
		}

		/// <summary>
		/// Records the chosen icon's point and ids so SetPopupResultForOptionExtender can report
		/// them.
		/// </summary>
		public void OneIconSelectedEitherWithOneTapOrFromChoice(FloatPoint point, int listItemId, Guid listItemGuid) {
			this.SavePointForLiveDrawingResults(new IntPoint((int)point.X, (int)point.Y));
			m_assetListItemId = listItemId;
			m_assetListItemGuid = listItemGuid;
		}

		/// <summary>
		/// -1 and Guid.Empty mark the upcoming popup result as belonging to a new icon; the pending
		/// pin is placed at the image point.
		/// </summary>
		public void CreateTemporaryIcon(FloatPoint pointF) {
			PinOverlayView liveDrawingExtender = this.GetLiveDrawingExtender();
			m_assetListItemId = -1;
			m_assetListItemGuid = Guid.Empty;
			liveDrawingExtender.CreatePendingPin(pointF);
		}

		/// <summary>
		/// Builds a minimal LiveDrawingMode element with name and types attributes to create the
		/// extender when none exists yet. It then makes the extender current, sends it a nudge of
		/// -1, clears nudger and asset modes and refreshes its buttons for the asset mode.
		/// </summary>
		public void ActivateAndMaybeCreateLiveDrawingExtender(XmlElement parentSettings) {
			PinOverlayView liveDrawingExtender = GetLiveDrawingExtender();

			if (liveDrawingExtender == null) {
				XmlDocument dummyDocument = new XmlDocument();
				dummyDocument.LoadXml("<LiveDrawingMode></LiveDrawingMode>");
				dummyDocument.DocumentElement.SetAttribute("name", "", "DrawLiveIconsPopupMode");
				dummyDocument.DocumentElement.SetAttribute("types", "", "Create;Append");
				liveDrawingExtender = ShapeFactory.CreateShapeFromXml(dummyDocument.DocumentElement, this, false, parentSettings, true) as PinOverlayView;
				this.AddExtender(liveDrawingExtender, true);
			}

			m_currentOptionExtender = liveDrawingExtender;
			liveDrawingExtender.HandleNudge(-1);
			this.InNudgerMode = false;
			m_inAssetMode = false;
			liveDrawingExtender.UpdateButtons(this.m_inAssetMode);
		}

		/// <summary>
		/// Stores the point and replaces both the stroke list and the in-progress stroke with that
		/// single point.
		/// </summary>
		public void SavePointForLiveDrawingResults(IntPoint clickedPoint) {
			m_tappedPoint = new IntPoint(clickedPoint.X, clickedPoint.Y);

			// The following is aperantly redundant in both this tactic and the next
			m_lines.Clear();
			m_points.Clear();
			m_points.Add(m_tappedPoint);

			IntPoint[] theLine = new IntPoint[] {new IntPoint(clickedPoint.X, clickedPoint.Y)};
			// if we use a proper scribble gesture method we will see if this apparent redundancy is required.
			m_lines.Add(theLine);
		}
	}

}
