namespace Calnetro.Core.CommonBusiness
{
	using System;
	using System.Threading.Tasks;
	using Calnetro.Core.ExceptionHandling;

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

		// Counts the starts, so a loop still waiting from before a Stop and Start knows it is
		// not the current one.
		private int _run;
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
				// The returned task is not awaited, so Start returns immediately; an exception thrown
				// inside Tick goes to the exception handler and stops the timer.
				RunTimer(++_run);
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
		private async Task RunTimer(int run)
		{
			while (IsRunning && run == _run)
			{
				await Task.Delay(Interval);

				// This check after the delay keeps a Stop made during the wait from producing one
				// last Tick, and a loop from before a Stop and Start from ticking beside the new one.
				if (IsRunning && run == _run)
				{
					try
					{
						Tick?.Invoke();
						if (RunOnce)
						{
							Stop();
						}
					}
					catch (Exception ex)
					{
						ExceptionHandler.HandleException(ex);
						Stop();
					}
				}
			}
		}
		#endregion Private methods
	}
}
