/*
 * Enumerations naming interface kinds, protection levels and condition-check outcomes.
 */
namespace AutoMate.ASMC.Managers
{
    public enum UIType
    {   
        /// <summary>
        /// Starts at 1, so a default UIType of 0 has no name.
        /// </summary>
        Desktop  = 1
    }
    public enum ProtectionType
    {
        Unkown,
        Run,
        Modify,
        View
    }
    public enum ConditionCheck
    {
        Unkown,
        Passed,
        Failed,
        Aborted,
    }
}
