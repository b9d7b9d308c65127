using System.Xml;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using nornedex.General.Forms;
using Storage;

namespace App
{
	/// <summary>
	/// The chooser the audit-work handler opens (request 9) when it cannot pick the work of a work
	/// order by itself: the page its configuration describes, bound to the work order the handler
	/// processes. Confirming a start or submitting a template hands back Stage2 with the new work
	/// to open, which the work-order screen passes to the handler.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Locale)]
	public class WorkOrderActivity2 : LocationActivity
	{
		[Preserve]
		public WorkOrderActivity2()
		{
		}

		/// <summary>
		/// The page is built as DocumentSelectionActivity builds its own: one section loaded from
		/// the configuration's page node, which makes its rows (the start to confirm, the templates
		/// to submit).
		/// </summary>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			ContentHost = CreateTabBar();
			FormSection section = Bridge.AddChild((View)ContentHost, (XmlElement)GetNodes("ce1d8d52254a334d78f5b980488120a56").Item(0));
			section.Load(false);
			section.Arrange();
			section.Refresh();
		}

		/// <summary>
		/// The work order the audit-work handler is processing.
		/// </summary>
		public int WorkOrderId
		{
			get
			{
				return ConfiguredApplication.theApp.MultiplicityHandler.WorkOrderId;
			}
		}

		/// <summary>
		/// The entries of the work order's list.
		/// </summary>
		public static EntryList GetEntries(CacheItem workOrder)
		{
			return ConfiguredApplication.Instance.Store.GetEntries(workOrder.ListId);
		}

		/// <summary>
		/// Starts new work in the work order's audit: a free slot beside the work it already holds.
		/// </summary>
		public void ConfirmStart()
		{
			AuditWorkMultiplicityHandler handler = ConfiguredApplication.theApp.MultiplicityHandler;
			CacheItem workOrder = ConfiguredApplication.Instance.Store.GetCacheItem(WorkOrderId);
			Preferences.Kind = ScoringStage.Stage2;
			Preferences.Value = ConfiguredApplication.theApp.GetNewGuid(workOrder.AuditId, handler.WorkGuids);
			ViewHelpers.FinishActivity(this);
		}

		/// <summary>
		/// Starts new work of the chosen template in the work order's audit. The date limits are
		/// not used here.
		/// </summary>
		public void SubmitResult(int templateId, string dateBegin, string dateEnd)
		{
			CacheItem workOrder = ConfiguredApplication.Instance.Store.GetCacheItem(WorkOrderId);
			Preferences.Kind = ScoringStage.Stage2;
			Preferences.Value = ConfiguredApplication.theApp.GetNewGuid(workOrder.AuditId, templateId);
			ViewHelpers.FinishActivity(this);
		}
	}
}
