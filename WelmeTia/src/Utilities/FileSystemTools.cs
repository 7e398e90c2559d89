using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace WelmeTia.Utilities
{
    [ExcludeFromCodeCoverage]
    public static class FileSystemTools
    {
        public static bool TryGetSaveAsFileName(
            in string oriFilename,
            out string saveAsFilename,
            out string saveAsFilenameAlternative,
            in string newExtension)
        {
            // Returns true only when the plain name with the new extension is free; the
            // alternative is always a name that did not exist when checked.
            bool isFileExist;

            string? fileDirectory = Path.GetDirectoryName(oriFilename);
            // A root or null directory becomes empty so Path.Combine yields a bare file name.
            fileDirectory = fileDirectory == null ? "" : fileDirectory;

            string? fileNameWithoutExtension = Path.GetFileNameWithoutExtension(oriFilename);

            saveAsFilename = Path.Combine(fileDirectory, $"{fileNameWithoutExtension}.{newExtension}");
            isFileExist = File.Exists(saveAsFilename);

            // When the plain name is free, the alternative equals it, so callers can always use
            // the alternative.
            saveAsFilenameAlternative = saveAsFilename;
            if (isFileExist)
            {
                bool isAlternativeSaveAsNameFound = false;
                int counter = 1;
                while (!isAlternativeSaveAsNameFound)
                {
                    // Numbering starts at 1, for example "report (1).pdf", then "report (2).pdf",
                    // until a name is free; the loop has no upper bound.
                    saveAsFilenameAlternative = Path.Combine(fileDirectory, $"{fileNameWithoutExtension} ({counter++}).{newExtension}");
                    isAlternativeSaveAsNameFound = !File.Exists(saveAsFilenameAlternative);
                }
            }
            return !isFileExist;
        }

        /// <summary>
        /// Function to verify whether a file in the file system is locked
        /// </summary>
        /// <param name="filePath">Full path to the file.</param>
        /// <returns>true if the file is locked, false otherwise.</returns>
        public static bool IsFileReadLocked(string filePath)
        {
            return IsFileLocked(filePath, FileAccess.Read);
        }

        public static bool IsFileReadWriteLocked(string filePath)
        {
            return IsFileLocked(filePath, FileAccess.ReadWrite);
        }

        /// <summary>
        /// FileShare.None asks for exclusive access, so any other open handle makes this report
        /// locked.
        /// </summary>
        public static bool IsFileLocked(string filePath, FileAccess fileAccess)
        {
            try
            {
                using FileStream stream = File.Open(filePath, FileMode.Open, fileAccess, FileShare.None);
                stream.Close();
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            catch (Exception)
            {
                // A missing file, a denied permission or an invalid path also counts as locked.
                return true;
            }

            //no write lock is on the file!!!
            return false;
        }
    }
}
