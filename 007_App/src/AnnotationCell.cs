/*
 * Passes its index, enabled flag and nugget unchanged to the base collection.
 */
namespace App {
	public class AnnotationCell : ViewItemCollection {

		public AnnotationCell(int index, bool enabled, ChoiceNugget nugget) : base(index, enabled, nugget) {

		}
	}
}
