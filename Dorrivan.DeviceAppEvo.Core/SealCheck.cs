/*
 * Describes one recorded seal check with its image bytes and text fields. Both display strings are
 * computed from their dates on each read, with day first and a 24-hour clock.
 */
using System;

namespace Dorrivan.DeviceAppEvo.Core
{
	public class SealCheck
	{
		public int Id { get; set; }
		public DateTime DateCreated { get; set; }
		public string DateCreatedDisplay => ToDisplayDate(DateCreated);
		public DateTime DateRecorded { get; set; }
		public string DateRecordedDisplay => $"{ToDisplayDate(DateRecorded)} {ToDisplayTime(DateRecorded)}";
		public byte[] ImageSource { get; set; }
		public string ImageFileName { get; set; }
		public string DeviceDesignation { get; set; }
		public string Location { get; set; }
		public string Approval { get; set; }
		public string Remarks { get; set; }

		private string ToDisplayDate(DateTime dateTime)
		{
			return $"{dateTime:dd.MM.yyyy}";
		}

		private string ToDisplayTime(DateTime dateTime)
		{
			return $"{dateTime:HH:mm:ss}";
		}
	}
}
