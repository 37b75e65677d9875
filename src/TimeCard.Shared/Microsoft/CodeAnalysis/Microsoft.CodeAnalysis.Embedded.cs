namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// This type is intended to be embedded in multiple assemblies to allow the use of certain language features.
    /// 
    /// When the type is missing, using the language features causes the compiler to emit the following errors:
    /// 
    /// CS0518: Predefined type 'Microsoft.CodeAnalysis.EmbeddedAttribute' is not defined or imported
    /// CS0656: Missing compiler required member 'Microsoft.CodeAnalysis.EmbeddedAttribute..ctor'
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
