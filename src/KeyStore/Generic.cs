using System;
using System.Runtime.InteropServices;
using BraviNor;
using KeyType = BraviNor.CryptoSym.KeyType;
using CurveID = BraviNor.CryptoASym.CurveID;
using KeyPair = BraviNor.CryptoASym.Key;

namespace BraviNor.KeyStore
{
	#region public class Generic

	/// <summary>
	/// KeyStore component is used to get and set the keys, key usage counters and configuration
	/// of the key store.
	/// </summary>
	public abstract class Generic
	{
		/// <summary>
		/// The key buffers passed in are not checked against these limits; the native side handles
		/// sizes.
		/// </summary>
		public const byte MAX_NUM_KEY_INFO_LENGTH = 3;
		public const int MAX_KEY_SIZE = 48;

		/// <summary>
		/// The number of key versions per key entry.
		/// </summary>
		public abstract int m_wNumKeyVersionPairs { get; }

		/// <summary>
		/// The base address of the object.
		/// </summary>
		public IntPtr m_pDataParams
		{
			// Throws if the subclass has not allocated the pinned handle yet.
			get { return m_pDataParamsInt.AddrOfPinnedObject(); }
		}

		/// <summary>
		/// Just needed to pin the data struct...
		/// </summary>
		protected GCHandle m_pDataParamsInt;

		#region Wrapper Interface

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_FormatKeyEntry(IntPtr pDataParams, UInt16 wKeyNo, KeyType wNewKeyType);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_SetKUC(IntPtr pDataParams, UInt16 wKeyNo, UInt16 wRefNoKUC);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_GetKUC(IntPtr pDataParams, UInt16 wRefNoKUC, ref UInt32 dwLimit, ref UInt32 pdwCurVal);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_ChangeKUC(IntPtr pDataParams, UInt16 wRefNoKUC, UInt32 dwLimit);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_SetConfig(IntPtr pDataParams, UInt16 wConfig, UInt16 wValue);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_SetConfigStr(IntPtr pDataParams, UInt16 wConfig, byte[] pBuffer, UInt16 wBufferLength);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_GetConfig(IntPtr pDataParams, UInt16 wConfig, ref UInt16 pValue);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_GetConfigStr(IntPtr pDataParams, UInt16 wConfig, ref IntPtr ppBuffer, ref UInt16 pBufferLength);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_SetKey(IntPtr pDataParams, UInt16 wKeyNo, UInt16 wKeyVersion, KeyType wKeyType, byte[] pNewKey, UInt16 wNewKeyVersion);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_SetKeyAtPos(IntPtr pDataParams, UInt16 wKeyNo, UInt16 wPos, KeyType wKeyType, byte[] pNewKey, UInt16 wNewKeyVersion);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_SetFullKeyEntry(IntPtr pDataParams, UInt16 wNoOfKeys, UInt16 wKeyNo, UInt16 wNewRefNoKUC, KeyType wNewKeyType, byte[] pNewKeys, UInt16[] pNewKeyVersionList);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_GetKey(IntPtr pDataParams, UInt16 wKeyNo, UInt16 wKeyVersion, byte bKeyBufSize, byte[] pKey, ref KeyType pKeyType);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_GetKeyEntry(IntPtr pDataParams, UInt16 wKeyNo, UInt16 wKeyVersionBufSize, UInt16[] wKeyVersion, ref UInt16 wKeyVersionLength, ref KeyType pKeyType);

		/// <summary>
		/// The key store component to set the key for PKI.
		/// </summary>
		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_SetKeyASym(IntPtr pDataParams, UInt16 wKeyNo, UInt16 wPos, KeyType wKeyType, UInt16 wKeyInfo, byte[] pKey, UInt16 wKeyLen);

		/// <summary>
		/// The key store component to get the key for PKI.
		/// </summary>
		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_GetKeyASym(IntPtr pDataParams, 
															UInt16 wKeyNo, 
															UInt16 wPos, 
															KeyPair wKeyPair,  
															ref KeyType pKeyType,
															ref CurveID pCurveID, 
															byte[] pKey, 
															ref UInt16 pKeyLen);

		/// <summary>
		/// The key store component to get the curveid of a particular ASymmetric key.
		/// </summary>
		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phKeyStore_GetCurveID(IntPtr pDataParams, 
															UInt16 wKeyNo, 
															UInt16 wPos, 
															ref CurveID pCurveID);

		#endregion

		#region Wrappers

		/// <summary>
		/// Formats a key entry to a new key type.
		/// </summary>
		/// <param name="wKeyNo">Key number.</param>
		/// <param name="wNewKeyType">New key type.</param>
		/// <returns>Status code.</returns>
		public Status_t FormatKeyEntry(
			Int32 wKeyNo,
            KeyType wNewKeyType
		)
		{
             // Int32 arguments are cast to UInt16 without a check, so values outside 0..65535
             // wrap, for example 65536 becomes key 0.
             return (Status_t)phKeyStore_FormatKeyEntry(m_pDataParams, (UInt16)wKeyNo, wNewKeyType);
		}

		/// <summary>
		/// Assigns a key usage counter to a key entry.
		/// </summary>
		/// <param name="wKeyNo">Key number.</param>
		/// <param name="wRefNoKUC">Reference number of the key usage counter.</param>
		/// <returns>Status code.</returns>
		public Status_t SetKUC(
			Int32 wKeyNo,
			Int32 wRefNoKUC
		)
		{
			return (Status_t)phKeyStore_SetKUC(m_pDataParams, (UInt16)wKeyNo, (UInt16)wRefNoKUC);
		}

		/// <summary>
		/// Gets the limit and current value of a key usage counter.
		/// </summary>
		/// <param name="wRefNoKUC">Reference number of the key usage counter.</param>
		/// <param name="pdwLimit">Limit of the counter.</param>
		/// <param name="pdwCurVal">Current value of the counter.</param>
		/// <returns>Status code.</returns>
		public Status_t GetKUC(
			Int32 wRefNoKUC,
			out Int64 pdwLimit,
			out Int64 pdwCurVal
		)
        {
             // The native counters are unsigned 32-bit; they are widened to Int64 so values above
             // Int32.MaxValue stay positive.
             UInt32 dwLimit = 0;
            UInt32 dwCurVal = 0;

			Status_t retCode = (Status_t)phKeyStore_GetKUC(m_pDataParams, (UInt16)wRefNoKUC, ref dwLimit, ref dwCurVal);

            pdwLimit = (Int64)dwLimit;
            pdwCurVal = (Int64)dwCurVal;
            
            return retCode;

        }

		/// <summary>
		/// Changes the limit of a key usage counter.
		/// </summary>
		/// <param name="wRefNoKUC">Reference number of the key usage counter.</param>
		/// <param name="dwLimit">New limit.</param>
		/// <returns>Status code.</returns>
		public Status_t ChangeKUC(
			Int32 wRefNoKUC,
			Int64 dwLimit
		)
		{
            // The Int64 limit is cut to its low 32 bits, so a negative value or one above
            // 4294967295 wraps.
            Status_t retCode = (Status_t)phKeyStore_ChangeKUC(m_pDataParams, (UInt16)wRefNoKUC, (UInt32)dwLimit);

            return retCode;

        }

		/// <summary>
		/// Sets a key store configuration.
		/// </summary>
		/// <param name="wConfig">Configuration identifier.</param>
		/// <param name="wValue">Configuration value.</param>
		/// <returns>Error code.</returns>
		public Status_t SetConfig(
			Int32 wConfig,
            Int32 wValue
		)
		{
            // Both values are cut to 16 bits; a negative wValue such as -1 arrives as 0xFFFF.
            return (Status_t)phKeyStore_SetConfig(m_pDataParams, (UInt16)wConfig, (UInt16)wValue);
		}

		/// <summary>
		/// Sets a key store configuration given as buffer.
		/// </summary>
		/// <param name="wConfig">Configuration identifier.</param>
		/// <param name="pBuffer">Configuration buffer.</param>
		/// <returns>Status code.</returns>
		public Status_t SetConfigStr(
            Int32 wConfig, 
            byte[] pBuffer
		)
		{
            // A null buffer is sent with length 0. An array longer than 65535 bytes has its length
            // cut to 16 bits.
            return (Status_t)phKeyStore_SetConfigStr(m_pDataParams, (UInt16)wConfig, pBuffer, (ushort)((pBuffer != null ? pBuffer.Length : 0)));
        }

		/// <summary>
		/// Sets a key store configuration given as buffer with explicit length.
		/// </summary>
		/// <param name="wConfig">Configuration identifier.</param>
		/// <param name="pBuffer">Configuration buffer.</param>
		/// <param name="bBuffLen">Length of the buffer.</param>
		/// <returns>Status code.</returns>
		public Status_t SetConfigStr(
            Int32 wConfig, 
            byte[] pBuffer,
            byte bBuffLen
		)
		{
            // bBuffLen is not checked against pBuffer.Length, so the caller must keep it within
            // the array.
            return (Status_t)phKeyStore_SetConfigStr(m_pDataParams, (UInt16)wConfig, pBuffer, bBuffLen);
		}

		/// <summary>
		/// Gets the key store configuration which you have set earlier.
		/// </summary>
		/// <param name="wConfig">Configuration command.</param>
		/// <param name="pValue">Configured value.</param>
		/// <returns>Error Code.</returns>
		public Status_t GetConfig(
			Int32 wConfig,
            out Int32 pValue
		)
		{
             // Only 0..65535 can come back, so pValue is never negative.
             UInt16 wValue = 0;
            
			Status_t retCode = (Status_t)phKeyStore_GetConfig(m_pDataParams, (UInt16)wConfig, ref wValue);
            
            pValue = wValue;
            
            return retCode;
		}

		/// <summary>
		/// Gets a key store configuration given as buffer.
		/// </summary>
		/// <param name="wConfig">Configuration identifier.</param>
		/// <param name="pBuffer">Configuration buffer.</param>
		/// <returns>Status code.</returns>
		public Status_t GetConfigStr(
            Int32 wConfig,
            out byte[] pBuffer
			)
		{
            IntPtr ptrToArray = IntPtr.Zero;
            ushort blength = 0;
            pBuffer = null;
			
			// The native side returns a pointer to its own buffer, not a copy, so the bytes are
			// copied out right away before later calls can change them.
			Status_t retCode = (Status_t)phKeyStore_GetConfigStr(m_pDataParams, (UInt16)wConfig, ref ptrToArray, ref blength);

            // pBuffer stays null on any failure; on success with length 0 it is an empty array.
            if (retCode.Equals(Error_Gen.SUCCESS))
            {
                pBuffer = new byte[blength];
                if (blength > 0)
                    Marshal.Copy(ptrToArray, pBuffer, 0, blength);
            }

            return retCode;
		}

		/// <summary>
		/// Sets a key of a key entry.
		/// </summary>
		/// <param name="wKeyNo">Key number.</param>
		/// <param name="wKeyVersion">Key version to replace.</param>
		/// <param name="wKeyType">Key type.</param>
		/// <param name="pNewKey">New key.</param>
		/// <param name="wNewKeyVersion">New key version.</param>
		/// <returns>Status code.</returns>
		public Status_t SetKey(
			Int32 wKeyNo,
			Int32 wKeyVersion,
            KeyType wKeyType,
			byte[] pNewKey,
			Int32 wNewKeyVersion
		)
		{
			// The key length is not sent; the native side takes it from wKeyType, so pNewKey must
			// hold at least that many bytes.
			return (Status_t)phKeyStore_SetKey(m_pDataParams, (UInt16)wKeyNo, (UInt16)wKeyVersion, wKeyType, pNewKey, (UInt16)wNewKeyVersion);
		}

		/// <summary>
		/// Sets a key at a position of a key entry.
		/// </summary>
		/// <param name="wKeyNo">Key number.</param>
		/// <param name="wPos">Position in the key entry.</param>
		/// <param name="wKeyType">Key type.</param>
		/// <param name="pNewKey">New key.</param>
		/// <param name="wNewKeyVersion">New key version.</param>
		/// <returns>Status code.</returns>
		public Status_t SetKeyAtPos(
			Int32 wKeyNo,
			Int32 wPos,
            KeyType wKeyType,
			byte[] pNewKey,
			Int32 wNewKeyVersion)
		{
			return (Status_t)phKeyStore_SetKeyAtPos(m_pDataParams, (UInt16)wKeyNo, (UInt16)wPos, wKeyType, pNewKey, (UInt16)wNewKeyVersion);
		}

		/// <summary>
		/// Sets all keys of a key entry.
		/// </summary>
		/// <param name="wNoOfKeys">Number of keys.</param>
		/// <param name="wKeyNo">Key number.</param>
		/// <param name="wNewRefNoKUC">Reference number of the key usage counter.</param>
		/// <param name="wNewKeyType">Key type.</param>
		/// <param name="pNewKeys">New keys.</param>
		/// <param name="pNewKeyVersionList">New key versions.</param>
		/// <returns>Status code.</returns>
		public Status_t SetFullKeyEntry(
			Int32 wNoOfKeys,
			Int32 wKeyNo,
			Int32 wNewRefNoKUC,
            KeyType wNewKeyType,
			byte[] pNewKeys,
			Int32[] pNewKeyVersionList
		)
		{
            // A null version list becomes an empty array; the native side is still told wNoOfKeys,
            // so the list should hold that many versions.
            UInt16[] wNewKeyVersion = new ushort[(pNewKeyVersionList != null ? pNewKeyVersionList.Length : 0)];

            for (int i = 0; i < wNewKeyVersion.Length; ++i)
                wNewKeyVersion[i] = (ushort)pNewKeyVersionList[i];
			
			return (Status_t)phKeyStore_SetFullKeyEntry(m_pDataParams, (UInt16)wNoOfKeys, (UInt16)wKeyNo, (UInt16)wNewRefNoKUC, wNewKeyType, pNewKeys, wNewKeyVersion);
		}

		/// <summary>
		/// Get the key store entry with specified identifiers.
		/// </summary>
		/// <param name="wKeyNo">Key Number</param>
		/// <param name="wKeyVersion">Key version.</param>
		/// <param name="pKey">Output key buffer.</param>
		/// <param name="pKeyType">The Key Type.</param>
		/// <returns></returns>
		public Status_t GetKey(
			Int32 wKeyNo,
			Int32 wKeyVersion,
			out byte[] pKey,
			out KeyType pKeyType
		)
        {
            pKeyType = KeyType.INAVLID;
            // 255 is the largest length the byte size argument can carry, so any key the native
            // side returns fits.
            pKey = new byte[255];

            Status_t retCode = (Status_t)phKeyStore_GetKey(m_pDataParams, (UInt16)wKeyNo, (UInt16)wKeyVersion, (byte)pKey.Length, pKey, ref pKeyType);

            if (retCode.Equals(Error_Gen.SUCCESS))
            {
                // The length comes from the key type, not from the native call. For example AES192
                // or DES3K3 keep 24 bytes, and an unknown type gives an empty array.
                switch (pKeyType)
                {
                    case KeyType.AES128:
                    case KeyType.DES2K3:
                        Array.Resize<byte>(ref pKey, 16);
                        break;

                    case KeyType.AES192:
                    case KeyType.DES3K3:
                        Array.Resize<byte>(ref pKey, 24);
                        break;

                    case KeyType.AES256:
                        Array.Resize<byte>(ref pKey, 32);
                        break;

                    case KeyType.DES:
                        Array.Resize<byte>(ref pKey, 8);
                        break;

                    case KeyType.MIFARE:
                        Array.Resize<byte>(ref pKey, 12);
                        break;

                    default:
                        Array.Resize<byte>(ref pKey, 0);
                        break;
                }
            }

            return retCode;
        }

		/// <summary>
		/// Get the key store entry with specified identifiers.
		/// </summary>
		/// <param name="wKeyNo">Key Number</param>
		/// <param name="wKeyVersion">Key version.</param>
		/// <param name="wReceiveBufferSize">Receive Buffer Size.</param>
		/// <param name="pKey">Output key buffer.</param>
		/// <param name="pKeyType">The Key Type.</param>
		/// <returns></returns>
		public Status_t GetKey(
			Int32 wKeyNo,
			Int32 wKeyVersion,
			Int32 wReceiveBufferSize,
			out byte[] pKey,
			out KeyType pKeyType
		)
        {
            pKeyType = KeyType.INAVLID;
            // The buffer is always 255 bytes, but the native side is told wReceiveBufferSize cut
            // to a byte, so 256 becomes 0 and values above 255 wrap.
            pKey = new byte[255];

            Status_t retCode = (Status_t)phKeyStore_GetKey(m_pDataParams, (UInt16)wKeyNo, (UInt16)wKeyVersion, (byte)wReceiveBufferSize, pKey, ref pKeyType);

            if (retCode.Equals(Error_Gen.SUCCESS))
            {
                switch (pKeyType)
                {
                    case KeyType.AES128:
                    case KeyType.DES2K3:
                        Array.Resize<byte>(ref pKey, 16);
                        break;

                    case KeyType.AES192:
                    case KeyType.DES3K3:
                        Array.Resize<byte>(ref pKey, 24);
                        break;

                    case KeyType.AES256:
                        Array.Resize<byte>(ref pKey, 32);
                        break;

                    case KeyType.DES:
                        Array.Resize<byte>(ref pKey, 8);
                        break;

                    case KeyType.MIFARE:
                        Array.Resize<byte>(ref pKey, 12);
                        break;

                    default:
                        Array.Resize<byte>(ref pKey, 0);
                        break;
                }
            }

            return retCode;
        }

		/// <summary>
		///  Get the key store entry versions for each key number.
		/// </summary>
		/// <param name="wKeyNo">Key Number.</param>
		/// <param name="wKeyVersion">Current Key version.</param>
		/// <param name="pKeyType">Key Type.</param>
		/// <returns>Error Code.</returns>
		public Status_t GetKeyEntry(
			Int32 wKeyNo,
			out Int32[] wKeyVersion,
			out KeyType pKeyType
		)
        {
            // The element count comes from m_wNumKeyVersionPairs; the size argument below doubles
            // it because each UInt16 takes 2 bytes.
            UInt16[] tmpKeyVersion = new UInt16[this.m_wNumKeyVersionPairs];
            UInt16 wKeyVersionLengthTemp = 0;

            // pKeyType is preset to AES128 here, unlike the GetKey overloads, so after a failure
            // it may still read AES128.
            pKeyType = KeyType.AES128;
            wKeyVersion = new Int32[this.m_wNumKeyVersionPairs];
            
            Status_t retCode = (Status_t)phKeyStore_GetKeyEntry(m_pDataParams, (UInt16)wKeyNo, (UInt16)(wKeyVersion.Length * 2), tmpKeyVersion, ref wKeyVersionLengthTemp, ref pKeyType);

            // Copied before the status check, then trimmed to the returned count on success or
            // emptied on failure.
            Array.Copy(tmpKeyVersion, wKeyVersion, tmpKeyVersion.Length);

            if (retCode.Equals(Error_Gen.SUCCESS))
            {
                Array.Resize<Int32>(ref wKeyVersion, wKeyVersionLengthTemp);
            }
            else
            {
                Array.Resize<Int32>(ref wKeyVersion, 0);
            }

            return retCode;
        }

		#region ASymmetric Keys

		/// <summary>
        /// <para>Set the asymmetric key from <b>aKey</b> and fills it in key store entry.</para>
        /// </summary>
        /// <param name="wKeyNo">Identifying the key collection of desired key.</param>
        /// <param name="wPos">Specifies the position in Key Collection.</param>
        /// <param name="eKeyType">Intended key type like ECC, RSA,DSA, etc.,</param>
        /// <param name="eKeyPair">Private or Public Key.</param>
        /// <param name="eCurveID">Specifies the standard Elliptic Curve specification of <b>aKey</b>.</param>
        /// <param name="aKey">Specifies the key to be stored.</param>
        /// <returns>Status code.</returns>
        public Status_t SetKeyASym
            (
                UInt16 wKeyNo, 
                UInt16 wPos, 
                KeyType eKeyType, 
                KeyPair eKeyPair, 
                CurveID eCurveID, 
            byte[] aKey
            )
        {
           // Key pair flags and curve ID share one 16-bit key info word; the curve ID is cast to a
           // byte, so it fills only the low 8 bits, and the pair value must avoid those bits.
           UInt16 keyInfo  = (UInt16)((UInt16)eKeyPair | (byte)eCurveID);

		   return (Status_t)phKeyStore_SetKeyASym(m_pDataParams, wKeyNo, wPos, eKeyType, keyInfo, aKey, (UInt16)((aKey != null ? aKey.Length : 0)));
        }

		/// <summary>
        /// <para>Fetches the Private or Public key from  key store entry specified by <b>key no</b> and <b>pos</b> and copies the key to <b>aKey</b>.</para>
        /// </summary>
        /// <param name="wKeyNo">Identifying the key collection of desired key.</param>
        /// <param name="wPos">Specify the position in Key Collection.</param>
        /// <param name="eKeyPair">Specifies need for Public or Private key to be extracted.</param>
        /// <param name="eKeyType">Gets the Asymmetric Key Type ECC, RSA, DSA, etc.,</param>
        /// <param name="eCurveID">Gets the CurveId used.</param>
        /// <param name="aKey">Get the Asymmetric Key.</param>
        /// <returns>Status code.</returns>
        public Status_t GetKeyASym
            (
                UInt16 wKeyNo, 
                UInt16 wPos, 
                KeyPair eKeyPair, 
            out KeyType eKeyType,
                out CurveID eCurveID, 
            out byte[] aKey
            )
        {
            // The 97-byte scratch buffer is the most the native side can write here; the native
            // call is not told its size.
            byte[] aTemp = new byte[97];
            UInt16 tmpLen = 0;
            aKey = null;
            
            eKeyType = KeyType.INAVLID;
           	eCurveID = CurveID.NONE;

           	Status_t retCode = (Status_t)phKeyStore_GetKeyASym(m_pDataParams, wKeyNo, wPos, eKeyPair, ref eKeyType, ref eCurveID, aTemp, ref tmpLen);

            // A default Status_t counts as success here, while the other methods compare with
            // Error_Gen.SUCCESS; aKey stays null on failure.
            if (retCode.Equals(new Status_t()))
            {
                aKey = new byte[tmpLen];
               
                Array.Copy(aTemp, 0, aKey, 0, tmpLen);                
            }

            return retCode;
        }

		/// <summary>
        /// <para>Determines the Elliptic Curve specification used by the Key pair in specified Key store entry.</para>
        /// </summary>
        /// <param name="wKeyNo">Identifying the key collection of desired key.</param>
        /// <param name="wPos">Specifies the position in <b>wKeyNo</b>.</param>
        /// <param name="eCurveID">Gets the Elliptic CurveID used.</param>
        /// <returns>Status code.</returns>
        public Status_t GetCurveID
            (
                UInt16 wKeyNo, 
                UInt16 wPos, 
                out CurveID eCurveID
            )
        {
            // Preset so the out value is defined even when the native side does not write it.
            eCurveID = CurveID.NONE;
            return (Status_t)phKeyStore_GetCurveID(m_pDataParams, wKeyNo, wPos, ref eCurveID);
        }

		#endregion

	
		#endregion

	}
	#endregion
}
