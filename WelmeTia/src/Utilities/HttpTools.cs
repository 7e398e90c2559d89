using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WelmeTia.Utilities
{
    [ExcludeFromCodeCoverage]
    public static class HttpTools
    {
        /// <summary>
        /// Header for using XMLHttpRequest -- receiving PO Status Information in XML Format
        /// </summary>
        public static string XMLHttpRequestHeader => "application/xml";

        /// <summary>
        /// Header for using XMLHttpRequest -- receiving PO Status Information in JSON Format, GitHub version control info
        /// </summary>
        public static string JSONHttpRequestHeader => "application/vnd.github.v3+json";

        /// <summary>
        /// Header for downloading *.exe files
        /// </summary>
        public static string ExecutableFileHttpRequestHeader => "application/octet-stream";

        /// <summary>
        /// Function to download an executable file (EXE) from the internet
        /// </summary>
        /// <param name="httpClient">the HTTP Client instance</param>
        /// <param name="downloadUrl">the url where the EXE file is provided.</param>
        /// <param name="saveFilePath">the file path where the EXE file is saved.</param>
        /// <param name="overwrittenMode">overwriting existing file.</param>
        /// <param name="cancellationToken">the cancellation token to abort during the process.</param>
        /// <returns>true for downloading executable file successfully, false otherwise.</returns>
        public static async Task<bool> DownloadExecutableFileAsync(HttpClient httpClient, string downloadUrl, string saveFilePath, bool overwrittenMode, CancellationToken cancellationToken)
        {
            // An existing file is kept unless overwriting is asked for; the check and the later
            // create are not atomic.
            if (!overwrittenMode && File.Exists(saveFilePath))
            {
                return false;
            }

            return await DownloadBinaryFileAsync(httpClient, downloadUrl, saveFilePath, ExecutableFileHttpRequestHeader, cancellationToken);

        }

        /// <summary>
        /// Function to download a binary file from the internet
        /// </summary>
        /// <param name="httpClient">the HTTP Client instance</param>
        /// <param name="downloadUrl">the url where the file is provided.</param>
        /// <param name="saveFilePath">the file path where the file is saved.</param>
        /// <param name="mediaTypeWithQualityHeaderValue">the MediaTypeWithQualityHeaderValue parameter to filter the http response.</param>
        /// <param name="cancellationToken">the cancellation token to abort during the process.</param>
        /// <returns>true for downloading binary file successfully, false otherwise.</returns>
        public static async Task<bool> DownloadBinaryFileAsync(HttpClient httpClient, string downloadUrl, string saveFilePath, string mediaTypeWithQualityHeaderValue, CancellationToken cancellationToken)
        {
            // The media type is only validated here; it is never sent as an Accept header on the
            // request.
            if (httpClient == null ||
                string.IsNullOrWhiteSpace(downloadUrl) ||
                string.IsNullOrWhiteSpace(saveFilePath) ||
                string.IsNullOrWhiteSpace(mediaTypeWithQualityHeaderValue))
            {
                return false;
            }

            try
            {
                string? directoryPath = Path.GetDirectoryName(saveFilePath);
                if (!string.IsNullOrWhiteSpace(directoryPath))
                {
                    if (!Directory.Exists(directoryPath))
                    {
                        // Creates missing parent folders; a bare file name has no directory and is
                        // written relative to the working directory.
                        _ = Directory.CreateDirectory(directoryPath);
                    }
                }

                using Stream stream = await httpClient.GetStreamAsync(downloadUrl, cancellationToken);
                using FileStream fileStream = File.Create(saveFilePath);

                // File.Create truncates an existing file, so a failed or cancelled download leaves
                // a partial file behind.
                await stream.CopyToAsync(fileStream, cancellationToken);
                await fileStream.FlushAsync(cancellationToken);

                // Cancellation during the copy normally throws, so this return only catches a
                // request made after the flush finished.
                return !cancellationToken.IsCancellationRequested;
                
            }
            catch (Exception exc)
            {
                // Any error, including cancellation, is reported and turned into false rather than
                // rethrown.
                DebugTools.HandleException(exc);
            }

            return false;
        }

        /// <summary>
        /// Function to download a JSON file from the internet
        /// </summary>
        /// <param name="httpClient">the HTTP Client instance</param>
        /// <param name="downloadUrl">the url where the file is provided.</param>
        /// <param name="cancellationToken">the cancellation token to abort during the process.</param>
        /// <returns>the text value of downloaded JSON file if succeed, empty string otherwise.</returns>
        public static async Task<string> DownloadJSONFileAsync(HttpClient httpClient, string downloadUrl, CancellationToken cancellationToken)
        {
            return await DownloadTextFileAsync(httpClient, downloadUrl, JSONHttpRequestHeader, cancellationToken);
        }

        /// <summary>
        /// Function to download a *.xml file from the internet
        /// </summary>
        /// <param name="httpClient">the HTTP Client instance</param>
        /// <param name="downloadUrl">the url where the file is provided.</param>
        /// <param name="cancellationToken">the cancellation token to abort during the process.</param>
        /// <returns>the text value of downloaded XML file if succeed, empty string otherwise.</returns>
        public static async Task<string> DownloadXMLFileAsync(HttpClient httpClient, string downloadUrl, CancellationToken cancellationToken)
        {
            return await DownloadTextFileAsync(httpClient, downloadUrl, XMLHttpRequestHeader, cancellationToken);
        }

        /// <summary>
        /// Function to download a text file from the internet
        /// </summary>
        /// <param name="httpClient">the HTTP Client instance</param>
        /// <param name="downloadUrl">the url where the file is provided.</param>
        /// <param name="mediaTypeWithQualityHeaderValue">the MediaTypeWithQualityHeaderValue parameter to filter the http response.</param>
        /// <param name="cancellationToken">the cancellation token to abort during the process.</param>
        /// <returns>the text value of downloaded text file if succeed, empty string otherwise.</returns>
        private static async Task<string> DownloadTextFileAsync(HttpClient httpClient, string downloadUrl, string mediaTypeWithQualityHeaderValue, CancellationToken cancellationToken)
        {
            // As with binary downloads, the media type is checked for presence but not sent with
            // the request.
            if (httpClient == null ||
                string.IsNullOrWhiteSpace(downloadUrl) ||
                string.IsNullOrWhiteSpace(mediaTypeWithQualityHeaderValue))
            {
                return string.Empty;
            }

            try
            {
                // The whole body is read into memory; a non-success status throws and yields an
                // empty string.
                return await httpClient.GetStringAsync(downloadUrl, cancellationToken);
            }
            catch (Exception exc)
            {
                DebugTools.HandleException(exc);
            }

            return string.Empty;
        }

        /// <summary>
        /// Any response status outside 200-299 or any exception, including timeout or cancellation,
        /// counts as unreachable.
        /// </summary>
        public static async Task<bool> CheckConnectivityOfWebSiteAsync(HttpClient httpClient, string url, CancellationToken cancellationToken)
        {
            if (httpClient == null || string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            try
            {
                using HttpResponseMessage response = await httpClient.GetAsync(url, cancellationToken);
                return response.IsSuccessStatusCode;
            }
            catch (Exception exc)
            {
                DebugTools.HandleException(exc);
            }
            return false;
        }
    }
}
