/*
 * Declares a module-level, non-inherited attribute allowed once per module, whose constructor
 * copies its integer argument into the read-only Version field.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

#nullable enable
namespace System.Runtime.CompilerServices
{
  [ExcludeFromCodeCoverage]
  [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
  internal sealed class RefSafetyRulesAttribute : Attribute
  {
    public readonly int Version;

    public RefSafetyRulesAttribute(int version) => this.Version = version;
  }
}
