/*
 * Web API controller for terminals that declares no actions of its own.
 */
using System.Web.Http;

namespace Brabenia.TimeCard.WebServer.Controllers.Terminal {

	public class DefaultController : ApiController {

	}
}
