/*
 * Static file-system helpers for reading non-blank lines, listing files and folders, appending
 * text to files, and creating, deleting and checking paths. The two stream methods are string
 * extensions whose receiver is the target path. They append the data to that file and return a
 * MemoryStream holding only the path text. listFiles and loadAsciiToStringList return null on
 * exceptions, so callers such as LoadAllPresets fall back to an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace PhotoManager.Services
{
     public static class FileOperation
    {
        /// <summary>
        /// A missing file gives an empty list and a read error gives null. Whitespace-only lines
        /// are skipped, but kept lines are not trimmed. With ignoreFirstLine true, the lines
        /// Header, blank, A yield just A.
        /// </summary>
        public static List<String> loadAsciiToStringList(string inputFile, bool ignoreFirstLine)
        {
            List<String> stringList = new List<String>();
            try
            {
                if (File.Exists(inputFile) && ignoreFirstLine == false)
                {
                    foreach (string inputLine in File.ReadAllLines(inputFile))
                    {
                        if (inputLine.Trim().Length > 0)
                            stringList.Add(inputLine);
                    }
                }

                if (File.Exists(inputFile))
                {
                    if (ignoreFirstLine == true)
                    {

                        foreach (string inputLine in File.ReadAllLines(inputFile).Skip(1))
                        {
                            if (inputLine.Trim().Length > 0)
                                stringList.Add(inputLine);
                        }
                    }
                }
                return stringList;
            }
            catch (Exception e)
            {
                return null;
            }

        }

        /// <summary> Lists all folders within a specified directory</summary>
        /// <param name="path">folder location</param>
        /// <returns> A list of all directories within the specified folder location</returns>
        public static List<String> listFolders(string path)
        {
            // There is no try block here, so a missing or inaccessible path throws to the caller.
            return Directory.GetDirectories(path).ToList();
        }

        public static List<string> listFiles(string path)
        {
            try
            {
                // Returns the full paths of the top-level files only.
                return  Directory.EnumerateFiles(path).ToList();
            }
            catch(Exception e)
            {
                return null;
            }
        }

        public static Stream listToStream(this string str, List<String> data)
        {
            var stream = new MemoryStream();
            // The writer is never disposed, since disposing it would also close the MemoryStream
            // returned below.
            var streamWriter = new StreamWriter(stream);
            streamWriter.Write(str);
            streamWriter.Flush();
            stream.Position = 0;
            foreach (string line in data)
            {
                // The file is reopened for every line and created if absent, and its existing
                // content is kept.
                using (StreamWriter outputFile = File.AppendText(str))
                {
                    outputFile.WriteLine(line);
                    outputFile.Flush();
                }
            }
            return stream;
        }

        public static Stream stringToStream(this string str, string data)
        {
            var stream = new MemoryStream();
            var streamWriter = new StreamWriter(stream);
            streamWriter.Write(str);
            streamWriter.Flush();
            stream.Position = 0;
            // Data is appended without a trailing newline, so a caller wanting a fresh file must
            // delete it first, as SavePreset does.
            using (StreamWriter outputFile = File.AppendText(str))
            {
                outputFile.Write(data);
                outputFile.Flush();
            }
            return stream;
        }

        /// <summary> Creates new folder</summary>
        /// <param name="path">folder location</param>
        public static void folderSetup(string path)
        {
            Directory.CreateDirectory(path);
        }

        public static void deleteFile(string path)
        {
            File.Delete(path);
        }

        public static bool fileExists(string path)
        {
            if (File.Exists(path))
            {
                return true;
            }
            return false;
        }
    }
}
