/*
 * Builds one readable string from an Entity Framework validation exception by appending each
 * failing entity's type name and state, followed by its property errors.
 */
using System.Data.Entity.Validation;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public static class DbEntityValidationExceptionExtension
    {
        public static string DetailedMessage(this DbEntityValidationException exc)
        {
            var result = exc.Message + "\n";
            foreach (var eve in exc.EntityValidationErrors)
            {
                // Only the exception message ends with a newline. Entity headers and property
                // errors are concatenated without separators, so all entity details run together
                // on one line.
                result += string.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:", eve.Entry.Entity.GetType().Name, eve.Entry.State);
                foreach (var ve in eve.ValidationErrors)
                {
                    result += string.Format("- Property: \"{0}\", Error: \"{1}\"", ve.PropertyName, ve.ErrorMessage);
                }
            }
            return result;
        }
    }
}
