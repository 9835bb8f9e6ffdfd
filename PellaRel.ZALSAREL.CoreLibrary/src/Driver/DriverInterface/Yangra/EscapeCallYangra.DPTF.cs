/*
 * Sends DPTF parameter requests to the graphics driver through the power-conservation escape and
 * returns the driver's KPE_DATA reply. The get and set paths follow the same sequence.
 * GetDPTFParameterType first turns the requested operation into a Param1 key and a KPE_DATA_TYPE.
 * Then a chain of unmanaged blocks is built: a 4-byte value buffer, a KPE_DATA that points to it,
 * and PC_ESCAPE_KPE_DPTF_DATA input and output blocks that point to KPE_DATA copies, all
 * referenced from a PC_ESCAPE_INFO. The header size and checksum are computed over a marshalled
 * copy of that PC_ESCAPE_INFO, and the escape is then sent for AdapterID. On success the reply
 * chain is followed back down, and the first 32-bit value is returned in outputData.PBuffer.
 */
using Microsoft.Win32;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System;
using System.Runtime.InteropServices;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    /// <summary>
    ///  EscapeCallYangra class is inherited from IEscapeInterface
    /// </summary>
    public partial class EscapeCallYangra : IEscapeInterface
    {
        /// <summary>
        /// Process the DPTF Get call
        /// </summary>
        /// <param name="inputData"></param>
        /// <param name="outputData"></param>
        /// <returns></returns>
        public NTStatus ProcessGetKMDDTPFCall(PellaRel.ZALSAREL.CoreLibrary.Power.SDK.Model.SDKInputGetDPTFParams inputData, ref KPE_DATA outputData)
        {
            // NotSupported is returned unchanged if an exception is thrown before the escape call
            // assigns a real status.
            NTStatus ntStatus = NTStatus.NotSupported;
            try
            {
                // These defaults match the default branch of GetDPTFParameterType, so an unmapped
                // operation still produces a request with key 0 and type INT8.
                uint param1 = 0;
                KPE_DATA_TYPE kgetDataType = KPE_DATA_TYPE.KPE_DATA_INT8;
                GetDPTFParameterType(inputData.ParamType, ref param1, ref kgetDataType);
                // Request block the driver reads: Operation comes from the caller, Param1 is the
                // key chosen for the operation, and the spare parameters are zero; KpeData is
                // filled in once the KPE_DATA block has been placed in unmanaged memory.
                PC_ESCAPE_KPE_DPTF_DATA getKProgramDatain = new()
                {
                    Operation = (uint)inputData.OPERATIONType,
                    Status = 0,
                    Param1 = param1,
                    Param2 = 0,
                    Param3 = 0,
                    Param4 = 0,
                    Param5 = 0
                };
                // Reply block the driver writes into; it is pre-filled with the same Param1 and,
                // later, its own KPE_DATA pointer, so both are present in the unmanaged copy the
                // driver receives.
                PC_ESCAPE_KPE_DPTF_DATA getKProgramDataout = new()
                {
                    Operation = 0,
                    Status = 0,
                    Param1 = param1,
                    Param2 = 0,
                    Param3 = 0,
                    Param4 = 0,
                    Param5 = 0
                };
                KPE_DATA kpeDatain = new();
                // kpesize is used both to serialize KPE_DATA and to read it back from the driver's
                // pointer, so the two layouts must match exactly.
                int kpesize = Marshal.SizeOf(typeof(KPE_DATA));
                kpeDatain.Type = kgetDataType;
                // The value buffer is sized to a uint (4 bytes), and BufferLength and DataLength
                // both report those 4 bytes to the driver.
                int getpOutSIzein = Marshal.SizeOf(typeof(uint));
                IntPtr getBufferin = Marshal.AllocHGlobal(getpOutSIzein);
                kpeDatain.PBuffer = (ulong)getBufferin;
                kpeDatain.BufferLength = (uint)getpOutSIzein;
                kpeDatain.DataLength = (uint)getpOutSIzein;

                // KPE_DATA is serialized to bytes, copied into an array of exactly kpesize, and
                // written to unmanaged memory; the address is stored as a 64-bit integer because
                // the escape structures carry pointers as ulong fields.
                byte[] getKpeDatain = new byte[kpesize];
                byte[] buffer = DriverInterface<KPE_DATA>.GetByteArray(kpeDatain);
                IntPtr kpeDataPtrin = Marshal.AllocHGlobal(kpesize);
                Array.Copy(buffer, getKpeDatain, kpesize);
                Marshal.Copy(getKpeDatain, 0, kpeDataPtrin, kpesize);
                getKProgramDatain.KpeData = (ulong)kpeDataPtrin;

                KPE_DATA kpeDataout = new();
                kpeDataout.Type = kgetDataType;
                IntPtr getBufferout = Marshal.AllocHGlobal(getpOutSIzein);
                kpeDataout.PBuffer = (ulong)getBufferin;
                kpeDataout.BufferLength = (uint)getpOutSIzein;
                kpeDataout.DataLength = (uint)getpOutSIzein;

                byte[] getKpeDataout = new byte[kpesize];

                byte[] buffer1 = DriverInterface<KPE_DATA>.GetByteArray(kpeDataout);
                IntPtr kpeDataPtrout = Marshal.AllocHGlobal(kpesize);
                Array.Copy(buffer1, getKpeDataout, kpesize);
                Marshal.Copy(getKpeDataout, 0, kpeDataPtrout, kpesize);
                getKProgramDataout.KpeData = (ulong)kpeDataPtrout;

                // The filled request block is marshalled into pItemget, which becomes pDataIn of
                // the escape.
                byte[] getpDataIn = new byte[Marshal.SizeOf(typeof(PC_ESCAPE_KPE_DPTF_DATA))];
                byte[] getBytes1 = DriverInterface<PC_ESCAPE_KPE_DPTF_DATA>.GetByteArray(getKProgramDatain);

                IntPtr pItemget = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PC_ESCAPE_KPE_DPTF_DATA)));
                Array.Copy(getBytes1, getpDataIn, Marshal.SizeOf(typeof(PC_ESCAPE_KPE_DPTF_DATA)));
                Marshal.Copy(getpDataIn, 0, pItemget, Marshal.SizeOf(typeof(PC_ESCAPE_KPE_DPTF_DATA)));

                // The reply block is marshalled the same way, so the driver finds Param1 and the
                // KpeData pointer already in place when it writes its answer.
                int getOutSize = Marshal.SizeOf(typeof(PC_ESCAPE_KPE_DPTF_DATA));
                byte[] pDataOutget = new byte[getOutSize];
                byte[] pDataOutBytesget = DriverInterface<PC_ESCAPE_KPE_DPTF_DATA>.GetByteArray(getKProgramDataout);
                Array.Copy(pDataOutBytesget, pDataOutget, getOutSize);

                IntPtr pDataOutPtrget = Marshal.AllocHGlobal(getOutSize);
                Marshal.Copy(pDataOutget, 0, pDataOutPtrget, getOutSize);

                int getPowerInfoSIze = Marshal.SizeOf(typeof(PC_ESCAPE_INFO));
                GFX_ESCAPE_HEADER_VER_2 getKHeader = new();

                // PC_ESCAPE_INFO selects the DPTF handler and carries the two block addresses;
                // DataInSize and DataOutSize are both the size of PC_ESCAPE_KPE_DPTF_DATA.
                PC_ESCAPE_INFO getdata = default;
                getdata.EscapeOperation = PC_ESCAPE_OPERATION.PC_ESCAPE_DPTF_HANDLER;

                getdata.pDataIn = (ulong)pItemget;
                getdata.pDataOut = (ulong)pDataOutPtrget;
                getdata.DataInSize = (uint)getpDataIn.Length;
                getdata.DataOutSize = (uint)pDataOutget.Length;

                GetPowerHeaderEvent(PC_ESCAPE_OPERATION.PC_ESCAPE_DPTF_HANDLER);

                getKHeader.EscapeCode = (uint)DD_ESCAPE_FUNC.DD_ESC_POWER_CONSERVATION;
                // Size counts only the payload after the header. For example, if PC_ESCAPE_INFO
                // marshals to 64 bytes and the header to 24, Size is 40.
                getKHeader.Size = (uint)(getPowerInfoSIze - Marshal.SizeOf(typeof(GFX_ESCAPE_HEADER_VER_2)));

                // The block holds the marshalled PC_ESCAPE_INFO, with its header still default, so
                // the checksum can be computed over real bytes. fDeleteOld is false because the
                // memory is freshly allocated.
                var getpOutGetKProgramSize = getPowerInfoSIze + getKHeader.Size;
                IntPtr getpOutGetKProgram = Marshal.AllocHGlobal((int)getpOutGetKProgramSize);
                Marshal.StructureToPtr(getdata, getpOutGetKProgram, false);

                // The header checksum is the sum over the Size bytes that follow the header in this
                // block, worked out before the header is attached to the escape data.
                getKHeader.CheckSum = SumOfBufferData(IntPtr.Add(getpOutGetKProgram, Marshal.SizeOf(typeof(GFX_ESCAPE_HEADER_VER_2))), getKHeader.Size);
                // The header is attached to the managed struct passed by ref to the escape; the
                // unmanaged block above is used only to compute the checksum.
                getdata.Header = getKHeader;

                // The driver answers through pDataOutPtrget and the pointers inside it, not
                // through getdata, so the reply has to be read from unmanaged memory afterwards.
                ntStatus = DriverInterface<PC_ESCAPE_INFO>.InvokeDriverEscapePower(AdapterID,
                       ref getdata,
                       false);

                // On failure outputData is left exactly as the caller passed it, and only the
                // status reports the error.
                if (ntStatus != NTStatus.Success)
                {
                    LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetPowerConservationData. Driver Escape Failed.", LogLevel.Error);
                }
                else
                {
                    // The reply block is copied back from unmanaged memory so the KpeData pointer
                    // the driver left there can be followed.
                    Marshal.Copy(pDataOutPtrget, pDataOutget, 0, getOutSize);
                    getKProgramDataout = DriverInterface<PC_ESCAPE_KPE_DPTF_DATA>.GetStructure(pDataOutget);
                    KPE_DATA outData = new();
                    byte[] outDataBuffer = new byte[kpesize];
                    // KPE_DATA is read from whatever address KpeData holds after the call, using
                    // the same kpesize used to write it.
                    Marshal.Copy((System.IntPtr)getKProgramDataout.KpeData, outDataBuffer, 0, kpesize);
                    outData = DriverInterface<KPE_DATA>.GetStructure(outDataBuffer);
                    // Only the first four bytes at PBuffer are read, as a signed int, whatever
                    // KPE_DATA_TYPE was requested.
                    int Param1out = Marshal.ReadInt32((IntPtr)outData.PBuffer);
                    // The driver's lengths are kept, Type is reset to the locally chosen type, and
                    // PBuffer now carries the value itself rather than an address. A read of 45
                    // gives PBuffer 45, while a negative int such as -1 sign-extends to
                    // 0xFFFFFFFFFFFFFFFF.
                    outputData = outData;
                    outputData.Type = kgetDataType;
                    outputData.PBuffer = (ulong)Param1out;
                }
                // The frees come after the reply has been read, because outData.PBuffer and
                // KpeData can point into these blocks; they run only when no exception occurred.
                Marshal.FreeHGlobal(getBufferin);
                Marshal.FreeHGlobal(kpeDataPtrin);
                Marshal.FreeHGlobal(getBufferout);
                Marshal.FreeHGlobal(kpeDataPtrout);
                Marshal.FreeHGlobal(pItemget);
                Marshal.FreeHGlobal(pDataOutPtrget);
                Marshal.FreeHGlobal(getpOutGetKProgram);
            }
            catch (Exception ex)
            {
                // ntStatus keeps its last value here: NotSupported if the exception came before
                // the escape, or the escape's own status if it came while reading the reply.
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetKMDDTPFCall " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return ntStatus;
        }

        /// <summary>
        /// Process the DPTF Set call
        /// </summary>
        /// <param name="inputData"></param>
        /// <param name="outputData"></param>
        /// <returns></returns>
        public NTStatus ProcessSetKMDDTPFCall(PellaRel.ZALSAREL.CoreLibrary.Power.SDK.Model.SDKInputSetDPTFParams inputData, ref KPE_DATA outputData)
        {
            // Same sequence as ProcessGetKMDDTPFCall; the difference is that the value buffer
            // carries inputData.Data to the driver instead of starting empty.
            NTStatus ntStatus = NTStatus.NotSupported;
            try
            {
                uint param1 = 0;
                KPE_DATA_TYPE kgetDataType = KPE_DATA_TYPE.KPE_DATA_INT8;
                // The key and type come from the same mapping as the get path, and the request's
                // direction is carried in Operation from inputData.OPERATIONType.
                GetDPTFParameterType(inputData.ParamType, ref param1, ref kgetDataType);
                PC_ESCAPE_KPE_DPTF_DATA setKProgramDatain = new()
                {
                    Operation = (uint)inputData.OPERATIONType,
                    Status = 0,
                    Param1 = param1,
                    Param2 = 0,
                    Param3 = 0,
                    Param4 = 0,
                    Param5 = 0
                };
                PC_ESCAPE_KPE_DPTF_DATA setKProgramDataout = new()
                {
                    Operation = 0,
                    Status = 0,
                    Param1 = param1,
                    Param2 = 0,
                    Param3 = 0,
                    Param4 = 0,
                    Param5 = 0
                };
                KPE_DATA kpeDatain = new();
                int kpesize = Marshal.SizeOf(typeof(KPE_DATA));
                kpeDatain.Type = kgetDataType;
                int setpOutSIzein = Marshal.SizeOf(typeof(uint));
                IntPtr setBufferin = Marshal.AllocHGlobal(setpOutSIzein);
                // inputData.Data is cast to int and written as the four bytes of the value buffer;
                // this is the value being set.
                Marshal.WriteInt32(setBufferin, (int)inputData.Data);
                kpeDatain.PBuffer = (ulong)setBufferin;
                kpeDatain.BufferLength = (uint)setpOutSIzein;
                kpeDatain.DataLength = (uint)setpOutSIzein;

                byte[] setKpeDatain = new byte[kpesize];
                byte[] buffer = DriverInterface<KPE_DATA>.GetByteArray(kpeDatain);
                IntPtr kpeDataPtrin = Marshal.AllocHGlobal(kpesize);
                Array.Copy(buffer, setKpeDatain, kpesize);
                Marshal.Copy(setKpeDatain, 0, kpeDataPtrin, kpesize);
                // The request block takes the address of the KPE_DATA that points to the value
                // written above, so the driver reaches the new value through KpeData.
                setKProgramDatain.KpeData = (ulong)kpeDataPtrin;

                KPE_DATA kpeDataout = new();
                kpeDataout.Type = kgetDataType;
                IntPtr setBufferout = Marshal.AllocHGlobal(setpOutSIzein);
                kpeDataout.PBuffer = (ulong)setBufferin;
                kpeDataout.BufferLength = (uint)setpOutSIzein;
                kpeDataout.DataLength = (uint)setpOutSIzein;

                byte[] setKpeDataout = new byte[kpesize];

                byte[] buffer1 = DriverInterface<KPE_DATA>.GetByteArray(kpeDataout);
                IntPtr kpeDataPtrout = Marshal.AllocHGlobal(kpesize);
                Array.Copy(buffer1, setKpeDataout, kpesize);
                Marshal.Copy(setKpeDataout, 0, kpeDataPtrout, kpesize);
                setKProgramDataout.KpeData = (ulong)kpeDataPtrout;

                byte[] setpDataIn = new byte[Marshal.SizeOf(typeof(PC_ESCAPE_KPE_DPTF_DATA))];
                byte[] setBytes1 = DriverInterface<PC_ESCAPE_KPE_DPTF_DATA>.GetByteArray(setKProgramDatain);

                IntPtr pItemset = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PC_ESCAPE_KPE_DPTF_DATA)));
                Array.Copy(setBytes1, setpDataIn, Marshal.SizeOf(typeof(PC_ESCAPE_KPE_DPTF_DATA)));
                Marshal.Copy(setpDataIn, 0, pItemset, Marshal.SizeOf(typeof(PC_ESCAPE_KPE_DPTF_DATA)));

                int setOutSize = Marshal.SizeOf(typeof(PC_ESCAPE_KPE_DPTF_DATA));
                byte[] pDataOutset = new byte[setOutSize];
                byte[] pDataOutBytesset = DriverInterface<PC_ESCAPE_KPE_DPTF_DATA>.GetByteArray(setKProgramDataout);
                Array.Copy(pDataOutBytesset, pDataOutset, setOutSize);

                IntPtr pDataOutPtrset = Marshal.AllocHGlobal(setOutSize);
                Marshal.Copy(pDataOutset, 0, pDataOutPtrset, setOutSize);

                int getPowerInfoSIze = Marshal.SizeOf(typeof(PC_ESCAPE_INFO));
                GFX_ESCAPE_HEADER_VER_2 setKHeader = new();

                PC_ESCAPE_INFO setdata = default;
                setdata.EscapeOperation = PC_ESCAPE_OPERATION.PC_ESCAPE_DPTF_HANDLER;

                setdata.pDataIn = (ulong)pItemset;
                setdata.pDataOut = (ulong)pDataOutPtrset;
                setdata.DataInSize = (uint)setpDataIn.Length;
                setdata.DataOutSize = (uint)pDataOutset.Length;

                GetPowerHeaderEvent(PC_ESCAPE_OPERATION.PC_ESCAPE_DPTF_HANDLER);

                setKHeader.EscapeCode = (uint)DD_ESCAPE_FUNC.DD_ESC_POWER_CONSERVATION;
                // Size and checksum are computed exactly as in the get path, over the
                // PC_ESCAPE_INFO bytes that follow the header.
                setKHeader.Size = (uint)(getPowerInfoSIze - Marshal.SizeOf(typeof(GFX_ESCAPE_HEADER_VER_2)));

                var setpOutGetKProgramSize = getPowerInfoSIze + setKHeader.Size;
                IntPtr setpOutGetKProgram = Marshal.AllocHGlobal((int)setpOutGetKProgramSize);
                Marshal.StructureToPtr(setdata, setpOutGetKProgram, false);

                setKHeader.CheckSum = SumOfBufferData(IntPtr.Add(setpOutGetKProgram, Marshal.SizeOf(typeof(GFX_ESCAPE_HEADER_VER_2))), setKHeader.Size);
                setdata.Header = setKHeader;

                // As in the get path, the reply arrives through pDataOutPtrset and the pointers
                // inside it.
                ntStatus = DriverInterface<PC_ESCAPE_INFO>.InvokeDriverEscapePower(AdapterID,
                       ref setdata,
                       false);

                if (ntStatus != NTStatus.Success)
                {
                    LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetPowerConservationData. Driver Escape Failed.", LogLevel.Error);
                }
                else
                {
                    Marshal.Copy(pDataOutPtrset, pDataOutset, 0, setOutSize);
                    setKProgramDataout = DriverInterface<PC_ESCAPE_KPE_DPTF_DATA>.GetStructure(pDataOutset);
                    KPE_DATA outData = new();
                    byte[] outDataBuffer = new byte[kpesize];
                    Marshal.Copy((System.IntPtr)setKProgramDataout.KpeData, outDataBuffer, 0, kpesize);
                    outData = DriverInterface<KPE_DATA>.GetStructure(outDataBuffer);
                    // The first 32-bit value at the reply's PBuffer is returned in
                    // outputData.PBuffer, just like a get.
                    int Param1out = Marshal.ReadInt32((IntPtr)outData.PBuffer);
                    outputData = outData;
                    outputData.Type = kgetDataType;
                    outputData.PBuffer = (ulong)Param1out;
                }
                // All seven unmanaged blocks are released only after the reply has been copied
                // out, and only when no exception occurred.
                Marshal.FreeHGlobal(setBufferin);
                Marshal.FreeHGlobal(kpeDataPtrin);
                Marshal.FreeHGlobal(setBufferout);
                Marshal.FreeHGlobal(kpeDataPtrout);
                Marshal.FreeHGlobal(pItemset);
                Marshal.FreeHGlobal(pDataOutPtrset);
                Marshal.FreeHGlobal(setpOutGetKProgram);
            }
            catch (Exception ex)
            {
                // The status returned after an exception depends on whether the escape had already
                // run, as in the get path.
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetKMDDTPFCall " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return ntStatus;
        }

        /// <summary>
        /// Get the Setting type
        /// </summary>
        /// <param name="type"></param>
        /// <param name="Param1"></param>
        /// <param name="kpeDataType"></param>
        private static void GetDPTFParameterType(DPTF_OPS type, ref uint Param1, ref KPE_DATA_TYPE kpeDataType)
        {
            // Param1 is cleared first and kpeDataType is set in every branch, so the caller's
            // earlier values never pass through.
            Param1 = 0;
            try
            {
                // Each operation maps to a fixed 32-bit key and the data type the driver expects
                // for it. Some get and set operations share one key, for example both peak-power
                // pairs, so the Operation field also sent in the escape block is what tells them
                // apart.
                switch (type)
                {
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_TEMP:
                        Param1 = 0x504D545F;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_TEMPERATURE;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_POWER_LIMIT_1:
                        Param1 = 0x304C5047;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_POWER;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_POWER_LIMIT_2:
                        Param1 = 0x304C5042;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_POWER;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_PL1_TAU:
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_TIME;
                        Param1 = 0x55415447;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_PEAK_POWER_AC:
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_POWER;
                        Param1 = 0x30415050;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_PEAK_POWER_LIMIT_BATTERY:
                        Param1 = 0x30425050;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_POWER;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_INSTANTANEOUS_POWER:
                        Param1 = 0x30504947;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_POWER;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_ENERGY:
                        Param1 = 0x30434547;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_UINT32;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_ENERGY_UNIT:
                        Param1 = 0x30554547;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_UINT32;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_ACTIVITY_BITS:
                        Param1 = 0x57434147;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_UINT32;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_TIMESTAMP_BITS:
                        Param1 = 0x57435447;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_UINT32;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_ACTIVITY_COUNTER:
                        Param1 = 0x43414747;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_UINT64;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_TIMESTAMP_COUNTER:
                        Param1 = 0x43535447;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_UINT64;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_GET_FLIP_INFO:
                        Param1 = 0x30494647;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_STRUCTURE;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_SET_POWER_LIMIT_1:
                        Param1 = 0x304C5053;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_POWER;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_SET_POWER_LIMIT_2:
                        Param1 = 0x304C5042;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_POWER;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_SET_PL1_TAU:
                        Param1 = 0x55415453;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_TIME;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_SET_PEAK_POWER_AC:
                        Param1 = 0x30415050;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_POWER;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_SET_PEAK_POWER_LIMIT_BATTERY:
                        Param1 = 0x30425050;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_POWER;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_SET_ENERGY_THRESHOLD:
                        Param1 = 0x30544553;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_UINT32;
                        break;
                    case DPTF_OPS.DPTF_KPE_DGFX_SET_ENERGY_THRESH_INT_DISABLE:
                        Param1 = 0x30494544;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_UINT32;
                        break;
                    // Unlisted operations give key 0 and type INT8, and the callers still send the
                    // escape with those values.
                    default:
                        Param1 = 0;
                        kpeDataType = KPE_DATA_TYPE.KPE_DATA_INT8;
                        break;
                }
            }
            catch (Exception ex)
            {
                // If an exception were caught here, the outputs would keep whatever had been
                // assigned before it.
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetDPTFParameterType. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
        }

        /// <summary>
        /// Connect to driver to get the power conservation data
        /// </summary>
        /// <param name="powerConsData"></param>
        /// <returns></returns>
        private NTStatus GetPowerConservationData(ref DriverInterface.Legacy.Model.PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS powerConsData)
        {
            // Unlike the DPTF path, this uses a plain GFX_ESCAPE_HEADER from GetDisplayHeader, and
            // InvokeDriverEscape takes the arguments struct by ref, so the driver's reply lands
            // directly in powerConsData.
            GFX_ESCAPE_HEADER pHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_POWER_CONSERVATION);
            NTStatus status = DriverInterface<DriverInterface.Legacy.Model.PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS>.InvokeDriverEscape(AdapterID,
                       pHeader,
                       ref powerConsData,
                       false);

            // A failure is logged, and the status is returned for the caller to act on.
            if (status != NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetPowerConservationData. Driver Escape Failed.", LogLevel.Error);
            }
            return status;
        }

        /// <summary>
        /// Connect to driver to set the power conservation data
        /// </summary>
        /// <param name="powerConsData"></param>
        /// <returns></returns>
        private NTStatus SetPowerConservationData(ref DriverInterface.Legacy.Model.PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS powerConsData)
        {
            // The body is the same as GetPowerConservationData, so anything that marks the request
            // as a set has to already be in powerConsData.
            GFX_ESCAPE_HEADER pHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_POWER_CONSERVATION);
            NTStatus status = DriverInterface<DriverInterface.Legacy.Model.PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS>.InvokeDriverEscape(AdapterID,
                       pHeader,
                       ref powerConsData,
                       false);

            // A failure is logged, and the status is passed back unchanged.
            if (status != NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetPowerConservationData. Driver Escape Failed.", LogLevel.Error);
            }
            return status;
        }
    }
}
