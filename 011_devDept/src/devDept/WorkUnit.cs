using System;
using System.ComponentModel;
using System.Text;

namespace devDept
{
	/// <summary>
	/// A job that a workspace runs on a background worker (or synchronously), reporting its progress
	/// and checking for cancellation as it goes.
	/// </summary>
	public abstract class WorkUnit
	{
		/// <summary>
		/// Progress event data: a percentage and the text shown with it.
		/// </summary>
		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(int progress) : this(progress, string.Empty) { }

			public ProgressChangedEventArgs(int progress, string text)
			{
				Progress = progress;
				Text = text;
			}

			/// <summary>
			/// Gets the progress percentage, 0 to 100.
			/// </summary>
			public int Progress { get; }

			/// <summary>
			/// Gets the text that describes the current step.
			/// </summary>
			public string Text { get; }
		}

		public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);
		public delegate void WorkCompletedEventHandler(object sender, WorkCompletedEventArgs e);
		public delegate void WorkCancelledEventHandler(object sender, WorkUnitEventArgs e);
		public delegate void WorkFailedEventHandler(object sender, WorkFailedEventArgs e);

		/// <summary>
		/// Last percentage sent to the worker; -1 before the first one, so the first report is always sent.
		/// </summary>
		private int lastProgress = -1;
		protected readonly StringBuilder log = new StringBuilder();

		/// <summary>
		/// Gets or sets the time the last run took, in milliseconds.
		/// </summary>
		public long ExecutionTime { get; set; }

		/// <summary>
		/// Gets what the work wrote to its log.
		/// </summary>
		public string Log
		{
			get { return log.ToString(); }
		}

		/// <summary>
		/// Does the work. <paramref name="worker"/> and <paramref name="doWorkEventArgs"/> are null
		/// when the work runs synchronously.
		/// </summary>
		public abstract void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs);

		/// <summary>
		/// Does the work synchronously, with no worker to report to.
		/// </summary>
		public void DoWork()
		{
			ResetProgress();
			DoWork(null, null);
		}

		/// <summary>
		/// Called on the thread of the control once the work has ended normally.
		/// </summary>
		public virtual void WorkCompleted(object sender)
		{
		}

		/// <summary>
		/// Called on the thread of the control once the work has been cancelled.
		/// </summary>
		public virtual void WorkCancelled(object sender)
		{
		}

		/// <summary>
		/// Called on the thread of the control once the work has thrown.
		/// </summary>
		public virtual void WorkFailed(object sender)
		{
		}

		/// <summary>
		/// Forgets the last reported progress, before a new run.
		/// </summary>
		public void ResetProgress()
		{
			lastProgress = -1;
		}

		/// <summary>
		/// Appends a line to the log of the work.
		/// </summary>
		public void AppendToLog(string text)
		{
			log.AppendLine(text);
		}

		/// <summary>
		/// Tells whether cancellation was asked; if so, marks the run as cancelled.
		/// </summary>
		public bool Cancelled(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			if (worker == null || !worker.CancellationPending)
				return false;

			if (doWorkEventArgs != null)
				doWorkEventArgs.Cancel = true;

			return true;
		}

		/// <summary>
		/// Reports <paramref name="current"/> out of <paramref name="total"/> as a percentage to the
		/// worker; a percentage equal to the last one is not sent again. <paramref name="text"/> is a
		/// format string for <paramref name="args"/> when any are given.
		/// </summary>
		public void UpdateProgress(double current, double total, string text = null, BackgroundWorker worker = null, bool showText = true, params string[] args)
		{
			int progress = total > 0 ? (int)(current / total * 100) : 100;
			progress = Math.Max(0, Math.Min(100, progress));

			if (progress == lastProgress)
				return;

			lastProgress = progress;

			if (worker == null || !worker.WorkerReportsProgress)
				return;

			string shown = null;
			if (showText && text != null)
				shown = args != null && args.Length > 0 ? string.Format(text, args) : text;

			worker.ReportProgress(progress, shown);
		}

		/// <summary>
		/// Reports the work as complete (100%) with the given text.
		/// </summary>
		public void UpdateProgressTo100(string text, BackgroundWorker worker, params string[] args)
		{
			UpdateProgress(1, 1, text, worker, true, args);
		}

		/// <summary>
		/// Tells the worker the work runs with no known end: the indicator shows <paramref name="text"/> and animates continuously.
		/// </summary>
		public void StartContinuousAnimation(string text, BackgroundWorker worker)
		{
			if (worker != null && worker.WorkerReportsProgress)
				worker.ReportProgress(0, new WorkUnitUserState { Text = text, Continuous = true });
		}

		/// <summary>
		/// Ends the continuous animation started by <see cref="StartContinuousAnimation"/>, reporting the work as complete.
		/// </summary>
		public void StopContinuousAnimation(BackgroundWorker worker)
		{
			if (worker != null && worker.WorkerReportsProgress)
				worker.ReportProgress(100, new WorkUnitUserState { Continuous = false });
		}

		/// <summary>
		/// Reports the progress as <see cref="UpdateProgress"/> does and returns false when the work
		/// must stop because cancellation was asked.
		/// </summary>
		public bool UpdateProgressAndCheckCancelled(double current, double total, string text, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, bool showText = true, params string[] args)
		{
			if (Cancelled(worker, doWorkEventArgs))
				return false;

			UpdateProgress(current, total, text, worker, showText, args);
			return true;
		}
	}

	/// <summary>
	/// What a work reports with its progress besides the percentage: the text to show and
	/// whether the progress runs continuously (no known end) rather than by steps.
	/// </summary>
	internal class WorkUnitUserState
	{
		public string Text;

		public bool Continuous;
	}
}
