/*
 * Uploads a file by multipart POST using policy fields from PolicyResponseData.
 * ProgressedStreamContent copies the file into the request in 4096-byte reads and raises
 * ProgressChanged after each read with the percentage sent so far. POST wires the static
 * onUploadProgress handler into that content, adds the six policy fields and then the file, and
 * sends the request synchronously. It returns either the response body or an error message string,
 * so callers get a string in every case.
 */
using System;
using System.Net.Http;
using System.IO;
using System.Text;
using System.Net.Http.Headers;

namespace Evravel.UpLoad
{
    public class ProgressedStreamContent : StreamContent
    {
        private readonly Stream inputStream;

        private const int bufferSize = 4096;

        private float progress = 0;

        public event UoloadProgressEvent ProgressChanged;

        public ProgressedStreamContent(Stream content) : base(content)
        {
            inputStream = content;
        }

        protected override async System.Threading.Tasks.Task SerializeToStreamAsync(Stream stream, System.Net.TransportContext context)
        {
            // Length needs a seekable stream, which the FileStream from POST is. For a 10000-byte
            // file the first read gives 4096/10000*100 = 40.96, and the last read reaches 100. An
            // empty file never enters the loop, so there is no division by zero.
            float total = inputStream.Length;
            float hasRead = 0;
            var buffer = new byte[bufferSize]; // 自定义缓冲区大小
            int read;
            while ((read = await inputStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                await stream.WriteAsync(buffer, 0, read);
                hasRead += read;
                progress = (hasRead / total) * 100;
                ProgressChanged?.Invoke(progress);
            }
        }
    }

    public class AliPostSharp
    {
        /// <summary>
        /// Static, so one handler serves every POST call; when set, it is attached to each new file
        /// content.
        /// </summary>
        public static UoloadProgressEvent onUploadProgress;

        public static string POST(string file, PolicyResponseData policyData)
        {
            // Failures come back as strings rather than exceptions, here and at the two returns
            // further down.
            if (policyData == null || policyData.policy == null) return "上传失败, 策略为空。";
            string url = policyData.host;

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    try
                    {

                        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
                        request.Headers.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
                        request.Headers.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
                        request.Headers.AcceptEncoding.Add(new StringWithQualityHeaderValue("br"));
                        request.Headers.UserAgent.ParseAdd("PostmanRuntime/7.37.3");


                        var formData = new MultipartFormDataContent();
                       
                        // The default multipart Content-Type quotes its boundary; removing the
                        // quotes sends boundary=value unquoted.
                        string contentType = formData.Headers.ContentType.ToString();
                        contentType = contentType.Replace("\"", "");
                        formData.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);

                        ProgressedStreamContent file_content = null;


                        // Disposed later
                        FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read);
                        file_content = new ProgressedStreamContent(stream);
                        if (onUploadProgress != null)
                        {
                            file_content.ProgressChanged += onUploadProgress;
                        }

                        // Quotes are put into Name and FileName explicitly so the part header
                        // carries quoted values.
                        file_content.Headers.ContentDisposition =
                            new ContentDispositionHeaderValue("form-data")
                            {
                                Name = "\"file\"",
                                FileName = "\"" + Path.GetFileName(file) + "\""
                            };


                        StringContent key_content = new StringContent(policyData.policy.key);
                        StringContent policy_content = new StringContent(policyData.policy.policy);
                        StringContent access_key_id_content = new StringContent(policyData.policy.OSSAccessKeyId);
                        StringContent success_action_status_content = new StringContent(policyData.policy.success_action_status);
                        StringContent callback_data_content = new StringContent(policyData.policy.callback);
                        StringContent signature_data_content = new StringContent(policyData.policy.signature);


                        // Clearing ContentType drops the per-part Content-Type header, leaving
                        // plain name/value parts.
                        key_content.Headers.ContentType = null;
                        policy_content.Headers.ContentType = null;
                        access_key_id_content.Headers.ContentType = null;
                        success_action_status_content.Headers.ContentType = null;
                        callback_data_content.Headers.ContentType = null;
                        signature_data_content.Headers.ContentType = null;

                        // Each field name is passed with its own quotes, and the file part is
                        // added last, after every policy field.
                        formData.Add(key_content, "\"key\"");
                        formData.Add(policy_content, "\"policy\"");
                        formData.Add(access_key_id_content, "\"OSSAccessKeyId\"");
                        formData.Add(success_action_status_content, "\"success_action_status\"");
                        formData.Add(callback_data_content, "\"callback\"");
                        formData.Add(signature_data_content, "\"signature\"");
                        formData.Add(file_content, "\"file\"");


                        request.Content = formData;
                        // Blocks the calling thread until the response arrives, while the file is
                        // streamed with progress events.
                        HttpResponseMessage response = httpClient.SendAsync(request).Result;

                        // The file stream is closed only after the send returns.
                        stream.Dispose();


                        if (response.IsSuccessStatusCode)
                        {
                            using (MemoryStream stream_memory = new MemoryStream())
                            {
                                stream_memory.Position = 0;
                                // Reads the whole body into memory and decodes it as UTF-8,
                                // whatever charset the response declares.
                                response.Content.CopyToAsync(stream_memory).Wait();
                                stream_memory.Position = 0;
                                return Encoding.UTF8.GetString(stream_memory.ToArray()); // Return the response content as a string
                            }
                        }
                        else
                        {
                            return "上传失败。HTTP状态码：" + response.StatusCode;
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any exception, including a missing file or a network error, is reduced
                        // to its message.
                        return ex.Message;
                    }
                }
            }
        }
    }

}
