/*
 * Substatus levels with explicit values; NotSet is 0, so an unassigned ProductSubstatus holds it.
 */
namespace Calvotor.Wsc;

public enum ProductSubstatus
{
    NotSet = 0,

    NoAction = 1,

    ActionRecommended = 2,

    ActionNeeded = 3,

    Snoozed = 4,

    Expired = 5
}
