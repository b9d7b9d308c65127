/*
 * Strongly typed collection of annotation definitions, with no added behaviour.
 */
using System.Collections.ObjectModel;

namespace App {
    public class AnnotationDefinitionCollection : Collection<AnnotationDefinition> {
    }
}
