/*
 * Builds a readable description of the host machine. OS and CPU names come from the Windows
 * registry, and RAM and .NET runtime come from the runtime. The two registry-backed properties
 * reopen their key on every get. On a missing key, a missing value or an exception, they return an
 * empty string, and exceptions first go to DebugTools.HandleException. The static auto-properties
 * are filled once during type initialization, in declaration order. SystemInformation is declared
 * last, so it can read the values above it, and the snapshot it stores never changes afterwards.
 */
using Microsoft.Win32;
using System;
using System.Text;
using WelmeTia.Utilities;

namespace EvteRia.Model
{
    public static class SystemSpecsInformation
    {
        #region Public Properties
        public static string OSInformation
        {
            get
            {
                RegistryKey? rk = null;
                try
                {
                    // OpenSubKey with only a path opens the key read-only and gives null when the
                    // key does not exist.
                    rk = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion");

                    if (rk != null)
                    {
                        string? productName = rk.GetValue("ProductName") as string;

                        if (productName != null)
                        {
                            // UBR is stored as a DWORD and reads back as an int. If UBR is absent,
                            // the whole result falls through to the empty string, even when a
                            // product name was found.
                            if (rk.GetValue("UBR") is int ubr)
                            {
                                Version ver = Environment.OSVersion.Version;
                                object? displayVersion = rk.GetValue("DisplayVersion");
                                object? releaseId = rk.GetValue("ReleaseId");
                                string releaseNumber = string.Empty;
                                // DisplayVersion is preferred, and ReleaseId is used only when
                                // DisplayVersion is not a string. If neither is present,
                                // releaseNumber stays empty and the output has two spaces before
                                // the parenthesis.
                                if(displayVersion is string displayVersionText)
                                {
                                    releaseNumber = displayVersionText;
                                }
                                else if(releaseId is string releaseIdText)
                                {
                                    releaseNumber = releaseIdText;
                                }

                                if(ver.Major == 10 && ver.Build >= 22000)
                                {
                                    //OS neglects to update the Product Name to Windows 11 now.
                                    //https://stackoverflow.com/a/65186014/9077461
                                    productName = productName.Replace("Windows 10", "Windows 11");
                                }

                                // For example, product "Windows 11 Pro", release "23H2", version
                                // 10.0.22631 and UBR 1234 give "Windows 11 Pro 23H2
                                // (10.0.22631.1234)".
                                return $"{productName} {releaseNumber} ({ver.Major}.{ver.Minor}.{ver.Build}.{ubr})";
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    DebugTools.HandleException(e);
                }
                finally
                {
                    // The finally block runs on every path, including the early return above, so
                    // the key handle is released in each case.
                    rk?.Close();
                    rk?.Dispose();
                }

                return string.Empty;
            }
        }
        public static string CPUInformation
        {
            get
            {
                RegistryKey? rk = null;
                try
                {
                    // Only processor 0 is read, and its name stands for the whole machine.
                    rk = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\SYSTEM\CentralProcessor\0");

                    if (rk != null)
                    {
                        string? processorName = rk.GetValue("ProcessorNameString") as string;

                        if (processorName != null)
                        {
                            return processorName;
                        }
                    }
                }
                catch(Exception e)
                {
                    DebugTools.HandleException(e);
                }
                finally
                {
                    rk?.Close();
                    rk?.Dispose();
                }

                return string.Empty;
            }
        }
        #endregion Public Properties

        #region Static Fields and Constants
        /// <summary>
        /// Binary gigabyte of 1,073,741,824 bytes.
        /// </summary>
        private const double BytesPerGB = 1024D * 1024D * 1024D;
        #endregion Static Fields and Constants

        #region Private Methods
        /// <summary>
        /// Produces a five-line report with one header line and one line each for CPU, RAM, OS and
        /// .NET. It is called once, from the SystemInformation initializer.
        /// </summary>
        private static string GetSystemInformation()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("System Information:");
            sb.AppendLine($"CPU:   {CPUInformation}");
            // F1 gives one decimal place, so 17,179,869,184 bytes / BytesPerGB shows as "16.0 GB".
            sb.AppendLine($"RAM:   {RAMInGBs:F1} GB");
            sb.AppendLine($"OS:   {OSInformation}");
            sb.AppendLine($".NET Runtime:   {DotNetInformation}");

            return sb.ToString();
        }
        #endregion Private Methods

        #region Static Properties
        public static Version DotNetInformation { get; } = Environment.Version;

        /// <summary>
        /// Value returned is Decimal Bytes conversion.
        /// Align with MS definition
        /// </summary>
        public static long RAMInBytes { get; } = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;

        /// <summary>
        /// Value returned is Decimal Bytes conversion.
        /// Align with MS definition
        /// </summary>
        public static double RAMInGBs { get; } = RAMInBytes / BytesPerGB;

        /// <summary>
        /// This initializer must stay after RAMInBytes, RAMInGBs and DotNetInformation, because
        /// static initializers run in textual order. If it is moved above them, the report would
        /// read their default values.
        /// </summary>
        public static string SystemInformation { get; } = GetSystemInformation();
        #endregion Static Properties
    }
}
