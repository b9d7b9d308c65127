/*
 * Shows one layer of a layered annotation definition in landscape: a base picture, plus an overlay
 * bitmap whose colored regions stand for the layer's annotations. BuildLayout wires the views,
 * reads the definition id stored for claimId and shows layer 1 through ShowLayer, which loads the
 * bitmaps and scribbles, creates the layer result and resets the touch modes. Taps on the image
 * reach TryFindLayerAtColor, which matches the tapped color to an annotation and then moves to
 * another layer or starts a child activity. Strokes drawn in scribble mode are encoded and stored
 * per layer by SaveScribble, which runs before every layer change or launch. The two overlay
 * renderers recolor each entry by its damage and result state, once per load, guarded by
 * highlightDrawn and overlayKeyDrawn.
 */
using System ;
using System.Collections ;
using System.IO ;
using System.Xml ;
using Android.App ;
using Android.Content ;
using Android.Content.PM ;
using Android.Graphics ;
using Android.Graphics.Drawables ;
using Android.OS ;
using Android.Views ;
using Android.Widget ;
using nornedex.General ;
using nornedex.General.Forms ;
using nornedex.General.Utilities ;
using nornedex.Android.UI ;
using App.Configuration;
using Annotation;

namespace App
{
	[ Activity(ScreenOrientation = ScreenOrientation.Landscape, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden) ]
	
	public class ScribbleActivity : SettingsActivity
	{
		#region fields
		/// <summary>
		/// Custom view that holds the base picture, the overlay and the scribble strokes. It is
		/// created in BuildLayout only when the image container exists.
		/// </summary>
		TouchableImageView
			imageView ;

		/// <summary>
		/// Decoded overlay of the current layer. Its width and height size every pixel array used
		/// by the renderers.
		/// </summary>
		Bitmap
			overlayBitmap ;

		/// <summary>
		/// Set once DrawHighlightOverlay has recolored the overlay, so later renders skip the work.
		/// LoadLayerBitmaps and RefreshOverlay clear it.
		/// </summary>
		bool highlightDrawn ;
		
		/// <summary>
		/// Same once-only guard for DrawOverlayKey. Only LoadLayerBitmaps clears it.
		/// </summary>
		bool
			overlayKeyDrawn ;
		
		/// <summary>
		/// layerNumber is the layer on screen. Layer 1 is the start layer: it allows no scribbling,
		/// it is the only layer where the picture mask opens, and it is the only layer where
		/// results are looked up by DefinitionIndex. claimId comes from the intent parameters in
		/// SetupLayout.
		/// </summary>
		int
			annotationDefinitionId ,
			claimId ,
			layerNumber ;

		/// <summary>
		/// Definition returned by InitAnnotationDefinition. ShowFirstLayer and TryFindLayerAtColor
		/// query it by XPath.
		/// </summary>
		XmlDocument
			annotationDefinition ;

		LinearLayout
			annotationView ,
			imageContainer ;

		ImageView
			magnifierImage ,
			zoomOutImage ,
			zoomInImage ,
			scribbleToggleImage ,
			claimCauseImage ;

		OverdrawableImageView
			overdrawableImageView ;	

		/// <summary>
		/// currentLayerElement supplies the attributes that PageToLayer and UpdateMagnifierButtons
		/// read.
		/// </summary>
		XmlElement
			selectedAnnotation ,
			currentLayerElement ; 

		/// <summary>
		/// Wraps currentLayerElement. Its Entries drive the per-entry recoloring in both renderers.
		/// </summary>
		LayerDefinition
			currentLayer ;

		Bitmap
			baseBitmap ,
			workBitmap ;

		LinearLayout
			navigationContainer ;
		
		Button
			addCommentButton ,
			supportingDocsButton ,
			checklistButton ,
			clearAnnotationsButton ,
			resultButton ;

		ImageView
			damageToggleImage ,
			panImage ,
			pictureMaskImage ,
			touchModeImage ,
			nonTouchModeImage ;

		Button
			showNavigationButton ;
		
		JobMode
			jobMode ;

		bool pageToSupportingPictures ;

		PanelEditor
			panelEditor ;

		/// <summary>
		/// overlayPixels is read once per load from the decoded overlay and serves as the source
		/// for recoloring. maskPixels is filled from the overlay on each highlight pass and written
		/// back. Both hold width times height ints; an 800 by 600 overlay needs 480000 of them.
		/// </summary>
		int [ ]
			overlayPixels ,
			maskPixels ;
		#endregion

		#region constructors
		/// <summary>
		/// Passes the caller id and screen metrics to the base, with null for two of its arguments,
		/// and builds the layout at once.
		/// </summary>
		public ScribbleActivity
			(
			string callerID
			, string callingAppID
			, string callingAppKey
			, int screenWidth
			, int screenHeight
			, string screenDensityCategory
			)
			: base ( callerID , null , null , false , screenWidth , screenHeight , screenDensityCategory )
		{
			// Runs before OnCreate, so any state that SetupLayout sets is not yet in place here.
			BuildLayout ( ) ;
		}

		/// <summary>
		/// Parameterless constructor kept for the runtime to create the activity from an intent.
		/// Setup then happens in OnCreate.
		/// </summary>
		[global::Android.Runtime.PreserveAttribute()]
		public ScribbleActivity ( )
		{ }
		#endregion

		#region internal methods
		void BuildLayout ( )
		{
			// Assumes the form has a first section whose first child is a ControlNode. If not, the
			// casts yield null and the later member calls fail.
			var section =
				Bridge . Children [ 0 ] as
				FormSection ;

			var
				controlNode =
					section . Children [ 0 ] as
					ControlNode ;

			var bodyElement = 
				GetConfigElement
				(
					StringDecoder . DecodeString (
						119018 )
				) ;

			bodyElement . SetAttribute (
				StringDecoder . DecodeString ( 
					68316 ) , "" ) ;
			
			// The definition id is stored as text on the claim's record. int.Parse below throws if
			// it is missing or not numeric.
			var definitionIdText =
				ConfiguredApplication . theApp . Store . GetRecordValue
					( claimId ,
							StringDecoder . DecodeString ( 120157 ) ) ;
				
			jobMode =
				ConfiguredApplication . theApp . LayeredResults . AnnotationJobMode ;
			
			annotationDefinitionId =
				int . Parse ( definitionIdText ) ;
			
			// Puts the definition into the layered result before InitAnnotationDefinition reads it
			// further down.
			ConfiguredApplication . theApp . LayeredResults .
				SetLayeredAnnotationDefinitionIntoResult
					( annotationDefinitionId , claimId ) ;

			panelEditor =
				controlNode . AddImageElement ( bodyElement ) ;

			// The close button, as the result popup has it, hands the annotation back to the
			// caller.
			var closeElement =
				GetConfigElement ( StringDecoder . DecodeString ( 90966 ) ) ;
			closeElement . SetAttribute ( StringDecoder . DecodeString ( 68316 ) , StringDecoder . DecodeString ( 90979 ) ) ;
			controlNode . AddButtonElement ( closeElement , new EventHandler ( OnCloseClick ) ) ;

			// Inflated without attaching to ContentContainer. ConfigureTab then places it together
			// with the editor panel.
			annotationView =
				LayoutInflater . From ( this ) . Inflate ( 2131361843 , ContentContainer , false )
					as LinearLayout ;

			ViewHelpers . ConfigureTab ( annotationView , panelEditor . Panel ) ;
			
			// Arrange before Refresh, so the refresh works on the arranged section.
			section . Arrange ( ) ;
			section . Refresh ( ) ;

			imageContainer =
				annotationView . FindViewById ( 2131230840 ) as LinearLayout ;
			
			// All image and navigation wiring depends on this container. Without it no image view
			// is created and no layer is shown.
			if ( imageContainer != null )
			{
				var imageLayout =
					imageContainer . FindViewById ( 2131230834 ) as LinearLayout ;

				var magnifierLayout =
					imageContainer . FindViewById ( 2131230875 ) as LinearLayout ;

				magnifierImage =
					imageContainer . FindViewById ( 2131230752 ) as ImageView ;

				zoomOutImage =
					imageContainer . FindViewById ( 2131230753 ) as ImageView ;

				zoomInImage =
					imageContainer . FindViewById ( 2131230754 ) as ImageView ;

				scribbleToggleImage =
					imageContainer . FindViewById ( 2131230827 ) as ImageView ;

				bool showScribbleToggle =
					false ;

				// The scribble toggle appears only in DeliveryClosing mode, and only when a
				// delivery result exists. Its Tag starts at 0, which OnScribbleToggleClick flips
				// between 0 and 1.
				if ( jobMode == JobMode . DeliveryClosing )
				{
					if ( ConfiguredApplication . theApp . LayeredResults . DeliveryResult != null )
					{
						showScribbleToggle = true ;
						
						scribbleToggleImage . Click += OnScribbleToggleClick ;
						scribbleToggleImage . Tag = 0 ;
					}
				}

				// Invisible rather than Gone, so the icon keeps its space in the layout.
				scribbleToggleImage . Visibility =
					showScribbleToggle
						? Android . Views . ViewStates . Visible 
						: Android . Views . ViewStates . Invisible ;

				magnifierImage . Click += OnMagnifierClick ;
				zoomOutImage . Click += OnZoomOutClick ;
				zoomInImage . Click += OnZoomInClick ;

				imageView =
					new TouchableImageView ( this , jobMode ) ;
				
				// Layer 1 must be set before ShowFirstLayer, because ShowLayer and ResetModes
				// branch on it.
				layerNumber =
					1 ;
				
				// The view calls these back when it renders: the highlight pass for damage and
				// results, and the key pass for delivery results.
				imageView .
					SetOverlayHighlighter ( new OverlayRenderer ( DrawHighlightOverlay ) ) ;

				imageView .
					SetOverlayKeyDrawer ( new OverlayRenderer ( DrawOverlayKey ) ) ;

				annotationDefinition =
					ConfiguredApplication . Instance . LayeredResults .
						InitAnnotationDefinition ( annotationDefinitionId ) ;
				
				imageView . SetTouchResponder ( new TouchResponder ( TryFindLayerAtColor ) ) ;
			
				// Inserted directly after imageLayout. Width 0 with weight 1 makes it take the
				// remaining horizontal space, and -1 is MATCH_PARENT for the height.
				imageContainer . AddView ( imageView ,
					imageContainer . IndexOfChild ( imageLayout ) + 1 ,
					new LinearLayout . LayoutParams ( 0 , -1 , 1.0f ) ) ;

				panelEditor . Panel . LayoutParameters =
					new LinearLayout . LayoutParams ( -1 , -1 ) ;
				
				( panelEditor . Panel . Parent as View ) . LayoutParameters =
					new LinearLayout . LayoutParams ( -1 , -1 ) ;
			
				panelEditor . Panel . LayoutParameters =
					new LinearLayout . LayoutParams ( -1 , -1 ) ;
	
				annotationView . LayoutParameters =
					new LinearLayout . LayoutParams ( -1 , -1 ) ;
				
				// Records the image view's measured height and layout height under a property key,
				// next to the bitmap configs recorded in LoadLayerBitmaps.
				SetProperty ( StringDecoder . DecodeString (
					3232 ) ,
						StringDecoder . DecodeString ( 120194 )
							+
						imageView . MeasuredHeight
							+
						StringDecoder . DecodeString ( 66374 )
							+
						imageView . LayoutParameters . Height
							+
						StringDecoder . DecodeString ( 66379 ) ) ;
					

				navigationContainer =
					annotationView . FindViewById ( 2131230856 ) as LinearLayout ;

				// Each control is wired only when found. The mode icons are looked up in
				// imageLayout and the claim cause icon in magnifierLayout, yet all are wired only
				// when navigationContainer exists.
				if ( navigationContainer != null )
				{
					pictureMaskImage =
						navigationContainer . FindViewById ( 2131230863 ) as ImageView ;

					if ( pictureMaskImage != null )
						pictureMaskImage . Click += OnPictureMaskClick ;

					damageToggleImage =
						imageLayout . FindViewById ( 2131230817 ) as ImageView ;
					
					if ( damageToggleImage != null )
						damageToggleImage . Click += OnDamageToggleClick ;

					panImage =
						imageLayout . FindViewById ( 2131230862 ) as ImageView ;
					
					if ( panImage != null )
						panImage . Click += OnPanClick ;

					clearAnnotationsButton =
						navigationContainer . FindViewById ( 2131230767 ) as Button ;

					if ( clearAnnotationsButton != null )
						clearAnnotationsButton . Click += OnClearAnnotationsClick ;
					
					addCommentButton =
						navigationContainer . FindViewById ( 2131230760 ) as Button ;
					
					if ( addCommentButton != null )
						addCommentButton . Click += OnAddCommentClick ;

					claimCauseImage =
						magnifierLayout . FindViewById ( 2131230763 ) as ImageView ;
					
					if ( claimCauseImage != null )
						claimCauseImage . Click += OnClaimCauseClick ;

					supportingDocsButton =
						navigationContainer . FindViewById ( 2131230764 ) as Button ;

					if ( supportingDocsButton != null )
						supportingDocsButton . Click += OnSupportingDocsClick ;

					checklistButton =
						navigationContainer . FindViewById ( 2131230759 ) as Button ;

					if ( checklistButton != null )
						checklistButton . Click += OnChecklistClick ;

					resultButton =
						navigationContainer . FindViewById ( 2131230761 ) as Button ;

					if ( resultButton != null )
						resultButton . Click += OnResultClick ;

					touchModeImage =
						imageLayout . FindViewById ( 2131230931 ) as ImageView ;

					if ( touchModeImage != null )
						touchModeImage . Click += OnTouchModeClick ;
					
					nonTouchModeImage =
						imageLayout . FindViewById ( 2131230930 ) as ImageView ;

					if ( nonTouchModeImage != null )
						nonTouchModeImage . Click += OnNonTouchModeClick ;
				}
					
				// Shows the first layer, then sets the checklist icon, which needs checklistButton
				// to be wired already.
				ShowFirstLayer ( ) ;
				UpdateChecklistButton ( ) ;
			}
		}
		
		/// <summary>
		/// Only in DeliveryClosing mode. The checklist icon shows the failed state when the XPath
		/// query finds at least one node in the current checklist result. A null result counts as
		/// no failures.
		/// </summary>
		void UpdateChecklistButton
			( )
		{
			if ( jobMode
				 ==
				 JobMode . DeliveryClosing )
			{
				var hasFailedAnswers =
					false ;

				var checklistResult =
					ConfiguredApplication . theApp . LayeredResults .
						CurrentChecklistResult ( ) ;

				if ( checklistResult != null )
				{
					if ( checklistResult .
							SelectNodes (
								StringDecoder . DecodeString (
									94411 ) ) .
							Count > 0 )
					{
						hasFailedAnswers =
							true ;
					}
				}

				checklistButton . SetBackgroundResource (
					hasFailedAnswers
						? 2131099777
						: 2131099779 ) ;
			}
		}
		
		/// <summary>
		/// Asks for a 32-bit RGBA window surface, so the ARGB8888 overlay colors are not shown at
		/// reduced depth.
		/// </summary>
		public override void OnAttachedToWindow ( )
		{
			base . OnAttachedToWindow ( ) ;
			Window . SetFormat ( Format . Rgba8888 ) ;
		}

		/// <summary>
		/// Passes -1 as the previous layer, so ResetModes sees no earlier layer. If the query finds
		/// nothing, ShowLayer receives null.
		/// </summary>
		void ShowFirstLayer
			( )
		{
			ShowLayer
				( annotationDefinition .
					SelectSingleNode ( StringDecoder . DecodeString (
							120227 ) ) as
						XmlElement ,
								-1 ) ;
		}
		
		/// <summary>
		/// Saves pending strokes, leaves scribble mode and turns on tap mode, so taps select
		/// annotations again. PageToLayer also calls it before switching layers.
		/// </summary>
		void OnDamageToggleClick
			( object sender , EventArgs e )
		{
			SaveScribble ( ) ;
			
			SetScribbleMode ( false ) ;
			
			imageView . InTapMode =
				true ;
			
			ViewHelpers . SetViewVisible ( touchModeImage , true ) ;
			ViewHelpers . SetViewVisible ( nonTouchModeImage , false ) ;
		}

		/// <summary>
		/// Turns on scribble mode and turns off tap mode. SetScribbleMode then shows the damage
		/// toggle as the way back, and hides this pan icon.
		/// </summary>
		void OnPanClick
			( object sender , EventArgs e )
		{
			SetScribbleMode ( true ) ;
			
			imageView . InTapMode =
				false ;
			
			ViewHelpers . SetViewVisible ( touchModeImage , true ) ;
			ViewHelpers . SetViewVisible ( nonTouchModeImage , false ) ;
		}

		/// <summary>
		/// Hands touches to the view's zoom mode by turning off both tap and scribble. It also
		/// swaps the two mode icons.
		/// </summary>
		void OnTouchModeClick
			( object sender , EventArgs e )
		{
			imageView . SetZoomModeCCL ( ) ;

			ViewHelpers . SetViewVisible ( touchModeImage , false ) ;
			ViewHelpers . SetViewVisible ( nonTouchModeImage , true ) ;

			imageView . InTapMode = false ;
			imageView . InScribbleMode = false ;
		}

		/// <summary>
		/// Returns from zoom mode to tap mode and swaps the mode icons back.
		/// </summary>
		void OnNonTouchModeClick
			( object sender , EventArgs e )
		{
			SetScribbleMode ( false ) ;

			ViewHelpers . SetViewVisible ( touchModeImage , true ) ;
			ViewHelpers . SetViewVisible ( nonTouchModeImage , false ) ;
			
			imageView . InTapMode = true ;
			imageView . InScribbleMode = false ;
		}

		/// <summary>
		/// The picture mask opens only from layer 1. On any other layer an error message with the
		/// layer number is shown instead, after the strokes are saved.
		/// </summary>
		void OnPictureMaskClick
			( object sender , EventArgs e )
		{
			SaveScribble ( ) ;
			
			if ( layerNumber != 1 )
			{
				panelEditor . RequestMediaAccess (
					MessageKind . Error ,
						StringDecoder . DecodeString ( 120278 ) +
						layerNumber ) ;
					
				return ;
			}

			LaunchAnnotationActivity (
				ViewHelpers . GetActivityTitle ( this ) +
					StringDecoder . DecodeString ( 120291 ) ,
						-1 ,
						CompareResult . Greater3 ,
							claimId ,
								layerNumber ,
									-1 ) ;
		}

		/// <summary>
		/// On layer 1 the damage toggle, pan and clear controls stay hidden whatever the mode. On
		/// other layers, scribbling true shows the damage toggle and clear and hides pan; false
		/// does the opposite. The view's flag follows either way.
		/// </summary>
		void SetScribbleMode
			( bool scribbleMode )
		{
			if ( layerNumber == 1 )
			{
				ViewHelpers . SetViewVisible ( damageToggleImage , false ) ;
				ViewHelpers . SetViewVisible ( panImage , false ) ;
				
				ViewHelpers . SetViewVisible ( clearAnnotationsButton , false ) ;
			}
			else
			{
				ViewHelpers . SetViewVisible ( damageToggleImage , scribbleMode ) ;
				ViewHelpers . SetViewVisible ( clearAnnotationsButton , scribbleMode ) ;
				ViewHelpers . SetViewVisible ( panImage , !scribbleMode ) ;
			}

			if ( imageView != null )
				imageView . InScribbleMode =
					scribbleMode ;
		}
		
		/// <summary>
		/// Asks for confirmation first; the work is done in OnClearAnnotationsConfirmed.
		/// </summary>
		void OnClearAnnotationsClick
			(
			object sender ,
			EventArgs e
			)
		{
			var dialog =
				ConfiguredApplication . ShowMessage
					(
						StringDecoder . DecodeString ( 120310 ),
							base . Caption ,
								DialogTheme . Information ,
									DialogKind .
										ButtonYesNo ,
											DialogOptions . Question ,
												OnClearAnnotationsConfirmed
					) ;
		}

		/// <summary>
		/// Acts only on the positive button. It drops the strokes in the view and in the store,
		/// then reloads the now empty stored scribble. After that it clears the layer result,
		/// refreshes the overlay so entries lose their coloring, and recomputes costs.
		/// </summary>
		void OnClearAnnotationsConfirmed
			(
			object sender ,
			DialogClickEventArgs e
			)
		{
			if ( e . Which == ( int ) DialogButtonType . Positive )
			{
				imageView . ClearScribbleLines ( ) ;
				
				ConfiguredApplication . theApp . LayeredResults .
					SetLayerScribble ( layerNumber , null ) ;
				
				LoadLayerScribble ( ) ;
				
				ConfiguredApplication . theApp . LayeredResults . ClearLayerResult ( layerNumber ) ;

				RefreshOverlay ( ) ; 

				ConfiguredApplication . theApp . LayeredResults . UpdateCosts ( ) ;
			}
		}
		
		/// <summary>
		/// From any other layer this returns to layer 1. On layer 1 it cancels the activity.
		/// Strokes are saved first in both cases.
		/// </summary>
		void OnClaimCauseClick
			( object sender , EventArgs e )
		{
			SaveScribble ( ) ;
			
			if ( layerNumber != 1 )
			{
				layerNumber =
					1 ;
				
				ShowFirstLayer ( ) ;

				return ;
			}
			
			OnCancelled ( sender , e ) ;
		}

		/// <summary>
		/// Each launcher saves strokes first so they survive the child activity. They differ only
		/// in title and kind. Only the comment launcher passes point 1; the others pass -1.
		/// </summary>
		void OnChecklistClick
			( object sender , EventArgs e )
		{
			SaveScribble ( ) ;

			LaunchAnnotationActivity (
				StringDecoder . DecodeString (
					120482 ) ,
						-1 ,
						CompareResult . Greater4 ,
							claimId ,
								layerNumber ,
									-1 ) ;
		}

		void OnAddCommentClick
			( object sender , EventArgs e )
		{
			SaveScribble ( ) ;

			LaunchAnnotationActivity (
				StringDecoder . DecodeString (
					119806 ) ,
						-1 ,
						CompareResult . Greater2 ,
							claimId ,
								layerNumber ,
									1 ) ;
		}

		void OnSupportingDocsClick
			( object sender , EventArgs e )
		{
			SaveScribble ( ) ;

			LaunchAnnotationActivity (
				StringDecoder . DecodeString (
					120503 ) ,
						-1 ,
						CompareResult . Greater1 ,
							claimId ,
								layerNumber ,
									-1 ) ;
		}

		void OnResultClick
			( object sender , EventArgs e )
		{
			SaveScribble ( ) ;

			LaunchAnnotationActivity (
				StringDecoder . DecodeString (
					120536 ) ,
						-1 ,
						CompareResult . Greater5 ,
							claimId ,
								layerNumber ,
									-1 ) ;
		}
		
		/// <summary>
		/// Swaps the show-navigation button for the navigation container.
		/// </summary>
		void OnShowNavigationClick
			( object sender , EventArgs e )
		{
			showNavigationButton . Visibility =
				Android . Views . ViewStates . Gone ;
			
			navigationContainer . Visibility =
				Android . Views . ViewStates . Visible ;
		}
		
		/// <summary>
		/// The three buttons each jump to a layer number held in an attribute of the current layer.
		/// UpdateMagnifierButtons uses the same attribute names to decide whether each button is
		/// visible.
		/// </summary>
		void OnMagnifierClick
			( object sender , EventArgs e )
		{
			PageToLayer (
				StringDecoder . DecodeString (
					120551 ) ) ;
		}

		void OnZoomOutClick
			( object sender , EventArgs e )
		{
			PageToLayer (
				StringDecoder . DecodeString (
					120570 ) ) ;
		}

		void OnZoomInClick
			( object sender , EventArgs e )
		{
			PageToLayer (
				StringDecoder . DecodeString (
					120591 ) ) ;
		}

		/// <summary>
		/// The icon is chosen from the Tag value before the flip: Tag 0 picks the first drawable
		/// and sets Tag to 1. It then toggles the overlay key in the view and leaves scribble mode.
		/// </summary>
		void OnScribbleToggleClick
			( object sender , EventArgs e )
		{
			if ( imageView != null )
			{
				var drawableId =
					( ( int ) scribbleToggleImage . Tag == 0 )
						? 2131099774
						: 2131099773 ;
				
				if ( ( int ) scribbleToggleImage . Tag == 0 )
					scribbleToggleImage . Tag = 1 ;
				else
					scribbleToggleImage . Tag = 0 ;
				
				scribbleToggleImage . SetImageDrawable ( Resources . GetDrawable ( drawableId ) ) ;
				imageView . ToggleOverlayKey ( ) ;
				SetScribbleMode ( false ) ;
			}
		}
		
		/// <summary>
		/// Does nothing without a current layer element. An empty attribute means no target layer,
		/// so only the save happens. OnDamageToggleClick runs before layerNumber changes, so its
		/// mode reset uses the old layer.
		/// </summary>
		void PageToLayer
			( string attributeName )
		{
			if ( currentLayerElement != null )
			{
				SaveScribble ( ) ;

				var layerText =
					currentLayerElement . GetAttribute ( attributeName ) ;
	
				if ( !string . IsNullOrEmpty ( layerText ) )
				{
					OnDamageToggleClick ( null , null ) ;
					
					layerNumber =
						int . Parse ( layerText ) ;

					var layerElement =
						ConfiguredApplication . theApp . LayeredResults . GetLayerDefinition ( layerNumber ) ;
	
					if ( layerElement != null )
						ShowLayer ( layerElement , -1 ) ;
				}
			}
		}
			
		/// <summary>
		/// Stores strokes only while in scribble mode, and only when the view reports a width other
		/// than -1. The encoded series goes under the current layerNumber, which is why every
		/// caller saves before changing layers.
		/// </summary>
		void SaveScribble
			( )
		{
			if ( imageView . InScribbleMode )
			{
				var scribbleLines =
					imageView . GetScribbleLines ( ) ;
					
				if ( scribbleLines != null )
				{
					var dimensions =
						imageView . GetScribbleDimensions ( ) ;

					if ( dimensions . Width != -1 )
					{
						var penWidth =
							imageView . GetScribblePenWidth ( ) ;

						var encodedScribble =
							ChartPanel . EncodeSeries (
								dimensions . Width ,
									dimensions . Height ,
										penWidth ,
											scribbleLines ,
												1 ) ;

						ConfiguredApplication . theApp . LayeredResults .
							SetLayerScribble ( layerNumber , encodedScribble ) ;
					}
				}
			}
		}
		
		/// <summary>
		/// Chooses the mode text for Inspection, DeliveryClosing or any other mode, and formats it
		/// with the given name into the activity title.
		/// </summary>
		void UpdateTitle
			( string fileName )
		{
			var modeText =
				"" ;

			switch ( jobMode )
			{
				case JobMode . Inspection :
					
					modeText =
						StringDecoder . DecodeString (
							120606 ) ;
					
					break ;
				
				case JobMode . DeliveryClosing :
					
					modeText =
						StringDecoder . DecodeString (
							120623 ) ;
					
					break ;

				case JobMode . Unknown :
				case JobMode . Closing :
				default :

					modeText =
						StringDecoder . DecodeString (
							120644 ) ;

					break ;
			}

			ViewHelpers . SetActivityTitle ( this , string . Format (
				StringDecoder . DecodeString ( 120659 ) , modeText , fileName ) ) ;
		}
		
		/// <summary>
		/// Detaches the old base bitmap from the view before replacing it, then clears both drawn
		/// flags so the renderers recolor the new overlay.
		/// </summary>
		void LoadLayerBitmaps
			( LayerDefinition layer )
		{
			if ( baseBitmap != null )
			{
				imageView . SetImageBitmap ( null ) ;
				baseBitmap = null ;
			}

			if ( workBitmap != null )
			{
				workBitmap . Recycle ( ) ;
				workBitmap . Dispose ( ) ;
				workBitmap = null ;
			}

			highlightDrawn = false ;
			overlayKeyDrawn = false ;

			// The base file comes from the layer's Name and the overlay file from its Description.
			// Both are resolved through the store and joined to the data directory.
			var baseFilePath =
				Misc . CombinePath (
					ConfiguredApplication . Instance . DataDirectory  ,
						ConfiguredApplication . theApp . Store . ResolveText
							(
								annotationDefinitionId , layer . Name
							) ) ;
								
			var overlayFilePath =
				Misc . CombinePath (
					ConfiguredApplication . Instance . DataDirectory  ,
						ConfiguredApplication . theApp . Store . ResolveText
							(
								annotationDefinitionId , layer . Description
							) ) ;
										
			// A missing file only shows a dialog; decoding below continues with that path.
			if ( !System . IO . File . Exists ( baseFilePath ) )
			{
				ShowDialog
					( StringDecoder . DecodeString (
						120678 ) + baseFilePath ) ;
			}

			if ( !System . IO . File . Exists ( overlayFilePath ) )
			{
				ShowDialog
					( StringDecoder . DecodeString (
						120741 ) + overlayFilePath ) ;
			}
			
			// InJustDecodeBounds fills boundsOptions with sizes only and returns no bitmap.
			var boundsOptions =
				new BitmapFactory . Options
				{
					InDither = false ,
					InScaled = false ,
					InJustDecodeBounds = true ,
				} ;
			
			boundsOptions . InPreferredConfig =
				Bitmap . Config . Argb8888 ;

			BitmapFactory . DecodeFile ( baseFilePath , boundsOptions ) ;
							
			// Decoded unscaled, so its pixel coordinates line up with the overlay.
			var
				baseOptions =
					new BitmapFactory . Options
					{
						InDither = false ,
						InScaled = false
					} ;

			baseBitmap =
				BitmapFactory . DecodeFile ( baseFilePath , baseOptions ) ;
							
			imageView . SetImageBitmap ( baseBitmap ) ;

			imageView . OriginalBitmapWidth =
				baseBitmap . Width ;

			imageView . OriginalBitmapHeight =
				baseBitmap . Height ;
			
			// ARGB8888 with no scaling or dithering keeps overlay colors exact, which the exact
			// RGB match in TryFindLayerAtColor relies on.
			var overlayOptions = 
				new BitmapFactory . Options ( ) ;
			
			overlayOptions . InDither = false ;
			overlayOptions . InScaled = false ;
			overlayOptions . InPreferredConfig = Bitmap . Config . Argb8888 ;

			overlayBitmap =
				BitmapFactory . DecodeFile ( overlayFilePath , overlayOptions ) ;

			overlayPixels =
				new int [ overlayBitmap . Height * overlayBitmap . Width ] ;

			maskPixels =
				new int [ overlayBitmap . Height * overlayBitmap . Width ] ;
			
			// Copies the whole overlay, with the stride equal to the width, one row after another.
			overlayBitmap . GetPixels (
					overlayPixels ,
					0 ,
					overlayBitmap . Width ,
					0 ,
					0 ,
					overlayBitmap . Width ,
					overlayBitmap . Height ) ;
			
			imageView . Overlay =
				overlayBitmap ;

			imageView . SetBaseImage ( baseBitmap ) ;
			
			SetProperty ( StringDecoder . DecodeString (
				3232 ) , StringDecoder . DecodeString ( 120798 ) + baseBitmap . GetConfig ( ) ) ;
			
			SetProperty ( StringDecoder . DecodeString (
				3232 ) , StringDecoder . DecodeString ( 120811 ) + overlayBitmap . GetConfig ( ) ) ;

			imageView . SetZoomModeCCL ( ) ;
		}
			
		/// <summary>
		/// Starts the child form sized to this screen, under request code 15. HandleActivityResult
		/// answers that code by refreshing the checklist icon.
		/// </summary>
		public void LaunchAnnotationActivity
			(
			string title ,
			int pictureIndex ,
			CompareResult kind ,
			int targetClaimId ,
			int targetLayerNumber ,
			int point
			)
		{
			var width =
				ViewHelpers . GetWidth ( this ) ;
				
			var height =
				ViewHelpers . GetHeight ( this ) ;

			var formName =
				StringDecoder . DecodeString ( 6224 );

			var intent =
				ViewHelpers . CreateSearchIntent
					(
						this ,
						formName ,
						title ,
						width ,
						height ,
						pictureIndex ,
						kind ,
						targetClaimId ,
						targetLayerNumber ,
						point
					) ;

			StartActivityForResult ( intent , 15 ) ;
		}
			
		/// <summary>
		/// Parameters are read first because BuildLayout reads claimId. The supporting-documents
		/// jump runs only after the layout exists.
		/// </summary>
		protected override void OnCreate
			( Bundle bundle )
		{
			base . OnCreate ( bundle ) ;

			SetupLayout (
				ViewHelpers . GetIntentParameters ( this ) ) ;

			BuildLayout ( ) ;

			if ( pageToSupportingPictures )
				OnSupportingDocsClick ( null , null ) ;
		}

		/// <summary>
		/// Refreshes the overlay after every child activity returns, whatever the request code,
		/// since results may have changed.
		/// </summary>
		protected override void OnActivityResult
			( int requestCode , Result resultCode , Intent data )
		{
			base . OnActivityResult ( requestCode , resultCode , data ) ;
			
			HandleActivityResult ( requestCode , resultCode ) ;
			
			RefreshOverlay ( ) ;
		}
			
		/// <summary>
		/// Clears only highlightDrawn, so the next render repeats the highlight pass; the key pass
		/// stays as drawn.
		/// </summary>
		void RefreshOverlay
			(
			)
		{
			highlightDrawn =
				false ;
				
			if ( imageView != null )
			{
				imageView . ReBuildDamageOverlay ( ) ;

				imageView . Invalidate ( ) ;
			}
		}
	
		/// <summary>
		/// Code 15 refreshes the checklist icon on success. Code 16 sends a report to a new
		/// temporary file under the external files path, passes the localized title only when the
		/// config flag is false, and then clears the invoking short file name.
		/// </summary>
		void HandleActivityResult
			(
			int requestCode ,
			Result resultCode
			)
		{
			if ( requestCode == 15 )
			{
				if ( resultCode == Result . Ok )
					UpdateChecklistButton ( ) ;
			}
			else if ( requestCode == 16 )
			{
				if ( resultCode == Result . Ok )
				{
					var fileName =
						ViewHelpers . GetExternalFilesPath ( ConfiguredApplication . Instance . DataDirectory  ) +
							System . IO . Path . DirectorySeparatorChar +
								Misc . NewTempFileName ( ) ;
	
					var shortFileName =
						ConfiguredApplication . theApp . GetInvokingShortFileName ( ) ;
				
					var title =
						!ConfiguredApplication . Instance .
							GetConfigBool ( StringDecoder . DecodeString ( 117353 ) , StringDecoder . DecodeString ( 7190 ) , false )
								? ConfiguredApplication . theApp . LocalizedTitle
								: null ;
	
					ConfiguredApplication . theApp . SendReport
						(
							fileName ,
							shortFileName ,
							true ,
							this ,
							title
						) ;
						
					ConfiguredApplication . theApp . SetInvokingShortFileName ( null ) ;
				}
			}
		}
	
		/// <summary>
		/// Both keys must be present with int and bool values. Unboxing a missing entry throws. A
		/// null table leaves claimId at 0 and the jump off.
		/// </summary>
		protected virtual void SetupLayout
			( Hashtable parameters )
		{
			if ( parameters != null )
			{
				claimId =
					( int ) parameters [ StringDecoder . DecodeString ( 94321 ) ] ;

				pageToSupportingPictures =
					( bool ) parameters [ StringDecoder . DecodeString ( 120830 ) ] ;
			}
		}
			
		protected override bool
			AllowsUpNavigation
		{
			get
			{
				return
					false ;
			}
		}
		
		void OnCloseClick
			( object sender , EventArgs e )
		{
			ViewHelpers . FinishActivity ( this ) ;
		}
		
		public void OnScribbleColorChanged
			( int color )
		{
			// no-op
		}

		/// <summary>
		/// Builds a key by formatting red, green and blue separately with the same format and
		/// joining them in that order; alpha is ignored. The first annotation of the current layer
		/// whose color attribute equals the key wins. Returns false when nothing matches or
		/// OpenAnnotation declines.
		/// </summary>
		public bool TryFindLayerAtColor
			(
			int color ,
			int x ,
			int y
			)
		{
			XmlElement foundAnnotation =
				null ;
			
			var colorKey =
				Color . GetRedComponent ( color ) . ToString (
					StringDecoder . DecodeString ( 120861 ) ) +
					Color . GetGreenComponent ( color ) . ToString (
						StringDecoder . DecodeString ( 120861 ) ) +
							Color . GetBlueComponent ( color ) . ToString (
								StringDecoder . DecodeString ( 120861 ) );
	
			foreach
				(
				XmlElement
					annotation
				in
					annotationDefinition .
						SelectNodes ( string . Format (
							StringDecoder . DecodeString (
								120866 ),
									layerNumber ) )
			)
			{
				var annotationColor =
					annotation . GetAttribute ( StringDecoder . DecodeString (
							105560 ) ) ;

				if ( !string . IsNullOrEmpty ( annotationColor ) )
				{
					if ( annotationColor == colorKey )
					{
						foundAnnotation = annotation ;
						break ;
					}
				}
			}

			return foundAnnotation != null && OpenAnnotation ( foundAnnotation ) ;
		}
		
		/// <summary>
		/// An annotation with a layer attribute moves to that layer and passes the old layer number
		/// to ShowLayer. Without one, a picture index launches the child form with the annotation's
		/// point, or -1 if it has none. Returns false when neither applies or the layer definition
		/// is not found.
		/// </summary>
		bool OpenAnnotation
			( XmlElement annotation )
		{
			selectedAnnotation =
				annotation ;

			var layeredText =
				annotation . GetAttribute (
					StringDecoder . DecodeString ( 119374 ) ) ;

			var key =
				annotation . GetAttribute (
					StringDecoder . DecodeString ( 73249 ) ) ;

			if ( !string . IsNullOrEmpty ( layeredText ) )
			{
				UpdateTitle ( key ) ;
				
				var previousLayerNumber =
					layerNumber ;

				layerNumber =
					int . Parse ( layeredText ) ;

				var layerElement =
					ConfiguredApplication . theApp . LayeredResults .
						GetLayerDefinition ( layerNumber ) ;

				if ( layerElement != null )
				{
					ShowLayer ( layerElement , previousLayerNumber ) ;
					
					return
						true ;
				}
			}
			else
			{
				var pictureIndexText =
					annotation . GetAttribute (
						StringDecoder . DecodeString ( 119319 ) ) ;

				if ( !string . IsNullOrEmpty ( pictureIndexText ) )
				{
					var pictureIndex =
						int . Parse ( pictureIndexText ) ;

					LaunchAnnotationActivity (
						ViewHelpers . GetActivityTitle ( this ) +
						StringDecoder . DecodeString (
							120913 ) + key ,
								pictureIndex ,
									CompareResult . Equal ,
										claimId ,
											layerNumber ,
												XmlHelper . GetIntAttribute
													(
														annotation , 
														StringDecoder . DecodeString ( 6761 ) ,
														-1
													) ) ;
					
					return
						true ;
				}
			}
				
			return
				false ;
		}

		/// <summary>
		/// Order matters. LoadLayerBitmaps resets the drawn flags before the scribbles load. The
		/// delivery scribble loads only in DeliveryClosing on layers other than 1. Modes are reset
		/// after the magnifier buttons are set.
		/// </summary>
		void ShowLayer
			( XmlElement layerElement , int previousLayerNumber )
		{
			currentLayerElement =
				layerElement ;

			currentLayer = new LayerDefinition ( layerElement ) ;
			
			UpdateTitle ( currentLayer . Caption ) ;
	
			LoadLayerBitmaps ( currentLayer ) ;
				
			if ( jobMode == JobMode . DeliveryClosing )
			{
				if ( layerNumber != 1 )
					LoadDeliveryScribble ( ) ;
			}
	
			LoadLayerScribble ( ) ;
	
			ConfiguredApplication . theApp . LayeredResults . InitLayerResultIfNecessary (
				layerNumber ) ;

			UpdateMagnifierButtons ( layerElement ) ;

			ResetModes ( previousLayerNumber ) ;
			UpdatePictureMaskImage ( ) ;
		}
		
		/// <summary>
		/// Layer 1 gets its own mask icon; every other layer shares the second one.
		/// </summary>
		void UpdatePictureMaskImage
			( )
		{
			var drawableId =
				layerNumber == 1
					? 2131099842
					: 2131099738 ;

			if ( pictureMaskImage != null )
			{
				pictureMaskImage . SetImageDrawable ( Resources . GetDrawable ( drawableId ) ) ;
			}
		}
	
		/// <summary>
		/// Loads whatever is stored for the layer, which is null after a clear, so the view then
		/// starts empty.
		/// </summary>
		void LoadLayerScribble
			( )
		{
			var scribble =
				ConfiguredApplication . theApp . LayeredResults . GetLayerScribble ( layerNumber ) ;
				
			imageView . SetScribbleFromBytes ( scribble , jobMode , false , 1 , -1 ) ;
		}

		/// <summary>
		/// Renders the stored delivery strokes in Inspection mode and hands the result to the view
		/// as a separate delivery layer. An empty string skips this.
		/// </summary>
		void LoadDeliveryScribble
			( )
		{
			var scribble =
				ConfiguredApplication . theApp . LayeredResults . GetDeliveryScribble ( layerNumber ) ;
				
			if ( !string . IsNullOrEmpty ( scribble ) )
			{
				var deliveryBitmap =
					imageView . SetScribbleFromStoredBytes ( scribble , JobMode . Inspection , true , 1 , -1 ) ;
				
				imageView . SetDeliveryScribble ( deliveryBitmap ) ;
			}
		}
		
		/// <summary>
		/// Scribble mode is turned off when entering layer 1 or leaving it. Between two other
		/// layers the current scribble flag carries over. Tap mode is always restored, and clear
		/// and touch-mode are shown everywhere except layer 1.
		/// </summary>
		void ResetModes
			(
			int previousLayerNumber
			)
		{
			if ( layerNumber == 1 )
				SetScribbleMode ( false ) ;
			else if ( previousLayerNumber == 1 )
				SetScribbleMode ( false ) ;
			
			ViewHelpers .
				SetViewVisible ( clearAnnotationsButton , !( layerNumber == 1 ) ) ;
			
			ViewHelpers .
				SetViewVisible ( touchModeImage , !( layerNumber == 1 ) ) ;
			
			ViewHelpers . SetViewVisible ( nonTouchModeImage , false ) ;
			
			if ( imageView != null )
				imageView . InTapMode = true ;
		}
		
		/// <summary>
		/// Each button is visible only if its attribute is non-empty. A null element hides all
		/// three.
		/// </summary>
		void UpdateMagnifierButtons
			( XmlElement layerElement )
		{
			if ( layerElement != null )
			{
				SetButtonVisibility ( layerElement ,
					StringDecoder . DecodeString (
							120551 ) , magnifierImage ) ;

				SetButtonVisibility ( layerElement ,
					StringDecoder . DecodeString (
							120570 ) , zoomOutImage ) ;
				
				SetButtonVisibility ( layerElement ,
					StringDecoder . DecodeString (
							120591 ) , zoomInImage ) ;
			}
			else
			{
				magnifierImage . Visibility =
					Android . Views . ViewStates . Gone ;
				
				zoomOutImage . Visibility =
					Android . Views . ViewStates . Gone ;
				
				zoomInImage . Visibility =
					Android . Views . ViewStates . Gone ;
			}
		}
	
		void SetButtonVisibility
			( XmlElement layerElement , string attributeName , ImageView button )
		{
			if ( !String . IsNullOrEmpty ( layerElement . GetAttribute ( attributeName ) ) )
				button . Visibility = Android . Views . ViewStates . Visible ;
			else
				button . Visibility = Android . Views . ViewStates . Gone ;
		}
			
		/// <summary>
		/// Recolors once per load and returns the overlay it was given. A damaged entry turns red.
		/// Otherwise it turns green only on layer 1, when a result exists for its DefinitionIndex;
		/// on other layers it is always transparent. With no canvas the work is done on pixel
		/// arrays, otherwise on the canvas. Both paths finish with the claim badge.
		/// </summary>
		public Bitmap DrawHighlightOverlay
			(
			Canvas canvas ,
			Bitmap overlay ,
			Bitmap source
			)
		{
			var result =
				overlay ;
			
			SetProperty ( StringDecoder . DecodeString (
				3232 ) , StringDecoder . DecodeString (
					120920 ) + highlightDrawn ) ;
	
			if ( !highlightDrawn )
				// Setup the overall damage-mask bitmap
			{
				if ( canvas == null )
				{
					// Reads the overlay's current pixels into maskPixels. The Make*JB calls update
					// them using the pristine overlayPixels, and SetPixels writes them back.
					overlay . GetPixels (
							maskPixels ,
							0 ,
							overlayBitmap . Width ,
							0 ,
							0 ,
							overlayBitmap . Width ,
							overlayBitmap . Height ) ;
					
					foreach
						(
						var entry in currentLayer . Entries
					)
					{
						SetProperty (
							StringDecoder . DecodeString ( 3232 ) ,
							StringDecoder . DecodeString ( 120997 ) + entry . Label ) ;
						
						if
							(
								entry . HasDamage ( )
							)
						{
							imageView . MakeRedJB (
								overlayPixels ,
								maskPixels ,
								entry . Title ) ;
							
							SetProperty (
								StringDecoder . DecodeString (
									3232 ), StringDecoder . DecodeString ( 121048 ) ) ;
						}
						else
						{
							var
								hasResult =
									false ;

							if ( layerNumber == 1 )
							{
								if ( entry . DefinitionIndex !=
										-1 )
								{
									if (
										ConfiguredApplication . theApp . LayeredResults .
											GetLayerResult ( entry . DefinitionIndex ) !=
												null )
									{
										hasResult =
											true ;
									}
								}
							}

							if ( !hasResult )
							{
								imageView . MakeTransparentJB (
										overlayPixels ,
										maskPixels ,
										entry . Title ) ;
							}
							else
							{
								imageView . MakeGreenJB (
										overlayPixels ,
										maskPixels ,
										entry . Title ) ;
							}
						}
					}
					
					overlay . SetPixels (
							maskPixels ,
							0 ,
							overlayBitmap . Width ,
							0 ,
							0 ,
							overlayBitmap . Width ,
							overlayBitmap . Height ) ;

					DrawClaimBadgeOnBitmap ( overlay ) ;
				}
				else
				{
					foreach
						(
						var entry in currentLayer . Entries
					)
					{
						if ( entry . HasDamage ( ) )
						{
							imageView . MakeRed ( 
									canvas ,
										entry . Title ) ;
						}
						else
						{
							var
								hasResult =
									false ;
							
							if ( layerNumber == 1 )
							{
								if ( entry . DefinitionIndex !=
										-1 )
								{
									if (
										ConfiguredApplication . theApp . LayeredResults .
											GetLayerResult ( entry . DefinitionIndex ) !=
												null )
									{
										hasResult =
											true ;
									}
								}
							}

							if ( !hasResult )
							{
								imageView . MakeTransparent (
										canvas ,
											entry . Title ) ;
							}
							else
							{
								imageView . MakeGreen (
										canvas,
											entry . Title ) ;
							}
						}
					}

					DrawClaimBadge ( canvas ) ;
				}
			}
			
			highlightDrawn =
				true ;
			
			return
				result ;
		}

		/// <summary>
		/// Draws the badge in the top right with a 5 pixel margin. For a canvas 1280 wide and a
		/// badge 120 wide, left is 1155 and the badge spans 1155 to 1275. The claim's record name
		/// is centered in it, with the baseline at top plus the badge height minus half the spare
		/// height. For a 40 high badge and 20 high text that gives 5 + 40 - 10 = 35.
		/// </summary>
		void DrawClaimBadge
			( Canvas canvas )
		{
			var top =
				5 ;
			
			var rightMargin =
				5 ;
			
			var badge =
				Resources . GetDrawable (
					2131099814 ) ;

			var left =
				canvas . Width - badge . IntrinsicWidth - rightMargin ;

			badge . Bounds =
				new Rect (
					left ,
					top ,
					left + badge . IntrinsicWidth ,
					top + badge . IntrinsicHeight ) ;


			badge . Draw ( canvas ) ;
					
			var claimReference =
				ConfiguredApplication . theApp . Store . GetRecordName ( claimId ) ;

			using
				(
					var paint =
						new NullValue ( Color . Black )
				)
			{
				var fontSize =
					24.0f ;
				
				var textStyle =
					new ItemInfo ( ViewHelpers . GetStyleValue ( this ) . Label , fontSize ,
						ItemStyle . Bold ) ;

				var textSize =
					Annotation . TextMeasurer . MeasureOnCanvas ( canvas , claimReference , textStyle ) ;

				ViewHelpers . DrawLabel (canvas, claimReference, textStyle,
				paint, left + (badge . IntrinsicWidth - textSize . Width) / 2.0f,
						top + badge . IntrinsicHeight - (badge . IntrinsicHeight - textSize . Height) / 2.0f);
			}
		}
		
		/// <summary>
		/// Same badge layout as DrawClaimBadge, drawn through a temporary canvas on the bitmap. The
		/// canvas is disposed once the badge is drawn.
		/// </summary>
		void DrawClaimBadgeOnBitmap
			( Bitmap bitmap )
		{
			using ( var canvas = new Canvas ( bitmap ) )
			{
				var top =
					5 ;
			
				var rightMargin =
					5 ;
				
				var badge =
					Resources . GetDrawable (
						2131099814 ) ;

				var left =
					bitmap . Width - badge . IntrinsicWidth - rightMargin ;

				badge . Bounds =
				new Rect (
					left ,
					top ,
					left + badge . IntrinsicWidth ,
					top + badge . IntrinsicHeight ) ;

				badge . Draw ( canvas ) ;
				
				var claimReference =
					ConfiguredApplication . theApp . Store . GetRecordName ( claimId ) ;

				using
					(
						var paint =
							new NullValue ( Color . Black ))
				{
					var fontSize =
						24.0f ;
				
					var textStyle =
						new ItemInfo (
							ViewHelpers . GetStyleValue ( this ) . Label ,
								fontSize ,
									ItemStyle . Bold ) ;

					var textSize =
						Annotation . TextMeasurer . MeasureOnCanvas ( canvas , claimReference , textStyle ) ;
					
					ViewHelpers .
						DrawLabel (
							canvas ,
							claimReference ,
							textStyle ,
							paint ,
							left + ( badge . IntrinsicWidth - textSize . Width) / 2.0f ,
							top + badge . IntrinsicHeight - (badge . IntrinsicHeight - textSize . Height) / 2.0f ) ;
				}
			}
		}
		
		/// <summary>
		/// Works like the highlight pass but uses HasDamage(true) and delivery results, and takes
		/// its source pixels from the source bitmap. It allocates new arrays on each call and draws
		/// no badge. The overlay's dimensions are applied to both bitmaps.
		/// </summary>
		public Bitmap DrawOverlayKeyPixels
			(
			Canvas canvas ,
			Bitmap overlay ,
			Bitmap source
			)
		{
			var result =
				overlay ;
			
			if ( canvas == null )
			{
				var sourcePixels =
					new int [ overlayBitmap . Height * overlayBitmap . Width ] ;
				
				var targetPixels =
					new int [ overlayBitmap . Height * overlayBitmap . Width ] ;

				source . GetPixels (
						sourcePixels ,
						0 ,
						overlayBitmap . Width ,
						0 ,
						0 ,
						overlayBitmap . Width ,
						overlayBitmap . Height ) ;
				
				overlay . GetPixels (
						targetPixels ,
						0 ,
						overlayBitmap . Width ,
						0 ,
						0 ,
						overlayBitmap . Width ,
						overlayBitmap . Height ) ;

				foreach
					(
					var entry in currentLayer . Entries
				)
				{
					if
						(
							entry . HasDamage ( true )
						)
					{
						imageView . MakeRedJB (
							sourcePixels ,
							targetPixels ,
							entry . Title ) ;
					}
					else
					{
						var hasDeliveryResult =
							false;
						
						if ( layerNumber == 1 )
						{
							if ( entry . DefinitionIndex !=
									-1 )
							{
								if (
									ConfiguredApplication . theApp . LayeredResults .
										GetLayerDeliveryResult ( entry . DefinitionIndex ) !=
											null )
									{ hasDeliveryResult =
										true ; }
							}
						}

						if ( !hasDeliveryResult )
						{
							imageView . MakeTransparentJB (
									sourcePixels ,
									targetPixels ,
									entry . Title ) ;
						}
						else
						{
							imageView . MakeGreenJB (
									sourcePixels ,
									targetPixels ,
									entry . Title ) ;
						}
					}
				}

				overlay . SetPixels (
					targetPixels ,
					0 ,
					overlayBitmap . Width ,
					0 ,
					0 ,
					overlayBitmap . Width ,
					overlayBitmap . Height ) ;
			}
			else
			{
				foreach
					(
					var entry in currentLayer . Entries
				)
				{
					if
						(
							entry . HasDamage ( true )
						)
					{
						imageView . MakeRed ( 
								canvas ,
									entry . Title ) ;
					}
					else
					{
						var hasDeliveryResult =
							false ;
						
						if ( layerNumber == 1 )
						{
							if ( entry . DefinitionIndex !=
									-1 )
							{
								if (
									ConfiguredApplication . theApp . LayeredResults .
										GetLayerDeliveryResult ( entry . DefinitionIndex ) !=
											null )
								{
									hasDeliveryResult =
										true ;
								}
							}
						}

						if ( !hasDeliveryResult )
						{
							imageView . MakeTransparent (
									canvas ,
										entry . Title ) ;
						}
						else
						{
							imageView . MakeGreen ( 
									canvas,
										entry . Title ) ;
						}
					}
				}
			}
			
			return
				result ;
		}

		/// <summary>
		/// Runs the key pass only once until LoadLayerBitmaps clears overlayKeyDrawn; later calls
		/// return the overlay unchanged.
		/// </summary>
		public Bitmap DrawOverlayKey
			(
			Canvas canvas ,
			Bitmap overlay ,
			Bitmap source
			)
		{
			var result =
				overlay ;
			
			if ( !overlayKeyDrawn )
			{
				result =
					DrawOverlayKeyPixels
						(
							canvas,
							overlay,
							source
						)
					;
			}
			
			overlayKeyDrawn = true ;
			
			return result ;
		} 
		#endregion
	}
}
