using System;
using System.Collections.Generic;

namespace Eltemex.Data
{
    /// <summary>
    /// A set of named values: one row that a query read, or the data a page answers with.
    /// </summary>
    public class DataStore
    {
        /// <summary>
        /// Names match ignoring case: "total" and "Total" are one attribute, and a later set
        /// replaces it.
        /// </summary>
        readonly Dictionary<string, string> attrs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string GetAttr(string name)
        {
            string value;
            // A name never set gives null.
            return attrs.TryGetValue(name, out value) ? value : null;
        }

        public void SetAttr(string name, string value)
        {
            attrs[name] = value;
        }
    }
}
