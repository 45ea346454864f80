/*
 * Wraps the native palI18092mPI calls for a parameter block that a derived class pins. Each method
 * forwards its arguments with that block's address, casts the returned ushort to Status_t and
 * turns native output into managed arrays. ATR responses are written into a 64-byte buffer and
 * then resized to the reported length, exchange data is copied from a native pointer, and the
 * serial number lands in a 10-byte buffer. Enum arguments such as Config and DeselectCommand are
 * cast to the integer widths the native functions take.
 */
using System;
using System.Runtime.InteropServices;
namespace BraviNor.palI18092mPI
{
    public abstract class Generic
    {
        protected GCHandle m_pDataParamsInt;
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18092mPI_Atr(IntPtr pDataParams, Byte[] pNfcid3i, Byte bDid, Byte bLri, Byte bNadEnable, Byte bNad, Byte[] pGi, Byte bGiLength, Byte[] pAtrRes, ref Byte pAtrResLength);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18092mPI_Psl(IntPtr pDataParams, Byte bDsi, Byte bDri, Byte bFsl);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18092mPI_ActivateCard(IntPtr pDataParams, Byte[] pNfcid3i, Byte bDid, Byte bNadEnable, Byte bNad, Byte bDsi, Byte bDri, Byte bFsl, Byte[] pGi, Byte bGiLength, Byte[] pAtrRes, ref Byte pAtrResLength);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18092mPI_ResetProtocol(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18092mPI_Deselect(IntPtr pDataParams, Byte bDeselectCommand);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18092mPI_PresCheck(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18092mPI_Exchange(IntPtr pDataParams, ushort wOption, byte[] pTxBuffer, ushort wTxLength, ref IntPtr ppRxBuffer, ref ushort pRxLength);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18092mPI_SetConfig(IntPtr pDataParams, ushort wConfig, ushort wValue);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18092mPI_GetConfig(IntPtr pDataParams, ushort wConfig, ref ushort wValue);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18092mPI_GetSerialNo(IntPtr pDataParams, Byte[] pNfcId3Out);
        public Status_t Atr(byte[] pNfcid3i, byte bDid, byte bLri, byte bNadEnable, byte bNad, byte[] pGi, out byte[] pAtrRes)
        {
            Status_t rStatus;
            byte Resultfetchedlen = 0;
            byte Gilen = 0;
            // The 64-byte buffer is resized to the reported length whatever the status. If that
            // length stays at its initial 0, the caller gets an empty array, not null.
            pAtrRes = new byte[64];
            // A null pGi is sent with length 0. Otherwise its full length is cast to a byte, so
            // 256 bytes would pass 0.
            if (pGi != null)
            {
                Gilen = (byte)pGi.Length;
            }
            rStatus = (Status_t)phpalI18092mPI_Atr(m_pDataParams, pNfcid3i, bDid, bLri, bNadEnable, bNad, pGi, Gilen, pAtrRes, ref Resultfetchedlen);
            Array.Resize(ref pAtrRes, Resultfetchedlen);
            return rStatus;
        }
        public Status_t Psl(byte bDsi, byte bDri, byte bFsl)
        {
            Status_t rStatus;
            rStatus = (Status_t)phpalI18092mPI_Psl(m_pDataParams, bDsi, bDri, bFsl);
            return rStatus;
        }
        public Status_t ActivateCard(byte[] pNfcid3i, byte bDid, byte bNadEnable, byte bNad, byte bDsi, byte bDri, byte bFsl, byte[] pGi, out byte[] pAtrRes)
        {
            Status_t rStatus;
            byte atrResLength = 0;
            byte Gilen = 0;
            // ATR handling is the same as in Atr: a 64-byte buffer is trimmed to atrResLength
            // regardless of status, and a null pGi is sent with length 0.
            pAtrRes = new byte[64];
            if (pGi != null)
            {
                Gilen = (byte)pGi.Length;
            }
            rStatus = (Status_t)phpalI18092mPI_ActivateCard(m_pDataParams, pNfcid3i, bDid, bNadEnable, bNad, bDsi, bDri, bFsl, pGi, Gilen, pAtrRes, ref atrResLength);
            Array.Resize(ref pAtrRes, atrResLength);
            return rStatus;
        }
        public Status_t ResetProtocol()
        {
            Status_t rStatus;
            rStatus = (Status_t)phpalI18092mPI_ResetProtocol(this.m_pDataParams);
            return rStatus;
        }
        public Status_t Deselect(DeselectCommand bDeselectCommand)
        {
            Status_t rStatus;
            rStatus = (Status_t)phpalI18092mPI_Deselect(this.m_pDataParams, (byte)bDeselectCommand);
            return rStatus;
        }
        public Status_t PresCheck()
        {
            Status_t rStatus;
            rStatus = (Status_t)phpalI18092mPI_PresCheck(this.m_pDataParams);
            return rStatus;
        }
        public Status_t Exchange(int wOption, Byte[] pTxBuffer, out Byte[] pRxBuffer)
        {
            Status_t rStatus;
            ushort wLength = 0;
            IntPtr pRxbuff = IntPtr.Zero;
            // pTxBuffer.Length is read directly, so pTxBuffer must not be null. wLength starts at
            // 0 and the call replaces it with the received length.
            rStatus = (Status_t)phpalI18092mPI_Exchange(this.m_pDataParams, (ushort)wOption, pTxBuffer, (ushort)pTxBuffer.Length, ref pRxbuff, ref wLength);
            // Only the length is checked before copying, and zero received bytes return null.
            if (wLength > 0)
            {
                pRxBuffer = new byte[wLength];
                Marshal.Copy(pRxbuff, pRxBuffer, 0, wLength);
            }
            else
            {
                pRxBuffer = null;
            }
            return rStatus;
        }
        public Status_t SetConfig(Config wConfig, int wValue)
        {
            Status_t rStatus;
            // wValue is cast to ushort, so only its low 16 bits are sent; 65536 goes out as 0.
            rStatus = (Status_t)phpalI18092mPI_SetConfig(this.m_pDataParams, (ushort)wConfig, (ushort)wValue);
            return rStatus;
        }
        public Status_t GetConfig(Config wConfig, out int pValue)
        {
            Status_t rStatus;
            ushort value = 0;
            rStatus = (Status_t)phpalI18092mPI_GetConfig(m_pDataParams, (ushort)wConfig, ref value);
            // The native ushort widens to int, so pValue lies between 0 and 65535.
            pValue = value;
            return rStatus;
        }
        public Status_t GetSerialNumber(out Byte[] pNfcId3Out)
        {
            Status_t rStatus;
            // Ten bytes are allocated for the native call to write into, and the array is returned
            // at that size. This matches NFCID3_LENGTH in Sw.
            pNfcId3Out = new byte[10];
            rStatus = (Status_t)phpalI18092mPI_GetSerialNo(this.m_pDataParams, pNfcId3Out);
            return rStatus;
        }
        public IntPtr m_pDataParams
        {
            // A derived class must have allocated the pinned handle before this address is read.
            get { return (m_pDataParamsInt.AddrOfPinnedObject()); }
        }
    }
}
