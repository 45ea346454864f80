/*
 * Wraps native calls from ObsariaRdLib.dll in instance methods. Each method passes the
 * subclass-supplied m_pDataParams pointer first and casts the returned 16-bit code to Status_t.
 * Managed int arguments are narrowed to the byte or UInt16 widths of the native signatures, so
 * only their low bits reach the library. Methods that return data allocate a buffer and let the
 * native side fill it. They then trim or empty that buffer depending on the status and the length
 * the library reports back.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.alP40CmdPriv
{
    public abstract class Generic
    {
        /// <summary>
        /// Address of the native parameter block that every native call below receives first; each
        /// subclass decides where that block lives.
        /// </summary>
        public abstract IntPtr m_pDataParams { get; }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalP40CmdPriv_GetVersionP(IntPtr pDataParams, ref VersionInfo.VersionInfo_t pData);

        public Status_t GetVersionP(out VersionInfo Ver)
        {
            // Ver is assigned before the native call so the out parameter is always set; the
            // filled struct is then stored in Ver.Data whatever the status.
            Ver = new VersionInfo();
            Status_t Status;
            VersionInfo.VersionInfo_t Version = new VersionInfo.VersionInfo_t();
            Status = (Status_t)phalP40CmdPriv_GetVersionP(m_pDataParams, ref Version);
            Ver.Data = Version;
            return Status;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalP40CmdPriv_WriteMemoryP(IntPtr pDataParams, UInt16 wStartAddr, byte bUseRandom, byte bDataLength, byte[] pData);

        public Status_t WriteMemoryP(int wStart, Random eRandom, int bLength, byte[] bData)
        {
            // eRandom is sent as its enum value in one byte, and bLength is also one byte, so
            // lengths above 255 lose their high bits.
            return (Status_t)phalP40CmdPriv_WriteMemoryP(m_pDataParams, (UInt16)wStart, (byte)eRandom, (byte)bLength, bData);
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalP40CmdPriv_ReadMemoryP(IntPtr pDataParams, UInt16 wStartAddr, byte bDataLength, byte[] pData, ref UInt16 pReadLength);

        public Status_t ReadMemoryP(int wStart, out byte[] bData, int bLen)
        {
            Status_t Status;
            UInt16 TempReadLen = 0;

            // The buffer is sized to the requested length, and the native side writes the count
            // actually read into TempReadLen.
            byte[] TempData = new byte[bLen];

            Status = (Status_t)phalP40CmdPriv_ReadMemoryP(m_pDataParams, (UInt16)wStart, (byte)bLen, TempData, ref TempReadLen);
            if (!Status.Equals(Error_Gen.SUCCESS))
            {
                bData = new byte[0];
            }
            else
            {
                // Keeps only the bytes reported as read; for example, bLen 16 with TempReadLen 10
                // yields a 10-byte array.
                bData = new byte[TempReadLen];
                Array.Copy(TempData, bData, TempReadLen);
            }

            return Status;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalP40CmdPriv_CalculateChecksumP(IntPtr pDataParams, UInt16 wStartAddr, UInt16 wLength, byte bCksumType, UInt16 wDestAddr, byte[] pCrc);

        public Status_t CalculateChecksumP(int wStart, int wLength, CrcType eType, int wDest, out byte[] pCrc)
        {
            // The output size follows the CRC width of 1, 2 or 4 bytes; any other type returns
            // INVALID_PARAMETER without calling the library.
            switch (eType)
            {
                case CrcType.Crc8:
                    pCrc = new byte[1];
                    break;

                case CrcType.Crc16:
                    pCrc = new byte[2];
                    break;

                case CrcType.Crc32:
                    pCrc = new byte[4];
                    break;

                default:
                    pCrc = new byte[0];
                    return new Status_t(Error_CompCode.AL_P40CMDPRIV, Error_Param.INVALID_PARAMETER);
            }

            Status_t Status = (Status_t)phalP40CmdPriv_CalculateChecksumP(m_pDataParams, (UInt16)wStart, (UInt16)wLength, (byte)eType, (UInt16)wDest, pCrc);
            if (!Status.Equals(Error_Gen.SUCCESS))
            {
                // On failure the caller gets an empty array rather than a partly filled one.
                pCrc = new byte[0];
            }
            return Status;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalP40CmdPriv_ExecuteP(IntPtr pDataParams, UInt16 wExeAddr, byte bMagic, byte bParamLength, byte[] pParamBuffer, byte bRespSize, byte[] pRespBuffer, ref UInt16 pRespLength);

        public Status_t ExecuteP(int wStartAddr, int bMagic, byte[] pParams, out byte[] pRespBuffer, int wRespLen)
        {
            Status_t Status;
            UInt16 wRespLenTmp = 0;

            wRespLenTmp = (UInt16)wRespLen;
            // wRespLenTmp starts at the caller's expected length, and the native call overwrites
            // it with the response length.
            byte[] Resp = new byte[wRespLen];

            Status = (Status_t)phalP40CmdPriv_ExecuteP(m_pDataParams, (UInt16)wStartAddr, (byte)bMagic, (byte)pParams.Length,
                                                           pParams, (byte)Resp.Length, Resp, ref wRespLenTmp);
            // A RESP status triggers one retry with a buffer sized to the length the first call
            // wrote back, and the retry's status replaces the first one.
            if (Status.Equals(Error.RESP))
            {
                Resp = new byte[wRespLenTmp];
                wRespLen = wRespLenTmp;
                Status = (Status_t)phalP40CmdPriv_ExecuteP(m_pDataParams, (UInt16)wStartAddr, (byte)bMagic, (byte)pParams.Length,
                                                         pParams, (byte)Resp.Length, Resp, ref wRespLenTmp);
            }

            if (!Status.Equals(Error_Gen.SUCCESS))
            {
                Resp = new byte[0];
            }
            else
            {
                // Sizes the result to the reported length; for example, 8 bytes allocated and 5
                // returned leaves 5 bytes.
                Array.Resize(ref Resp, wRespLenTmp);
            }
            pRespBuffer = Resp;
            return Status;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalP40CmdPriv_AuthenticateP(IntPtr pDataParams, byte bKeyId, UInt16 wKeyNo, UInt16 wKeyVersion);

        public Status_t AuthenticateP(int bKeyId, int wKeyNo, int wKeyVersion)
        {
            return (Status_t)phalP40CmdPriv_AuthenticateP(m_pDataParams, (byte)bKeyId, (UInt16)wKeyNo, (UInt16)wKeyVersion);
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalP40CmdPriv_FastTestP(IntPtr pDataParams, byte bTestCode);

        public Status_t FastTestP(int bTestCode)
        {
            return (Status_t)phalP40CmdPriv_FastTestP(m_pDataParams, (byte)bTestCode);
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalP40CmdPriv_SwitchLifeCycleP(IntPtr pDataParams, byte bLifeCycle);

        public Status_t SwitchLifeCycleP(int bLifeCycle)
        {
            return (Status_t)phalP40CmdPriv_SwitchLifeCycleP(m_pDataParams, (byte)bLifeCycle);
        }
    }
}
