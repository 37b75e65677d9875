/*
 * Turns an error code into its text by prefixing "Err_", then using reflection to find and invoke
 * a method named "get_" plus that name on TextResource. The int overload converts the number to a
 * string and takes the same path, and any failure yields an empty string.
 */
using System.Linq;
using System.Reflection;
namespace Brabenia.TimeCard.Language
{
    public class ErrorCodeConverter : IErrorCodeConverter
    {
        /// <summary>
        /// エラーコードからエラーテキストを返却
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public string GetErrorTextFromCode(string errorCode)
        {
            return GetErrorTextFromResourceName("Err_" + errorCode);
        }

        /// <summary>
        /// エラーコードからエラーテキストを返却
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public string GetErrorTextFromCode(int errorCode)
        {
            // For example, 200001 becomes the resource name "Err_200001".
            return GetErrorTextFromCode(errorCode.ToString());
        }

        /// <summary>
        /// リソース名からエラーテキストを返却
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public string GetErrorTextFromResourceName(string resourceName)
        {
            try
            {
                object[] hoge = new object[0];
                var _methods = typeof(TextResource).GetRuntimeMethods().ToList();
                // If no method matches, FirstOrDefault gives null and Invoke throws. An unknown
                // code therefore lands in the catch and returns an empty string.
                return (string)_methods.Where(x => x.Name.Equals("get_" + resourceName)).FirstOrDefault().Invoke(_methods, hoge);
            }
            catch
            {
                return "";
            }
        }
    }
}
