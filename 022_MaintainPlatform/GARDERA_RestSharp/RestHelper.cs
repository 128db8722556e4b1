// GARDERA_RestSharp.RestHelper (own code): sends a platform request through RestSharp 106 and
// reads the reply envelope.
using System;
using System.Collections.Generic;
using MaintainPlatform.Json;
using Newtonsoft.Json;
using RestSharp;

namespace GARDERA_RestSharp
{
    /// <summary>
    /// Name/value pairs sent as the query string (GET, DELETE) or as form fields (POST, PUT).
    /// </summary>
    public class RestParameter
    {
        /// <summary>
        /// Keeps insertion order and allows repeated names, each sent as its own parameter.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _items = new List<KeyValuePair<string, string>>();

        public void Add(string name, string value)
        {
            _items.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// Read by RestHelper.CreateRequest to copy each pair into the request.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, string>> Items
        {
            get { return _items; }
        }
    }

    /// <summary>
    /// Each verb builds a request carrying the optional token and sends it synchronously through
    /// the given client; the result is never null, and every failure arrives as a Meta with a
    /// nonzero code.
    /// </summary>
    public static class RestHelper
    {
        public static WebServiceResponse<T> Get<T>(RestClient client, string token, string url, RestParameter parameter)
        {
            return Execute<T>(client, CreateRequest(token, url, Method.GET, parameter));
        }

        public static WebServiceResponse<T> Post<T>(RestClient client, string token, string url, RestParameter parameter)
        {
            return Execute<T>(client, CreateRequest(token, url, Method.POST, parameter));
        }

        /// <summary>
        /// The body is serialised to JSON by Newtonsoft and sent as the request body; a null body
        /// is sent as the text null.
        /// </summary>
        public static WebServiceResponse<TResp> Post<TResp, TBody>(RestClient client, string token, string url, TBody body)
        {
            return Execute<TResp>(client, CreateRequest(token, url, Method.POST, body));
        }

        public static WebServiceResponse<T> Put<T>(RestClient client, string token, string url, RestParameter parameter)
        {
            return Execute<T>(client, CreateRequest(token, url, Method.PUT, parameter));
        }

        public static WebServiceResponse<TResp> Put<TResp, TBody>(RestClient client, string token, string url, TBody body)
        {
            return Execute<TResp>(client, CreateRequest(token, url, Method.PUT, body));
        }

        public static WebServiceResponse<T> Delete<T>(RestClient client, string token, string url, RestParameter parameter)
        {
            return Execute<T>(client, CreateRequest(token, url, Method.DELETE, parameter));
        }

        private static RestRequest CreateRequest(string token, string url, Method method, RestParameter parameter)
        {
            var request = CreateRequest(token, url, method);
            // A null parameter sends the request with no query or form fields.
            if (parameter != null)
            {
                foreach (var item in parameter.Items)
                {
                    request.AddParameter(item.Key, item.Value);
                }
            }
            return request;
        }

        private static RestRequest CreateRequest<TBody>(string token, string url, Method method, TBody body)
        {
            var request = CreateRequest(token, url, method);
            // With ParameterType.RequestBody, RestSharp 106 uses the parameter name as the body's
            // content type.
            request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            return request;
        }

        private static RestRequest CreateRequest(string token, string url, Method method)
        {
            var request = new RestRequest(url, method);
            // The token is sent verbatim, with no scheme prefix; a null or empty token sends no
            // Authorization header.
            if (!string.IsNullOrEmpty(token))
            {
                request.AddHeader(RestCode.Authorization, token);
            }
            return request;
        }

        /// <summary>
        /// No reply gives REST_ERR_RESP_TIMEOUT; a reply that is not the envelope gives the HTTP
        /// status code with its description.
        /// </summary>
        private static WebServiceResponse<T> Execute<T>(RestClient client, IRestRequest request)
        {
            var response = client.Execute(request);
            // Any status other than Completed means no HTTP reply arrived; the message is the
            // exception's text, or otherwise the status name such as TimedOut.
            if (response.ResponseStatus != ResponseStatus.Completed)
            {
                return Failure<T>(RestException.REST_ERR_RESP_TIMEOUT,
                    response.ErrorException != null ? response.ErrorException.Message : response.ResponseStatus.ToString());
            }
            try
            {
                // Newtonsoft matches property names case-insensitively, so "meta" and "data" fill
                // Meta and Data; an empty body deserialises to null and falls through.
                var envelope = JsonConvert.DeserializeObject<WebServiceResponse<T>>(response.Content);
                if (envelope != null && envelope.Meta != null)
                {
                    // A platform code such as 701, the expired-token code in RestCode.HttpCode, is
                    // returned unchanged for the caller to act on.
                    return envelope;
                }
            }
            catch (JsonException)
            {
            }
            // Malformed or foreign content, such as an HTML error page on a 502, gives code 502
            // with "Bad Gateway"; a 200 reply without meta gives code 200, which IsResponseOk
            // rejects.
            return Failure<T>((int)response.StatusCode, response.StatusDescription);
        }

        private static WebServiceResponse<T> Failure<T>(int code, string message)
        {
            // Data is left at its default value.
            return new WebServiceResponse<T> { Meta = new MetaJson { Code = code, Message = message } };
        }
    }
}
