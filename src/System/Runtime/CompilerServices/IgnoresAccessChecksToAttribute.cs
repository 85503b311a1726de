/*
 * Declares an assembly-level attribute, allowed several times, whose constructor takes an assembly
 * name but stores nothing.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

#nullable disable
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal sealed class IgnoresAccessChecksToAttribute : Attribute
    {
        public IgnoresAccessChecksToAttribute(string assemblyName)
        {
        }
    }
}
