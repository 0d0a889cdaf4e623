/*
 * Enumerates two record kinds, File and Exception, as enum values.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
    using System;

    public enum RecordTypes { File, Exception };
}
