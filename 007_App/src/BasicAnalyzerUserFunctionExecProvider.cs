/*
 * Pairs selector delegates with an option source and an upload field, and keeps them in
 * collections that find entries by the object each delegate is bound to. ListChoice and
 * SourcedChoice behave identically: values come from the source, the label from the field's name,
 * and the order from the field's count of previous siblings. DelegateSlot holds only a factory
 * delegate. Each collection's IndexOfCallback returns the first matching index or -1.
 */
using System.Collections.ObjectModel;

namespace App
{
    public class ListChoice
    {
        private ScoreSelector callback;
        private PercentageCalculatorBase source;
        private UploadFieldBase field;

        public ListChoice(ScoreSelector selector, PercentageCalculatorBase valueSource, UploadFieldBase uploadField) {
	 callback = selector;
	 source = valueSource;
	 field = uploadField;
 }

        public ScoreSelector Callback {
	 get {
		 return callback;
	 }

	 set {
		 callback = value;
	 }
 }

        /// <summary>
        /// The options are fetched from the source on every call, so later changes in the source
        /// show up here.
        /// </summary>
        public Collection<string> GetValues() {
	 return source.GetOptions();
 }

        public string GetLabel() {
	 return field.Name;
 }

        /// <summary>
        /// A field with no previous siblings gets order 0, the next one 1, and so on.
        /// </summary>
        public int GetOrder() {
	 return field.CountPreviousSiblings();
 }
}

    public class ListChoiceCollection : Collection<ListChoice>
{
    public ListChoiceCollection() {
 }

        /// <summary>
        /// Compares Callback.Target with == on object, which is reference identity of the bound
        /// instance and not the method. Two delegates to different methods of one object therefore
        /// match, and delegates to static methods (Target null) all match each other.
        /// </summary>
        public int IndexOfCallback(ListChoice choice) {
	 for (int i = 0; i < Items.Count; i++) {
		 if (Items[i].Callback.Target == choice.Callback.Target) {
			 return i;
		 }
	 }
	 return -1;
 }

        /// <summary>
        /// Same search keyed on a bare selector; passing null throws when .Target is read.
        /// </summary>
        public int IndexOfCallback(ScoreSelector selector) {
	 for (int i = 0; i < Items.Count; i++) {
		 if (Items[i].Callback.Target == selector.Target) {
			 return i;
		 }
	 }
	 return -1;
 }
}

    public class DelegateSlot
    {
        private ValueFactory callback;
        public DelegateSlot(ValueFactory factory) {
	 callback = factory;
 }

        public ValueFactory Callback {
	 get {
		 return callback;
	 }

	 set {
		 callback = value;
	 }
 }
}

    public class DelegateSlotCollection : Collection<DelegateSlot>
{
    public DelegateSlotCollection() {
 }

        /// <summary>
        /// Same Target-identity search for factory slots, so any slot bound to the same instance
        /// counts as a match.
        /// </summary>
        public int IndexOfCallback(DelegateSlot slot) {
	 for (int i = 0; i < Items.Count; i++) {
		 if (Items[i].Callback.Target == slot.Callback.Target) {
			 return i;
		 }
	 }
	 return -1;
 }
}

    /// <summary>
    /// Like ListChoice, for the choices PageLayout.AddSourcedChoice adds.
    /// </summary>
    public class SourcedChoice
    {
        private ScoreSelector callback;
        private PercentageCalculatorBase source;
        private UploadFieldBase field;

        public SourcedChoice(ScoreSelector selector, PercentageCalculatorBase valueSource, UploadFieldBase uploadField) {
	 callback = selector;
	 source = valueSource;
	 field = uploadField;
 }

        public ScoreSelector Callback {
	 get {
		 return callback;
	 }

	 set {
		 callback = value;
	 }
 }

        public Collection<string> GetValues() {
	 return source.GetOptions();
 }

        public string GetLabel() {
	 return field.Name;
 }

        public int GetOrder() {
	 return field.CountPreviousSiblings();
 }
}

    public class SourcedChoiceCollection : Collection<SourcedChoice>
{
    public SourcedChoiceCollection() {
 }

        /// <summary>
        /// Same Target-identity rules as ListChoiceCollection, first match wins.
        /// </summary>
        public int IndexOfCallback(SourcedChoice choice) {
	 for (int i = 0; i < Items.Count; i++) {
		 if (Items[i].Callback.Target == choice.Callback.Target) {
			 return i;
		 }
	 }
	 return -1;
 }

        public int IndexOfCallback(ScoreSelector selector) {
	 for (int i = 0; i < Items.Count; i++) {
		 if (Items[i].Callback.Target == selector.Target) {
			 return i;
		 }
	 }
	 return -1;
 }
}
}
