// Stand-in for the script player's library: its log, which prints each error with the class it came from.
using System;

namespace DynamoPlayer
{
    public class DynamoPlayerLogger<T> : IDynamoPlayerLogger<T>
    {
        public void LogError(string message) => Console.WriteLine($"player {typeof(T).Name}: error: {message}");

        public void LogError(Exception exception, string message) => LogError(exception == null ? message : $"{message}: {exception.GetBaseException().Message}");

        public void Error(string message) => LogError(message);
    }

    /// <summary>The library's default log, set up for a host.</summary>
    public static class DynamoPlayerLogger
    {
        public static IDynamoPlayerLogger Default { get; private set; }

        public static void Initialize(PlayerHostDynamo host) => Default = new DynamoPlayerLogger<PlayerHostDynamo>();
    }
}
