using System;
using System.Collections.Generic;

namespace Autodesk.Revit.CloudWorksharing.Shared
{
  /// <summary>
  /// Retry for specific methods in model access calls.
  /// The main purpose is to allow a third-party to hook into the retry implementation.
  /// </summary>
  public interface IModelAccessRetrier
  {
    List<object> Retry(IModelAccessRetryAlgorithm retryAlgo, MulticastDelegate methodToRetry, params object[] methodArgs);
  }

  /// <summary>
  /// Retry algorithm to use when a retry on a method is required. Most restrictive scenario is
  /// the model aceess call - defined in http client.
  /// </summary>
  public interface IModelAccessRetryAlgorithm
  {
    /// <summary>
    /// argList is passed by ref, so an algorithm may replace the whole argument array between
    /// attempts, and the caller sees the replacement.
    /// </summary>
    object retryMethod(MulticastDelegate del, ref object[] argList);
  }
}
