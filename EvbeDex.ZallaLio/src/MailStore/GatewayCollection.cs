/*
 * Keeps a thread-shared list of gateways under one lock and identifies each gateway by its guid,
 * compared after trimming and lowercasing. AddGateway gives a gateway with an empty guid a new one
 * before storing it. Gateways hands out a copy of the list. LoadFromXml builds a collection from
 * the reader's gateway elements up to the closing GatewayList tag, and WriteToXml writes the
 * gateways back inside a GatewayList element.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore
{
	public class GatewayCollection
	{
		private List<Gateway> gatewayList = new List<Gateway>();
		private Object gatewayListLockObj = new Object();

		public Gateway[] Gateways
		{
			get {
				// The list is copied while the lock is held, so callers can iterate the array
				// while other threads add or remove gateways.
				Gateway[] returnVal = new Gateway[0];

				lock (gatewayListLockObj)
				{ returnVal = gatewayList.ToArray(); }

				return returnVal;
			}
		}

		public int Count
		{
			get { return gatewayList.Count; }
		}

		public void AddGateway(Gateway gatewayToAdd)
		{
			lock (gatewayListLockObj)
			{
				// An empty guid is replaced by a new Guid with its hyphens removed and lowercased,
				// which gives 32 hex digits.
				if (gatewayToAdd.guid.Length == 0)
				{ gatewayToAdd.guid = Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant(); }
				gatewayList.Add(gatewayToAdd);
			}
		}

		public void RemoveGateway(string guid)
		{
			string guidString = guid.ToLowerInvariant();
			lock (gatewayListLockObj)
			{
				// The loop walks backwards so that RemoveAt does not shift entries it has not yet
				// visited, and every entry with a matching guid is removed.
				for (int i = gatewayList.Count - 1; i >= 0; i--)
				{
					if (gatewayList[i].guid.Trim().ToLowerInvariant() == guidString)
					{ gatewayList.RemoveAt(i); }
				}
			}
		}

		public void UpdateGateway(Gateway gateway)
		{
			lock (gatewayListLockObj)
			{
				string guidString = gateway.guid.Trim().ToLowerInvariant();
				// The scan runs from the end and stops at the first match, so only the last
				// matching entry in list order is replaced.
				for (int i = gatewayList.Count - 1; i >= 0; i--)
				{
					if (guidString == gatewayList[i].guid.Trim().ToLowerInvariant())
					{
						gatewayList[i] = gateway;
						break;
					}
				}
			}
		}

		public Gateway GetGateway(string guid)
		{
			string guidString = guid.ToLowerInvariant();
			lock (gatewayListLockObj)
			{
				foreach (Gateway gateway in gatewayList)
				{
					if (gateway.guid.Trim().ToLowerInvariant() == guidString)
					{ return gateway; }
				}
			}
			// Returns null when no gateway matches.
			return null;
		}

		public void WriteToXml(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("GatewayList");

			foreach (Gateway gateway in gatewayList)
			{ gateway.SaveToXml(xmlWriter); }

			xmlWriter.WriteEndElement();
		}
				
		public static GatewayCollection LoadFromXml(XmlReader xmlReader)
		{
			GatewayCollection gateways = new GatewayCollection();

			while (xmlReader.Read())
			{
				// Stops at the closing GatewayList tag, matching tag names case-insensitively, and
				// skips elements other than gateway.
				if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "gatewaylist")
				{ break; }
				else if (xmlReader.NodeType == XmlNodeType.Element)
				{
					string elementName = xmlReader.Name.ToLowerInvariant();
					switch (elementName)
					{
						case "gateway":
							gateways.AddGateway(Gateway.LoadFromXml(xmlReader));
							break;
					}
				}
			}

			return gateways;
		}
	}
}
