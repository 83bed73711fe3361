namespace JALNEDOR
{
	/// <summary>
	/// インセンティブの判定結果を受け取る
	/// </summary>
	public interface IIncentiveEvent
	{
		/// <summary>判定した(judge:対象か、incentiveController:判定したコントローラー)</summary>
		void OnJudge(bool judge, IncentiveController incentiveController);
	}
}
