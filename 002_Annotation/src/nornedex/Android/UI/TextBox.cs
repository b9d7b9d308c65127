/*
 * A single-line EditText that keeps an EditorModel reference as ContextMenu and keeps the keyboard
 * from opening its full-screen extract editor. Each constructor ends in Init, so the single-line
 * setting holds however the box is created.
 */
using Android.Content;
using Android.Graphics;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Util;
using Android.Views;



namespace nornedex.Android.UI
{
	public class TextBox : EditText
	{
		private Annotation.EditorModel m_contextMenu;

		public TextBox( Context context ) : base( context )
		{
			Init();
		}

		public TextBox(Context context, IAttributeSet atts, int defStyle ) : base( context, atts )
		{
			Init();
		}

		public TextBox( Context context, IAttributeSet atts ) : base( context, atts )
		{
			Init();
		}

		public Annotation.EditorModel ContextMenu 
		{
			get
			{
				return this.m_contextMenu;
			}
			set
			{
				this.m_contextMenu = value;
			}
		}
	
		private void Init()
		{
			this.SetSingleLine( true );
		}

		public void Focus()
		{
			base.RequestFocus();
		}

		public override IInputConnection OnCreateInputConnection (global::Android.Views.InputMethods.EditorInfo outAttrs)
		{
			IInputConnection connection = base.OnCreateInputConnection (outAttrs);
			// The flag is added after the base call fills outAttrs. This keeps the base options
			// and only adds NoExtractUi, so in landscape the field stays in place instead of
			// opening a full-screen editor.
			outAttrs.ImeOptions |= global::Android.Views.InputMethods.ImeFlags.NoExtractUi;
			return connection;
		}
	}
}
