using System.Web;

namespace ASP
{
    // The site's application class: Global.asax inherits it.
    public class GlobalParam : HttpApplication
    {
    }
}
