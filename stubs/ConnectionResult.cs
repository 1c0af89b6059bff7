// Stand-in for the control server's reply model: the fields that WebSiteControl reads from the JSON
// that the control server sends back.
namespace CMRSControl.Models
{
    public class ConnectionResult
    {
        public string LastError;
        public string connectionurl;
        public string licencekey;
        public string flags;
        public string cmlicencekey;
    }
}
