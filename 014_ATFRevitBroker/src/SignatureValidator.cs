/*
 * Throws unless a file, or a process's main module file, has an Authenticode signature whose
 * certificate chain builds and whose subject name contains SignedBy. RceHostExe calls it before
 * launching or reusing a host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace ATFRevitBroker
{
  /// <summary>
  /// Code security could require signed executables
  /// </summary>
  internal static class SignatureValidator
  {
    public static void Check(Process process)
    {
      if (process is null)
        throw new ArgumentNullException(nameof(process));
      Check(process.MainModule.FileName);
    }

    public static void Check(string fileName)
    {
      if (string.IsNullOrWhiteSpace(fileName))
        throw new ArgumentNullException(nameof(fileName));
      if (File.Exists(fileName) is false)
        throw new FileNotFoundException(fileName);

      bool IsSigned()
      {
        try
        {
          var certificate = X509Certificate.CreateFromSignedFile(fileName);
          using var c2 = new X509Certificate2(certificate);
          using var chain = new X509Chain();
          // check and see if code has a chain of authority to a trusted root
          chain.ChainPolicy.VerificationFlags |= X509VerificationFlags.IgnoreNotTimeValid | X509VerificationFlags.IgnoreRootRevocationUnknown;
          if (chain.Build(c2))
          {
            var subjectName = c2.SubjectName.Name;
            // This is a case-insensitive substring search over the whole subject distinguished
            // name.
            return subjectName.IndexOf(SignedBy, StringComparison.OrdinalIgnoreCase) >= 0;
          }
        }
        catch (Exception exception)
        {
          // Any failure here becomes a VerificationException that carries the file name and the
          // original cause. That includes CreateFromSignedFile throwing for an unsigned file.
          throw new VerificationException(fileName, exception);
        }
        return false;
      }

      if (IsSigned() is false)
        throw new VerificationException(fileName);
    }

    private const string SignedBy = "Autodesk";
  }
}
