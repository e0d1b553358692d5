using System;

namespace Utils
{
    /// <summary>An exception whose message is written for the user and is shown as it is.</summary>
    public class MessageException : Exception
    {
        public MessageException(string message) : base(message) { }
    }

    /// <summary>Marks exceptions caused by the opened document.</summary>
    public interface IDocumentException { }

    /// <summary>Marks exceptions caused by the document's configuration.</summary>
    public interface IConfiguraionException { }

    /// <summary>Marks exceptions that are to be logged when caught.</summary>
    public interface ILogMeException { }
}
