namespace Microsoft.CodeAnalysis;

/// <summary>
/// Indicates that this attribute was copied from the original source to the target source because it was required.
/// </summary>
internal sealed class EmbeddedAttribute : Attribute
{
}
