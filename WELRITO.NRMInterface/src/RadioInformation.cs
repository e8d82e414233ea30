/*
 * Radio identity record made of model_number, sn and rcdb_version.
 */
using System;

namespace WELRITO.NRMInterface
{
	public class RadioInformation
	{
		public string model_number { get; set; }
		public string sn { get; set; }
		public string rcdb_version { get; set; }

		/// <summary>
		/// Returns false for null info or if any of the three fields is null, empty or whitespace,
		/// for example sn set to "  ".
		/// </summary>
		public static bool Validate(RadioInformation info)
		{
			return info != null &&
				!String.IsNullOrWhiteSpace(info.model_number) &&
				!String.IsNullOrWhiteSpace(info.sn) &&
				!String.IsNullOrWhiteSpace(info.rcdb_version);
		}
	}
}
