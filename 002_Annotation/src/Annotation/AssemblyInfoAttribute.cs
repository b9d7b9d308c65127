/*
 * Defines an attribute taking one string that its constructor discards.
 */
namespace Annotation
{
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) : base() { }
    }
}
