/*
 * Assembles a multipart/form-data body by hand as a list of byte chunks and sends it over a raw
 * TCP connection. Callers append text fields and files, close the body with AppendEnd, then call
 * PostTo. PostTo prefixes an HTTP/1.1 request line and headers and writes everything in one block.
 * Every part and the request headers are echoed to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Net.Http;

namespace Evravel.UpLoad
{
    public class CustomUploadStream
    {
        private List<byte[]> chunks = new List<byte[]>();
        public string Content_Type = "multipart/form-data";
        /// <summary>
        /// The current time's ticks in hex. It separates the parts and also goes into the
        /// Content-Type header, so it must not change after appending starts.
        /// </summary>
        public string boundary = DateTime.Now.Ticks.ToString("x");

        public CustomUploadStream( )
        {

        }

        public void Append(byte[] chunk)
        {
            chunks.Add(chunk);
        }

        /// <summary>
        /// A blank line is written between the part headers and the file bytes, and a line break
        /// is written after the data.
        /// </summary>
        public void AppendFile(string key, string filename)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("--" + boundary);
            // Only the file's name, not its directory, goes into the filename attribute.
            sb.AppendLine("Content-Disposition: form-data; name=\"" + key + "\"; filename=\"" + System.IO.Path.GetFileName(filename) + "\"");
            sb.AppendLine("Content-Type: application/octet-stream");       
            sb.AppendLine();
            string value = sb.ToString();
            var header = System.Text.Encoding.UTF8.GetBytes(value);
            // The whole file is read into memory at once.
            byte[] data = System.IO.File.ReadAllBytes(filename);


            Append(header);
            Console.Write(System.Text.Encoding.UTF8.GetString(header));
            Append(data);
            Append(System.Text.Encoding.UTF8.GetBytes("\r\n"));
            Console.WriteLine("Ellipses..." + data.Length);
        }

        public void Append(string key,string value)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("--" + boundary);
            sb.AppendLine("Content-Disposition: form-data; name=\"" + key + "\"");
            sb.AppendLine();
            // AppendLine uses Environment.NewLine, so lines end in \r\n on Windows and \n
            // elsewhere; the value is followed by one such line break.
            sb.AppendLine(value);
            string headerString = sb.ToString();
            byte[] header = System.Text.Encoding.UTF8.GetBytes(headerString);

            Append(header);
            Console.Write(System.Text.Encoding.UTF8.GetString(header));
        }

        public void AppendEnd()
        {
            // The closing boundary has two trailing dashes and no line break after it.
            string value = "--" + boundary + "--";
            var header = System.Text.Encoding.UTF8.GetBytes(value);
            Append(header);
            Console.WriteLine(System.Text.Encoding.UTF8.GetString(header));
        }

        public byte[][] Construct()
        {
            // Return all collected chunks as an array of byte arrays
            return chunks.ToArray();
        }

        public void PostTo(string url)
        {
            try
            {
                Uri uri = new Uri(url);
                string host = uri.Host;
                int port =uri.Port;
                string path = uri.PathAndQuery;

                // Content-Length counts only the chunks; the header bytes are added to
                // contentLength afterwards only to size the combined buffer. Example: chunks of
                // 120 and 30 bytes give Content-Length 150, and 90 header bytes make a 240-byte
                // buffer.
                byte[][] chunks = Construct();
                int contentLength = 0;

                foreach (var chunk in chunks)
                {
                    contentLength += chunk.Length;
                }

                var headers = new StringBuilder();
                headers.AppendLine("POST " + path + " HTTP/1.1");
                headers.AppendLine("Host: " + host);
                headers.AppendLine("Content-Type: " + Content_Type + "; boundary=" + boundary);
                headers.AppendLine("Content-Length: " + contentLength);
                headers.AppendLine();

                Console.WriteLine();
                Console.WriteLine($"__________________HEADER____________________");
                Console.WriteLine(headers.ToString());
                Console.WriteLine();

                var headerBytes = System.Text.Encoding.UTF8.GetBytes(headers.ToString());
                contentLength += headerBytes.Length;

                var fullContent = new byte[contentLength];
                int currentPosition = 0;

                Buffer.BlockCopy(headerBytes, 0, fullContent, 0, headerBytes.Length);
                currentPosition += headerBytes.Length;

                foreach (var chunk in chunks)
                {
                    Buffer.BlockCopy(chunk, 0, fullContent, currentPosition, chunk.Length);
                    currentPosition += chunk.Length;
                }

                // Plain TCP to the URL's host and port, with no TLS layer.
                using (var client = new TcpClient(host, port))
                {
                    using (var stream = client.GetStream())
                    {
                        stream.Write(fullContent, 0, contentLength);
                        stream.Flush();

                        var responseBuffer = new byte[client.ReceiveBufferSize];
                        // A single Read call; only what arrives in that call is decoded and
                        // printed.
                        int bytesRead = stream.Read(responseBuffer, 0, responseBuffer.Length);
                        string response = System.Text.Encoding.UTF8.GetString(responseBuffer, 0, bytesRead);
                        Console.WriteLine();
                        Console.WriteLine($"__________________RESPONSE____________________");
                        Console.WriteLine();
                        Console.WriteLine("Response: " + response);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are printed, not thrown, so callers cannot tell whether the post
                // succeeded.
                Console.WriteLine("Error posting data: " + ex.Message);
            }
        }
    }
}
