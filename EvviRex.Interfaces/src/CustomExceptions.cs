/*
 * Declares the exception types thrown for refused reads, processing failures, per-file failures
 * and shader problems. NotAllowedReadException always reports one fixed text. FileProcessException
 * keeps the failing file's path in the exception's Data dictionary rather than in a field.
 * ShaderException adds a NoShader flag. Beyond that, the types only hold what their constructors
 * are given.
 */
using System;
using System.Runtime.Serialization;

namespace EvviRex.Interfaces
{
    public class NotAllowedReadException : Exception
    {
        /// <summary>
        /// Message is overridden instead of being passed to a base constructor, so the text stays
        /// the same however the exception was built; the class declares only the implicit
        /// parameterless constructor.
        /// </summary>
        public override string Message
        {
            get
            {
                return "ModelConverterX can not read this model, because the author does not want ModelConverterX to be able to do so.";
            }
        }
    }

    [Serializable()]
    public class ProcessingException : Exception
    {
        public ProcessingException(string message, Exception error) : base(message, error)
        {
        }

        public ProcessingException()
        {
        }

        public ProcessingException(string message) : base(message)
        {
        }

        protected ProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable()]
    public class FileProcessException : Exception
    {
        /// <summary>
        /// Key for the path inside Data; the getter and the setter must use the same key.
        /// </summary>
        private const string FILEPATHTOKEN = "filepath";

        /// <summary>
        /// Generates an exception for a specific file.
        /// </summary>
        /// <param name="message">The text for the localized string "ErrorProcessFile".</param>
        /// <param name="inner">The exception raised by the caller and top-level error</param>
        /// <param name="filename">The filename of the file being processed</param>
        public FileProcessException(string message, Exception inner, string filename) : base(message, inner)
        {
            // Only this constructor sets the path. The other constructors leave Data without the
            // key, so FilePath then reads as an empty string.
            FilePath = filename;
        }

        public FileProcessException()
        {
        }

        public FileProcessException(string message) : base(message)
        {
        }

        public FileProcessException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected FileProcessException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public string FilePath
        {
            get
            {
                if (Data.Contains(FILEPATHTOKEN))
                {
                    // Convert.ToString turns a stored null into an empty string, so this property
                    // never returns null.
                    return Convert.ToString(Data[FILEPATHTOKEN]);
                }
                return string.Empty;
            }
            private set
            {
                // Data.Add throws when the key already exists, so the key is checked first and an
                // existing entry is overwritten instead.
                if (Data.Contains(FILEPATHTOKEN))
                {
                    Data[FILEPATHTOKEN] = value;
                }
                else
                {
                    Data.Add(FILEPATHTOKEN, value);
                }
            }
        }
    }

    [Serializable()]
    public class ShaderException : Exception
    {
        public bool NoShader { get; set; }
        public ShaderException(string message, bool noShader) : base(message)
        {
            // The other constructors leave NoShader at its default of false.
            NoShader = noShader;
        }

        public ShaderException()
        {
        }

        public ShaderException(string message) : base(message)
        {
        }

        public ShaderException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ShaderException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

}
