// Stand-in for the catalogue platform's web API: the bundle upload (POST {server}/api/bimobjects/upload/bundle)
// that newSDK's BundleUploader sends. It stores each bundle in the catalogue folder the engine stand-in reads
// and answers in BundleResponse's JSON with the ids it assigned.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using BACManaged;
using Newtonsoft.Json;
using VelbeRex.Common;
using VelbeRex.Core.Domain.SmartDownload;

namespace PlatformServer
{
    /// <summary>
    /// HttpListener on 127.0.0.1 that handles one request at a time on its own thread, so catalogue
    /// ids are assigned in order.
    /// </summary>
    public class UploadServer : IDisposable
    {
        public const string UploadPath = "/api/bimobjects/upload/bundle";

        private readonly HttpListener _listener = new HttpListener();
        private Thread _thread;

        /// <summary>
        /// Address to write into the registry value Context reads (…\v4\other\server).
        /// </summary>
        public string BaseUrl { get; }
        public string CatalogueFolder { get; }

        /// <summary>
        /// Port 0 picks a free port. A null data folder means VELBEREX_ENGINE_DATA, else
        /// %APPDATA%\VelbeRex\EngineStandIn, as for the engine stand-in.
        /// </summary>
        public UploadServer(int port, string dataFolder = null)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://" + IPAddress.Loopback + ":" + port;
            CatalogueFolder = Path.Combine(dataFolder ?? Catalogue.FindDataFolder(), "catalogue");
            _listener.Prefixes.Add(BaseUrl + "/");
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true };
            _thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed.
                    return;
                }
                BundleResponse response;
                if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != UploadPath)
                {
                    response = new BundleResponse { Code = 404, Message = "No such service: " + context.Request.Url.AbsolutePath };
                }
                else
                {
                    try
                    {
                        using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                            response = Store(reader.ReadToEnd());
                    }
                    catch (Exception e)
                    {
                        response = new BundleResponse { Code = 500, Message = e.Message };
                    }
                }
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> " + response.Code + " " + response.Message);
                byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
                context.Response.StatusCode = response.Code;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Stores the bundle in the catalogue through the engine stand-in's Catalogue.Store, which
        /// assigns the missing ids and writes each model, photo and document beside bundle.xml.
        /// </summary>
        private BundleResponse Store(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SMBundleV4));
            SMBundleV4 bundle;
            try
            {
                bundle = (SMBundleV4)serializer.Deserialize(new StringReader(xml));
            }
            catch (InvalidOperationException e)
            {
                return new BundleResponse { Code = 400, Message = "Unreadable bundle: " + (e.InnerException ?? e).Message };
            }
            SMBimObjectV4 obj = bundle.BimObject;
            if (obj == null || string.IsNullOrWhiteSpace(obj.Definitions.FirstOrDefault()?.Name))
                return new BundleResponse { Code = 400, Message = "The object has no definition name" };

            // Name and content of every file, in the order they are written.
            List<KeyValuePair<string, string>> files = obj.Files.Select(m => new KeyValuePair<string, string>(m.Name, m.Content))
                .Concat(obj.Photos.Select(p => new KeyValuePair<string, string>(p.Name, p.Content)))
                .Concat(obj.Documents.Select(d => new KeyValuePair<string, string>(d.Name, d.Content))).ToList();
            if (files.Any(f => string.IsNullOrEmpty(f.Key) || f.Key != Path.GetFileName(f.Key)))
                return new BundleResponse { Code = 400, Message = "A file of the object has no plain file name" };
            // The files lie side by side, so two of one name would overwrite each other.
            string twice = files.GroupBy(f => f.Key, StringComparer.OrdinalIgnoreCase).FirstOrDefault(g => g.Count() > 1)?.Key;
            if (twice != null)
                return new BundleResponse { Code = 409, Message = "Two files of the object are named " + twice };
            if (string.IsNullOrEmpty(obj.Revision))
                obj.Revision = "1";

            // An upload with the id of a stored object replaces it.
            string folder = Path.Combine(CatalogueFolder, obj.Id.ToString());
            if (obj.Id > 0 && Directory.Exists(folder))
                Directory.Delete(folder, true);
            Catalogue.Store(CatalogueFolder, bundle, obj.Id, null);

            return new BundleResponse
            {
                Code = 200,
                Message = "ok",
                BimObjectId = obj.Id,
                Variants = obj.Variants.Select(v => new VariantDetail { VariantId = v.Id, VariantValue = v.Name }).ToList(),
                Models = obj.Files.Select(m => new ModelDetail { ModelId = int.Parse(m.Id), ModelName = m.Name }).ToList(),
                Revision = new Revision { Number = obj.Revision, Comment = "" }
            };
        }
    }
}
