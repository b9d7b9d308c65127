/*
 * Strongly typed collection of layer definitions, with no added behaviour.
 */
using System.Collections.ObjectModel;

namespace App {
    public class ElementList : Collection<LayerDefinition> {
    }
}
