// Stand-in for the Windows network service's COM type library.
namespace KillerNetworkServiceLib
{
    /// <summary>
    /// RuleState.cs was taken from an assembly that embedded the type library's types and marks
    /// RuleState with [TypeIdentifier]. This assembly is the type library itself, so within this
    /// namespace the name resolves to this plain attribute and RuleState stays an ordinary,
    /// referenceable type.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Enum)]
    internal sealed class TypeIdentifierAttribute : System.Attribute
    {
        public TypeIdentifierAttribute(string strScope, string strIdentifier) { }
    }
}
