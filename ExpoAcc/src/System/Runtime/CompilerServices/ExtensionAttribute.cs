/*
 * Declares the marker attribute C# places on extension methods, their classes and assemblies.
 */
namespace System.Runtime.CompilerServices {
    using System;

    [AttributeUsageAttribute(((AttributeTargets.Assembly | AttributeTargets.Class) 
                | AttributeTargets.Method))]
    public sealed class ExtensionAttribute : Attribute {
    }
}
