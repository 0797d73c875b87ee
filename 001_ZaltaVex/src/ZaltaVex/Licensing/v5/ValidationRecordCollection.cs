/*
 * Holds an ordered list of validation records, with Add overloads that construct records from
 * error details and a ToString that joins the records' rendered trees with newlines.
 * LastReportable chooses one message to show. It searches first for High and then for Normal
 * records, newest first, and then for Low records, oldest first, excluding several expiry and
 * limit codes. Each search looks at top-level records and one level of their sub-records.
 */
using System;

namespace ZaltaVex.Licensing.v5
{
	[Serializable]
	internal sealed class ValidationRecordCollection : WithEventsCollection
	{		
		public ValidationRecordCollection() : base() {}
        public ValidationRecordCollection(params ValidationRecord[] records) : this()
        {
            AddRange(records);
        }

		public ValidationRecord this[int index] { get { return InnerList[index] as ValidationRecord; } set { InnerList[index] = value; } }
	
		public int Add(ValidationRecord value)
		{
			return InnerList.Add(value);
		}

		public ValidationRecord Add(string errorCode, object relatedObject, Exception exception, ErrorSeverity severity, object[] values)
		{
			ValidationRecord r = new ValidationRecord(errorCode, relatedObject, exception, severity, values);
			this.Add(r);
			return r;
		}
        public ValidationRecord Add(string errorCode, object relatedObject, object[] values)
        {
            return this.Add(errorCode, relatedObject, null, ErrorSeverity.NotSet, values);
        }
        public ValidationRecord Add(string errorCode, object[] values)
        {
            return this.Add(errorCode, null, null, ErrorSeverity.NotSet, values);
        }
        public ValidationRecord Add(string errorCode, object relatedObject, Exception exception, object[] values)
        {
            return this.Add(errorCode, relatedObject, exception, ErrorSeverity.NotSet, values);
        }

        public void AddRange(ValidationRecord[] values)
        {
            if (values == null) return;
            foreach (ValidationRecord value in values)
                Add(value);
        }

		public void AddRange(ValidationRecordCollection values)
		{
            if (values == null) return;
			foreach (ValidationRecord value in values)
				Add(value);
		}

		public void Insert(int index, ValidationRecord value)
		{
			InnerList.Insert(index, value); 
		}

		public void Remove(ValidationRecord value)
		{
			InnerList.Remove(value);
		}

		public void CopyTo(ValidationRecord[] array, int index)
		{
			InnerList.CopyTo(array, index);
		}

		public int IndexOf(ValidationRecord value)
		{
			return InnerList.IndexOf(value);
		}

		public bool Contains(ValidationRecord value)
		{
			return InnerList.Contains(value);
		}		

		public override string ToString()
		{
			return ToString(null);
		}

		public string ToString(IValidationContext context)
		{
			if (context == null) context = ValidationContext.Attached;
			// Allows roughly 128 characters per record as a starting capacity.
			System.Text.StringBuilder b = new System.Text.StringBuilder(128 * Count);
			for (int i = 0; i < this.Count; i++)
			{
				this[i].ToString(b, context, 0);
				if (i < Count - 1)
					b.Append(Environment.NewLine);
			}
			return b.ToString();
		}

		public string LastReportable(string defaultResult)
		{
			// Example: for [A Normal, B High with sub-record C High], the High search from the end
			// finds B, and because B has sub-records the result is "B's message: C's message".
			string result = this.LastReportable(ErrorSeverity.High, false, null);
			if (result != null) return result;
			result = this.LastReportable(ErrorSeverity.Normal, false, null);
			if (result != null) return result;
			// In the Low pass, the filter excludes disabled, exceeded, expired and remove-limit
			// codes, both on records and on their sub-records.
			result = this.LastReportable(ErrorSeverity.Low, true, v=>
			{ 
				return v.ErrorCode != LicenseErrors.LicenseDisabled && v.ErrorCode != LicenseErrors.UseLimitExceeded && v.ErrorCode != LicenseErrors.ApplicationSubDomainExpired && v.ErrorCode != LicenseErrors.UseRemoveLimitExceeded && v.ErrorCode != LicenseErrors.LicenseFileExpired;
			});
			if (result != null) return result;
			return defaultResult;
		}

		private delegate bool FilterDelegate(ValidationRecord record);
		/// <summary>
		/// The recurse flag only switches the scan to run forward from index 0; it never goes
		/// deeper than one level of sub-records.
		/// </summary>
		private string LastReportable(ErrorSeverity severity, bool recurse, FilterDelegate filter)
		{
			if (filter == null) filter = delegate(ValidationRecord record){return true;};
			int i = recurse ? 0 : Count - 1;
			while ((recurse && i < Count) || (!recurse && i >= 0))
			{
				ValidationRecord vr = this[i];
				if (filter(vr))
				{
					bool suppressMultiMessage = false;
					if (vr.Severity == severity)
					{
						// A matching record without sub-records returns its own message. With
						// sub-records, its message prefixes the first matching sub-record's
						// message. If no sub-record matches, the search moves on to the next
						// record.
						suppressMultiMessage = true;
						if (vr.SubRecords.Count == 0)
							return vr.Message;
					}
					foreach (ValidationRecord svr in vr.SubRecords)
					{
						if (filter(svr) && svr.Severity == severity)
						{
							// When only a sub-record matches, its message is returned alone.
							if (suppressMultiMessage)
								return vr.Message + ": " + svr.Message;
							else
								return svr.Message;
						}
					}
				}
				i += recurse ? 1 : -1;
			}
			return null;
		}
	}
}
