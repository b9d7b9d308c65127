/*
 * A full-size linear layout row for a damage annotation that forwards taps on its camera image to
 * a photo handler supplied by the caller. Wiring is attempted at construction, after inflation
 * finishes and whenever a handler is set. The handler then receives this entry as sender and null
 * event args.
 */
using System;

using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using nornedex.android.ui.NuggetHost;


namespace nornedex.Android.UI {
  public class AnnotationDamageEntry : LinearLayout {
    private EventHandler m_photoHandler;
    private int m_annotationId;

    public AnnotationDamageEntry (Context context) : base(context) {
      Init();
    }

    public AnnotationDamageEntry (Context context, IAttributeSet atts) : base(context, atts) {
      Init();
    }

    public int AnnotationId {
      get {
        return m_annotationId;
      }
      set {
        m_annotationId = value;
      }
    }

    /// <summary>
    /// The camera lookup only finds a view if children already exist at construction; otherwise
    /// taps are wired once inflation finishes or when the photo handler is set.
    /// </summary>
    private void Init () {
      this.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent); 
      WireCamera();
    }

    private void WireCamera () {
      ImageView camera = FindViewById(Resource.Id.AnnotationDamageEntry_ImageCamera) as ImageView;
      if (camera != null) {
        // Removing before adding keeps the three wiring points from stacking duplicate
        // subscriptions, so one tap raises the photo handler once.
        camera.Click -= camera_Click;
        camera.Click += camera_Click;
      }
    }

    protected override void OnFinishInflate () {
      base.OnFinishInflate();
      WireCamera();
    }

    private void camera_Click (object sender, EventArgs e) {
      // A tap before any handler is set does nothing.
      if (m_photoHandler != null)
        m_photoHandler (this, null);
    }

    public void SetPhotoHandler (EventHandler handler) {
      // Replaces any earlier handler instead of combining with it.
      m_photoHandler = handler;
      WireCamera();
    }
  }
}
