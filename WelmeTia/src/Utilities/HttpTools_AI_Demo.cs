/*
 * Downloads from a URL through a given HttpClient, either writing the response body to a file or
 * returning it as a string. The executable download first refuses to replace an existing file
 * unless overwriting is requested, then hands off to the binary download. Every method reports
 * failure through its return value, false or an empty string, rather than by throwing, and passes
 * any exception to DebugTools.HandleException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WelmeTia.Utilities
{
    [ExcludeFromCodeCoverage]
    public static class HttpTools_AI_Demo
    {
        /// <summary>
        /// Header for using XMLHttpRequest -- receiving PO Status Information in XML Format
        /// </summary>
        public static string XMLHttpRequestHeader => "application/xml";

        /// <summary>
        /// Header for downloading *.exe files
        /// </summary>
        public static string ExecutableFileHttpRequestHeader => "application/octet-stream";

        /// <summary>
        /// Header for using XMLHttpRequest -- receiving PO Status Information in JSON Format, GitHub version control info
        /// </summary>
        public static string JsonHttpRequestHeader => "application/vnd.github.v3+json";
        public static async Task<bool> DownloadExecutableFileAsync(HttpClient httpClient, string downloadUrl, string saveFilePath, bool overwrittenMode, CancellationToken cancellationToken)
        {
            // The existing-file check is skipped entirely when overwrittenMode is true, so the
            // download then replaces the file.
            if (File.Exists(saveFilePath) && (!overwrittenMode))
            {
                return false;
            }

            return await DownloadBinaryFileAsync(httpClient, downloadUrl, saveFilePath, ExecutableFileHttpRequestHeader, cancellationToken);

        }

        public static async Task<bool> DownloadBinaryFileAsync(HttpClient httpClient, string downloadUrl, string saveFilePath, string mediaTypeWithQualityHeaderValue, CancellationToken cancellationToken)
        {
            // All four inputs must be present; otherwise nothing is requested and the method
            // returns false.
            if (httpClient != null && !string.IsNullOrWhiteSpace(downloadUrl) && !string.IsNullOrWhiteSpace(saveFilePath) && !string.IsNullOrWhiteSpace(mediaTypeWithQualityHeaderValue))
            {
                // A seekable stream of length 0 creates no file and falls through to return false.
                // Streams that cannot seek are always copied, since their length cannot be read.
                try
                {
                    using Stream stream = await httpClient.GetStreamAsync(downloadUrl, cancellationToken);
                    // Length and Seek are used only when the stream can seek.
                    if (!stream.CanSeek || stream.Length > 0)
                    {
                        using FileStream fileStream = File.Create(saveFilePath);
                        // Ensure beginning of the stream
                        if (stream.CanSeek)
                        {
                            // Rewinds a seekable stream so the copy starts at its first byte.
                            _ = stream.Seek(0, SeekOrigin.Begin);
                        }
                        await stream.CopyToAsync(fileStream);
                        // True means the body was copied into the file created at saveFilePath,
                        // which File.Create truncates if it already existed.
                        return true;
                    }
                }
                catch (Exception exc)
                {
                    DebugTools.HandleException(exc);
                }
            }

            // Reached when input is missing, when a seekable stream is empty, or when an exception
            // was handled.
            return false;
        }

        public static async Task<string> DownloadXMLFileAsync(HttpClient httpClient, string downloadUrl, CancellationToken cancellationToken)
        {
            return await DownloadTextFileAsync(httpClient, downloadUrl, XMLHttpRequestHeader, cancellationToken);
        }

        private static async Task<string> DownloadTextFileAsync(HttpClient httpClient, string downloadUrl, string mediaTypeWithQualityHeaderValue, CancellationToken cancellationToken)
        {
            // Missing input returns an empty string without any request being made.
            if (httpClient != null && !string.IsNullOrWhiteSpace(downloadUrl) && !string.IsNullOrWhiteSpace(mediaTypeWithQualityHeaderValue))
            {
                try
                {
                    // GetStringAsync throws on a non-success status code, so those responses end
                    // in the catch and yield an empty string.
                    return await httpClient.GetStringAsync(downloadUrl, cancellationToken);
                }
                catch (Exception exc)
                {
                    DebugTools.HandleException(exc);
                }
            }

            // An empty string here covers both invalid input and a failed request, so callers
            // cannot tell those apart from an empty response body.
            return string.Empty;
        }
    }
}
