/*
 * Keeps a read handle open on every file under two .NET install directories, and can close those
 * handles again. The first directory holds the assembly that defines System.Windows.Window, and
 * the second is the runtime directory. KeepOpenAllUsedDotNetFiles fills a static list with one
 * FileStream per file, and ReleaseAllOpenedUsedDotNetFiles closes them. Both methods lock on the
 * same object, so filling and closing never overlap.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace WelmeTia.Utilities
{
    [ExcludeFromCodeCoverage]
    public static class DotNetWorkaroundTools
    {
        private static List<FileStream> _fileStreamsToKeepOpen = [];
        /// <summary>
        /// Shared lock for both methods, guarding _fileStreamsToKeepOpen.
        /// </summary>
        private static object _accessLock { get; } = new();

        /// <summary>
        /// Function to keep opened all files of the *.net library and runtime directories within the process memory
        /// It helps to reduce "Application Not Responding" status of the application during regular runtime and shut down process
        /// </summary>
        public static void KeepOpenAllUsedDotNetFiles()
        {
            lock (_accessLock)
            {
                // Once any stream is in the list, later calls open nothing more. This also holds
                // when an earlier call stopped partway through on an exception.
                if (_fileStreamsToKeepOpen.Any())
                {
                    return;
                }

                try
                {
                    string? directoryPath = Path.GetDirectoryName(typeof(System.Windows.Window).Assembly.Location);
                    string runtimePath = System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory();

                    // If either path is blank, no file is opened and the list stays empty.
                    if (!string.IsNullOrWhiteSpace(directoryPath)
                        &&
                        !string.IsNullOrWhiteSpace(runtimePath))
                    {
                        // Both trees are walked recursively and joined into one sequence. If the
                        // two paths are the same directory, each file there is opened twice.
                        foreach (string fileName in System.IO.Directory
                                                    .EnumerateFiles(
                                                        directoryPath,
                                                        "*.*",
                                                        System.IO.SearchOption.AllDirectories)
                                        .Concat(System.IO.Directory
                                                    .EnumerateFiles(
                                                        runtimePath,
                                                        "*.*",
                                                        System.IO.SearchOption.AllDirectories)))
                        {
                            // File.OpenRead opens for reading with FileShare.Read, so the handle
                            // stays held until the stream is closed.
                            _fileStreamsToKeepOpen.Add(System.IO.File.OpenRead(fileName));
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugTools.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Function to close all files kept opened within the process memory
        /// </summary>
        public static void ReleaseAllOpenedUsedDotNetFiles()
        {
            lock (_accessLock)
            {
                if (_fileStreamsToKeepOpen.Any())
                {
                    foreach (FileStream stream in _fileStreamsToKeepOpen)
                    {
                        stream?.Close();
                    }
                }
            }
        }
    }
}
