/*
 * Defines the activity kinds and the values used by Agenda.Overlapping.
 */
namespace Chronos
{
    #region types
    public enum TaskType { Work, Sick, Holiday, Unknown }

    public enum Overlapping
    {
        None, Left, Center, Right, HalfLeft, HalfRight
    }
    #endregion
}
