// Stand-in for the script player's library: its log.
using System;

namespace DynamoPlayer
{
    public interface IDynamoPlayerLogger
    {
        void LogError(string message);
        void LogError(Exception exception, string message);
        void Error(string message);
    }

    /// <summary>The log of one of the library's classes.</summary>
    public interface IDynamoPlayerLogger<out T> : IDynamoPlayerLogger
    {
    }
}
