/*
 * Checks three web pieces against hand-built HttpContext objects without a server. The first is
 * the pagination model binder reading the query string. The second is the middleware that attaches
 * a WorkContext to a request and disposes it afterwards. The third is ApiActionResult, which
 * writes a validation failure as a JSON body with a 500 status.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Newtonsoft.Json.Linq;
using Rhythm.Data;
using Rhythm.ErrorHandling;
using Rhythm.Web;
using Rhythm.Web.Mvc;
using Xunit;

namespace Rhythm.Tests
{
    public class WebTests
    {
        /// <summary>
        /// Runs the binder on a fresh context that holds only the given query string, under the
        /// model name "pagination", and returns whatever result the binder set.
        /// </summary>
        private static async Task<ModelBindingResult> Bind(string queryString)
        {
            var httpContext = new DefaultHttpContext();
            httpContext.Request.QueryString = new QueryString(queryString);
            var bindingContext = new DefaultModelBindingContext
            {
                ActionContext = new ActionContext { HttpContext = httpContext },
                ModelName = "pagination",
                ModelState = new ModelStateDictionary(),
            };
            await new PaginationModelBinder().BindModelAsync(bindingContext);
            return bindingContext.Result;
        }

        [Fact]
        public async Task PaginationModelBinderReadsPagesOrOffsetsFromTheQueryString()
        {
            Assert.Equal(typeof(IPagination), PaginationModelBinder.ModelType);

            // page and pageSize yield a PagingPagination; page 3 of size 20 skips 40 rows.
            var paged = await Bind("?page=3&pageSize=20");
            var page = Assert.IsType<PagingPagination>(paged.Model);
            Assert.Equal(40, page.SkipCount);
            Assert.Equal(20, page.TakeCount);

            // skip and take yield a plain Pagination; a take of 5000 is cut to the 1000 ceiling.
            var offset = await Bind("?skip=10&take=5000");
            var pagination = Assert.IsType<Pagination>(offset.Model);
            Assert.Equal(10, pagination.SkipCount);
            Assert.Equal(1000, pagination.TakeCount);

            // A page without a pageSize, or a take of zero, leaves the model unset rather than
            // throwing.
            Assert.False((await Bind("?page=2")).IsModelSet);
            Assert.False((await Bind("?take=0")).IsModelSet);
        }

        [Fact]
        public async Task WorkContextLifecycleMiddlewareGivesTheRequestAWorkContextAndDisposesIt()
        {
            var httpContext = new DefaultHttpContext();
            WorkContext seen = null;
            // The next delegate records the WorkContext seen during the request and uses its
            // service provider while that provider is still live.
            var middleware = new WorkContextLifecycleMiddleware(ctx =>
            {
                seen = ctx.WorkContext();
                seen.ServiceProvider.Set("inside the request");
                return Task.CompletedTask;
            });

            await middleware.Invoke(httpContext);

            Assert.NotNull(seen);
            Assert.Same(httpContext, seen.HttpContext);
            // After Invoke returns, the same WorkContext can still be reached from the
            // HttpContext, but its service provider has been disposed, so a later Set throws.
            Assert.Same(seen, httpContext.WorkContext());
            Assert.Throws<ObjectDisposedException>(() => seen.ServiceProvider.Set("after the request"));
        }

        [Fact]
        public void ApiActionResultWritesAFailedValidationAsJson()
        {
            var httpContext = new DefaultHttpContext();
            // This header alone makes IsAjaxRequest report true here.
            httpContext.Request.Headers["X-Requested-With"] = "XMLHttpRequest";
            var body = new MemoryStream();
            // The response body is captured in memory so that the written JSON can be parsed
            // afterwards.
            httpContext.Response.Body = body;
            Assert.True(httpContext.Request.IsAjaxRequest());

            var ex = ExceptionFactory.ModelState("Name", "Name is required");
            Assert.Equal(ExceptionSeverity.Validation, ex.GetSeverity());
            // Item adds the "field" entry under Data. The exception supplies both Message and
            // ModelState, which maps each field name to a list of errors.
            new ApiActionResult().Item("field", "Name").ResponseError(httpContext, ex);

            // Even a validation failure gets status 500, and the body additionally marks it with
            // OperationStatus "fail".
            Assert.Equal(500, httpContext.Response.StatusCode);
            Assert.StartsWith("application/json", httpContext.Response.ContentType);
            var json = JObject.Parse(System.Text.Encoding.UTF8.GetString(body.ToArray()));
            Assert.Equal("fail", (string)json["OperationStatus"]);
            Assert.Equal("Name is required", (string)json["Message"]);
            Assert.Equal("Name", (string)json["Data"]["field"]);
            Assert.Equal("Name is required", (string)json["ModelState"]["Name"][0]);
        }
    }
}
