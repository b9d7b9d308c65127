/*
 * A linear layout that fills its parent in both directions and carries a check-list entry id and
 * two untyped values for the yes and no image modes. These values are only stored and returned
 * here. Whatever sets them decides their actual type.
 */
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;


namespace nornedex.Android.UI {
  public class AnnotationCheckListEntry : LinearLayout {
    private int m_checkListEntryId;
    private object m_imageModeYes;
    private object m_imageModeNo;
    public AnnotationCheckListEntry (Context context) : base(context) {
      Init();
    }

    public AnnotationCheckListEntry (Context context, IAttributeSet atts) : base(context, atts) {
      Init();
    }

    public int CheckListEntryId {
      get {
        return m_checkListEntryId;
      }
      set {
        m_checkListEntryId = value;
      }
    }

    public object ImageModeYes {
      get {
        return m_imageModeYes;
      }
      set {
        m_imageModeYes = value;
      }
    }

    public object ImageModeNo {
      get {
        return m_imageModeNo;
      }
      set {
        m_imageModeNo = value;
      }
    }

    /// <summary>
    /// Both constructors call this, so entries built in code and entries inflated from XML start
    /// with the same match-parent parameters.
    /// </summary>
    private void Init () {
      this.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent); 
    }   
  }
}
