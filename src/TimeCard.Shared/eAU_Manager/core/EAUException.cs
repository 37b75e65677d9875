using System;
using System.Data.Entity.Validation;
using System.Text;

namespace eAU_Manager.core
{
    /// <summary>
    /// A fault of the eAU exchange (a failed core check of a record); and the text of any
    /// exception as the request generation and the response readers log it.
    /// </summary>
    public class EAUException : Exception
    {
        public EAUException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The message of the exception and of every inner exception, one per line, with the
        /// failed validations of an Entity Framework save (entity, property and message), so
        /// that a log line tells why a save was refused.
        /// </summary>
        public static string GetExceptionDetails(Exception ex)
        {
            if (ex == null)
                return string.Empty;

            StringBuilder text = new StringBuilder();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (text.Length > 0)
                    text.Append(Environment.NewLine);
                text.Append(e.Message);

                if (e is DbEntityValidationException validation)
                {
                    foreach (DbEntityValidationResult result in validation.EntityValidationErrors)
                    {
                        foreach (DbValidationError error in result.ValidationErrors)
                        {
                            text.Append(Environment.NewLine)
                                .Append(result.Entry.Entity.GetType().Name).Append('.')
                                .Append(error.PropertyName).Append(": ").Append(error.ErrorMessage);
                        }
                    }
                }
            }
            return text.ToString();
        }
    }
}
