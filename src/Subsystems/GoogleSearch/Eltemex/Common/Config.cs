using System.Collections.Specialized;
using System.Configuration;

namespace Eltemex.Common
{
    /// <summary>
    /// Reads a setting from a section of the site's Web.config, such as
    /// &lt;System&gt;&lt;add key="DocSystemCntString" value="..." /&gt;&lt;/System&gt;.
    /// </summary>
    public static class Config
    {
        public static string Get(string section, string key)
        {
            // A missing section gives null, and the next line throws NullReferenceException. A
            // missing key gives null.
            NameValueCollection values = (NameValueCollection)ConfigurationManager.GetSection(section);
            return values[key];
        }
    }
}
