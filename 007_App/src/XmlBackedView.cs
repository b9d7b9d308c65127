using System.Xml;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
namespace App{
public class XmlBackedView:DocumentField{
public HostView NativeView;
///<summary>Used in derivations to create the control's sub-view(s).</summary>
///<remarks>This should only be called from the UI thread.</remarks>
public XmlBackedView(ControlNode owner,System.Xml.XmlElement element,string text,bool register,bool option)
:base(owner,element){
// The host must exist before sizing and registration below, which both use it.
NativeView=addSecondaryNuggetLabel(text,true,option);
// Starts at the scaled layout defaults; Place may later change the width.
ViewHelpers.SetSize((Android.Views.View)NativeView,ScaleWidth(App.Layout.DefaultWidth),ScaleHeight(App.Layout.DefaultHeight));
// Only registered when the caller asks, and the two-argument constructor never does.
if(register) setWidgetSize(NativeView);
}
///<summary>Used in derivations to create the control's sub-view(s).</summary>
///<remarks>This should only be called from the UI thread.</remarks>
public XmlBackedView(ControlNode owner,System.Xml.XmlElement element):this(owner,element,"",false,false){
}
public override void SetEnabledState(bool visible){
ViewHelpers.SetViewVisible((Android.Views.View)NativeView,visible);
}
///<summary>Replaces the intended content containing sub-view in the container. The contained view is clipped to the host size, and the host size does not adjust. Margins and height percentages do not apply as a container does. Retains the contained sub-view's margins. </summary>
public override void SetChildVisibility(Android.Views.View view){
// When the host already has a parent group, the new content is configured on that group, otherwise
// on the host itself.
if(ViewHelpers.FindParentViewGroup(NativeView)!=null)
ViewHelpers.ConfigureTab((Android.Views.View)ViewHelpers.FindParentViewGroup(NativeView),view);
else ViewHelpers.ConfigureTab((Android.Views.View)NativeView,view);
}
public override void DetachViews(){
ViewHelpers.DisableViewTree(NativeView);
}
public override void LayoutItem(int top,int width){
// This centered left is kept unless the stretch attribute is set, which replaces it with the
// margin.
int left=getCaptionLeft(NativeView,width,width);
// Forms377: set sub-view width to parent's width less margins (not centered) if statically sized.
if(GetBoolAttribute(StringDecoder.DecodeString(107904),false)){
// Forms377: size to fit within margins...
ViewHelpers.SetSize((Android.Views.View)NativeView,width-2*App.Layout.Margin,((Android.Views.View)NativeView).Height);
// Pairs with the width set just above, so the view sits inside both margins; for example, width
// 400 and margin 10 give a 380-wide view from x=10 to x=390, with height unchanged.
left=App.Layout.Margin;
}
ViewHelpers.SetPosition((Android.Views.View)NativeView,left,top);
}
///<summary>Sets/Gets the background color, which will be this sub-view. Should be called from form.cs in main/UI thread.</summary>
///<remarks>No need to use Post... it is already on the main thread as the C# control having this background color and using the sub-view is inside displayed forms.cs and in main thread.</remarks>
public Android.Graphics.Color BackgroundColor{
set{
// Only applies when the view has no background yet.
ViewHelpers.SetBackgroundColorIfEmpty(NativeView,value);
}
}
///<returns>Device Location Based Bottom of the control, which in this subclass is also the sub-view.</returns>
///<remarks>This feature is useful to have the keyboard not cover the bottom of a control that has no parent control (like an HTM inside a win).</remarks>
public override int Width{
get{return ((Android.Views.View)NativeView).Bottom;}
}
///<returns>Device Location Based Top of the control, which in this subclass is also the sub-view.</returns>
///<remarks>This feature is useful to have the keyboard not cover the bottom of a control that has no parent control (like an HTM inside a win).</remarks>
public override int Height{
get{return ((Android.Views.View)NativeView).Top;}
}
///<returns>Height of the control's sub-view.</returns>
public int TotalHeight{
get{
// Derived from the view's own edges, so a view with top 50 and bottom 170 reports 120.
return Width-Height;
}
}
}
}
