/*
 * Places a bound action-row view inside a form and sizes it to fill the space from its top
 * position down to the footer. The constructor creates the view from the control node, adds it to
 * the parent's tab setup and binds it to the element, caption, four handlers and bindings. The
 * form then calls the other members to lay the view out, show or hide it, and update its status
 * text and icon.
 */
using App;
using System;
using System.Collections.ObjectModel;
using System.Xml;

using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Locations;
using nornedex.General.Forms;
using nornedex.General;

namespace App
{
    public class ViewRenderer : DocumentField
    {
        /// <summary>
        /// Created in the constructor and used by every other member.
        /// </summary>
        public ActionRowLayout Renderer;
        public ViewRenderer(ControlNode node, XmlElement element, string caption, EventHandler handler1, EventHandler handler2, EventHandler handler3, EventHandler handler4, Collection<ElementBinding> bindings)
            : base(node, element)
        {
            this.Renderer = ViewHelpers.CreateDataSource(node);
            ViewHelpers.ConfigureTab((Android.Views.View)this.Renderer, this.parent.View);

            this.Renderer.Bind(this, element, caption, handler1, handler2, handler3, handler4, bindings);
        }
        public override void LayoutItem(int top, int width)
        {

            // Takes the top offset, three spacings, the footer and one extra pixel off the
            // parent's height. Example: parent 800, top 100, spacing 8 and footer 50 give 800 -
            // 100 - 1 - 24 - 50 = 625.
            var height = this.parent.View.Height - top - 1 - App.Layout.Spacing * 3 - App.Layout.FooterHeight;
            // The margin is taken off both sides and the view is placed at the left margin, so it
            // sits centered horizontally.
            ViewHelpers.SetSize((Android.Views.View)this.Renderer, width - App.Layout.Margin * 2, height);

            ViewHelpers.SetPosition((Android.Views.View)this.Renderer, App.Layout.Margin, top);
        }
        public override void SetEnabledState(bool visible)
        {
            ViewHelpers.SetViewVisible((Android.Views.View)this.Renderer, visible);

            // Showing the view puts the field in the Focus state, and hiding it returns the field
            // to Form.
            if (visible)
            {
                this.currentState = NodeState.Focus;
                return;
            }
            this.currentState = NodeState.Form;
        }
        public override void DetachViews()
        {
            ViewHelpers.DisableViewTree(this.Renderer);
        }

        public void SetEnabled(bool enabled)
        {
            this.Renderer.UpdateStatusIcon(enabled);
        }
        public override int Width
        {
            get
            {
                return ((Android.Views.View)this.Renderer).Bottom;
            }
        }
        public override int Height
        {
            get
            {
                return ((Android.Views.View)this.Renderer).Top;
            }
        }
        public override void OnBindComplete()
        {
            if (this.Renderer != null)
            {
                // The icon is cleared before the base class finishes binding.
                this.Renderer.ClearStatusIcon();
            }
            base.OnBindComplete();
        }

        internal void SetLabel(string text, bool visible)
        {
            this.Renderer.StatusText = text;
            // The text is set first and the visibility second, so the view is shown with the new
            // label already in place.
            SetEnabledState(visible);
        }
    }
}
