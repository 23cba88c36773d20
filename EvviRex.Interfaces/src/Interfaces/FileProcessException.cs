/*
 * Defines an exception that records the path of the file being processed. The path is kept in the
 * inherited Data dictionary under a fixed key, so it travels with the exception's Data.
 */
using System;

namespace EvviRex.Interfaces.Interfaces;

[Serializable]
public class FileProcessException : Exception
{
    /// <summary>
    /// The Strings used as header/keys to identify the data
    /// </summary>
    private const string FILEPATHTOKEN = "filepath";

    public FileProcessException(string message, Exception inner, string filename)
        : base(message, inner)
    {
        FilePath = filename;
    }
    public FileProcessException()
    {
    }
    public FileProcessException(string? message) : base(message)
    {
    }

    public FileProcessException(string? message, Exception? innerException) : base(message, innerException)
    {
    }

    public string FilePath
    {
        get
        {
            // Only the constructor that takes a filename stores the key, so FilePath reads as an
            // empty string for the other constructors. Convert.ToString also turns a stored null
            // into an empty string.
            if (Data.Contains(FILEPATHTOKEN))
                return Convert.ToString(Data[FILEPATHTOKEN])!;
            else
            {
                return String.Empty;
            }
        }
        private set
        {
            if (Data.Contains(FILEPATHTOKEN))
                Data[FILEPATHTOKEN] = value;
            else
            {
                Data.Add(FILEPATHTOKEN, value);
            }
        }
    } 

}
