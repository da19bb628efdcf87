/*
 * A three-way role value whose members take the default values 0, 1 and 2.
 */
namespace Elderen.Agent.ApplicationControl
{
    public enum PrimarySecondaryOrParent
    {
        Primary,
        Secondary,
        Parent
    }
}
