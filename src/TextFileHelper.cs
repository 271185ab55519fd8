using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// Helper functions for text files with a parameters section of key;value lines.
    /// </summary>
    public class TextFileHelper
    {
        /// <summary>
        /// These fields are not readonly. Assigning one changes the format for every reader and
        /// writer in the process.
        /// </summary>
        public static string SECTION_PARAMETERS = "[PARAMETERS]";
        public static string SECTION_DATA       = "[DATA]";
        public static string PARAMETERS_FILEVERSION = "FILE_VERSION";
        public static string DELIMETER          = ";";

        /// <summary>
        /// Writes standard header for log file
        /// </summary>
        /// <param name="title">Title of the file</param>
        /// <param name="assembly">Name of the assembly</param>
        /// <param name="productVersion">Product number</param>
        /// <returns></returns>
        public static string CreateHeader(string title, Assembly assembly, string productVersion = "")
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("#" + title);                            //Title of Logfile

            // Only an empty string skips this line; a null productVersion still writes a lone "#".
            if (productVersion != "")
            {        
                builder.AppendLine("#" + productVersion);                          //Product number
            }

            if (assembly != null)
            {
                builder.AppendLine("#" + AssemblyInfoReader.GetAssemblyTitle(assembly) + " V" + AssemblyInfoReader.GetAssemblyFileVersion(assembly)); //Assembly Version

                builder.AppendLine("#" + AssemblyInfoReader.GetAssemblyCopyright(assembly));         //Assembly copyright
            }
            else
            {
                builder.AppendLine("#" + AssemblyInfoReader.GetAssemblyCopyright(Assembly.GetExecutingAssembly()));
            }

            // Local time, with fixed formats that do not depend on culture.
            builder.AppendLine("#Date: " + DateTime.Now.ToString("yyyy-MM-dd"));           //Date
            builder.AppendLine("#Time: " + DateTime.Now.ToString("HH:mm:ss"));             //Time

            return builder.ToString();
        }

        /// <summary>
        /// Returns all paramters of a text file. Only lines below the parameters section which
        /// aren't empty and don't start with "#" are parameters.
        /// The parameters section ends where the next section begins.
        /// </summary>
        public static bool ReadParametersSection(string fileName, out string parameters)
        {
            StringBuilder returnValue = new StringBuilder();

            StreamReader reader;

            try
            {
                // If the file cannot be opened, the method logs, returns false and sets parameters
                // to an empty string.
                reader = new StreamReader(fileName);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex, "Cannot open file: " + fileName);
                parameters = "";
                return false;
            }

            bool start = false;
            while (!reader.EndOfStream && start == false)
            {
                // Lines are trimmed, then must equal "[PARAMETERS]" exactly, with case counting.
                string line = reader.ReadLine().Trim();
                if (line.Equals(TextFileHelper.SECTION_PARAMETERS))
                {
                    start = true;
                }
            }

            bool end = false;
            if (start)
            {
                while (!reader.EndOfStream && end == false)
                {
                    string line = reader.ReadLine().Trim();
                    // Any line beginning with "[" ends the section, so no parameter line may begin
                    // with "[".
                    if (line.StartsWith("[")) // other section has begun
                    {
                        end = true;
                    }
                    else if (!string.IsNullOrEmpty(line) && !line.StartsWith("#"))
                    {
                        returnValue.AppendLine(line);
                    }
                }
            }

            reader.Close();

            if (!start)
            {
                Tracer.Error("Parameters section not found!");
            }

            parameters = returnValue.ToString();

            // The result is true whenever the header was found, even if the section is empty.
            return start;
        }

        /// <summary>
        /// Try to parse input string into dictionary. Each line represents a parameter.
        /// </summary>   
        public static bool TryParseParameters(string input, out Dictionary<string, object> parameters)
        {
            parameters = new Dictionary<string, object>();

            // A null input throws ArgumentNullException here, outside the try.
            StringReader stringReader = new StringReader(input);

            string line = stringReader.ReadLine();
            while (line != null)
            {
                // The line is split at the first ';' only. For example, "A;b;c" gives key "A" and
                // value "b;c". A line without ';' has no chunks[1] and makes the method return
                // false.
                string[] chunks = line.Split((DELIMETER).ToCharArray(), 2);

                try
                {
                    // Input validation should be done by caller
                    parameters.Add(chunks[0], chunks[1]);
                }
                catch (Exception ex)
                {
                    Tracer.Error(ex, "Cannot process text file");
                    // A duplicate key also lands here. Entries added before the failure stay in
                    // parameters.
                    return false;
                }

                line = stringReader.ReadLine();
            }

            return true;
        }

        /// <summary>
        /// This function reads out the file version out of the parameters.
        /// If the parameters do not contain this entry or it could not be converted
        /// this function returns false and the output will be 0.
        /// </summary>
        public static bool TryGetFileVersionParameter(Dictionary<string, object> parameters, out int fileVersion)
        {
            fileVersion = 0;

            if (!parameters.ContainsKey(PARAMETERS_FILEVERSION))
            {
                return false;
            }

            try
            {
                // Parsed values are strings like "3". A value added by AddFileVersionParameter is
                // already an int. Both convert.
                fileVersion = Convert.ToInt32(parameters[PARAMETERS_FILEVERSION]);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex, "Cannot convert file version parameter");
                return false;
            }

            return true;
        }

        /// <summary>
        /// This function adds the file version parameter to the parameters.
        /// </summary>
        public static void AddFileVersionParameter(int fileVersion, ref Dictionary<string, object> parameters)
        {
            // Throws ArgumentException if FILE_VERSION is already present.
            parameters.Add(PARAMETERS_FILEVERSION, fileVersion);
        }

        /// <summary>
        /// Writes parameter saved in a dictionary into a string, having key;value format in each line.
        /// </summary>       
        public static string ParametersToString(Dictionary<string, object> parameters)
        {
            StringBuilder builder = new StringBuilder();

            foreach (var item in parameters)
            {
                // Values must not contain line breaks, since TryParseParameters reads one
                // parameter per line. A null value gives "key;".
                builder.AppendLine(item.Key + DELIMETER + item.Value);
            }

            return builder.ToString();
        }

        /// <summary>
        /// This function converts a string for native usage in order to fit to the file format.
        /// </summary>     
        public static string ConvertForNative(string input)
        {
            // Only full Environment.NewLine sequences are replaced; a lone carriage return stays.
            return input.Replace(Environment.NewLine, "\n");
        }

        /// <summary>
        /// Creates a stream writer with utf8 encoding.
        /// </summary>
        public static StreamWriter CreateStreamWriter(string path, bool append = false)
        {
            // Encoding.UTF8 writes a byte order mark at the start of a new file.
            return new StreamWriter(path, append, Encoding.UTF8);
        }
    }
}
