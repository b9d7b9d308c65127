/*
 * Strongly typed collection of annotation groups, with no added behaviour.
 */
using System.Collections.ObjectModel;

namespace App {
    public class AnnotationGroupCollection : Collection<AnnotationGroup> {
    }
}
