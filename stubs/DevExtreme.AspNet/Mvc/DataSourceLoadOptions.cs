// Stand-in for DevExtreme.AspNet.Mvc's DataSourceLoadOptions, which NuGet does not serve: the load
// options as an MVC action parameter, bound from the request's query string (or form).
using System.Web.Mvc;
using DevExtreme.AspNet.Data;

namespace DevExtreme.AspNet.Mvc
{
    [ModelBinder(typeof(DataSourceLoadOptionsBinder))]
    public class DataSourceLoadOptions : DataSourceLoadOptionsBase
    {
    }

    public class DataSourceLoadOptionsBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var options = new DataSourceLoadOptions();
            DataSourceLoadOptionsParser.Parse(options, key => bindingContext.ValueProvider.GetValue(key)?.AttemptedValue);
            return options;
        }
    }
}
