/*
 * Serializable record of the run, download and delete sub-steps of a download-and-run task, with
 * value equality over those three fields.
 */
using System;

namespace Telsavex.ADOM.Common.Communication.CommonTypes
{
	[Serializable]
	public class DownloadAndRunTaskStatus
	{
		public DownloadAndRunSubTaskStatus Run;
		public DownloadAndRunSubTaskStatus Downloaded;
		public DownloadAndRunSubTaskStatus Deleted;

		public DownloadAndRunTaskStatus(DownloadAndRunSubTaskStatus run, DownloadAndRunSubTaskStatus downloaded, DownloadAndRunSubTaskStatus deleted)
		{
			Run = run;
			Downloaded = downloaded;
			Deleted = deleted;
		}

		/// <summary>
		/// A fresh status has every sub-step at NotStarted.
		/// </summary>
		public DownloadAndRunTaskStatus() :
		this(DownloadAndRunSubTaskStatus.NotStarted, DownloadAndRunSubTaskStatus.NotStarted, DownloadAndRunSubTaskStatus.NotStarted)
		{ }

		/// <summary>
		/// Two statuses are equal when all three sub-statuses match; anything that is not a
		/// DownloadAndRunTaskStatus falls back to the base reference comparison.
		/// </summary>
		public override bool Equals(object obj)
		{
			var status = obj as DownloadAndRunTaskStatus;
			if (status != null)
			{
				return Run == status.Run && Downloaded == status.Downloaded && Deleted == status.Deleted;
			}
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			// Combines the three fields with a multiplier of 29, so objects that are equal under
			// Equals get the same hash.
			var hashCode = Run.GetHashCode();
			hashCode = 29 * hashCode + Downloaded.GetHashCode();
			hashCode = 29 * hashCode + Deleted.GetHashCode();
			return hashCode;
		}
	}
}
