/*
 * Supplies one given model binder to MVC for exactly one model type. The type is matched by
 * equality, so derived types are not covered. For every other type the provider returns null, so
 * MVC asks the next provider.
 */
using System;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ModelBinding.Binders;

using System.Linq.Expressions;

namespace Rhythm.Web
{
    public class CustomModelBinderProvider : IModelBinderProvider
    {
        IModelBinder modelBinder;
        Type modelType;
        public CustomModelBinderProvider(IModelBinder modelBinder, Type modelType)
        {
            this.modelBinder = modelBinder;
            this.modelType = modelType;
        }

        public IModelBinder GetBinder(ModelBinderProviderContext context)
        {
            if (context.Metadata.ModelType != modelType) return null;
            return modelBinder;
        }
    }
}
