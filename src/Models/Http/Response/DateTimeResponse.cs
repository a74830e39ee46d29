/*
 * Time-service reply with local and UTC DateTime values, unix time, offsets, daylight-saving data,
 * the timezone name, the client IP, and the day of week, day of year and week number. The two dst
 * bounds are typed object, so they accept any value, including null.
 */
using System;

namespace ZalteDor.Models.Http.Response
{
    public class DateTimeResponse
	{
		public string abbreviation { get; set; }

		public string client_ip { get; set; }

		public DateTime datetime { get; set; }

		public int day_of_week { get; set; }

		public int day_of_year { get; set; }

		public bool dst { get; set; }

		public object dst_from { get; set; }

		public int dst_offset { get; set; }

		public object dst_until { get; set; }

		public int raw_offset { get; set; }

		public string timezone { get; set; }

		public int unixtime { get; set; }

		public DateTime utc_datetime { get; set; }

		public string utc_offset { get; set; }

		public int week_number { get; set; }

		public DateTimeResponse()
		{
		}
	}
}
