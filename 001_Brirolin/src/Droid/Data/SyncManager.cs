/*
 * Runs a data sync in stages on a thread-pool thread: pairing first, then recordings, deep links,
 * channels and showcase together, then events and player images together, then channel images in
 * the background without waiting. A sync starts only when an auth file exists, and a call made
 * while one is running is dropped rather than queued. After each sync that starts, whether it
 * succeeds or fails, a "SyncComplete" message is sent.
 */
using System;
using System.Threading.Tasks;
using Brirolin.Shared.Data;
using Brirolin.Shared.Interfaces;
using Android.Util;

namespace Brirolin.Droid.Data
{
  public class SyncManager : ISyncManager
  {
    private readonly IMessenger _messenger;
    private readonly IPairingManager _pairingManager;
    private readonly IRecordingManager _recordingManager;
    private readonly IDeepLinkSyncManager _deepLinkManager;
    private readonly IChannelSyncManager _channelManager;
    private readonly IShowcaseSyncManager _showcaseManager;
    private readonly IAuthRepository _authRepository;
    private readonly IEventManager _eventManager;
    private IImageManager _imageManager;
    private bool _syncInProgress;

    public SyncManager(IMessenger messenger,
      IPairingManager pairingManager,
      IRecordingManager recordingManager,
      IDeepLinkSyncManager deepLinkManager,
      IChannelSyncManager channelManager,
      IShowcaseSyncManager showcaseManager,
      IAuthRepository authRepository,
      IEventManager eventManager,
      IImageManager imageManager)
    {
      _messenger = messenger;
      _pairingManager = pairingManager;
      _recordingManager = recordingManager;
      _deepLinkManager = deepLinkManager;
      _channelManager = channelManager;
      _showcaseManager = showcaseManager;
      _authRepository = authRepository;
      _eventManager = eventManager;
      _imageManager = imageManager;

      // A "LongMaintenanceTimerElapsed" message starts a sync, and the Task returned by Sync is
      // discarded.
      messenger.Subscribe(this, "LongMaintenanceTimerElapsed", () =>
      {
        Sync();
      });
    }

    public Task Sync()
    {
      return Task.Run(() =>
      {
        DoSync();
      });
    }

    private void DoSync()
    {
      // Both early returns come before the try block, so no "SyncComplete" message is sent when
      // there is no auth file or a sync is already running.
      if (_authRepository.AuthFile == null) return;
      if (_syncInProgress) return; // Current sync running, drop this call

      _syncInProgress = true;
      Info("Sync started");
      try
      {
        var pairSync = _pairingManager.Sync();
        // Pairing must finish before the other managers run. Wait rethrows a failure as an
        // AggregateException, which skips the remaining stages but still runs the finally block.
        pairSync.Wait();

        var recordingSync = _recordingManager.Sync();
        var deepLinkSync = _deepLinkManager.Sync();
        var channelSync = _channelManager.Sync();
        var showcaseSync = _showcaseManager.Sync();
        Task.WaitAll(recordingSync, deepLinkSync, channelSync, showcaseSync);

        var eventSync = _eventManager.Sync(true);
        var playerImagesSync = _imageManager.SyncPlayersImagesAsync();

        Task.WaitAll(eventSync, playerImagesSync);

        Task.Run(async () =>
        {
          // None of the stuff we display depends on the channel art. This is
          // purely for cache population
          await _imageManager.SyncChannelImagesAsync();
        });
      }
      finally
      {
        _syncInProgress = false;
        SendSyncCompleteMessage();
        Info("Sync complete");
      }
    }

    private void Info(string message)
    {
      Log.Info("SyncManager", message);
    }

    private void SendSyncCompleteMessage()
    {
      Info("Sending sync complete message.");
      _messenger.Notify("SyncComplete");
    }
  }
}
