// Stand-in for the DocSystem's sign-in, which is not part of this project: the signed-in user
// is the one named by the request's UserId query value (a user's OgUser.SourceId).
using System.Web;

namespace Eltemex.Web
{
    public class UserState
    {
        readonly HttpRequest request;

        public UserState(HttpRequest request)
        {
            this.request = request;
        }

        public string UserId
        {
            get { return request.QueryString["UserId"]; }
        }
    }
}
