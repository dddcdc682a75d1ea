using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace EvbeDex.ZallaLio.MailStore.Bayesian_Filtering
{
	/// <summary>
	/// Word counts of the spam and ham training messages and the spam probability of each word.
	/// </summary>
	public class Filter
	{
		private static readonly Regex tokenRegex = new Regex(@"[A-Za-z0-9$'\-]{3,40}", RegexOptions.Compiled);

		private Dictionary<string, int> spamCounts = new Dictionary<string, int>();
		private Dictionary<string, int> hamCounts = new Dictionary<string, int>();
		private int spamMessages;
		private int hamMessages;

		public int SpamMessages { get { return spamMessages; } }
		public int HamMessages { get { return hamMessages; } }

		/// <summary>
		/// The distinct words of a text, lower case.
		/// </summary>
		public static List<string> Tokenize(string text)
		{
			Dictionary<string, bool> seen = new Dictionary<string, bool>();
			List<string> words = new List<string>();
			foreach (Match m in tokenRegex.Matches(text))
			{
				string word = m.Value.ToLowerInvariant();
				if (!seen.ContainsKey(word))
				{
					seen[word] = true;
					words.Add(word);
				}
			}
			return words;
		}

		/// <summary>
		/// Counts each word of one training message as spam or ham.
		/// </summary>
		public void Train(string text, bool isSpam)
		{
			Dictionary<string, int> counts = isSpam ? spamCounts : hamCounts;
			foreach (string word in Tokenize(text))
			{
				int n;
				counts.TryGetValue(word, out n);
				counts[word] = n + 1;
			}
			if (isSpam)
				spamMessages++;
			else
				hamMessages++;
		}

		/// <summary>
		/// Trains on the *.eml files of a folder until maxBytes have been read; returns the bytes read.
		/// </summary>
		public long TrainFolder(string path, bool isSpam, long maxBytes)
		{
			long read = 0;
			if (!Directory.Exists(path))
				return read;
			foreach (string file in Directory.GetFiles(path, "*.eml"))
			{
				if (read >= maxBytes)
					break;
				string text = File.ReadAllText(file);
				read += text.Length;
				Train(text, isSpam);
			}
			return read;
		}

		/// <summary>
		/// The probability that a message holding the word is spam (ham counts weigh twice);
		/// a word seen fewer than 5 times gets 0.4.
		/// </summary>
		public float WordProbability(string word)
		{
			int bad, good;
			spamCounts.TryGetValue(word, out bad);
			hamCounts.TryGetValue(word, out good);
			good *= 2;
			if (good + bad < 5 || spamMessages == 0 || hamMessages == 0)
				return 0.4f;
			float b = Math.Min(1f, (float)bad / spamMessages);
			float g = Math.Min(1f, (float)good / hamMessages);
			return Math.Max(0.01f, Math.Min(0.99f, b / (g + b)));
		}
	}
}
