/*
 * Assembly-level marker attribute, usable repeatedly, that ignores its string argument.
 */
using System;
using System.Reflection;

namespace Storage
{
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  internal class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute(string str)
    {
    }
  }
}
