/*
 * Response shape for incentive data: the common JsonBase fields plus a list of IncentiveDto
 * entries.
 */
using System;
using System.Collections.Generic;

namespace JALNEDOR
{
	//企画情報を取得する
	[Serializable]
	public class IncentiveJson : Json.JsonBase
	{
		public List<IncentiveDto> incentiveList = default(List<IncentiveDto>);
	}
}
