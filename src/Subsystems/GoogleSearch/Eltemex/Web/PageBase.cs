using System.Web.UI;
using Eltemex.Data;

namespace Eltemex.Web
{
    /// <summary>
    /// The base of the DocSystem's pages: the data a page answers with, and the signed-in user.
    /// </summary>
    public class PageBase : Page
    {
        public DataStore ResponseDs { get; set; }

        public UserState UserState
        {
            // A new UserState over the current request on every read.
            get { return new UserState(Request); }
        }
    }
}
