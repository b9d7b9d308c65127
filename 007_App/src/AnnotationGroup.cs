/*
 * Pairs an integer group id with its annotation definitions. Both are plain settable properties,
 * and Definitions stays null until a collection is assigned.
 */
namespace App {
    public class AnnotationGroup {
        private int groupId;
        private AnnotationDefinitionCollection definitions;

        public int GroupId {
            get {
                return this.groupId;
            }
            set {
                this.groupId = value;
            }
        }

        public AnnotationDefinitionCollection Definitions {
            get {
                return this.definitions;
            }
            set {
                this.definitions = value;
            }
        }
    }
}
