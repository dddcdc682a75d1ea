using System;
using System.Collections.Generic;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore.Bayesian_Filtering
{
	/// <summary>
	/// Scores one message file against a trained filter.
	/// </summary>
	public class SpamChecker
	{
		private string messagePath;
		private Filter filter;

		public SpamChecker(string messagePath, Filter filter)
		{
			this.messagePath = messagePath;
			this.filter = filter;
		}

		/// <summary>
		/// Combines the probabilities of the 15 words farthest from neutral.
		/// </summary>
		public float GetSpamProbability()
		{
			List<float> probs = new List<float>();
			foreach (string word in Filter.Tokenize(File.ReadAllText(messagePath)))
				probs.Add(filter.WordProbability(word));
			probs.Sort(delegate(float a, float b) { return Math.Abs(b - 0.5f).CompareTo(Math.Abs(a - 0.5f)); });

			double spam = 1, ham = 1;
			for (int i = 0; i < probs.Count && i < 15; i++)
			{
				spam *= probs[i];
				ham *= 1 - probs[i];
			}
			return (float)(spam / (spam + ham));
		}
	}
}
