/*
 * Lists the states a rule can report: unknown (-1), absent (0), existing (1) and hidden (3); no
 * member has the value 2.
 */
namespace KillerNetworkServiceLib
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("B36B41DC-63BC-45CC-B8E2-0BF1257DB99B", "KillerNetworkServiceLib.RuleState")]
    public enum RuleState
    {
        RULESTATE_UNKNOWN = -1,
        RULESTATE_DOESNOTEXISTS = 0,
        RULESTATE_EXISTS = 1,
        RULESTATE_HIDDEN = 3
    }
}
