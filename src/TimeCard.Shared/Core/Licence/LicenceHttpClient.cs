/*
 * Sends licence activation, token renewal, test-licence activation and enterprise data changes to
 * a licence server as JSON POST requests. Each public method builds a fresh HttpClient through
 * GetLicenceServerHttpClient, which reads proxy and server-address settings from
 * ApplicationProperties and adds Basic authentication and a JSON Accept header. The client and
 * response are disposed after every call. HttpClientExtension serializes request bodies and
 * deserializes response bodies with Newtonsoft.Json. A 409 Conflict becomes
 * Http409ConfictException, other non-success statuses throw from EnsureSuccessStatusCode, and
 * every exception inside the call is logged and then rethrown to the caller.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using TcCore.Licence;

namespace Brabenia.TimeCard.Core.Licence
{
    /// <summary>
    /// Stateless apart from its static fields, so the four async calls can run concurrently, each
    /// with its own HttpClient.
    /// </summary>
    public class LicenceHttpClient
    {
        private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared by every call to GetLicenceServerHttpClient, so client setup runs one at a time
        /// across threads.
        /// </summary>
        private static readonly object lockobj = new object();

        /// <summary>
        /// Used only as the fallback server address when the LicenceServerUrl setting is absent.
        /// </summary>
        public static readonly string baseurl = "https://license01.vendor.example/";
        /// <summary>
        /// Username and Password are the fixed credentials sent in the Basic Authorization header
        /// of every request.
        /// </summary>
        private static readonly string Username = "PublicLicenceUser";
        private static readonly string Password = "<LICENCE_SERVER_PASSWORD>";


        /// <summary>
        /// Callers own the returned client and must dispose it, as each public method does with a
        /// using block.
        /// </summary>
        private static HttpClient GetLicenceServerHttpClient()
        {
            lock (lockobj)
            {
                // The |= adds TLS 1.1 and 1.2 to whatever protocols are already enabled, and the
                // setting is process-wide. That global mutation is one reason the setup is under
                // the lock.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                HttpClient res = null;

                // Settings are re-read on every call, so proxy or server-address changes take
                // effect on the next request without a restart.
                Core.ApplicationProperties applicationProperties = new ApplicationProperties();

                string proxyaddress = applicationProperties.Get(Settings.ProxyHost, null);
                string proxyport = applicationProperties.Get(Settings.ProxyPort, null);

                // A proxy is used only when both host and port are set. If either is missing, the
                // client connects directly.
                if (proxyaddress != null && proxyport != null)
                {
                    try
                    {
                        HttpClientHandler Handler = new HttpClientHandler() { UseProxy = true };
                        // int.Parse throws on a non-numeric port such as "80a". The catch then
                        // logs it and falls back to a client with no proxy, so the request still
                        // goes out directly.
                        Handler.Proxy = new WebProxy(proxyaddress, int.Parse(proxyport));
                        string proxyusername = applicationProperties.Get(Settings.ProxyUsername, null);
                        string proxypassword = applicationProperties.Get(Settings.ProxyPassword, null);
                        // Credentials are attached only when both username and password are set.
                        // Otherwise the proxy is used without authentication.
                        if (proxyusername != null && proxypassword != null)
                        {
                            Handler.Proxy.Credentials = new NetworkCredential(proxyusername, proxypassword);
                        }
                        res = new HttpClient(Handler);
                    }
                    catch (Exception exc)
                    {
                        log.Fatal(exc);
                        res = new HttpClient();
                    }
                }
                else
                {
                    res = new HttpClient();
                }

                res.BaseAddress = new Uri(applicationProperties.Get(Settings.LicenceServerUrl, baseurl));
                // 10 min
                res.Timeout = TimeSpan.FromMinutes(10);

                res.DefaultRequestHeaders.Accept.Clear();
                // The header value is the Base64 of the UTF-8 bytes of "Username:Password".
                res.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(Username + ":" + Password)));
                res.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                return res;
            }
        }

        /// <summary>
        /// The 409 exception is thrown inside the try, so it also passes through the catch, gets
        /// logged and reaches the caller unchanged in type.
        /// </summary>
        public static async Task<LicenceDataContracts.ActivationResult> ActivateLicencesAsync(LicenceDataContracts.ActivationInput4 input)
        {
            LicenceDataContracts.ActivationResult tokenResult = null;

            try
            {
                using (var client = GetLicenceServerHttpClient())
                {
                    using (var response = await client.PostAsJsonAsync("DefaultApi/Activation/Activate4", input))
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
                        {
                            throw new TcCore.Licence.Http409ConfictException();
                        }
                        // Runs after the Conflict check, so a 409 never surfaces as a generic
                        // HttpRequestException.
                        response.EnsureSuccessStatusCode();

                        tokenResult = await response.Content.ReadAsAsync<LicenceDataContracts.ActivationResult>();
                        return tokenResult;
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the inner exception when there is one, together with the request serialized
                // to JSON, so failures can be matched to their input.
                log.Debug(e.InnerException ?? e, Newtonsoft.Json.JsonConvert.SerializeObject(input));
                log.Debug(e.InnerException ?? e, Newtonsoft.Json.JsonConvert.SerializeObject(tokenResult));
                // This method logs the whole exception serialized as JSON. The other three methods
                // log the exception object itself.
                log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(e));
                throw e;
            }
        }

        /// <summary>
        /// Same flow as ActivateLicencesAsync, posting to the token renewal endpoint and reading a
        /// RenewTokenResultWithRegdata.
        /// </summary>
        public static async Task<global::Licence.Responses.RenewTokenResultWithRegdata> RenewTokenAsync(LicenceDataContracts.RenewTokenInput5 input)
        {
            global::Licence.Responses.RenewTokenResultWithRegdata tokenResult = null;

            try
            {
                using (var client = GetLicenceServerHttpClient())
                {
                    using (var response = await client.PostAsJsonAsync("DefaultApi/Token/Renew6", input))
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
                        {
                            throw new TcCore.Licence.Http409ConfictException();
                        }
                        response.EnsureSuccessStatusCode();

                        tokenResult = await response.Content.ReadAsAsync<global::Licence.Responses.RenewTokenResultWithRegdata>();
                        return tokenResult;
                    }
                }
            }
            catch (Exception e)
            {
                log.Debug(e.InnerException ?? e, Newtonsoft.Json.JsonConvert.SerializeObject(input));
                log.Debug(e.InnerException ?? e, Newtonsoft.Json.JsonConvert.SerializeObject(tokenResult));
                log.Fatal(e.InnerException ?? e);
                throw e;
            }
        }

        /// <summary>
        /// Same flow as ActivateLicencesAsync, posting to the test-licence endpoint and returning
        /// the same ActivationResult type.
        /// </summary>
        public static async Task<LicenceDataContracts.ActivationResult> ActivateTestLicenceAsync(LicenceDataContracts.ActivationTestLicenceInput2 input)
        {
            LicenceDataContracts.ActivationResult result = null;

            try
            {
                using (var client = GetLicenceServerHttpClient())
                {
                    using (var response = await client.PostAsJsonAsync("DefaultApi/Activation/ActivateTestLicence2", input))
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
                        {
                            throw new TcCore.Licence.Http409ConfictException();
                        }
                        response.EnsureSuccessStatusCode();

                        result = await response.Content.ReadAsAsync<LicenceDataContracts.ActivationResult>();
                        return result;
                    }
                }
            }
            catch (Exception e)
            {
                log.Debug(e.InnerException ?? e, Newtonsoft.Json.JsonConvert.SerializeObject(input));
                log.Debug(e.InnerException ?? e, Newtonsoft.Json.JsonConvert.SerializeObject(result));
                log.Fatal(e.InnerException ?? e);
                throw e;
            }
        }

        /// <summary>
        /// Same flow again, posting enterprise data changes and reading a ChangeDataResult.
        /// </summary>
        public static async Task<PublicActivationWebApi.Responses.ChangeDataResult> ChangeDataAsync(PublicActivationWebApi.Requests.ChangeDataInput2 input)
        {
            PublicActivationWebApi.Responses.ChangeDataResult result = null;

            try
            {
                using (var client = GetLicenceServerHttpClient())
                {
                    using (var response = await client.PostAsJsonAsync("DefaultApi/Enterprise/ChangeData5", input))
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
                        {
                            throw new TcCore.Licence.Http409ConfictException();
                        }
                        response.EnsureSuccessStatusCode();

                        result = await response.Content.ReadAsAsync<PublicActivationWebApi.Responses.ChangeDataResult>();
                        return result;
                    }
                }
            }
            catch (Exception e)
            {
                log.Debug(e.InnerException ?? e, Newtonsoft.Json.JsonConvert.SerializeObject(input));
                log.Debug(e.InnerException ?? e, Newtonsoft.Json.JsonConvert.SerializeObject(result));
                log.Fatal(e.InnerException ?? e);
                throw e;
            }
        }

    }

    public static class HttpClientExtension
    {
        /// <summary>
        /// Defined here instead of taken from System.Net.Http.Formatting, so the JSON is always
        /// produced by Newtonsoft.Json with its default settings.
        /// </summary>
        public static async Task<HttpResponseMessage> PostAsJsonAsync<TModel>(this HttpClient client, string requestUrl, TModel model)
        {
            // Indented formatting changes only whitespace, so the body the server receives is the
            // same data either way.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(model, Newtonsoft.Json.Formatting.Indented);
            var stringContent = new StringContent(json, Encoding.UTF8, "application/json");

            return await client.PostAsync(requestUrl, stringContent);
        }

        /// <summary>
        /// Reads the whole body into a string before parsing, so the entire response is held in
        /// memory.
        /// </summary>
        public static async Task<T> ReadAsAsync<T>(this HttpContent content)
        {
            string contentstring = await content.ReadAsStringAsync();
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(contentstring);
        }
    }
}
