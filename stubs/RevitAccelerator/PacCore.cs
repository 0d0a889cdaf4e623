// Stand-in for the accelerator's core: it keeps a cache folder on this machine and answers what its UI asks. The cache root is
// the setting PAC_CACHE_ROOT (environment), else "RevitAccelerator/Cache" in the user's local application data; the disk cache
// limit is kept in the root's DiskCacheLimitGB.txt (default 20 GB; at least 5 GB and no more than the disk holds). The storage
// the cache may take is its limit, or less when the disk's free space and the cache's files come to less. Help pages are
// under the setting PAC_HELP_URL (default https://help.vendor.example/accelerator/), one a help item.
using System;
using System.IO;
using System.Linq;
using RevitAccelerator.UiInterop.Eventing;
using RevitAccelerator.UiInterop.Events.Core;
using RevitAccelerator.UiInterop.Events.UI;

namespace RevitAccelerator
{
    public class PacCore
    {
        public const int DefaultDiskCacheLimitGB = 20;
        public const int MinimumDiskCacheLimitGB = 5;
        private const long BytesInGB = 1024L * 1024 * 1024;

        private readonly IPacEventManager _coreToUi;

        public PacCore(IPacEventManager uiToCore, IPacEventManager coreToUi)
        {
            _coreToUi = coreToUi;
            RootCachePath = Environment.GetEnvironmentVariable("PAC_CACHE_ROOT")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RevitAccelerator", "Cache");
            Directory.CreateDirectory(RootCachePath);
            uiToCore.Register(new Handler<ViewSettingsEvent>(e => SendSettings()));
            uiToCore.Register(new Handler<SetDiskCacheLimitEvent>(e => SetLimit(e.NewLimitInGB)));
            uiToCore.Register(new Handler<SetDefaultDiskCacheLimitEvent>(e => SetLimit(DefaultDiskCacheLimitGB)));
            uiToCore.Register(new Handler<GetHelpItemUrlsEvent>(SendHelpItemUrls));
        }

        public string RootCachePath { get; }

        private string LimitFile => Path.Combine(RootCachePath, "DiskCacheLimitGB.txt");

        public int DiskCacheLimitGB => File.Exists(LimitFile) ? int.Parse(File.ReadAllText(LimitFile).Trim()) : DefaultDiskCacheLimitGB;

        public long UsedSpaceBytes => new DirectoryInfo(RootCachePath).EnumerateFiles("*", SearchOption.AllDirectories)
            .Where(f => f.FullName != LimitFile).Sum(f => f.Length);

        private DriveInfo Drive => DriveInfo.GetDrives().Where(d => RootCachePath.StartsWith(d.RootDirectory.FullName, StringComparison.Ordinal))
            .OrderByDescending(d => d.RootDirectory.FullName.Length).First();

        public PacCacheViewSettingsEvent Settings()
        {
            var used = UsedSpaceBytes;
            return new PacCacheViewSettingsEvent
            {
                RootCachePath = RootCachePath,
                UsedSpaceBytes = used,
                TotalStorageAvailableBytes = Math.Min(DiskCacheLimitGB * BytesInGB, used + Drive.AvailableFreeSpace),
                DiskCacheLimitGB = DiskCacheLimitGB,
                DiskCacheLimitDefaultConfigGB = DefaultDiskCacheLimitGB,
            };
        }

        private void SendSettings() => _coreToUi.Send(Settings());

        private void SetLimit(int limitGB)
        {
            var result = limitGB < MinimumDiskCacheLimitGB ? SetDiskCacheLimitUpdateResult.FailureDueToMinimum
                : limitGB * BytesInGB > Drive.TotalSize ? SetDiskCacheLimitUpdateResult.FailureDueToMaximum
                : SetDiskCacheLimitUpdateResult.Success;
            if (result == SetDiskCacheLimitUpdateResult.Success)
            {
                File.WriteAllText(LimitFile, limitGB.ToString());
            }
            _coreToUi.Send(new SetDiskCacheLimitUpdatedEvent { Result = result });
            SendSettings();
        }

        private void SendHelpItemUrls(GetHelpItemUrlsEvent request)
        {
            var help = new Uri(Environment.GetEnvironmentVariable("PAC_HELP_URL") ?? "https://help.vendor.example/accelerator/");
            var answer = new HelpItemUrlsFilledEvent();
            foreach (var guid in request.ItemGuids)
            {
                answer.ItemUris[guid] = new Uri(help, guid);
            }
            _coreToUi.Send(answer);
        }

        private class Handler<T> : IPacEventHandler where T : PacEvent
        {
            private readonly Action<T> _handle;

            public Handler(Action<T> handle) => _handle = handle;

            public Type PacEventType => typeof(T);

            public void HandlePacEvent(PacEvent evnt) => _handle((T)evnt);
        }
    }
}
