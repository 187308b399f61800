/*
 * Serves as the base for resolved strings, exposing the original and processed text. It raises
 * onProcessedStringChanged through CallStringEvent whenever a subclass updates the processed
 * value.
 */
using UnityEngine;

namespace TextUtils
{
	public abstract class TextTokenResolver
	{
		public abstract string GetProcessedString();
		public abstract string GetOriginalString();
		public delegate void ProcessedStringChanged(string newProcessedValue);
		public event ProcessedStringChanged onProcessedStringChanged;
		protected void CallStringEvent(string newValue)
		{
			// Skipped when no handler is subscribed, so a null delegate is never invoked.
			if (onProcessedStringChanged != null)
				onProcessedStringChanged(newValue);
		}
	}
}
