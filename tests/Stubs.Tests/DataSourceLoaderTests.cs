using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Newtonsoft.Json;
using Xunit;

namespace Stubs.Tests
{
    public class DataSourceLoaderTests
    {
        public enum Kind { Low = 1, Middle = 2, High = 3 }

        public class Row
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public DateTime? Created { get; set; }
            public Kind Kind { get; set; }
        }

        private static readonly List<Row> Rows = new List<Row>
        {
            new Row { Id = 1, Name = "Anna Berg", Created = new DateTime(2024, 1, 10), Kind = Kind.Low },
            new Row { Id = 2, Name = "bernd Adler", Created = new DateTime(2024, 2, 1), Kind = Kind.High },
            new Row { Id = 3, Name = null, Created = null, Kind = Kind.Middle },
            new Row { Id = 4, Name = "Carla Berger", Created = new DateTime(2024, 3, 5), Kind = Kind.High },
            new Row { Id = 5, Name = "Dieter Bergmann", Created = new DateTime(2023, 12, 31), Kind = Kind.Middle },
        };

        /// <summary>The options as the MVC binder makes them from a grid's query string.</summary>
        private static DataSourceLoadOptions Bind(string queryString)
        {
            NameValueCollection values = System.Web.HttpUtility.ParseQueryString(queryString);
            var context = new ModelBindingContext
            {
                ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(DataSourceLoadOptions)),
                ValueProvider = new NameValueCollectionValueProvider(values, CultureInfo.InvariantCulture),
            };
            var binder = (IModelBinder)Activator.CreateInstance(typeof(DataSourceLoadOptions).GetCustomAttributes(typeof(ModelBinderAttribute), false)
                .Cast<ModelBinderAttribute>().Single().BinderType);
            return (DataSourceLoadOptions)binder.BindModel(new ControllerContext(), context);
        }

        private static int[] Ids(LoadResult result) => result.Data.Cast<Row>().Select(r => r.Id).ToArray();

        [Fact]
        public void GridRequest_FiltersCountsSortsAndPages()
        {
            string filter = Uri.EscapeDataString("[[\"Name\",\"contains\",\"BERG\"],\"and\",[\"Created\",\">=\",\"2024/01/01 00:00:00\"]]");
            string sort = Uri.EscapeDataString("[{\"selector\":\"Name\",\"desc\":true}]");
            DataSourceLoadOptions options = Bind($"skip=1&take=1&requireTotalCount=true&filter={filter}&sort={sort}");

            LoadResult result = DataSourceLoader.Load(Rows, options);

            // Anna Berg and Carla Berger match; sorted descending Carla comes first, the second page holds Anna.
            Assert.Equal(2, result.TotalCount);
            Assert.Equal(new[] { 1 }, Ids(result));
            string json = JsonConvert.SerializeObject(result);
            Assert.Contains("\"totalCount\":2", json);
            Assert.Contains("\"data\":[", json);
        }

        [Theory]
        [InlineData("[\"!\",[\"Name\",\"startswith\",\"b\"]]", new[] { 1, 3, 4, 5 })]        // negation, null name kept
        [InlineData("[[\"Id\",1],\"or\",[\"Id\",\"=\",5]]", new[] { 1, 5 })]                 // shorthand equals, "or"
        [InlineData("[[\"Kind\",\">\",1],[\"Kind\",\"<>\",\"High\"]]", new[] { 3, 5 })]       // enum by number and by name, implicit "and"
        [InlineData("[\"Created\",\"=\",null]", new[] { 3 })]                                 // nullable member against null
        [InlineData("[\"Id\",\"=\",null]", new int[0])]                                       // non-nullable member against null
        [InlineData("[\"Name\",\"notcontains\",\"berg\"]", new[] { 2, 3 })]
        [InlineData("[\"Name\",\"<\",\"BERND\"]", new[] { 1, 3 })]                            // text order ignores case; null sorts first
        public void Filter_ArrayForms(string filterJson, int[] expected)
        {
            DataSourceLoadOptions options = Bind("filter=" + Uri.EscapeDataString(filterJson) + "&sort=" + Uri.EscapeDataString("[\"Id\"]"));

            LoadResult result = DataSourceLoader.Load(Rows, options);

            Assert.Equal(expected, Ids(result));
            Assert.DoesNotContain("totalCount", JsonConvert.SerializeObject(result));
        }

        [Fact]
        public void Filter_MixedJoinersOnOneLevel_AreRefused()
        {
            DataSourceLoadOptions options = Bind("filter=" + Uri.EscapeDataString("[[\"Id\",1],\"or\",[\"Id\",2],\"and\",[\"Id\",3]]"));

            Assert.Throws<FormatException>(() => DataSourceLoader.Load(Rows, options));
        }
    }
}
