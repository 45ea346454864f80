/*
 * Wraps the native palI14443p4a calls. Each method passes the address of the parameter block that
 * a derived class pins into m_pDataParamsInt, together with the caller's arguments, and casts the
 * returned ushort to Status_t. Rats and ActivateCard also return a byte array that native code
 * fills.
 */
using System;
using System.Runtime.InteropServices;
namespace BraviNor.palI14443p4a
{
    public abstract class Generic
    {
        protected GCHandle m_pDataParamsInt;
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI14443p4a_Rats(IntPtr pDataParams, byte bFsdi, byte bCid, byte[] pAts);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI14443p4a_Pps(IntPtr pDataParams, byte bDri, byte bDsi);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI14443p4a_ActivateCard(IntPtr pDataParams, byte bFsdi, byte bCid, byte bDri, byte bDsi, byte[] pAts);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI14443p4a_GetProtocolParams(IntPtr pDataParams, ref byte pCidEnabled, ref byte pCid, ref byte pNadSupported, ref byte pFwi, ref byte pFsdi, ref byte pFsci);
        public Status_t Rats(byte bFsdi, byte bCid, out byte[] pAts)
        {
            // A 254-byte buffer is handed to native code to fill. After success it is cut to the
            // length held in its own first byte, so pAts[0] = 5 keeps 5 bytes. After a failure the
            // caller gets the whole 254-byte buffer.
            pAts = new byte[254];
            Status_t rStatus = (Status_t)phpalI14443p4a_Rats(m_pDataParams, bFsdi, bCid, pAts);
            if (rStatus.Equals(Error_Gen.SUCCESS))
                Array.Resize( ref pAts, pAts[0]);
            return rStatus;
        }
        public Status_t Pps(byte bDri, byte bDsi)
        {
            return (Status_t)phpalI14443p4a_Pps(m_pDataParams, bDri, bDsi);
        }
        public Status_t ActivateCard(byte bFsdi, byte bCid, byte bDri, byte bDsi, out byte[] pAts)
        {
            // ActivateCard returns its ATS buffer in the same way as Rats: 254 bytes, trimmed to
            // pAts[0] only on success.
            pAts = new byte[254];
            Status_t rStatus = (Status_t)phpalI14443p4a_ActivateCard(m_pDataParams, bFsdi, bCid, bDri, bDsi, pAts);
            if (rStatus.Equals(Error_Gen.SUCCESS))
                Array.Resize(ref pAts, pAts[0]);
            return rStatus;
        }
        public Status_t GetProtocolParams(out byte pCidEnabled, out byte pCid, out byte pNadSupported, out byte pFwi, out byte pFsdi, out byte pFsci)
        {
            // Out parameters must be assigned before they can be passed by ref, so each one starts
            // at 0.
            pCidEnabled = 0;
            pCid = 0;
            pNadSupported = 0;
            pFwi = 0;
            pFsdi = 0;
            pFsci = 0;
            return (Status_t)phpalI14443p4a_GetProtocolParams(m_pDataParams, ref pCidEnabled, ref pCid, ref pNadSupported, ref pFwi, ref pFsdi, ref pFsci);
        }
        public IntPtr m_pDataParams
        {
            // Resolves the pinned block's address on every call, so the handle must already have
            // been allocated by a derived class.
            get { return (m_pDataParamsInt.AddrOfPinnedObject()); }
        }
    }
}
