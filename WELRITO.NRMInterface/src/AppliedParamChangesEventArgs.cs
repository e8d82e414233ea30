/*
 * Event data listing the parameters touched by an applied change. Exactly one handler can claim it
 * through TryHandle.
 */
using System;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace WELRITO.NRMInterface
{
	public class AppliedParamChangesEventArgs : EventArgs
	{
		public ICollection<ParamBase> AffectedParams { get; set; }

		public bool IsHandled { get; private set; }

		public AppliedParamChangesEventArgs(ICollection<ParamBase> affectedParams)
		{
			AffectedParams = affectedParams;
		}

		private readonly object _lock = new object();

		public bool TryHandle()
		{
			if (IsHandled)
				return false;
			lock (_lock)
			{
				// Rechecked under the lock so that two threads which both passed the unlocked
				// check cannot both return true.
				if (IsHandled)
					return false;
				else
				{
					IsHandled = true;
					return true;
				}
			}
		}
	}
}
