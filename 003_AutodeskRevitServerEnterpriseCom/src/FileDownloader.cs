/*
 * Downloads one file, given as a path relative to the source server, to the same relative path
 * under a local base folder, retrying up to a capped number of attempts. Each public DownloadFile
 * overload stores the file name in a field and calls doTheDownload. That method opens a streamed
 * proxy for each attempt, writes the response stream to disk and sets IsSuccess. The overloads
 * then return that flag, or add it to a running count. A failed or canceled attempt deletes its
 * partial file. The file name and the result live in fields, so each call overwrites those of the
 * previous one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Message;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.SessionToken;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Utils;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Proxy;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Proxy.Actions;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.ServiceContract.Model;
using Autodesk.Social.Core.InversionOfControl;
using Autodesk.Social.Services.Files.ServiceContracts.Client.Internals;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
  public class FileDownloader
  {
    /// <summary>
    /// Cap on attempts per download; the constructor clamps any requested count into the range 1 to
    /// 4.
    /// </summary>
    private const int m_MaxAttemptsAllowed = 4;
    /// <summary>
    /// Chunk size for the cancellable copy loop, which writes the same value as a literal.
    /// </summary>
    private const int m_BufferSize = 16384;
    /// <summary>
    /// Attempts per download after clamping, always between 1 and 4.
    /// </summary>
    private int m_NumAttempts;
    /// <summary>
    /// Result of the latest doTheDownload call; it is reset to false at the start of each call.
    /// </summary>
    private bool IsSuccess;
    /// <summary>
    /// Selects the chunked copy that checks the cancellation token between reads; only the
    /// token-taking overload sets it.
    /// </summary>
    private bool UsingCancelToken;
    private IProxyManager m_proxyManager;
    private ISharedUtils m_sharedUtils;
    private string FileToDownload;
    private string SourceServer;
    private string TargetPathBase;

    /// <summary>
    /// Resolved from the class factory on first use and then cached; it is virtual, so a subclass
    /// can supply its own manager.
    /// </summary>
    public virtual IProxyManager ProxyManager
    {
      get
      {
        if (this.m_proxyManager == null)
          this.m_proxyManager = CastleClassFactory.Instance.Resolve<IProxyManager>();
        return this.m_proxyManager;
      }
    }

    public virtual ISharedUtils SharedUtils
    {
      get
      {
        if (this.m_sharedUtils == null)
          this.m_sharedUtils = CastleClassFactory.Instance.Resolve<ISharedUtils>();
        return this.m_sharedUtils;
      }
    }

    /// <summary>
    /// Uses the maximum of 4 attempts.
    /// </summary>
    public FileDownloader(string sourceServer, string targetPathBase)
      : this(sourceServer, targetPathBase, 4)
    {
    }

    /// <summary>
    /// sourceServer must be non-empty, but targetPathBase is not checked here. Example: numAttempts
    /// 10 gives 4, 0 or -3 gives 1, and 2 stays 2.
    /// </summary>
    public FileDownloader(string sourceServer, string targetPathBase, int numAttempts)
    {
      if (string.IsNullOrEmpty(sourceServer))
        throw new ArgumentNullException(nameof (sourceServer));
      this.SourceServer = sourceServer;
      this.TargetPathBase = targetPathBase;
      this.UsingCancelToken = false;
      this.IsSuccess = false;
      this.FileToDownload = string.Empty;
      if (numAttempts >= 4)
        this.m_NumAttempts = 4;
      else if (numAttempts < 1)
        this.m_NumAttempts = 1;
      else
        this.m_NumAttempts = numAttempts;
    }

    /// <summary>
    /// Returns tls_FilesDownloaded plus 1 on success, or unchanged on failure. The count is passed
    /// by value, so the caller must use the return value. Cancellation comes out as
    /// OperationCanceledException, because doTheDownload rethrows it, and in that case no count is
    /// returned.
    /// </summary>
    public int DownloadFile(
      string userName,
      string ssoUserName,
      string file,
      CancellationToken cancelToken,
      int tls_FilesDownloaded)
    {
      if (string.IsNullOrEmpty(file))
        throw new ArgumentNullException(nameof (file));
      this.FileToDownload = file;
      this.UsingCancelToken = true;
      this.doTheDownload(userName, ssoUserName, cancelToken);
      tls_FilesDownloaded += this.IsSuccess ? 1 : 0;
      return tls_FilesDownloaded;
    }

    /// <summary>
    /// Counts the same way as the overload above, but passes a default token, which never requests
    /// cancellation.
    /// </summary>
    public int DownloadFile(
      string userName,
      string ssoUserName,
      string file,
      int tls_FilesDownloaded)
    {
      if (string.IsNullOrEmpty(file))
        throw new ArgumentNullException(nameof (file));
      this.FileToDownload = file;
      this.doTheDownload(userName, ssoUserName, new CancellationToken());
      int increment = this.IsSuccess ? 1 : 0;
      tls_FilesDownloaded = tls_FilesDownloaded + increment;
      return tls_FilesDownloaded;
    }

    /// <summary>
    /// Returns the success flag itself instead of a count.
    /// </summary>
    public bool DownloadFile(string userName, string ssoUserName, string file)
    {
      if (string.IsNullOrEmpty(file))
        throw new ArgumentNullException(nameof (file));
      this.FileToDownload = file;
      this.doTheDownload(userName, ssoUserName, new CancellationToken());
      return this.IsSuccess;
    }

    /// <summary>
    /// Each attempt opens a new proxy, builds a fresh session token, requests the file by relative
    /// path, creates the target folder and writes the stream. Any other exception is logged and the
    /// loop retries, while cancellation is rethrown and ends the loop after finally cleans up.
    /// Example with 3 attempts: attempt 1 fails, 1 &lt; 3 holds and attempt becomes 2; a second
    /// failure gives 2 &lt; 3 and attempt 3; after a third failure 3 &lt; 3 is false and the method
    /// returns with IsSuccess false.
    /// </summary>
    private void doTheDownload(string userName, string ssoUserName, CancellationToken cancelToken)
    {
      bool canceled = false;
      bool failed = false;
      this.IsSuccess = false;
      int attempt = 1;
      string relativePath = this.FileToDownload;
      // The local path mirrors the relative server path under TargetPathBase.
      string targetPath = Path.Combine(this.TargetPathBase, this.FileToDownload);
      do
      {
        failed = false;
        try
        {
          LogUtils.LogMessage(string.Format("Attempt #{0}: Started downloading file \"{1}\" from server \"{2}\".", attempt, relativePath, this.SourceServer));
          using (IClientProxy<IModelService> streamedProxy = this.GetStreamedProxy(this.SourceServer))
          {
            // Built for each attempt from the two user names, this machine's name and a new GUID
            // string.
            ServiceSessionToken serviceSessionToken = new ServiceSessionToken(userName, ssoUserName, Environment.MachineName, Guid.NewGuid().ToString());
            EpisodeGuid invalid = EpisodeGuid.Invalid;
            FileDownloadRequestMessage downloadRequestMessage = new FileDownloadRequestMessage(serviceSessionToken, invalid, relativePath);
            using (FileDownloadMessageStream downloadMessageStream = streamedProxy.Proxy.DownloadFileUsingRelativePathName(downloadRequestMessage))
            {
              // Runs only after the request call has returned a stream, so a request that throws
              // creates no folder here.
              this.SharedUtils.createFolder(Path.GetDirectoryName(targetPath));
              // Create truncates an existing file, so a shorter download over an existing longer
              // file leaves no old trailing bytes.
              using (FileStream fileStream = File.Open(targetPath, FileMode.Create, FileAccess.Write))
              {
                if (this.UsingCancelToken)
                {
                  int bytesRead;
                  do
                  {
                    // Checked before each chunk is read, so cancellation takes effect between
                    // chunks. The throw reaches the OperationCanceledException handler, and
                    // finally then deletes the partial file.
                    if (cancelToken.IsCancellationRequested)
                      throw new OperationCanceledException();
                    byte[] buffer = new byte[16384];
                    bytesRead = downloadMessageStream.Stream.Read(buffer, 0, buffer.Length);
                    if (bytesRead > 0)
                      fileStream.Write(buffer, 0, bytesRead);
                  }
                  while (bytesRead > 0);
                }
                else
                  downloadMessageStream.Stream.CopyTo(fileStream);
              }
              // Set only after the file stream has been disposed, which flushes it, so success
              // means every byte has been written.
              this.IsSuccess = true;
            }
          }
        }
        catch (OperationCanceledException)
        {
          // Marks the attempt canceled so that finally deletes the partial file, then rethrows,
          // which skips any further attempt.
          canceled = true;
          throw;
        }
        catch (Exception ex)
        {
          // Any other failure is logged and swallowed; the loop condition then decides whether to
          // retry.
          failed = true;
          this.IsSuccess = false;
          LogUtils.logException(ex);
        }
        finally
        {
          string outcome;
          // Either flag means the target may hold partial data, so the file is deleted before the
          // next attempt or the return.
          if (canceled | failed)
          {
            if (File.Exists(targetPath))
              File.Delete(targetPath);
            outcome = canceled ? "Canceled download of" : "Failed to download";
          }
          else
            outcome = "Successfully downloaded";
          LogUtils.LogMessage(string.Format("{0} file \"{1}\" from server \"{2}\".", outcome, relativePath, this.SourceServer));
        }
      }
      while (!this.IsSuccess && attempt++ < this.m_NumAttempts);
    }

    /// <summary>
    /// Uses the secured stream action when accelerator communication reports as secure, and the
    /// plain one otherwise. Both paths ask the proxy manager for an IModelService proxy aimed at
    /// targetNode.
    /// </summary>
    private IClientProxy<IModelService> GetStreamedProxy(string targetNode)
    {
      return !ServerDebugMode.IsAcceleratorCommunicationSecure() ? this.ProxyManager.GetProxy<IModelService>(StreamAction.GetAction(targetNode)) : this.ProxyManager.GetProxy<IModelService>(SecuredStreamAction.GetAction(targetNode));
    }
  }
}
