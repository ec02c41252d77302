using System.Collections.Generic;

namespace Eltemex.Data
{
    /// <summary>
    /// The rows a query read, in their order.
    /// </summary>
    public class DataList
    {
        readonly List<DataStore> items = new List<DataStore>();

        public int GetItemCount()
        {
            return items.Count;
        }

        public DataStore GetItem(int index)
        {
            // Throws ArgumentOutOfRangeException outside 0 to GetItemCount() - 1.
            return items[index];
        }

        public void Add(DataStore item)
        {
            items.Add(item);
        }
    }
}
