/*
 * Provides static helpers for Android views, events and navigation. Tree helpers walk a view and
 * its descendants recursively: one hides every node, one searches for a child at any depth, and
 * others check focus. Event helpers subscribe a caller's handler to a widget or activity event.
 * Most subscribe it directly, while focus and date changes go through a relay object or an
 * adapting delegate, and touches are filtered by action. Each intent builder creates an Intent for
 * one fixed activity class and fills a Hashtable from CreateParameterTable or CreateClassNameTable
 * with its arguments under decoded keys. It hands that table to RegisterIntentParameters as the
 * last step before returning.
 */
using System;
using Android.Content;
using System.Collections;
using System.Xml;
using Android.App;
using Annotation;

namespace App
{
	public partial class ViewHelpers
	{
		/// <summary>
		/// Passes false to SetViewVisible for the view and then for every descendant, depth first.
		/// A null view is skipped, and because null cast to ViewGroup is also null, no recursion
		/// happens either.
		/// </summary>
		internal static void DisableViewTree( Android.Views.View view )
		{
			if( view != null )
			{
				SetViewVisible( view, false );
			}

			Android.Views.ViewGroup group =
				view as Android.Views.ViewGroup;
			// Only ViewGroups have children, so a leaf view stops the recursion here.
			if( group != null )
			{
				for( var index = 0; index < group.ChildCount; index++ )
				{
					DisableViewTree( group.GetChildAt( index ) );
				}
			}
		}

		/// <summary>
		/// Searches every depth, not just direct children, and never reports a view as containing
		/// itself. For parent, child A and grandchild B, ContainsView(parent, B) first gets -1 from
		/// parent.IndexOfChild(B). It then recurses into A, where IndexOfChild(B) is 0, so it
		/// returns true.
		/// </summary>
		internal static bool ContainsView(
			Android.Views.View parent,
			Android.Views.View child )
		{
			Android.Views.ViewGroup group =
				parent as Android.Views.ViewGroup;
			if( group != null )
			{
				// Checks direct children first, so a direct child is found without descending into
				// any subtree.
				if( group.IndexOfChild( child ) != -1 )
				{
					return true;
				}
				else
				{
					for( var index = 0; index < group.ChildCount; index++ )
					{
						if( ContainsView( group.GetChildAt( index ), child ) )
						{
							return true;
						}
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike ContainsView, this looks only at direct children. It gives -1 both when the child
		/// is absent and when the parent is not a ViewGroup.
		/// </summary>
		internal static int IndexOfView(
			Android.Views.View parent,
			Android.Views.View child )
		{
			Android.Views.ViewGroup group =
				parent as Android.Views.ViewGroup;
			if( group != null )
			{
				return group.IndexOfChild( child );
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// Returns the first direct child, in index order, for which IsViewFocused is true. Deeper
		/// descendants are not examined, and a non-group view or a view with no such child gives
		/// null.
		/// </summary>
		public static Android.Views.View FindFirstMatchingChild( Android.Views.View view )
		{
			Android.Views.ViewGroup group =
				view as Android.Views.ViewGroup;
			if( group != null )
			{
				for( var index = 0; index < group.ChildCount; index++ )
				{
					var child = group.GetChildAt( index );
					if( IsViewFocused( child ) )
					{
						return child;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A null target gives false instead of being passed to HasViewFocus.
		/// </summary>
		public static bool HasMatchingView( Android.Views.View target )
		{
			if( target != null )
			{
				if( HasViewFocus( target ) )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns its argument unchanged, including null.
		/// </summary>
		internal static Android.Views.View PassView( Android.Views.View view )
		{
			return view;
		}

		internal static void BindHandler(
			LocationActivity activity,
			RefreshHandler handler )
		{
		}

		internal static void BindHandler(
			LocationActivity activity,
			EventHandler handler )
		{
		}

		/// <summary>
		/// The menu attached to the view, or null when it has none.
		/// </summary>
		public static ViewHolder ResolveResult( Android.Views.View hostView )
		{
			ViewHolder holder;
			// The null check short-circuits, so the lookup never runs with a null key. A view with
			// no entry in attachedHolders also gives null.
			return hostView != null && attachedHolders.TryGetValue( hostView, out holder ) ? holder : null;
		}

		internal static LocationActivity GetContextActivity( Android.Views.View target )
		{
			// Dereferences target, so it must not be null. A view whose Context is not a
			// LocationActivity gives null.
			return target.Context as LocationActivity;
		}

		internal static void BindItemSelected( nornedex.Android.UI.ComboBox comboBox, EventHandler<Android.Widget.AdapterView.ItemSelectedEventArgs> handler )
		{
			// This and the similar Bind methods below add a plain event subscription, so binding
			// the same handler twice makes it run twice per event.
			comboBox.ItemSelected += handler;
		}

		internal static void BindItemClick( SpacedGridView gridView, EventHandler<Android.Widget.AdapterView.ItemClickEventArgs> clickHandler )
		{
			gridView.ItemClick += clickHandler;
		}

		internal static void BindTabChanged( ItemHolder holder, EventHandler<Android.Widget.TabHost.TabChangeEventArgs> handler )
		{
			// holder.TabHostView must already be set when this is called.
			holder.TabHostView.TabChanged += handler;
		}

		internal static void AttachActivityArgsHandler( Activity activity, TabChangeHandler argsHandler )
		{
		}

		internal static void AttachActivityClosed( LocationActivity activity, EventHandler handler )
		{
			// Subscribes to the activity's Refreshed event.
			activity.Refreshed += handler;
		}

		internal static void AttachActivityResultHandler( Activity activity, ActivityResultHandlerArgs handler )
		{
		}

		/// <summary>
		/// The handler runs on each configuration change (a rotation) that reaches the activity.
		/// </summary>
		internal static void AttachActivityEventHandler( Activity activity, EventHandler handler )
		{
			((LocationActivity)activity).ConfigurationChanged += handler;
		}

		public static void BindTextChanged( nornedex.Android.UI.TextBox textBox, EventHandler<Android.Text.TextChangedEventArgs> handler )
		{
			textBox.TextChanged += handler;
		}

		/// <summary>
		/// The handler is reached only through a new FocusChangeRelay. The relay is not returned,
		/// so this subscription cannot be removed later.
		/// </summary>
		internal static void BindFocusChange( Android.Views.View view, EventHandler<Android.Views.View.FocusChangeEventArgs> handler )
		{
			ViewHelpers.FocusChangeRelay relay = new ViewHelpers.FocusChangeRelay();
			relay.Handler = handler;
			view.FocusChange += new EventHandler<Android.Views.View.FocusChangeEventArgs>( relay.OnFocusChanged );
		}

		/// <summary>
		/// Works like BindFocusChange but stores the handler in a FocusChangeTrigger's FocusChanged
		/// field.
		/// </summary>
		internal static void BindFocusChangeTracked( Android.Views.View view, EventHandler<Android.Views.View.FocusChangeEventArgs> handler )
		{
			ViewHelpers.FocusChangeTrigger trigger = new ViewHelpers.FocusChangeTrigger();
			trigger.FocusChanged = handler;
			view.FocusChange += new EventHandler<Android.Views.View.FocusChangeEventArgs>( trigger.OnFocusChanged );
		}

		public static void AttachDateChanged( DateSource dateSource, EventHandler handler )
		{
		}

		public static void AttachDateChanged( nornedex.Android.UI.DateTimePicker picker, EventHandler handler )
		{
			// Adapts the plain EventHandler to the picker's typed event. The DateChangedEventArgs
			// are passed through as e, so the handler can cast back to read the date.
			picker.DateChanged += delegate( object sender, Android.Widget.DatePicker.DateChangedEventArgs e ) { handler( sender, e ); };
		}

		public static void BindDateTimeClick( nornedex.Android.UI.DateTimePicker picker, EventHandler handler )
		{
			picker.Click += handler;
		}

		/// <summary>
		/// The handler hears the button pressed (a touch going down) at the touch's point.
		/// </summary>
		internal static void ConnectViews( ActionButton button, ViewEventHandler viewHandler )
		{
			BindTouch( button, viewHandler, true );
		}

		/// <summary>
		/// The handler hears the button released (the touch going up or cancelled).
		/// </summary>
		internal static void LinkViews( ActionButton button, ViewEventHandler viewHandler )
		{
			BindTouch( button, viewHandler, false );
		}

		/// <summary>
		/// The touch goes on to the view afterwards, so a tap still clicks it.
		/// </summary>
		private static void BindTouch( Android.Views.View view, ViewEventHandler viewHandler, bool pressed )
		{
			// Each call adds a separate Touch listener, so ConnectViews and LinkViews on one
			// button give two independent filters.
			view.Touch += delegate( object sender, Android.Views.View.TouchEventArgs e )
			{
				// ActionMasked drops the pointer index, and extra fingers arrive as PointerDown or
				// PointerUp. Only the first finger down and the last finger up can therefore
				// match.
				Android.Views.MotionEventActions action = e.Event.ActionMasked;
				// The conditional operator binds loosest, so this reads pressed ? (Down) : (Up ||
				// Cancel). A cancelled gesture counts as a release, so a release handler still
				// runs when the touch is taken away.
				if ( pressed ? action == Android.Views.MotionEventActions.Down : action == Android.Views.MotionEventActions.Up || action == Android.Views.MotionEventActions.Cancel )
				{
					// GetX and GetY are floats relative to the view and are truncated toward zero,
					// so a touch at 12.7, 30.2 is reported as 12, 30.
					viewHandler( sender, new IntPoint( (int)e.Event.GetX(), (int)e.Event.GetY() ) );
				}
				// This is set for every action, matched or not, so unmatched moves also continue
				// to the view.
				e.Handled = false;
			};
		}

		internal static void BindSelectableItemClick( PageGrid grid, EventHandler<Android.Widget.AdapterView.ItemClickEventArgs> handler )
		{
			grid.ItemClick += handler;
		}

		internal static void BindCheckedChange( Android.Widget.CheckBox checkBox, EventHandler<Android.Widget.CompoundButton.CheckedChangeEventArgs> handler )
		{
			checkBox.CheckedChange += handler;
		}

		internal static Intent CreateHomeIntent( Context context, string name )
		{
			// CreateHomeIntent starts LoginActivity. It and every other builder except
			// CreateAboutIntent call CollectGarbage before building the intent.
			nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent( context, typeof( LoginActivity ) );
			Hashtable parameters = CreateParameterTable( intent, name );
			RegisterIntentParameters( intent, parameters );
			return intent;
		}

		internal static Intent CreateSettingsIntent( Context context, string name )
		{
			nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent( context, typeof( FormSelectionActivity ) );
			Hashtable parameters = CreateParameterTable( intent, name );
			RegisterIntentParameters( intent, parameters );
			return intent;
		}

		internal static Intent CreateAboutIntent( Context context, string name )
		{
			// This builder skips the CollectGarbage call that the others make.
			Intent intent = new Intent( context, typeof( WorkOrderActivity2 ) );
			Hashtable parameters = CreateParameterTable( intent, name );
			RegisterIntentParameters( intent, parameters );
			return intent;
		}

		internal static Intent CreateItemIntent(
			Context context,
			string name,
			XmlNode itemNode,
			int position,
			int count,
			int level,
			XmlElement itemElement,
			string filter,
			bool firstFlag,
			bool secondFlag,
			string tag )
		{
			nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent(
				context, typeof( DocumentSelectionActivity ) );
			Hashtable parameters = CreateParameterTable( intent, name );
			// Each argument is stored under its own decoded key, and the target activity reads it
			// back under that same key.
			parameters[StringDecoder.DecodeString( 127768 )] = itemNode;
			parameters[StringDecoder.DecodeString( 127797 )] = position;
			parameters[StringDecoder.DecodeString( 91101 )] = count;
			// Logs the count passed in, appended to a decoded message, before the remaining
			// entries are added.
			LogInfo( StringDecoder.DecodeString( 127818 ), StringDecoder.DecodeString( 127827 ) + count.ToString() );
			parameters[StringDecoder.DecodeString( 63562 )] = level;
			parameters[StringDecoder.DecodeString( 127884 )] = itemElement;
			parameters[StringDecoder.DecodeString( 92520 )] = filter;
			parameters[StringDecoder.DecodeString( 127921 )] = firstFlag;
			parameters[StringDecoder.DecodeString( 127938 )] = secondFlag;
			parameters[StringDecoder.DecodeString( 127975 )] = tag;
			RegisterIntentParameters( intent, parameters );
			return intent;
		}

		internal static Intent CreateLoginIntent( Context context, string name )
		{
			nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent( context, typeof( SubDocumentActivity ) );
			Hashtable parameters = CreateParameterTable( intent, name );
			RegisterIntentParameters( intent, parameters );
			return intent;
		}

		internal static Intent CreateStartIntent( Context context )
		{
			nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent( context, typeof( LocationTabActivity ) );
			// Start and search intents carry no name and take their table from
			// CreateClassNameTable instead of CreateParameterTable.
			Hashtable parameters = CreateClassNameTable( intent );
			RegisterIntentParameters( intent, parameters );
			return intent;
		}

		internal static Intent CreateSearchIntent( Context context )
		{
			nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent( context, typeof( TabbedActivity ) );
			Hashtable parameters = CreateClassNameTable( intent );
			RegisterIntentParameters( intent, parameters );
			return intent;
		}

		internal static Intent CreateDetailIntent(
			Activity activity,
			string name,
			string formName,
			string dataName,
			bool firstFlag,
			bool secondFlag,
			bool thirdFlag,
			int row,
			int column )
		{
			nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent( activity, typeof( AdvancedSettingsActivity ) );
			Hashtable parameters = CreateParameterTable( intent, name );
			// The keys for formName, dataName, the fixed false entry, row and column are shared
			// with the edit, viewer and report builders.
			parameters[StringDecoder.DecodeString( 121782 )] = formName;
			parameters[StringDecoder.DecodeString( 116914 )] = dataName;
			parameters[StringDecoder.DecodeString( 121884 )] = firstFlag;
			parameters[StringDecoder.DecodeString( 121907 )] = secondFlag;
			parameters[StringDecoder.DecodeString( 121930 )] = thirdFlag;
			// Always stored as false; callers cannot set this entry.
			parameters[StringDecoder.DecodeString( 121743 )] = false;
			parameters[StringDecoder.DecodeString( 121828 )] = row;
			parameters[StringDecoder.DecodeString( 121847 )] = column;
			RegisterIntentParameters( intent, parameters );
			return intent;
		}

		internal static Intent CreateDetailIntentForwarded(
			Activity activity,
			string name,
			string formName,
			string dataName,
			bool firstFlag,
			bool secondFlag,
			bool thirdFlag,
			int row,
			int column )
		{
			// Forwards every argument in the same order, so the intent matches one from
			// CreateDetailIntent exactly.
			return CreateDetailIntent( activity, name, formName, dataName, firstFlag, secondFlag, thirdFlag, row, column );
		}

		internal static Intent CreateEditIntent(
			Activity activity,
			string name,
			string formName,
			string dataName,
			bool editable,
			int row,
			int column )
		{
			nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent( activity, typeof( OptionsActivity ) );
			Hashtable parameters = CreateParameterTable( intent, name );
			parameters[StringDecoder.DecodeString( 121782 )] = formName;
			parameters[StringDecoder.DecodeString( 116914 )] = dataName;
			// Instead of three flags, only this editable flag is added on top of the shared
			// entries.
			parameters[StringDecoder.DecodeString( 122145 )] = editable;
			parameters[StringDecoder.DecodeString( 121743 )] = false;
			parameters[StringDecoder.DecodeString( 121828 )] = row;
			parameters[StringDecoder.DecodeString( 121847 )] = column;
			RegisterIntentParameters( intent, parameters );
			return intent;
		}

		/// <summary>
		/// Takes dataName before formName, the reverse of the other builders, but stores both under
		/// the same keys. Callers must keep this order to avoid swapping them.
		/// </summary>
		public static Intent CreateViewerIntent(
			Activity activity,
			string name,
			string dataName,
			string formName,
			string caption,
			int mode,
			int row,
			int column )
		{
			nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent( activity, typeof( VerificationActivity ) );
			Hashtable parameters = CreateParameterTable( intent, name );
			parameters[StringDecoder.DecodeString( 121782 )] = formName;
			parameters[StringDecoder.DecodeString( 116914 )] = dataName;
			parameters[StringDecoder.DecodeString( 121743 )] = false;
			parameters[StringDecoder.DecodeString( 121828 )] = row;
			parameters[StringDecoder.DecodeString( 121847 )] = column;
			parameters[StringDecoder.DecodeString( 121978 )] = caption;
			// The mode integer is stored as given, with no range check here.
			parameters[StringDecoder.DecodeString( 121995 )] = mode;
			RegisterIntentParameters( intent, parameters );
			return intent;
		}

		internal static Intent CreateReportIntent(
			Activity activity,
			string name,
			string formName,
			string dataName,
			XmlElement reportElement,
			int row,
			int column )
		{
			nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent( activity, typeof( SqlListActivity ) );
			Hashtable parameters = CreateParameterTable( intent, name );
			parameters[StringDecoder.DecodeString( 121782 )] = formName;
			parameters[StringDecoder.DecodeString( 116914 )] = dataName;
			parameters[StringDecoder.DecodeString( 121743 )] = false;
			parameters[StringDecoder.DecodeString( 121828 )] = row;
			parameters[StringDecoder.DecodeString( 121847 )] = column;
			// The XmlElement itself is put into the table, not a string form of it.
			parameters[StringDecoder.DecodeString( 122024 )] = reportElement;
			RegisterIntentParameters( intent, parameters );
			return intent;
		}
	}
}
