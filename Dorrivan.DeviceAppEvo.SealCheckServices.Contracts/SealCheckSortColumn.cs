/*
 * Six sortable columns; DateCreated, being zero, is the default in FilterSettings.
 */
namespace Dorrivan.DeviceAppEvo.SealCheckServices.Contracts
{
    public enum SealCheckSortColumn
    {
        DateCreated,
        DateRecorded,
        DeviceDesignation,
        Location,
        Approval,
        Remarks,
    }
}
