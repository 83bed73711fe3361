/*
 * Base for scene listeners that Judge notifies: OnJudge keeps the calling IncentiveController, and
 * Last forwards to it, doing nothing before the first notification.
 */
using System;
using UnityEngine;

namespace JALNEDOR
{
	[Serializable]
    public abstract class IncentiveEventBase : MonoBehaviour, IIncentiveEvent
	{
		public IncentiveController IncentiveController { get; private set; }

		public virtual void OnJudge(bool judge, IncentiveController incentiveController)
		{
			this.IncentiveController = incentiveController;
		}

		public virtual void Last()
		{
			if(IncentiveController == null)
			{
				return;
			}

			IncentiveController.Last();
		}
	}
}
