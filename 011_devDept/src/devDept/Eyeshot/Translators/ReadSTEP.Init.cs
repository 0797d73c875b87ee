using System.ComponentModel;

namespace devDept.Eyeshot.Translators
{
	public partial class ReadSTEP
	{
		/// <summary>
		/// The hidden step that DoWork starts with, as the 011 translators make it (WriteSTEP, ReadNastran): the
		/// product code <paramref name="count"/> and this reader are handed to the hidden step keyed nameof(ReadSTEP).
		/// Its body is not in this code base, so the job stops here; nothing passes.
		/// </summary>
		/// <param name="count">The product code handed to the hidden step.</param>
		/// <param name="worker">The worker identifier.</param>
		/// <param name="doWorkEventArgs">The do work event of the worker.</param>
		private void Init(int count, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), nameof(ReadSTEP), new object[] { (byte)count, this, true });
		}
	}
}
