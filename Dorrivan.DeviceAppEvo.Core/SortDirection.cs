/*
 * Two sort orders; Ascending is first and so the default value.
 */
namespace Dorrivan.DeviceAppEvo.Core
{
	public enum SortDirection
	{
		Ascending,
		Descending
	}
}
