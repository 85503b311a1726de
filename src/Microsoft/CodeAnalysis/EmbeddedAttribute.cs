/*
 * Declares an empty, sealed marker attribute, excluded from code coverage, that can be placed on
 * assemblies, modules, types and most kinds of member.
 */
using System;
using System.Diagnostics.CodeAnalysis;

#nullable enable
namespace Microsoft.CodeAnalysis
{
  [ExcludeFromCodeCoverage]
  [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
  internal sealed class EmbeddedAttribute : Attribute
  {
  }
}
