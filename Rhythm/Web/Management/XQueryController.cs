/*
 * Serves table data requests by looking up the pre-handler registered under the id and returning
 * its result as JSON. An unknown id returns a JSON message rather than an error status.
 */
using Microsoft.AspNetCore.Mvc;
using Rhythm.Data;
using Rhythm.Data.Linq;
using Rhythm.Web.Html;

namespace Rhythm.Web.Management
{
    public class XQueryController : Controller
    {
        public ActionResult DataTableQuery(string id, DataTableQueryParams @params, AdvancedCriteriaDef criteria)
        {
            if (!DataTableBuilderAjaxExtensions.PreHandlerMap.TryGetValue(id, out var op))
            {
                return Json(new { message = "can not find PreHandler by this id" });
            }

            var r = op(id, @params, criteria, null);

            return Json(r);
        }
    }
}
