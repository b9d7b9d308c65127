/*
 * Builds context menus for hosted views, and turns generic results into payment states and button
 * kinds. ViewHolder.Create wraps a view in a holder. When a position is given, the holder's first
 * menu preparation runs a one-time translation through the application store. Items are added
 * either directly or as XmlBranchItem branches, whose children are read from XML nodes on the
 * first PrepareMenu. TypedResult maps a Result2 kind to a PaymentStatus, GuidResult maps that
 * status to a ButtonKind, and RadioRow pairs a sized radio button with a label.
 */
using System;
using System.Collections.Generic;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;
using Android.Text;
using Android.Runtime;
using System.Xml;

namespace App
{
	public class XmlBranchItem : MenuItem
	{
		private XmlNodeList nodes;
		private System.EventHandler handler;	
		private bool loaded;

		public XmlBranchItem(string text, System.EventHandler eventHandler, System.Xml.XmlNodeList nodeList)

		{
			nodes = nodeList;
			Text = text;
			Enabled = true;

			handler = eventHandler;

			// The branch keeps this single child until LoadChildren runs. LoadChildren removes it
			// by index 0, so nothing may be inserted ahead of it.
			MenuItem placeholder = new MenuItem();
			Items.Add(placeholder);
		}

		public void LoadChildren(object sender, System.EventArgs e)
		{
			if (!loaded)
			{
				Items.RemoveAt(0);
				System.Collections.IEnumerator enumerator = nodes.GetEnumerator();
				while (enumerator.MoveNext())
				{
					System.Xml.XmlNode node = (System.Xml.XmlNode)enumerator.Current;
					// Each node must be an XmlElement or the cast throws. The item text is the
					// first non-empty value among Choice, Label and Value, and a node with none of
					// them adds no item.
					string value = ((System.Xml.XmlElement)node).GetAttribute(@"Choice");

					if (string.IsNullOrEmpty(value))
					{
						value = ((System.Xml.XmlElement)node).GetAttribute(@"Label");
						if (string.IsNullOrEmpty(value))
						{
							value = ((System.Xml.XmlElement)node).GetAttribute(@"Value");
						}
					}
					if (!string.IsNullOrEmpty(value))
					{
						MenuItem item = new MenuItem();
						item.Text = value;
						item.Click += handler;
						Items.Add(item);
					}
				}
				// Set only after the loop, so later PrepareMenu calls neither remove another child
				// nor add the items again.
				loaded = true;
			}
		}
	}


	public class TypedResult : Result2
	{

		private PaymentStatus status;

		public TypedResult() 
		{
			status = PaymentStatus.Pending;
		}

		public TypedResult(PaymentStatus initialStatus)
		{
			status = initialStatus;
			
		}

		/// <summary>
		/// Stage1 and Stage7 become Expired, and Stage3, 4 and 6 become Disputed. Any other kind
		/// becomes Voided when Value is a Guid and Cancelled otherwise; for example, a default
		/// Result2 with Stage5 and a null value gives Cancelled.
		/// </summary>
		public TypedResult(Result2 result)
		{
			switch (result.Kind)
			{
				case ScoringStage.Stage1:
					status = PaymentStatus.Expired;
					break;
				case ScoringStage.Stage7:
					status = PaymentStatus.Expired;
					break;
				case ScoringStage.Stage3:
				case ScoringStage.Stage4:
				case ScoringStage.Stage6:
					status = PaymentStatus.Disputed;
					break;
				default:
					if (result.Value is Guid)
					{
						status = PaymentStatus.Voided;
					}
					else
					{
						status = PaymentStatus.Cancelled;
					}
					break;
			}

			Value = result.Value;
			Kind = result.Kind;

		}



		public TypedResult(PaymentStatus initialStatus, Result2 result)
		{	
			status = initialStatus;
			Kind = result.Kind;
			Value = result.Value;
		}

		/// <summary>
		/// Marks the result as Stage2 and stores the integer as its value.
		/// </summary>
		public TypedResult(PaymentStatus initialStatus, int value)
		{
			status = initialStatus;
			Kind = ScoringStage.Stage2;
			Value = value;
		}

		/// <summary>
		/// This hides the base IsFaulted rather than overriding it, so a reference typed as Result2
		/// still uses the stage rule.
		/// </summary>
		public bool IsFaulted
		{
			get
			{
				return status == PaymentStatus.Paid || status == PaymentStatus.Cancelled;
			}
		}

		public bool IsComplete
		{
			get
			{
				return status == PaymentStatus.Refunded || status == PaymentStatus.Failed;
			}
		}

		public PaymentStatus State
		{
			get
			{
				return status;
			}
			set
			{
				status = value;
			}
		}
	}


	public class GuidResult : Result2
	{
		private ButtonKind buttonKind;

		public GuidResult()
		{
			buttonKind = ButtonKind.Ok;
		}

		public GuidResult(ButtonKind initialKind)
		{
			buttonKind = initialKind;
		}

		/// <summary>
		/// Goes through TypedResult, so a Result2 built from an exception (Stage7) becomes Expired
		/// and then Close.
		/// </summary>
		public GuidResult(Result2 result) : this(new TypedResult(result))
		{
		}

		/// <summary>
		/// Only the button kind is set here: Kind stays Stage5 and Value stays null. Expired gives
		/// Close, Disputed gives Help, and every other status gives Retry.
		/// </summary>
		public GuidResult(TypedResult result)
		{
			PaymentStatus status = result.State;
			if (status == PaymentStatus.Expired)
			{
				buttonKind = ButtonKind.Close;
			}
			else if (status == PaymentStatus.Disputed)
			{
				buttonKind = ButtonKind.Help;
			}
			else
			{
				buttonKind = ButtonKind.Retry;
			}
		}

		public GuidResult(ButtonKind initialKind, Guid id)
		{
			buttonKind = initialKind;
			Kind = ScoringStage.Stage2;
			Value = id;
		}

		public bool IsFaulted
		{
			get
			{
				return buttonKind == ButtonKind.Retry || buttonKind == ButtonKind.Cancel;
			}
		}

		public ButtonKind State
		{
			get
			{
				return buttonKind;
			}
			set
			{
				buttonKind = value;
			}
		}

		public bool IsComplete
		{
			get
			{
				return buttonKind == ButtonKind.No || buttonKind == ButtonKind.Yes;
			}
		}
	}


	public partial class ViewHolder : ViewHolderBase
	{
		private bool initialised;

		/// <summary>
		/// -1 means no position, and a holder left at -1 never runs the menu translation.
		/// </summary>
		public int Position = -1;

		public ViewHolder()
		{
		}

		public static ViewHolder Create(View view)
		{
			return Create(view, -1);
		}
		public static ViewHolder Create(View view, int position)
		{

			if (view != null)
			{
				ViewHolder holder = NewHolder(position);
				ViewHelpers.OnViewAttached(view, holder);
				return holder;
			}
			return null;
		}

		private static ViewHolder NewHolder(int position)
		{
			ViewHolder holder = new ViewHolder();

			if (position != -1)
			{
				holder.Position = position;
				// Translation is deferred until the menu is first prepared, and EnsureAttached's
				// flag keeps it to one run.
				holder.PrepareMenu += holder.EnsureAttached;
			}
			return holder;
		}

		public static void HandleNoOp(object sender, System.EventArgs e)

		{
		}

		public XmlBranchItem AddXmlBranch(string text, System.EventHandler eventHandler, System.Xml.XmlNodeList nodeList)

		{
			XmlBranchItem item = new XmlBranchItem(text, eventHandler, nodeList);
			if (Items == null)
			{
				Items = new MenuItemCollection();
			}
			Items.Add(item);
			// Each branch subscribes its own loader, so its children are filled in when the
			// holder's menu is prepared.
			PrepareMenu += new System.EventHandler(item.LoadChildren);
			return item;
		}

		public MenuItem AddItem(string text, bool enabled, System.EventHandler eventHandler)

		{
			MenuItem item = new MenuItem();
			item.Text = text;
			item.Enabled = enabled;

			if (eventHandler != null)
			{
				item.Click += eventHandler;
			}

			if (Items == null)
			{
				Items = new MenuItemCollection();
			}

			Items.Add(item);
			return item;
		}

		public MenuItem AddItem(string text, System.EventHandler eventHandler)
		{
			return AddItem(text, true, eventHandler);
		}

		public MenuItem AddNamedItem(string text, string value, System.EventHandler eventHandler)

		{
			// The item is disabled only when value is exactly the empty string; a null value still
			// gives an enabled item.
			return AddItem(text, value != "", eventHandler);
		}

		/// <summary>
		/// Returns the index of the first item whose text matches, or -1 if none does. Items must
		/// already exist here, because a null collection throws.
		/// </summary>
		public int IndexOfItem(string text)
		{
			int i = 0;
			while (i < Items.Count)
			{
				if (Items[i].Text == text)
				{
					return i;
				}
				i++;
			}

			return -1;
		}

		public void EnsureAttached(object sender, System.EventArgs e)
		{

			if (!initialised)
			{
				// Passes the holder's position and its click handler to the store.
				ConfiguredApplication.Instance.Store.TranslateMenu(this, Position, OnMenuItemClick);
				initialised = true;
			}
		}

		public static View GetViewOf(object sender)
		{
			MenuItem tmp = (MenuItem)sender;
			ViewHolderBase ctrl = null;

			// An item inside an XmlBranchItem is owned by the branch, so the lookup goes one level
			// further up to reach the holder. Any owner that is not a ViewHolderBase makes the
			// cast throw.
			if (tmp.Owner is XmlBranchItem)
			{
				ctrl = (ViewHolderBase)((XmlBranchItem)tmp.Owner).Owner;
			}
			else
			{
				ctrl = (ViewHolderBase)tmp.Owner;
			}

			return ctrl.HostedView;
		}
	}


	class RadioRow
	{
		private nornedex.General.Forms.SecondaryNuggetLabel label;
		private Android.Widget.RadioButton button;
		/// <summary>
		/// Stays -1 only until the constructor stores the row index.
		/// </summary>
		private int index = -1;


		public RadioRow(ChoiceField2 choiceField, string text, int rowIndex)
		{
			button = ViewHelpers.CreateRadioButton(choiceField);
			button.Text = "";
			ViewHelpers.SetSize(button, choiceField.ScaleWidth(App.Layout.OptionWidth), choiceField.ScaleHeight(App.Layout.OptionHeight));
			ViewHelpers.ConfigureTab(button, choiceField.MainView);

			index = rowIndex;

			label = ViewHelpers.CreateSecondaryLabel(choiceField, AlertLevel.Info);
			ViewHelpers.SetTextViewText(label, text);
			// Captures the text back from the label after it has been set, so OriginalText matches
			// what the view shows.
			label.OriginalText = ViewHelpers.GetViewText(label);
			ViewHelpers.ConfigureTab(label, choiceField.MainView);
			label.SetMeasuredSize(-1, -1);
		}

		public HostView Label
		{
			get
			{
				return label;
			}
		}

		public Android.Widget.RadioButton Button
		{
			get
			{
				return button;
			}
		}
		public bool Checked
		{
			get
			{
				return button.Checked;
			}
			set
			{
				button.Checked = value;
			}
		}

		public int Index
		{
			get
			{
				return index;
			}
		}

	}
}
