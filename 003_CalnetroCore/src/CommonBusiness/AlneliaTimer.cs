namespace Calnetro.Core.CommonBusiness
{
	using System;
	using System.Threading.Tasks;

	/// <summary>
	/// This is a polling timer built on Task.Delay. It waits one Interval before the first Tick,
	/// and each wait begins only after the previous Tick has returned.
	/// </summary>
	public class AlneliaTimer
	{
		#region Setters

	    public bool IsRunning { get; private set; }
		public TimeSpan Interval { get; set; }
		public Action Tick { get; set; }
		public bool RunOnce { get; set; }

        public Action Stopped { get; set; }
        public Action Started { get; set; }
		#endregion Setters

		#region Construct
		public AlneliaTimer(TimeSpan interval, Action tick = null, bool runOnce = false)
		{
			Interval = interval;
			Tick = tick;
			RunOnce = runOnce;
		}
		#endregion Construct

		#region Public Methods

		public AlneliaTimer Start()
		{
			if (!IsRunning)
			{
				IsRunning = true;
			    Started?.Invoke();
				// The returned task is not awaited, so Start returns immediately and an exception
				// thrown inside Tick is not seen here.
				RunTimer();
			}

			return this;
		}

		public void Stop()
		{
			IsRunning = false;
		    // Stopped fires on every call, even when the timer was not running.
		    Stopped?.Invoke();
		}
		#endregion Public Methods

        #region Private methods
		private async Task RunTimer()
		{
			while (IsRunning)
			{
				await Task.Delay(Interval);

				// This check after the delay keeps a Stop made during the wait from producing one
				// last Tick.
				if (IsRunning)
				{
					Tick?.Invoke();
					if (RunOnce)
					{
						Stop();
					}
				}
			}
		}
		#endregion Private methods
	}
}
