/*
 * A linear layout row carrying an annotation id, sized to fill its parent's width while wrapping
 * its content's height, unlike the full-size entry rows.
 */
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;


namespace nornedex.Android.UI {
  public class AnnotationDamageSummaryEntry : LinearLayout {
    private int m_annotationId;
    public AnnotationDamageSummaryEntry (Context context) : base(context) {
      Init();
    }

    public AnnotationDamageSummaryEntry (Context context, IAttributeSet atts) : base(context, atts) {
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
    /// Called from both constructors, so XML and code creation get the same width-filling,
    /// height-wrapping parameters.
    /// </summary>
    private void Init () {
      this.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent); 
    }
  }
}
