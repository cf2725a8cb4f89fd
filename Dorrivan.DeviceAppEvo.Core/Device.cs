/*
 * Models one device's identity and its latest reported status as mutable properties. Identity
 * fields (designation, address, serial number, type shorthand, ordinal, time added) can be copied
 * from another instance apart from the live program, event and measurement fields.
 * GetRemainingTime turns the status into a minutes string.
 */
using System;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.Core
{
	public class Device
	{
		public string Designation { get; set; }
		public string IpAddress { get; set; }
		public string SerialNumber { get; set; }
		public DateTime Timestamp { get; set; }
		public DateTime TimestampAdded { get; set; }
		public int ProgramResultCode { get; set; }
		public int ManufacturingYear { get; set; }
		public int MaintenanceCounter { get; set; }
		public DateTime MaintenanceDate { get; set; }
		public string DeviceFamily { get; set; }
		public string TypeShorthand { get; set; }
		public int ManufacturingNumber { get; set; }
		public int ProgramNumber { get; set; }
		public string ProgramName { get; set; }
		public int ProgramStepNumber { get; set; }
		public string ProgramStepName { get; set; }
		public TimeSpan? ProgramProgress { get; set; }
		public string ProgramResult { get; set; }
		public int? EventNumber { get; set; }
		public string EventText { get; set; }
		public string EventBodyText { get; set; }
		public TimeSpan? ProgramDuration { get; set; }
		public int BatchesTotal { get; set; }
		public int BatchesSuccessful { get; set; }
		public int BatchesDay { get; set; }
		public float PressureInBar { get; set; }
		public float TemperatureInDegreeCelsius { get; set; }
		public string ProgramRemaining { get; set; }
		public DateTime ChangedToDeviceStateAt { get; set; }
		public DeviceState State { get; set; }
		public string ProtocolVersion { get; set; }
		/// <summary>
		/// int.MaxValue is the largest int, so in ascending order by Ordinal a device left at this
		/// value comes after any device given a smaller one.
		/// </summary>
		public int Ordinal { get; set; } = int.MaxValue;

		public static bool IsAutoclave(Device device)
		{
			// The null-conditional makes a null device yield false rather than throw.
			return device?.DeviceFamily == "Premium";
		}

		public Device Copy()
		{
			return this.CopyTo<Device>();
		}

		/// <summary>
		/// Copies only the six identity and ordering fields and leaves state, program, event and
		/// measurement values as they were; a null argument throws.
		/// </summary>
		public void CopyPersistentPropertiesFrom(Device device)
		{
			Designation = device.Designation;
			IpAddress = device.IpAddress;
			SerialNumber = device.SerialNumber;
			TypeShorthand = device.TypeShorthand;
			Ordinal = device.Ordinal;
			TimestampAdded = device.TimestampAdded;
		}

		/// <summary>
		/// Uses the reported ProgramRemaining text if it is not blank, otherwise computes duration
		/// minus progress; for example 30 and 12 minutes give "18", and 90 seconds left gives
		/// "1.5".
		/// </summary>
		public string GetRemainingTime()
		{
			if (true == IsProgramRemainingTimeAvailable())
			{
				return ProgramRemaining;
			}
			else if ((ProgramDuration != null) && (ProgramProgress != null))
			{
				TimeSpan? timeSpan = ProgramDuration - ProgramProgress;
				if (true == IsValidTimeSpan(timeSpan))
				{
					return timeSpan.Value.TotalMinutes.ToString();
				}
			}

			// Also reached when a time is missing or when progress has reached or passed the
			// duration.
			return "0";
		}

		private bool IsProgramRemainingTimeAvailable()
		{
			return string.IsNullOrWhiteSpace(ProgramRemaining) ? false : true;
		}

		private bool IsValidTimeSpan(TimeSpan? timeSpan)
		{
			// Only a strictly positive span counts, so zero and negative results fall through to
			// "0".
			return (null == timeSpan) ? false : (timeSpan.Value.TotalSeconds > 0) ? true : false;
		}
	}
}
