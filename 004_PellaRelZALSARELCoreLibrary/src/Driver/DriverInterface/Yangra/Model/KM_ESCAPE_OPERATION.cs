/*
 * Kernel-mode escape operation codes, held as unsigned 32-bit values, with zero reserved for an
 * unknown operation.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    public enum KM_ESCAPE_OPERATION : uint
    {
        KM_ESCAPE_UNKNOWN = 0,
        KM_ESCAPE_TIMESTAMP = 1,
        /// <summary>
        /// Members without a value count up from TIMESTAMP's 1, so this is 2 and SET_WIDI_SRC is 3;
        /// inserting a member shifts every later code.
        /// </summary>
        KM_ESCAPE_OVCAPS_OVERRIDE,
        KM_ESCAPE_SET_WIDI_SRC,
        KM_ESCAPE_BUFDBG_GET_INFO,
        KM_ESCAPE_BUFDBG_ENABLE,
        KM_ESCAPE_BUFDBG_GET_MSGS,
        KM_ESCAPE_REGISTER_DMA_COMPLETE_EVENT_HANDLE,
        KM_ESCAPE_INDUCE_ENGINE_RESET,
        KM_ESCAPE_DEFERRED_WAIT_GET_INFO,
        KM_ESCAPE_PREEMPT_TESTMODE,
        KM_ESCAPE_GET_RENDER_CUSTOM_ERROR,
        KM_ESCAPE_GUC_LOGBUFFER_FLUSH,
        KM_ESCAPE_ZALSAREL_GET_SET_ASYNC_COMPUTE,           // Preemption - Heavy
        /// <summary>
        /// Equals 14, one past the last real operation.
        /// </summary>
        KM_ESCAPE_MAX
    }
}
