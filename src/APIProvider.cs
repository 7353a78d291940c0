/*
 * Wraps one shared HttpClient to send blocking GET requests, JSON POST requests and multipart
 * image uploads, and turns each reply into a caller-chosen result type. Each method waits on the
 * async call through .Result, deserializes a successful body with Json.NET, and sets Success, and
 * sometimes Error, through BaseResponse. HTTP failures, gateway timeouts and exceptions come back
 * as failed results, not as thrown exceptions. Get and Post hold a lock on the client for the
 * whole call, while Upload locks it only around each send.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;
namespace Chronos
{
    public class APIProvider : IAPIProvider
    {
        /// <summary>
        /// Created once and used by every call, so its default headers and timeout apply to all
        /// three methods. The methods lock on this instance because Post rewrites its
        /// DefaultRequestHeaders.
        /// </summary>
        private HttpClient _httpClient;

        public APIProvider()
        {
            _httpClient = new HttpClient();
            // 100000 ms is 100 seconds. A request that runs longer throws from .Result, and each
            // method's catch turns that into a failed result.
            _httpClient.Timeout = TimeSpan.FromMilliseconds(100000);
        }

        /// <summary>
        /// Sends a GET with optional per-request headers. The success path casts the result to
        /// BaseResponse, so TResultObject has to be BaseResponse or derive from it.
        /// </summary>
        public TResultObject Get<TResultObject>(string url, Dictionary<string, string> headers) where TResultObject : class,new()
        {
            // Serialises this call with Post, which clears and rebuilds the client's default
            // headers.
            lock (_httpClient) {
                try
                {

                    // Normalises and escapes the address. A relative, malformed or null URL throws
                    // here, and the catch below returns a failure.
                    url = new Uri(url).AbsoluteUri;
                    var request = new HttpRequestMessage(HttpMethod.Get, url);
                    // A null dictionary means no extra headers. Headers go on this request only
                    // and leave the client defaults alone, and any header the collection refuses
                    // is dropped without an error.
                    if (headers != null)
                        foreach (var header in headers)
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    // .Result blocks until the reply arrives, and a transport error is thrown here
                    // as an exception.
                    var response = _httpClient.SendAsync(request).Result;
                    // A 504 is thrown only so that the catch below builds the failure result, and
                    // the message text is not kept.
                    if (response !=null && response.StatusCode ==System.Net.HttpStatusCode.GatewayTimeout)
                    {
                        throw new Exception("Network is unreachable");
                    }

                    // Any other non-2xx status also fails, with no Error text set.
                    if (response.IsSuccessStatusCode)
                    {
                        // If the body is empty, Json.NET returns null and the Success write on the
                        // next line throws. The catch then reports failure.
                        TResultObject result = JsonConvert.DeserializeObject<TResultObject>(response.Content.ReadAsStringAsync().Result);
                        (result as BaseResponse).Success = true;
                        return result;
                    }

                    // The as-cast gives a non-null object only when TResultObject is BaseResponse
                    // itself or one of its base types.
                    return new BaseResponse() { Success = false } as TResultObject;


                }
                catch(Exception)
                {
                    return new BaseResponse() { Success = false } as TResultObject;
                }

            }
        }




        /// <summary>
        /// Posts body as JSON and deserializes a 2xx reply into TResultObject. Failures report the
        /// reason phrase, the exception message or "Time Out" in Error.
        /// </summary>
        public TResultObject Post<TResultObject>(string url, string body) where TResultObject : class,new()
        {
            lock (_httpClient)
            {
                // Created before the request so the non-success branch has an instance to mark.
                // This is why the new() constraint is needed.
                TResultObject res = new TResultObject();
                try
                {





                    // Built once and handed to every attempt of the loop below.
                    HttpContent content = new StringContent(body, Encoding.UTF8, "application/json");
                    HttpResponseMessage response = null;
                    // Changes to the defaults apply to every later request the shared client
                    // sends, including Get and Upload, until the next Post rewrites them.
                    _httpClient.DefaultRequestHeaders.Clear();
                    _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
                    // The first non-null response ends the loop. A 504 returns a "Time Out"
                    // failure at once, any other status breaks out, and only a null response leads
                    // to another attempt, up to three in all.
                    for (int i = 1; i <= 3; i++)
                    {

                        var resp = _httpClient.PostAsync(url, content).Result;
                        if (resp != null)
                        {
                            response = resp;
                            if (response.StatusCode != System.Net.HttpStatusCode.GatewayTimeout)
                            {
                                break;
                            }
                            else
                            {

                                return new BaseResponse()
                                {
                                    Error = "Time Out",
                                    Success=false
                                } as TResultObject;
                            }
                        }
                    }


                    /*resposne can also return HTML error messages
                     * for example when error occur it'll return HTML markup
                     * when we are trying to deserialise it will throw System.FormatException error:
                     * "Input string was not in a correct format."
                     */
                    if (response.IsSuccessStatusCode)
                    {


                        res = JsonConvert.DeserializeObject<TResultObject>(response.Content.ReadAsStringAsync().Result);
                        // Json.NET returns null for an empty body, so a new instance takes its
                        // place and Success can still be set.
                        if (res == null)
                        {
                            res = new TResultObject();
                        }
                        (res as BaseResponse).Success = true;
                    }
                    else
                    {
                        (res as BaseResponse).Success = false;
                        (res as BaseResponse).Error = response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    // The exception message becomes the Error text, but the object is returned
                    // only when the as-cast to TResultObject succeeds.
                    return new BaseResponse()
                    {
                        Success = false,
                        Error = e.Message
                    } as TResultObject;
                }
                return res;

            }
        }

        /// <summary>
        /// Sends the image as one multipart form part and deserializes the reply like Post. Its
        /// catch marks the existing result instance instead of building a BaseResponse, so the
        /// caller gets its own result type back.
        /// </summary>
        public TResultObject Upload<TResultObject>(string url, byte[] image) where TResultObject : class,new()
        {
            TResultObject res = new TResultObject();
            HttpResponseMessage response = null;
            try
            {

                // The boundary is "Upload----" followed by the current tick count, so two uploads
                // get different boundaries unless they start within the same tick.
                var boundary = "Upload----" + DateTime.Now.Ticks.ToString();
                var mpContent = new MultipartFormDataContent(boundary);
                var imageContent = new ByteArrayContent(image);

                // The generated Content-Type is swapped for one built by hand, so the header
                // carries the boundary exactly as written above.
                mpContent.Headers.Remove("Content-Type");
                mpContent.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary);
                // The form field is named "file", and the file name is "image" plus a new GUID
                // plus ".jpeg", whatever format the bytes are in.
                mpContent.Add(imageContent, "file", "image" + Guid.NewGuid().ToString() + ".jpeg");



                // Same exit rules as Post: the first non-null response ends the loop, and a 504
                // returns a "Time Out" result.
                for (int i = 1; i <= 3; i++)
                {

                    HttpResponseMessage resp;
                    // Only the send is locked, so the default headers left by the last Post are
                    // sent with the upload.
                    lock (_httpClient)
                        resp = _httpClient.PostAsync(url, mpContent).Result;
                    if (resp != null)
                    {
                        response = resp;
                        if (response.StatusCode != System.Net.HttpStatusCode.GatewayTimeout)
                        {
                            break;
                        }
                        else
                        {

                            return new BaseResponse()
                            {
                                Error = "Time Out",
                                Success = false
                            } as TResultObject;
                        }
                    }
                }

                if (response.IsSuccessStatusCode)
                {


                    // If this deserialization throws, res is still the instance created at the
                    // start, and the catch marks it failed.
                    res = JsonConvert.DeserializeObject<TResultObject>(response.Content.ReadAsStringAsync().Result);
                    if (res == null)
                    {
                        res = new TResultObject();
                    }
                    (res as BaseResponse).Success = true;
                }
                else
                {
                    (res as BaseResponse).Success = false;
                    (res as BaseResponse).Error = response.ReasonPhrase;
                }

            }
            catch (Exception e)
            {
                (res as BaseResponse).Success = false;
                (res as BaseResponse).Error = e.Message;
            }

            return res;
        }
    }
}
