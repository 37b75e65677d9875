namespace Microsoft.Tools.WindowsDevicePortal.RSCT
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Runtime.Serialization;

    /// <summary>
    /// Device portal exceptions are thrown when they are unable to communicate with a Windows device.
    /// </summary>
    [Serializable]
    public class DevicePortalException : Exception
    {
        /// <summary>
        /// The chained constructor first sets Reason from errorResponse.Reason, and the body then
        /// replaces it with the fields below. errorResponse must not be null, because the chain
        /// call reads it before the body runs.
        /// </summary>
        public DevicePortalException(HttpStatusCode statusCode, HttpErrorResponse errorResponse, Uri requestUri = null, string message = "", Exception innerException = null)
            : this(statusCode, errorResponse.Reason, requestUri, message, innerException)
        {
            HResult = errorResponse.ErrorCode;
            Reason = errorResponse.ErrorMessage;

            // A zero ErrorCode counts as absent, so Code is used instead. For example, ErrorCode 0
            // and Code 5 give HResult 5.
            if (HResult == 0)
            {
                HResult = errorResponse.Code;
            }

            // An empty ErrorMessage falls back to the plain Reason field.
            if (string.IsNullOrEmpty(Reason))
            {
                Reason = errorResponse.Reason;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicePortalException"/> class.
        /// </summary>
        /// <param name="statusCode">The status code reported with the error.</param>
        /// <param name="reason">The reason describing the error.</param>
        /// <param name="requestUri">The URI to which the failed request was sent.</param>
        /// <param name="message">The thrown message.</param>
        /// <param name="innerException">The innerException associated with the thrown message.</param>
        public DevicePortalException(HttpStatusCode statusCode, string reason, Uri requestUri = null, string message = "", Exception innerException = null)
            : base(message, innerException)
        {
            // No response body is read here, so HResult keeps the base Exception default.
            StatusCode = statusCode;
            Reason = reason;
            RequestUri = requestUri;
        }

        /// <summary>
        /// Gets the status code reported with the thrown exception.
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; }

        /// <summary>
        /// Gets the reason describing the failure.
        /// </summary>
        public string Reason { get; private set; }

        /// <summary>
        /// Gets the URI to which the failed request was sent.
        /// </summary>
        public Uri RequestUri { get; private set; }

        /// <summary>
        /// Create a new instance of the <see cref="DevicePortalException"/> class.
        /// </summary>
        /// <param name="responseMessage">The response message, if any.</param>
        /// <param name="message">The thrown message.</param>
        /// <param name="innerException">The innerException associated with the thrown message.</param>
        /// <returns>A new instance of <see cref="DevicePortalException"/>.</returns>
        public static async Task<DevicePortalException> CreateAsync(HttpResponseMessage responseMessage, string message = "", Exception innerException = null)
        {
            // The exception is built from the status line first, so it can still be returned if
            // reading the body fails. RequestUri is null when the response has no request message.
            var error = new DevicePortalException(responseMessage.StatusCode,
                                                  responseMessage.ReasonPhrase,
                                                  ((responseMessage.RequestMessage == null) ? null : responseMessage.RequestMessage.RequestUri),
                                                  message,
                                                  innerException);
            // Any failure while reading or parsing the body is dropped. The caller always gets the
            // exception built above.
            try
            {
                if (responseMessage.Content != null)
                {
                    Stream dataStream = null;
                    // Disposing the content releases the response body. Copying it into a
                    // MemoryStream first keeps the bytes readable after the using block.
                    using (var content = responseMessage.Content)
                    {
                        dataStream = new MemoryStream();
                        await content.CopyToAsync(dataStream).ConfigureAwait(false);
                        // The position is rewound so the JSON reader starts at the first byte.
                        dataStream.Position = 0;
                    }

                    if (dataStream != null)
                    {
                        // A null result leaves the status-line values in place.
                        var errorResponse = DevicePortal.ReadJsonStream<HttpErrorResponse>(dataStream);
                        if (errorResponse != null)
                        {
                            error.HResult = errorResponse.ErrorCode;
                            error.Reason = errorResponse.ErrorMessage;

                            // These are the same fallback rules as the constructor that takes an
                            // HttpErrorResponse.
                            if (error.HResult == 0)
                            {
                                error.HResult = errorResponse.Code;
                            }

                            if (string.IsNullOrEmpty(error.Reason))
                            {
                                error.Reason = errorResponse.Reason;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // swallow exception
            }

            return error;
        }
        
        /// <summary>
        /// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        [System.Security.SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// The default error response.
        /// </summary>
        [DataContractAttribute]
        public class HttpErrorResponse
        {
            /// <summary>
            /// Gets the error code.
            /// </summary>
            [DataMember(Name = "ErrorCode")]
            public int ErrorCode { get; private set; }

            /// <summary>
            /// Gets the code describing the error.
            /// </summary>
            [DataMember(Name = "Code")]
            public int Code { get; private set; }

            /// <summary>
            /// Gets the error message.
            /// </summary>
            [DataMember(Name = "ErrorMessage")]
            public string ErrorMessage { get; private set; }

            /// <summary>
            /// Gets the reason.
            /// </summary>
            [DataMember(Name = "Reason")]
            public string Reason { get; private set; }

            /// <summary>
            /// Gets a value indicating whether the remote command was successful.
            /// </summary>
            [DataMember(Name = "Success")]
            public bool Success { get; private set; }
        }
    }
}
