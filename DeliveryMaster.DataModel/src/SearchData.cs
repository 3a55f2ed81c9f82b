/*
 * Carries a search string, an Internal flag and range text.
 */
using System;

namespace DeliveryMaster.DataModel
{
	public class SearchData
	{
		public string SearchString { get; set; }

		public bool Internal { get; set; }

		public string Range { get; set; }
	}
}
