using System.Data.Entity;
using System.Linq;
using System.Reflection;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.Extension {
    /// <summary>
    /// some utility static functions to database context stuff
    /// </summary>
    public static class CustomExtensions {
        /// <summary>
        /// Looked up by name with an empty parameter list, so it selects the generic Set overload.
        /// </summary>
        private static readonly MethodInfo SetMethod = typeof(DbContext).GetMethod("Set", System.Type.EmptyTypes);

        public static IQueryable Query(this DbContext context, System.Type entityType)
        {
            // Calls Set<T> for a type known only at run time; the result is not typed, so callers
            // cast elements themselves.
            return (IQueryable)SetMethod.MakeGenericMethod(entityType).Invoke(context, null);
        }
    }

    public class DbRestoratator
    {
        public DbRestoratator() {
        }
    }

    /// <summary>
    /// some additional static utilities
    /// </summary>
    public class ScalarFunction {
        /// <summary>
        /// The field is static, so each new ScalarFunction replaces the context for all instances.
        /// </summary>
        private static TIMECARDEntities context;

        /// <summary>
        /// stores the database context used by the functions
        /// </summary>
        /// <param name="con">
        /// a valid database contex {@TIMECARDEntities}
        /// </param>
        public ScalarFunction(TIMECARDEntities con) {
            context = con;
        }

        /// <summary>
        /// check wether connection to database exists or not
        /// <see cref="TIMECARDEntities"/> 
        /// </summary>
        /// <returns>
        /// true if connection if connection exists to database
        /// otherwise false
        /// </returns>
        public bool IsOnline() {
            try {
                // The shared context is not disposed here; its owner is responsible for that.
                // The database function has to return a string that Convert.ToBoolean accepts,
                // such as "True" or "False".
                return System.Convert.ToBoolean(context.Database.SqlQuery<string>("select IsOnline()").Single().ToString());
            }
            catch 
            { /** nothing to do*/ }

            // Any failure, whether connection, query or parse, is reported as offline.
            return false;
        }
    }
}
