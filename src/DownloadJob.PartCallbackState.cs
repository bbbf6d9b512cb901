using System;
using System.Collections.Generic;
using System.Threading;
using TinyDownloader.Data;

abstract partial class DownloadJob {
	private sealed partial class PartCallbackState {
		/// <summary>
		/// Each part task calls back once, when it is stopped or complete; PartIndex counts the calls.
		/// The last one joins the part files into the item's file and clears busy.
		/// </summary>
		public void OnPartCompleted(IAsyncResult result) {
			if (Interlocked.Increment(ref PartIndex) < Owner.GetItem().Parts.Count) {
				return;
			}
			List<string> partFiles = new List<string>();
			foreach (DownloadPart part in Owner.GetItem().Parts) {
				partFiles.Add(part.FileName);
			}
			Owner.JoinParts(partFiles, Owner.GetItem().GetFullPath());
			Owner.SetBusy(false);
		}
	}
}
