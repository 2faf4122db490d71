/*
 * Wraps file creation, writing, deletion and opening so that each helper catches its own failure
 * and returns the exception, with null meaning success. The three writing helpers call CreateFile
 * first, so the file and its folder exist before any text goes in, and they write only when that
 * step returned null. ExecuteFile can run CreateFile too, then opens the file either in the
 * Windows folder's notepad.exe or through the shell's file association.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace ReaderStartV3.Helper
{
    static class FileHandling
    {
        /// <summary>
        /// With createNewIfExists true an existing file is deleted and recreated empty; otherwise
        /// an existing file is left untouched and nothing is written.
        /// </summary>
        public static System.Exception CreateFile(string file, bool createNewIfExists = false)
        {
            System.Exception exception = null;

            try
            {
                // Delete file if it exists and should be replaced
                if (File.Exists(file) & createNewIfExists)
                {
                    File.Delete(file);
                }

                // Create file
                if (!File.Exists(file))
                {
                    // Create directory if needed
                    var folder = Path.GetDirectoryName(file);
                    // For a bare file name GetDirectoryName yields an empty or null folder, so
                    // directory creation is skipped and the file is created relative to the
                    // current directory.
                    if (((string.IsNullOrWhiteSpace(folder) == false) && (Directory.Exists(folder) == false)))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    // Create file
                    File.Create(file).Close();
                }
            }
            catch (System.Exception ex)
            {
                exception = ex;
            }

            return exception;
        }


        public static System.Exception ExecuteFile(string file, bool createIfNotExists, bool openInEditor)
        {
            System.Exception exception = null;

            try
            {
                if (createIfNotExists)
                {
                    // The creation result is reused, so a failed creation skips opening and that
                    // exception is returned.
                    exception = CreateFile(file);
                }

                if (exception == null)
                {
                    // If notepad.exe is absent or openInEditor is false, the file goes to the
                    // shell instead of the editor.
                    var editorPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows), "notepad.exe");

                    if (openInEditor && File.Exists(editorPath))
                    {
                        Process.Start(editorPath, file);
                    }
                    else
                    {
                        // UseShellExecute makes the shell open the file with the program
                        // registered for its extension.
                        new Process { StartInfo = { FileName = file, UseShellExecute = true } }.Start();
                    }
                }
            }
            catch (System.Exception ex)
            {
                exception = ex;
            }

            return exception;
        }


        public static System.Exception AppendText(string file, string text)
        {
            System.Exception exception;
            try
            {
                // Appending needs an existing file; a creation error is returned and no text is
                // written.
                exception = CreateFile(file);
                if (exception == null)
                {
                    File.AppendAllText(file, text, Encoding.UTF8);
                }
            }
            catch (System.Exception ex)
            {
                exception = ex;
            }

            return exception;
        }


        public static System.Exception CreateText(string file, string text)
        {
            System.Exception exception;
            try
            {
                exception = CreateFile(file);
                if (exception == null)
                {
                    // CreateFile is called without replacement, so existing content survives until
                    // WriteAllText overwrites it here.
                    File.WriteAllText(file, text, Encoding.UTF8);
                }
            }
            catch (System.Exception ex)
            {
                exception = ex;
            }

            return exception;
        }

        public static System.Exception WriteAllLines(string file, IEnumerable<string> lines)
        {
            System.Exception exception;
            try
            {
                exception = CreateFile(file);
                if (exception == null)
                {
                    // This overload uses the library's default encoding instead of the explicit
                    // Encoding.UTF8 the other writers pass.
                    File.WriteAllLines(file,lines );
                }
            }
            catch (System.Exception ex)
            {
                exception = ex;
            }

            return exception;
        }

        /// <summary>
        /// A missing file is not an error; the method then returns null without doing anything.
        /// </summary>
        public static System.Exception DeleteFile(string file)
        {
            System.Exception exception = null;

            try
            {
                // Delete file
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            catch (System.Exception ex)
            {
                exception = ex;
            }

            return exception;
        }
    }
}
