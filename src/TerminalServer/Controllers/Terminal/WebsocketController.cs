/*
 * A Web API controller that has only an empty constructor and defines no actions.
 */
using System.Web.Http;

namespace Brabenia.TimeCard.TerminalServer.Controllers.Terminal
{
    public class WebsocketController : ApiController
    {
        public WebsocketController()
        {
        }
    }
}
