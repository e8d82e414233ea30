/*
 * Plain data for a difference template. It holds a title, a creation time, radio information and a
 * list of entries. Each entry locates one parameter value by file, block, byte offset and
 * bit-field start and length, and carries a link type.
 */
using System.Collections.Generic;

namespace WELRITO.NRMInterface
{
	public class DifferentTemplate
	{
		public List<DifferentParameter> detail { get; set; }
		public string title { get; set; }
		public RadioInformation radio_info { get; set; }
		public long createtime { get; set; }

		/// <summary>
		/// Creates radio_info and detail up front so that a freshly constructed instance has both
		/// non-null and ready to fill.
		/// </summary>
		public DifferentTemplate()
		{
			radio_info = new RadioInformation();
			detail = new List<DifferentParameter>();
		}

	}

	public class DifferentParameter
	{
		public int id { get; set; }
		public int length { get; set; }
		public string type { get; set; }
		public string value { get; set; }
		public int file_id { get; set; }
		public string file_name { get; set; }
		public int block_id { get; set; }
		public int block_type { get; set; }
		public int offset { get; set; }
		public int bit_field_len { get; set; }
		public int bit_start_pos { get; set; }
		public WELRITO.Data.DialService.DialRuleType link_type { get; set; }
	}
}
