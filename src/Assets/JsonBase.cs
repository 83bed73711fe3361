/*
 * Common response fields inherited by GeneralJson and IncentiveJson: version, eof, error text,
 * server time and maintenance flag.
 */
using System;

namespace JALNEDOR.Json
{
	[Serializable]
	public class JsonBase
	{
		public string version = string.Empty;

		public bool eof = default(bool);

		public string error = default(string);

		public string serverDateTime = default(string);

		public bool maintenance = default(bool);
	}
}
