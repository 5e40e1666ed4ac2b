/*
 * Names a member to set, ignoring case; its fallback returns errorSuggestion unchanged.
 */
using System.Dynamic;

namespace DaldeDor.UI.Descriptors.Dynamic;

public class DynamicSetMemberBinder(string propertyPath) : SetMemberBinder(propertyPath, true)
{
    public override DynamicMetaObject FallbackSetMember(DynamicMetaObject target, DynamicMetaObject value, DynamicMetaObject errorSuggestion)
    {
        return errorSuggestion; 
    }
}
