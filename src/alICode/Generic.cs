/*
 * Wraps the ICode commands of a native reader library for managed callers. Each public command
 * method passes the handle from m_pDataParams and its own arguments to a matching P/Invoke entry
 * point, then casts the returned ushort to Status_t. Results come back in a few ways. Some
 * commands return a pointer and length, which the wrapper copies into a new managed array. Others
 * fill an unmanaged buffer that the wrapper allocates from the block count and frees after
 * copying, or write into fixed-size managed arrays that are then trimmed or nulled by status.
 * Scalars come back by ref. The only shared state is the pinned handle in m_pDataParamsInt, which
 * has to be allocated as pinned before the first command.
 */
namespace BraviNor.alICode
{
  using System;
  using System.Runtime.InteropServices;
  
  /// <summary>
  /// Abstract, so it is used only through a derived type. Nothing in this class allocates
  /// m_pDataParamsInt, so that has to happen elsewhere before any command runs. The only unmanaged
  /// memory this class frees is the blocks it allocates itself within a single method call.
  /// </summary>
  public abstract class Generic
  {
    /// <summary>
    /// Every import returns the native status as a ushort that the wrappers cast to Status_t. Byte
    /// arrays are marshaled as pointers to their first element, and ref parameters as pointers to
    /// the wrapper's locals, so results land directly in those locals. An IntPtr passed by value is
    /// a buffer the wrapper allocated. A ref IntPtr receives a pointer that the wrapper reads from
    /// but never frees.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_Inventory")]
    private static extern ushort phalICode_Inventory(IntPtr pDataParams, byte bFlags, byte bAfi, byte[] pMask, byte bMaskBitLen, ref byte pDsfid, byte[] pUid);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_StayQuiet")]
    private static extern ushort phalICode_StayQuiet(IntPtr pDataParams);
    /// <summary>
    /// ppData and pDataLen are both outputs: the call sets a pointer and a length, and the wrapper
    /// copies from that pointer instead of supplying its own buffer.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ReadSingleBlock")]
    private static extern ushort phalICode_ReadSingleBlock(IntPtr pDataParams, byte bOption, byte bBlockNo, ref IntPtr ppData, ref ushort pDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_WriteSingleBlock")]
    private static extern ushort phalICode_WriteSingleBlock(IntPtr pDataParams, byte bOption, byte bBlockNo, byte[] pData, byte bDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_LockBlock")]
    private static extern ushort phalICode_LockBlock(IntPtr pDataParams, byte bOption, byte bBlockNo);
    /// <summary>
    /// Here pData goes by value, so the wrapper owns the buffer and must size it for everything the
    /// call writes. pDataLen reports how many bytes were written.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ReadMultipleBlocks")]
    private static extern ushort phalICode_ReadMultipleBlocks(IntPtr pDataParams, byte bOption, byte bBlockNo, byte bNumBlocks, IntPtr pData, ref ushort pDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_Select")]
    private static extern ushort phalICode_Select(IntPtr pDataParams);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ResetToReady")]
    private static extern ushort phalICode_ResetToReady(IntPtr pDataParams);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_WriteAFI")]
    private static extern ushort phalICode_WriteAFI(IntPtr pDataParams, byte bOption, byte bAfi);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_LockAFI")]
    private static extern ushort phalICode_LockAFI(IntPtr pDataParams, byte bOption);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_WriteDSFID")]
    private static extern ushort phalICode_WriteDSFID(IntPtr pDataParams, byte bOption, byte bDsfid);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_LockDSFID")]
    private static extern ushort phalICode_LockDSFID(IntPtr pDataParams, byte bOption);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_GetSystemInformation")]
    private static extern ushort phalICode_GetSystemInformation(IntPtr pDataParams, ref IntPtr ppSystemInfo, ref ushort pSystemInfoLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_GetMultipleBlockSecurityStatus")]
    private static extern ushort phalICode_GetMultipleBlockSecurityStatus(IntPtr pDataParams, byte bBlockNo, byte bNoOfBlocks, IntPtr pStatus, ref ushort pStatusLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_FastReadMultipleBlocks")]
    private static extern ushort phalICode_FastReadMultipleBlocks(IntPtr pDataParams, byte bOption, byte bBlockNo, byte bNumBlocks, IntPtr pData, ref ushort pDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ExtendedReadSingleBlock")]
    private static extern ushort phalICode_ExtendedReadSingleBlock(IntPtr pDataParams, byte bOption, ushort wBlockNo, ref IntPtr ppData, ref ushort pDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ExtendedWriteSingleBlock")]
    private static extern ushort phalICode_ExtendedWriteSingleBlock(IntPtr pDataParams, byte bOption, ushort wBlockNo, byte[] pData, byte bDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ExtendedLockBlock")]
    private static extern ushort phalICode_ExtendedLockBlock(IntPtr pDataParams, byte bOption, ushort wBlockNo);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ExtendedReadMultipleBlocks")]
    private static extern ushort phalICode_ExtendedReadMultipleBlocks(IntPtr pDataParams, byte bOption, ushort wBlockNo, ushort wNumBlocks, IntPtr ppData, ref ushort pDataLen);
    /// <summary>
    /// Each array is paired with its own length: a byte for the diversification input and a ushort
    /// for the challenge and additional info. The wrappers derive these from the arrays and pass 0
    /// for null.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_AuthenticateTAM")]
    private static extern ushort phalICode_AuthenticateTAM(IntPtr pDataParams, ushort wOption, byte bAuthType, byte bKeyNo, byte bKeyVer, byte bKeyID_CertNum, byte[] pDivInput, byte bDivLen, byte[] pChallenge, ushort wChallengeLen, byte[] pAddInfo, ushort wAddInfoLen, ref IntPtr ppResponse, ref ushort pRespLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_AuthenticateTAM1")]
    private static extern ushort phalICode_AuthenticateTAM1(IntPtr pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte bKeyNoCard, byte[] pDivInput, byte bDivLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_AuthenticateTAM2")]
    private static extern ushort phalICode_AuthenticateTAM2(IntPtr pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte bKeyNoCard, byte[] pDivInput, byte bDivLen, byte bBlockSize, byte bBlockCount, byte bProfile, byte bProtMode, ushort wOffset, byte[] pCustomData, ref ushort pCustomDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_AuthenticateMAM")]
    private static extern ushort phalICode_AuthenticateMAM(IntPtr pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte bKeyNoCard, byte bPurposeMAM2, byte[] pDivInput, byte bDivLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_WriteCertificate")]
    private static extern ushort phalICode_WriteCertificate(IntPtr pDataParams, byte bOption, byte bCertNo, ushort wWordPtr, byte[] pCertificate, byte bCertLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ReadCertificate")]
    private static extern ushort phalICode_ReadCertificate(IntPtr pDataParams, byte bCertNo, ushort wWordPtr, ushort wWordCount, ref IntPtr ppCertificate, ref ushort pCertLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_Challenge")]
    private static extern ushort phalICode_Challenge(IntPtr pDataParams, ushort wOption, byte bChallengeType, byte bKeyID_CertNum, byte[] pChallenge, ushort wChallengeLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ReadBuffer")]
    private static extern ushort phalICode_ReadBuffer(IntPtr pDataParams, byte bVerify, byte bKeyNo, byte bKeyVer, ref IntPtr ppResponse, ref ushort pRespLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ExtendedGetSystemInformation")]
    private static extern ushort phalICode_ExtendedGetSystemInformation(IntPtr pDataParams, byte bInfoParams, ref IntPtr ppSystemInfo, ref ushort pSystemInfoLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ExtendedGetMultipleBlockSecurityStatus")]
    private static extern ushort phalICode_ExtendedGetMultipleBlockSecurityStatus(IntPtr pDataParams, ushort wBlockNo, ushort wNoOfBlocks, IntPtr pStatus, ref ushort pStatusLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ExtendedFastReadMultipleBlocks")]
    private static extern ushort phalICode_ExtendedFastReadMultipleBlocks(IntPtr pDataParams, byte bOption, ushort wBlockNo, ushort wNumBlocks, IntPtr pData, ref ushort pDataLen);
    /// <summary>
    /// pUid and pData are caller buffers written in place. pUidLen and pDataLen report the used
    /// lengths, and no capacity is passed in, so the wrapper's fixed buffer sizes are the only room
    /// the call has.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_InventoryRead")]
    private static extern ushort phalICode_InventoryRead(IntPtr pDataParams, byte bFlags, byte bAfi, byte[] pMask, byte bMaskBitLen, byte bBlockNo, byte bNoOfBlocks, byte[] pUid, ref byte pUidLen, byte[] pData, ref ushort pDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_InventoryReadExtended")]
    private static extern ushort phalICode_InventoryReadExtended(IntPtr pDataParams, byte bFlags, byte bAfi, byte[] pMask, byte bMaskBitLen, byte bExtendedOptions, byte[] pCID, byte bBlockNo, byte bNoOfBlocks, byte[] pCDIDOut, byte[] pUid, ref byte pUidLen, byte[] pData, ref ushort pDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_FastInventoryRead")]
    private static extern ushort phalICode_FastInventoryRead(IntPtr pDataParams, byte bFlags, byte bAfi, byte[] pMask, byte bMaskBitLen, byte bBlockNo, byte bNoOfBlocks, byte[] pUid, ref byte pUidLen, byte[] pData, ref ushort pDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_SetEAS")]
    private static extern ushort phalICode_SetEAS(IntPtr pDataParams, byte bOption);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ResetEAS")]
    private static extern ushort phalICode_ResetEAS(IntPtr pDataParams, byte bOption);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_LockEAS")]
    private static extern ushort phalICode_LockEAS(IntPtr pDataParams, byte bOption);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_EASAlarm")]
    private static extern ushort phalICode_EASAlarm(IntPtr pDataParams, byte bOption, byte[] pEasIdValue, byte bEasIdMaskLen, ref IntPtr ppEas, ref ushort pEasLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_PasswordProtectEAS")]
    private static extern ushort phalICode_PasswordProtectEAS(IntPtr pDataParams);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_PasswordProtectAFI")]
    private static extern ushort phalICode_PasswordProtectAFI(IntPtr pDataParams);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_WriteEASID")]
    private static extern ushort phalICode_WriteEASID(IntPtr pDataParams, byte bOption, byte[] pEasIdValue);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ReadEPC")]
    private static extern ushort phalICode_ReadEPC(IntPtr pDataParams, ref IntPtr ppEpc, ref ushort pEpcLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_GetOBSARIASystemInformation")]
    private static extern ushort phalICode_GetOBSARIASystemInformation(IntPtr pDataParams, ref IntPtr ppSystemInfo, ref ushort pSystemInfoLen);
    /// <summary>
    /// Unlike InventoryRead, the UID and data come back as pointers with lengths, not in caller
    /// buffers.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_InventoryPageRead")]
    private static extern ushort phalICode_InventoryPageRead(IntPtr pDataParams, byte bFlags, byte bAfi, byte[] pMask, byte bMaskBitLen, byte bPageNo, byte bNoOfPages, ref IntPtr ppUid, ref byte pUidLen, ref IntPtr ppData, ref ushort pDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_FastInventoryPageRead")]
    private static extern ushort phalICode_FastInventoryPageRead(IntPtr pDataParams, byte bFlags, byte bAfi, byte[] pMask, byte bMaskBitLen, byte bPageNo, byte bNoOfPages, ref IntPtr ppUid, ref byte pUidLen, ref IntPtr ppData, ref ushort pDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_GetRandomNumber")]
    private static extern ushort phalICode_GetRandomNumber(IntPtr pDataParams, ref IntPtr ppRnd, ref ushort pRndLen);
    /// <summary>
    /// The password array goes without a length, as do the password arrays of WritePassword,
    /// Destroy and EnablePrivacy. The size of the array the caller passes is not checked by the
    /// wrappers.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_SetPassword")]
    private static extern ushort phalICode_SetPassword(IntPtr pDataParams, byte bOption, byte bPwdIdentifier, byte[] pXorPwd);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_WritePassword")]
    private static extern ushort phalICode_WritePassword(IntPtr pDataParams, byte bOption, byte bPwdIdentifier, byte[] pPwd);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_LockPassword")]
    private static extern ushort phalICode_LockPassword(IntPtr pDataParams, byte bOption, byte bPwdIdentifier);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ProtectPage")]
    private static extern ushort phalICode_ProtectPage(IntPtr pDataParams, byte bOption, byte bPPAdd_PageNo, byte bProtectionStatus);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_LockPageProtectionCondition")]
    private static extern ushort phalICode_LockPageProtectionCondition(IntPtr pDataParams, byte bOption, byte bPageNo);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_GetMultipleBlockProtectionStatus")]
    private static extern ushort phalICode_GetMultipleBlockProtectionStatus(IntPtr pDataParams, byte bBlockNo, byte bNoOfBlocks, IntPtr pProtectionStates, ref ushort pNumReceivedStates);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_Destroy")]
    private static extern ushort phalICode_Destroy(IntPtr pDataParams, byte bOption, byte[] pXorPwd);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_EnablePrivacy")]
    private static extern ushort phalICode_EnablePrivacy(IntPtr pDataParams, byte bOption, byte[] pXorPwd);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_64BitPasswordProtection")]
    private static extern ushort phalICode_64BitPasswordProtection(IntPtr pDataParams, byte bOption);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_StayQuietPersistent")]
    private static extern ushort phalICode_StayQuietPersistent(IntPtr pDataParams);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ReadSignature")]
    private static extern ushort phalICode_ReadSignature(IntPtr pDataParams, ref IntPtr ppSign, ref ushort pSignLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ReadConfig")]
    private static extern ushort phalICode_ReadConfig(IntPtr pDataParams, byte bOption, byte bBlockAddr, byte bNoOfBlocks, ref IntPtr ppData, ref ushort pDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_WriteConfig")]
    private static extern ushort phalICode_WriteConfig(IntPtr pDataParams, byte bOption, byte bBlockAddr, byte[] pData);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_PickRandomID")]
    private static extern ushort phalICode_PickRandomID(IntPtr pDataParams);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ReadTT")]
    private static extern ushort phalICode_ReadTT(IntPtr pDataParams, byte bOption, ref IntPtr ppResponse, ref ushort pRspLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ParameterRequest")]
    private static extern ushort phalICode_ParameterRequest(IntPtr pDataParams, ref byte pBitRate, ref byte pTiming);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ParameterSelect")]
    private static extern ushort phalICode_ParameterSelect(IntPtr pDataParams, byte bBitRate, byte bTiming);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ReadSRAM")]
    private static extern ushort phalICode_ReadSRAM(IntPtr pDataParams, byte bOption, byte bBlockNo, byte bNumBlocks, IntPtr pData, ref ushort pDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_WriteSRAM")]
    private static extern ushort phalICode_WriteSRAM(IntPtr pDataParams, byte bOption, byte bBlockNo, byte bNumBlocks, byte[] pData, ushort wDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_I2CMRead")]
    private static extern ushort phalICode_I2CMRead(IntPtr pDataParams, byte bI2CParam, ushort wDataLen, IntPtr pData);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_I2CMWrite")]
    private static extern ushort phalICode_I2CMWrite(IntPtr pDataParams, byte bI2CParam, byte[] pData, ushort wDataLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_ReadCnt")]
    private static extern ushort phalICode_ReadCnt(IntPtr pDataParams, byte bCounter, ref ushort pValue);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_WriteCnt")]
    private static extern ushort phalICode_WriteCnt(IntPtr pDataParams, byte bOption, byte bCounter, ushort wValue);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_IncrCnt")]
    private static extern ushort phalICode_IncrCnt(IntPtr pDataParams, byte bOption, byte bCounter, ushort wValue);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_LockCertificate")]
    private static extern ushort phalICode_LockCertificate(IntPtr pDataParams, byte bOption, byte bCertNo);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_FastReadCertificate")]
    private static extern ushort phalICode_FastReadCertificate(IntPtr pDataParams, byte bCertNo, ushort wWordPtr, ushort wWordCount, ref IntPtr ppCertificate, ref ushort pCertLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_FastAuthenticateTAM")]
    private static extern ushort phalICode_FastAuthenticateTAM(IntPtr pDataParams, ushort wOption, byte bAuthType, byte bKeyID_CertNum, byte[] pChallenge, ushort wChallengeLen, ref IntPtr ppResponse, ref ushort pRespLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_FastReadBuffer")]
    private static extern ushort phalICode_FastReadBuffer(IntPtr pDataParams, ref IntPtr ppResponse, ref ushort pRespLen);
    /// <summary>
    /// ppUid is passed by reference, so whatever pointer it holds after the call is what the
    /// wrapper copies from.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_GetSerialNo")]
    private static extern ushort phalICode_GetSerialNo(IntPtr pDataParams, ref IntPtr ppUid, ref ushort pUidLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_SetSerialNo")]
    private static extern ushort phalICode_SetSerialNo(IntPtr pDataParams, byte[] pUid, byte bUidLen);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_GetConfig")]
    private static extern ushort phalICode_GetConfig(IntPtr pDataParams, ushort wConfig, ref ushort pValue);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_SetConfig")]
    private static extern ushort phalICode_SetConfig(IntPtr pDataParams, ushort wConfig, ushort wValue);
    [DllImport("ObsariaRdLib.dll", EntryPoint="phalICode_GetTagType")]
    private static extern ushort phalICode_GetTagType(IntPtr pDataParams, ref ushort pTagType);
    /// <summary>
    /// Runs one inventory with the caller's flags, AFI and mask. The DSFID comes back through a ref
    /// to the out parameter, and the UID is written into the array created below. bMaskBitLen is
    /// passed as given and is not checked against aMask's length.
    /// </summary>
    public Status_t Inventory(byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, out byte bDsfid, out byte[] aUid)
    {
      // An out parameter has to be assigned before it can be passed by ref, so bDsfid starts at 0.
      // On failure it keeps whatever the call left in it, because only aUid is cleared.
      bDsfid = 0;
      // No length is passed with this array, so these eight bytes are all the room the call has
      // for the UID.
      aUid = new byte[8];
      Status_t status = (Status_t) Generic.phalICode_Inventory(this.m_pDataParams, bFlags, bAfi, aMask, bMaskBitLen, ref bDsfid, aUid);
      // Any status other than SUCCESS clears the UID.
      if (!status.Equals(Error_Gen.SUCCESS))
        aUid = null;
      return status;
    }
    
    /// <summary>
    /// Forwards only the handle. Like the other one-line wrappers in this class, it adds no checks
    /// and returns the native status unchanged.
    /// </summary>
    public Status_t StayQuiet()
    {
      return (Status_t) Generic.phalICode_StayQuiet(this.m_pDataParams);
    }
    
    /// <summary>
    /// Reads one block through a pointer and length set by the native call. The bytes are copied
    /// before returning, so the result no longer depends on that native memory.
    /// </summary>
    public Status_t ReadSingleBlock(byte bOption, byte bBlockNo, out byte[] aData)
    {
      ushort pDataLen = 0;
      IntPtr ppData = IntPtr.Zero;
      // Set before the call so that the out parameter is null whenever no data comes back.
      aData = null;
      Status_t status = (Status_t) Generic.phalICode_ReadSingleBlock(this.m_pDataParams, bOption, bBlockNo, ref ppData, ref pDataLen);
      // A zero pointer or a zero length leaves aData null. The status is not consulted here, so
      // aData can be filled even when the status reports an error, and a success status can still
      // come with a null aData.
      if (ppData != IntPtr.Zero && pDataLen > 0)
      {
        aData = new byte[pDataLen];
        Marshal.Copy(ppData, aData, 0, pDataLen);
      }
      return status;
    }
    
    public Status_t WriteSingleBlock(byte bOption, byte bBlockNo, byte[] aData)
    {
      // The array length is cast to byte, which in the default unchecked context keeps only the
      // low eight bits. A 16-byte array is sent as 16, a 256-byte array as 0, and a 300-byte array
      // as 44. A null aData is sent with length 0.
      return (Status_t) Generic.phalICode_WriteSingleBlock(this.m_pDataParams, bOption, bBlockNo, aData, aData == null ? (byte) 0 : (byte) aData.Length);
    }
    
    public Status_t LockBlock(byte bOption, byte bBlockNo)
    {
      return (Status_t) Generic.phalICode_LockBlock(this.m_pDataParams, bOption, bBlockNo);
    }
    
    /// <summary>
    /// Allocates an unmanaged buffer sized from the block count, lets the native call fill it,
    /// copies out the reported number of bytes, then frees the buffer.
    /// </summary>
    public Status_t ReadMultipleBlocks(byte bOption, byte bBlockNo, byte bNumBlocks, out byte[] aData)
    {
      ushort pDataLen = 0;
      IntPtr ppData = IntPtr.Zero;
      // The size assumes four bytes per block, plus one extra byte per block when bOption is
      // exactly 0x01. For bNumBlocks = 8 that is 40 bytes with option 0x01 and 32 otherwise. Any
      // other option value, such as 0x02, gets the 32-byte size.
      ppData = Marshal.AllocHGlobal(bOption.Equals((byte) 0x01) ? bNumBlocks * 4 + bNumBlocks : bNumBlocks * 4);
      Status_t status = (Status_t) Generic.phalICode_ReadMultipleBlocks(this.m_pDataParams, bOption, bBlockNo, bNumBlocks, ppData, ref pDataLen);
      aData = null;
      // Only the length gates the copy, since ppData is the buffer just allocated. pDataLen is
      // used as reported and is not compared with the allocated size.
      if (pDataLen > 0)
      {
        aData = new byte[pDataLen];
        Marshal.Copy(ppData, aData, 0, pDataLen);
      }
      // Freed after the copy, so aData is a managed copy that outlives the unmanaged block.
      Marshal.FreeHGlobal(ppData);
      return status;
    }
    
    public Status_t Select()
    {
      return (Status_t) Generic.phalICode_Select(this.m_pDataParams);
    }
    
    public Status_t ResetToReady()
    {
      return (Status_t) Generic.phalICode_ResetToReady(this.m_pDataParams);
    }
    
    public Status_t WriteAFI(byte bOption, byte bAfi)
    {
      return (Status_t) Generic.phalICode_WriteAFI(this.m_pDataParams, bOption, bAfi);
    }
    
    public Status_t LockAFI(byte bOption)
    {
      return (Status_t) Generic.phalICode_LockAFI(this.m_pDataParams, bOption);
    }
    
    public Status_t WriteDSFID(byte bOption, byte bDsfid)
    {
      return (Status_t) Generic.phalICode_WriteDSFID(this.m_pDataParams, bOption, bDsfid);
    }
    
    public Status_t LockDSFID(byte bOption)
    {
      return (Status_t) Generic.phalICode_LockDSFID(this.m_pDataParams, bOption);
    }
    
    /// <summary>
    /// Returns the system information bytes exactly as the native call reports them, with no
    /// parsing here. aSystemInfo is null when the pointer is zero or the length is 0.
    /// </summary>
    public Status_t GetSystemInformation(out byte[] aSystemInfo)
    {
      ushort pSystemInfoLen = 0;
      IntPtr ppSystemInfo = IntPtr.Zero;
      aSystemInfo = null;
      Status_t status = (Status_t) Generic.phalICode_GetSystemInformation(this.m_pDataParams, ref ppSystemInfo, ref pSystemInfoLen);
      if (ppSystemInfo != IntPtr.Zero && pSystemInfoLen > 0)
      {
        aSystemInfo = new byte[pSystemInfoLen];
        Marshal.Copy(ppSystemInfo, aSystemInfo, 0, pSystemInfoLen);
      }
      return status;
    }
    
    /// <summary>
    /// Reserves one byte per requested block, so bNoOfBlocks = 10 gives 10 bytes. pStatusLen then
    /// says how many status bytes were written, and only that many are copied.
    /// </summary>
    public Status_t GetMultipleBlockSecurityStatus(byte bBlockNo, byte bNoOfBlocks, out byte[] aStatus)
    {
      ushort pStatusLen = 0;
      IntPtr pStatus = IntPtr.Zero;
      pStatus = Marshal.AllocHGlobal(bNoOfBlocks);
      Status_t status = (Status_t) Generic.phalICode_GetMultipleBlockSecurityStatus(this.m_pDataParams, bBlockNo, bNoOfBlocks, pStatus, ref pStatusLen);
      aStatus = null;
      // AllocHGlobal throws rather than returning zero, so in this method it is the length check
      // that decides whether aStatus is set.
      if (pStatus != IntPtr.Zero && pStatusLen > 0)
      {
        aStatus = new byte[pStatusLen];
        Marshal.Copy(pStatus, aStatus, 0, pStatusLen);
      }
      Marshal.FreeHGlobal(pStatus);
      return status;
    }
    
    /// <summary>
    /// Uses the same buffer sizing, copy and free as ReadMultipleBlocks, but calls the fast variant
    /// of the command.
    /// </summary>
    public Status_t FastReadMultipleBlocks(byte bOption, byte bBlockNo, byte bNumBlocks, out byte[] aData)
    {
      ushort pDataLen = 0;
      IntPtr pData = IntPtr.Zero;
      pData = Marshal.AllocHGlobal(bOption.Equals((byte) 0x01) ? bNumBlocks * 4 + bNumBlocks : bNumBlocks * 4);
      Status_t status = (Status_t) Generic.phalICode_FastReadMultipleBlocks(this.m_pDataParams, bOption, bBlockNo, bNumBlocks, pData, ref pDataLen);
      aData = null;
      if (pData != IntPtr.Zero && pDataLen > 0)
      {
        aData = new byte[pDataLen];
        Marshal.Copy(pData, aData, 0, pDataLen);
      }
      Marshal.FreeHGlobal(pData);
      return status;
    }
    
    /// <summary>
    /// Same pointer-and-length handling as ReadSingleBlock, except the block number is a ushort, so
    /// numbers up to 65535 can be sent.
    /// </summary>
    public Status_t ExtendedReadSingleBlock(byte bOption, ushort wBlockNo, out byte[] aData)
    {
      ushort pDataLen = 0;
      IntPtr ppData = IntPtr.Zero;
      aData = null;
      Status_t status = (Status_t) Generic.phalICode_ExtendedReadSingleBlock(this.m_pDataParams, bOption, wBlockNo, ref ppData, ref pDataLen);
      if (ppData != IntPtr.Zero && pDataLen > 0)
      {
        aData = new byte[pDataLen];
        Marshal.Copy(ppData, aData, 0, pDataLen);
      }
      return status;
    }
    
    public Status_t ExtendedWriteSingleBlock(byte bOption, ushort wBlockNo, byte[] aData)
    {
      // Same byte-truncated length as WriteSingleBlock; only the block number is widened to 16
      // bits.
      return (Status_t) Generic.phalICode_ExtendedWriteSingleBlock(this.m_pDataParams, bOption, wBlockNo, aData, aData == null ? (byte) 0 : (byte) aData.Length);
    }
    
    public Status_t ExtendedLockBlock(byte bOption, ushort wBlockNo)
    {
      return (Status_t) Generic.phalICode_ExtendedLockBlock(this.m_pDataParams, bOption, wBlockNo);
    }
    
    /// <summary>
    /// Works like ReadMultipleBlocks, but with 16-bit block number and count.
    /// </summary>
    public Status_t ExtendedReadMultipleBlocks(byte bOption, ushort wBlockNo, ushort wNumBlocks, out byte[] aData)
    {
      ushort pDataLen = 0;
      IntPtr ppData = IntPtr.Zero;
      // wNumBlocks is a ushort, so the size is computed as an int. The largest request, 65535
      // blocks with option 0x01, needs 65535 * 5 = 327675 bytes, which still fits. Three blocks
      // with option 0x00 give 12 bytes.
      ppData = Marshal.AllocHGlobal(bOption.Equals((byte) 0x01) ? wNumBlocks * 4 + wNumBlocks : wNumBlocks * 4);
      Status_t status = (Status_t) Generic.phalICode_ExtendedReadMultipleBlocks(this.m_pDataParams, bOption, wBlockNo, wNumBlocks, ppData, ref pDataLen);
      aData = null;
      if (ppData != IntPtr.Zero && pDataLen > 0)
      {
        aData = new byte[pDataLen];
        Marshal.Copy(ppData, aData, 0, pDataLen);
      }
      Marshal.FreeHGlobal(ppData);
      return status;
    }
    
    /// <summary>
    /// Convenience overload that sends authentication type 0 and no additional info. It drops the
    /// response pointer and length, so only the status reaches the caller. bKeyID goes into the
    /// slot the full overload calls bKeyID_CertNum.
    /// </summary>
    public Status_t AuthenticateTAM(ushort wOption, byte bKeyNo, byte bKeyVer, byte bKeyID, byte[] aDivInput, byte[] aChallenge)
    {
      ushort pRespLen = 0;
      IntPtr ppResponse = IntPtr.Zero;
      return (Status_t) Generic.phalICode_AuthenticateTAM(this.m_pDataParams, wOption, (byte) 0, bKeyNo, bKeyVer, bKeyID, aDivInput, aDivInput == null ? (byte) 0 : (byte) aDivInput.Length, aChallenge, aChallenge == null ? (ushort) 0 : (ushort) aChallenge.Length, null, (ushort) 0, ref ppResponse, ref pRespLen);
    }
    
    /// <summary>
    /// Full overload. Each optional array may be null and is then sent with length 0. The response
    /// is copied out by pointer and length, as in the read commands, and is null when the call
    /// returns no bytes.
    /// </summary>
    public Status_t AuthenticateTAM(ushort wOption, byte bAuthType, byte bKeyNo, byte bKeyVer, byte bKeyID_CertNum, byte[] aDivInput, byte[] aChallenge, byte[] aAddInfo, out byte[] aResponse)
    {
      ushort pRespLen = 0;
      IntPtr ppResponse = IntPtr.Zero;
      // The diversification length is cast to byte, while the challenge and additional-info
      // lengths are cast to ushort, matching the import. A 256-byte diversification input would be
      // sent as length 0.
      Status_t status = (Status_t) Generic.phalICode_AuthenticateTAM(this.m_pDataParams, wOption, bAuthType, bKeyNo, bKeyVer, bKeyID_CertNum, aDivInput, aDivInput == null ? (byte) 0 : (byte) aDivInput.Length, aChallenge, aChallenge == null ? (ushort) 0 : (ushort) aChallenge.Length, aAddInfo, aAddInfo == null ? (ushort) 0 : (ushort) aAddInfo.Length, ref ppResponse, ref pRespLen);
      aResponse = null;
      if (ppResponse != IntPtr.Zero && pRespLen > 0)
      {
        aResponse = new byte[pRespLen];
        Marshal.Copy(ppResponse, aResponse, 0, pRespLen);
      }
      return status;
    }
    
    /// <summary>
    /// Unlike AuthenticateTAM, the diversification length comes from the caller rather than from
    /// aDivInput.Length, so the two have to agree.
    /// </summary>
    [Obsolete("AuthenticateTAM1 is obsolete and will be removed. Use AuthenticateTAM method as an alternative.")]
    public Status_t AuthenticateTAM1(byte bOption, byte bKeyNo, byte bKeyVer, byte bKeyNoCard, byte[] aDivInput, byte bDivLen)
    {
      return (Status_t) Generic.phalICode_AuthenticateTAM1(this.m_pDataParams, bOption, bKeyNo, bKeyVer, bKeyNoCard, aDivInput, bDivLen);
    }
    
    /// <summary>
    /// The custom data comes back in a managed buffer that the wrapper allocates itself. The data
    /// is handed out only if the status check below passes.
    /// </summary>
    [Obsolete("AuthenticateTAM2 is obsolete and will be removed. Use AuthenticateTAM method as an alternative.")]
    public Status_t AuthenticateTAM2(byte bOption, byte bKeyNo, byte bKeyVer, byte bKeyNoCard, byte[] aDivInput, byte bDivLen, byte bBlockSize, byte bBlockCount, byte bProfile, byte bProtMode, ushort wOffset, out byte[] aCustomData)
    {
      ushort wCustomDataLen = 0;
      // A fixed 256-byte buffer for the custom data. The library writes the used length into wCustomDataLen.
      byte[] aCustomDataBuffer = new byte[256];
      aCustomData = null;
      Status_t status = (Status_t) Generic.phalICode_AuthenticateTAM2(this.m_pDataParams, bOption, bKeyNo, bKeyVer, bKeyNoCard, aDivInput, bDivLen, bBlockSize, bBlockCount, bProfile, bProtMode, wOffset, aCustomDataBuffer, ref wCustomDataLen);
      // Copies only when the status equals a default-constructed Status_t, and then copies just
      // wCustomDataLen bytes out of the 256-byte buffer.
      if (status.Equals(new Status_t()))
      {
        aCustomData = new byte[wCustomDataLen];
        Array.Copy(aCustomDataBuffer, 0, aCustomData, 0, wCustomDataLen);
      }
      return status;
    }
    
    /// <summary>
    /// bDivInputLen is passed as given, not derived from aDivInput, as in AuthenticateTAM1.
    /// </summary>
    public Status_t AuthenticateMAM(byte bOption, byte bKeyNo, byte bKeyVer, byte bKeyNoCard, byte bPurposeMAM2, byte[] aDivInput, byte bDivInputLen)
    {
      return (Status_t) Generic.phalICode_AuthenticateMAM(this.m_pDataParams, bOption, bKeyNo, bKeyVer, bKeyNoCard, bPurposeMAM2, aDivInput, bDivInputLen);
    }
    
    public Status_t WriteCertificate(byte bOption, byte bCertNo, ushort wWordPtr, byte[] aCertificate)
    {
      // The certificate length is cast to byte, so it is taken modulo 256: 64 bytes are sent as
      // 64, and 260 bytes as 4. A null certificate is sent with length 0.
      return (Status_t) Generic.phalICode_WriteCertificate(this.m_pDataParams, bOption, bCertNo, wWordPtr, aCertificate, aCertificate == null ? (byte) 0 : (byte) aCertificate.Length);
    }
    
    /// <summary>
    /// wWordCount is forwarded unchanged. aCertificate is sized by the pCertLen the call reports,
    /// not by anything computed from wWordCount here.
    /// </summary>
    public Status_t ReadCertificate(byte bCertNo, ushort wWordPtr, ushort wWordCount, out byte[] aCertificate)
    {
      ushort pCertLen = 0;
      IntPtr ppCertificate = IntPtr.Zero;
      Status_t status = (Status_t) Generic.phalICode_ReadCertificate(this.m_pDataParams, bCertNo, wWordPtr, wWordCount, ref ppCertificate, ref pCertLen);
      aCertificate = null;
      // Only pCertLen gates the copy here. Unlike most read wrappers in this class, the pointer is
      // not compared with IntPtr.Zero first.
      if (pCertLen > 0)
      {
        aCertificate = new byte[pCertLen];
        Marshal.Copy(ppCertificate, aCertificate, 0, pCertLen);
      }
      return status;
    }
    
    /// <summary>
    /// Short form: sends option 0, challenge type 0 and no challenge bytes, with the key identifier
    /// in the bKeyID_CertNum slot.
    /// </summary>
    public Status_t Challenge(byte bKeyID)
    {
      return (Status_t) Generic.phalICode_Challenge(this.m_pDataParams, (ushort) 0, (byte) 0, bKeyID, null, (ushort) 0);
    }
    
    public Status_t Challenge(ushort wOption, byte bChallengeType, byte bKeyID_CertNum, byte[] aChallenge)
    {
      // A null aChallenge is sent as a null pointer with length 0; otherwise its length is cast to
      // ushort.
      return (Status_t) Generic.phalICode_Challenge(this.m_pDataParams, wOption, bChallengeType, bKeyID_CertNum, aChallenge, aChallenge == null ? (ushort) 0 : (ushort) aChallenge.Length);
    }
    
    /// <summary>
    /// bVerify, bKeyNo and bKeyVer are forwarded unchanged. The buffer contents come back by
    /// pointer and length, and aResponse is null when no bytes are returned.
    /// </summary>
    public Status_t ReadBuffer(byte bVerify, byte bKeyNo, byte bKeyVer, out byte[] aResponse)
    {
      ushort pRespLen = 0;
      IntPtr ppResponse = IntPtr.Zero;
      Status_t status = (Status_t) Generic.phalICode_ReadBuffer(this.m_pDataParams, bVerify, bKeyNo, bKeyVer, ref ppResponse, ref pRespLen);
      aResponse = null;
      if (ppResponse != IntPtr.Zero && pRespLen > 0)
      {
        aResponse = new byte[pRespLen];
        Marshal.Copy(ppResponse, aResponse, 0, pRespLen);
      }
      return status;
    }
    
    /// <summary>
    /// bInfoParams is forwarded unchanged, and the result is copied as in GetSystemInformation.
    /// </summary>
    public Status_t ExtendedGetSystemInformation(byte bInfoParams, out byte[] aSystemInfo)
    {
      ushort pSystemInfoLen = 0;
      IntPtr ppSystemInfo = IntPtr.Zero;
      aSystemInfo = null;
      Status_t status = (Status_t) Generic.phalICode_ExtendedGetSystemInformation(this.m_pDataParams, bInfoParams, ref ppSystemInfo, ref pSystemInfoLen);
      if (ppSystemInfo != IntPtr.Zero && pSystemInfoLen > 0)
      {
        aSystemInfo = new byte[pSystemInfoLen];
        Marshal.Copy(ppSystemInfo, aSystemInfo, 0, pSystemInfoLen);
      }
      return status;
    }
    
    public Status_t ExtendedGetMultipleBlockSecurityStatus(ushort wBlockNo, ushort wNoOfBlocks, out byte[] aStatus)
    {
      ushort pStatusLen = 0;
      IntPtr pStatus = IntPtr.Zero;
      // One byte per block, as in GetMultipleBlockSecurityStatus; with a ushort count that is at
      // most 65535 bytes.
      pStatus = Marshal.AllocHGlobal(wNoOfBlocks);
      Status_t status = (Status_t) Generic.phalICode_ExtendedGetMultipleBlockSecurityStatus(this.m_pDataParams, wBlockNo, wNoOfBlocks, pStatus, ref pStatusLen);
      aStatus = null;
      if (pStatus != IntPtr.Zero && pStatusLen > 0)
      {
        aStatus = new byte[pStatusLen];
        Marshal.Copy(pStatus, aStatus, 0, pStatusLen);
      }
      Marshal.FreeHGlobal(pStatus);
      return status;
    }
    
    public Status_t ExtendedFastReadMultipleBlocks(byte bOption, ushort wBlockNo, ushort wNumBlocks, out byte[] aData)
    {
      ushort pDataLen = 0;
      IntPtr pData = IntPtr.Zero;
      // Same sizing rule as ExtendedReadMultipleBlocks: 5 bytes per block for option 0x01 and 4
      // otherwise, so 100 blocks give 500 or 400 bytes.
      pData = Marshal.AllocHGlobal(bOption.Equals((byte) 0x01) ? wNumBlocks * 4 + wNumBlocks : wNumBlocks * 4);
      Status_t status = (Status_t) Generic.phalICode_ExtendedFastReadMultipleBlocks(this.m_pDataParams, bOption, wBlockNo, wNumBlocks, pData, ref pDataLen);
      aData = null;
      if (pData != IntPtr.Zero && pDataLen > 0)
      {
        aData = new byte[pDataLen];
        Marshal.Copy(pData, aData, 0, pDataLen);
      }
      Marshal.FreeHGlobal(pData);
      return status;
    }
    
    /// <summary>
    /// Uses managed buffers instead of unmanaged memory: an 8-byte UID array and a 512-byte data
    /// array that the native call writes in place.
    /// </summary>
    public Status_t InventoryRead(byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, byte bBlockNo, byte bNoOfBlocks, out byte[] aUid, out byte[] aData)
    {
      byte pUidLen = 0;
      ushort pDataLen = 0;
      aUid = new byte[8];
      // These 512 bytes are the only capacity the data has, and the call is not told this size.
      aData = new byte[512];
      Status_t status = (Status_t) Generic.phalICode_InventoryRead(this.m_pDataParams, bFlags, bAfi, aMask, bMaskBitLen, bBlockNo, bNoOfBlocks, aUid, ref pUidLen, aData, ref pDataLen);
      // On any status other than SUCCESS, both outputs become null even if the call wrote into
      // them. On success only aData is trimmed to pDataLen: 16 reported bytes give a 16-byte
      // array, and 0 gives an empty array rather than null. aUid stays eight bytes because pUidLen
      // is never read.
      if (!status.Equals(Error_Gen.SUCCESS))
      {
        aUid = null;
        aData = null;
      }
      else
        Array.Resize<byte>(ref aData, pDataLen);
      return status;
    }
    
    /// <summary>
    /// Same buffer scheme as InventoryRead, plus a two-byte output array for aCDIDOut. The aCID
    /// input is passed without a length.
    /// </summary>
    public Status_t InventoryReadExtended(byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, byte bExtendedOptions, byte[] aCID, byte bBlockNo, byte bNoOfBlocks, out byte[] aCDIDOut, out byte[] aUid, out byte[] aData)
    {
      byte pUidLen = 0;
      ushort pDataLen = 0;
      aCDIDOut = new byte[2];
      aUid = new byte[8];
      aData = new byte[512];
      Status_t status = (Status_t) Generic.phalICode_InventoryReadExtended(this.m_pDataParams, bFlags, bAfi, aMask, bMaskBitLen, bExtendedOptions, aCID, bBlockNo, bNoOfBlocks, aCDIDOut, aUid, ref pUidLen, aData, ref pDataLen);
      // Failure sets all three outputs to null. Success trims only aData, leaving aCDIDOut at two
      // bytes and aUid at eight.
      if (!status.Equals(Error_Gen.SUCCESS))
      {
        aCDIDOut = null;
        aUid = null;
        aData = null;
      }
      else
        Array.Resize<byte>(ref aData, pDataLen);
      return status;
    }
    
    /// <summary>
    /// Handled exactly like InventoryRead, including the 8- and 512-byte buffers and the trim on
    /// success, but calls the fast variant.
    /// </summary>
    public Status_t FastInventoryRead(byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, byte bBlockNo, byte bNoOfBlocks, out byte[] aUid, out byte[] aData)
    {
      byte pUidLen = 0;
      ushort pDataLen = 0;
      aUid = new byte[8];
      aData = new byte[512];
      Status_t status = (Status_t) Generic.phalICode_FastInventoryRead(this.m_pDataParams, bFlags, bAfi, aMask, bMaskBitLen, bBlockNo, bNoOfBlocks, aUid, ref pUidLen, aData, ref pDataLen);
      if (!status.Equals(Error_Gen.SUCCESS))
      {
        aUid = null;
        aData = null;
      }
      else
        Array.Resize<byte>(ref aData, pDataLen);
      return status;
    }
    
    public Status_t SetEAS(byte bOption)
    {
      return (Status_t) Generic.phalICode_SetEAS(this.m_pDataParams, bOption);
    }
    
    public Status_t ResetEAS(byte bOption)
    {
      return (Status_t) Generic.phalICode_ResetEAS(this.m_pDataParams, bOption);
    }
    
    public Status_t LockEAS(byte bOption)
    {
      return (Status_t) Generic.phalICode_LockEAS(this.m_pDataParams, bOption);
    }
    
    /// <summary>
    /// bEasIdMaskLen comes from the caller, not from aEasIdValue. The EAS response is copied by
    /// pointer and length, and aEas is null when the call returns none.
    /// </summary>
    public Status_t EASAlarm(byte bOption, byte[] aEasIdValue, byte bEasIdMaskLen, out byte[] aEas)
    {
      ushort pEasLen = 0;
      IntPtr ppEas = IntPtr.Zero;
      aEas = null;
      Status_t status = (Status_t) Generic.phalICode_EASAlarm(this.m_pDataParams, bOption, aEasIdValue, bEasIdMaskLen, ref ppEas, ref pEasLen);
      if (ppEas != IntPtr.Zero && pEasLen > 0)
      {
        aEas = new byte[pEasLen];
        Marshal.Copy(ppEas, aEas, 0, pEasLen);
      }
      return status;
    }
    
    public Status_t PasswordProtectEAS()
    {
      return (Status_t) Generic.phalICode_PasswordProtectEAS(this.m_pDataParams);
    }
    
    public Status_t PasswordProtectAFI()
    {
      return (Status_t) Generic.phalICode_PasswordProtectAFI(this.m_pDataParams);
    }
    
    /// <summary>
    /// Overload that sends option 0. The EAS ID array goes with no length in both overloads.
    /// </summary>
    public Status_t WriteEASID(byte[] aEasIdValue)
    {
      return (Status_t) Generic.phalICode_WriteEASID(this.m_pDataParams, (byte) 0, aEasIdValue);
    }
    
    public Status_t WriteEASID(byte bOption, byte[] aEasIdValue)
    {
      return (Status_t) Generic.phalICode_WriteEASID(this.m_pDataParams, bOption, aEasIdValue);
    }
    
    /// <summary>
    /// Copies the EPC bytes by pointer and length, so their count is whatever the call reports;
    /// aEpc is null when none come back.
    /// </summary>
    public Status_t ReadEPC(out byte[] aEpc)
    {
      ushort pEpcLen = 0;
      IntPtr ppEpc = IntPtr.Zero;
      aEpc = null;
      Status_t status = (Status_t) Generic.phalICode_ReadEPC(this.m_pDataParams, ref ppEpc, ref pEpcLen);
      if (ppEpc != IntPtr.Zero && pEpcLen > 0)
      {
        aEpc = new byte[pEpcLen];
        Marshal.Copy(ppEpc, aEpc, 0, pEpcLen);
      }
      return status;
    }
    
    /// <summary>
    /// Unlike GetSystemInformation, the copy here depends on the status, not on the pointer and
    /// length.
    /// </summary>
    public Status_t GetOBSARIASystemInformation(out byte[] aSystemInfo)
    {
      ushort pSystemInfoLen = 0;
      IntPtr ppSystemInfo = IntPtr.Zero;
      aSystemInfo = null;
      Status_t status = (Status_t) Generic.phalICode_GetOBSARIASystemInformation(this.m_pDataParams, ref ppSystemInfo, ref pSystemInfoLen);
      // A success status with pSystemInfoLen of 0 gives an empty array, not null. Any other status
      // leaves aSystemInfo null, whatever the call returned.
      if (status.Equals(new Status_t()))
      {
        aSystemInfo = new byte[pSystemInfoLen];
        Marshal.Copy(ppSystemInfo, aSystemInfo, 0, pSystemInfoLen);
      }
      return status;
    }
    
    /// <summary>
    /// Both outputs come back as native pointers with lengths, so no buffers are allocated here and
    /// no fixed sizes apply.
    /// </summary>
    public Status_t InventoryPageRead(byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, byte bPageNo, byte bNoOfPages, out byte[] aUid, out byte[] aData)
    {
      byte pUidLen = 0;
      ushort pDataLen = 0;
      IntPtr ppUid = IntPtr.Zero;
      IntPtr ppData = IntPtr.Zero;
      aUid = null;
      aData = null;
      Status_t status = (Status_t) Generic.phalICode_InventoryPageRead(this.m_pDataParams, bFlags, bAfi, aMask, bMaskBitLen, bPageNo, bNoOfPages, ref ppUid, ref pUidLen, ref ppData, ref pDataLen);
      // The UID and data are copied independently and without looking at the status. Either one
      // can be set while the other stays null, and both can be set after a failing status.
      if (ppUid != IntPtr.Zero && pUidLen > 0)
      {
        aUid = new byte[pUidLen];
        Marshal.Copy(ppUid, aUid, 0, pUidLen);
      }
      if (ppData != IntPtr.Zero && pDataLen > 0)
      {
        aData = new byte[pDataLen];
        Marshal.Copy(ppData, aData, 0, pDataLen);
      }
      return status;
    }
    
    /// <summary>
    /// Same handling as InventoryPageRead for the fast variant: independent copies of UID and data,
    /// with no status check.
    /// </summary>
    public Status_t FastInventoryPageRead(byte bFlags, byte bAfi, byte[] aMask, byte bMaskBitLen, byte bPageNo, byte bNoOfPages, out byte[] aUid, out byte[] aData)
    {
      byte pUidLen = 0;
      ushort pDataLen = 0;
      IntPtr ppUid = IntPtr.Zero;
      IntPtr ppData = IntPtr.Zero;
      aUid = null;
      aData = null;
      Status_t status = (Status_t) Generic.phalICode_FastInventoryPageRead(this.m_pDataParams, bFlags, bAfi, aMask, bMaskBitLen, bPageNo, bNoOfPages, ref ppUid, ref pUidLen, ref ppData, ref pDataLen);
      if (ppUid != IntPtr.Zero && pUidLen > 0)
      {
        aUid = new byte[pUidLen];
        Marshal.Copy(ppUid, aUid, 0, pUidLen);
      }
      if (ppData != IntPtr.Zero && pDataLen > 0)
      {
        aData = new byte[pDataLen];
        Marshal.Copy(ppData, aData, 0, pDataLen);
      }
      return status;
    }
    
    /// <summary>
    /// Copies the random bytes by pointer and length; aRnd is null when the call reports none.
    /// </summary>
    public Status_t GetRandomNumber(out byte[] aRnd)
    {
      ushort pRndLen = 0;
      IntPtr ppRnd = IntPtr.Zero;
      aRnd = null;
      Status_t status = (Status_t) Generic.phalICode_GetRandomNumber(this.m_pDataParams, ref ppRnd, ref pRndLen);
      if (ppRnd != IntPtr.Zero && pRndLen > 0)
      {
        aRnd = new byte[pRndLen];
        Marshal.Copy(ppRnd, aRnd, 0, pRndLen);
      }
      return status;
    }
    
    /// <summary>
    /// Overloads without bOption send option 0. The same pairing is used for WritePassword,
    /// LockPassword, ProtectPage, LockPageProtectionCondition, Destroy, EnablePrivacy,
    /// PasswordProtection_64Bit, WriteEASID and ReadConfig.
    /// </summary>
    public Status_t SetPassword(byte bPwdIdentifier, byte[] aXorPwd)
    {
      return (Status_t) Generic.phalICode_SetPassword(this.m_pDataParams, (byte) 0, bPwdIdentifier, aXorPwd);
    }
    
    public Status_t SetPassword(byte bOption, byte bPwdIdentifier, byte[] aXorPwd)
    {
      return (Status_t) Generic.phalICode_SetPassword(this.m_pDataParams, bOption, bPwdIdentifier, aXorPwd);
    }
    
    public Status_t WritePassword(byte bPwdIdentifier, byte[] aPwd)
    {
      return (Status_t) Generic.phalICode_WritePassword(this.m_pDataParams, (byte) 0, bPwdIdentifier, aPwd);
    }
    
    public Status_t WritePassword(byte bOption, byte bPwdIdentifier, byte[] aPwd)
    {
      return (Status_t) Generic.phalICode_WritePassword(this.m_pDataParams, bOption, bPwdIdentifier, aPwd);
    }
    
    public Status_t LockPassword(byte bPwdIdentifier)
    {
      return (Status_t) Generic.phalICode_LockPassword(this.m_pDataParams, (byte) 0, bPwdIdentifier);
    }
    
    public Status_t LockPassword(byte bOption, byte bPwdIdentifier)
    {
      return (Status_t) Generic.phalICode_LockPassword(this.m_pDataParams, bOption, bPwdIdentifier);
    }
    
    public Status_t ProtectPage(byte bPPAdd_PageNo, byte bProtectionStatus)
    {
      return (Status_t) Generic.phalICode_ProtectPage(this.m_pDataParams, (byte) 0, bPPAdd_PageNo, bProtectionStatus);
    }
    
    public Status_t ProtectPage(byte bOption, byte bPPAdd_PageNo, byte bProtectionStatus)
    {
      return (Status_t) Generic.phalICode_ProtectPage(this.m_pDataParams, bOption, bPPAdd_PageNo, bProtectionStatus);
    }
    
    public Status_t LockPageProtectionCondition(byte bPageNo)
    {
      return (Status_t) Generic.phalICode_LockPageProtectionCondition(this.m_pDataParams, (byte) 0, bPageNo);
    }
    
    public Status_t LockPageProtectionCondition(byte bOption, byte bPageNo)
    {
      return (Status_t) Generic.phalICode_LockPageProtectionCondition(this.m_pDataParams, bOption, bPageNo);
    }
    
    /// <summary>
    /// One byte per block again. pNumReceivedStates is the count the call reports and sizes the
    /// copy, so 4 requested blocks with 4 received give a 4-byte array.
    /// </summary>
    public Status_t GetMultipleBlockProtectionStatus(byte bBlockNo, byte bNoOfBlocks, out byte[] aProtectionStates)
    {
      ushort pNumReceivedStates = 0;
      IntPtr pProtectionStates = IntPtr.Zero;
      pProtectionStates = Marshal.AllocHGlobal(bNoOfBlocks);
      Status_t status = (Status_t) Generic.phalICode_GetMultipleBlockProtectionStatus(this.m_pDataParams, bBlockNo, bNoOfBlocks, pProtectionStates, ref pNumReceivedStates);
      aProtectionStates = null;
      if (pProtectionStates != IntPtr.Zero && pNumReceivedStates > 0)
      {
        aProtectionStates = new byte[pNumReceivedStates];
        Marshal.Copy(pProtectionStates, aProtectionStates, 0, pNumReceivedStates);
      }
      Marshal.FreeHGlobal(pProtectionStates);
      return status;
    }
    
    public Status_t Destroy(byte[] aXorPwd)
    {
      return (Status_t) Generic.phalICode_Destroy(this.m_pDataParams, (byte) 0, aXorPwd);
    }
    
    public Status_t Destroy(byte bOption, byte[] aXorPwd)
    {
      return (Status_t) Generic.phalICode_Destroy(this.m_pDataParams, bOption, aXorPwd);
    }
    
    public Status_t EnablePrivacy(byte[] aXorPwd)
    {
      return (Status_t) Generic.phalICode_EnablePrivacy(this.m_pDataParams, (byte) 0, aXorPwd);
    }
    
    public Status_t EnablePrivacy(byte bOption, byte[] aXorPwd)
    {
      return (Status_t) Generic.phalICode_EnablePrivacy(this.m_pDataParams, bOption, aXorPwd);
    }
    
    /// <summary>
    /// The wrapper's name differs from the entry point it calls, phalICode_64BitPasswordProtection.
    /// The parameterless form sends option 0.
    /// </summary>
    public Status_t PasswordProtection_64Bit()
    {
      return (Status_t) Generic.phalICode_64BitPasswordProtection(this.m_pDataParams, (byte) 0);
    }
    
    public Status_t PasswordProtection_64Bit(byte bOption)
    {
      return (Status_t) Generic.phalICode_64BitPasswordProtection(this.m_pDataParams, bOption);
    }
    
    public Status_t StayQuietPersistent()
    {
      return (Status_t) Generic.phalICode_StayQuietPersistent(this.m_pDataParams);
    }
    
    /// <summary>
    /// Copies the signature by pointer and length; its size is whatever the call reports, and aSign
    /// is null if it reports nothing.
    /// </summary>
    public Status_t ReadSignature(out byte[] aSign)
    {
      ushort pSignLen = 0;
      IntPtr ppSign = IntPtr.Zero;
      aSign = null;
      Status_t status = (Status_t) Generic.phalICode_ReadSignature(this.m_pDataParams, ref ppSign, ref pSignLen);
      if (ppSign != IntPtr.Zero && pSignLen > 0)
      {
        aSign = new byte[pSignLen];
        Marshal.Copy(ppSign, aSign, 0, pSignLen);
      }
      return status;
    }
    
    /// <summary>
    /// Short overload that sends option 0; otherwise the same as the overload below.
    /// </summary>
    public Status_t ReadConfig(byte bBlockAddr, byte bNoOfBlocks, out byte[] aData)
    {
      ushort pDataLen = 0;
      IntPtr ppData = IntPtr.Zero;
      Status_t status = (Status_t) Generic.phalICode_ReadConfig(this.m_pDataParams, (byte) 0, bBlockAddr, bNoOfBlocks, ref ppData, ref pDataLen);
      aData = null;
      if (ppData != IntPtr.Zero && pDataLen > 0)
      {
        aData = new byte[pDataLen];
        Marshal.Copy(ppData, aData, 0, pDataLen);
      }
      return status;
    }
    
    public Status_t ReadConfig(byte bOption, byte bBlockAddr, byte bNoOfBlocks, out byte[] aData)
    {
      ushort pDataLen = 0;
      IntPtr ppData = IntPtr.Zero;
      Status_t status = (Status_t) Generic.phalICode_ReadConfig(this.m_pDataParams, bOption, bBlockAddr, bNoOfBlocks, ref ppData, ref pDataLen);
      aData = null;
      if (ppData != IntPtr.Zero && pDataLen > 0)
      {
        aData = new byte[pDataLen];
        Marshal.Copy(ppData, aData, 0, pDataLen);
      }
      return status;
    }
    
    /// <summary>
    /// aData reaches the native call as a bare pointer, with no length argument.
    /// </summary>
    public Status_t WriteConfig(byte bOption, byte bBlockAddr, byte[] aData)
    {
      byte[] aConfig = new byte[4];
      Array.Copy(aData, 0, aConfig, 0, 4);
      return (Status_t) Generic.phalICode_WriteConfig(this.m_pDataParams, bOption, bBlockAddr, aData);
    }
    
    public Status_t PickRandomID()
    {
      return (Status_t) Generic.phalICode_PickRandomID(this.m_pDataParams);
    }
    
    /// <summary>
    /// bOption is forwarded unchanged. The response is copied by pointer and length and is null
    /// when empty.
    /// </summary>
    public Status_t ReadTT(byte bOption, out byte[] aResponse)
    {
      ushort pRspLen = 0;
      IntPtr ppResponse = IntPtr.Zero;
      Status_t status = (Status_t) Generic.phalICode_ReadTT(this.m_pDataParams, bOption, ref ppResponse, ref pRspLen);
      aResponse = null;
      if (ppResponse != IntPtr.Zero && pRspLen > 0)
      {
        aResponse = new byte[pRspLen];
        Marshal.Copy(ppResponse, aResponse, 0, pRspLen);
      }
      return status;
    }
    
    /// <summary>
    /// Both outputs start at 255 (byte.MaxValue) rather than 0, so any value the native call leaves
    /// untouched reads back as 255.
    /// </summary>
    public Status_t ParameterRequest(out byte bBitRate, out byte bTiming)
    {
      bBitRate = byte.MaxValue;
      bTiming = byte.MaxValue;
      return (Status_t) Generic.phalICode_ParameterRequest(this.m_pDataParams, ref bBitRate, ref bTiming);
    }
    
    public Status_t ParameterSelect(byte bBitRate, byte bTiming)
    {
      return (Status_t) Generic.phalICode_ParameterSelect(this.m_pDataParams, bBitRate, bTiming);
    }
    
    /// <summary>
    /// Same sizing as ReadMultipleBlocks: for bNumBlocks = 4, that is 20 bytes with option 0x01 and
    /// 16 otherwise. Only pDataLen gates the copy.
    /// </summary>
    public Status_t ReadSRAM(byte bOption, byte bBlockNo, byte bNumBlocks, out byte[] aData)
    {
      ushort pDataLen = 0;
      IntPtr pData = IntPtr.Zero;
      pData = Marshal.AllocHGlobal(bOption.Equals((byte) 0x01) ? bNumBlocks * 4 + bNumBlocks : bNumBlocks * 4);
      Status_t status = (Status_t) Generic.phalICode_ReadSRAM(this.m_pDataParams, bOption, bBlockNo, bNumBlocks, pData, ref pDataLen);
      aData = null;
      if (pDataLen > 0)
      {
        aData = new byte[pDataLen];
        Marshal.Copy(pData, aData, 0, pDataLen);
      }
      Marshal.FreeHGlobal(pData);
      return status;
    }
    
    /// <summary>
    /// Unlike the single-block writes, the data length is cast to ushort, so arrays up to 65535
    /// bytes are reported exactly. bNumBlocks is passed separately and is not compared with the
    /// array length.
    /// </summary>
    public Status_t WriteSRAM(byte bOption, byte bBlockNo, byte bNumBlocks, byte[] aData)
    {
      return (Status_t) Generic.phalICode_WriteSRAM(this.m_pDataParams, bOption, bBlockNo, bNumBlocks, aData, aData == null ? (ushort) 0 : (ushort) aData.Length);
    }
    
    /// <summary>
    /// The native call gets a buffer of exactly wDataLen bytes and returns no length. Whenever
    /// wDataLen is above 0, all wDataLen bytes are copied, whatever the status. AllocHGlobal does
    /// not zero memory, so bytes the call did not write hold arbitrary values; check the status
    /// before using aData. With wDataLen = 0, aData stays null.
    /// </summary>
    public Status_t I2CMRead(byte bI2CParam, ushort wDataLen, out byte[] aData)
    {
      IntPtr pData = IntPtr.Zero;
      pData = Marshal.AllocHGlobal(wDataLen);
      Status_t status = (Status_t) Generic.phalICode_I2CMRead(this.m_pDataParams, bI2CParam, wDataLen, pData);
      aData = null;
      if (wDataLen > 0)
      {
        aData = new byte[wDataLen];
        Marshal.Copy(pData, aData, 0, wDataLen);
      }
      Marshal.FreeHGlobal(pData);
      return status;
    }
    
    /// <summary>
    /// The data length is cast to ushort, and a null array is sent with length 0.
    /// </summary>
    public Status_t I2CMWrite(byte bI2CParam, byte[] aData)
    {
      return (Status_t) Generic.phalICode_I2CMWrite(this.m_pDataParams, bI2CParam, aData, aData == null ? (ushort) 0 : (ushort) aData.Length);
    }
    
    /// <summary>
    /// wValue starts at 0 because an out parameter must be assigned before it is passed by ref. On
    /// failure it keeps whatever the call left there; GetConfig and GetTagType work the same way.
    /// </summary>
    public Status_t ReadCnt(byte bCounter, out ushort wValue)
    {
      wValue = (ushort) 0;
      return (Status_t) Generic.phalICode_ReadCnt(this.m_pDataParams, bCounter, ref wValue);
    }
    
    public Status_t WriteCnt(byte bOption, byte bCounter, ushort wValue)
    {
      return (Status_t) Generic.phalICode_WriteCnt(this.m_pDataParams, bOption, bCounter, wValue);
    }
    
    public Status_t IncrCnt(byte bOption, byte bCounter, ushort wValue)
    {
      return (Status_t) Generic.phalICode_IncrCnt(this.m_pDataParams, bOption, bCounter, wValue);
    }
    
    public Status_t LockCertificate(byte bOption, byte bCertNo)
    {
      return (Status_t) Generic.phalICode_LockCertificate(this.m_pDataParams, bOption, bCertNo);
    }
    
    /// <summary>
    /// Handled like ReadCertificate: only the reported length gates the copy, and the array size
    /// comes from the call.
    /// </summary>
    public Status_t FastReadCertificate(byte bCertNo, ushort wWordPtr, ushort wWordCount, out byte[] aCertificate)
    {
      ushort pCertLen = 0;
      IntPtr ppCertificate = IntPtr.Zero;
      Status_t status = (Status_t) Generic.phalICode_FastReadCertificate(this.m_pDataParams, bCertNo, wWordPtr, wWordCount, ref ppCertificate, ref pCertLen);
      aCertificate = null;
      if (pCertLen > 0)
      {
        aCertificate = new byte[pCertLen];
        Marshal.Copy(ppCertificate, aCertificate, 0, pCertLen);
      }
      return status;
    }
    
    /// <summary>
    /// The challenge length is cast to ushort. The response is copied by pointer and length and is
    /// null when the call returns none.
    /// </summary>
    public Status_t FastAuthenticateTAM(ushort wOption, byte bAuthType, byte bKeyID_CertNum, byte[] aChallenge, out byte[] aResponse)
    {
      ushort pRespLen = 0;
      IntPtr ppResponse = IntPtr.Zero;
      Status_t status = (Status_t) Generic.phalICode_FastAuthenticateTAM(this.m_pDataParams, wOption, bAuthType, bKeyID_CertNum, aChallenge, aChallenge == null ? (ushort) 0 : (ushort) aChallenge.Length, ref ppResponse, ref pRespLen);
      aResponse = null;
      if (ppResponse != IntPtr.Zero && pRespLen > 0)
      {
        aResponse = new byte[pRespLen];
        Marshal.Copy(ppResponse, aResponse, 0, pRespLen);
      }
      return status;
    }
    
    /// <summary>
    /// Same pointer-and-length copy as ReadBuffer, with no key or verify arguments.
    /// </summary>
    public Status_t FastReadBuffer(out byte[] aResponse)
    {
      ushort pRespLen = 0;
      IntPtr ppResponse = IntPtr.Zero;
      Status_t status = (Status_t) Generic.phalICode_FastReadBuffer(this.m_pDataParams, ref ppResponse, ref pRespLen);
      aResponse = null;
      if (ppResponse != IntPtr.Zero && pRespLen > 0)
      {
        aResponse = new byte[pRespLen];
        Marshal.Copy(ppResponse, aResponse, 0, pRespLen);
      }
      return status;
    }
    
    /// <summary>
    /// Seeds ppUid with an 8-byte block allocated here before the call, since the pointer goes by
    /// reference and the call may use or replace it.
    /// </summary>
    public Status_t GetSerialNo(out byte[] aUid)
    {
      IntPtr ppUid = IntPtr.Zero;
      ushort pUidLen = 0;
      // pUidBuf keeps the address that was allocated. The copy reads from ppUid as the call left
      // it, while the free below releases pUidBuf, so exactly the block allocated here is
      // released, whatever ppUid holds afterwards.
      IntPtr pUidBuf = Marshal.AllocHGlobal(8);
      ppUid = pUidBuf;
      Status_t status = (Status_t) Generic.phalICode_GetSerialNo(this.m_pDataParams, ref ppUid, ref pUidLen);
      aUid = null;
      if (ppUid != IntPtr.Zero && pUidLen > 0)
      {
        aUid = new byte[pUidLen];
        Marshal.Copy(ppUid, aUid, 0, pUidLen);
      }
      Marshal.FreeHGlobal(pUidBuf);
      return status;
    }
    
    /// <summary>
    /// The UID length is cast to byte, so an 8-byte UID is sent as 8; a null aUid is sent with
    /// length 0.
    /// </summary>
    public Status_t SetSerialNo(byte[] aUid)
    {
      return (Status_t) Generic.phalICode_SetSerialNo(this.m_pDataParams, aUid, aUid == null ? (byte) 0 : (byte) aUid.Length);
    }
    
    /// <summary>
    /// wConfig selects the setting; the value comes back by ref, starting from 0.
    /// </summary>
    public Status_t GetConfig(ushort wConfig, out ushort wValue)
    {
      wValue = (ushort) 0;
      return (Status_t) Generic.phalICode_GetConfig(this.m_pDataParams, wConfig, ref wValue);
    }
    
    public Status_t SetConfig(ushort wConfig, ushort wValue)
    {
      return (Status_t) Generic.phalICode_SetConfig(this.m_pDataParams, wConfig, wValue);
    }
    
    public Status_t GetTagType(out ushort wTagType)
    {
      wTagType = (ushort) 0;
      return (Status_t) Generic.phalICode_GetTagType(this.m_pDataParams, ref wTagType);
    }
    
    /// <summary>
    /// Computed on every read from the pinned handle, so each native call gets the current address
    /// of the pinned object. GCHandle.AddrOfPinnedObject throws InvalidOperationException when the
    /// handle was not allocated as Pinned, so no command works until m_pDataParamsInt is set up
    /// that way.
    /// </summary>
    public System.IntPtr m_pDataParams
    {
      get
      {
        return this.m_pDataParamsInt.AddrOfPinnedObject();
      }
    }
    
    public virtual byte[] RndChallenge { get; set; }
    
    public virtual byte Buffering { get; set; }
    
    /// <summary>
    /// Handle to the object whose pinned address becomes pDataParams on every native call; it is
    /// protected, so derived types can reach it. The object has to stay pinned for as long as
    /// commands are issued, because each call passes its raw address.
    /// </summary>
    protected System.Runtime.InteropServices.GCHandle m_pDataParamsInt;
  }
}
