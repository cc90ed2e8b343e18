/*
 * Sends one bundle as XML text to the server's bimobjects/upload/bundle endpoint and reads the
 * JSON reply into a BundleResponse. The address, key and token come from the context. Each call
 * blocks until the reply arrives.
 */
using VelbeRex;
using VelbeRex.Common;
using VelbeRex.Core.Domain.SmartDownload;
using VelbeRex.Utilities;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;

namespace newSDK
{
    class BundleUploader
    {
        private IContext _context;
        private ILogger _logger;

        public BundleUploader(IContext context, ILogger logger)
        {
            _context = context;
            _logger = logger;
        }

        public BundleResponse UploadBundleAsync(SMBundleV4 SMBundle)
        {
            var httpClient = new HttpClient();

            // Bundles carry every media file as Base64, so a single request can run long; the
            // limit here is two hours.
            httpClient.Timeout = TimeSpan.FromHours(2);
            httpClient.BaseAddress = new Uri(_context.GetBaseApiUrl());
            httpClient.DefaultRequestHeaders.Add("Api-Key", _context.GetApiKey());
            httpClient.DefaultRequestHeaders.Add("AppVersion", "3.5.2");
            httpClient.DefaultRequestHeaders.Add("AppName", "BACEngine");
            HttpContent content = new StringContent(SerializeBundle(SMBundle), Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage(HttpMethod.Post, "bimobjects/upload/bundle");
            // Authorization is set on this request, while the other headers are defaults on this
            // client, which is created and disposed on each call.
            request.Headers.Add("Authorization", "Bearer " + _context.GetToken());
            request.Content = content;
            // The reply body is deserialized whatever its HTTP status. ScanFolderAsync then judges
            // success from the Code field.
            var response = httpClient.SendAsync(request).GetAwaiter().GetResult();
            var finalResponse = DeserializeJsonResponse<BundleResponse>(response);

            httpClient.Dispose();

            return finalResponse;
        }

        public string SerializeBundle(SMBundleV4 bundle)
        {
            var textWriter = new StringWriterUtf8();
            // The constructor type does not affect the output, because CustomXmlSerializer uses
            // the runtime SMBundleV4 and its cached serializer that omits IgnoreErrors.
            var serializer = new CustomXmlSerializer(typeof(SMBundle));

            serializer.Serialize(textWriter, bundle);

            return textWriter.ToString();
        }

        /// <summary>
        /// Logs the raw reply either way. On a parsing exception it returns default(T), which is
        /// null for BundleResponse, and the caller treats that as a failed upload.
        /// </summary>
        private T DeserializeJsonResponse<T>(HttpResponseMessage response)
        {
            string resultRequest = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            try
            {
                T upload = JsonConvert.DeserializeObject<T>(resultRequest);
                // write log if ok
                _logger?.AddLogMessage("response from sending Bundle :" + resultRequest);

                return upload;
            }
            catch (Exception)
            {
                // write error if not ok
                _logger?.AddLogError("Error sending Bundle :" + resultRequest);
                return default(T);
            }
        }
    }
}
