/*
 * Keeps an ordered list of ValidationRecord objects. It offers Add overloads that build records
 * from an error code, a tree-style ToString, and GetPreferredExceptionMessage, which picks one
 * message to show. That choice tries High severity searching from the last record backward, then
 * Normal the same way, then Low from the first record forward while ignoring a set of server and
 * redeployment error codes. If nothing matches, it returns the supplied fallback text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters;
using System.Text;

namespace ZaltaVex.Licensing.v5
{
    [Serializable]
    internal sealed class ValidationRecordCollection : WithEventsCollection
    {
        public ValidationRecordCollection()
        {
        }

        public ValidationRecordCollection(params ValidationRecord[] records)
        {
            AddRange(records);
        }

        [IndexerName("Item")]
        public ValidationRecord this[int index]
        {
            get { return this.InnerList[index] as ValidationRecord; }
            set { this.InnerList[index] = value; }
        }

        public int Add(ValidationRecord value)
        {
            return this.InnerList.Add(value);
        }

        /// <summary>
        /// The record's constructor may already attach automatic sub-records before it is added.
        /// The new record is returned so callers can adjust it.
        /// </summary>
        public ValidationRecord Add(string errorCode, object relatedObject, Exception e, ErrorSeverity severity, object[] replacements)
        {
            ValidationRecord record = new ValidationRecord(errorCode, relatedObject, e, severity, replacements);
            this.Add(record);
            return record;
        }

        public ValidationRecord Add(string errorCode, object relatedObject, object[] replacements) 
        {
            return this.Add(errorCode, relatedObject, null, ErrorSeverity.NotSet, replacements);
        }

        public ValidationRecord Add(string errorCode, object[] replacements)
        {
            return this.Add(errorCode, null, null, ErrorSeverity.NotSet, replacements);
        }

        public ValidationRecord Add(string errorCode, object relatedObject, System.Exception e, object[] replacements)
        {
            return this.Add(errorCode, relatedObject, e, ErrorSeverity.NotSet, replacements);
        }

        public void AddRange(ValidationRecord[] records)
        {
            // A null array is ignored.
            if (records == null)
            {
                return;
            }

            foreach (ValidationRecord rec in records)
            {
                this.Add(rec);
            }
        }

        public void AddRange(ValidationRecordCollection records)
        {
            if (records == null)
            {
                return;
            }

            foreach (ValidationRecord rec in (IEnumerable)records)
            {
                this.Add(rec);
            }
        }

        public void Insert(int index, ValidationRecord value)
        {
            this.InnerList.Insert(index, value);
        }

        public void Remove(ValidationRecord value)
        {
            this.InnerList.Remove(value);
        }

        public void CopyTo(ValidationRecord[] array, int index)
        {
            this.InnerList.CopyTo(array, index);
        }

        public int IndexOf(ValidationRecord value)
        {
            return this.InnerList.IndexOf(value);
        }

        public bool Contains(ValidationRecord value)
        {
            return this.InnerList.Contains(value);
        }

        public override string ToString()
        {
            return ToString(null);
        }

        public string ToString(ValidationContext context)
        {
            if (context == null)
            {
                context = ValidationContextStack.GetCurrent();
            }

            // Initial capacity of 128 characters per record.
            StringBuilder sb = new StringBuilder(128 * this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                this[i].ToStringInternal(sb, context, 0);
                // ToStringInternal also begins with a newline when the builder is not empty, so
                // from the second record on each one is preceded by two newlines.
                if (i < this.Count - 1)
                {
                    sb.Append(Environment.NewLine);
                }
            }
            return sb.ToString();
        }

        public string GetPreferredExceptionMessage(string moreInfoName)
        {
            string excMessage;

            // A High match wins over any Normal or Low match. Backward scans return the most
            // recently added matching record.
            excMessage = GetExceptionMessage(ErrorSeverity.High, false, null);
            if (excMessage != null)
            {
                return excMessage;
            }

            excMessage = GetExceptionMessage(ErrorSeverity.Normal, false, null);
            if (excMessage != null)
            {
                return excMessage;
            }

            // Low severity is scanned from the start. The filter excludes the listed codes at both
            // the record and the sub-record level.
            excMessage = GetExceptionMessage(ErrorSeverity.Low,
                true, delegate(ValidationRecord vr)
                {
                    return
                        vr.GetErrorCode() != ValidationRecord2.ErrorLicenseServerCommunicationError &&
                        vr.GetErrorCode() != ValidationRecord2.ErrorLicenseServerDisabled &&
                        vr.GetErrorCode() != ValidationRecord2.ErrorLicenseServerLogUnlockError &&
                        vr.GetErrorCode() != ValidationRecord2.ErrorClientLicenseRedeploymentError &&
                        vr.GetErrorCode() != ValidationRecord2.ErrorCachedActivationRedundancyRequirementFailed;
                });
            if (excMessage != null)
            {
                return excMessage;
            }

            // Returned unchanged, possibly null, when no severity level yields a message.
            return moreInfoName;
        }

        private delegate bool RecordCommonTest(ValidationRecord record);
        /// <summary>
        /// Only the records and their direct sub-records are examined. Deeper levels are never
        /// reached.
        /// </summary>
        private string GetExceptionMessage(ErrorSeverity severity, bool forward, RecordCommonTest test)
        {
            if (test == null)
            {
                // A missing filter accepts every record.
                test = delegate(ValidationRecord r)
                {
                    return true;
                };
            }

            ValidationRecord rec;
            int i = forward ? 0 : this.Count - 1;
            while ((forward && i < this.Count) || (!forward && i >= 0))
            {
                rec = this[i];
                if (test(rec))
                {
                    bool understandsSeverity = false;
                    if (rec.GetErrorSeverity() == severity)
                    {
                        understandsSeverity = true;
                        // A matching record with no sub-records returns its own message.
                        if (rec.SubRecords.Count == 0)
                        {
                            return rec.GetMessage();
                        }
                    }

                    foreach (ValidationRecord subrec in rec.SubRecords)
                    {
                        if (test(subrec) && subrec.GetErrorSeverity() == severity)
                        {
                            // If the parent also matched, the result is "Parent :: Child".
                            // Otherwise only the child's message is returned, as when a Normal
                            // parent holds a High child during the High search.
                            if (understandsSeverity)
                            {
                                return rec.GetMessage() + " :: " + subrec.GetMessage();
                            }
                            else
                            {
                                return subrec.GetMessage();
                            }
                        }
                    }
                }

                // A parent that matches but has no matching sub-record does not end the search,
                // which moves on to the next record.
                i += forward ? 1 : -1;
            }
            return null;
        }
    }
}
