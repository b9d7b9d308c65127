/*
 * Holds the state of one form page: its sections, its listeners and the choice callbacks that
 * re-evaluate fields when a value changes. A field change enters at NotifyChanged(TabNode, int).
 * That call runs a first refresh pass over the sourced choices, then the list choices
 * (non-deferred before deferred), then a second pass that spreads the change along label
 * dependencies, then template values, then re-arrangement of dependent sections and finally the
 * totals text. Registration methods create their collections on first use, so readers test them
 * for null. Validation and BuildXml both walk sections, then groups, then fields in child order.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Xml;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using Android.Widget;
using App.Configuration;
using Annotation;

namespace App
{
	public class PageLayout : ConfigurableNode
	{
		// Fields
		private ListChoiceCollection listChoices;
		/// <summary>
		/// Score listeners for the three-argument NotifyChanged; null until the first AddListener,
		/// and duplicates are never stored.
		/// </summary>
		private Collection<ScoreChangedHandler> scoreChangedHandlers;
		private Collection<ContraventionChangedHandler> contraventionChangedHandlers;
		private Collection<ScoreUpdateHandler> scoreUpdateHandlers;
		/// <summary>
		/// Items validated once by the next RebuildLinks and then dropped by resetting this field
		/// to null.
		/// </summary>
		private Collection<IValidatable> cleanupItems;
		/// <summary>
		/// Subset of listChoices whose callbacks NotifyChanged runs after all the others.
		/// </summary>
		private ListChoiceCollection deferredChoices;
		/// <summary>
		/// Field names whose changes ForwardSourceChange and ForwardTargetChange pass on to
		/// NotifyChanged.
		/// </summary>
		private Collection<string> filterValues;
		/// <summary>
		/// Groups registered by RegisterGroup; FindMatchingItems only answers for a node whose
		/// parent group is in here.
		/// </summary>
		private Collection<ControlNode> groups;
		private LocationActivity activity;
		private SourcedChoiceCollection sourcedChoices;
		/// <summary>
		/// Handler slots keyed by callback; NotifyTargetChanged reads each callback's target to
		/// find the group it belongs to.
		/// </summary>
		private DelegateSlotCollection handlerSlots;
		/// <summary>
		/// Templates gathered during one NotifyChanged call; that call replaces this field with an
		/// empty collection at its start.
		/// </summary>
		private Collection<TabNode> templates;

		// Constructor
		public PageLayout(LocationActivity locationActivity, XmlElement element)
		{
			// The same activity object is later exposed through Host.
			activity= locationActivity; 
			// Starts with no sections; the AddChild overloads append one FormSection per call.
			children2= new Collection<ConfigurableNode>();
			xmlElement = element;
		}

		// Methods
		public void RefreshVisibility(TabNode node, bool firstPass)
		{
			// Null when the node is not an UploadFieldBase; in that case every sourced choice
			// fires in the first loop below.
			UploadFieldBase field = node as UploadFieldBase;
			if(sourcedChoices != null)
			{
				// Labels of choices fired so far in this call. On the second pass this set is also
				// the working frontier of the propagation loop.
				Collection<string> handled = new Collection<string>();
				Collection<string> listLabels = new Collection<string>();
				// Builds a duplicate-free list of the labels of every ListChoice; a sourced choice
				// whose values name one of them counts as depending on a list.
				if(listChoices != null)
				{
					foreach (ListChoice listChoice in listChoices)
					{
						string label = listChoice.GetLabel();
						if(listLabels.IndexOf(label) == -1)
						{
							listLabels.Add(label);
						}
					}
				}
				foreach (SourcedChoice choice in sourcedChoices)
				{
					if(field != null)
					{
						Collection<string> values = choice.GetValues();
						bool dependsOnList = ContainsAny(values, listLabels);
						bool include = true;
						// A list-dependent choice is held back on the first pass, because the list
						// callbacks in NotifyChanged have not run yet at that point.
						if(firstPass&dependsOnList)
						{
							include = false;
						}
						if(firstPass&&!dependsOnList)
						{
							// A choice fires only if its values name this field or an already
							// fired label, and its order equals the field's count of previous
							// siblings. For example, a choice of order 2 is skipped for a field
							// that has one previous sibling.
							if(values.IndexOf(field.Name) == -1 && !ContainsAny(values, handled) || choice.GetOrder() !=  field.CountPreviousSiblings())
							{
								include = false;
							}
						}
						// On the second pass a list-dependent choice is not filtered here, so it
						// fires whatever field changed.
						if(!firstPass&&!dependsOnList)
						{
							if(values.IndexOf(field.Name) == -1 && !ContainsAny(values, handled) || choice.GetOrder() !=  field.CountPreviousSiblings())
							{
								include = false;
							}
						}
						if(!include)
						{
							continue;
						}
					}
					// Fired with a null node and index -1; the label is then recorded so later
					// choices that name it count as reached.
					choice.Callback(null, -1);
					handled.Add(choice.GetLabel());
				}
				if(!firstPass)
				{
					// Snapshot of the labels fired directly, so the loop below never re-adds them
					// to the frontier.
					Collection<string> initial = new Collection<string>();
					foreach (string label in handled)
					{
						initial.Add(label);
					}
					// Spreads the change. Each round fires every choice whose values name a
					// frontier label or a list label, or whose own label is in the frontier. Newly
					// reached labels stay in the frontier for one more round, and labels processed
					// in this round are removed. Example: A was fired and B's values name A. Round
					// one fires B and adds B; round two fires what names B and then removes B.
					while(handled.Count > 0)
					{
						Collection<string> processed = new Collection<string>();
						Collection<string> added = new Collection<string>();
						foreach (SourcedChoice dependent in sourcedChoices)
						{
							Collection<string> dependentValues = dependent.GetValues();
							string dependentLabel = dependent.GetLabel();
							if(!ContainsAny(dependentValues, handled) && !ContainsAny(dependentValues, listLabels))
							{
								// A choice fires when its values hit the frontier or a list label,
								// or when its own label is in the frontier.
								if(handled.IndexOf(dependentLabel) == -1)
								{
									continue;
								}
							}
							dependent.Callback(null, -1);
							if(processed.IndexOf(dependentLabel) == -1)
							{
								if(initial.IndexOf(dependentLabel) == -1)
								{
									if(handled.IndexOf(dependentLabel) == -1)
									{
										handled.Add(dependentLabel);
										added.Add(dependentLabel);
									}
								}
								// A label reached for the first time in this round is kept out of
								// processed, so it survives one more round in the frontier.
								if(added.IndexOf(dependentLabel) == -1)
								{
									processed.Add(dependentLabel);
								}
							}
						}
						// Removes this round's processed labels from the frontier; the loop ends
						// once a round leaves the frontier empty.
						foreach (string label in processed)
						{
							if(handled.IndexOf(label) != -1)
							{
								bool removed = handled.Remove(label);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true on the first value also found in candidates; returns false when either
		/// collection is null or empty.
		/// </summary>
		private bool ContainsAny(Collection<string> values, Collection<string> candidates)
		{
			if(values != null && candidates != null)
			{
				foreach (string value in values)
				{
					if(candidates.IndexOf(value) != -1)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Registering the same callback again removes the earlier slot and appends the new one, so
		/// each callback has one slot and its position moves to the end.
		/// </summary>
		internal void AddHandler(ValueFactory handler)
		{
			DelegateSlot slot = new DelegateSlot(handler);
			if(handlerSlots == null)
			{
				handlerSlots = new DelegateSlotCollection();
			}
			int index = handlerSlots.IndexOfCallback(slot);
			if(index != -1)
			{
				handlerSlots.RemoveAt(index);
			}
			handlerSlots.Add(slot);
		}

		public void NotifyTargetChanged(FormSection section)
		{
			// Collects the sections that CollectDependencies reports for the matching handlers.
			Collection<FormSection> affected = new Collection<FormSection>();
			if(handlerSlots != null)
			{
				foreach (DelegateSlot slot in handlerSlots)
				{
					ConfigurableNode target = slot.Callback.Target as ConfigurableNode;
					if(target != null)
					{
						// The handler's group is the target itself when it is a ControlNode;
						// otherwise the target is taken to be a TabNode and its Item is used.
						ControlNode group = target is ControlNode ? (ControlNode) target : ((TabNode) target).Item;
						// Only handlers whose group belongs to the given section and whose group
						// does not have its first child selected are followed.
						if(group.Configuration == section && !group.IsFirstChildSelected)
						{
							CollectDependencies(slot.Callback, affected);
						}
					}
				}
			}
			if(affected != null)
			{
				foreach (FormSection affectedSection in affected)
				{
					affectedSection.Arrange();
					if(affectedSection.Owner != null)
					{
						ConfigurableNode focusNode = affectedSection.Owner;
						// When the section's owner is not valid, scans forward from the owner's
						// position for the first valid sibling. The scan uses the container's
						// children for a TabNode and the section's children otherwise. If none is
						// found, the owner stays the focus node.
						if(!focusNode.IsValid)
						{
							if(focusNode is TabNode)
							{
								ControlNode container = ((TabNode) focusNode).Item;
								int index = container.Children.IndexOf(focusNode);
								while(index < container.Children.Count)
								{
									if(container.Children[index].IsValid)
									{
										focusNode = container.Children[index];
										break;
									}
									index++;
								}
							}
							else
							{
								int position = affectedSection.Children.IndexOf(focusNode);
								while(position < affectedSection.Children.Count)
								{
									if(affectedSection.Children[position].IsValid)
									{
										focusNode = affectedSection.Children[position];
										break;
									}
									position++;
								}
							}
						}
						focusNode.HasVisibleDescendant();
						Android.Views.View view = focusNode.FirstChildView;
					}
				}
			}
		}

		/// <summary>
		/// Returns the positions of the loaded sections in child order, or null (not an empty
		/// collection) when none is loaded. Example: sections 0 and 2 loaded gives {0, 2}.
		/// </summary>
		public Collection<int> GetDirtyIndices()
		{
			Collection<int> indices = null;
			for (int index= 0; index < children2.Count; index++)
			{
				if(((FormSection) children2[index]).IsLoaded)
				{
					if(indices == null)
					{
						indices = new Collection<int>();
					}
					indices.Add(index);
				}
			}
			return indices;
		}

		public FormSection AddChild(Android.Views.View view, XmlElement element)
		{
			return AddChild(view, element, null);
		}

		/// <summary>
		/// Appends a new, unselected section built on the given view; the two-argument overload
		/// passes a null name.
		/// </summary>
		public FormSection AddChild(Android.Views.View view, XmlElement element, string name)
		{
			FormSection section = new FormSection(this, element, view, name, false);
			children2.Add(section);
			return section;
		}

		public FormSection AddChild(ItemHolder holder, Android.Widget.TabHost.TabSpec tabSpec, XmlElement element, string name, bool selected)
		{
			// The tab spec's position in holder.TabSpecs selects the content layout at the same
			// position, so the two lists must be parallel and the spec must be present.
			int index = holder.TabSpecs.IndexOf(tabSpec);
			FormSection section = new FormSection(this, element, holder.ContentLayouts[index], name, selected);
			children2.Add(section);
			return section;
		}

		// Properties
		public ActivityBase Host
		{
			get
			{
				return activity;
			}
		}

		public override int Width
		{
			get
			{
				return LastVisibleWidth;
			}
		}

		public override int Height
		{
			get
			{
				return FirstVisibleHeight;
			}
		}

		/// <summary>
		/// Items are held until the next RebuildLinks, which validates each one once.
		/// </summary>
		public void RegisterCleanup(IValidatable item)
		{
			if(cleanupItems == null)
			{
				cleanupItems = new Collection<IValidatable>();
			}
			cleanupItems.Add(item);
		}

		/// <summary>
		/// Validates and drops pending cleanup items, then recomputes every total. The totals are
		/// found from each group whose first child is a TreeNodeView, by asking FindMatchingItems
		/// for that child.
		/// </summary>
		public void RebuildLinks()
		{
			Collection<TextPreference> totals;
			if(cleanupItems != null)
			{
				foreach (IValidatable item in cleanupItems)
				{
					item.Validate();
				}
				cleanupItems = null;
			}
			totals = new Collection<TextPreference>();
			foreach (ConfigurableNode sectionNode in Children)
			{
				foreach (ConfigurableNode groupNode in ((FormSection) sectionNode).Children)
				{
					ControlNode group = (ControlNode) groupNode;
					if(group.Children.Count > 0)
					{
						if(group.Children[0] is TreeNodeView)
						{
							Collection<TextPreference> matches = FindMatchingItems((TabNode) group.Children[0]);
							if(matches != null)
							{
								foreach (TextPreference match in matches)
								{
									// Several groups can match the same total, so each total is
									// added only once and computed once.
									if(totals.IndexOf(match) == -1)
									{
										totals.Add(match);
									}
								}
							}
						}
					}
				}
			}
			ComputeTotals(totals);
		}

		/// <summary>
		/// Adding a handler that is already registered is ignored, so a handler is called once per
		/// notification.
		/// </summary>
		public void AddListener(ScoreChangedHandler handler)
		{
			if(scoreChangedHandlers == null)
			{
				scoreChangedHandlers = new Collection<ScoreChangedHandler>();
				scoreChangedHandlers.Add(handler);
			}
			else
			{
				if(scoreChangedHandlers.IndexOf(handler) == -1)
				{
					scoreChangedHandlers.Add(handler);
				}
			}
		}

		public void AddListener(ContraventionChangedHandler handler)
		{
			if(contraventionChangedHandlers == null)
			{
				contraventionChangedHandlers = new Collection<ContraventionChangedHandler>();
				contraventionChangedHandlers.Add(handler);
			}
			else
			{
				if(contraventionChangedHandlers.IndexOf(handler) == -1)
				{
					contraventionChangedHandlers.Add(handler);
				}
			}
		}

		/// <summary>
		/// The three-, four- and two-argument overloads each call only their own listener list in
		/// registration order; a list that was never created means nothing is called.
		/// </summary>
		public void NotifyChanged(ChoiceNugget nugget, int value, int previousValue)
		{
			if(scoreChangedHandlers != null)
			{
				foreach (ScoreChangedHandler handler in scoreChangedHandlers)
				{
					handler(nugget, value, previousValue);
				}
			}
		}

		public void NotifyChanged(ChoiceNugget nugget, int value, int previousValue, bool isSet)
		{
			if(contraventionChangedHandlers != null)
			{
				foreach (ContraventionChangedHandler handler in contraventionChangedHandlers)
				{
					handler(nugget, value, previousValue, isSet);
				}
			}
		}

		public void AddListener(ScoreUpdateHandler handler)
		{
			if(scoreUpdateHandlers == null)
			{
				scoreUpdateHandlers = new Collection<ScoreUpdateHandler>();
				scoreUpdateHandlers.Add(handler);
			}
			else
			{
				if(scoreUpdateHandlers.IndexOf(handler) == -1)
				{
					scoreUpdateHandlers.Add(handler);
				}
			}
		}

		public void NotifyChanged(OptionGroup group, int value)
		{
			if(scoreUpdateHandlers != null)
			{
				foreach (ScoreUpdateHandler handler in scoreUpdateHandlers)
				{
					handler(group, value);
				}
			}
		}

		/// <summary>
		/// Every choice goes into listChoices; a deferred choice is also recorded in
		/// deferredChoices so NotifyChanged runs it in a second group.
		/// </summary>
		public void AddListener(ScoreSelector selector, bool deferred, PercentageCalculatorBase documentNode, TabNode field)
		{
			if(listChoices == null)
			{
				listChoices = new ListChoiceCollection();
			}
			ListChoice choice = new ListChoice(selector, documentNode, (UploadFieldBase) field);
			listChoices.Add(choice);
			if(deferred)
			{
				if(deferredChoices == null)
				{
					deferredChoices = new ListChoiceCollection();
				}
				deferredChoices.Add(choice);
			}
		}

		/// <summary>
		/// Re-adding a choice with the same callback replaces the older entry and moves it to the
		/// end, which changes the order RefreshVisibility fires it in.
		/// </summary>
		internal void AddSourcedChoice(ScoreSelector selector, PercentageCalculatorBase source, UploadFieldBase field)
		{
			SourcedChoice choice = new SourcedChoice(selector, source, field);
			if(sourcedChoices == null)
			{
				sourcedChoices = new SourcedChoiceCollection();
			}
			int index = sourcedChoices.IndexOfCallback(choice);
			if(index != -1)
			{
				sourcedChoices.RemoveAt(index);
			}
			sourcedChoices.Add(choice);
		}

		/// <summary>
		/// Duplicates are ignored. Only templates added after the reset at the start of
		/// NotifyChanged are applied by that call.
		/// </summary>
		public void AddTemplate(TabNode template)
		{
			if(templates == null)
			{
				templates = new Collection<TabNode>();
			}
			if(templates.IndexOf(template) == -1)
			{
				templates.Add(template);
			}
		}

		/// <summary>
		/// The order matters. First pass of RefreshVisibility, then list choices, then second pass,
		/// then templates, dependent sections and totals. The first pass therefore sees values
		/// before the list callbacks run, and the second pass sees them after. With a null node
		/// both refresh passes and the dependent-section step are skipped, and totals become a
		/// no-op.
		/// </summary>
		public void NotifyChanged(TabNode node, int index)
		{
			// Starts a fresh template set, so only templates registered while this call runs are
			// applied below.
			templates = new Collection<TabNode>();
			if(node != null)
			{
				// Refreshes are skipped while the node's root reports it is processing.
				if(!node.Root.IsProcessing )
				{
					RefreshVisibility(node, true);
				}
			}
			if(listChoices != null)
			{
				foreach (ListChoice choice in listChoices)
				{
					if(deferredChoices == null || deferredChoices.IndexOfCallback(choice) == -1)
					{
						choice.Callback(node, index);
					}
				}
			}
			if(deferredChoices != null)
			{
				// Walks listChoices rather than deferredChoices, so deferred choices still fire in
				// their registration order.
				foreach (ListChoice choice in listChoices)
				{
					if(deferredChoices.IndexOfCallback(choice) != -1)
					{
						choice.Callback(node, index);
					}
				}
			}
			if(node != null)
			{
				if(!node.Root.IsProcessing )
				{
					RefreshVisibility(node, false);
				}
			}
			if(Layout != null)
			{
				foreach (TabNode template in templates)
				{
					string templateXml = template.ReadAttribute(StringDecoder.DecodeString(103853), "");
					if(!string.IsNullOrEmpty(templateXml))
					{
						XmlDocument document = new XmlDocument();
						try
						{
							// Any exception while parsing or applying a template is swallowed, so
							// a bad template skips its remaining entries without stopping the
							// other templates.
							document.LoadXml(templateXml);
							foreach (XmlElement entry in document.SelectNodes(StringDecoder.DecodeString(165446)))
							{
								if(Layout.ValidateAttributes(entry, Activity))
								{
									string fieldName = XmlHelper.ReadAttribute(entry, StringDecoder.DecodeString(116663));
									if(!string.IsNullOrEmpty(fieldName))
									{
										// Looks the field up first at the template's sibling
										// position and level; if that fails, retries with position
										// 0 and level -1.
										TabNode target = Activity.FindField(fieldName, template.CountPreviousSiblings(), template.Root.Level);
										if(target == null)
										{
											target = Activity.FindField(fieldName, 0, -1);
										}
										if(target != null && target is UploadFieldBase )
										{
											((UploadFieldBase) target).SetValue(XmlHelper.ReadAttribute(entry, StringDecoder.DecodeString(7190)));
										}
									}
								}
							}
						}
						catch (System.Exception)
						{
						}
					}
				}
			}
			if(node != null)
			{
				if(!node.Root.IsProcessing )
				{
					// The changed node's root is passed as the section whose dependent sections
					// get re-arranged.
					NotifyTargetChanged(node.Root);
				}
			}
			// Totals are recomputed only for items matching the node's registered parent group;
			// otherwise this is null and ComputeTotals does nothing.
			Collection<TextPreference> totals = FindMatchingItems(node);
			ComputeTotals(totals);
		}

		/// <summary>
		/// Expects AddSourcedChoice to have run at least once, since sourcedChoices is read without
		/// a null check.
		/// </summary>
		private bool HasSourcedChoice(ScoreSelector selector)
		{
			return !(sourcedChoices.IndexOfCallback(selector) == -1);
		}

		private bool CanContain(TextPreference preference, ControlNode group)
		{
			return preference.CanContain(group);
		}

		public override string Name
		{
			get
			{
				// For a document-backed context the name comes from a page attribute rather than
				// from the base node.
				if(Context is XmlDocumentActivity )
				{
					return ((XmlDocumentActivity) Context).GetPageAttribute(StringDecoder.DecodeString(63451));
				}
				return base.Name;
			}
		}

		/// <summary>
		/// Each group stops at its first failing field but the walk goes on through the other
		/// groups, so one message can appear per group. The duplicate-name check runs only when
		/// every field passed.
		/// </summary>
		public bool ValidateAll()
		{
			bool valid = true;
			foreach (ConfigurableNode sectionNode in children2)
			{
				foreach (ConfigurableNode groupNode in ((FormSection) sectionNode).Children)
				{
					foreach (ConfigurableNode childNode in ((ControlNode) groupNode).Children)
					{
						TabNode field = (TabNode) childNode;
						if(field is IReportSource )
						{
							TextPair report = ((IReportSource) field).CreateReport();
							if(report != null )
							{
								if(!string.IsNullOrEmpty(report.Name))
								{
									nornedex.General.Forms.ConfiguredApplication.ShowMessage(report.Name);
									// Asks the failing field for its visible descendant before
									// marking the page invalid.
									bool focused = field.HasVisibleDescendant();
									valid = false;
									break;
								}
							}
						}
						// A placeholder whose condition is met blocks validation and shows the
						// message stored in one of its attributes.
						if(field is PlaceholderPreference  && field.IsConditionMet)
						{
							valid = false;
							DialogHandle dialog = nornedex.General.Forms.ConfiguredApplication.ShowMessage(field.ReadAttribute(StringDecoder.DecodeString(68316), ""));
							break;
						}
					}
				}
			}
			if(valid)
			{
				valid = CheckDuplicates(null, null);
			}
			return valid;
		}

		/// <summary>
		/// Writes values into other fields from the node's binding attribute. This happens only
		/// when the node has no condition attribute or its condition evaluates true. Each line is
		/// split on ';' into a target plus optional primary and fallback values. The target may
		/// carry a ':' column. For example, "Amount:Col;x;y" sets column Col of field Amount from
		/// x, falling back to y.
		/// </summary>
		internal void ApplyBindings(TabNode node)
		{
			if(node != null)
			{
				string bindingText = node.ReadAttribute(StringDecoder.DecodeString(165467), "");
				string condition = node.ReadAttribute(StringDecoder.DecodeString(165502), "");
				TokenResolver resolver = null;
				if(!string.IsNullOrEmpty(condition))
				{
					int siblingIndex = 0;
					int level = -1;
					// A named node supplies its own sibling position and root level to the
					// resolver; an unnamed node uses its parent group's position and level
					// instead.
					if(!string.IsNullOrEmpty(node.Name))
					{
						siblingIndex = node.CountPreviousSiblings();
						level = node.Root.Level;
					}
					else
					{
						siblingIndex = ((ControlNode) node.Parent).FindSiblingIndex();
						level = ((ControlNode) node.Parent).Configuration.Level;
					}
					FormXmlProcessor processor = Activity is XmlDocumentActivity  ? ((XmlDocumentActivity) Activity).HandlerContext : null;
					resolver = new TokenResolver(condition, processor, Activity, siblingIndex, level);
				}
				// When the condition is empty the resolver stays null, and the short-circuit keeps
				// Evaluate from being called.
				if(string.IsNullOrEmpty(condition) || resolver.Evaluate())
				{
					if(!string.IsNullOrEmpty(bindingText))
					{
						string[] entries = Misc.SplitLines( bindingText);
						if(entries != null)
						{
							char entrySeparator= ';';
							char fieldSeparator= ':';
							foreach (string entry in entries)
							{
								string[] parts = entry.Split(entrySeparator);
								if(parts != null&& parts.Length >= 1)
								{
									string target = parts[0];
									if(!string.IsNullOrEmpty(target))
									{
										string primaryValue = StringDecoder.DecodeString(2359);
										string fallbackValue = StringDecoder.DecodeString(2359);
										if(parts.Length == 2)
										{
											primaryValue = parts[1];
										}
										else
										{
											if(parts.Length == 3)
											{
												primaryValue = parts[1];
												fallbackValue = parts[2];
											}
											else
											{
												// With more than three parts, everything after the
												// first ';' becomes the primary value, semicolons
												// included, and the fallback keeps its default.
												if(parts.Length > 3)
												{
													if(entry != target + entrySeparator)
													{
														primaryValue = entry.Substring(entry.IndexOf(entrySeparator) + 1);
													}
												}
											}
										}
										string[] targetParts = target.Split(fieldSeparator);
										string fieldName = targetParts[0];
										string column = targetParts.Length > 1 ? targetParts[1] : StringDecoder.DecodeString(2359);
										// Only a target that resolves to an UploadFieldBase at
										// this node's sibling position and level is written.
										UploadFieldBase targetField = Activity.FindField(fieldName, node.CountPreviousSiblings(), node.Root.Level) as UploadFieldBase;
										if(targetField != null)
										{
											XmlDocumentActivity documentActivity = Activity as XmlDocumentActivity ;
											if(string.IsNullOrEmpty(column))
											{
												string resolved = documentActivity != null ? documentActivity.HandlerContext.ExpandTemplate(primaryValue, FormXmlProcessor.BuildPositionInfo(targetField, -1), documentActivity, null) : primaryValue;
												// The fallback is used only when the entry had at
												// least three parts and the expanded primary value
												// is empty.
												if(string.IsNullOrEmpty(resolved) && parts.Length > 2)
												{
													string fallback = documentActivity != null ? documentActivity.HandlerContext.ExpandTemplate(fallbackValue, FormXmlProcessor.BuildPositionInfo(targetField, -1), documentActivity, null) : fallbackValue;
													// An empty fallback on an IdentityTextBox goes
													// through SetText with true rather than SetValue.
													if(string.IsNullOrEmpty(fallback) && targetField is IdentityTextBox )
													{
														((IdentityTextBox) targetField).SetText(fallback, true);
													}
													else
													{
														targetField.SetValue(fallback);
													}
												}
												else
												{
													targetField.SetValue(resolved);
												}
												// Row updates run after every single-value write,
												// whichever value was written.
												Activity.UpdateRowsForNode(targetField, true);
											}
											else
											{
												OptionGroupControl optionGroup = targetField as OptionGroupControl ;
												if(optionGroup != null)
												{
													// Fills column cells row by row from row 0 and stops
													// at the first row whose value expands to empty, or
													// after 100 rows. Each row expands the primary value
													// with that row's position information.
													for (int row= 0; row < 100; row++)
													{
														System.Collections.Hashtable positionInfo = FormXmlProcessor.BuildPositionInfo(targetField, row);
														string rowValue = documentActivity != null ? documentActivity.HandlerContext.ExpandTemplate(primaryValue, positionInfo, documentActivity, null) : primaryValue;
														if(string.IsNullOrEmpty(rowValue) && parts.Length > 2)
														{
															rowValue = documentActivity != null ? documentActivity.HandlerContext.ExpandTemplate(fallbackValue, FormXmlProcessor.BuildPositionInfo(targetField, -1), documentActivity, null) : fallbackValue;
														}
														if(string.IsNullOrEmpty(rowValue))
														{
															break;
														}
														else
														{
															optionGroup.SetCellValue(row, column, rowValue);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Event handler form of the duplicate check; the result is discarded.
		/// </summary>
		public void OnLoaded(object sender, System.EventArgs args)
		{
			CheckDuplicates(sender, args);
		}

		/// <summary>
		/// Gathers the names reported by every IPageSource field, merged per page name, so fields
		/// sharing a page name are checked together. Example: lists ["a","b"] and ["b"] under one
		/// page make "b" a duplicate. The check stops at the first duplicate found and returns
		/// false.
		/// </summary>
		private bool CheckDuplicates(object sender, System.EventArgs args)
		{
			bool valid = true;
			System.Collections.Hashtable pages = null;
			foreach (ConfigurableNode sectionNode in children2)
			{
				foreach (ConfigurableNode groupNode in ((FormSection) sectionNode).Children)
				{
					foreach (ConfigurableNode childNode in ((ControlNode) groupNode).Children)
					{
						TabNode field = (TabNode) childNode;
						if(field is IPageSource )
						{
							string[] names = ((IPageSource) field).GetNames();
							if(names != null)
							{
								if(names.Length != 0)
								{
									if(pages == null)
									{
										pages = new System.Collections.Hashtable();
									}
									string pageName = ((IPageSource) field).GetName();
									System.Collections.Specialized.StringCollection pageNames = (System.Collections.Specialized.StringCollection) pages[pageName];
									if(pageNames == null)
									{
										pageNames = new System.Collections.Specialized.StringCollection();
										pageNames.AddRange(names);
										pages.Add(pageName, pageNames);
									}
									else
									{
										foreach (string name in names)
										{
											int position = pageNames.Add(name);
										}
									}
								}
							}
						}
					}
				}
			}
			if(pages != null)
			{
				// Hashtable enumeration order is not defined, so when several pages hold
				// duplicates, which one is reported is not fixed.
				foreach (System.Collections.DictionaryEntry page in pages)
				{
					System.Collections.Specialized.StringCollection pageNames = (System.Collections.Specialized.StringCollection) page.Value;
					System.Collections.Hashtable seen = new System.Collections.Hashtable();
					foreach (string name in pageNames)
					{
						// Empty names are never counted, so several blank entries are allowed.
						if(!string.IsNullOrEmpty(name))
						{
							if(seen[name] != null)
							{
								DialogHandle dialog = nornedex.General.Forms.ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(165555) + name + StringDecoder.DecodeString(105967));
								// When triggered by a ValueEditor only that editor checks the
								// name; otherwise the page-source editors are scanned and each
								// group's scan stops at its first editor reporting the name.
								ValueEditor editor = sender as ValueEditor ;
								if(editor != null)
								{
									bool found = editor.CheckValue(name);
								}
								else
								{
									foreach (ConfigurableNode sectionNode in children2)
									{
										foreach (ConfigurableNode groupNode in ((FormSection) sectionNode).Children)
										{
											foreach (ConfigurableNode childNode in ((ControlNode) groupNode).Children)
											{
												if(childNode is IPageSource  && childNode is ValueEditor )
												{
													if(((ValueEditor) childNode).CheckValue(name))
													{
														valid = false;
														break;
													}
												}
											}
										}
									}
								}
								valid = false;
								break;
							}
							else
							{
								seen.Add(name, 1);
							}
						}
					}
					if(!valid)
					{
						break;
					}
				}
			}
			return valid;
		}

		public System.Xml.XmlNode GetOrCreateSection(XmlElement root, XmlDocument document, string name)
		{
			return GetOrCreateSection(root, document, name, -1);
		}

		/// <summary>
		/// Finds a section element under root by name, narrowed by a level predicate on
		/// SchemaConstants.SettingText03 unless level is -1. If none exists, creates it, appends it
		/// to root and sets that attribute to the level.
		/// </summary>
		public System.Xml.XmlNode GetOrCreateSection(XmlElement root, XmlDocument document, string name, int level)
		{
			string path = name;
			if(level != -1)
			{
				path += string.Format(StringDecoder.DecodeString(165646), level, SchemaConstants.SettingText03);
			}
			System.Xml.XmlNode section = root.SelectSingleNode(path);
			if(section == null)
			{
				section = document.CreateElement(name);
				if(level != -1)
				{
					((XmlElement) section).SetAttribute(SchemaConstants.SettingText03, level.ToString());
				}
				System.Xml.XmlNode appended = root.AppendChild(section);
			}
			return section;
		}

		/// <summary>
		/// Returns the named child of parent. A missing child is first searched for under root and
		/// then in the whole document; a node found that way is deep-cloned, removed from its old
		/// place and the clone appended here. Only when nothing is found is a new element created.
		/// </summary>
		public System.Xml.XmlNode GetOrCreateChild(XmlElement root, XmlDocument document, System.Xml.XmlNode parent, string name)
		{
			System.Xml.XmlNode child = parent.SelectSingleNode(name);
			if(child == null)
			{
				System.Xml.XmlNode existing = root.SelectSingleNode(StringDecoder.DecodeString(165675) + name);
				if(existing == null && document != null)
				{
					existing = document.SelectSingleNode(StringDecoder.DecodeString(165680) + name);
				}
				if(existing == null)
				{
					child = document.CreateElement(name);
					parent.AppendChild(child);
				}
				else
				{
					child = existing.CloneNode(true);
					System.Xml.XmlNode removed = existing.ParentNode.RemoveChild(existing);
					System.Xml.XmlNode appended = parent.AppendChild(child);
				}
			}
			// Removes the same attribute name that BuildXml appends to hidden groups and fields,
			// so a reused node starts without it.
			child.Attributes.RemoveNamedItem(StringDecoder.DecodeString(63373), "");
			return child;
		}

		/// <summary>
		/// Removes the existing node, found under parent or elsewhere as in GetOrCreateChild, and
		/// appends the replacement at the end of parent. With keepAttributes the old node's
		/// qualifying attributes are copied onto the replacement first.
		/// </summary>
		public void ReplaceNode(XmlElement root, System.Xml.XmlNode parent, string name, XmlElement replacement, bool keepAttributes, XmlDocument document)
		{
			System.Xml.XmlNode current = parent.SelectSingleNode(name);
			if(current == null)
			{
				System.Xml.XmlNode existing = root.SelectSingleNode(StringDecoder.DecodeString(165705) + name);
				if(existing == null && document != null)
				{
					existing = document.SelectSingleNode(StringDecoder.DecodeString(165714) + name);
				}
				if(existing != null)
				{
					System.Xml.XmlNode removed = existing.ParentNode.RemoveChild(existing);
					if(keepAttributes)
					{
						CopyAttributes(existing, replacement);
					}
				}
			}
			else
			{
				System.Xml.XmlNode removed = parent.RemoveChild(current);
				if(keepAttributes)
				{
					CopyAttributes(current, replacement);
				}
			}
			parent.AppendChild(replacement);
		}

		/// <summary>
		/// Copies attributes whose names end with a fixed suffix, never overwriting one the target
		/// already has. It then recurses into child elements paired by 1-based position, up to the
		/// smaller of the two counts: 3 source children and 2 target children pair only the first
		/// two.
		/// </summary>
		private void CopyAttributes(System.Xml.XmlNode source, XmlElement target)
		{
			if(source != null)
			{
				if(target != null)
				{
					foreach (System.Xml.XmlAttribute attribute in source.Attributes)
					{
						if(attribute.Name.EndsWith(StringDecoder.DecodeString(165743)))
						{
							if(!target.HasAttribute(attribute.Name))
							{
								target.SetAttribute(attribute.Name, attribute.Value);
							}
						}
					}
					int targetCount = target.SelectNodes(StringDecoder.DecodeString(109557)).Count;
					int sourceCount = source.SelectNodes(StringDecoder.DecodeString(109557)).Count;
					for (int index= 0; index < sourceCount; index++)
					{
						if(index < targetCount)
						{
							CopyAttributes(source.SelectSingleNode(StringDecoder.DecodeString(165752) + (index + 1).ToString() + StringDecoder.DecodeString(107664)), (XmlElement) target.SelectSingleNode(StringDecoder.DecodeString(165752) + (index + 1).ToString() + StringDecoder.DecodeString(107664)));
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes each loaded, named section without a selected page into root. Root is created
		/// from this page's Name when null. Groups and fields are reused or moved through
		/// GetOrCreateChild and ReplaceNode.
		/// </summary>
		public XmlElement BuildXml(XmlDocument document, XmlElement root, bool keepAttributes)
		{
			if(root == null)
			{
				root = document.CreateElement(Name);
			}
			foreach (ConfigurableNode sectionNode in children2)
			{
				FormSection section = (FormSection) sectionNode;
				if(section.IsLoaded)
				{
					if(!string.IsNullOrEmpty(section.Name) && !section.HasSelectedPage())
					{
						System.Xml.XmlNode sectionXml = GetOrCreateSection(root, document, section.Name, section.Level);
						string lastGroupName = StringDecoder.DecodeString(2359);
						int groupIndex = 0;
						foreach (ConfigurableNode groupNode in section.Children)
						{
							ControlNode group = (ControlNode) groupNode;
							if(!string.IsNullOrEmpty(group.Name))
							{
								string groupName= group.Name;
								// Counts runs of equally named groups: names A, A, B, A give
								// indices 0, 1, 0, 0. The index of a repeat is used in the field
								// path when the group has content.
								if(groupName != lastGroupName)
								{
									groupIndex = 0;
									lastGroupName = groupName;
								}
								else
								{
									groupIndex ++;
								}
								System.Xml.XmlNode groupXml = GetOrCreateChild(root, document, sectionXml, group.Name);
								// A hidden group only gets the marker attribute and its fields are
								// not written; a group whose first child is active gets the marker
								// plus a second attribute and its fields are also skipped.
								if(!group.IsVisible)
								{
									System.Xml.XmlAttribute hiddenAttribute = document.CreateAttribute(StringDecoder.DecodeString(63373));
									hiddenAttribute.Value = StringDecoder.DecodeString(2359);
									groupXml.Attributes.Append(hiddenAttribute);
								}
								else if(group.IsFirstChildActive)
								{
									System.Xml.XmlAttribute hiddenAttribute = document.CreateAttribute(StringDecoder.DecodeString(63373));
									hiddenAttribute.Value = StringDecoder.DecodeString(2359);
									System.Xml.XmlAttribute appendedHidden = groupXml.Attributes.Append(hiddenAttribute);
									System.Xml.XmlAttribute activeAttribute = document.CreateAttribute(StringDecoder.DecodeString(108289));
									activeAttribute.Value = StringDecoder.DecodeString(2359);
									System.Xml.XmlAttribute appendedActive = groupXml.Attributes.Append(activeAttribute);
								}
								else
								{
									// Only groups written field by field lose the second
									// attribute, so a group that stops having its first child
									// active is cleared here.
									System.Xml.XmlNode removedActive = groupXml.Attributes.RemoveNamedItem(StringDecoder.DecodeString(108289), "");
									int fieldIndex = 0;
									string lastFieldName = StringDecoder.DecodeString(2359);
									foreach (ConfigurableNode childNode in group.Children)
									{
										TabNode child = (TabNode) childNode;
										string fieldName = child.Name;
										if(!string.IsNullOrEmpty(fieldName))
										{
											if(fieldName != lastFieldName)
											{
												fieldIndex = 0;
												lastFieldName = fieldName;
											}
											else
											{
												fieldIndex ++;
											}
											// Only enabled UploadFieldBase fields other than
											// TextPreference2 are written.
											if(child is UploadFieldBase && !(child is TextPreference2 ))
											{
												UploadFieldBase field = (UploadFieldBase) child;
												if(field.Enabled)
												{
													string path = fieldName;
													XmlElement fieldXml= field.BuildXml(document);
													if(!child.IsVisible)
													{
														System.Xml.XmlAttribute hiddenAttribute = document.CreateAttribute(StringDecoder.DecodeString(63373));
														hiddenAttribute.Value = StringDecoder.DecodeString(2359);
														fieldXml.Attributes.Append(hiddenAttribute);
													}
													if(field is WebNugget )
													{
														System.Xml.XmlAttribute contentAttribute = document.CreateAttribute(StringDecoder.DecodeString(165757));
														contentAttribute.Value = ((WebNugget) field).GetContent();
														fieldXml.Attributes.Append(contentAttribute);
													}
													// Group content takes precedence: the path and index
													// attribute use the group run index. Only otherwise,
													// when the field has content, is the field run index
													// used.
													if(group.HasContent)
													{
														path = path + StringDecoder.DecodeString(165772) + groupIndex.ToString() + StringDecoder.DecodeString(2861);
														fieldXml.SetAttribute(StringDecoder.DecodeString(109598), groupIndex.ToString());
													}
													else
													{
														if(field.HasContent)
														{
															path = path + StringDecoder.DecodeString(165772) + fieldIndex.ToString() + StringDecoder.DecodeString(2861);
															fieldXml.SetAttribute(StringDecoder.DecodeString(109598), fieldIndex.ToString());
														}
													}
													ReplaceNode(root, groupXml, path, fieldXml, keepAttributes, document);
												}
											}
										}
									}
								}
							}
						}
						// Extra XML children of the section are copied from the processor's
						// document; this path requires Activity to be an XmlDocumentActivity.
						XmlNodeList xmlChildren = section.XmlChildren;
						if(xmlChildren.Count > 0)
						{
							FormXmlProcessor processor = ((XmlDocumentActivity) Activity).HandlerContext;
							XmlDocument sourceDocument = processor.Document;
							if(sourceDocument != null)
							{
								foreach (XmlElement childXml in xmlChildren)
								{
									string childName = childXml.GetAttribute(StringDecoder.DecodeString(63451));
									if(!string.IsNullOrEmpty(childName))
									{
										System.Xml.XmlNode childTarget = GetOrCreateChild(root, document, sectionXml, childName);
										foreach (XmlElement item in childXml.SelectNodes(StringDecoder.DecodeString(109557)))
										{
											if(item.Name == StringDecoder.DecodeString(440))
											{
												string reference= item.GetAttribute(StringDecoder.DecodeString(105747));
												string itemName= item.GetAttribute(StringDecoder.DecodeString(63451));
												XmlElement itemXml= document.CreateElement(itemName);
												// When the separator is absent, IndexOf gives -1 and
												// Substring(0) keeps the whole reference as the
												// source path.
												int separatorIndex= reference.IndexOf(StringDecoder.DecodeString(91903));
												string sourcePath= reference.Substring(separatorIndex + 1);
												System.Xml.XmlNode sourceNode= sourceDocument.SelectSingleNode(StringDecoder.DecodeString(164082) + sourcePath);
												// A source node with matching child nodes has its
												// inner XML copied; otherwise the item gets a single
												// attribute resolved through PageCache.
												if(sourceNode != null && sourceNode.SelectNodes(StringDecoder.DecodeString(63472)).Count > 0)
												{
													string innerXml= sourceNode.InnerXml;
													itemXml.InnerXml = innerXml;
												}
												else
												{
													itemXml.SetAttribute(StringDecoder.DecodeString(3100), PageCache.ResolveText(reference, sourceDocument, processor.ContextId2));
												}
												ReplaceNode(root, childTarget, itemName, itemXml, false, document);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return root;
		}

		/// <summary>
		/// Adds each non-empty value once; null input is ignored.
		/// </summary>
		internal void AddFilterValues(Collection<string> values)
		{
			if(values != null)
			{
				foreach (string value in values)
				{
					if(!string.IsNullOrEmpty(value))
					{
						if(filterValues == null)
						{
							filterValues = new Collection<string>();
						}
						if(filterValues.IndexOf(value) == -1)
						{
							filterValues.Add(value);
						}
					}
				}
			}
		}

		/// <summary>
		/// Passes the field and index on to NotifyChanged only when the field's name was registered
		/// through AddFilterValues.
		/// </summary>
		internal void ForwardSourceChange(UploadFieldBase field, int index)
		{
			if(filterValues != null)
			{
				if(filterValues.IndexOf(field.Name) != -1)
				{
					NotifyChanged(field, index);
				}
			}
		}

		internal void ForwardTargetChange(UploadFieldBase field, int index)
		{
			if(filterValues != null)
			{
				if(filterValues.IndexOf(field.Name) != -1)
				{
					NotifyChanged(field, index);
				}
			}
		}

		internal void RegisterGroup(ControlNode group)
		{
			if(groups == null)
			{
				groups = new Collection<ControlNode>();
				groups.Add(group);
			}
			else
			{
				if(groups.IndexOf(group) == -1)
				{
					groups.Add(group);
				}
			}
		}

		/// <summary>
		/// Returns null unless the node's parent is a registered group. It recomputes that group's
		/// layout, then returns every TextPreference on the page that CanContain accepts for the
		/// group.
		/// </summary>
		internal Collection<TextPreference> FindMatchingItems(TabNode node)
		{
			if(node != null)
			{
				if(groups != null)
				{
					if(groups.IndexOf((ControlNode) node.Parent) != -1)
					{
						ControlNode group = (ControlNode) node.Parent;
						group.ComputeLayout();
						Collection<TextPreference> matches = new Collection<TextPreference>();
						foreach (ConfigurableNode sectionNode in Children)
						{
							foreach (ConfigurableNode groupNode in ((FormSection) sectionNode).Children)
							{
								foreach (ConfigurableNode childNode in ((ControlNode) groupNode).Children)
								{
									TextPreference preference = childNode as TextPreference ;
									if(preference != null)
									{
										if(CanContain(preference, group))
										{
											matches.Add(preference);
										}
									}
								}
							}
						}
						return matches;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Moves the overall total to the end so it is written after the others. For each total it
		/// sums, over the groups it can contain, either Position or the Marker and Anchor of groups
		/// whose Limit and Anchor are not -1. Example: anchors 10 and 5 with markers 7 and 5 give
		/// score 12 of maximum 15, and a checked total shows 80.
		/// </summary>
		internal void ComputeTotals(Collection<TextPreference> totals)
		{
			if(totals != null)
			{
				int overallIndex = -1;
				for (int index= 0; index < totals.Count; index++)
				{
					if(totals[index].Name == StringDecoder.DecodeString(165791))
					{
						overallIndex = index;
						break;
					}
				}
				if(overallIndex != -1)
				{
					TextPreference overall = totals[overallIndex];
					totals.RemoveAt(overallIndex);
					totals.Add(overall);
				}
				foreach (TextPreference total in totals)
				{
					int score = 0;
					int maximum = 0;
					foreach (ConfigurableNode sectionNode in Children)
					{
						foreach (ConfigurableNode groupNode in ((FormSection) sectionNode).Children)
						{
							ControlNode group = (ControlNode) groupNode;
							if(CanContain(total, group))
							{
								// One total name sums group Position only, leaving maximum at 0.
								if(total.Name == StringDecoder.DecodeString(165822))
								{
									score += group.Position;
								}
								else
								{
									if(group.Limit != -1 && group.Anchor != -1)
									{
										maximum += group.Anchor;
										score += group.Marker;
									}
								}
							}
						}
					}
					string text= StringDecoder.DecodeString(2359);
					if(total.IsChecked)
					{
						if(total.Name == StringDecoder.DecodeString(165791))
						{
							// The overall total subtracts a deduction read from the activity,
							// after stripping two substrings; text that does not parse gives 0.
							string deductionText= Activity.ReadString(StringDecoder.DecodeString(165822));
							decimal deduction= 0;
							if(!string.IsNullOrEmpty(deductionText))
							{
								string cleaned= deductionText.Replace(StringDecoder.DecodeString(96932), StringDecoder.DecodeString(2359)).Replace(StringDecoder.DecodeString(3964), StringDecoder.DecodeString(2359));
								if(!string.IsNullOrEmpty(cleaned))
								{
									deduction = ViewHelpers.ParseDecimalOrDefault(cleaned, 0);
								}
							}
							decimal percentage= score * new decimal(100) / maximum - deduction;
							text = percentage.ToString(StringDecoder.DecodeString(94708)) + StringDecoder.DecodeString(96932);
						}
						else
						{
							if(maximum != 0)
							{
								decimal percentage= score * new decimal(100) / maximum;
								text = percentage.ToString(StringDecoder.DecodeString(94708)) + StringDecoder.DecodeString(96932);
							}
							else
							{
								// With no maximum, a checked total shows a fixed text for score 0
								// and otherwise the raw score followed by the same suffix used for
								// percentages.
								if(score == 0)
								{
									text = StringDecoder.DecodeString(165861);
								}
								else
								{
									text = score.ToString() + StringDecoder.DecodeString(96932);
								}
							}
						}
					}
					else
					{
						// An unchecked total shows the score and maximum through a format string.
						text = string.Format(StringDecoder.DecodeString(3893), score, maximum);
					}
					total.SetText(text);
				}
			}
		}

		/// <summary>
		/// Runs both refresh passes over the whole form, first then second, before re-arranging
		/// sections that depend on the given section. Before them, the fields built since the
		/// last call that took no value are validated and the totals recomputed (RebuildLinks).
		/// </summary>
		internal void RefreshAll(FormSection section)
		{
			// Runs before the refresh passes, so pending cleanup items are validated and totals
			// recomputed before any choice callback fires.
			RebuildLinks();
			// Both passes run with a null node, so every sourced choice fires in the first loop of
			// RefreshVisibility with no field filtering.
			Activity.Root.RefreshVisibility(null, true);
			Activity.Root.RefreshVisibility(null, false);
			Activity.Root.NotifyTargetChanged(section);
		}
	}
}
