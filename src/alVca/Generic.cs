/*
 * Exposes the native virtual card functions as managed methods that each return the native status
 * as a Status_t, covering card and VC selection, ISO select and authenticate, proximity checks,
 * configuration and response decryption. Every method passes the address from m_pDataParams, so
 * all calls share one native parameter block, which a derived class must pin into m_pDataParamsInt
 * first. Wrappers narrow Int32 arguments to UInt16 and derive length bytes from array lengths,
 * using 0 for null arrays. Output buffers are allocated at a fixed size before each call, and
 * several methods then trim them to the returned length or set them to null on failure.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.alVca
{
    public abstract class Generic
    {
        /// <summary>
        /// Handle to the pinned native parameter block; a derived class allocates it and
        /// m_pDataParams reads its address, so it must be allocated and pinned before any wrapper
        /// here runs.
        /// </summary>
        protected GCHandle m_pDataParamsInt;

        /// <summary>
        /// Each import returns the native status word, which the wrappers cast to Status_t; array
        /// arguments are buffers the native side reads or fills, so their sizes must cover what it
        /// writes.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_StartCardSelection(IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_FinalizeCardSelection(IntPtr pDataParams, out UInt16 pNumValidIids);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_SelectVc(IntPtr pDataParams, UInt16 wValidIidIndex,
            UInt16 wKeyNumber, UInt16 wKeyVersion);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_DeselectVc(IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_VcSupport(IntPtr pDataParams, Byte[] pIid,
            UInt16 wKeyEncNumber, UInt16 wKeyEncVersion, UInt16 wKeyMacNumber, UInt16 wKeyMacVersion);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_VcSupportLast(IntPtr pDataParams, Byte[] pIid,
            Byte bLenCap, Byte[] pPcdCapabilities, UInt16 wKeyEncNumber, UInt16 wKeyEncVersion, UInt16 wKeyMacNumber, UInt16 wKeyMacVersion);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalVca_GetIidInfo(IntPtr pDataParams, UInt16 wValidIidIndex, out UInt16 pIidIndex,
            out Byte pVcUidSize, Byte[] pVcUid, out Byte pInfo, Byte[] pPdCapabilities);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_IsoSelect(IntPtr pDataParams, Byte bSelectionControl,
            Byte bOption, Byte bDFnameLen, Byte[] pDFname, Byte[] pDivInput, Byte bDivInputLen, Byte bEncKeyNo,
            Byte bEncKeyVer, Byte bMacKeyNo, Byte bMacKeyVer, Byte[] pResponse, out UInt16 pRespLen);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_IsoExternalAuthenticate(IntPtr pDataParams, Byte[] pInData,
            UInt16 wKeyNumber, UInt16 wKeyVersion);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_ProximityCheck(IntPtr pDataParams,
            Byte bGenerateRndC, Byte[] pRndC, Byte bPps1, Byte bNumSteps, UInt16 wKeyNumber, UInt16 wKeyVersion,
            Byte[] pUsedRndC);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_ProximityCheckNew(IntPtr pDataParams,
            Byte bGenerateRndC, Byte[] pPrndC, Byte bNumSteps,
            UInt16 wKeyNumber, UInt16 wKeyVersion, Byte[] pDivInput, Byte bDivInputLen,
            ref Byte pOption, Byte[] pPubRespTime, Byte[] pResponse, out UInt16 pRespLen, Byte[] pCumRndRC);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_PrepareProximityCheckNew(IntPtr pDataParams,
            ref Byte pOption, Byte[] pPubRespTime, Byte[] pResponse, out UInt16 pRespLen);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_ExecuteProximityCheckNew(IntPtr pDataParams,
            Byte bGenerateRndC, Byte[] pPrndC, Byte bNumSteps, Byte[] pPubRespTime,
            Byte[] pCumRndRC);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_VerifyProximityCheckNew(IntPtr pDataParams,
            Byte bOption, Byte[] pPubRespTime, Byte[] aResponse, UInt16 wRespLen,
            UInt16 wKeyNumber, UInt16 wKeyVersion, Byte[] pRndCmdResp);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_VerifyProximityCheckUtility(IntPtr pDataParams,
            Byte[] pCmdMac, Byte[] pCmdResp);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_SetConfig(IntPtr pDataParams, UInt16 wConfig, UInt16 wValue);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_GetConfig(IntPtr pDataParams, UInt16 wConfig,
            ref UInt16 pValue);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_SetApplicationType(IntPtr pDataParams, IntPtr pAlDataParams);

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phalVca_DecryptResponse(IntPtr pDataParams, UInt16 wKeyNo,
            UInt16 wKeyVersion, Byte[] pInData, Byte[] pRandChal, Byte[] pVCData);


        public Status_t StartCardSelection()
        {
            return (Status_t)phalVca_StartCardSelection(m_pDataParams);
        }

        public Status_t FinalizeCardSelection(out Int32 pNumValidIids)
        {
            // The native count is UInt16; it lands in a local and is widened to Int32 for the
            // caller, so any value from 0 to 65535 fits.
            UInt16 numValidIids = 0;
            Status_t status = (Status_t)phalVca_FinalizeCardSelection(m_pDataParams, out numValidIids);
            pNumValidIids = numValidIids;

            return status;
        }

        public Status_t SelectVc(Int32 wValidIidIndex,
            Int32 wKeyNumber, Int32 wKeyVersion)
        {
            // In C#'s default unchecked context the casts keep only the low 16 bits, so an index
            // of 65537 reaches the native call as 1.
            return (Status_t)phalVca_SelectVc(m_pDataParams, (UInt16)wValidIidIndex,
            (UInt16)wKeyNumber, (UInt16)wKeyVersion);
        }

        public Status_t DeselectVc()
        {
            return (Status_t)phalVca_DeselectVc(m_pDataParams);
        }

        public Status_t VcSupport(Byte[] pIid, Int32 wKeyEncNumber, Int32 wKeyEncVersion,
            Int32 wKeyMacNumber, Int32 wKeyMacVersion)
        {
            return (Status_t)phalVca_VcSupport(m_pDataParams, pIid,
                (UInt16)wKeyEncNumber,(UInt16)wKeyEncVersion,
                (UInt16)wKeyMacNumber,(UInt16)wKeyMacVersion);
        }

        public Status_t VcSupportLast(Byte[] pIid, Byte[] pPcdCapabilities, Int32 wKeyEncNumber, Int32 wKeyEncVersion, 
            Int32 wKeyMacNumber, Int32 wKeyMacVersion)
        {
            // bLenCap is the capability array's length narrowed to one byte, 0 when the array is
            // null; in an unchecked context a 300-byte array would be reported as 44.
            return (Status_t)phalVca_VcSupportLast(m_pDataParams, pIid, 
                (pPcdCapabilities == null? (byte)0 : (byte)(pPcdCapabilities.Length)), 
                pPcdCapabilities,
                (UInt16)wKeyEncNumber,
                (UInt16)wKeyEncVersion, 
                (UInt16)wKeyMacNumber, 
                (UInt16)wKeyMacVersion);
        }

        public Status_t GetIidInfo(Int32 wValidIidIndex,
            out Int32 pIidIndex, out Byte[] pVcUid, out Byte pInfo,
            out Byte[] pPdCapabilities)
        {
            Byte vcUidSize = 0;
            UInt16 iidIndex = 0;

            // Fixed buffers of 7 bytes for the VC UID and 2 for the PD capabilities; the native
            // call fills them and reports the UID's real size separately.
            pVcUid = new Byte[7];
            pPdCapabilities = new Byte[2];
            pIidIndex = 0;
            pInfo = 0;
            
            Status_t status = (Status_t)phalVca_GetIidInfo(m_pDataParams, (UInt16)wValidIidIndex,
            out iidIndex, out vcUidSize, pVcUid, out pInfo, pPdCapabilities);

            // The IID index is copied back even when the call fails.
            pIidIndex = iidIndex;
            // On success the UID array shrinks to the reported size, e.g. a size of 4 keeps the
            // first 4 of the 7 bytes; on failure the caller gets the full 7-byte buffer.
            if (status.Equals(Error_Gen.SUCCESS))
            {
                Array.Resize<Byte>(ref pVcUid, (Int32)vcUidSize);
            }

            return status;
        }

        public Status_t IsoSelect(Byte bSelectionControl, Byte bOption, Byte[] pDFname, out Byte[] pFCI)
        {
            UInt16 respLen = 0;

            // The FCI buffer holds at most 64 bytes.
            pFCI = new Byte[64];
            // This overload sends no diversification input (null, length 0) and 0xFF for both key
            // numbers and both key versions.
            Status_t status = (Status_t)phalVca_IsoSelect(m_pDataParams, bSelectionControl, bOption,
                pDFname == null? (Byte)0 : (Byte)(pDFname.Length), pDFname, null, 0, 0xFF, 0xFF, 0xFF, 0xFF, pFCI, out respLen);
            // Only a successful call that returned data yields an array trimmed to respLen, e.g.
            // 18 bytes; a success with no data, or any failure, yields null.
            if (status.Equals(Error_Gen.SUCCESS) && respLen != 0)
            {
                Array.Resize<Byte>(ref pFCI, (Int32)(respLen));
            }
            else
            {
                pFCI = null;
            }

            return status;
        }

        public Status_t IsoSelect(Byte bSelectionControl, Byte bOption, Byte[] aDFname, Byte[] pDivInput,
            Byte bEncKeyNo, Byte bEncKeyVer, Byte bMacKeyNo, Byte bMacKeyVer, out Byte[] aResponse)
        {
            UInt16 respLen = 0;

            aResponse = new Byte[64];
            // The name and diversification lengths both come from their arrays, 0 when null; the
            // response then follows the same trim-or-null rule as the other overload.
            Status_t status = (Status_t)phalVca_IsoSelect(m_pDataParams, bSelectionControl, bOption,
                aDFname == null ? (Byte)0 : (Byte)(aDFname.Length),aDFname, pDivInput,
                pDivInput == null ? (Byte)0 : (Byte)(pDivInput.Length), bEncKeyNo, bEncKeyVer, bMacKeyNo, bMacKeyVer, aResponse, out respLen);
            if (status.Equals(Error_Gen.SUCCESS) && respLen != 0)
            {
                Array.Resize<Byte>(ref aResponse, (Int32)(respLen));
            }
            else
            {
                aResponse = null;
            }

            return status;
        }

        public Status_t IsoExternalAuthenticate(Byte[] pInData, UInt16 wKeyNumber, UInt16 wKeyVersion)
        {
            return (Status_t)phalVca_IsoExternalAuthenticate(m_pDataParams, pInData, wKeyNumber, wKeyVersion);
        }

        public Status_t ProximityCheck(Byte bGenerateRndC, Byte[] pRndC, Byte bPps1, Byte bNumSteps, 
            Int32 wKeyNumber, Int32 wKeyVersion, out Byte[] pUsedRndRC)
        {
            // The native call writes the RndRC it used into this 14-byte buffer, which is returned
            // whatever the status.
            pUsedRndRC = new Byte[14];
            return (Status_t)phalVca_ProximityCheck(m_pDataParams, bGenerateRndC, pRndC, bPps1, bNumSteps, (UInt16)wKeyNumber,
                (UInt16)wKeyVersion, pUsedRndRC);
        }

        public Status_t ProximityCheckNew(Byte bGenerateRndC, Byte[] pPrndC, Byte bNumSteps, 
            Int32 wKeyNumber, Int32 wKeyVersion, ref Byte pOption, out Byte[] pPubRespTime, ref Byte pPps1, out Byte[] pCumRndRC)
        {
            UInt16 respLen = 0;
            // Buffers are 16 bytes for the cumulative RndRC, 2 for the published response time,
            // and a single byte that receives PPS1.
            pCumRndRC = new Byte[16];
            pPubRespTime = new Byte[2];
            Byte[] pResponse = new Byte[1];
            // This overload sends no diversification input.
            Status_t status = (Status_t)phalVca_ProximityCheckNew(m_pDataParams, bGenerateRndC, pPrndC, bNumSteps, (UInt16)wKeyNumber,
                (UInt16)wKeyVersion, null, 0, ref pOption, pPubRespTime, pResponse, out respLen, pCumRndRC);
            // pOption keeps only bit 0, e.g. 0x03 becomes 0x01, and this masking happens whatever
            // the status.
            pOption = (Byte)(pOption & 0x01);
            // Success here means equality with a default-constructed Status_t plus a nonzero
            // response length; only then is PPS1 read from the one-byte response, otherwise both
            // arrays become null and pPps1 stays as passed.
            if (status.Equals(new Status_t()) && !respLen.Equals((UInt16)0))
            {
                pPps1 = pResponse[0];
                pOption = (Byte)(pOption & 0x01);
            }
            else
            {
                pPubRespTime = null;
                pCumRndRC = null;
            }
            return status;
        }

        public Status_t ProximityCheckNew(Byte bGenerateRndC, Byte[] pPrndC, Byte bNumSteps,
            Int32 wKeyNumber, Int32 wKeyVersion, ref Byte pOption, out Byte[] pPubRespTime, out Byte[] aResponse, out Byte[] pCumRndRC)
        {
            pCumRndRC = new Byte[16];
            pPubRespTime = new Byte[2];
            UInt16 respLen = 0;

            // Here the whole response, up to 20 bytes, is returned instead of PPS1, and pOption is
            // left as the native call set it.
            aResponse = new Byte[20];
            Status_t status = (Status_t)phalVca_ProximityCheckNew(m_pDataParams, bGenerateRndC, pPrndC, bNumSteps, (UInt16)wKeyNumber,
                (UInt16)wKeyVersion, null, 0, ref pOption, pPubRespTime, aResponse, out respLen, pCumRndRC);
            // A success with a nonzero length trims the response to respLen, e.g. 9 leaves a
            // 9-byte array; anything else nulls all three arrays.
            if (status.Equals(new Status_t()) && !respLen.Equals((UInt16)0))
            {
                Array.Resize<Byte>(ref aResponse, (Int32)respLen);
            }
            else
            {
                pCumRndRC = null;
                pPubRespTime = null;
                aResponse = null;
            }
            return status;
        }


        public Status_t ProximityCheckNew(Byte bOption, Byte[] aPrndC, Byte bNumSteps, UInt16 wKeyNo, UInt16 wKeyVer,
            Byte[] aDivInput, ref Byte bOption_PICC, out Byte[] aPubRespTime, ref Byte bPps1, out Byte[] aCumRndRC)
        {
            aCumRndRC = new Byte[16];
            aPubRespTime = new Byte[2];
            Byte[] pResponse = new Byte[1];
            UInt16 respLen = 0;
            // The diversification input is passed with its length narrowed to a byte, 0 when null.
            Status_t status = (Status_t)phalVca_ProximityCheckNew(m_pDataParams, bOption, aPrndC, bNumSteps, wKeyNo,
                wKeyVer, aDivInput, (Byte)(aDivInput == null ? 0 : aDivInput.Length), ref bOption_PICC, aPubRespTime, pResponse, out respLen, aCumRndRC);
            // Unlike the first overload, bOption_PICC is masked to bit 0 only on success, so after
            // a failure it holds whatever the native call wrote.
            if (status.Equals(new Status_t()) && !respLen.Equals((UInt16)0))
            {
                bOption_PICC = (Byte)(bOption_PICC & 0x01);
                bPps1 = pResponse[0];
            }
            else
            {
                aPubRespTime = null;
                aCumRndRC = null;
            }
           
            return status;
        }

        public Status_t ProximityCheckNew(Byte bOption, Byte[] aPrndC, Byte bNumSteps, Int32 wKeyNo, Int32 wKeyVer,
            Byte[] aDivInput, ref Byte bOption_PICC, out Byte[] aPubRespTime, out Byte[] aResponse, out Byte[] aCumRndRC)
        {
            aCumRndRC = new Byte[16];
            aPubRespTime = new Byte[2];

            aResponse = new Byte[20];
            UInt16 respLen = 0;
            Status_t status = (Status_t)phalVca_ProximityCheckNew(m_pDataParams, bOption, aPrndC, bNumSteps,(UInt16) wKeyNo,
                (UInt16)wKeyVer, aDivInput, (Byte)(aDivInput == null ? 0 : aDivInput.Length), ref bOption_PICC, aPubRespTime, aResponse, out respLen, aCumRndRC);
            // Only the status is checked, so a success with respLen 0 returns an empty array
            // rather than null.
            if (status.Equals(new Status_t()))
            {
                Array.Resize<Byte>(ref aResponse, (Int32)respLen);
            }
            else
            {
                aCumRndRC = null;
                aPubRespTime = null;
                aResponse = null;
            }
            return status;
        }

        public Status_t PrepareProximityCheckNew(ref Byte pOption, out Byte[] pPubRespTime, ref Byte pPPS)
        {
            pPubRespTime = new Byte[2];
            Byte[] pResponse = new Byte[1];
            UInt16 respLen = 0;
            // pPPS is cleared first, so it stays 0 unless a successful call returns a nonzero
            // length; pPubRespTime is kept as a 2-byte array even on failure.
            pPPS = 0;
            Status_t status = (Status_t)phalVca_PrepareProximityCheckNew(m_pDataParams, ref pOption, pPubRespTime, pResponse, out respLen);
            if (status.Equals(new Status_t())&& !respLen.Equals((UInt16)0))
            {
                pPPS = pResponse[0];
                pOption = (Byte)(pOption & 0x01);
            }
            return status;
        }

        public Status_t PrepareProximityCheckNew(ref Byte bOption, out Byte[] aPubRespTime, out Byte[] aResponse)
        {
            aPubRespTime = new Byte[2];

            aResponse = new Byte[20];
            UInt16 respLen = 0;
            Status_t status = (Status_t)phalVca_PrepareProximityCheckNew(m_pDataParams, ref bOption, aPubRespTime, aResponse, out respLen);
            // As in the last ProximityCheckNew overload, success alone triggers the trim, and a
            // failure nulls both arrays.
            if (status.Equals(new Status_t()))
            {
                Array.Resize<Byte>(ref aResponse, (Int32)respLen);
            }
            else
            {
                aPubRespTime = null;
                aResponse = null;
            }
            return status;
        }

        public Status_t ExecuteProximityCheckNew(Byte bGenerateRndC, Byte[] pPrndC,
            Byte bNumSteps, Byte[] pPubRespTime, out Byte[] pCumRndRC)
        {
            // The 16-byte cumulative RndRC buffer is returned whatever the status.
            pCumRndRC = new Byte[16];
            return (Status_t)phalVca_ExecuteProximityCheckNew(m_pDataParams, bGenerateRndC, pPrndC,
                bNumSteps, pPubRespTime, pCumRndRC);
        }

        public Status_t VerifyProximityCheckNew(Byte bOption, Byte[] pPubRespTime, Byte bPps1,
            UInt16 wKeyNumber, UInt16 wKeyVersion, Byte[] pRndCmdResp)
        {
            // PPS1 is wrapped in a one-byte array and sent as a response of length 1.
            return (Status_t)phalVca_VerifyProximityCheckNew(m_pDataParams, bOption, pPubRespTime, new Byte[]{bPps1}, 1,
                wKeyNumber, wKeyVersion, pRndCmdResp);
        }

        public Status_t VerifyProximityCheckNew(Byte bOption, Byte[] aPubRespTime, Byte[] aResponse,
            UInt16 wKeyNo, UInt16 wKeyVer, Byte[] aRndCmdResp)
        {
            // The response length is the array length narrowed to UInt16, 0 when the array is
            // null.
            return (Status_t)phalVca_VerifyProximityCheckNew(m_pDataParams, bOption, aPubRespTime, aResponse, (UInt16)(aResponse == null ? 0 : aResponse.Length),
                wKeyNo, wKeyVer, aRndCmdResp);
        }

        public Status_t ExecuteProximityCheckUtility(Byte bRndCLen, Byte[] pPrndC,
            Byte[] pPubRespTime, out Byte[] pCumRndRC)
        {
            pCumRndRC = new Byte[16];
		    Byte bGenerateRndC = 0;  //not available for UTIL: Generate Rndc on fixed value
		    // The RndC length is passed in the native call's step-count position, so a bRndCLen of
		    // 8 reaches phalVca_ExecuteProximityCheckNew as bNumSteps 8.
		    Byte bNumSteps = bRndCLen;

            return (Status_t)phalVca_ExecuteProximityCheckNew(m_pDataParams, bGenerateRndC, pPrndC,
                bNumSteps, pPubRespTime, pCumRndRC);
        }

        public Status_t VerifyProximityCheckUtility(Byte[] pCmdMac, out Byte[] pCmdResp)
        {
            // The native call writes into an 8-byte response buffer.
            pCmdResp = new Byte[8];
            return (Status_t)phalVca_VerifyProximityCheckUtility(m_pDataParams, pCmdMac, pCmdResp);
        }

        public Status_t SetConfig(Config wConfig, UInt16 wValue)
        {
            return (Status_t)phalVca_SetConfig(m_pDataParams, (UInt16)wConfig, wValue);
        }

        public Status_t GetConfig(Config wConfig, ref UInt16 pValue)
        {
            return (Status_t)phalVca_GetConfig(m_pDataParams, (UInt16)wConfig, ref pValue);
        }

        public Status_t SetApplicationType(IntPtr pAlDataParams)
        {
            // The pointer is forwarded as is; this wrapper neither pins nor checks it.
            return (Status_t)phalVca_SetApplicationType(m_pDataParams, pAlDataParams);

        }

        public Status_t DecryptResponse(UInt16 wKeyNo, UInt16 wKeyVersion, Byte[] pInData, out Byte[] pRandChal, out Byte[] pVCData)
        {
            // Both outputs are 16-byte buffers filled by the native call and returned whatever the
            // status.
            pRandChal = new Byte[16];
            pVCData = new Byte[16];

            return (Status_t)phalVca_DecryptResponse(m_pDataParams, wKeyNo,
                wKeyVersion, pInData, pRandChal, pVCData);
        }
        /// <summary>
        /// AddrOfPinnedObject throws InvalidOperationException if m_pDataParamsInt is not
        /// allocated, so the derived constructor must allocate it before any method here is called.
        /// </summary>
        public IntPtr m_pDataParams
        {
            get
            {
                return m_pDataParamsInt.AddrOfPinnedObject();
            }
        }

    }
}
