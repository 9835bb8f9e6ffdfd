/*
 * Hosted service that runs the sensor and background work when the service starts. On start it
 * runs the background manager with Sysman, ALSSensor and a new MediaKeysInitializer, then starts
 * sensor updates. It then follows system power and session events: updates are stopped on suspend
 * and started on resume, and the background manager runs again after a session unlock or remote
 * connect. On stop it unsubscribes from those events first and then stops sensor updates.
 */
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;
using PellaRel.ZALSAREL.WinService.BackgroundActivity;
using PellaRel.ZALSAREL.WinService.BackgroundActivity.SysmanEnvironment;
using PellaRel.ZALSAREL.WinService.BackgroundActivity.System;
using PellaRel.ZALSAREL.WinService.BackgroundActivity.Video;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using Microsoft.Win32;

using LogLevel = IXROREL.CommonLibrary.Logging.LogLevel;

namespace PellaRel.ZALSAREL.WinService;

public class Worker : IHostedService
{
    private readonly ALSSensor _alsSensor;
    private readonly ALSSensorUpdate _alsSensorUpdate;
    private readonly Sysman _sysman;
    private readonly EventLogHandler _eventLogHandler;
    private readonly ILogger<Worker> _logger;
    private readonly ServiceUserBackgroundManager _serviceUserBackgroundManager;

    public Worker(
        ALSSensor alsSensor,
        ALSSensorUpdate alsSensorUpdate,
        Sysman sysman,
        EventLogHandler eventLogHandler,
        ServiceUserBackgroundManager serviceUserBackgroundManager,
        ILogger<Worker> logger)
    {
        _alsSensor = alsSensor;
        _alsSensorUpdate = alsSensorUpdate;
        _sysman = sysman;
        _eventLogHandler = eventLogHandler;
        _serviceUserBackgroundManager = serviceUserBackgroundManager;
        _logger = logger;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("IGCC Service Worker Started");
        try
        {
            _eventLogHandler.WriteEventEntry("IGCC Service Worker Started");
            // Subscribing before the awaited calls means power and session events can already
            // arrive while start-up work is still running.
            SubscribeToEvents();

            _eventLogHandler.WriteEventEntry("Creating Sensor Update");

            // A new MediaKeysInitializer is built for each call here rather than taken from the
            // container.
            await _serviceUserBackgroundManager.InvokeAsync(_sysman, _alsSensor, new MediaKeysInitializer());

            _eventLogHandler.WriteEventEntry("Invoking Sensor Update");
            // The flag tells ALSSensorUpdate what to do: true starts updates (at start and on
            // resume) and false stops them (at stop and on suspend).
            await _alsSensorUpdate.Invoke(true);
            _eventLogHandler.WriteEventEntry("Invoking Sensor Finished");
        }
        catch (Exception ex)
        {
            // After a failed start the handlers are removed so later power or session events
            // cannot trigger sensor work. The exception is written to the event log and not
            // rethrown, so the host keeps running.
            UnsubscribeFromEvents();
            _eventLogHandler.WriteEventEntry(ex.Message + ex.StackTrace);
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("IGCC Service Worker Stopped");
        _eventLogHandler.WriteEventEntry("IGCC Service Worker Stopped");

        // Unsubscribing before Invoke(false) keeps a resume event from starting updates again
        // after they are stopped.
        UnsubscribeFromEvents();
        _eventLogHandler.WriteEventEntry("IGCC Service Worker - Sensor Stop");
        await _alsSensorUpdate.Invoke(false);
        _eventLogHandler.WriteEventEntry("IGCC Service Worker - Sensor Properly Stopped");
    }

    private void SubscribeToEvents()
    {
        SystemEvents.PowerModeChanged += OnPowerModeChanged;
        SystemEvents.SessionSwitch += OnSessionChange;
    }

    private void UnsubscribeFromEvents()
    {
        SystemEvents.PowerModeChanged -= OnPowerModeChanged;
        SystemEvents.SessionSwitch -= OnSessionChange;
    }

    /// <summary>
    /// The handler is async void because SystemEvents requires that delegate signature, so no
    /// caller awaits it.
    /// </summary>
    private async void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
    {
        _logger.LogInformation("In OnPowerModeChanged: Mode: " + e.Mode.ToString());
        _eventLogHandler.WriteEventEntry("In OnPowerModeChanged: Mode: " + e.Mode.ToString());

        // Modes other than Resume and Suspend only log and do not change sensor state.
        switch (e.Mode)
        {
            case PowerModes.Resume:
                await _alsSensorUpdate.Invoke(true);
                break;
            case PowerModes.Suspend:
                await _alsSensorUpdate.Invoke(false);
                break;
            case PowerModes.StatusChange:
                _logger.LogInformation("Power Status Changed");
                break;
        }
    }

    private async void OnSessionChange(object sender, SessionSwitchEventArgs e)
    {
        _logger.LogInformation("In OnSessionChange: Reason: " + e.Reason.ToString());
        _eventLogHandler.WriteEventEntry("In OnSessionChange: Reason: " + e.Reason.ToString());

        try
        {
            // Session unlock and remote connect both repeat the same background-manager call made
            // at start. Other reasons, such as lock or logoff, do nothing.
            switch (e.Reason)
            {
                case SessionSwitchReason.SessionUnlock:
                    await _serviceUserBackgroundManager.InvokeAsync(_sysman, _alsSensor, new MediaKeysInitializer());
                    break;
                case SessionSwitchReason.RemoteConnect:
                    await _serviceUserBackgroundManager.InvokeAsync(_sysman, _alsSensor, new MediaKeysInitializer());
                    break;
            }
        }
        catch (Exception ex)
        {
            // Exceptions from the background manager are only recorded in the event log, which
            // keeps them from escaping the async void handler.
            _eventLogHandler.WriteEventEntry("OnSessionChange Exception: " + ex.Message + ex.InnerException);
        }
    }
}
