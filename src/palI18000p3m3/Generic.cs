/*
 * Wraps the native palI18000p3m3 calls for a parameter block that a derived class pins. Each
 * method forwards its arguments with that block's address and casts the returned ushort to
 * Status_t. Receive data comes back as a native pointer plus a length, and it is copied at once
 * into a managed array with Marshal.Copy. CreateSelectCmd and CreateBeginRoundCmd only fill
 * managed command buffers, and these match the pSelCmd, bSelCmdLen and pBeginRndCmd inputs of
 * ActivateCard.
 */
using System;
using System.Runtime.InteropServices;
namespace BraviNor.palI18000p3m3
{
    public abstract class Generic
    {
        protected GCHandle m_pDataParamsInt;
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18000p3m3_Exchange(IntPtr pDataParams, ushort wOption, byte[] pTxBuffer, ushort wTxLength, byte bTxLastBits, ref IntPtr ppRxBuffer, ref ushort pRxLength, ref byte pRxLastBits);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18000p3m3_Ack(IntPtr pDataParams, byte bOption, byte[] pHandle, ref IntPtr ppRxBuffer, ref ushort pRxBitLength);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18000p3m3_Nak(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18000p3m3_ActivateCard(IntPtr pDataParams, byte[] pSelCmd, byte bSelCmdLen, byte bNumValidBitsinLastByte, byte[] pBeginRndCmd, byte bTSprocessing, ref IntPtr ppRxBuffer, ref ushort wRxBufferLen, byte[] pMoreCardsAvailable);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18000p3m3_CreateSelectCmd(IntPtr pDataParams, byte bTarget, byte bAction, byte bMemBank, Byte[] pPointer, byte bPointerLength, Byte[] pMask, byte bMaskBitLength, byte bTruncate, Byte[] pSelectCmd, ref ushort wLen, byte[] bValidBits);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18000p3m3_CreateBeginRoundCmd(IntPtr pDataParams, byte bDr, byte bM, byte bTRext, byte bSel, byte bSession, byte bRfu, byte bQ, byte[] pBeginRnd);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18000p3m3_SetConfig(IntPtr pDataParams, ushort wConfig, ushort wValue);
        public Status_t Exchange(int wOption, Byte[] pTxBuffer, byte bTxLastBits, out Byte[] pRxBuffer, out byte pRxLastBits)
        {
            Status_t rStatus;
            // wLength first carries the transmit length, which is 0 for a null buffer. The same
            // variable is then passed by ref, so the call replaces it with the received length.
            ushort wLength=0;
            IntPtr pRxBuff = IntPtr.Zero;
            pRxLastBits = 0;
            if (pTxBuffer != null)
            {
                wLength = (ushort)pTxBuffer.Length;
            }
            else
            {
                wLength = 0;
            }
            rStatus = (Status_t)phpalI18000p3m3_Exchange(this.m_pDataParams, (ushort)wOption, pTxBuffer, wLength, bTxLastBits, ref pRxBuff, ref wLength, ref pRxLastBits);
            // A receive array is returned only when native code gave both a pointer and a nonzero
            // length. Otherwise pRxBuffer is null, even when the status is success.
            if (pRxBuff != IntPtr.Zero && wLength > 0)
            {
                pRxBuffer = new byte[wLength];
                Marshal.Copy(pRxBuff, pRxBuffer, 0, wLength);
            }
            else
            {
                pRxBuffer = null;
            }
            return rStatus;
        }
        public Status_t Ack(AckOption bOption, Byte[] pHandle, out Byte[] pRxBuffer, out int pRxBitLength)
        {
            Status_t rStatus;
            ushort wLength = 0;
            int rbufferLength;
            IntPtr pRxBuff = IntPtr.Zero;
            rStatus = (Status_t)phpalI18000p3m3_Ack(this.m_pDataParams, (Byte)bOption, pHandle, ref pRxBuff, ref wLength);
            if (pRxBuff != IntPtr.Zero && wLength > 0)
            {
                // The native length is counted in bits and is reported as is. The byte count
                // rounds up: 21 bits gives 21 >> 3 = 2, plus 1 for the 5 leftover bits, so 3 bytes
                // are copied, while 16 bits copies exactly 2.
                pRxBitLength = wLength;
                rbufferLength = pRxBitLength >> 3;
                if ((pRxBitLength & 0x07) != 0)
                {
                    rbufferLength += 1;
                }
                pRxBuffer = new Byte[rbufferLength];
                Marshal.Copy(pRxBuff, pRxBuffer, 0, rbufferLength);
            }
            else
            {
                pRxBitLength = 0;
                pRxBuffer = null;
            }
            return rStatus;
        }
        public Status_t Nak()
        {
            Status_t rStatus;
            rStatus = (Status_t)phpalI18000p3m3_Nak(this.m_pDataParams);
            return rStatus;
        }
        public Status_t ActivateCard(byte[] pSelCmd, byte bSelCmdLen, byte bNumValidBitsinLastByte, byte[] pBeginRndCmd, byte bTSprocessing, out byte[] ppRxBuffer, out int pRxBufferLen, out byte[]pMoreCardsAvailable)
        {
            Status_t rStatus;
            ushort wLength=0;
            int rbufferLength;
            IntPtr pRxBuff = IntPtr.Zero;
            // A two-byte buffer is allocated for the native call to write into, and it is returned
            // whatever the status.
            pMoreCardsAvailable = new byte[2];
            rStatus = (Status_t)phpalI18000p3m3_ActivateCard(this.m_pDataParams, pSelCmd, bSelCmdLen, bNumValidBitsinLastByte, pBeginRndCmd, bTSprocessing, ref pRxBuff, ref wLength, pMoreCardsAvailable);
            if (pRxBuff != IntPtr.Zero && wLength > 0)
            {
                pRxBufferLen = wLength;
                rbufferLength = pRxBufferLen >> 3;
                if ((pRxBufferLen & 0x07) != 0)
                {
                    rbufferLength += 1;
                }
                // wLength bytes are copied from the native buffer, and that same wLength is what
                // pRxBufferLen reports.
                ppRxBuffer = new Byte[wLength];
                Marshal.Copy(pRxBuff, ppRxBuffer, 0, wLength);
            }
            else
            {
                pRxBufferLen = 0;
                ppRxBuffer = null;
            }
            return rStatus;
        }
        public Status_t CreateSelectCmd(byte bTarget, byte bAction, byte bMemBank, Byte[] pPointer, Byte[] pMask, byte bMaskBitLength, byte bTruncate, out Byte[] pSelectCmd, out ushort pLen, out Byte[] bValidBits)
        {
            // Fixed-size output buffers are preallocated for native code to fill: 39 bytes for the
            // command and 2 for the valid bits. pSelectCmd is not trimmed to pLen, so the caller
            // reads pLen.
            pSelectCmd = new Byte[39];
            bValidBits = new Byte[2];
            pLen = 0;

            Status_t rStatus;
            byte pointerLength;
            // The length passed is one less than the size of the pointer array, so a 2-byte
            // pPointer passes 1. A null or empty pointer passes 0.
            if (pPointer != null && pPointer.Length != 0)
            {
                pointerLength = (byte)(pPointer.Length - 1);
            }
            else
            {
                pointerLength = 0;
            }
            rStatus = (Status_t)phpalI18000p3m3_CreateSelectCmd(this.m_pDataParams, bTarget, bAction, bMemBank, pPointer, pointerLength, pMask, bMaskBitLength, bTruncate, pSelectCmd, ref pLen, bValidBits);
            return rStatus;
        }
        public Status_t CreateBeginRoundCmd(byte bDr,byte bM,byte bTRext,byte bSel,byte bSession,byte bRfu,byte bQ, out byte[] pBeginRnd)
        {
            pBeginRnd = new byte[3];

            Status_t rStatus;
            rStatus = (Status_t)phpalI18000p3m3_CreateBeginRoundCmd(this.m_pDataParams, bDr, bM, bTRext, bSel, bSession, bRfu, bQ, pBeginRnd);
            // Any status other than a default-constructed Status_t discards the 3-byte buffer, so
            // the caller sees null instead of whatever native code left in it.
            if (!rStatus.Equals(new Status_t()))
            {
                pBeginRnd = null;
            }
            return rStatus;
        }
        public Status_t SetConfig(ushort wConfig, ushort wValue)
        {
            return (Status_t)phpalI18000p3m3_SetConfig(this.m_pDataParams, wConfig, wValue);
        }
        public IntPtr m_pDataParams
        {
            // Resolves the pinned block's address on every call, so a derived class must allocate
            // the handle before any method runs.
            get { return (m_pDataParamsInt.AddrOfPinnedObject()); }
        }
    }
}
