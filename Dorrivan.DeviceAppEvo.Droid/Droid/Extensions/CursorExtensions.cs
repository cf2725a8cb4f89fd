/*
 * Reads a cursor's value by column name, resolving the name to its index first.
 */
using Android.Database;

namespace Dorrivan.DeviceAppEvo.Droid.Extensions
{
	public static class CursorExtensions
	{
		public static string GetString(this ICursor cursor, string column)
		{
			return cursor.GetString(cursor.GetColumnIndex(column));
		}
	}
}
