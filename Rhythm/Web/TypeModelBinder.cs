using Microsoft.AspNetCore.Mvc.ModelBinding;
using System;
using System.Threading.Tasks;

namespace Rhythm.Web
{
    /// <summary>
    /// Model druven convention bindgin for Type.
    /// </summary>
    public sealed class TypeModelBinder : IModelBinder
    {
        #region IModelProvider 成员

        /// <summary>
        /// Reads the request's values (query string, form, route) under ModelName. A missing key
        /// leaves Result unset. A name that Type.GetType cannot resolve still succeeds, with a null
        /// model, because throwOnError is false.
        /// </summary>
        public Task BindModelAsync(ModelBindingContext bindingContext)
        {
            string value = bindingContext.ValueProvider.GetValue(bindingContext.ModelName).FirstValue;
            if (value == null)
                return Task.CompletedTask;
            bindingContext.Result = ModelBindingResult.Success(Type.GetType(value, false));
            return Task.CompletedTask;
        }

        #endregion

    }
}
