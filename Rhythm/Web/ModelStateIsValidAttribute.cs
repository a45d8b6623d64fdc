/*
 * An action filter that stops an action whose model state is invalid and returns a failure result
 * in its place.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Rhythm.Web
{
	//验证模型状态，一般用于Model字段的标记验证
	public class ModelStateIsValidAttribute : ActionFilterAttribute
	{
		//这个是一个Filter 方法
		public override void OnActionExecuting(ActionExecutingContext filterContext)
		{
			if (filterContext == null)
				return;

			ModelStateDictionary modelState = filterContext.ModelState;
			if (modelState == null || modelState.IsValid)
				return;

			//如果模型状态不合法则调用Fail方法
			if (filterContext.HttpContext.Request.IsAjaxRequest())
			{
				// Assigning Result short-circuits the action. Ajax requests get the
				// ApiActionResult failure rather than a page.
				filterContext.Result = new ApiActionResult(filterContext, modelState).Fail();
			}
			else
			{
				var controller = (Controller)filterContext.Controller;
				if (controller == null)
					return;

				// No view name is set, so the action's default view renders again with the
				// controller's ViewData, which carries the invalid ModelState.
				filterContext.Result = new ViewResult()
				{
					ViewData = controller.ViewData,
					TempData = controller.TempData,
				};
			}
		}
	}
}
