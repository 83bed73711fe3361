/*
 * Sample incentive consumer. On Start it registers Success and Failure with
 * Incentive.SetDefaultIncentive and keeps Incentive.DefaultIncentive. When the data arrives,
 * Success logs any missing or empty result, then judges spot 1. It logs the chosen entry's id with
 * the verdict, followed by ToStringAll output.
 */
using UnityEngine;

public class IncentiveSample : JALNEDOR.IncentiveController
{
	private JALNEDOR.Incentive _incentive = default(JALNEDOR.Incentive);

	private void Start()
	{
		//インセンティブジャッジのしかた①
		JALNEDOR.Incentive.SetDefaultIncentive(this.Success, this.Failure);
		this._incentive = JALNEDOR.Incentive.DefaultIncentive;
	}

	private void Success(JALNEDOR.IncentiveJson incentiveJson)
	{
		if(incentiveJson == null)
		{
			Debug.Log("incentiveJson == null");
		}
		else if(incentiveJson.incentiveList == null)
		{
			Debug.Log("incentiveJson.incentiveList == null");
		}
		else if(incentiveJson.incentiveList.Count == 0)
		{
			Debug.Log("incentiveJson.incentiveList.Count == null");
		}

		//spotを引数に渡す
		JALNEDOR.IncentiveDto incentiveDto = null;

		// The checks above only log, so Judge still runs when the list is null or empty. The entry
		// it selects comes back through the out parameter.
		string result = this._incentive.Judge(1, out incentiveDto).ToString();

		// A null entry replaces the verdict text in the log. Otherwise the id is prefixed to it.
		if(incentiveDto == null)
		{
			result = "incentiveDto : null";
		}
		else
		{
			result = incentiveDto.id + " : " + result;
		}

		string allLog = this._incentive.ToStringAll();

		Debug.Log(result + allLog);
	}

	private void Failure()
	{
		Debug.Log("Incentive.SetDefaultIncentive : Failure");
	}

	public void ShowDilog()
	{
	}

	public void Yes()
	{
		this.Last();//ジャッジしたインセンティブのやる・しないに関わらず「True」が設定される
	}
}
