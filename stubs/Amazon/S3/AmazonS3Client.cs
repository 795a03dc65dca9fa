// Stand-in for Amazon.S3.AmazonS3Client (AWS SDK for Unity): anonymous path-style HTTP, callbacks posted to the main loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Amazon.Runtime;
using Amazon.S3.Model;
using UnityEngine;

namespace Amazon.S3
{
    public class AmazonS3Client : IAmazonS3
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly string _serviceUrl;

        public AmazonS3Client(AWSCredentials credentials, AmazonS3Config config)
        {
            _serviceUrl = (config.ServiceURL ?? "https://s3." + config.RegionEndpoint.SystemName + ".amazonaws.com").TrimEnd('/');
        }

        public void ListObjectsAsync(ListObjectsRequest request, AmazonServiceCallback<ListObjectsRequest, ListObjectsResponse> callback, AsyncOptions options = null)
        {
            var url = Url(request.BucketName, null) + "?prefix=" + Uri.EscapeDataString(request.Prefix ?? "");
            if (!string.IsNullOrEmpty(request.Delimiter))
            {
                url += "&delimiter=" + Uri.EscapeDataString(request.Delimiter);
            }

            Send(request, callback, options, url, async content =>
            {
                var root = XDocument.Parse(await content.ReadAsStringAsync()).Root;
                var response = new ListObjectsResponse();
                response.S3Objects.AddRange(Values(root, "Contents", "Key").OrderBy(k => k, StringComparer.Ordinal).Select(k => new S3Object { Key = k }));
                response.CommonPrefixes.AddRange(Values(root, "CommonPrefixes", "Prefix"));
                return response;
            });
        }

        public void GetObjectAsync(GetObjectRequest request, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback, AsyncOptions options = null)
        {
            Send(request, callback, options, Url(request.BucketName, request.Key), async content => new GetObjectResponse
            {
                Key = request.Key,
                ResponseStream = new MemoryStream(await content.ReadAsByteArrayAsync())
            });
        }

        private string Url(string bucket, string key)
        {
            var url = _serviceUrl + "/" + Uri.EscapeDataString(bucket);
            return key == null ? url : url + "/" + string.Join("/", key.Split('/').Select(Uri.EscapeDataString));
        }

        private static IEnumerable<string> Values(XElement root, string parent, string child)
        {
            return root.Elements().Where(e => e.Name.LocalName == parent)
                .Select(e => e.Elements().First(c => c.Name.LocalName == child).Value);
        }

        private static void Send<TRequest, TResponse>(TRequest request, AmazonServiceCallback<TRequest, TResponse> callback,
            AsyncOptions options, string url, Func<HttpContent, Task<TResponse>> read) where TResponse : class
        {
            Task.Run(async () =>
            {
                TResponse response = null;
                Exception exception = null;
                try
                {
                    using (var reply = await Http.GetAsync(url))
                    {
                        if (!reply.IsSuccessStatusCode)
                        {
                            throw new AmazonS3Exception((int)reply.StatusCode + " " + reply.ReasonPhrase + ": " + url);
                        }

                        response = await read(reply.Content);
                    }
                }
                catch (Exception e)
                {
                    exception = e as AmazonS3Exception ?? new AmazonS3Exception(e.Message, e);
                }

                var result = new AmazonServiceResult<TRequest, TResponse>(request, response, exception);
                Host.Post(() => callback(result));
            });
        }
    }
}
