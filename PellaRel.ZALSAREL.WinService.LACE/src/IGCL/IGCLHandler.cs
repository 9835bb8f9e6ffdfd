/*
 * Wraps the graphics control library for adapter queries. The constructor opens the library
 * handle, reads the adapter list and creates an empty display list for each adapter LUID, and sets
 * _initialized only if every step succeeds. GetAdapters and IsLaceSupported return an empty list
 * or false when initialization did not complete. IsLaceSupported finds the adapter by LUID and
 * queries power optimization caps by its index. Dispose closes the library handle.
 */
using ControlApi;
using Shared;

namespace PellaRel.ZALSAREL.WinService.LACE.IGCL
{
    internal class IGCLHandler : IDisposable
    {
        private readonly Wrapper _wrapper = new(true);
        private List<GfxAdapter> _gfxAdapters = new();
        /// <summary>
        /// Keyed by adapter LUID, each entry starting as an empty list.
        /// </summary>
        private Dictionary<LUID, List<GfxDisplay>> _gfxDisplays = new();
        private bool _initialized;

        /// <summary>
        /// Constructor
        /// </summary>
        public IGCLHandler()
        {
            Initialize();
        }

        /// <summary>
        /// Get available adapters
        /// </summary>
        /// <returns>List of adapters</returns>
        public List<GfxAdapter> GetAdapters()
        {
            if (!_initialized)
            {
                Logger.Instance.Error($"{nameof(GetAdapters)}. IGCL not initialized");
                return new List<GfxAdapter>();
            }

            // Returns the internal list itself, not a copy, so the caller shares it with this
            // handler.
            return _gfxAdapters;
        }

        /// <summary>
        /// Check if adapter supports LACE
        /// </summary>
        /// <param name="adapterId"> LUID of the adapter</param>
        /// <returns> true if adapter supports LACE </returns>
        public bool IsLaceSupported(LUID adapterId)
        {
            if (!_initialized)
            {
                Logger.Instance.Error($"{nameof(IsLaceSupported)}. IGCL not initialized");
                return false;
            }

            var caps = GetPowerOptimizationCaps(adapterId);
            return caps.Lace;
        }

        /// <summary>
        /// Initialize igcl wrapper and load adapters and displays in to the internal list
        /// </summary>
        private void Initialize()
        {
            if (_initialized)
            {
                return;
            }
            _initialized = false;

            try
            {
                // Every early return or exception below leaves _initialized false, so later calls
                // report not initialized instead of using partial data.
                if (!_wrapper.InitializeControlLibraryHandle())
                {
                    Logger.Instance.Error("Initialize. ctlInit failed");
                    return;
                }

                _gfxAdapters = _wrapper.GetAdaptersInfo();
                if (_gfxAdapters.Count == 0)
                {
                    Logger.Instance.Error("Initialize. No adapters");
                    return;
                }

                foreach (var adapter in _gfxAdapters)
                {
                    // Add throws on a repeated LUID; the catch below then leaves the handler
                    // uninitialized.
                    _gfxDisplays.Add(adapter.AdapterId, new List<GfxDisplay>());
                }
                _wrapper.GetDisplaysInfo();
            }
            catch (Exception e)
            {
                Logger.Instance.Exception("Initialize", e);
                return;
            }

            _initialized = true;
        }

        /// <summary>
        /// Searches the adapters linearly by LUID. An unknown LUID or an exception yields a newly
        /// constructed settings object instead of real caps.
        /// </summary>
        private PowerOptimizationSettings GetPowerOptimizationCaps(LUID adapterId)
        {
            try
            {
                foreach (var gfxAdapter in _gfxAdapters)
                {
                    if (gfxAdapter.AdapterId == adapterId)
                    {
                        return _wrapper.GetPowerOptimizationCaps(gfxAdapter.AdapterIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Exception($"{nameof(GetPowerOptimizationCaps)}", ex);
                return new PowerOptimizationSettings();
            }
            return new PowerOptimizationSettings();
        }

        /// <summary>
        /// Close igcl wrapper handler
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose function
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Closes the library handle even when Initialize stopped part way.
            if (disposing)
            {
                _wrapper.CloseControlLibraryHandle();
            }
        }
    }
}
