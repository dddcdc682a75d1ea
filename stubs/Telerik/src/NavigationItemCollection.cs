// Stand-in for Telerik RadControls: the ordered child list of a navigation control or item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;

namespace Telerik.WebControls
{
	/// <summary>Typed list of navigation items that keeps each item's parent.</summary>
	public class NavigationItemCollection<T> : CollectionBase where T : NavigationItem
	{
		private readonly NavigationItem parent;

		internal NavigationItemCollection(NavigationItem parent)
		{
			this.parent = parent;
		}

		public T this[int index] { get { return (T)List[index]; } }

		public void Add(T item) { List.Add(item); }
		public void Insert(int index, T item) { List.Insert(index, item); }
		public void Remove(T item) { List.Remove(item); }
		public bool Contains(T item) { return List.Contains(item); }
		public int IndexOf(T item) { return List.IndexOf(item); }

		public void AddRange(IEnumerable<T> items)
		{
			foreach (T item in items)
				Add(item);
		}

		public T FindByText(string text)
		{
			foreach (T item in List)
				if (item.Text == text)
					return item;
			return null;
		}

		public T FindByValue(string value)
		{
			foreach (T item in List)
				if (item.Value == value)
					return item;
			return null;
		}

		protected override void OnInsertComplete(int index, object value)
		{
			NavigationItem item = (NavigationItem)value;
			item.parentItem = parent;
			Control owner = parent.Owner;
			if (owner != null)
				item.Attach(owner);
		}
	}
}
