/*
 * Get binder for one member path, created as case-insensitive, whose fallback returns whatever
 * error suggestion the dynamic runtime passes in.
 */
using System.Dynamic;

namespace DaldeDor.UI.Descriptors.Dynamic
{
    public class DynamicGetMemberBinder : GetMemberBinder
    {
        public DynamicGetMemberBinder(string propertyPath) : base(propertyPath, true)
        { }

        public override DynamicMetaObject FallbackGetMember(DynamicMetaObject target, DynamicMetaObject? errorSuggestion)
        {
            return errorSuggestion!;
        }
    }
}
