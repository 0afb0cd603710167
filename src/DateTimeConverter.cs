/*
 * JsonFx converter that writes a DateTime as an object holding a Time string and a Kind name, and
 * rebuilds the value from them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JsonFx.Json;

/// <summary>
/// Writes a DateTime as its time to the second and its Kind, and reads it back the same.
/// </summary>
public class DateTimeConverter : JsonConverter
{
	/// <summary>
	/// Drops fractions of a second, so a value read back can be up to a second earlier.
	/// </summary>
	private const string _format = "yyyy-MM-dd HH:mm:ss";

	public override bool SupportsType(Type t)
	{
		return t == typeof(DateTime);
	}

	public override Dictionary<string, object> WriteJson(Type type, object value)
	{
		DateTime dateTime = (DateTime)value;

		Dictionary<string, object> json = new Dictionary<string, object>();
		json["Time"] = dateTime.ToString(_format, CultureInfo.InvariantCulture);
		json["Kind"] = dateTime.Kind.ToString();

		return json;
	}

	public override object ReadJson(Type type, Dictionary<string, object> value)
	{
		object time;
		object kind;

		if (!value.TryGetValue("Time", out time) || time == null)
		{
			// A missing or null Time gives default(DateTime) instead of an error.
			return new DateTime();
		}

		DateTime dateTime = DateTime.ParseExact(Convert.ToString(time, CultureInfo.InvariantCulture), _format, CultureInfo.InvariantCulture);

		DateTimeKind dateTimeKind = DateTimeKind.Unspecified;

		if (value.TryGetValue("Kind", out kind) && kind != null)
		{
			// An unknown or absent Kind stays Unspecified, since a failed TryParse sets zero.
			Enum.TryParse<DateTimeKind>(Convert.ToString(kind, CultureInfo.InvariantCulture), out dateTimeKind);
		}

		return DateTime.SpecifyKind(dateTime, dateTimeKind);
	}
}
