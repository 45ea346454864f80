using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace BraviNor.palSli15693
{
    /// <summary>
    /// Generic Sli15693 protocol abstraction. Also provides access to the functions of protocol layer
    /// </summary>
    public abstract class Generic
    {
        // Size of the maximum UID (Byte)
        public const byte UID_LENGTH = (byte)8;

        /// <summary>
        /// Size in bytes of one memory block; not read by any wrapper method here.
        /// </summary>
        public const byte BLOCK_LENGTH = (byte)4;

        /// <summary>
        /// Size in bytes of one memory page; not read by any wrapper method here.
        /// </summary>
        public const byte PAGE_LENGTH = (byte)16;

        /// <summary>
        /// Pinned handle to the derived class's one-element DataParams array; every native call
        /// gets its address through m_pDataParams, so it must stay allocated for as long as native
        /// calls are made.
        /// </summary>
        protected GCHandle m_pDataParamsInt;

        #region Methods

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_Inventory(IntPtr pDataParams, byte bFlags, byte bAfi, byte[] pMask,
                                byte bMaskBitLen, ref byte pDsfid, byte[] pUid);
        /// <summary>
        /// This function sends the sli ICode Command Inventory
        /// </summary>
        /// <param name="bFlags">Flags as described in the standard</param>
        /// <param name="bAfi">The AFI value identifies a group of PICCs</param>
        /// <param name="aMask">Bytes to be transmitted for masking</param>
        /// <param name="bMaskBitLen">The length of the mask to be transmitted</param>
        /// <param name="bDsfid">DSFID read from the tag</param>
        /// <param name="aUid">UID of the PICC</param>
        public Status_t Inventory(byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, out byte bDsfid, out byte[] aUid)
        {
            // Out parameters must be assigned before the call; the native side overwrites these
            // only on success.
            bDsfid = 0;
            // The native side writes the UID straight into this buffer, so it must hold at least
            // UID_LENGTH (8) bytes.
            aUid = new byte[palSli15693.Generic.UID_LENGTH];

            Status_t status = (Status_t)phpalSli15693_Inventory(m_pDataParams, bFlags, bAfi, aMask,
                                    bMaskBitLen, ref  bDsfid, aUid);

            // On failure the caller gets an empty UID rather than eight bytes of stale zeros.
            if (!(status.Equals(Error_Gen.SUCCESS)))
                aUid = new byte[0];

            return status;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_StayQuiet(IntPtr pDataParams);
        /// <summary>
        /// This function sends the sli ICode Command Stay Quiet
        /// </summary>
        public Status_t StayQuiet()
        {
            return (Status_t)phpalSli15693_StayQuiet(m_pDataParams);
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_Select(IntPtr pDataParams);
        /// <summary>
        /// This function sends the Sli ICode Command Select
        /// </summary>
        public Status_t Select()
        {
            return (Status_t)phpalSli15693_Select(m_pDataParams);
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_ResetToReady(IntPtr pDataParams);
        /// <summary>
        /// This function sends the sli ICode Command Reset-To-Ready
        /// </summary>
        public Status_t ResetToReady()
        {
            return (Status_t)phpalSli15693_ResetToReady(m_pDataParams);
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_InventoryRead(IntPtr pDataParams, byte bFlags, byte bAfi, byte[] pMask,
                                    byte bMaskBitLen, byte bBlockNo, UInt16 wNumOfBlocks, byte[] pUid, ref byte bUidLen, byte[] pData, ref UInt16 pDataLen);
        /// <summary>
        /// This function sends the sli ICode Command Inventory Read
        /// </summary>
        /// <param name="bFlags">Flags as described in the standard</param>
        /// <param name="bAfi">The AFI value identifies a group of PICCs, masked after an Need_AFI</param>
        /// <param name="aMask">Bytes to be transmitted for masking</param>
        /// <param name="bMaskBitLen">The length of the mask to be transmitted</param>
        /// <param name="bBlockNo">The starting block number</param>
        /// <param name="wNumOfBlocks">The number of Blocks to be read</param>
        /// <param name="aUid">UID of the PICC</param>
        /// <param name="aData">Received data of the PICC</param>
        public Status_t InventoryRead(byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, byte bBlockNo,
                                    UInt16 wNumOfBlocks, out byte[] aUid, out byte[] aData)
        {
            // Filled in by the native side with the number of UID and data bytes actually written.
            byte bUidLen = 0;
            UInt16 wDataLen = 0;

            aUid = new byte[palSli15693.Generic.UID_LENGTH];
            // Fixed 1024-byte receive buffer; the native side writes into it without being told
            // its size, so it must cover the largest read requested.
            aData = new byte[1024];

            Status_t status = (Status_t)phpalSli15693_InventoryRead(m_pDataParams, bFlags, bAfi, aMask, 
                            bMaskBitLen, bBlockNo, wNumOfBlocks, aUid, ref bUidLen, aData, ref wDataLen);

            if (status.Equals(Error_Gen.SUCCESS))
            {
                // Trims both buffers to the reported lengths, e.g. a read of 2 blocks of 4 bytes
                // returns wDataLen 8 and aData becomes 8 bytes.
                Array.Resize(ref aUid, bUidLen);
                Array.Resize(ref aData, wDataLen);
            }
            else
            {
                // On failure both outputs are empty arrays, never null.
                aUid = new byte[0];
                aData = new byte[0];
            }

            return status;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_InventoryReadExtended(IntPtr pDataParams, byte bFlags, byte bAfi, byte[] pMask,
                                    byte bMaskBitLen, byte bExtendedOptions, byte[] pCID, byte bBlockNo, UInt16 wNumOfBlocks,
                                    byte[] pCDIDOut, byte[] pUid, ref byte pUidLen, byte[] pData, ref UInt16 pDataLen);
        /// <summary>
        /// This function sends the sli ICode Command Inventory Read Extended
        /// </summary>
        /// <param name="bFlags">Flags as described in the standard</param>
        /// <param name="bAfi">The AFI value identifies a group of PICCs</param>
        /// <param name="aMask">Bytes to be transmitted for masking</param>
        /// <param name="bMaskBitLen">The length of the mask to be transmitted</param>
        /// <param name="bExtendedOptions">Depending upon the functionality of the PICC(LabelIdS) </param>
        /// <param name="aCID">CID of the Tag</param>
        /// <param name="bBlockNo">The starting block number</param>
        /// <param name="wNumOfBlocks">The number of Blocks to be read</param>
        /// <param name="aCDIDOut">CID of the PICC</param>
        /// <param name="aUid">UID of the PICC</param>
        /// <param name="aData">Received data of the PICC</param>
        public Status_t InventoryReadExtended(byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, byte bExtendedOptions,
                                    byte[] aCID, byte bBlockNo, UInt16 wNumOfBlocks, out byte[] aCDIDOut, out byte[] aUid, out byte[] aData)
        {
            byte bUidLen = 0;
            UInt16 wDataLen = 0;

            aUid = new byte[palSli15693.Generic.UID_LENGTH];
            // Two-byte buffer for the returned CID.
            aCDIDOut = new byte[2];
            aData = new byte[1024];

            Status_t status = (Status_t)phpalSli15693_InventoryReadExtended(m_pDataParams, bFlags, bAfi, aMask,
                                    bMaskBitLen, bExtendedOptions, aCID, bBlockNo, wNumOfBlocks, aCDIDOut, aUid, ref bUidLen, aData, ref wDataLen);

            if (status.Equals(Error_Gen.SUCCESS))
            {

                // Unlike InventoryRead, this method reports a zero length as null rather than as
                // an empty array.
                if (!bUidLen.Equals((byte)0))
                    Array.Resize(ref aUid, bUidLen);
                else
                    aUid = null;

                if (!wDataLen.Equals((UInt16)0))
                    Array.Resize(ref aData, wDataLen);
                else
                    aData = null;

                // The CID output is kept only when bit 3 (value 8) of bExtendedOptions is set;
                // otherwise the buffer was not filled and is returned as null.
                if ((bExtendedOptions & 8).Equals(0))
                    aCDIDOut = null;

            }
            else
            {
                // On failure all three outputs are null, so callers must check for null, not for
                // length.
                aUid = null;
                aData = null;
                aCDIDOut = null;
            }
            return status;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_FastInventoryRead(IntPtr pDataParams, byte bFlags, byte bAfi, byte[] pMask,
                                    byte bMaskBitLen, byte bBlockNo, UInt16 wNoOfBlocks, byte[] pUid, ref byte bUidLen, byte[] pData, ref UInt16 pDataLen);
        /// <summary>
        /// This function sends the sli ICode Command Fast Inventory Read
        /// </summary>
        /// <param name="bFlags">Flags as described in the standard</param>
        /// <param name="bAfi">The AFI value identifies a group of PICCs, masked after an Need_AFI</param>
        /// <param name="aMask">Bytes to be transmitted for masking</param>
        /// <param name="bMaskBitLen">The length of the mask to be transmitted</param>
        /// <param name="bBlockNo">The starting block number</param>
        /// <param name="wNumOfBlocks">The number of Blocks to be read</param>
        /// <param name="aUid">UID of the PICC</param>
        /// <param name="aData">Received data of the PICC</param>
        public Status_t FastInventoryRead(byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, byte bBlockNo,
                            UInt16 wNumOfBlocks, out byte[] aUid, out byte[] aData)
        {
            aUid = new byte[UID_LENGTH];
            // This variant uses a 1024-byte receive buffer, the same size used by InventoryRead.
            aData = new byte[1024];

            byte bUidLen = 0;
            UInt16 wDataLen = 0;

            Status_t status = (Status_t)phpalSli15693_FastInventoryRead(m_pDataParams, bFlags, bAfi, aMask, 
                                    bMaskBitLen, bBlockNo, wNumOfBlocks, aUid, ref bUidLen, aData, ref wDataLen);

            if (status.Equals(Error_Gen.SUCCESS))
            {

                // The UID and data are trimmed to the native lengths; zero lengths give empty
                // arrays, not null.
                Array.Resize(ref aUid, bUidLen);
                Array.Resize(ref aData, wDataLen);
            }
            else
            {
                aUid = new byte[0];
                aData = new byte[0];
            }

            return status;
        }


        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_FastInventoryReadExtended(IntPtr pDataParams, byte bFlags, byte bAfi, byte[] pMask,
                        byte bMaskBitLen, byte bExtendedOptions, byte[] pCID, byte bBlockNo, UInt16 wNumOfBlocks,
                        byte[] pCDIDOut, byte[] pUid, ref byte pUidLen, byte[] pData, ref UInt16 pDataLen);
        /// <summary>
        /// This function sends the sli ICode Command Fast Inventory Read Extended
        /// </summary>
        /// <param name="bFlags">Flags as described in the standard</param>
        /// <param name="bAfi">The AFI value identifies a group of PICCs</param>
        /// <param name="aMask">Bytes to be transmitted for masking</param>
        /// <param name="bMaskBitLen">The length of the mask to be transmitted</param>
        /// <param name="bExtendedOptions">Depending upon the functionality of the PICC(LabelIdS) </param>
        /// <param name="aCID">CID of the Tag</param>
        /// <param name="bBlockNo">The starting block number</param>
        /// <param name="wNumOfBlocks">The number of Blocks to be read</param>
        /// <param name="aCDIDOut">CID of the PICC</param>
        /// <param name="aUid">UID of the PICC</param>       
        /// <param name="aData">Received data of the PICC</param>
        public Status_t FastInventoryReadExtended(byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, byte bExtendedOptions
                    , byte[] aCID, byte bBlockNo, UInt16 wNumOfBlocks, out byte[] aCDIDOut, out byte[] aUid, out byte[] aData)
        {

            aUid = new byte[palSli15693.Generic.UID_LENGTH];
            aCDIDOut = new byte[2];
            // 1024-byte receive buffer, the same size used by InventoryReadExtended.
            aData = new byte[1024];

            byte bUidLen = 0;
            UInt16 wDataLen = 0;

            Status_t status = (Status_t)phpalSli15693_FastInventoryReadExtended(m_pDataParams, bFlags, bAfi, aMask,
                                    bMaskBitLen, bExtendedOptions, aCID, bBlockNo, wNumOfBlocks, aCDIDOut, aUid, ref bUidLen, aData, ref wDataLen);

            if (status.Equals(Error_Gen.SUCCESS))
            {
                // A zero length gives null, matching InventoryReadExtended and not the empty
                // arrays of FastInventoryRead.
                if (bUidLen != 0)
                {
                    Array.Resize(ref aUid, bUidLen);
                }
                else
                {
                    aUid = null;
                }
                if (wDataLen != 0)
                {
                    Array.Resize(ref aData, wDataLen);
                }
                else
                {
                    aData = null;
                }
                // Same rule as InventoryReadExtended: the CID is returned only when bit 3 (value
                // 8) of the options is set.
                if ((bExtendedOptions & 8) == 0)
                {
                    aCDIDOut = null;
                }
            }
            else
            {
                aUid = null;
                aData = null;
                aCDIDOut = null;
            }
            return status;
        }


        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_InventoryPageRead(IntPtr pDataParams, byte bFlags, byte bAfi, byte[] pMask,
                                    byte bMaskBitLen, byte bPageNo, UInt16 wNoOfPages, byte[] pUid, ref byte bUidLen,
                                    byte[] pData, ref UInt16 pDataLen);
        /// <summary>
        /// This function sends the sli ICode Command Inventory Page Read
        /// </summary>
        /// <param name="bFlags">Flags as described in the standard</param>
        /// <param name="bAfi">The AFI value identifies a group of PICCs, masked after an Need_AFI</param>
        /// <param name="aMask">Bytes to be transmitted for masking</param>
        /// <param name="bMaskBitLen">The length of the mask to be transmitted</param>
        /// <param name="bPageNo">The starting page number</param>
        /// <param name="wNumOfPages">The number of Pages to be read</param>
        /// <param name="aUid">UID of the PICC</param>
        /// <param name="aData">Received data of the PICC</param>
        public Status_t InventoryPageRead(byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, byte bPageNo,
                                    UInt16 wNumOfPages, out byte[] aUid, out byte[] aData)
        {
            aUid = new byte[UID_LENGTH];
            // 512-byte buffer; pages are PAGE_LENGTH (16) bytes, so this holds at most 32 full
            // pages.
            aData = new byte[512];

            byte bUidLen = 0;
            UInt16 wDataLen = 0;

            Status_t status = (Status_t)phpalSli15693_InventoryPageRead(m_pDataParams, bFlags, bAfi, aMask, 
                                    bMaskBitLen, bPageNo, wNumOfPages, aUid, ref bUidLen, aData, ref wDataLen);

            if (status.Equals(Error_Gen.SUCCESS))
            {
                // e.g. reading 2 pages returns wDataLen 32 and aData becomes 32 bytes.
                Array.Resize(ref aUid, bUidLen);
                Array.Resize(ref aData, wDataLen);
            }
            else
            {
                aUid = new byte[0];
                aData = new byte[0];
            }

            return status;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_FastInventoryPageRead(IntPtr pDataParams, byte bFlags, byte bAfi, byte[] pMask,
                        byte bMaskBitLen, byte bPageNo, UInt16 wNoOfPages, byte[] pUid, ref byte bUidLen, byte[] pData, ref UInt16 pDataLen);
        /// <summary>
        /// This function sends the sli ICode Command Fast Inventory Page Read
        /// </summary>
        /// <param name="bFlags">Flags as described in the standard</param>
        /// <param name="bAfi">The AFI value identifies a group of PICCs, masked after an Need_AFI</param>
        /// <param name="aMask">Bytes to be transmitted for masking</param>
        /// <param name="bMaskBitLen">The length of the mask to be transmitted</param>
        /// <param name="bPageNo">The starting page number</param>
        /// <param name="wNumOfPages">The number of Pages to be read</param>
        /// <param name="aUid">UID of the PICC</param>
        /// <param name="aData">Received data of the PICC</param>
        public Status_t FastInventoryPageRead(byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, byte bPageNo,
                            UInt16 wNumOfPages, out byte[] aUid, out byte[] aData)
        {
            aUid = new byte[UID_LENGTH];
            // Same 512-byte limit as InventoryPageRead: at most 32 pages of 16 bytes.
            aData = new byte[512];

            byte bUidLen = 0;
            UInt16 wDataLen = 0;

            Status_t status = (Status_t)phpalSli15693_FastInventoryPageRead(m_pDataParams, bFlags, bAfi, aMask,
                        bMaskBitLen, bPageNo, wNumOfPages, aUid, ref bUidLen, aData, ref wDataLen);

            if (status.Equals(Error_Gen.SUCCESS))
            {
                Array.Resize(ref aUid, bUidLen);
                Array.Resize(ref aData, wDataLen);
            }
            else
            {
                aUid = new byte[0];
                aData = new byte[0];
            }

            return status;
        }

        /// <summary>
        /// This function sends the sli ICode Command Stay Quiet Persistent
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_StayQuietPersistent(IntPtr pDataParams);
        public Status_t StayQuietPersistent()
        {
            return (Status_t)phpalSli15693_StayQuietPersistent(m_pDataParams);
        }


        /// <summary>
        /// This function activates the SLI ICODE PICC.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_ActivateCard(IntPtr pDataParams, byte bOptions, byte bFlags, byte bAfi, byte[] pMask, byte bMaskBitLen, ref byte pDsfid, byte[] pUid, ref byte pMoreCardsAvailable);
        /// <summary>
        /// This function activates the SLI ICODE PICC.
        /// </summary>
        public Status_t ActivateCard(OptionsActivate bOptions, byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, out byte aDsfid, out byte[] aUid, out byte bMoreCardsAvailable)
        {
            aDsfid = 0;
            aUid = new byte[UID_LENGTH];
            // Set by the native side; a nonzero value indicates that more cards remain in the
            // field.
            bMoreCardsAvailable = 0;

            Status_t status = (Status_t)phpalSli15693_ActivateCard(m_pDataParams, (byte)bOptions, bFlags, bAfi, aMask, bMaskBitLen, ref aDsfid, aUid, ref bMoreCardsAvailable);

            if (!(status.Equals(Error_Gen.SUCCESS)))
            {
                // Only the UID is cleared on failure; aDsfid and bMoreCardsAvailable keep whatever
                // the native side left in them.
                aUid = new byte[0];
            }

            return status;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_SendEof(IntPtr pDataParams, byte bOption, ref byte pDsfid, byte[] pUid, ref byte pUidLen, byte[] pData, ref UInt16 pDataLen);
        /// <summary>
        /// This function sends EOF.
        /// </summary>
        public Status_t SendEof(OptionsEof bOption, out byte bDsfid, out byte[] aUid, out byte[] aData)
        {
            bDsfid = 0;
            aUid = new byte[UID_LENGTH];
            // 512-byte buffer for any data that comes back with the EOF response.
            aData = new byte[512];

            byte bUidLen = 0;
            UInt16 wDataLen = 0;

            Status_t status = (Status_t)phpalSli15693_SendEof(m_pDataParams, (byte)bOption, ref bDsfid, aUid, ref bUidLen, aData, ref wDataLen);

            if (!(status.Equals(Error_Gen.SUCCESS)))
            {
                aUid = new byte[0];
                aData = new byte[0];
            }
            else
            {
                // The success and failure branches are swapped relative to the other readers, with
                // the same effect: the buffers are trimmed on success and empty on failure.
                Array.Resize(ref aUid, bUidLen);
                Array.Resize(ref aData, wDataLen);
            }

            return status;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_Exchange(IntPtr pDataParams, UInt16 wOption, byte[] pTxBuffer, UInt16 wTxLen, ref IntPtr ppRxBuffer, ref UInt16 pRxLen);
        /// <summary>
        /// This function sends the Command supported by SLI PICCS supported by PCD
        /// </summary>
        /// <param name="wOption">Option Identifier</param>
        /// <param name="aTxBuffer">Transmit Buffer</param>
        /// <param name="aRxBuffer">Receive Buffer</param>
        public Status_t Exchange(int wOption, byte[] aTxBuffer, out byte[] aRxBuffer)
        {
            // A null aTxBuffer is sent with length 0. Lengths above 65535 would wrap in the UInt16
            // cast.
            UInt16 wTxLen = 0;
            UInt16 wRxLen = 0;
            // The native side returns a pointer into its own receive buffer instead of filling a
            // managed array.
            IntPtr pRxBuffer = IntPtr.Zero;

            if (aTxBuffer != null)
            {
                wTxLen = (UInt16)aTxBuffer.Length;
            }

            Status_t status = (Status_t)phpalSli15693_Exchange(m_pDataParams, (UInt16)wOption, aTxBuffer, wTxLen, ref pRxBuffer, ref wRxLen);

            // The data is copied out at once, because the native buffer behind pRxBuffer may be
            // reused by the next call.
            if (status.Equals(Error_Gen.SUCCESS) && (wRxLen > 0))
            {
                aRxBuffer = new byte[wRxLen];
                Marshal.Copy(pRxBuffer, aRxBuffer, 0, wRxLen);
            }
            else
            {
                // An empty array is returned both on failure and on a successful call that
                // returned no bytes.
                aRxBuffer = new byte[0];
            }

            return status;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_InProcessReplyASync(IntPtr pDataParams, byte[] pTxBuffer, UInt16 wTxBuffLen,
                        byte[] pResponse1, ref UInt16 pResp1_Len, byte[] pResponse2, ref UInt16 pResp2_Len);
        /// <summary>
        /// This function processes the Reply when the Response time is more than FDT.
        /// </summary>
        /// <param name="aTxBuffer">Buffer to send data to PICC</param>
        /// <param name="aResponse1">First Response from the PICC</param>
        /// <param name="aResponse2">Second Response from the PICC (if available)</param>
        public Status_t InProcessReply_ASync(byte[] aTxBuffer, out byte[] aResponse1, out byte[] aResponse2)
        {
            UInt16 wResp1_Len = 0;
            UInt16 wResp2_Len = 0;

            // 2048-byte buffers for each of the two possible responses.
            aResponse1 = new byte[2048];
            aResponse2 = new byte[2048];

            Status_t status = (Status_t)phpalSli15693_InProcessReplyASync(m_pDataParams, aTxBuffer, (UInt16)(aTxBuffer == null ? 0 : aTxBuffer.Length), aResponse1, ref wResp1_Len,
                                    aResponse2, ref wResp2_Len);

            // The lengths are applied whatever the status, so a failing call can still return
            // partial responses; an absent response is null.
            if (wResp1_Len > 0)
                Array.Resize(ref aResponse1, wResp1_Len);
            else
                aResponse1 = null;

            if (wResp2_Len > 0)
                Array.Resize(ref aResponse2, wResp2_Len);
            else
                aResponse2 = null;

            return status;
        }


        /// <summary>
        /// This function returns the Physical information (UID) stored in the Datastructure for SLI ICODE Command-Set.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_GetSerialNo(IntPtr pDataParams, byte[] pUid, ref byte bUidLen);
        public Status_t GetSerialNo(out byte[] aUid)
        {
            // The native side writes up to UID_LENGTH bytes and reports how many were valid in
            // bUidLen.
            aUid = new byte[UID_LENGTH];

            byte bUidLen = 0;

            Status_t status = (Status_t)phpalSli15693_GetSerialNo(m_pDataParams, aUid, ref bUidLen);

            if (status.Equals(Error_Gen.SUCCESS))
            {
                Array.Resize(ref aUid, bUidLen);
            }
            else
            {
                aUid = new byte[0];
            }

            return status;
        }

        /// <summary>
        /// This function sets the Physical information (UId) stored in the Datastructure for SLI Card
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_SetSerialNo(IntPtr pDataParams, byte[] pUid, byte bUidLen);
        public Status_t SetSerialNo(byte[] aUid)
        {
            // A null UID is passed with length 0. The length is cast to byte, so an array longer
            // than 255 bytes would wrap.
            return (Status_t)phpalSli15693_SetSerialNo(m_pDataParams, aUid, (byte)(aUid != null ? aUid.Length : 0));
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_SetConfig(IntPtr pDataParams, UInt16 wConfig, UInt16 wValue);
        /// <summary>
        /// This Function Sets Configurations of the Sli15693 protocol layer
        /// </summary>
        public Status_t SetConfig(int wConfig, int wValue)
        {
            // Both values are truncated to 16 bits; inputs outside 0..65535 wrap silently.
            return (Status_t)phpalSli15693_SetConfig(m_pDataParams, (UInt16)wConfig, (UInt16)wValue);
        }


        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_GetConfig(IntPtr pDataParams, UInt16 wConfig, ref UInt16 wValue);
        /// <summary>
        /// This Function Gets Configurations of the Sli15693 protocol layer
        /// </summary>
        public Status_t GetConfig(int wConfig, out int wValue)
        {
            UInt16 wValue1 = 0;

            Status_t status = (Status_t)phpalSli15693_GetConfig(m_pDataParams, (UInt16)wConfig, ref wValue1);
            // The 16-bit native value is widened, so the result is always in the range 0..65535.
            wValue = wValue1;

            return status;
        }

        #endregion methods
        
        #region Properties

        public IntPtr m_pDataParams
        {
            // This address is valid only while the handle is allocated; calling it after the
            // finalizer has freed the handle throws.
            get { return m_pDataParamsInt.AddrOfPinnedObject(); }
        }

        #endregion Properties
    }
}
