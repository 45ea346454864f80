/*
 * Gives managed code the command set of a secure access module by forwarding each call to a
 * function in a native library. All native state for an instance lives in one pinned DataParams_t
 * struct, and every call passes that struct by reference. Init fills it from the handles of the
 * bus, reader, key-store, crypto and random-number layers, so no Cmd_ method can do anything
 * meaningful before Init. Small option classes wrap an int and turn named bool or field properties
 * into the bit masks the native side takes; several of them write a first, continue or last
 * buffering stage into bits 15 and 14 when converted to int. KeyEntry, KucEntry and PKI_KeyEntry
 * convert between key records and the byte layouts the key-entry commands use. Results come back
 * either as a native pointer and length that MarshalCopy copies into a managed array, or in a
 * preallocated array that is trimmed to the length the native call reports.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor
{
    namespace Hal
    {
        /// <summary>
        /// Each instance owns one native parameter block in a pinned one-element array, plus pinned
        /// handles on the transmit and receive arrays whose addresses go to the native init; the
        /// finaliser releases all of them. Each public Cmd_ method maps to one native function and
        /// casts its 16-bit result to Status_t.
        /// </summary>
        public class SamAV2 : Hal.Generic
        {
            public const int DEFAULT_TIMEOUT = 150;
            /// <summary>
            /// Equals the length of the wCfgShadow fixed buffer in DataParams_t; keep the two in
            /// step, since that buffer is part of the native layout.
            /// </summary>
            public const int SHADOW_COUNT = 15;
	        public const int RESERVED_TX_BUFFER_LEN = 6;
	        public const int RESERVED_RX_BUFFER_LEN = 2;

            /// <summary>
            /// These keys are in the 0xE000 range and reach the base SetConfig and GetConfig only
            /// after a cast to the base Config type, so they share one numeric space with the base
            /// keys.
            /// </summary>
            public enum Config : int
            {
                HOSTMODE = 0xE000,
                /**< Host mode for the communication between the SAM AV2 and the host controller
                - PH_HAL_SAMAV2_HOSTMODE_AV1 : Use only native commands (compliant with AV1)
                - PH_HAL_SAMAV2_HOSTMODE_AV2 : Use ISO-Wrapped commands (compliant with AV2) */
                DISABLE_NONX_CFG_MAPPING = 0xE001,
                /**< Only for NON_X Board
                * 0x00: normal operation mode, 0x01: No mapping, XX driver is taking event (Test purpose only) */
            }

            public enum DesOption : byte
            {
                DESFIRE4 = (byte)(0x00U),         /**< DESFire AV1, CRC16, only available for compatibility reasons, use CRC32 for new designs */
                ISO_CRC16 = (byte)(0x01U),         /**< DES or TDES, ISO CRC16 */
                ISO_CRC32 = (byte)(0x02U),         /**< DES or TDES, ISO CRC32 (only supported in AV2) */
            }

            /// <summary>
            /// Cast to byte and passed as bOpMode by both Init overloads.
            /// </summary>
            public enum OpMode : byte
            {
                NON_X = (byte)(0x0U),     /**< non-multiplexed operation mode (PN512), no driver needed */
                X_RC523 = (byte)(0x1U),                            /**< RC523 operation mode. */
                X_RC663 = (byte)(0x2U),                            /**< RC60X operation mode. */
            }

            /// <summary>
            /// Cast to byte and passed as bLogicalChannel by both Init overloads; the values are
            /// the channel numbers 0 through 3.
            /// </summary>
            public enum LogicalChannel : byte
            {
                LC0 = (byte)(0x00U),
                LC1 = (byte)(0x01U),
                LC2 = (byte)(0x02U),
                LC3 = (byte)(0x03U),
            }

            public enum HcMode : byte
            {
                AV1 = (byte)(0x01U),
                AV2 = (byte)(0x02U),
            }

            /// <summary>
            /// The codes run from 0x80 to 0xA3 with no gaps, one per member.
            /// Cmd_X_ISO14443_3_AnticollisionSelect compares the returned status with
            /// ISO_UID_INCOMPLETE to decide whether the UID array is trimmed.
            /// </summary>
            public enum Error : byte
            {
                HW_EEPROM = 0x80,
                HW_RC5XX = 0x81,
                KEY_CREATE_FAILED = 0x82,
                KEY_REF_NO_INVALID = 0x83,
                KEY_KUC_NO_INVALID = 0x84,
                HW_EE_HIGH_VOLTAGE = 0x85,
                ISO7816_WRONG_LENGTH_LC = 0x86,
                INCOMPLETE_CHAINING = 0x87,
                INTEGRITY_ERROR = 0x88,
                KEY_INTEGRITY_ERROR = 0x89,
                COND_USE_NOT_SATISFIED = 0x8A,
                ISO7816_COMMAND_NOT_ALLOWED = 0x8B,
                ISO7816_WRONG_PARAMS_FOR_INS = 0x8C,
                KEY_VERSION_INVALID = 0x8D,
                HOST_PROTECTION = 0x8E,
                ISO7816_WRONG_P1P2 = 0x8F,
                ISO7816_WRONG_LE = 0x90,
                ISO7816_UNKNOWN_INS = 0x91,
                ISO7816_UNKNOWN_CLASS = 0x92,
                CRYPTO = 0x93,
                MIFARE_PLUS_CRYPTO = 0x94,
                MIFARE_PLUS_GEN = 0x95,
                ISO_UID_INCOMPLETE = 0x96,
                DESFIRE_GEN = 0x97,
                ISO_UID_BCC_INCORRECT = 0x98,
                ISO_WRONG_BNR = 0x99,
                ISO_INVALID_FORMAT = 0x9A,
                ISO_INVALID_PARAMETER = 0x9B,
                MIFARE_GEN = 0x9C,
                MIFARE_NAK0 = 0x9D,
                MIFARE_NAK1 = 0x9E,
                MIFARE_NAK4 = 0x9F,
                MIFARE_NAK5 = 0xA0,
                MIFARE_NAK2 = 0xA1,
                MIFARE_NAK3 = 0xA2,
                OK_CHAINING_ACTIVE = 0xA3,
            }

            /// <summary>
            /// Its byte value goes into the same native parameter as AuthenticateHost_AuthMode. The
            /// two Cmd_SAM_AuthenticateHost overloads differ only in which of the two types they
            /// accept.
            /// </summary>
            public enum AuthenticateHost_HostMode : byte
            {
                plain = (byte)(0x00U),        /**< Native command: No further protection activated
                                              ISO command: Return status word(s); No further command protection activated */
                MAC = (byte)(0x01U),        /**< Native command: Response MAC generated and verified
                                              ISO command: Return status word(s); Verify Host Auth. C-MAC preceding the command
                                              and generate Host Auth. R-MAC succeeding the response */
                full = (byte)(0x02U),        /**< Native command: Command and Response encrypted, command and response MAC generated if LC not set
                                              ISO command: Return status word(s), command and response wrapped (ISO7816) and encrypted */
            }

            /// <summary>
            /// Cast to byte and passed as bMode by Cmd_SAM_LockUnlock; the values are plain codes 0
            /// to 3, not bit flags.
            /// </summary>
            public enum LockUnlock_Mode : byte
            {
                unlock = (byte)(0x00U),        /**< Clear SAM Block state and allow Commands */
                lockWithoutUnlockKey = (byte)(0x01U),        /**< Set SAM Block state, disable specified commands and disable fallback to master key */
                lockWithUnlockKey = (byte)(0x02U),        /**< Set SAM Block state, disable specified commands and enable fallback to master key */
                activateAV2Mode = (byte)(0x03U),        /**< Activate specified commands, key versions and key IDs */
            }

            /// <summary>
            /// Each member is a single bit (0x00, 0x40 or 0x80), passed as bISOMode by
            /// Cmd_DESFireAuthenticatePICC.
            /// </summary>
            public enum AuthenticatePICC_ISOMode : byte
            {
                useNativeCommand = (byte)(0x00U), /**< Use MIFARE DESFire native commands */
                useISO7816_4_APDU = (byte)(0x40U), /**< Use ISO7816-4 APDU commands */
                useISOCompliantAuth = (byte)(0x80U), /**< Enable commands with standard ISO compliant AUTH procedure. */
            }

            /// <summary>
            /// Cast to byte and passed as bCmd by Cmd_SAM_ChangeKeyMfp_Part1.
            /// </summary>
            public enum ChangeKeyMfp_Cmd : byte
            {
                writeEnc = ((byte)(0xa0U)),        /**< MIFARE Plus Command WriteEncPlus (1 block only) */
                writeEncWithRespMAC = ((byte)(0xa1U)),  /**< MIFARE Plus Command WriteEncPlusWithRespMAC (1 block only) */
            }

            /// <summary>
            /// Byte codes for the hash parameter of the PKI methods. SHA_256 is 3, not 2, so always
            /// cast the enum rather than deriving a code from its position.
            /// </summary>
            public enum PKI_HashAlgorithm : byte
            {
                SHA_1 = (byte)(0x0U),           /**< SHA 1 default selection */
                SHA_224 = (byte)(0x1U),         /**< SHA 224 */
                SHA_256 = (byte)(0x3U),         /**< SHA 256 */
            }

            /// <summary>
            /// Single-bit flags, 0x10 and 0x20, that can be ORed together into an int option word.
            /// </summary>
            public enum CustomExchangeBit : int
            {
                NO_ENCIPHERING_BIT = (0x0010),
                NO_DECIPHERING_BIT = (0x0020),
            }

            /// <summary>
            /// Uses the same bit positions, bits 11 to 15, as the disable properties of
            /// DisableCrypto_ProMas and KeyEntry.KeySet; for example DECRYPTION_DISABLED is 0x1000
            /// in all three.
            /// </summary>
            private enum KeySettings : int
            {
                CHANGE_KEY_PICC_DISABLED = 1 << 11,
                DECRYPTION_DISABLED = 1 << 12,
                ENCRYPTION_DISABLED = 1 << 13,
                VERIFY_MAC_DISABLED = 1 << 14,
                GENERATE_MAC_DISABLED = 1 << 15,
            }

            /// <summary>
            /// Holds a protection mask in an int and exposes bits 11 to 15 as bool properties. The
            /// implicit conversions to and from int let an instance be built from a literal and
            /// passed straight to Cmd_SAM_DisableCrypto, which narrows it to ushort. For example,
            /// setting disableDecryption and disableMACGenerate gives 0x1000 | 0x8000 = 0x9000.
            /// </summary>
            public class DisableCrypto_ProMas
            {
                private int ProMas;
                /// <summary>
                /// The full int is kept, so bits above 15 survive until Cmd_SAM_DisableCrypto casts
                /// the value to ushort and drops them.
                /// </summary>
                public static implicit operator DisableCrypto_ProMas(int ProMas) { DisableCrypto_ProMas ans = new DisableCrypto_ProMas(); ans.ProMas = ProMas; return ans; }
                public static implicit operator int(DisableCrypto_ProMas ProMas) { return ProMas.ProMas; }

                /* bit password protected additionally as [Byte.Bit] */
                public bool disableChangeKeyPICC
                {
                    // Each getter tests one mask, and each setter ORs the mask in or clears it
                    // with its complement, leaving the other bits untouched. The same pattern
                    // repeats in every flag wrapper below.
                    get { if (0x0800 == (ProMas & 0x0800)) return true; else return false; }
                    set { if (value) ProMas |= 0x0800; else ProMas &= ~0x0800; }
                }
                /**< 2.3 */
                public bool disableDecryption
                {
                    // Bit 12. The five disable flags sit on consecutive bits, so setting all of
                    // them gives 0xF800.
                    get { if (0x1000 == (ProMas & 0x1000)) return true; else return false; }
                    set { if (value) ProMas |= 0x1000; else ProMas &= ~0x1000; }
                }
                /**< 2.4 */
                public bool disableEncryption
                {
                    get { if (0x2000 == (ProMas & 0x2000)) return true; else return false; }
                    set { if (value) ProMas |= 0x2000; else ProMas &= ~0x2000; }
                }
                /**< 2.5 */
                public bool disableMACVerify
                {
                    get { if (0x4000 == (ProMas & 0x4000)) return true; else return false; }
                    set { if (value) ProMas |= 0x4000; else ProMas &= ~0x4000; }
                }
                /**< 2.6 */
                public bool disableMACGenerate
                {
                    get { if (0x8000 == (ProMas & 0x8000)) return true; else return false; }
                    set { if (value) ProMas |= 0x8000; else ProMas &= ~0x8000; }
                }
                /**< 2.7 */
            }

            /// <summary>
            /// Holds an RSA key entry as separate big-endian byte arrays and converts to and from
            /// one flat byte layout. The layout is a 9-byte header (PKISet, KeyNoCEK, KeyVCEK,
            /// RefNoKUC, N length, e length); a private key adds 4 bytes for the P and Q lengths,
            /// and N, e and any private parts follow the header. The private arrays stay null for a
            /// public-only entry.
            /// </summary>
            public class PKI_KeyEntry
            {
                /// <summary>
                /// Fills the first two header bytes, high byte first. Its privateKeyIncluded bit
                /// decides which layout the byte[] conversion writes.
                /// </summary>
                public PKI_Set PKISet;	/**< RSA key settings */
                public byte KeyNoCEK;   /**< Key Number of CEK (AES) key for decryption of signed key entry usage, 0xFF: Not Encrypted */
                public byte KeyVCEK;    /**< Version of CEK (AES) key for decryption of signed key entry usage */
                public byte RefNoKUC;   /**< Reference Number of KUC entry to be used for secure changes, 0xFF: No changes allowed */
                public byte[] N;    /**< RSA key modulus */
                public byte[] e;    /**< RSA public exponent */
                public byte[] P;    /**< First prime number for key modulus generation */
                public byte[] Q;    /**< Second prime number for key modulus generation */
                public byte[] DP;    /**< d, the private exponent, modulo (p-1) for CRT */
                public byte[] DQ;    /**< d, the private exponent, modulo (q-1) for CRT */
                public byte[] IPQ;    /**< P^(-1) mod Q for CRT */

                /* helper functions for usage with byte arrays */
                static private void removePaddingBE(ref byte[] data) {
                    // Strips leading zero bytes by shifting the rest to the front and shrinking
                    // the array; for example {00, 00, 12, 34} becomes {12, 34}. An all-zero array
                    // never reaches the copy and keeps its full length, and an empty array is left
                    // unchanged.
                    for (int i = 0; i < data.Length; ++i) {
                        if (data[i] != 0) {
                            Array.Copy(data, i, data, 0, data.Length - i);
                            Array.Resize(ref data, data.Length - i);
                            return;
                        }
                    }
                }
                /// <summary>
                /// Left-pads with zeros to the given length, so a big-endian number keeps its
                /// value; for example {12, 34} padded to 4 gives {00, 00, 12, 34}. An array that is
                /// already at or over the length is returned as the same instance, not as a copy.
                /// </summary>
                static private byte[] pad2LengthBE(byte[] data, int length) {
                    if (!(data.Length < length)) return data;
                    byte[] ans = new byte[length];
                    Array.Copy(data, 0, ans, length - data.Length, data.Length);
                    return ans;
                }

                /// <summary>
                /// Parses the flat layout. It returns null rather than throwing when the array is
                /// shorter than the 9-byte header, or shorter than the N and e lengths the header
                /// declares.
                /// </summary>
                public static implicit operator PKI_KeyEntry(byte[] key)
                {
                    // Nine bytes is the smallest header: two for PKISet, one each for the three
                    // key references, and two 16-bit lengths.
                    if (key.Length < 9) return null;
				    PKI_KeyEntry ans = new PKI_KeyEntry();
                    // PKISet is read big-endian, so bytes 01 40 give 0x0140; the implicit int
                    // conversion then wraps the value in a PKI_Set.
                    ans.PKISet = (PKI_KeyEntry.PKI_Set)(key[0] << 8 | key[1]);
                    ans.KeyNoCEK = key[2];
                    ans.KeyVCEK = key[3];
                    ans.RefNoKUC = key[4];
                    // The lengths are big-endian 16-bit values, so bytes 00 80 give 128.
                    int lenN = key[5] << 8 | key[6];
                    int lenE = key[7] << 8 | key[8];
                    if (key.Length < 9 + lenN + lenE) return null;
				    ans.N = new byte[lenN];
                    ans.e = new byte[lenE];
                    // Any bytes beyond header + N + e mark the longer private layout, whose header
                    // has four extra length bytes, so N starts at 13 instead of 9. With a 128-byte
                    // N and a 3-byte e, a 140-byte array is read as public only and any longer
                    // array as private.
                    if (key.Length > 9 + lenN + lenE) {
                      /* private key is included (IMPORTKEY_PRIVKEY) */
                      Array.Copy(key, 13,			 ans.N  , 0, lenN);
                      Array.Copy(key, 13 + lenN,     ans.e  , 0, lenE);
				      int offset = 13 + lenN + lenE;
				      if (key.Length < offset) return null;
				      // lenP and lenQ come from header bytes 9 to 12 and are big-endian like the
				      // other lengths.
				      int lenP = key[9] << 8 | key[10];
				      int lenQ = key[11] << 8 | key[12];
				      // After N and e come P and Q, then dP at P's length, then dQ and the inverse
				      // at Q's length, so the tail needs 2*lenP + 3*lenQ bytes. With 64-byte
				      // primes that is 320 bytes, and 13 + 128 + 3 + 320 = 464 bytes in all for a
				      // 128-byte modulus.
				      if (key.Length < offset + 2 * lenP + 3 * lenQ) return null;
				      ans.P	= new byte[lenP];
				      ans.Q	= new byte[lenQ];
				      ans.DP = new byte[lenP];
				      ans.DQ = new byte[lenQ];
				      ans.IPQ = new byte[lenQ];
                      Array.Copy(key, offset,		 ans.P  , 0, lenP);
                      offset += lenP;
                      Array.Copy(key, offset,		 ans.Q  , 0, lenQ);
                      offset += lenQ;
                      Array.Copy(key, offset,		 ans.DP , 0, lenP);
                      offset += lenP;
                      Array.Copy(key, offset,	   ans.DQ , 0, lenQ);
                      offset += lenQ;
                      Array.Copy(key, offset,		 ans.IPQ, 0, lenQ);
                      offset += lenQ;

                      // In the array, dP, dQ and the inverse are left-padded to the prime lengths.
                      // The padding is stripped here so each array holds the minimal big-endian
                      // value; ToByteArray and Cmd_PKI_ImportKey pad them back. P and Q keep their
                      // length.
                      removePaddingBE(ref ans.DP);
                      removePaddingBE(ref ans.DQ);
                      removePaddingBE(ref ans.IPQ);
                    } else {
                        // In the public layout, N starts right after the 9-byte header and e
                        // follows N.
                        Array.Copy(key, 9,     ans.N  , 0, lenN);
                        Array.Copy(key, 9 + lenN,     ans.e  , 0, lenE);
                        // All private parts are cleared, so ToByteArray(true) and
                        // Cmd_PKI_ImportKey can tell that they are absent.
                        ans.P = ans.Q = ans.DP = ans.DQ = ans.IPQ = null;
                    }

                    return ans;
                }
                
                /// <summary>
                /// Writes the private layout only when the entry's own PKISet flags a private key.
                /// If that flag is set while any private array is null, the result is null; if it
                /// is clear, the public layout is written even when private arrays are present.
                /// </summary>
                public static implicit operator byte[](PKI_KeyEntry key) { return key.ToByteArray(key.PKISet.privateKeyIncluded); }

                /// <summary>
                /// Rebuilds the flat layout that the byte[] conversion parses, and returns null
                /// when N or e is missing.
                /// </summary>
                public byte[] ToByteArray(bool privateKeyIncluded) {
                    if ((N == null) || (e == null)) return null;
					// The array starts at the public size, 9 + N + e, and is grown only after the
					// private parts are confirmed present.
					byte[] Key = new byte[9 + N.Length + e.Length];
					int offset = 0;
					// Header fields are written in the order the parser reads them, PKISet high
					// byte first. The lengths are also big-endian and lose anything above 16 bits.
					Key[offset++] = (byte)((int)PKISet >> 8);
					Key[offset++] = (byte)(int)PKISet;
					Key[offset++] = KeyNoCEK;
					Key[offset++] = KeyVCEK;
					Key[offset++] = RefNoKUC;
					Key[offset++] = (byte)(N.Length >> 8);
					Key[offset++] = (byte)N.Length;
					Key[offset++] = (byte)(e.Length >> 8);
					Key[offset++] = (byte)e.Length;
					if (privateKeyIncluded) {
						if ((P == null) || (Q == null) || (DP == null) || (DQ == null) || (IPQ == null)) return null;
                        // The private size adds the 4 extra header bytes plus 2*P + 3*Q, the same
                        // total the parser checks. The P and Q lengths follow the e length in the
                        // header, before N.
                        Array.Resize<byte>(ref Key, 13 + N.Length + e.Length + 2 * P.Length + 3 * Q.Length);
					    Key[offset++] = (byte)(P.Length >> 8);
					    Key[offset++] = (byte)P.Length;
					    Key[offset++] = (byte)(Q.Length >> 8);
					    Key[offset++] = (byte)Q.Length;
					}
                    // offset is 9 or 13 here, depending on the layout, so N lands where the parser
                    // looks for it.
                    Array.Copy(N, 0, Key, offset, N.Length); offset += N.Length;
					Array.Copy(e, 0, Key, offset, e.Length); offset += e.Length;
					if (privateKeyIncluded) {
                        Array.Copy(P, 0, Key, offset, P.Length); offset += P.Length;
                        Array.Copy(Q, 0, Key, offset, Q.Length); offset += Q.Length;
                        // After removePaddingBE, dP, dQ and the inverse can be shorter than their
                        // slots, so each is left-padded back to its prime length before it is
                        // copied.
                        Array.Copy(pad2LengthBE(DP, P.Length), 0, Key, offset, P.Length); offset += P.Length;
                        Array.Copy(pad2LengthBE(DQ, Q.Length), 0, Key, offset, Q.Length); offset += Q.Length;
                        Array.Copy(pad2LengthBE(IPQ, Q.Length), 0, Key, offset, Q.Length);
					}
					return Key;
                }

                /// <summary>
                /// Holds the key settings word and exposes bits 0 to 6. Converting back to int
                /// returns the stored word unchanged, including bits that no property covers.
                /// </summary>
                public class PKI_Set
                {
                    private int set;
                    public static implicit operator PKI_Set(int set) { PKI_Set ans = new PKI_Set(); ans.set = set; return ans; }
                    public static implicit operator int(PKI_Set set) { return set.set; }

                    /* bit password protected additionally as [Byte.Bit] */
                    public bool privateKeyIncluded {
                      // This bit drives both the byte[] conversion and Cmd_PKI_ImportKey's choice
                      // of whether to send P, Q and the three CRT values.
                      get { if (0x0001 == (set & 0x0001)) return true; else return false; }
                      set { if (value) set |= 0x0001; else set &= ~0x0001; }
                    }
                    /**< 1.0 Private Key included (IMPORT KEYPAIR/IMPORT KEY with PrivateKey) */
                    public bool allowPrivateKeyExport {
                      get { if (0x0002 == (set & 0x0002)) return true; else return false; }
                      set { if (value) set |= 0x0002; else set &= ~0x0002; }
                    }
                    /**< 1.1 Export Private Key allowed */
                    public bool disabledKeyEntry {
                      get { if (0x0004 == (set & 0x0004)) return true; else return false; }
                      set { if (value) set |= 0x0004; else set &= ~0x0004; }
                    }
                    /**< 1.2 Key Entry disabled (can be reenabled by re-import) */
                    public bool disabledEncryptionHandling {
                      get { if (0x0008 == (set & 0x0008)) return true; else return false; }
                      set { if (value) set |= 0x0008; else set &= ~0x0008; }
                    }
                    /**< 1.3 disable encryption (EncipherData) */
                    public bool disabledSignatureHandling {
                      get { if (0x0010 == (set & 0x0010)) return true; else return false; }
                      set { if (value) set |= 0x0010; else set &= ~0x0010; }
                    }
                    /**< 1.4 disable signing	(GenerateSignature)	*/
                    public bool enabledUpdateKeyEntries {
                      get { if (0x0020 == (set & 0x0020)) return true; else return false; }
                      set { if (value) set |= 0x0020; else set &= ~0x0020; }
                    }
                    /**< 1.5 enable UPDATEKEYENTRIES */
                    public bool CRTRepresentation {
                      // Bit 6; setting all seven properties gives 0x7F.
                      get { if (0x0040 == (set & 0x0040)) return true; else return false; }
                      set { if (value) set |= 0x0040; else set &= ~0x0040; }
                    }
                    /**< 1.6 reserved for future use, MUST be 0 */
                }
            }

            /// <summary>
            /// Option byte for Cmd_PKI_ImportKey. Only bit 0 is named, and the conversion back to
            /// byte keeps the low 8 bits of whatever is stored.
            /// </summary>
            public class PKI_ImportKey_Option
            {
                private int Option;
                public static implicit operator PKI_ImportKey_Option(byte Option) { PKI_ImportKey_Option ans = new PKI_ImportKey_Option(); ans.Option = Option; return ans; }
                public static implicit operator byte(PKI_ImportKey_Option Option) { return (byte)Option.Option; }

                /* input options as [byte.bit] */
                public bool importSettingsOnly
                {
                    get { if (0x01 == (Option & 0x01)) return true; else return false; }
                    set { if (value) Option |= 0x01; else Option &= ~0x01; }
                }
                /**< 0.0 Only import the key settings, key needs to be present (only with crypto, host auth must be active). */
            }

            /// <summary>
            /// Besides its plain bits, keeps the buffering stage in three private flags, which are
            /// written into bits 15 and 14 only when the object is converted to int.
            /// </summary>
            public class PKI_GenerateHash_Option
            {
                private int Option;
                public static implicit operator PKI_GenerateHash_Option(int Option) { PKI_GenerateHash_Option ans = new PKI_GenerateHash_Option(); ans.Option = Option; return ans; }
                /// <summary>
                /// Clears bits 14 and 15, then sets them from the flags: first gives 0x8000,
                /// continue 0xC000, last 0x4000, and no flag leaves both clear. The stored value is
                /// changed in place. A value built from an int does not set the flags, so 0x8001
                /// converted in and back out becomes 0x0001. setTXChaining with setBufferCont gives
                /// 0x0001 | 0xC000 = 0xC001.
                /// </summary>
                public static implicit operator int(PKI_GenerateHash_Option Option) {
                    Option.Option &= ~(int)((1 << 14) | (1 << 15));
                    if (Option.first) Option.Option |= (1 << 15);
                    else if (Option.cont) Option.Option |= (1 << 15) | (1 << 14);
                    else if (Option.last) Option.Option |= (1 << 14);
                    return Option.Option;
                }

                /* input options as [byte.bit] */
                public bool setTXChaining
                {
                    get { if (0x0001 == (Option & 0x0001)) return true; else return false; }
                    set { if (value) Option |= 0x0001; else Option &= ~0x0001; }
                }
                /**< 0.0: enable buffer chaining for TX (max. 32K), can be finished and processed by PN512 only with setRXChaining */
                public bool setRXChaining
                {
                    get { if (0x0002 == (Option & 0x0002)) return true; else return false; }
                    set { if (value) Option |= 0x0002; else Option &= ~0x0002; }
                }
                /**< 0.1: enable buffer chaining for RX (256 bytes maximum) */
                private bool first, cont, last;
                /// <summary>
                /// Setting one stage true clears the other two, so at most one stage is set at a
                /// time; setting a stage false clears only that stage.
                /// </summary>
                public bool setBufferFirst
                {
                    get { return first; }
                    set { first = value; if (value) { cont = last = false; } }
                }
                /**< Buffering: First */
                public bool setBufferCont
                {
                    get { return cont; }
                    set { cont = value; if (value) { first = last = false; } }
                }
                /**< Buffering: Cont */
                public bool setBufferLast
                {
                    get { return last; }
                    set { last = value; if (value) { first = cont = false; } }
                }
                /**< Buffering: Last */
                public bool firstFrame
                {
                    get { if (0x0004 == (Option & 0x0004)) return true; else return false; }
                    set { if (value) Option |= 0x0004; else Option &= ~0x0004; }
                }
                /**< 0.2: First frame */
            }

            /// <summary>
            /// Option byte for Cmd_MfpProximityCheck; bit 0 is the only named bit.
            /// </summary>
            public class MfpProximityCheck_Option
            {
                private int Option;
                public static implicit operator MfpProximityCheck_Option(byte Option) { MfpProximityCheck_Option ans = new MfpProximityCheck_Option(); ans.Option = Option; return ans; }
                public static implicit operator byte(MfpProximityCheck_Option Option) { return (byte)Option.Option; }

                public bool randomVpcProcessing
                {
                    get { if (0x01 == (Option & 0x01)) return true; else return false; }
                    set { if (value) Option |= 0x01; else Option &= ~0x01; }
                }
                /**< 0x00: Send received VPC directly to card, 0x01: Calculate new VPC based on received data for the card */
            }

            /// <summary>
            /// Option byte for Cmd_X_ISO14443_3_ActivateIdle. The three bits combine freely, so
            /// both filters together give 0x03 and all three give 0x07.
            /// </summary>
            public class ActivateIdle_Option
            {
                private int Option;
                public static implicit operator ActivateIdle_Option(byte Option) { ActivateIdle_Option ans = new ActivateIdle_Option(); ans.Option = Option; return ans; }
                public static implicit operator byte(ActivateIdle_Option Option) { return (byte)Option.Option; }

                public bool applyAtqaFilter
                {
                    get { if (0x01 == (Option & 0x01)) return true; else return false; }
                    set { if (value) Option |= 0x01; else Option &= ~0x01; }
                }
                /**< apply filtering on ATQA */
                public bool applySakFilter
                {
                    get { if (0x02 == (Option & 0x02)) return true; else return false; }
                    set { if (value) Option |= 0x02; else Option &= ~0x02; }
                }
                /**< apply filtering on SAK */
                public bool applyTime
                {
                    get { if (0x04 == (Option & 0x04)) return true; else return false; }
                    set { if (value) Option |= 0x04; else Option &= ~0x04; }
                }
                /**< measure time */
            }

            /// <summary>
            /// Cast to byte and passed to Cmd_X_ISO14443_4_Deselect as bFreeCID.
            /// </summary>
            public class Deselect_FreeCid
            {
                private int Option;
                public static implicit operator Deselect_FreeCid(byte Option) { Deselect_FreeCid ans = new Deselect_FreeCid(); ans.Option = Option; return ans; }
                public static implicit operator byte(Deselect_FreeCid Option) { return (byte)Option.Option; }

                public bool forceFreeing
                {
                    get { if (0x01 == (Option & 0x01)) return true; else return false; }
                    set { if (value) Option |= 0x01; else Option &= ~0x01; }
                }
                /**< Force Freeing of all allocated cids and remove deselect lock after DeSelect command*/
            }

            /// <summary>
            /// Symmetric key entry with three key slots and their versions, an application ID, CEK
            /// and KUC references, and two settings words. It parses the short record that
            /// Cmd_SAM_GetKeyEntry fills and builds the fixed-offset record that can be passed as
            /// KeyData to Cmd_SAM_ChangeKeyEntry.
            /// </summary>
            public class KeyEntry
            {
                /// <summary>
                /// ToByteArray reads 24 bytes each from KeyA and KeyB for two-key types, and 16
                /// bytes from each of the three slots otherwise, so each array must be at least
                /// that long.
                /// </summary>
                public byte[] KeyA;
                public byte[] KeyB;
                public byte[] KeyC;
                /// <summary>
                /// Exactly 3 bytes are copied in both directions, by the parsing constructor and by
                /// ToByteArray.
                /// </summary>
                public byte[] DF_AID;
                public byte DF_KeyNo;
                public byte KeyNoCEK;
                public byte KeyVCEK;
                public byte RefNoKUC;
                public KeySet SET;
                public byte VersionA;
                public byte VersionB;
                public byte VersionC;
                public KeyExtSet ExtSET;

                /// <summary>
                /// The values are already shifted into bits 3 to 5, so KeySet.keyType can OR them
                /// in directly; AES_128 is 4 &lt;&lt; 3 = 0x20. AES_192 and THREE_KEY_TRIPLE_DES
                /// use two 24-byte keys, not three 16-byte keys, in both the parser and
                /// ToByteArray.
                /// </summary>
                public enum KeyType : int
                {
                    DESFIRE = (0 << 3),
                    ISO_10116 = (1 << 3),
                    MIFARE = (2 << 3),
                    AES_128 = (4 << 3),
                    THREE_KEY_TRIPLE_DES = (3 << 3),
                    AES_192 = (5 << 3),
                    DES_ISO_CRC32 = (6 << 3),
                }

                /// <summary>
                /// Stored in the low three bits of KeyExtSet; OFFLINECRYPTO is 4, not 3.
                /// </summary>
                public enum KeyClass : int
                {
                    HOST = 0,
                    PICC = 1,
                    OFFLINECHANGE = 2,
                    OFFLINECRYPTO = 4,
                }
                /// <summary>
                /// Creates empty settings objects so SET and ExtSET can be set through their
                /// properties at once. The key arrays stay null and must be filled before
                /// ToByteArray.
                /// </summary>
                public KeyEntry()
                {
                    SET = new KeySet();
                    ExtSET = new KeyExtSet();
                }
                /// <summary>
                /// Parses a record such as Cmd_SAM_GetKeyEntry fills, which holds versions, the
                /// application ID and references but no key bytes. The settings are at the end: in
                /// the AV2 record SET is the two bytes before the last, low byte first, and ExtSET
                /// is the last byte; otherwise SET is the last two bytes. A record shorter than 12
                /// or 11 bytes leaves every field at its default, with SET and ExtSET null.
                /// </summary>
                public KeyEntry(byte[] KeyInfo, bool AV2)
                {
                    if (AV2)
                    {
                        if (KeyInfo.Length < 12) return;
                        // For an AV2 record ending in 20 00 05, SET is 0x0020 (AES_128) and ExtSET
                        // is 0x05.
                        SET = (KeyEntry.KeySet)((KeyInfo[KeyInfo.Length - 2] << 8) | KeyInfo[KeyInfo.Length - 3]);
                        ExtSET = (KeyEntry.KeyExtSet)KeyInfo[KeyInfo.Length - 1];
                    }
                    else
                    {
                        if (KeyInfo.Length < 11) return;
                        SET = (KeyEntry.KeySet)((KeyInfo[KeyInfo.Length - 1] << 8) | KeyInfo[KeyInfo.Length - 2]);
                    }
                    // SET is decoded first because its key type decides whether a third version
                    // byte exists; two-key types have only VersionA and VersionB, so everything
                    // after them starts one byte earlier. With three versions, bytes 0 to 2 are
                    // versions, 3 to 5 the AID, 6 the DF key number, 7 and 8 the CEK number and
                    // version, and 9 the KUC reference, for 13 bytes with the AV2 settings.
                    int i = 0;
                    VersionA = KeyInfo[i++];
                    VersionB = KeyInfo[i++];
                    if ((SET.keyType != KeyEntry.KeyType.AES_192) && (SET.keyType != KeyEntry.KeyType.THREE_KEY_TRIPLE_DES))
                    {
                        VersionC = KeyInfo[i++];
                    }
                    DF_AID = new byte[3];
                    Array.Copy(KeyInfo, i, DF_AID, 0, 3); i+=3;
                    DF_KeyNo = KeyInfo[i++];
                    KeyNoCEK = KeyInfo[i++];
                    KeyVCEK = KeyInfo[i++];
                    RefNoKUC = KeyInfo[i++];
                }
                /// <summary>
                /// Writes the fixed-offset record: keys from byte 0, AID at 48 to 50, DF key number
                /// at 51, CEK number and version at 52 and 53, KUC reference at 54, and SET low
                /// then high at 55 and 56. The array is 61 bytes for AV2; otherwise it is 60 bytes
                /// when versions are sent separately and 57 (4 + 48 + 3 + 2) when not.
                /// </summary>
                public byte[] ToByteArray(bool AV2, bool keyVersionsSentSeparately)
                {
                    byte[] Key;
                    if (AV2)
                    {
                        Key = new byte[61];
                    }
                    else
                    {
                        if (keyVersionsSentSeparately) Key = new byte[60]; else Key = new byte[4 + 16 * 3 + 3 + 2];
                    }
                    // Two-key types fill bytes 0 to 47 with KeyA and KeyB at 24 bytes each, and
                    // KeyC is not read, so it may stay null. Other types use three 16-byte slots
                    // over the same 48 bytes.
                    if ((SET.keyType == KeyType.AES_192) || (SET.keyType == KeyType.THREE_KEY_TRIPLE_DES))
                    {
                        Array.Copy(KeyA, 0, Key, 0, 24);
                        Array.Copy(KeyB, 0, Key, 24, 24);
                    }
                    else
                    {
                        Array.Copy(KeyA, 0, Key, 0, 16);
                        Array.Copy(KeyB, 0, Key, 16, 16);
                        Array.Copy(KeyC, 0, Key, 32, 16);
                        // VersionC goes to byte 59 only for three-key types with separate
                        // versions; that flag guarantees a 60- or 61-byte array, so the index
                        // exists.
                        if (keyVersionsSentSeparately) Key[59] = VersionC;
                    }
                    Array.Copy(DF_AID, 0, Key, 48, 3);
                    Key[51] = DF_KeyNo;
                    Key[52] = KeyNoCEK;
                    Key[53] = KeyVCEK;
                    Key[54] = RefNoKUC;
                    Key[55] = (byte)(int)SET;
                    Key[56] = (byte)((int)SET >> 8);
                    // VersionA and VersionB go to bytes 57 and 58 only with separate versions.
                    // Otherwise those bytes stay zero in the AV2 array and do not exist in the
                    // 57-byte one.
                    if (keyVersionsSentSeparately)
                    {
                        Key[57] = VersionA;
                        Key[58] = VersionB;
                    }
                    // ExtSET's low byte ends only the AV2 record.
                    if (AV2) Key[60] = (byte)(int)ExtSET;
                    return Key;
                }

                /// <summary>
                /// Holds the 16-bit settings word. Two pairs of properties share a bit each:
                /// enableCMACProtectionAV1 and authKeyAV2 on 0x0100, and
                /// enableHostAuthAfterResetAV1 and lockKeyAV2 on 0x0400. Setting either member of a
                /// pair therefore changes the other.
                /// </summary>
                public class KeySet
                {
                    private int set = 0;
                    public static implicit operator KeySet(int set) { KeySet ans = new KeySet(); ans.set = set; return ans; }
                    public static implicit operator int(KeySet set) { return set.set; }

                    /* bit password protected additionally as [Byte.Bit] */
                    public bool allowDumpSessionKey
                    {
                        // Bits 0 to 2 are flags, bits 3 to 5 the key type, and bits 8 to 15
                        // further flags; bits 6 and 7 have no property. A DESFIRE-type key with
                        // keepIV gives 0x0004, and an AES_128 key with disableMACGenerate gives
                        // 0x8020.
                        get { if (0x0001 == (set & 0x0001)) return true; else return false; }
                        set { if (value) set |= 0x0001; else set &= ~0x0001; }
                    }
                    /**< 7.1.0 Allow Dump Session Key Command */
                    public bool allowCryptoWithSecretKey
                    {
                        get { if (0x0002 == (set & 0x0002)) return true; else return false; }
                        set { if (value) set |= 0x0002; else set &= ~0x0002; }
                    }
                    /**< 7.1.1 Allow crypto commands with secret keys */
                    public bool keepIV
                    {
                        get { if (0x0004 == (set & 0x0004)) return true; else return false; }
                        set { if (value) set |= 0x0004; else set &= ~0x0004; }
                    }
                    /**< 7.1.2 Keep Initialization Vector */
                    public KeyType keyType
                    {
                        // Masks bits 3 to 5. The setter clears them before ORing the new value;
                        // every KeyType member stays inside those bits.
                        get { return (KeyType)(set & 0x0038); }
                        set { set &= ~0x0038; set |= (int)value; }
                    }
                    /**< 7.1.3 ... 7.1.5 Key Type */
                    public bool enableCMACProtectionAV1
                    {
                        get { if (0x0100 == (set & 0x0100)) return true; else return false; }
                        set { if (value) set |= 0x0100; else set &= ~0x0100; }
                    }
                    /**< 7.1.6 Enable CMAC protection of commands and responses (AV1):
                        Command Protection using CMAC:
                            (3DES)Use 0xE1000000 as IV for command CMAC calculation or verification
                            (AES/3KTDES) Use 0x000000000000000000000000E1000000 as IV for command CMAC calculation or verification
                        Setting this bit will cause hardware to switch commands to
                            the AV2 command set if host authentication with key fails.
                        All standard features of AV2 command set are available.
                        The main difference in AV2 upon AV1 is that ALL resulting PICC- or PCD-MACs are 16 bytes in size (AV1 can be 8 byte).
                            PICC CMAC produced in ISO commands are 8 bytes.
                        In native MIFARE commands: ImFC command is not supported.
                        SET authkeyAV2 to activate host authentication with key in AV2 mode.
                        */

                    public bool authKeyAV2
                    {
                        // Reads and writes the same 0x0100 bit as enableCMACProtectionAV1.
                        get { if (0x0100 == (set & 0x0100)) return true; else return false; }
                        set { if (value) set |= 0x0100; else set &= ~0x0100; }
                    }
                    /**< 7.1.6 Enable host authentication with key in AV2 mode: Set for DES Mode Only for HAVENDORID/2
                        Command Protection using CMAC:
                            (3DES)Use 0xE1000000 as IV for command CMAC calculation or verification
                            (AES/3KTDES) Use 0x000000000000000000000000E1000000 as IV for command CMAC calculation or verification
                        Setting this bit will cause hardware to switch commands to
                            the AV2 command set after host authentication with key
                        All standard features of AV2 command set are available.
                        The main difference in AV2 upon AV1 is that ALL resulting PICC- or PCD-MACs are 16 bytes in size (AV1 can be 8 byte).
                            PICC CMAC produced in ISO commands are 8 bytes.
                        In native MIFARE commands: ImFC command is not supported.
                        */

                    public bool disabledKeyEntry
                    {
                        get { if (0x0200 == (set & 0x0200)) return true; else return false; }
                        set { if (value) set |= 0x0200; else set &= ~0x0200; }
                    }
                    /**< 7.1.7 DisableKeyEntry Command Active */
                    public bool enableHostAuthAfterResetAV1
                    {
                        get { if (0x0400 == (set & 0x0400)) return true; else return false; }
                        set { if (value) set |= 0x0400; else set &= ~0x0400; }
                    }
                    /**< 7.1.8 Enable Host Authentication after each SAM Reset or RNDA Counter Short Cut (SAM AV1) */
                    public bool lockKeyAV2
                    {
                        // Reads and writes the same 0x0400 bit as enableHostAuthAfterResetAV1.
                        get { if (0x0400 == (set & 0x0400)) return true; else return false; }
                        set { if (value) set |= 0x0400; else set &= ~0x0400; }
                    }
                    /**< 7.1.8 Ignore request to change key (target key only) */
                    public bool disableChangeKeyPICC
                    {
                        get { if (0x0800 == (set & 0x0800)) return true; else return false; }
                        set { if (value) set |= 0x0800; else set &= ~0x0800; }
                    }
                    /**< 7.1.9 ChangeKeyPICC Command Allowed */
                    public bool disableDecryption
                    {
                        get { if (0x1000 == (set & 0x1000)) return true; else return false; }
                        set { if (value) set |= 0x1000; else set &= ~0x1000; }
                    }
                    /**< 7.1.10 DecipherData and DecipherOfflineData Command Allowed */
                    public bool disableEncryption
                    {
                        get { if (0x2000 == (set & 0x2000)) return true; else return false; }
                        set { if (value) set |= 0x2000; else set &= ~0x2000; }
                    }
                    /**< 7.1.11 EncipherData and EncipherOfflineData Command Allowed */
                    public bool disableMACVerify	
                    {
                        get { if (0x4000 == (set & 0x4000)) return true; else return false; }
                        set { if (value) set |= 0x4000; else set &= ~0x4000; }
                    }
                    /**< 7.1.12 VerifyMAC Command Allowed */
                    public bool disableMACGenerate 
                    {
                        get { if (0x8000 == (set & 0x8000)) return true; else return false; }
                        set { if (value) set |= 0x8000; else set &= ~0x8000; }
                    }
                    /**< 7.1.13 GenerateMAC Command Allowed */
                }

                /// <summary>
                /// Holds the one-byte extended settings, with the key class in bits 0 to 2 and two
                /// flags above it; PICC class with allowDumpSecret gives 0x01 | 0x08 = 0x09.
                /// KeyEntry.ToByteArray writes only the low byte.
                /// </summary>
                public class KeyExtSet
                {
                    /* password protection always as [Byte.Bit] , default for all values is 0b (Read) and 1b (Write)*/
                    private int extset = 0;
                    public static implicit operator KeyExtSet(int extset) { KeyExtSet ans = new KeyExtSet(); ans.extset = extset; return ans; }
                    public static implicit operator int(KeyExtSet extset) { return extset.extset; }

                    public KeyClass keyClass
                    {
                        // Clears the three class bits before ORing, so changing the class keeps
                        // bits 3 and 4.
                        get { return (KeyClass)(extset & 0x07); }
                        set { extset &= ~0x07; extset |= (int)value; }
                    }
                    /**< 8.0 ... 8.2 Key Class (bit 0, 1, 2, 3:0) */
                    public bool allowDumpSecret
                    {
                        get { if (0x0008 == (extset & 0x0008)) return true; else return false; }
                        set { if (value) extset |= 0x0008; else extset &= ~0x0008; }
                    }
                    /**< 8.3 Allow EXCHANGEKEY and DUMPSECRECTKEY Command. */
                    public bool diversifiedUseOnly
                    {
                        get { if (0x0010 == (extset & 0x0010)) return true; else return false; }
                        set { if (value) extset |= 0x0010; else extset &= ~0x0010; }
                    }
                    /**< 8.4 Restrict key use to diversified keys only (max. one hit on key use per UID). */
                }
            }

            /// <summary>
            /// Option byte for Cmd_SAM_ChangeKeyEntry; bit 0 is the only named bit.
            /// </summary>
            public class ChangeKeyEntry_Option
            {
                /* input options as [byte.bit] */
                private int option = 0;
                public static implicit operator ChangeKeyEntry_Option(byte option) { ChangeKeyEntry_Option ans = new ChangeKeyEntry_Option(); ans.option = option; return ans; }
                public static implicit operator byte(ChangeKeyEntry_Option option) { return (byte)option.option; }

                public bool sentPlain
                {
                    get { if (0x01 == (option & 0x01)) return true; else return false; }
                    set { if (value) option |= 0x01; else option &= ~0x01; }
                }
                /**< Enable external provisioning */
            }

            /// <summary>
            /// Option byte for Cmd_SAM_ChangeKUCEntry; bit 0 is the only named bit.
            /// </summary>
            public class ChangeKUCEntry_Option
            {
                /* input options as [byte.bit] */
                private int option = 0;
                public static implicit operator ChangeKUCEntry_Option(byte option) { ChangeKUCEntry_Option ans = new ChangeKUCEntry_Option(); ans.option = option; return ans; }
                public static implicit operator byte(ChangeKUCEntry_Option option) { return (byte)option.option; }

                public bool sentPlain
                {
                    get { if (0x01 == (option & 0x01)) return true; else return false; }
                    set { if (value) option |= 0x01; else option &= ~0x01; }
                }
                /**< 9.0 Possibility to update a KUC entry with external provisioning */
            }

            /// <summary>
            /// Update mask for Cmd_SAM_ChangeKUCEntry. The flags sit in the top three bits, so
            /// setting all of them gives 0xE0.
            /// </summary>
            public class ChangeKUCEntry_ProMas
            {
                /* bit password protected additionally as [Byte.Bit] */
                private int promas = 0;
                public static implicit operator ChangeKUCEntry_ProMas(byte promas) { ChangeKUCEntry_ProMas ans = new ChangeKUCEntry_ProMas(); ans.promas = promas; return ans; }
                public static implicit operator byte(ChangeKUCEntry_ProMas promas) { return (byte)promas.promas; }

                public bool updateLimit
                {
                    get { if (0x80 == (promas & 0x80)) return true; else return false; }
                    set { if (value) promas |= 0x80; else promas &= ~0x80; }
                }
                /**< 10.7 */
                public bool updateKeyNoCKUC
                {
                    get { if (0x40 == (promas & 0x40)) return true; else return false; }
                    set { if (value) promas |= 0x40; else promas &= ~0x40; }
                }
                /**< 10.6 */
                public bool updateKeyVCKUC
                {
                    get { if (0x20 == (promas & 0x20)) return true; else return false; }
                    set { if (value) promas |= 0x20; else promas &= ~0x20; }
                }
                /**< 10.5 */
            }

            /// <summary>
            /// Option byte for Cmd_SAM_KillAuthentication; bit 0 is the only named bit.
            /// </summary>
            public class KillAuthentication_Option
            {
                /* input options as [byte.bit] */
                private int option = 0;
                public static implicit operator KillAuthentication_Option(byte option) { KillAuthentication_Option ans = new KillAuthentication_Option(); ans.option = option; return ans; }
                public static implicit operator byte(KillAuthentication_Option option) { return (byte)option.option; }

                public bool killPICCAuthOnly
                {
                    get { if (0x01 == (option & 0x01)) return true; else return false; }
                    set { if (value) option |= 0x01; else option &= ~0x01; }
                }
                /**< 10.0 If password protected authentication is activated, authentication result is updated in the syst flags. */
            }

            /// <summary>
            /// Key usage counter record: a 32-bit limit, the key number and version used to change
            /// it, and a 32-bit current value, with each number little-endian.
            /// </summary>
            public class KucEntry
            {
                public long Limit;
                public byte KeyNoCKUC;
                public byte KeyVCKUC;
                public long Value;

                /// <summary>
                /// Expects the 10-byte record that Cmd_SAM_GetKUCEntry fills; null or shorter input
                /// leaves every field at zero. The uint cast keeps values at or above 0x80000000
                /// positive in the long fields, so bytes 00 00 00 80 give 2147483648.
                /// </summary>
                public KucEntry(byte[] Kuc)
                {
                    if (Kuc == null) return;
                    if (Kuc.Length < 10) return;
                    Limit = (uint)(Kuc[3] << 24 | Kuc[2] << 16 | Kuc[1] << 8 | Kuc[0]);
                    KeyNoCKUC = Kuc[4];
                    KeyVCKUC = Kuc[5];
                    Value = (uint)(Kuc[9] << 24 | Kuc[8] << 16 | Kuc[7] << 8 | Kuc[6]);
                }

				/// <summary>
				/// Produces a 6-byte form: the limit little-endian, then the two key bytes. Value
				/// is not written, and any part of Limit above 32 bits is dropped.
				/// </summary>
				public byte[] ToByteArray() {
					byte[] Kuc = new byte[6];
					Kuc[0] = (byte)Limit; Kuc[1] = (byte)(Limit >> 8); Kuc[2] = (byte)(Limit >> 16); Kuc[3] = (byte)(Limit >> 24);
					Kuc[4] = KeyNoCKUC;
					Kuc[5] = KeyVCKUC;
					return Kuc;
				}
            }

            /// <summary>
            /// Num byte for Cmd_SAM_VerifyMAC and Cmd_SAM_GenerateMAC: a 5-bit count in bits 0 to 4
            /// and a flag in bit 7, so 8 with useMFPTruncation gives 0x88.
            /// </summary>
            public class VerifyGenerateMAC_Num
            {
                private int Num;
                public static implicit operator VerifyGenerateMAC_Num(byte Num) { VerifyGenerateMAC_Num ans = new VerifyGenerateMAC_Num(); ans.Num = Num; return ans; }
                public static implicit operator byte(VerifyGenerateMAC_Num Num) { return (byte)Num.Num; }

                /* input options as [byte.bit] */
                public bool useMFPTruncation
                {
                    get { if (0x80 == (Num & 0x80)) return true; else return false; }
                    set { if (value) { Num |= 0x80; } else { Num &= ~0x80; } }
                }
                /**< 128: For modes PH_HAL_SAMAV2_BUFFERED_LAST, PH_HAL_SAMAV2_NON_BUFFERED, PH_HAL_SAMAV2_IMMEDIATE
                                               use MFP truncation (MAC verification), for modes PH_HAL_SAMAV2_BUFFERED_FIRST, PH_HAL_SAMAV2_BUFFERED_CONT
                                               same as PH_HAL_SAMAV2_VERIFYGENERATE_MAC_NUM_02 */
                public byte numMACBytes
                {
                    get { return (byte)(Num & 0x1f); }
                    // value & 0x1f keeps only the low five bits, so 33 becomes 1; counts above 31
                    // wrap rather than fail.
                    set { Num &= ~0x1f; Num |= (byte)(value & 0x1f); }
                }
                /**< 8.4: 0: number of tx bytes to TX not included in MAC,  max 2 byte size, 2: first two bytes of TX buffer not included in MAC, 31: last 31 bytes of TX buffer not included in MAC */
            }
            
            /// <summary>
            /// Crypto byte for Cmd_SAM_DumpSecretKey; setting both flags gives 0x03.
            /// </summary>
            public class DumpSecretKey_Crypto
            {
                private int crypto;
                public static implicit operator DumpSecretKey_Crypto(byte crypto) { DumpSecretKey_Crypto ans = new DumpSecretKey_Crypto(); ans.crypto = crypto; return ans; }
                public static implicit operator byte(DumpSecretKey_Crypto crypto) { return (byte)crypto.crypto; }

                /* input options as [byte.bit] */
                public bool encryptedDump
                {
                    get { if (0x01 == (crypto & 0x01)) return true; else return false; }
                    set { if (value) { crypto |= 0x01; } else { crypto &= ~0x01; } }
                }
                /**< 0.0: If selected, encrypted dump */
                public bool diversifiedDump
                {
                    get { if (0x02 == (crypto & 0x02)) return true; else return false; }
                    set { if (value) { crypto |= 0x02; } else { crypto &= ~0x02; } }
                }
                /**< 0.1: If selected, dump diversified key */
            }
            
            /// <summary>
            /// Uses the same buffering encoding as PKI_GenerateHash_Option and is passed by
            /// Cmd_SAM_DecipherData; withEncDataLength is bit 2.
            /// </summary>
            public class DecipherData_Option
            {
                /* input options as [byte.bit] */
                private int Option;
                public static implicit operator DecipherData_Option(int Option) { DecipherData_Option ans = new DecipherData_Option(); ans.Option = Option; return ans; }
                /// <summary>
                /// Writes bits 15 and 14 from the buffering flags into the stored value, as the
                /// other buffering options do; setBufferLast alone gives 0x4000.
                /// </summary>
                public static implicit operator int(DecipherData_Option Option) {
                    Option.Option &= ~(int)((1 << 14) | (1 << 15));
                    if (Option.first) Option.Option |= (1 << 15);
                    else if (Option.cont) Option.Option |= (1 << 15) | (1 << 14);
                    else if (Option.last) Option.Option |= (1 << 14);
                    return Option.Option;
                }

                public bool setTXChaining
                {
                    get { if (0x0001 == (Option & 0x0001)) return true; else return false; }
                    set { if (value) Option |= 0x0001; else Option &= ~0x0001; }
                }
                /**< 0.0: enable buffer chaining for TX (max. 32K), can be finished and processed by PN512 only with setRXChaining */
                public bool setRXChaining
                {
                    get { if (0x0002 == (Option & 0x0002)) return true; else return false; }
                    set { if (value) Option |= 0x0002; else Option &= ~0x0002; }
                }
                /**< 0.1: enable buffer chaining for RX (256 bytes maximum) */
                private bool first, cont, last;
                public bool setBufferFirst
                {
                    get { return first; }
                    set { first = value; if (value) { cont = last = false; } }
                }
                /**< Buffering: First */
                public bool setBufferCont
                {
                    get { return cont; }
                    set { cont = value; if (value) { first = last = false; } }
                }
                /**< Buffering: Cont */
                public bool setBufferLast
                {
                    get { return last; }
                    set { last = value; if (value) { first = cont = false; } }
                }
                /**< Buffering: Last */
                public bool withEncDataLength
                {
                    get { if (0x0004 == (Option & 0x0004)) return true; else return false; }
                    set { if (value) Option |= 0x0004; else Option &= ~0x0004; }
                }
                /**< 0.2: If selected, the 3-byte encrypted data length is pre-pended to the data input */
            }
            
            /// <summary>
            /// Holds the buffering stage in bits 15 and 14 plus a two-bit command/response selector
            /// in bits 2 and 3, for Cmd_SAM_CombinedReadMfp and Cmd_SAM_CombinedWriteMfp.
            /// </summary>
            public class CombinedReadWriteMfp_Option
            {
                private int Option;
                public static implicit operator CombinedReadWriteMfp_Option(int Option) { CombinedReadWriteMfp_Option ans = new CombinedReadWriteMfp_Option(); ans.Option = Option; return ans; }
                /// <summary>
                /// setBufferFirst with command_response gives 0x0008 | 0x8000 = 0x8008; as in the
                /// other buffering options, the stage bits of an int-built value are cleared here
                /// unless a flag is set.
                /// </summary>
                public static implicit operator int(CombinedReadWriteMfp_Option Option) {
                    Option.Option &= ~(int)((1 << 14) | (1 << 15));
                    if (Option.first) Option.Option |= (1 << 15);
				    else if (Option.cont) Option.Option |= (1 << 15) | (1 << 14);
                    else if (Option.last) Option.Option |= (1 << 14);
                    return Option.Option;
                }

                private bool first, cont, last;
                public bool setBufferFirst
                {
                    get { return first; }
                    set { first = value; if (value) { cont = last = false; } }
                }
                /**< Buffering: First */
                public bool setBufferCont
                {
                    get { return cont; }
                    set { cont = value; if (value) { first = last = false; } }
                }
                /**< Buffering: Cont */
                public bool setBufferLast
                {
                    get { return last; }
                    set { last = value; if (value) { first = cont = false; } }
                }
                /**< Buffering: Last */

                public enum CmdResp : byte
                {
                    command = (byte)(0U << 2),
                    response = (byte)(1U << 2),
                    command_response = (byte)(2U << 2)
                }

                public CmdResp commandResponse
                {
                    // Returns bits 2 and 3 without shifting, which matches CmdResp because its
                    // values are already shifted left by 2.
                    get { return (CmdResp)(Option & (3 << 2)); }
                    set { Option &= ~(3 << 2); Option |= (int)value; }
                }
                /**< Option as [byte.bit]: combined command/response */
            }
            
            /// <summary>
            /// One card's reply from Cmd_X_ISO14443_3_ActivateIdle: two ATQA bytes, the SAK, and a
            /// UID whose length the reply states.
            /// </summary>
            public struct ActivateIdleParams
            {
                public byte[] Atqa;
                public byte Sak;
                public byte[] Uid;
            }
            
            /// <summary>
            /// Option byte for Cmd_PKI_GenerateKeyPair; bit 0 is the only named bit.
            /// </summary>
            public class PKIGenerateKey_Option
            {
                private int Option;
                public static implicit operator PKIGenerateKey_Option(byte Option) { PKIGenerateKey_Option ans = new PKIGenerateKey_Option(); ans.Option = Option; return ans; }
                public static implicit operator byte(PKIGenerateKey_Option Option) { return (byte)Option.Option; }

                public bool fixedExponent
                {
                    get { if (0x01 == (Option & 0x01)) return true; else return false; }
                    set { if (value) Option |= 0x01; else Option &= ~0x01; }
                }
                /**< 0:  fixed exponent, default: varying exponent. Only used in Import with Crypto enabled for KeyPair Checking */
            }
            
            /// <summary>
            /// Option byte for Cmd_SAM_AuthenticateMfp_Part1 and Cmd_MfpAuthenticate: two flags in
            /// bits 0 and 1 and a two-bit KDF selector in bits 2 and 3.
            /// </summary>
            public class AuthenticateMFP_Option
            {
                private int Option;
                public static implicit operator AuthenticateMFP_Option(byte Option) { AuthenticateMFP_Option ans = new AuthenticateMFP_Option(); ans.Option = Option; return ans; }
                public static implicit operator byte(AuthenticateMFP_Option Option) { return (byte)Option.Option; }

                /* Mifare PLUS authentication options */
                public bool authenticateFirst
                {
                    get { if (0x01 == (Option & 0x01)) return true; else return false; }
                    set { if (value) Option |= 0x01; else Option &= ~0x01; }
                }
                /**< Include authentication command at start of command */
                public bool mifareEnciphered
                {
                    get { if (0x02 == (Option & 0x02)) return true; else return false; }
                    set { if (value) Option |= 0x02; else Option &= ~0x02; }
                }
                /**< Mifare with enciphered sequence option: If ACT3=1 ENC(RndC,SK) else RndA must be enciphered, answer PCD RndB enciphered */
                public enum KDF : byte
                {
                    NO_KDF = 0,                           /**< No KDF */
                    SL2_KDF = 0x01,                       /**< ACT1=1&ACT2=0 */
                    SL3_KDF = 0x03,                       /**< ACT1=0&ACT2=1 */
                }
                public KDF kdf
                {
                    // Shifts bits 2 and 3 down to read the KDF and up to write it, so
                    // authenticateFirst with SL3_KDF gives 0x01 | (0x03 << 2) = 0x0D.
                    get { return (KDF)((Option & (0x03 << 2)) >> 2); }
                    set { Option &= ~(0x03 << 2); Option |= ((byte)value << 2); }
                }
            }
            
            /// <summary>
            /// Crypto byte for Cmd_SAM_DumpSessionKey: bit 0 is a flag and bits 1 and 2 select the
            /// logical channel.
            /// </summary>
            public class DumpSessionKey_Crypto
            {
                private int Crypto;
                public static implicit operator DumpSessionKey_Crypto(byte Crypto) { DumpSessionKey_Crypto ans = new DumpSessionKey_Crypto(); ans.Crypto = Crypto; return ans; }
                public static implicit operator byte(DumpSessionKey_Crypto Crypto) { return (byte)Crypto.Crypto; }

                /* bit password protected additionally as [Byte.Bit] */
                public bool encrypt
                {
                    get { if (0x01 == (Crypto & 0x01)) return true; else return false; }
                    set { if (value) Crypto |= 0x01; else Crypto &= ~0x01; }
                }
                /**< 0b: Encrypt or decrypt channel */
                public byte logicalChannelNo
                {
                    get { return (byte)((Crypto & 0x06) >> 1); }
                    // The channel is masked to two bits and shifted up by one, so channel 2 with
                    // encrypt gives 0x01 | 0x04 = 0x05, and channel 5 is stored as channel 1.
                    set { Crypto &= ~0x06; Crypto |= (byte)((value & 0x03) << 1); }
                }
                /**< 1 ... 2b: Select which logical channel should be dumped. */
	        }

            /// <summary>
            /// General option word for most buffered or chained commands: TX and RX chaining in
            /// bits 0 and 1 and the buffering stage in bits 15 and 14. The stage is written when
            /// the object is converted to int, and the calling method then narrows the result to
            /// ushort.
            /// </summary>
            public class Buffering_Option
            {
                /* input options as [byte.bit] */
                private int Option;
                public static implicit operator Buffering_Option(int Option) { Buffering_Option ans = new Buffering_Option(); ans.Option = Option; return ans; }
                /// <summary>
                /// A value built from an int does not set the stage flags, so any bits 14 and 15 it
                /// carries are cleared here; set the stage through setBufferFirst, setBufferCont or
                /// setBufferLast instead. setRXChaining with setBufferLast gives 0x0002 | 0x4000 =
                /// 0x4002.
                /// </summary>
                public static implicit operator int(Buffering_Option Option) {
                    Option.Option &= ~(int)((1 << 14) | (1 << 15));
                    if (Option.first) Option.Option |= (1 << 15);
                    else if (Option.cont) Option.Option |= (1 << 15) | (1 << 14);
                    else if (Option.last) Option.Option |= (1 << 14);
                    return Option.Option;
                }

                public bool setTXChaining
                {
                    get { if (0x01 == (Option & 0x01)) return true; else return false; }
                    set { if (value) Option |= 0x01; else Option &= ~0x01; }
                }
                /**< 0.0: enable buffer chaining for TX (max. 32K), can be finished and processed by PN512 only with setRXChaining */
                public bool setRXChaining
                {
                    get { if (0x02 == (Option & 0x02)) return true; else return false; }
                    set { if (value) Option |= 0x02; else Option &= ~0x02; }
                }
                /**< 0.1: enable buffer chaining for RX (256 bytes maximum) */
                private bool first, cont, last;
                public bool setBufferFirst
                {
                    get { return first; }
                    set { first = value; if (value) { cont = last = false; } }
                }
                /**< Buffering: First */
                public bool setBufferCont
                {
                    get { return cont; }
                    set { cont = value; if (value) { first = last = false; } }
                }
                /**< Buffering: Cont */
                public bool setBufferLast
                {
                    get { return last; }
                    set { last = value; if (value) { first = cont = false; } }
                }
                /**< Buffering: Last */
            }
            
            /// <summary>
            /// Passed by reference to the native functions, so field order, field sizes and the
            /// 1-byte packing must match the native parameter block exactly. Init passes
            /// Marshal.SizeOf of this struct as its size. The fixed-size buffers keep all data
            /// inline, which is why the struct is unsafe.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public unsafe struct DataParams_t
            {
                public ushort wId;           /**< Layer ID for this component, NEVER MODIFY! */
                public IntPtr pBalDataParams; /**< Pointer to BAL datastructure. */
                public IntPtr pReaderHalDataParams; /**< Pointer to PN512 HAL datastructure. */
                public IntPtr pKeyStoreDataParams;
                public IntPtr pENCCryptoDataParams;
                public IntPtr pMACCryptoDataParams;
                public IntPtr pCryptoRngDataParams;
                public uint Cmd_Ctr;
                public byte bHostMode;
                public byte bAuthType;
                /// <summary>
                /// The declared lengths of the fixed buffers are part of the native layout and must
                /// not change on their own.
                /// </summary>
                public fixed byte bPendingEncCmdData[16];
                public byte bPendingEncCmdDataLength;
                public fixed byte bPendingCmdIv[16];
                public fixed byte bPendingMacCmdData[16];
                public byte bPendingMacCmdDataLength;
                public fixed byte bPendingCmdMac[16];
                public fixed byte bPendingMacRespData[16];
                public byte bPendingMacRespDataLength;
                public fixed byte bPendingRespMac[16];
                public fixed byte bPendingRespIv[16];
                public fixed byte bPendingRespData[16];
                public byte bPendingRespDataLength;
                public byte bCmdSM;
                public byte bRespSM;
                public byte bCommandChaining;
                public byte bResponseChaining;
                public fixed byte bUid[7];
                public byte bMasterKeyCmacMode;
                public byte bChangeEntryPlain;
                public byte bOpMode;                      /**< holds the parameter which operation mode is used */
                public byte bLogicalChannel;
                /// <summary>
                /// Both Init overloads pass the native init call the address of a pinned managed
                /// array for this buffer, so that array stays pinned through the GCHandle fields
                /// for as long as the instance lives.
                /// </summary>
                public IntPtr pTxBuffer;                  /**< Pointer to transmit buffer, this buffer should
                                                   include the space for PCB byte and the (2-byte)CRC if PCB and CRC are applicable for an interface.
                                                   The higher layer should take care for this */

                public ushort wTxBufSize;                 /**< Transmit buffer size, set by the higher layer. */

                public ushort wTxBufLen;                  /**< length of current transmit buffer */

                public ushort wTxBufLen_Cmd;                       /**< total length of uncrypted but (for Single blocks) cmac extended data to transmit to card */

                public IntPtr pRxBuffer;                  /**< Pointer to receive buffer, this is the buffer exposed to the user could
                                                   and could include the PCB byte and CRC bytes if applicable for a particular interface.
                                                   The higher layer needs to process them correctly */

                public ushort wRxBufSize;                 /**< Receive buffer size, set by the higher layer. */

                public ushort wRxBufLen;                  /**< length of current receive buffer */

                public ushort wRxBufStartPos;                      /**< Start position in the receive buffer for the next received data, used in case of chaining */

                public ushort wTxBufStartPos;                      /**< used in case of MIFARE Plus Authenticate, start position for enciphering random pcd in buffer */
                /// <summary>
                /// The length 15 equals SHADOW_COUNT.
                /// </summary>
                public fixed ushort wCfgShadow[15];
                public byte bCardType;
                public byte bTimeoutUnit;
                public ushort wFieldOffTime;
                public ushort wFieldRecoveryTime;
                public ushort wAdditionalInfo;
                public ushort wTimingMode;
                public uint dwTimingUs;

                public byte bMifareCryptoDisabled;

                public byte b2K3DESEncOption;

                public byte bRfResetAfterTo;

                public byte bDisableNonXCfgMapping;

                public ushort wFdtPc;
            }

            /// <summary>
            /// Update mask for Cmd_SAM_ChangeKeyEntry, from bit 7 down to bit 0; updating versions
            /// A and B plus the settings gives 0x80 | 0x40 | 0x02 = 0xC2. keyVersionsSentSeparately
            /// matches the KeyEntry.ToByteArray argument of the same name, which decides whether
            /// versions are written at bytes 57 to 59.
            /// </summary>
            public class ChangeKeyEntry_ProMas
            {
                private int promas = 0;
                public static implicit operator ChangeKeyEntry_ProMas(byte promas) { ChangeKeyEntry_ProMas ans = new ChangeKeyEntry_ProMas(); ans.promas = promas; return ans; }
                public static implicit operator byte(ChangeKeyEntry_ProMas promas) { return (byte)promas.promas; }

                /* input options as [byte.bit] */
                public bool updateKeyVa
                {
                    get { if (0x80 == (promas & 0x80)) return true; else return false; }
                    set { if (value) promas |= 0x80; else promas &= ~0x80; }
                }
                /**< 7.7 Update Key Version Key A */
                public bool updateKeyVb
                {
                    get { if (0x40 == (promas & 0x40)) return true; else return false; }
                    set { if (value) promas |= 0x40; else promas &= ~0x40; }
                }
                /**< 7.6 Update Key Version Key B */
                public bool updateKeyVc
                {
                    get { if (0x20 == (promas & 0x20)) return true; else return false; }
                    set { if (value) promas |= 0x20; else promas &= ~0x20; }
                }
                /**< 7.5 ONLY DES/3DES Update Key Version Key c */
                public bool updateDFAid_DFKeyNo
                {
                    get { if (0x10 == (promas & 0x10)) return true; else return false; }
                    set { if (value) promas |= 0x10; else promas &= ~0x10; }
                }
                /**< 7.4 Update AID for this DesFire key (required if later used with authentication AV2 or "HW Change Key")*/
                public bool updateKeyNoCEK_KeyVCEK
                {
                    get { if (0x08 == (promas & 0x08)) return true; else return false; }
                    set { if (value) promas |= 0x08; else promas &= ~0x08; }
                }
                /**< 7.3 Update Key Version and KeyNo for Offline changes (refer to KUC entries) */
                public bool updateRefNoKUC
                {
                    get { if (0x04 == (promas & 0x04)) return true; else return false; }
                    set { if (value) promas |= 0x04; else promas &= ~0x04; }
                }
                /**< 7.2 Update KUC for offline changes (value of 0xFF is invalid) */
                public bool updateSET_ExtSET
                {
                    get { if (0x02 == (promas & 0x02)) return true; else return false; }
                    set { if (value) promas |= 0x02; else promas &= ~0x02; }
                }
                /**<7.1 Update Key Settings*/
                public bool keyVersionsSentSeparately
                {
                    get { if (0x01 == (promas & 0x01)) return true; else return false; }
                    set { if (value) promas |= 0x01; else promas &= ~0x01; }
                }
                /**<7.0 ONLY DES/3DES - Indicate Version A, B, C are separately sent and not in Key Set */
            }

            /// <summary>
            /// Option byte for Cmd_SAM_AuthenticateMifare_Part1; bit 0 is the only named bit.
            /// </summary>
            public class AuthenticateMifare_Option
            {
                private int Option;
                public static implicit operator AuthenticateMifare_Option(byte Option) { AuthenticateMifare_Option ans = new AuthenticateMifare_Option(); ans.Option = Option; return ans; }
                public static implicit operator byte(AuthenticateMifare_Option Option) { return (byte)Option.Option; }

                public bool useKeyDiversification
                {
                    get { if (0x01 == (Option & 0x01)) return true; else return false; }
                    set { if (value) Option |= 0x01; else Option &= ~0x01; }
                }
                /**< Key Diversification according to AN10922*/
            }

            /// <summary>
            /// Cfg byte for Cmd_SAM_ChangeKeyPICC: a 3-bit key number in bits 0 to 2 and a flag in
            /// bit 4.
            /// </summary>
            public class ChangeKeyPICC_Cfg
            {
                private int Cfg;
                public static implicit operator ChangeKeyPICC_Cfg(byte Cfg) { ChangeKeyPICC_Cfg ans = new ChangeKeyPICC_Cfg(); ans.Cfg = Cfg; return ans; }
                public static implicit operator byte(ChangeKeyPICC_Cfg Cfg) { return (byte)Cfg.Cfg; }

                public byte desfireKeyNo
                {
                    get { return (byte)(Cfg & 0x07); }
                    // Masks the key number to three bits, so 9 is stored as 1; changeMasterKey
                    // with key 2 gives 0x12.
                    set { Cfg &= ~0x07; Cfg |= (byte)(value & 0x07); }
                }
                /**< 0..2: DESfire keyNo*/
                public bool changeMasterKey
                {
                    get { if (0x10 == (Cfg & 0x10)) return true; else return false; }
                    set { if (value) Cfg |= 0x10; else Cfg &= ~0x10; }
                }
                /**< 4: If selected, PICC Master key will be changed*/
            }
            /* input options as [byte.bit] */
            public class DESFireChangeKeyPICC_Cfg
            {
                /// <summary>
                /// Same layout as ChangeKeyPICC_Cfg plus bit 6, for Cmd_DESFireChangeKeyPICC; key 1
                /// with useISO7816_4_APDU gives 0x41.
                /// </summary>
                private int Cfg;
                public static implicit operator DESFireChangeKeyPICC_Cfg(byte Cfg) { DESFireChangeKeyPICC_Cfg ans = new DESFireChangeKeyPICC_Cfg(); ans.Cfg = Cfg; return ans; }
                public static implicit operator byte(DESFireChangeKeyPICC_Cfg Cfg) { return (byte)Cfg.Cfg; }

                public byte desfireKeyNo
                {
                    get { return (byte)(Cfg & 0x07); }
                    set { Cfg &= ~0x07; Cfg |= (byte)(value & 0x07); }
                }
                /**< 0..2: DESfire keyNo */
                public bool changeMasterKey
                {
                    get { if (0x10 == (Cfg & 0x10)) return true; else return false; }
                    set { if (value) Cfg |= 0x10; else Cfg &= ~0x10; }
                }
                /**< 4: If selected, PICC Master key will be changed */
                public bool useISO7816_4_APDU
                {
                    get { if (0x40 == (Cfg & 0x40)) return true; else return false; }
                    set { if (value) Cfg |= 0x40; else Cfg &= ~0x40; }
                }
                /**< 6: If selected, MIFARE DESFire PICC will use ISO7816-4 APDUs instead of MIFARE DESFire native commands */
            }
            
            /// <summary>
            /// Crypto byte for Cmd_DESFireReadX and Cmd_DESFireWriteX: a 4-bit offset in bits 0 to
            /// 3 and a 2-bit mode in bits 4 and 5.
            /// </summary>
            public class DESFireReadWriteX_Crypto
            {
                private int Option;
                public static implicit operator DESFireReadWriteX_Crypto(byte Option) { DESFireReadWriteX_Crypto ans = new DESFireReadWriteX_Crypto(); ans.Option = Option; return ans; }
                public static implicit operator byte(DESFireReadWriteX_Crypto Option) { return (byte)Option.Option; }

                /* input options as [byte.bit] */
                public byte offset
                {
                    get { return (byte)(Option & 0x0f); }
                    set { Option &= ~0x0f; Option |= (byte)(value & 0x0f); }
                }
                /**< 0 ... 3b: Data read / write offset */
                public enum WriteMode : byte
                {
                    plain = (byte)(0x0U),
                    MACed = (byte)(0x1U),
                    encrypted = (byte)(0x3U),
                }
                public WriteMode writeMode
                {
                    // Offset 5 with encrypted mode gives 0x05 | (0x03 << 4) = 0x35; the mode value
                    // 2 is not a named member.
                    get { return (WriteMode)((Option & (0x03 << 4)) >> 4); }
                    set { Option &= ~(0x03 << 4); Option |= ((byte)value << 4); }
                }
                /**< 4 ... 5b: The command is received into a PICC plain, MACed or encrypted manner. */
            }

            /// <summary>
            /// AuthMode byte for the PICC authentication methods. Bit 2 has no property, so the
            /// named flags are 0x01, 0x02, 0x08 and 0x10.
            /// </summary>
            public class AuthenticatePICC_AuthMode
            {
                private int Option;
                public static implicit operator AuthenticatePICC_AuthMode(byte Option) { AuthenticatePICC_AuthMode ans = new AuthenticatePICC_AuthMode(); ans.Option = Option; return ans; }
                public static implicit operator byte(AuthenticatePICC_AuthMode Option) { return (byte)Option.Option; }

                /*use of key diversification desired */
                public bool useDiversification
                {
                    get { if (0x0001 == (Option & 0x0001)) return true; else return false; }
                    set { if (value) Option |= 0x0001; else Option &= ~0x0001; }
                }
                /**< (0): Set for Options PH_HAL_SAMAV2_SELECTIONBYDESFIRE0KEYNO or
                                            PH_HAL_SAMAV2_USEDIVERSIFICATIONDIVERSIFYWITHONEENCROUND of AuthenticatePICC_AuthMode is enabled  */
                public bool selectionByDesfireKeyNo
                {
                    get { if (0x0002 == (Option & 0x0002)) return true; else return false; }
                    set { if (value) Option |= 0x0002; else Option &= ~0x0002; }
                }
                /**< Use native Authneticate AES or ISO Authenticate AES command */
                public bool useOneDiversificationEncRound
                {
                    get { if (0x0008 == (Option & 0x0008)) return true; else return false; }
                    set { if (value) Option |= 0x0008; else Option &= ~0x0008; }
                }
                /**<  Request a diversified Key - Let the PICC do only 1 AES enc. round (DESFire/Mifare)*/
                public bool useNewDiversification
                {
                    get { if (0x0010 == (Option & 0x0010)) return true; else return false; }
                    set { if (value) Option |= 0x0010; else Option &= ~0x0010; }
                }
                /**<  Enables iCLASS support */
            }
            
            /// <summary>
            /// Option byte for Cmd_SAM_ChangeKeyMifare, with four independent flags in bits 0 to 3;
            /// diversifying both keys gives 0x06.
            /// </summary>
            public class ChangeKeyMifare_Option
            {
                private int Option;
                public static implicit operator ChangeKeyMifare_Option(byte Option) { ChangeKeyMifare_Option ans = new ChangeKeyMifare_Option(); ans.Option = Option; return ans; }
                public static implicit operator byte(ChangeKeyMifare_Option Option) { return (byte)Option.Option; }

                /*use of key diversification desired */
                public bool retrieveKey
                {
                    get { if (0x0001 == (Option & 0x0001)) return true; else return false; }
                    set { if (value) Option |= 0x0001; else Option &= ~0x0001; }
                }
                /**< Returns diversified keys rather than using them for key derivation only */
                public bool diversifyKeyA
                {
                    get { if (0x0002 == (Option & 0x0002)) return true; else return false; }
                    set { if (value) Option |= 0x0002; else Option &= ~0x0002; }
                }
                /**< Enable key diversification (key A) */
                public bool diversifyKeyB
                {
                    get { if (0x0004 == (Option & 0x0004)) return true; else return false; }
                    set { if (value) Option |= 0x0004; else Option &= ~0x0004; }
                }
                /**< Enable key diversification (key B) */
                public bool retrieveEncrypted
                {
                    get { if (0x0008 == (Option & 0x0008)) return true; else return false; }
                    set { if (value) Option |= 0x0008; else Option &= ~0x0008; }
                }
                /**< Returns Old key encrypted with current authentication. IF enabled, either KeyVMA, KeyVMB or both should be DIV. */
            }
            
            /// <summary>
            /// AuthMode byte for Cmd_SAM_AuthenticateHost; it goes into the same native parameter
            /// as AuthenticateHost_HostMode.
            /// </summary>
            public class AuthenticateHost_AuthMode
            {
                private int AuthMode;
                public static implicit operator AuthenticateHost_AuthMode(byte AuthMode) { AuthenticateHost_AuthMode ans = new AuthenticateHost_AuthMode(); ans.AuthMode = AuthMode; return ans; }
                public static implicit operator byte(AuthenticateHost_AuthMode AuthMode) { return (byte)AuthMode.AuthMode; }

                /* input options as [byte.bit] */
                public bool useKeyDiversification
                {
                    get { if (0x0001 == (AuthMode & 0x0001)) return true; else return false; }
                    set { if (value) AuthMode |= 0x0001; else AuthMode &= ~0x0001; }
                }
                /**< (0): AV1 or AV2 diversification depending on key type */
                public bool useLCForCMAC
                {
                    get { if (0x0002 == (AuthMode & 0x0002)) return true; else return false; }
                    set { if (value) AuthMode |= 0x0002; else AuthMode &= ~0x0002; }
                }
                /**< CMAC only: Use 0xE1 LOWER, 0x00 UPPER as IV; 0xC1 LOWER, 0x00 UPPER without LC */
                public bool useSecretKey
                {
                    get { if (0x0004 == (AuthMode & 0x0004)) return true; else return false; }
                    set { if (value) AuthMode |= 0x0004; else AuthMode &= ~0x0004; }
                }
                /**<
                * DES only: Only used for 3DES authentication or KDF.
                * Default behavior is to activate single DES by setting left and right half of KeyA and KeyB to identical values.
                * Additionally, the key entries control whether the legacy single DES commands are enabled or should essentially take
                * the behavior of TDEA. \n
                * Although this calling parameter is specific to the choice of host authentication,
                * there is a key entry bit in the extended key settings that ensures usage of COMPLETE secret 3DES keys.
                * Use KeyA and KeyB as secret (3DES only), ignored in AV2 mode
                */
                public bool diversifyDESWithOneEncRound
                {
                    get { if (0x0008 == (AuthMode & 0x0008)) return true; else return false; }
                    set { if (value) AuthMode |= 0x0008; else AuthMode &= ~0x0008; }
                }
                /**< (0): Only 1 encryption round when diversifying a DES/3DES key */
                public bool useNewDiversification
                {
                    get { if (0x0010 == (AuthMode & 0x0010)) return true; else return false; }
                    set { if (value) AuthMode |= 0x0010; else AuthMode &= ~0x0010; }
                }
                /**<  Enables iCLASS support */
            }
            
            /// <summary>
            /// Key compilation byte for Cmd_SAM_ChangeKeyPICC and Cmd_DESFireChangeKeyPICC. Each
            /// property sets exactly one bit, from 0x01 to 0x20, so setting diversifyNewKey and
            /// useNewDiversification gives 0x22.
            /// </summary>
            public class ChangeKeyPICC_KeyCompMeth
            {
                private int KeyCompMeth;
                public static implicit operator ChangeKeyPICC_KeyCompMeth(byte KeyCompMeth) { ChangeKeyPICC_KeyCompMeth ans = new ChangeKeyPICC_KeyCompMeth(); ans.KeyCompMeth = KeyCompMeth; return ans; }
                public static implicit operator byte(ChangeKeyPICC_KeyCompMeth KeyCompMeth) { return (byte)KeyCompMeth.KeyCompMeth; }

                public bool useNewKeyOnly
                {
                    get { if (0x01 == (KeyCompMeth & 0x01)) return true; else return false; }
                    set { if (value) KeyCompMeth |= 0x01; else KeyCompMeth &= ~0x01; }
                }
                /**< 00b: Sent NewKey as is to the PICC */
                public bool diversifyNewKey
                {
                    get { if (0x02 == (KeyCompMeth & 0x02)) return true; else return false; }
                    set { if (value) KeyCompMeth |= 0x02; else KeyCompMeth &= ~0x02; }
                }
                /**< 01b: Sent NewKey diversified based on equally numbered Key (CurrentKey) to the PICC */
                public bool diversifyCurrentKey
                {
                    get { if (0x04 == (KeyCompMeth & 0x04)) return true; else return false; }
                    set { if (value) KeyCompMeth |= 0x04; else KeyCompMeth &= ~0x04; }
                }
                /**< 10b: Sent NewKey XOR OldKey diversified based on DivInput+KeyNoCurrent to the PICC (AV1 default) */
                public bool oneDivEncRoundNewKey
                {
                    get { if (0x08 == (KeyCompMeth & 0x08)) return true; else return false; }
                    set { if (value) KeyCompMeth |= 0x08; else KeyCompMeth &= ~0x08; }
                }
                /**< DES ro 3DES 100b: 1 encrytion round diversification (left and right key part equal), NewKey */
                public bool oneDivEncRoundCurrentKey
                {
                    get { if (0x10 == (KeyCompMeth & 0x10)) return true; else return false; }
                    set { if (value) KeyCompMeth |= 0x10; else KeyCompMeth &= ~0x10; }
                }
                /**< DES ro 3DES 101b: 1 encrytion round diversification (left and right key part equal), CurrentKey */
                public bool useNewDiversification
                {
                    get { if (0x20 == (KeyCompMeth & 0x20)) return true; else return false; }
                    set { if (value) KeyCompMeth |= 0x20; else KeyCompMeth &= ~0x20; }
                }
                /**< DES ro 3DES 011b: Use new CMAC diversification for DES key type */
            }
            
            /// <summary>
            /// Option byte for Cmd_MfRead; bit 0 is the only named bit.
            /// </summary>
            public class MfRead_Option
            {
                private int option;
                public static implicit operator MfRead_Option(byte option) { MfRead_Option ans = new MfRead_Option(); ans.option = option; return ans; }
                public static implicit operator byte(MfRead_Option option) { return (byte)option.option; }

                /* Mifare ul single/multiblock read */
                public bool multiblockRead
                {
                    get { if (0x0001 == (option & 0x0001)) return true; else return false; }
                    set { if (value) option |= 0x0001; else option &= ~0x0001; }
                }
                /**< Multiblock read, only for RC663 */
            }
            
            /// <summary>
            /// Command settings byte for Cmd_MfAuthenticateRead and Cmd_MfAuthenticateWrite.
            /// </summary>
            public class MfAuthenticateReadWrite_CmdSetting
            {
                private int Option;
                public static implicit operator MfAuthenticateReadWrite_CmdSetting(byte Option) { MfAuthenticateReadWrite_CmdSetting ans = new MfAuthenticateReadWrite_CmdSetting(); ans.Option = Option; return ans; }
                public static implicit operator byte(MfAuthenticateReadWrite_CmdSetting Option) { return (byte)Option.Option; }

                public bool keyInformationProvided
                {
                    // This bit is inverted: keyInformationProvided is true while bit 0 is clear,
                    // so a new instance (0) reports true, and setting it false stores 0x01.
                    get { if (0x0001 == (Option & 0x0001)) return false; else return true; }
                    set { if (value) Option &= ~0x0001; else Option |= 0x0001; }
                }
                /**< Blocks to read/write plain */
                public bool useKeyDiversification
                {
                    get { if (0x0002 == (Option & 0x0002)) return true; else return false; }
                    set { if (value) Option |= 0x0002; else Option &= ~0x0002; }
                }
                /**< Key diversification enabled, if HostAuthKey is reside in MF1 SAM */
            }
            
            /// <summary>
            /// Option word for Cmd_MfWrite: two flags in bits 0 and 1 and the buffering stage in
            /// bits 15 and 14, written on conversion as in Buffering_Option; mifareUlWrite with
            /// setBufferFirst gives 0x8001.
            /// </summary>
            public class MfWrite_Option
            {
                private int option;
                public static implicit operator MfWrite_Option(int option) { MfWrite_Option ans = new MfWrite_Option(); ans.option = option; return ans; }
                public static implicit operator int(MfWrite_Option option) {
                    option.option &= ~(int)((1 << 14) | (1 << 15));
                    if (option.first) option.option |= (1 << 15);
                    else if (option.cont) option.option |= (1 << 15) | (1 << 14);
                    else if (option.last) option.option |= (1 << 14);
                    return option.option;
                }

                public bool mifareUlWrite
                {
                    get { if (0x0001 == (option & 0x0001)) return true; else return false; }
                    set { if (value) option |= 0x0001; else option &= ~0x0001; }
                }
                /**< MIFARE UL command */
                public bool multiblockWrite
                {
                    get { if (0x0002 == (option & 0x0002)) return true; else return false; }
                    set { if (value) option |= 0x0002; else option &= ~0x0002; }
                }
                /**< Multiblock write, only for RC663 */
                private bool first, cont, last;
                public bool setBufferFirst
                {
                    get { return first; }
                    set { first = value; if (value) { cont = last = false; } }
                }
                /**< Buffering: First */
                public bool setBufferCont
                {
                    get { return cont; }
                    set { cont = value; if (value) { first = last = false; } }
                }
                /**< Buffering: Cont */
                public bool setBufferLast
                {
                    get { return last; }
                    set { last = value; if (value) { first = cont = false; } }
                }
                /**< Buffering: Last */
            }

            /// <summary>
            /// Option byte for Cmd_MfAuthenticate; bit 0 is the only named bit.
            /// </summary>
            public class MfAuthenticate_Option
            {
                private int option;
                public static implicit operator MfAuthenticate_Option(byte option) { MfAuthenticate_Option ans = new MfAuthenticate_Option(); ans.option = option; return ans; }
                public static implicit operator byte(MfAuthenticate_Option option) { return (byte)option.option; }

                /* Mifare Authentication */
                public bool useKeyDiversification
                {
                    get { if (0x0001 == (option & 0x0001)) return true; else return false; }
                    set { if (value) option |= 0x0001; else option &= ~0x0001; }
                }
                /**< Use key diversification */
            }

            /// <summary>
            /// Bit 0 has no property; the diversification flags are 0x02 and 0x04, so both together
            /// give 0x06.
            /// </summary>
            public class MfChangeKey_KeyCompMeth
            {
                private int option;
                public static implicit operator MfChangeKey_KeyCompMeth(byte option) { MfChangeKey_KeyCompMeth ans = new MfChangeKey_KeyCompMeth(); ans.option = option; return ans; }
                public static implicit operator byte(MfChangeKey_KeyCompMeth option) { return (byte)option.option; }

                /* Mifare Key Diversification */
                public bool diversifyKeyA
                {
                    get { if (0x0002 == (option & 0x0002)) return true; else return false; }
                    set { if (value) option |= 0x0002; else option &= ~0x0002; }
                }
                /**< Use key diversification for KeyA */
                public bool diversifyKeyB
                {
                    get { if (0x0004 == (option & 0x0004)) return true; else return false; }
                    set { if (value) option |= 0x0004; else option &= ~0x0004; }
                }
                /**< Use key diversification for KeyB */
            }

            /// <summary>
            /// Backing array for the first Init overload, which uses it as both the transmit and
            /// the receive buffer; the field keeps it reachable while it is pinned.
            /// </summary>
            private byte[] m_bHalBuffer;
            /// <summary>
            /// Pinning handles whose addresses go to the native init. The arrays must not move
            /// while native code may use those addresses, so each Init frees the old handle before
            /// pinning a new array, and the finaliser frees any handle still held.
            /// </summary>
            private GCHandle m_pTxBuffer;
            private GCHandle m_pRxBuffer;
            /// <summary>
            /// One-element array holding the native parameter block. The constructor pins it, so
            /// ref m_DataParamsInt[0] refers to the same address on every call.
            /// </summary>
            private DataParams_t[] m_DataParamsInt;

            /// <summary>
            /// Each import returns the native 16-bit status, which the wrappers cast to Status_t.
            /// Lengths in these signatures are byte or ushort, so managed lengths are narrowed at
            /// the call sites.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Init(ref DataParams_t pDataParams, ushort wSizeOfDataParams, IntPtr pBalDataParams, IntPtr pReaderHalDataParams, IntPtr pKeyStoreDataParams, IntPtr pCryptoENCDataParams, IntPtr pCryptoMACDataParams, IntPtr pCryptoRngDataParams, byte bOpMode
                , byte bLogicalChannel, IntPtr pTxBuffer, ushort wTxBufSize, IntPtr pRxBuffer, ushort wRxBufSize);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_DetectMode(ref DataParams_t m_pDataParams);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_DisableCrypto(ref DataParams_t pDataParams, ushort wProMas);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_LockUnlock(ref DataParams_t pDataParams, byte bMode, ushort wRdKeyNo, ushort wRdKeyV, byte bSamKeyNo, byte bSamKeyV, byte bUnlockKeyNo, byte bUnlockKeyV, uint bMaxChainBlocks);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_AuthenticateHost(ref DataParams_t pDataParams, byte bAuthType_HostMode, ushort wRdKeyNo, ushort wRdKeyV, byte bSamKeyNo, byte bSamKeyV, byte[] pDivInput, byte bDivInputLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_ActivateOfflineKey(ref DataParams_t pDataParams, byte bKeyNo, byte bKeyV, byte[] pDivInput, byte bDivInputLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_SelectApplication(ref DataParams_t pDataParams, byte[] pDF_Aid);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_LoadInitVector(ref DataParams_t pDataParams, byte[] pInitVector, byte bInitVectorLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_KillAuthentication(ref DataParams_t pDataParams, byte bOption);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_GetChallenge(ref DataParams_t pDataParams, byte bExpL, byte[] pRnd);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_IsoExternalAuthenticate(ref DataParams_t pDataParams, byte bKeyNo, byte bKeyV, byte[] pEncRnd, byte bEncRndLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_IsoInternalAuthenticate(ref DataParams_t pDataParams, byte[] pRPcd2, byte bRPcd2Length, ref IntPtr pEncResp, ref ushort pEncRespLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_GetVersion(ref DataParams_t pDataParams, byte[] pVersion, ref byte pVersionLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_Sleep(ref DataParams_t m_pDataParams);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_ChangeKeyEntry(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bProMas, byte[] bKeyData, byte bKeyDataLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_GetKeyEntry(ref DataParams_t pDataParams, byte bKeyNo, byte[] bKeyEntry, ref byte bKeyEntryLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_ChangeKUCEntry(ref DataParams_t pDataParams, byte bOption, byte bKucNo, byte bProMas, byte[] pKucData, byte KucDataLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_GetKUCEntry(ref DataParams_t pDataParams, byte bKucNo, byte[] pKucEntry);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_DumpSecretKey(ref DataParams_t pDataParams, byte bCrypto, byte bKeyNo, byte bKeyV, byte[] pDivInput, byte bDivInputLength, byte[] pSecretKey, ref byte pSecretKeyLength);
            /// <summary>
            /// Takes two parameter blocks by reference: this instance's block and one for an
            /// optional second instance.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_DumpSessionKey(ref DataParams_t pDataParams, ref DataParams_t pDataParamsEnc, byte bCrypto, byte[] pSessionKey, ref byte pSessionKeyLength);
            
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_DisableKeyEntry(ref DataParams_t pDataParams, byte bKeyNo, byte[] pOfflineCryptogram, byte bCryptogramLength);
            
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_VerifyMAC(ref DataParams_t pDataParams, ushort wOption, byte bNum, byte[] pTxBuffer, byte bTxLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_GenerateMAC(ref DataParams_t pDataParams, ushort wOption, byte bNum, byte[] pTxBuffer, byte bTxLength, ref IntPtr ppRxBuffer, ref ushort pRxLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_DecipherData(ref DataParams_t pDataParams, ushort wOption, byte[] pTxBuffer, ushort bTxLength, byte[] pLenEncInputData, ref IntPtr ppRxBuffer, ref ushort pRxLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_EncipherData(ref DataParams_t pDataParams, ushort wOption, byte[] pTxBuffer, byte bTxLength, byte bOffset, ref IntPtr ppRxBuffer, ref ushort pRxLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_DecipherOfflineData(ref DataParams_t pDataParams, ushort wOption, byte[] pTxBuffer, byte bTxLength, ref IntPtr ppRxBuffer, ref ushort pRxLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_EncipherOfflineData(ref DataParams_t pDataParams, ushort wOption, byte[] pTxBuffer, byte bTxLength, ref IntPtr ppRxBuffer, ref ushort pRxLength);
            
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_PKI_GenerateKeyPair(ref DataParams_t pDataParams, byte bOption, byte bPKI_KeyNo, ushort wPKI_Set, byte bPKI_KeyNoCEK, byte bPKI_KeyVCEK, byte bPKI_RefNoKUC, ushort wPKI_NLen, ushort wPKI_eLen, byte[] pPKI_e);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_PKI_ExportPrivateKey(ref DataParams_t pDataParams, ushort wOption, byte bPKI_KeyNo, ref IntPtr ppRxBuffer, ref ushort pRxLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_PKI_ExportPublicKey(ref DataParams_t pDataParams, ushort wOption, byte bPKI_KeyNo, ref IntPtr ppRxBuffer, ref ushort pRxLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_PKI_SendSignature(ref DataParams_t pDataParams, ref IntPtr ppRxBuffer, ref ushort pRxLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_PKI_UpdateKeyEntries(ref DataParams_t pDataParams, byte bNumberOfKeyEntries, byte bHashingAlg, byte bPKI_KeyNo_Enc, byte bPKI_KeyNo_Sign, byte[] pKeyFrame, ushort wKeyFrameLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_PKI_GenerateSignature(ref DataParams_t pDataParams, byte bHashingAlg, byte bPKI_KeyNo, byte[] pHashMsgData, byte bHashMsgLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_PKI_GenerateHash(ref DataParams_t pDataParams, ushort wOption, byte bHashingAlg, uint dwMsgLength, byte[] pTxBuffer, ushort wTxLength, byte[] pHash, ref byte pHashLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_PKI_VerifySignature(ref DataParams_t pDataParams, byte bPKI_KeyNo, byte bHashingAlg, byte[] pHashData, byte bHashDataLength, byte[] pSignature, ushort wSignatureLength);
            
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_PKI_ImportKey(ref DataParams_t pDataParams, byte bOption, byte bPKI_KeyNo, ushort wPKI_Set, byte bPKI_KeyNoCEK, byte bPKI_KeyVCEK, byte bPKI_RefNoKUC, ushort wPKI_NLen, ushort wPKI_eLen, ushort wPKI_PLen, ushort wPKI_QLen, byte[] pPKI_N, byte[] pPKI_e, byte[] pPKI_P, byte[] pPKI_Q, byte[] pPKI_dP, byte[] pPKI_dQ, byte[] pPKI_iPQ);
            
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_AuthenticateMfp_Part1(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyV, byte[] pRndB, byte[] pDivInput, byte bDivInputLength, byte[] pRndARndB, ref byte pRndARndBLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_AuthenticateMfp_Part2(ref DataParams_t pDataParams, byte[] pEncData, byte bEncDataLength, byte[] pPdCap, byte[] pPcdCap);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_CombinedReadMfp(ref DataParams_t pDataParams, ushort wOption, byte[] pData, byte bDataLength, ref IntPtr ppOutput, ref ushort pOutputLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_CombinedWriteMfp(ref DataParams_t pDataParams, ushort wOption, byte[] pData, byte bDataLength, ref IntPtr ppOutput, ref ushort pOutputLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_ChangeKeyMfp_Part1(ref DataParams_t pDataParams, byte bCmd, ushort wBlockNo, byte bKeyNo, byte bKeyV, byte[] pDivInput, byte bDivInputLength, ref IntPtr ppOutput, ref ushort pOutputLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_ChangeKeyMfp_Part2(ref DataParams_t pDataParams, byte[] pDataIn, byte bDataInLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_VirtualCardSupportMfp(ref DataParams_t pDataParams, ushort wOption, byte[] pData, byte bDataLength, byte[] pPcdCapabilities, byte bPcdCapabilitiesLength, ref IntPtr pSupportedCardInfo, ref ushort pSupportedCardInfoLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_SelectVirtualCardMfp(ref DataParams_t pDataParams, byte bKeyNo, byte bKeyV, byte[] pRndQ, byte[] pDivInput, byte bDivInputLength, byte[] pMac);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_ProximityCheckMfp_Part1(ref DataParams_t pDataParams, byte bKeyNo, byte bKeyV, byte bPpse, byte[] pRndQ, byte[] pDivInput, byte bDivInputLength, byte[] pMac);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_ProximityCheckMfp_Part2(ref DataParams_t pDataParams, byte[] pMac);

            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_AuthenticateMifare_Part1(ref DataParams_t pDataParams, byte bOption, byte[] pUid, byte bKeyNoM, byte bKeyVM, byte bKeyType, byte bBlockNo, byte[] pRndB, byte bDivBlockNo, byte[] pTokenAB);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_AuthenticateMifare_Part2(ref DataParams_t pDataParams, byte[] pTokenAB);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_ChangeKeyMifare(ref DataParams_t pDataParams, byte bOption, byte bKeyNoM, byte bKeyVM_KeyVMA, byte bKeyAorB_KeyVMB, byte[] pAccessConditions, byte[] pUid, byte bDivBlockNo, byte[] pKeyData, ref byte pKeyDataLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_AuthenticatePICC_Part1(ref DataParams_t pDataParams, byte bAuthMode, byte bKeyNo, byte bKeyV, byte[] pEncRndB, byte bEncRndBLength, byte[] pDivInput, byte bDivInpLength, byte[] pEncRndAB, ref byte pEncRndABLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_AuthenticatePICC_Part2(ref DataParams_t pDataParams, byte[] pEncRndA, byte bEncRndALength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_IsoAuthenticatePICC_Part1(ref DataParams_t pDataParams, byte bAuthMode, byte bKeyNo, byte bKeyV, byte[] pRndCard, byte bRndCardLength, byte[] pDivInput, byte bDivInputLength, byte[] pEncData, ref byte pEncDataLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_IsoAuthenticatePICC_Part2(ref DataParams_t pDataParams, byte[] pRnd, byte bRndLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_SAM_ChangeKeyPICC(ref DataParams_t pDataParams, byte bKeyCompMeth, byte bCfg, byte bKeyNoCurrent, byte bKeyVCurrent, byte bKeyNoNew, byte bKeyVNew, byte[] pDivInput, byte bDivInputLength, byte[] pEncStream, ref byte pEncStreamLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_RC_ReadRegister(ref DataParams_t pDataParams, byte[] RegAddress, byte RegAddressLength, byte[] Value);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_RC_WriteRegister(ref DataParams_t pDataParams, byte[] pData, byte bDataLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_RC_RFControl(ref DataParams_t pDataParams, ushort wTime);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_RC_Init(ref DataParams_t pDataParams, byte bLoadReg);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_RC_LoadRegisterValueSet(ref DataParams_t pDataParams, byte bStoreReg, byte[] pData, byte bDataLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_X_ISO14443_3_RequestA_Wakeup(ref DataParams_t pDataParams, byte bReqaWakeupCode, byte[] pAtqa);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_X_ISO14443_3_AnticollisionSelect(ref DataParams_t pDataParams, byte[] pSelCodes, byte bSelCodesLength, ref byte pSak, byte[] pUid, ref byte pUidLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_X_ISO14443_3_ActivateIdle(ref DataParams_t pDataParams, byte bOption, byte bNumCards, ushort wTime, byte[] pAtqaIn, byte[] pSakIn, ref IntPtr ppRxBuffer, ref ushort pRxLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_X_ISO14443_3_ActivateWakeUp(ref DataParams_t pDataParams, byte[] pUid, byte bUidLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_X_ISO14443_3_HaltA(ref DataParams_t m_pDataParams);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_X_ISO14443_3_TransparentExchange(ref DataParams_t pDataParams, byte[] pTxBuffer, byte bTxLength, byte bTxBitLength, ref IntPtr ppRxBuffer, ref ushort pRxLength, ref byte pRxBitLength);

            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_X_ISO14443_4_RATS_PPS(ref DataParams_t pDataParams, byte bCidIn, byte bDsiIn, byte bDriIn, ref byte pCidOut, ref byte pDsiOut, ref byte pDriOut, byte[] pAts);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_X_ISO14443_4_Init(ref DataParams_t pDataParams, byte bCid, byte bDri, byte bDsi, byte bFwi, byte bFsci);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_X_ISO14443_4_Exchange(ref DataParams_t pDataParams, ushort wOption, byte[] pAppDataIn, byte bLenAppData, ref IntPtr ppAppDataOut, ref ushort pAppDataOutLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_X_ISO14443_4_PresenceCheck(ref DataParams_t m_pDataParams);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_X_ISO14443_4_Deselect(ref DataParams_t pDataParams, byte bFreeCID);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_X_ISO14443_4_FreeCid(ref DataParams_t pDataParams, byte[] pCid, byte bCidLength);

            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfAuthenticate(ref DataParams_t pDataParams, byte bOption, byte[] pUid, byte bKeyNoM, byte bKeyVM, byte bKeyType, byte bAuthBlockNo, byte bDivBlockNo);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfRead(ref DataParams_t pDataParams, byte bOption, byte[] pBlocks, byte bBlocksLength, ref IntPtr ppData, ref ushort pDataLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfWrite(ref DataParams_t pDataParams, ushort wOption, byte[] pData, byte bDataLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfValueWrite(ref DataParams_t pDataParams, byte[] pBlocks, byte bBlockLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfIncrement(ref DataParams_t pDataParams, byte[] pBlocks, byte bBlockLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfDecrement(ref DataParams_t pDataParams, byte[] pBlocks, byte bBlockLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfRestore(ref DataParams_t pDataParams, byte[] pBlocks, byte bBlockLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfAuthenticateRead(ref DataParams_t pDataParams, ushort wOption, byte[] pUid, byte bCmdSettings, byte bKeyNoM, byte bKeyVM, byte bKeyType, byte bAuthBlockNo, byte bDivBlockNo, byte[] pBlocks, byte bBlocksLength, ref IntPtr ppData, ref ushort pDataLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfAuthenticateWrite(ref DataParams_t pDataParams, ushort wOption, byte[] pUid, byte bCmdSettings, byte bKeyNoM, byte bKeyVM, byte bKeyType, byte bAuthBlockNo, byte bDivBlockNo, byte[] pBlocks, byte bBlocksLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfChangeKey(ref DataParams_t pDataParams, byte bKeyCompMeth, byte bKeyNoM, byte bKeyVMA, byte bKeyVMB, byte bBlockNo, byte[] pAccessConditions, byte[] pUid, byte bDivBlockNo);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfpWritePerso(ref DataParams_t pDataParams, byte[] pValues, byte bValuesLength, ref byte pPiccReturnCode);

            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfpAuthenticate(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyV, ushort wBlockNo, byte[] pPcdCapsIn, byte bPcdCapsInLength, byte[] pDivInput, byte bDivInputLength, byte[] pPcdCapsOut, byte[] pPdCaps, ref byte pPiccReturnCode);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfpCombinedRead(ref DataParams_t pDataParams, ushort wOption, byte[] pPlainCommand, byte bPlainCommandLength, ref IntPtr pData, ref ushort pDataLength, ref byte pPiccReturnCode);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfpCombinedWrite(ref DataParams_t pDataParams, ushort wOption, byte[] pData, byte bDataLength, ref byte pPiccReturnCode);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfpChangeKey(ref DataParams_t pDataParams, byte bCmd, ushort wBlockNo, byte bKeyNo, byte bKeyV, byte[] pDivInput, byte bDivInputLength, ref byte pPiccReturnCode);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfpProximityCheck(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyV, byte bBlCnt, byte[] pDivInput, byte bDivInputLength, ref byte pPiccReturnCode);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfpVirtualCardSupport(ref DataParams_t pDataParams, ushort wOption, byte[] pData, byte bDataLength, byte[] pPcdCapabilities, byte bPcdCapabilitiesLength, ref IntPtr pSupportedCardInfo, ref ushort pSupportedCardInfoLength, ref byte pPiccReturnCode);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_MfpSelectVirtualCard(ref DataParams_t pDataParams, byte bKeyNo, byte bKeyV, byte[] pIid, byte[] pDivInput, byte bDivInputLength, ref byte pPiccReturnCode);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_DESFireAuthenticatePICC(ref DataParams_t pDataParams, byte bAuthMode, byte bISOMode, byte bDFKeyNo, byte bKeyNo, byte bKeyV, byte[] pDivInput, byte bDivInputLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_DESFireChangeKeyPICC(ref DataParams_t pDataParams, byte bKeyCompMeth, byte bCfg, byte bKeyNoCurrent, byte bKeyVCurrent, byte bKeyNoNew, byte bKeyVNew, byte[] pDivInput, byte bDivInputLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_DESFireWriteX(ref DataParams_t pDataParams, ushort wOption, byte bCrypto, byte[] pData, byte bDataLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_DESFireReadX(ref DataParams_t pDataParams, ushort wOption, byte bCrypto, byte[] pData, byte bDataLength, ref IntPtr ppRxBuffer, ref ushort pRxLength);
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_ULCAuthenticatePICC(ref DataParams_t pDataParams, byte bKeyNo, byte bKeyV, byte[] pDivInput, byte bDivInputLength);
            /// <summary>
            /// Takes the parameter block as a raw IntPtr instead of by reference, unlike the other
            /// imports.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            private static extern ushort phhalHw_SamAV2_Cmd_7816Exchange(IntPtr pDataParams, ushort wOption, byte[] pTxBuffer, ushort wTxLength, ref IntPtr ppRxBuffer, ref ushort pRxLength);

            /// <summary>
            /// Copies a native result buffer into a new managed array, but only when the status is
            /// one of the three success codes and the length is positive. Otherwise it returns
            /// null, so callers get null both for an error and for an empty success.
            /// </summary>
            private byte[] MarshalCopy(Status_t status, IntPtr RxBufferPointer, int length)
            {
                if ((status.Equals(Error_Gen.SUCCESS) ||
                    status.Equals(Error_Gen.SUCCESS_CHAINING) || status.Equals(Error_Gen.SUCCESS_INCOMPLETE_BYTE)) && (length > 0))
                {
                    byte[] data = new byte[length];
                    Marshal.Copy(RxBufferPointer, data, 0, length);
                    return data;
                }
                return null;
            }
            /// <summary>
            /// Reads the data-parameter pointer of each supplied layer, using IntPtr.Zero for any
            /// layer that is null. It then pins a new 261-byte array and gives its address to the
            /// native init as both the transmit and the receive buffer, each sized 261.
            /// </summary>
            public Status_t Init(Bal.Generic pBal, Hal.Generic pReaderHal, KeyStore.Generic pKeyStore, CryptoSym.Generic pENCCrypto, CryptoSym.Generic pMACCrypto, CryptoRng.Generic pCryptoRng,
                OpMode Mode, LogicalChannel Lc)
            {
                IntPtr pBalDataParams = IntPtr.Zero, pReaderHalDataParams = IntPtr.Zero, pKeyStoreDataParams = IntPtr.Zero , pCryptoENCDataParams = IntPtr.Zero, 
                        pCryptoMACDataParams = IntPtr.Zero, pCryptoRngDataParams = IntPtr.Zero;
                if (pBal != null) {
                    pBalDataParams = pBal.m_pDataParams;
                }
                if (pReaderHal != null) {
                    pReaderHalDataParams = pReaderHal.m_pDataParams;
                }
                if (pKeyStore != null) {
                    pKeyStoreDataParams = pKeyStore.m_pDataParams;
                }
                if (pENCCrypto != null) {
                    pCryptoENCDataParams = pENCCrypto.m_pDataParams;
                }
                if (pMACCrypto != null) {
                    pCryptoMACDataParams = pMACCrypto.m_pDataParams;
                }
                if (pCryptoRng != null) {
                    pCryptoRngDataParams = pCryptoRng.m_pDataParams;
                }
                // Freeing the previous handle first lets Init run again without leaving the old
                // array pinned. This overload does not use the receive handle and leaves it as it
                // is.
                if (m_pTxBuffer.IsAllocated)
                {
                    m_pTxBuffer.Free();
                }
                m_bHalBuffer = new byte[261];
                m_pTxBuffer = GCHandle.Alloc(m_bHalBuffer, GCHandleType.Pinned);
                // The struct size comes from Marshal.SizeOf, so it always matches the managed
                // layout of DataParams_t.
                return (Status_t)phhalHw_SamAV2_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pBalDataParams, pReaderHalDataParams, pKeyStoreDataParams, pCryptoENCDataParams, pCryptoMACDataParams, pCryptoRngDataParams, (byte)Mode
                    , (byte)Lc, m_pTxBuffer.AddrOfPinnedObject(), (ushort)m_bHalBuffer.Length, m_pTxBuffer.AddrOfPinnedObject(), (ushort)m_bHalBuffer.Length);
            }
            /// <summary>
            /// Works like the other overload, but with separate caller-supplied arrays and sizes,
            /// and wDataParamSize replaces the computed struct size. The sizes are passed as given,
            /// so each should not exceed its array's length, because only the array itself is
            /// pinned.
            /// </summary>
            public Status_t Init(int wDataParamSize, Bal.Generic pBal, Hal.Generic pReaderHal, KeyStore.Generic pKeyStore, CryptoSym.Generic pENCCrypto, CryptoSym.Generic pMACCrypto, CryptoRng.Generic pCryptoRng,
                OpMode Mode, LogicalChannel Lc, int wTxBufferSize, byte[] bTxBuffer, int wRxBufferSize, byte[] bRxBuffer)
            {
                IntPtr pBalDataParams = IntPtr.Zero, pReaderHalDataParams = IntPtr.Zero, pKeyStoreDataParams = IntPtr.Zero, pCryptoENCDataParams = IntPtr.Zero,
                        pCryptoMACDataParams = IntPtr.Zero, pCryptoRngDataParams = IntPtr.Zero;
                if (pBal != null) {
                    pBalDataParams = pBal.m_pDataParams;
                }
                if (pReaderHal != null) {
                    pReaderHalDataParams = pReaderHal.m_pDataParams;
                }
                if (pKeyStore != null) {
                    pKeyStoreDataParams = pKeyStore.m_pDataParams;
                }
                if (pENCCrypto != null) {
                    pCryptoENCDataParams = pENCCrypto.m_pDataParams;
                }
                if (pMACCrypto != null) {
                    pCryptoMACDataParams = pMACCrypto.m_pDataParams;
                }
                if (pCryptoRng != null) {
                    pCryptoRngDataParams = pCryptoRng.m_pDataParams;
                }
                if (m_pTxBuffer.IsAllocated)
                {
                    m_pTxBuffer.Free();
                }
                // Both old handles are freed before the new arrays are pinned, so a repeated Init
                // leaves no earlier array pinned.
                if (m_pRxBuffer.IsAllocated)
                {
                    m_pRxBuffer.Free();
                }
                m_pTxBuffer = GCHandle.Alloc(bTxBuffer, GCHandleType.Pinned);
                m_pRxBuffer = GCHandle.Alloc(bRxBuffer, GCHandleType.Pinned);
                return (Status_t)phhalHw_SamAV2_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize, pBalDataParams, pReaderHalDataParams, pKeyStoreDataParams, pCryptoENCDataParams, pCryptoMACDataParams, pCryptoRngDataParams, (byte)Mode
                    , (byte)Lc, m_pTxBuffer.AddrOfPinnedObject(), (ushort)wTxBufferSize, m_pRxBuffer.AddrOfPinnedObject(), (ushort)wRxBufferSize);
            }
            /// <summary>
            /// Works on the parameter block that Init filled; before Init, every field of the block
            /// is zero.
            /// </summary>
            public Status_t DetectMode()
            {
                return (Status_t)phhalHw_SamAV2_DetectMode(ref m_DataParamsInt[0]);
            }
            /// <summary>
            /// Casts this class's Config to the base configuration type and forwards to the base
            /// implementation, so the 0xE000-range keys go through the same path as the base keys.
            /// </summary>
            public Status_t SetConfig(Config wConfig, int wValue)
            {
                return base.SetConfig((BraviNor.Hal.Config)wConfig, wValue);
            }
            public Status_t GetConfig(Config wConfig, out int pValue)
            {
                return base.GetConfig((BraviNor.Hal.Config)wConfig, out pValue);
            }
            /// <summary>
            /// The mask is narrowed to ushort, which keeps bits 0 to 15, so all of the disable bits
            /// 11 to 15 reach the native call.
            /// </summary>
            public Status_t Cmd_SAM_DisableCrypto(DisableCrypto_ProMas ProMas)
            {
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_DisableCrypto(ref m_DataParamsInt[0], (ushort)(int)ProMas);
            }
            /// <summary>
            /// Key numbers and versions are narrowed to ushort and MaxChainBlocks to uint, so
            /// larger values wrap.
            /// </summary>
            public Status_t Cmd_SAM_LockUnlock(LockUnlock_Mode Mode, int RdKeyNo, int RdKeyV, byte SamKeyNo, byte SamKeyV, byte UnlockKeyNo, byte UnlockKeyV, long MaxChainBlocks)
            {
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_LockUnlock(ref m_DataParamsInt[0], (byte)Mode, (ushort)RdKeyNo, (ushort)RdKeyV, SamKeyNo, SamKeyV, UnlockKeyNo, UnlockKeyV, (uint)MaxChainBlocks);
            }
            public Status_t Cmd_SAM_AuthenticateHost(AuthenticateHost_AuthMode AuthMode, int RdKeyNo, int RdKeyV, byte SamKeyNo, byte SamKeyV, byte[] DivInput)
            {
                // The ref local points at the pinned array element, so the native call updates the
                // stored block rather than a copy.
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                // Optional array lengths are computed null-safely here and in most methods below:
                // a null DivInput goes as null with length 0. Lengths pass through a byte cast, so
                // a 256-byte input would be sent with length 0.
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_AuthenticateHost(ref m_DataParams, (byte)AuthMode, (ushort)RdKeyNo, (ushort)RdKeyV, SamKeyNo, SamKeyV, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length));
            }
            /// <summary>
            /// Makes the same native call as the other overload; the HostMode enum is cast into the
            /// same byte parameter.
            /// </summary>
            public Status_t Cmd_SAM_AuthenticateHost(AuthenticateHost_HostMode HostMode, int RdKeyNo, int RdKeyV, byte SamKeyNo, byte SamKeyV, byte[] DivInput)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_AuthenticateHost(ref m_DataParams, (byte)HostMode, (ushort)RdKeyNo, (ushort)RdKeyV, SamKeyNo, SamKeyV, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length));
            }
            public Status_t Cmd_SAM_ActivateOfflineKey(byte KeyNo, byte KeyV, byte[] DivInput)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_ActivateOfflineKey(ref m_DataParams, KeyNo, KeyV, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length));
            }
            /// <summary>
            /// Rejects a null AID, or one that is not exactly 3 bytes, with INVALID_DATA_PARAMS and
            /// makes no native call.
            /// </summary>
            public Status_t Cmd_SAM_SelectApplication(byte[] DF_Aid)
            {
                if (DF_Aid != null && DF_Aid.Length == 3) {
                    return (Status_t)phhalHw_SamAV2_Cmd_SAM_SelectApplication(ref m_DataParamsInt[0], DF_Aid);
                }
                else {
                    return new Status_t(Error_CompCode.HAL, Error_Param.INVALID_DATA_PARAMS);
                }
            }
            public Status_t Cmd_SAM_LoadInitVector(byte[] InitVector)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_LoadInitVector(ref m_DataParams, InitVector, (byte)(InitVector == null ? 0 : InitVector.Length));
            }
            public Status_t Cmd_SAM_KillAuthentication(KillAuthentication_Option Option)
            {
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_KillAuthentication(ref m_DataParamsInt[0], (byte)Option);
            }
            /// <summary>
            /// Rnd is sized to ExpL before the call and never trimmed, so it is ExpL bytes long
            /// whatever the status.
            /// </summary>
            public Status_t Cmd_SAM_GetChallenge(byte ExpL, out byte[] Rnd)
            {
                Rnd = new byte[ExpL];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_GetChallenge(ref m_DataParamsInt[0], ExpL, Rnd);
            }
            public Status_t Cmd_SAM_IsoExternalAuthenticate(byte KeyNo, byte KeyV, byte[] EncRnd)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_IsoExternalAuthenticate(ref m_DataParams, KeyNo, KeyV, EncRnd, (byte)(EncRnd == null ? 0 : EncRnd.Length));
            }
            /// <summary>
            /// The native call returns a pointer and a length instead of filling an array;
            /// MarshalCopy turns them into a managed copy, which is null unless the status is a
            /// success code.
            /// </summary>
            public Status_t Cmd_SAM_IsoInternalAuthenticate(byte[] RPcd2, out byte[] pEncResp)
            {
                Status_t status;
                ushort wEncRespLength = 0;
                IntPtr pEncRespPointer = IntPtr.Zero;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_IsoInternalAuthenticate(ref m_DataParams, RPcd2, (byte)(RPcd2 == null ? 0 : RPcd2.Length), ref pEncRespPointer, ref wEncRespLength);
                pEncResp = MarshalCopy(status, pEncRespPointer, wEncRespLength);
                return status;
            }
            /// <summary>
            /// Gives the native call a 31-byte array and trims it to the reported length whatever
            /// the status; if the length stays 0, the result is an empty array.
            /// </summary>
            public Status_t Cmd_SAM_GetVersion(out byte[] Version)
            {
                Version = new byte[31];
                Status_t status;
                byte bVersionLength = 0;
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_GetVersion(ref m_DataParamsInt[0], Version, ref bVersionLength);
                Array.Resize(ref Version, bVersionLength);
                return status;
            }
            public Status_t Cmd_SAM_Sleep()
            {
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_Sleep(ref m_DataParamsInt[0]);
            }
            /// <summary>
            /// KeyData can be the 57- to 61-byte output of KeyEntry.ToByteArray, which fits in the
            /// byte length.
            /// </summary>
            public Status_t Cmd_SAM_ChangeKeyEntry(ChangeKeyEntry_Option Option, byte KeyNo, ChangeKeyEntry_ProMas ProMas, byte[] KeyData)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_ChangeKeyEntry(ref m_DataParams, (byte)Option, KeyNo, (byte)ProMas, KeyData, (byte)(KeyData == null ? 0 : KeyData.Length));
            }
            /// <summary>
            /// Reads into a 13-byte array and trims it to the reported length; the result has the
            /// shape that KeyEntry(byte[], bool) parses, with 13 bytes for a three-version AV2
            /// record.
            /// </summary>
            public Status_t Cmd_SAM_GetKeyEntry(byte KeyNo, out byte[] KeyEntry)
            {
                Status_t status;
                byte bKeyEntryLength = 0;
                KeyEntry = new byte[13];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_GetKeyEntry(ref m_DataParamsInt[0], KeyNo, KeyEntry, ref bKeyEntryLength);
                Array.Resize(ref KeyEntry, bKeyEntryLength);
                return status;
            }
            public Status_t Cmd_SAM_ChangeKUCEntry(ChangeKUCEntry_Option Option, byte KucNo, ChangeKUCEntry_ProMas ProMas, byte[] KucData)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_ChangeKUCEntry(ref m_DataParams, (byte)Option, KucNo, (byte)ProMas, KucData, (byte)(KucData == null ? 0 : KucData.Length));
            }
            /// <summary>
            /// The 10-byte array is not trimmed, and its size is what the KucEntry constructor
            /// needs.
            /// </summary>
            public Status_t Cmd_SAM_GetKUCEntry(byte KucNo, out byte[] KucEntry)
            {
                KucEntry = new byte[10];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_GetKUCEntry(ref m_DataParamsInt[0], KucNo, KucEntry);
            }
            /// <summary>
            /// The array is trimmed only on SUCCESS; on any other status it stays 24 bytes long.
            /// </summary>
            public Status_t Cmd_SAM_DumpSecretKey(DumpSecretKey_Crypto Crypto, byte KeyNo, byte KeyV, byte[] DivInput, out byte[] SecretKey)
            {
                SecretKey = new byte[24];
                Status_t status;
                byte bSecretKeyLength = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_DumpSecretKey(ref m_DataParams, (byte)Crypto, KeyNo, KeyV, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length), SecretKey, ref bSecretKeyLength);
                if (status.Equals(Error_Gen.SUCCESS))
                {
                    Array.Resize(ref SecretKey, bSecretKeyLength);
                }
                return status;
            }
            /// <summary>
            /// Reads a session key of this instance's channel. When EncChannel is given, its
            /// parameter block is passed as the second block.
            /// </summary>
            public Status_t Cmd_SAM_DumpSessionKey(SamAV2 EncChannel, DumpSessionKey_Crypto Crypto, out byte[] SessionKey)
            {
                SessionKey = new byte[40];
                Status_t status;
                byte bSessionKeyLength = 0;
                if (EncChannel != null)
                {
                    status = (Status_t)phhalHw_SamAV2_Cmd_SAM_DumpSessionKey(ref m_DataParamsInt[0], ref EncChannel.m_DataParamsInt[0], (byte)Crypto, SessionKey, ref bSessionKeyLength);
                }
                else
                {
                    // The native signature takes a ref, so when EncChannel is null a
                    // zero-initialised block from a temporary array is passed instead.
                    DataParams_t[] pNull = new DataParams_t[1];
                    status = (Status_t)phhalHw_SamAV2_Cmd_SAM_DumpSessionKey(ref m_DataParamsInt[0], ref pNull[0], (byte)Crypto, SessionKey, ref bSessionKeyLength);
                }
                if (status.Equals(Error_Gen.SUCCESS))
                {
                    // The array is trimmed only on SUCCESS; otherwise it keeps its 40-byte
                    // allocation.
                    Array.Resize(ref SessionKey, bSessionKeyLength);
                }
                return status;
            }
            public Status_t Cmd_SAM_DisableKeyEntry(byte KeyNo, byte[] OfflineCryptogram)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_DisableKeyEntry(ref m_DataParams, KeyNo, OfflineCryptogram, (byte)(OfflineCryptogram == null ? 0 : OfflineCryptogram.Length));
            }
            /// <summary>
            /// The option is written by Buffering_Option's int conversion and then narrowed to
            /// ushort, which keeps bits 14 and 15.
            /// </summary>
            public Status_t Cmd_SAM_VerifyMAC(Buffering_Option Option, VerifyGenerateMAC_Num Num, byte[] TxBuffer)
            {
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_VerifyMAC(ref m_DataParams, wOption, (byte)Num, TxBuffer, (byte)(TxBuffer == null ? 0 : TxBuffer.Length));
            }
            /// <summary>
            /// GenerateMAC returns its output through a pointer and a length, and MarshalCopy makes
            /// the managed copy, which is null on failure.
            /// </summary>
            public Status_t Cmd_SAM_GenerateMAC(Buffering_Option Option, VerifyGenerateMAC_Num Num, byte[] TxBuffer, out byte[] RxBuffer)
            {
                Status_t status;
                IntPtr ppRxBuffer = IntPtr.Zero;
                ushort wRxLength = 0;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_GenerateMAC(ref m_DataParams, wOption, (byte)Num, TxBuffer, (byte)(TxBuffer == null ? 0 : TxBuffer.Length), ref ppRxBuffer, ref wRxLength);
                RxBuffer = MarshalCopy(status, ppRxBuffer, wRxLength);
                return status;
            }
            /// <summary>
            /// LenEncInputData is split into three little-endian bytes, so 0x012345 becomes 45 23
            /// 01; bits above 24 are dropped.
            /// </summary>
            public Status_t Cmd_SAM_DecipherData(DecipherData_Option Option, byte[] TxBuffer, int LenEncInputData, out byte[] RxBuffer)
            {
                Status_t status;
                IntPtr ppRxBuffer = IntPtr.Zero;
                ushort wRxLength = 0;
                byte[] pLenEncInputData = new byte[3];
                pLenEncInputData[0] = (byte)(LenEncInputData);
                pLenEncInputData[1] = (byte)(LenEncInputData >> 8);
                pLenEncInputData[2] = (byte)(LenEncInputData >> 16);
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_DecipherData(ref m_DataParams, (ushort)Option, TxBuffer, (byte)(TxBuffer == null ? 0 : TxBuffer.Length), pLenEncInputData, ref ppRxBuffer, ref wRxLength);
                RxBuffer = MarshalCopy(status, ppRxBuffer, wRxLength);
                return status;
            }
            /// <summary>
            /// Offset is passed unchanged as a byte; the result is copied by MarshalCopy like the
            /// other pointer outputs.
            /// </summary>
            public Status_t Cmd_SAM_EncipherData(Buffering_Option Option, byte[] TxBuffer, byte Offset, out byte[] RxBuffer)
            {
                Status_t status;
                IntPtr ppRxBuffer = IntPtr.Zero;
                ushort wRxLength = 0;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_EncipherData(ref m_DataParams, wOption, TxBuffer, (byte)(TxBuffer == null ? 0 : TxBuffer.Length), Offset, ref ppRxBuffer, ref wRxLength);
                RxBuffer = MarshalCopy(status, ppRxBuffer, wRxLength);
                return status;
            }
            public Status_t Cmd_SAM_DecipherOfflineData(Buffering_Option Option, byte[] TxBuffer, out byte[] RxBuffer)
            {
                Status_t status;
                IntPtr ppRxBuffer = IntPtr.Zero;
                ushort wRxLength = 0;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_DecipherOfflineData(ref m_DataParams, wOption, TxBuffer, (byte)(TxBuffer == null ? 0 : TxBuffer.Length), ref ppRxBuffer, ref wRxLength);
                RxBuffer = MarshalCopy(status, ppRxBuffer, wRxLength);
                return status;
            }
            public Status_t Cmd_SAM_EncipherOfflineData(Buffering_Option Option, byte[] TxBuffer, out byte[] RxBuffer)
            {
                Status_t status;
                IntPtr ppRxBuffer = IntPtr.Zero;
                ushort wRxLength = 0;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_EncipherOfflineData(ref m_DataParams, wOption, TxBuffer, (byte)(TxBuffer == null ? 0 : TxBuffer.Length), ref ppRxBuffer, ref wRxLength);
                RxBuffer = MarshalCopy(status, ppRxBuffer, wRxLength);
                return status;
            }
            /// <summary>
            /// PKI_Set is converted through int and narrowed to ushort; PKI_NLen and PKI_eLen are
            /// narrowed the same way.
            /// </summary>
            public Status_t Cmd_PKI_GenerateKeyPair(PKIGenerateKey_Option Option, byte PKI_KeyNo, PKI_KeyEntry.PKI_Set PKI_Set, byte PKI_KeyNoCEK, byte PKI_KeyVCEK, byte PKI_RefNoKUC, int PKI_NLen, int PKI_eLen, byte[] PKI_e)
            {     
                return (Status_t)phhalHw_SamAV2_Cmd_PKI_GenerateKeyPair(ref m_DataParamsInt[0], (byte)Option, PKI_KeyNo, (ushort)(int)PKI_Set, PKI_KeyNoCEK, PKI_KeyVCEK, PKI_RefNoKUC, (ushort)PKI_NLen, (ushort)PKI_eLen, PKI_e);
            }
            /// <summary>
            /// The output is a managed copy of the native buffer, or null unless the status is a
            /// success code. SUCCESS_CHAINING counts as success, so output that comes with that
            /// status is returned.
            /// </summary>
            public Status_t Cmd_PKI_ExportPrivateKey(SamAV2.Buffering_Option Option, byte PKI_KeyNo, out byte[] KeyEntry)
            {
                Status_t status;
                IntPtr ppRxBuffer = IntPtr.Zero;
                ushort wRxLength = 0;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_PKI_ExportPrivateKey(ref m_DataParams, wOption, PKI_KeyNo, ref ppRxBuffer, ref wRxLength);
                KeyEntry = MarshalCopy(status, ppRxBuffer, wRxLength);
                return status;
            }
            public Status_t Cmd_PKI_ExportPublicKey(SamAV2.Buffering_Option Option, byte PKI_KeyNo, out byte[] KeyEntry)
            {
                Status_t status;
                IntPtr ppRxBuffer = IntPtr.Zero;
                ushort wRxLength = 0;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_PKI_ExportPublicKey(ref m_DataParams, wOption, PKI_KeyNo, ref ppRxBuffer, ref wRxLength);
                KeyEntry = MarshalCopy(status, ppRxBuffer, wRxLength);
                return status;
            }
            /// <summary>
            /// Signature is copied by MarshalCopy and is null on failure or when there is no data.
            /// </summary>
            public Status_t Cmd_PKI_SendSignature(out byte[] Signature)
            {
                Status_t status;
                IntPtr ppRxBuffer = IntPtr.Zero;
                ushort wRxLength;
                wRxLength = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_PKI_SendSignature(ref m_DataParams, ref ppRxBuffer, ref wRxLength);
                Signature = MarshalCopy(status, ppRxBuffer, wRxLength);
                return status;
            }
            /// <summary>
            /// The KeyFrame length is passed as ushort, so frames longer than 255 bytes keep their
            /// length here, unlike most other methods.
            /// </summary>
            public Status_t Cmd_PKI_UpdateKeyEntries(byte NoOfKeyEntries, PKI_HashAlgorithm HashingAlg, byte PKI_KeyNo_Enc, byte PKI_KeyNo_Sign, byte[] KeyFrame)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_PKI_UpdateKeyEntries(ref m_DataParams, NoOfKeyEntries, (byte)HashingAlg, PKI_KeyNo_Enc, PKI_KeyNo_Sign, KeyFrame, (ushort)(KeyFrame == null ? 0 : KeyFrame.Length));
            }
            /// <summary>
            /// Computes the HashMsgData length null-safely, as elsewhere, but written as an if
            /// statement.
            /// </summary>
            public Status_t Cmd_PKI_GenerateSignature(PKI_HashAlgorithm bHashingAlg, byte PKI_KeyNo, byte[] HashMsgData)
            {
                byte hashMsgLength = 0;
                if (HashMsgData != null)
                    hashMsgLength = (byte)HashMsgData.Length;
                return (Status_t)phhalHw_SamAV2_Cmd_PKI_GenerateSignature(ref m_DataParamsInt[0], (byte)bHashingAlg, PKI_KeyNo, HashMsgData, hashMsgLength);
            }
            /// <summary>
            /// Hash starts at 32 bytes, the size of a SHA-256 digest, and is trimmed to the
            /// reported length whatever the status. MsgLength is narrowed to uint.
            /// </summary>
            public Status_t Cmd_PKI_GenerateHash(PKI_GenerateHash_Option Option, PKI_HashAlgorithm HashingAlg, long MsgLength, byte[] TxBuffer, out byte[] Hash)
            {
                Hash = new byte[32];
                Status_t status;
                byte HashLength = 0;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_PKI_GenerateHash(ref m_DataParams, wOption, (byte)HashingAlg, (uint)MsgLength, TxBuffer, (ushort)(TxBuffer == null ? 0 : TxBuffer.Length), Hash, ref HashLength);
                Array.Resize(ref Hash, HashLength);
                return status;
            }
            /// <summary>
            /// HashData goes with a byte length and Signature with a ushort length, both 0 when the
            /// array is null.
            /// </summary>
            public Status_t Cmd_PKI_VerifySignature(byte PKI_KeyNo, PKI_HashAlgorithm HashingAlg, byte[] HashData, byte[] Signature)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_PKI_VerifySignature(ref m_DataParams, PKI_KeyNo, (byte)HashingAlg, HashData, (byte)(HashData == null ? 0 : HashData.Length), Signature, (ushort)(Signature == null ? 0 : Signature.Length));
            }
            /// <summary>
            /// Sends the entry's public parts and, when its PKISet flags a private key, P, Q and
            /// the three CRT values left-padded to the prime lengths. A missing N or e, or a
            /// flagged private key with any private part null, returns PARAMETER_OVERFLOW without a
            /// native call.
            /// </summary>
            public Status_t Cmd_PKI_ImportKey(PKI_ImportKey_Option Option, byte PKI_KeyNo, PKI_KeyEntry key)
            {
                if ((key.N == null) || (key.e == null)) return new Status_t(Error_CompCode.HAL, Error_Param.PARAMETER_OVERFLOW);
                ushort lenN = (ushort)(key.N == null ? 0 : key.N.Length);
                ushort lene = (ushort)(key.e == null ? 0 : key.e.Length);
                // lenP and lenQ are 0 for a public-only entry.
                ushort lenP = (ushort)(key.PKISet.privateKeyIncluded ? key.P.Length : 0);
                ushort lenQ = (ushort)(key.PKISet.privateKeyIncluded ? key.Q.Length : 0);
                byte[] sDP = new byte[0], sDQ = new byte[0], sIPQ = new byte[0];
                if (key.PKISet.privateKeyIncluded)
                {
                    if (!((key.P != null) && (key.Q != null) && (key.DP != null) && (key.DQ != null)) || (key.IPQ == null)) return new Status_t(Error_CompCode.HAL, Error_Param.PARAMETER_OVERFLOW);
                    if ((sDP.Length > key.P.Length) || (sDQ.Length > key.Q.Length) || (sIPQ.Length > key.Q.Length)) return new Status_t(Error_CompCode.HAL, Error_Param.PARAMETER_OVERFLOW);
                    // The CRT values are padded to the prime lengths, as ToByteArray does: a
                    // 63-byte dP with a 64-byte P becomes one zero byte followed by dP.
                    sDP = new byte[key.P.Length];
                    Array.Copy(key.DP, 0, sDP, key.P.Length - key.DP.Length, key.DP.Length);
                    sDQ = new byte[key.Q.Length];
                    Array.Copy(key.DQ, 0, sDQ, key.Q.Length - key.DQ.Length, key.DQ.Length);
                    sIPQ = new byte[key.Q.Length];
                    Array.Copy(key.IPQ, 0, sIPQ, key.Q.Length - key.IPQ.Length, key.IPQ.Length);
                }
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                // Without a private key, P and Q go as null, the CRT arrays as empty arrays, and
                // all four lengths as 0.
                return (Status_t)phhalHw_SamAV2_Cmd_PKI_ImportKey(ref m_DataParams, (byte)Option, PKI_KeyNo, (ushort)(int)key.PKISet, key.KeyNoCEK, key.KeyVCEK, key.RefNoKUC, lenN, lene, lenP, lenQ, key.N, key.e, key.PKISet.privateKeyIncluded ? key.P : null, key.PKISet.privateKeyIncluded ? key.Q : null, sDP, sDQ, sIPQ);
            }
            /// <summary>
            /// RndARndB is trimmed only when the status is SUCCESS_CHAINING; with any other status
            /// it keeps its 40-byte allocation.
            /// </summary>
            public Status_t Cmd_SAM_AuthenticateMfp_Part1(AuthenticateMFP_Option Option, byte KeyNo, byte KeyV, byte[] RndB, byte[] DivInput, out byte[] RndARndB)
            {
                RndARndB = new byte[40];
                Status_t status;
                byte bRndARndBLength = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_AuthenticateMfp_Part1(ref m_DataParams, (byte)Option, KeyNo, KeyV, RndB, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length), RndARndB, ref bRndARndBLength);
                if (status.Equals(Error_Gen.SUCCESS_CHAINING))
                {
                    Array.Resize(ref RndARndB, bRndARndBLength);
                }
                return status;
			}
            /// <summary>
            /// PdCap and PcdCap are fixed 6-byte arrays that the native call fills; they are not
            /// trimmed.
            /// </summary>
            public Status_t Cmd_SAM_AuthenticateMfp_Part2(byte[] EncData, out byte[] PdCap, out byte[] PcdCap)
            {
                PdCap = new byte[6];
                PcdCap = new byte[6];
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_AuthenticateMfp_Part2(ref m_DataParams, EncData, (byte)(EncData == null ? 0 : EncData.Length), PdCap, PcdCap);
			}
            /// <summary>
            /// The option is written by CombinedReadWriteMfp_Option, with bits 15 and 14 taken from
            /// its buffering stage.
            /// </summary>
            public Status_t Cmd_SAM_CombinedReadMfp(CombinedReadWriteMfp_Option Option, byte[] Data, out byte[] Output)
            {
                Status_t status;
                IntPtr ppOutput = IntPtr.Zero;
                ushort wOutputLength = 0;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_CombinedReadMfp(ref m_DataParams, wOption, Data, (byte)(Data == null ? 0 : Data.Length), ref ppOutput, ref wOutputLength);
                Output = MarshalCopy(status, ppOutput, wOutputLength);
                return status;
            }
            /// <summary>
            /// Works like the read variant; Output is a MarshalCopy result and is null unless the
            /// status is a success code.
            /// </summary>
            public Status_t Cmd_SAM_CombinedWriteMfp(CombinedReadWriteMfp_Option Option, byte[] Data, out  byte[] Output)
            {
                Status_t status;
                IntPtr ppOutput = IntPtr.Zero;
                ushort wOutputLength = 0;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_CombinedWriteMfp(ref m_DataParams, wOption, Data, (byte)(Data == null ? 0 : Data.Length), ref ppOutput, ref wOutputLength);
                Output = MarshalCopy(status, ppOutput, wOutputLength);
                return status;
            }
            /// <summary>
            /// BlockNo is narrowed to ushort; Output is copied by MarshalCopy and is null unless
            /// the status is a success code.
            /// </summary>
            public Status_t Cmd_SAM_ChangeKeyMfp_Part1(ChangeKeyMfp_Cmd Cmd, int BlockNo, byte KeyNo, byte KeyV, byte[] DivInput, out byte[] Output)
            {
                Status_t status;
                IntPtr ppOutput = IntPtr.Zero;
                ushort wOutputLength = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_ChangeKeyMfp_Part1(ref m_DataParams, (byte)Cmd, (ushort)BlockNo, KeyNo, KeyV, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length), ref ppOutput, ref wOutputLength);
                Output = MarshalCopy(status, ppOutput, wOutputLength);
                return status;
            }
            public Status_t Cmd_SAM_ChangeKeyMfp_Part2(byte[] DataIn)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_ChangeKeyMfp_Part2(ref m_DataParams, DataIn, (byte)(DataIn == null ? 0 : DataIn.Length));
            }
            /// <summary>
            /// SupportedCardInfo is set to null first and then replaced by the MarshalCopy result.
            /// </summary>
            public Status_t Cmd_SAM_VirtualCardSupportMfp(Buffering_Option Option, byte[] Data, byte[] PcdCapabilities, out byte[] SupportedCardInfo)
            {
                Status_t status;
                IntPtr pSupportedCardInfo = IntPtr.Zero;
                ushort wSupportedLength = 0;
                SupportedCardInfo = null;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_VirtualCardSupportMfp(ref m_DataParams, wOption, Data, (byte)(Data == null ? 0 : Data.Length), PcdCapabilities, (byte)(PcdCapabilities == null ? 0 : PcdCapabilities.Length), ref pSupportedCardInfo, ref wSupportedLength);
                SupportedCardInfo = MarshalCopy(status, pSupportedCardInfo, wSupportedLength);
                return status;
            }
            /// <summary>
            /// Mac is a fixed 8-byte array filled by the native call and never trimmed; RndQ goes
            /// without a length.
            /// </summary>
            public Status_t Cmd_SAM_SelectVirtualCardMfp(byte KeyNo, byte KeyV, byte[] RndQ, byte[] DivInput, out byte[] Mac)
            {
                Mac = new byte[8];
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_SelectVirtualCardMfp(ref m_DataParams, KeyNo, KeyV, RndQ, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length), Mac);
                
            }
            /// <summary>
            /// Also returns a fixed 8-byte Mac, and RndRC goes without a length.
            /// </summary>
            public Status_t Cmd_SAM_ProximityCheckMfp_Part1(byte KeyNo, byte KeyV, byte Ppse, byte[] RndRC, byte[] DivInput, out byte[] Mac)
            {
                Mac = new byte[8];
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_ProximityCheckMfp_Part1(ref m_DataParams, KeyNo, KeyV, Ppse, RndRC, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length), Mac);
            }
            public Status_t Cmd_SAM_ProximityCheckMfp_Part2(byte[] Mac)
            {
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_ProximityCheckMfp_Part2(ref m_DataParamsInt[0], Mac);
            }
            /// <summary>
            /// TokenAB is a 9-byte array that is kept only when the status is SUCCESS_CHAINING and
            /// set to null otherwise, so callers can test for null before calling
            /// Cmd_SAM_AuthenticateMifare_Part2.
            /// </summary>
            public Status_t Cmd_SAM_AuthenticateMifare_Part1(AuthenticateMifare_Option Option, byte[] Uid, byte KeyNoM, byte KeyVM, byte KeyType, byte BlockNo, byte[] RndB, byte DivBlockNo, out byte[] TokenAB)
            {
                TokenAB = new byte[9];
                Status_t status = (Status_t)phhalHw_SamAV2_Cmd_SAM_AuthenticateMifare_Part1(ref m_DataParamsInt[0], (byte)Option, Uid, KeyNoM, KeyVM, KeyType, BlockNo, RndB, DivBlockNo, TokenAB);
                if (!status.Equals(Error_Gen.SUCCESS_CHAINING))
                {
                    TokenAB = null;
                }
                return status;
            }
            public Status_t Cmd_SAM_AuthenticateMifare_Part2(byte[] TokenAB)
            {
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_AuthenticateMifare_Part2(ref m_DataParamsInt[0], TokenAB);
            }
            /// <summary>
            /// KeyData starts at 21 bytes and is trimmed only on SUCCESS.
            /// </summary>
            public Status_t Cmd_SAM_ChangeKeyMifare(ChangeKeyMifare_Option Option, byte KeyNoM, byte KeyVM_KeyVMA, byte KeyAorB_KeyVMB, byte[] AccessConditions, byte[] Uid, byte DivBlockNo, out byte[] KeyData)
            {
                KeyData = new byte[21];
                byte KeyDataLength = 0;
                Status_t status = (Status_t)phhalHw_SamAV2_Cmd_SAM_ChangeKeyMifare(ref m_DataParamsInt[0], (byte)Option, KeyNoM, KeyVM_KeyVMA, KeyAorB_KeyVMB, AccessConditions, Uid, DivBlockNo, KeyData, ref KeyDataLength);
                if (status.Equals(Error_Gen.SUCCESS))
                {
                    Array.Resize(ref KeyData, KeyDataLength);
                }
                return status;
            }
            /// <summary>
            /// EncRndAB starts at 32 bytes and is trimmed to the reported length whatever the
            /// status.
            /// </summary>
            public Status_t Cmd_SAM_AuthenticatePICC_Part1(AuthenticatePICC_AuthMode AuthMode, byte KeyNo, byte KeyV, byte[] EncRndB, byte[] DivInput, out byte[] EncRndAB)
            {
                EncRndAB = new byte[32];
                Status_t status;
                byte EncRndABLength = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_AuthenticatePICC_Part1(ref m_DataParams, (byte)AuthMode, KeyNo, KeyV, EncRndB, (byte)(EncRndB == null ? 0 : EncRndB.Length), DivInput, (byte)(DivInput == null ? 0 : DivInput.Length), EncRndAB, ref EncRndABLength);
                Array.Resize(ref EncRndAB, EncRndABLength);
                return status;
            }
            public Status_t Cmd_SAM_AuthenticatePICC_Part2(byte[] EncRndA)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_AuthenticatePICC_Part2(ref m_DataParams, EncRndA, (byte)(EncRndA == null ? 0 : EncRndA.Length));
            }
            /// <summary>
            /// EncRnd starts at 48 bytes and is trimmed to the reported length whatever the status.
            /// </summary>
            public Status_t Cmd_SAM_IsoAuthenticatePICC_Part1(AuthenticatePICC_AuthMode AuthMode, byte KeyNo, byte KeyV, byte[] RndCard, byte[] DivInput, out byte[] EncRnd)
            {
                EncRnd = new byte[48];
                Status_t status;
                byte EncRndLength = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_IsoAuthenticatePICC_Part1(ref m_DataParams, (byte)AuthMode, KeyNo, KeyV, RndCard, (byte)(RndCard == null ? 0 : RndCard.Length), DivInput, (byte)(DivInput == null ? 0 : DivInput.Length), EncRnd, ref EncRndLength);
                Array.Resize(ref EncRnd, EncRndLength);
                return status;
            }
            public Status_t Cmd_SAM_IsoAuthenticatePICC_Part2(byte[] Rnd)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_SAM_IsoAuthenticatePICC_Part2(ref m_DataParams, Rnd, (byte)(Rnd == null ? 0 : Rnd.Length));
            }
            /// <summary>
            /// EncStream starts at 32 bytes and is trimmed to the reported length whatever the
            /// status.
            /// </summary>
            public Status_t Cmd_SAM_ChangeKeyPICC(ChangeKeyPICC_KeyCompMeth KeyCompMeth, ChangeKeyPICC_Cfg Cfg, byte KeyNoCurrent, byte KeyVCurrent, byte KeyNoNew, byte KeyVNew, byte[] DivInput, out byte[] EncStream)
            {
                EncStream = new byte[32];
                Status_t status;
                byte EncStreamLength = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_SAM_ChangeKeyPICC(ref m_DataParams, (byte)KeyCompMeth, (byte)Cfg, KeyNoCurrent, KeyVCurrent, KeyNoNew, KeyVNew, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length), EncStream, ref EncStreamLength);
                Array.Resize(ref EncStream, EncStreamLength);
                return status;
            }
            /// <summary>
            /// Value gets as many bytes as RegAddress has entries.
            /// </summary>
            public Status_t Cmd_RC_ReadRegister(byte[] RegAddress, out byte[] Value)
            {
                Value = new byte[RegAddress.Length];
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_RC_ReadRegister(ref m_DataParams, RegAddress, (byte)(RegAddress == null ? 0 : RegAddress.Length), Value);
            }
            public Status_t Cmd_RC_WriteRegister(byte[] Data)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_RC_WriteRegister(ref m_DataParams, Data, (byte)(Data == null ? 0 : Data.Length));
            }
            /// <summary>
            /// Time is narrowed to ushort.
            /// </summary>
            public Status_t Cmd_RC_RFControl(int Time)
            {
                return (Status_t)phhalHw_SamAV2_Cmd_RC_RFControl(ref m_DataParamsInt[0], (ushort)Time);
            }
            public Status_t Cmd_RC_Init(byte LoadReg)
            {
                return (Status_t)phhalHw_SamAV2_Cmd_RC_Init(ref m_DataParamsInt[0], LoadReg);
            }
            public Status_t Cmd_RC_LoadRegisterValueSet(byte StoreReg, byte[] Data)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_RC_LoadRegisterValueSet(ref m_DataParams, StoreReg, Data, (byte)(Data == null ? 0 : Data.Length));
            }
            /// <summary>
            /// Atqa is the 2-byte answer to request defined by ISO/IEC 14443-3.
            /// </summary>
            public Status_t Cmd_X_ISO14443_3_RequestA_Wakeup(byte ReqaWakeupCode, out byte[] Atqa)
            {
                Atqa = new byte[2];
                return (Status_t)phhalHw_SamAV2_Cmd_X_ISO14443_3_RequestA_Wakeup(ref m_DataParamsInt[0], ReqaWakeupCode, Atqa);
            }
            /// <summary>
            /// Uid starts at 10 bytes, the longest ISO/IEC 14443-3 UID, and is trimmed on SUCCESS
            /// or on the ISO_UID_INCOMPLETE error; on any other status it stays 10 bytes long.
            /// </summary>
            public Status_t Cmd_X_ISO14443_3_AnticollisionSelect(byte[] SelCodes, out byte Sak, out byte[] Uid)
            {
                Uid = new byte[10];
                Status_t status;
                byte bUidLength = 0;
                Sak = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_X_ISO14443_3_AnticollisionSelect(ref m_DataParams, SelCodes, (byte)(SelCodes == null ? 0 : SelCodes.Length), ref Sak, Uid, ref bUidLength);
                if (status.Equals(Error_Gen.SUCCESS) || status.Equals(Error.ISO_UID_INCOMPLETE))
                {
                    Array.Resize(ref Uid, bUidLength);
                }
                return status;
            }
            /// <summary>
            /// Copies the reply and splits it into one ActivateIdleParams per card. Time is
            /// narrowed to ushort, and AtqaIn and SakIn go without lengths.
            /// </summary>
            public Status_t Cmd_X_ISO14443_3_ActivateIdle(ActivateIdle_Option Option, byte NumCards, int Time, byte[] AtqaIn, byte[] SakIn, out ActivateIdleParams[] CardInfo)
            {
                Status_t status;
                IntPtr ppRxBuffer = IntPtr.Zero;
                ushort wRxLength = 0;
                status = (Status_t)phhalHw_SamAV2_Cmd_X_ISO14443_3_ActivateIdle(ref m_DataParamsInt[0], (byte)Option, NumCards, (ushort)Time, AtqaIn, SakIn, ref ppRxBuffer, ref wRxLength);
                if ((wRxLength > 0) && (status.Equals(Error_Gen.SUCCESS)))
                {
                    byte[] b = new byte[wRxLength];
                    Marshal.Copy(ppRxBuffer, b, 0, wRxLength);
                    // When more than one card is requested, the reply starts with a count byte,
                    // and the array is sized by that count rather than by NumCards. A single-card
                    // reply has no count byte.
                    if (NumCards > 1)
                    {
                        CardInfo = new ActivateIdleParams[b[0]];
                    }
                    else
                    {
                        CardInfo = new ActivateIdleParams[NumCards];
                    }
                    if (NumCards == 1)
                    {
                        // A single-card reply holds the ATQA at 0 and 1, the SAK at 2, the UID
                        // length at 3 and the UID from 4, for example 44 00 08 04 followed by four
                        // UID bytes.
                        CardInfo[0].Atqa = new byte[2];
                        Array.Copy(b, CardInfo[0].Atqa, 2);
                        CardInfo[0].Sak = b[2];
                        CardInfo[0].Uid = new byte[b[3]];
                        Array.Copy(b, 4, CardInfo[0].Uid, 0, b[3]);
                    }
                    else
                    {
                        // Records start after the count byte, each 4 + UID length bytes long. For
                        // the reply 02, 44 00 08 04 plus four bytes, then 04 00 20 07 plus seven
                        // bytes, the first record is at 1 and the second at 1 + 8 = 9.
                        int offset = 1;
                        for (int i = 0; i < b[0]; ++i)
                        {
                            CardInfo[i].Atqa = new byte[2];
                            Array.Copy(b, offset, CardInfo[i].Atqa, 0, 2);
                            CardInfo[i].Sak = b[offset + 2];
                            CardInfo[i].Uid = new byte[b[offset + 3]];
                            Array.Copy(b, offset + 4, CardInfo[i].Uid, 0, b[offset + 3]);
                            offset += 4 + CardInfo[i].Uid.Length;
                        }
                    }
                }
                else
                {
                    // On any status other than SUCCESS, or on an empty reply, CardInfo is an empty
                    // array, never null.
                    CardInfo = new ActivateIdleParams[0];
                }
                return status;
            }
            public Status_t Cmd_X_ISO14443_3_ActivateWakeUp(byte[] Uid)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_X_ISO14443_3_ActivateWakeUp(ref m_DataParams, Uid, (byte)(Uid == null ? 0 : Uid.Length));
            }
            public Status_t Cmd_X_ISO14443_3_HaltA()
            {
                return (Status_t)phhalHw_SamAV2_Cmd_X_ISO14443_3_HaltA(ref m_DataParamsInt[0]);
            }
            /// <summary>
            /// RxBitLength is set to 0 first and then holds whatever the native call writes.
            /// MarshalCopy accepts SUCCESS_INCOMPLETE_BYTE, so a reply with that status is still
            /// copied.
            /// </summary>
            public Status_t Cmd_X_ISO14443_3_TransparentExchange(byte[] TxBuffer, byte TxBitLength, out byte[] RxBuffer, out byte RxBitLength)
            {
                Status_t status;
                IntPtr ppRxBuffer = IntPtr.Zero;
                ushort wRxLength = 0;
                RxBitLength = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_X_ISO14443_3_TransparentExchange(ref m_DataParams, TxBuffer, (byte)(TxBuffer == null ? 0 : TxBuffer.Length), TxBitLength, ref ppRxBuffer, ref wRxLength, ref RxBitLength);
                RxBuffer = MarshalCopy(status, ppRxBuffer, wRxLength);
                return status;
            }
            /// <summary>
            /// The ATS is read into 256 bytes and trimmed to its first byte, which under ISO/IEC
            /// 14443-4 is the length byte TL and counts itself; on failure Ats is null. The out
            /// values start at 0 and then hold what the native call wrote.
            /// </summary>
            public Status_t Cmd_X_ISO14443_4_RATS_PPS(byte CidIn, byte DsiIn, byte DriIn, out byte CidOut, out byte DsiOut, out byte DriOut, out byte[] Ats)
            {
                Ats = new byte[256];
                CidOut = 0;
                DsiOut = 0;
                DriOut = 0;
                Status_t status = (Status_t)phhalHw_SamAV2_Cmd_X_ISO14443_4_RATS_PPS(ref m_DataParamsInt[0], CidIn, DsiIn, DriIn, ref CidOut, ref DsiOut, ref DriOut, Ats);
                if (status.Equals(Error_Gen.SUCCESS))
                {
                    Array.Resize(ref Ats, Ats[0]);
                }
                else
                {
                    Ats = null;
                }
                return status;
            }
            /// <summary>
            /// The protocol parameters are passed unchanged, one byte each.
            /// </summary>
            public Status_t Cmd_X_ISO14443_4_Init(byte Cid, byte Dri, byte Dsi, byte Fwi, byte Fsci)
            {
                return (Status_t)phhalHw_SamAV2_Cmd_X_ISO14443_4_Init(ref m_DataParamsInt[0], Cid, Dri, Dsi, Fwi, Fsci);
            }
            /// <summary>
            /// The option comes from Buffering_Option's conversion; AppDataOut is a MarshalCopy
            /// result and is null on failure or when the reply is empty.
            /// </summary>
            public Status_t Cmd_X_ISO14443_4_Exchange(Buffering_Option Option, byte[] AppDataIn, out byte[] AppDataOut)
            {
                Status_t status;
                IntPtr ppAppDataOut = IntPtr.Zero;
                ushort wAppDataOutLength = 0;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_X_ISO14443_4_Exchange(ref m_DataParams, wOption, AppDataIn, (byte)(AppDataIn == null ? 0 : AppDataIn.Length), ref ppAppDataOut, ref wAppDataOutLength);
                AppDataOut = MarshalCopy(status, ppAppDataOut, wAppDataOutLength);
                return status;
            }
            public Status_t Cmd_X_ISO14443_4_PresenceCheck()
            {
                return (Status_t)phhalHw_SamAV2_Cmd_X_ISO14443_4_PresenceCheck(ref m_DataParamsInt[0]);
            }
            public Status_t Cmd_X_ISO14443_4_Deselect(Deselect_FreeCid FreeCid)
            {
                return (Status_t)phhalHw_SamAV2_Cmd_X_ISO14443_4_Deselect(ref m_DataParamsInt[0], (byte)FreeCid);
            }
            /// <summary>
            /// Cid is passed with its byte length, 0 when it is null.
            /// </summary>
            public Status_t Cmd_X_ISO14443_4_FreeCid(byte[] Cid)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_X_ISO14443_4_FreeCid(ref m_DataParams, Cid, (byte)(Cid == null ? 0 : Cid.Length));
            }
            /// <summary>
            /// Accepts only a 4-byte UID; any other length returns INVALID_DATA_PARAMS without a
            /// native call.
            /// </summary>
            public Status_t Cmd_MfAuthenticate(MfAuthenticate_Option Option, byte[] Uid, byte KeyNoM, byte KeyVM, byte KeyType, byte AuthBlockNo, byte DivBlockNo)
            {
                if (Uid.Length != 4)
                {
                    return new Status_t(Error_CompCode.HAL, Error_Param.INVALID_DATA_PARAMS);
                }
                return (Status_t)phhalHw_SamAV2_Cmd_MfAuthenticate(ref m_DataParamsInt[0], (byte)Option, Uid, KeyNoM, KeyVM, KeyType, AuthBlockNo, DivBlockNo);
            }
            /// <summary>
            /// Data is a MarshalCopy result and is null unless the status is a success code.
            /// </summary>
            public Status_t Cmd_MfRead(MfRead_Option Option, byte[] Blocks, out byte[] Data)
            {
                Status_t status;
                IntPtr ppData = IntPtr.Zero;
                ushort wDataLength = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_MfRead(ref m_DataParams, (byte)Option, Blocks, (byte)(Blocks == null ? 0 : Blocks.Length), ref ppData, ref wDataLength);
                Data = MarshalCopy(status, ppData, wDataLength);
                return status;
            }
            /// <summary>
            /// MfWrite_Option writes its stage bits on conversion, before the value is narrowed to
            /// ushort.
            /// </summary>
            public Status_t Cmd_MfWrite(MfWrite_Option Option, byte[] Data)
            {
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_MfWrite(ref m_DataParams, wOption, Data, (byte)(Data == null ? 0 : Data.Length));
            }
            /// <summary>
            /// The increment, decrement and restore methods that follow pass the block array the
            /// same way, with a null-safe byte length.
            /// </summary>
            public Status_t Cmd_MfValueWrite(byte[] pBlocks)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_MfValueWrite(ref m_DataParams, pBlocks, (byte)(pBlocks == null ? 0 : pBlocks.Length));
            }
            public Status_t Cmd_MfIncrement(byte[] pBlocks)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_MfIncrement(ref m_DataParams, pBlocks, (byte)(pBlocks == null ? 0 : pBlocks.Length));
            }
            public Status_t Cmd_MfDecrement(byte[] pBlocks)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_MfDecrement(ref m_DataParams, pBlocks, (byte)(pBlocks == null ? 0 : pBlocks.Length));
            }
            public Status_t Cmd_MfRestore(byte[] pBlocks)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_MfRestore(ref m_DataParams, pBlocks, (byte)(pBlocks == null ? 0 : pBlocks.Length));
            }
            /// <summary>
            /// Data is null both when the UID length is rejected early and when the status is not a
            /// success code.
            /// </summary>
            public Status_t Cmd_MfAuthenticateRead(Buffering_Option Option, byte[] Uid, MfAuthenticateReadWrite_CmdSetting CmdSettings, byte KeyNoM, byte KeyVM, byte KeyType, byte AuthBlockNo, byte DivBlockNo, byte[] Blocks, out byte[] Data)
            {
                Status_t status;
                IntPtr ppData = IntPtr.Zero;
                ushort wDataLength = 0;
                Data = null;
                if (Uid.Length != 4)
                {
                    return new Status_t(Error_CompCode.HAL, Error_Param.INVALID_DATA_PARAMS);
                }
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_MfAuthenticateRead(ref m_DataParams, wOption, Uid, (byte)CmdSettings, KeyNoM, KeyVM, KeyType, AuthBlockNo, DivBlockNo, Blocks, (byte)(Blocks == null ? 0 : Blocks.Length), ref ppData, ref wDataLength);
                Data = MarshalCopy(status, ppData, wDataLength);
                return status;
            }
            /// <summary>
            /// Applies the same 4-byte UID rule as the read variant before any native call.
            /// </summary>
            public Status_t Cmd_MfAuthenticateWrite(Buffering_Option Option, byte[] Uid, MfAuthenticateReadWrite_CmdSetting CmdSettings, byte KeyNoM, byte KeyVM, byte KeyType, byte AuthBlockNo, byte DivBlockNo, byte[] Blocks)
            {
                if (Uid.Length != 4)
                {
                    return new Status_t(Error_CompCode.HAL, Error_Param.INVALID_DATA_PARAMS);
                }
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_MfAuthenticateWrite(ref m_DataParams, wOption, Uid, (byte)CmdSettings, KeyNoM, KeyVM, KeyType, AuthBlockNo, DivBlockNo, Blocks, (byte)(Blocks == null ? 0 : Blocks.Length));
            }
            /// <summary>
            /// AccessConditions and Uid go without lengths, and this method does not check the UID
            /// length.
            /// </summary>
            public Status_t Cmd_MfChangeKey(MfChangeKey_KeyCompMeth KeyCompMeth, byte KeyNoM, byte KeyVMA, byte KeyVMB, byte BlockNo, byte[] AccessConditions, byte[] Uid, byte DivBlockNo)
            {
                return (Status_t)phhalHw_SamAV2_Cmd_MfChangeKey(ref m_DataParamsInt[0], (byte)KeyCompMeth, KeyNoM, KeyVMA, KeyVMB, BlockNo, AccessConditions, Uid, DivBlockNo);
            }
            /// <summary>
            /// PiccReturnCode starts at 0 and receives a separate byte from the native call, apart
            /// from the returned status.
            /// </summary>
            public Status_t Cmd_MfpWritePerso(byte[] Values, out byte PiccReturnCode)
            {
                PiccReturnCode = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_MfpWritePerso(ref m_DataParams, Values, (byte)(Values == null ? 0 : Values.Length), ref PiccReturnCode);
            }
            /// <summary>
            /// PcdCapsOut and PdCaps are fixed 6-byte arrays that are never trimmed; BlockNo is
            /// narrowed to ushort.
            /// </summary>
            public Status_t Cmd_MfpAuthenticate(AuthenticateMFP_Option Option, byte KeyNo, byte KeyV, int BlockNo, byte[] PcdCapsIn, byte[] DivInput, out byte[] PcdCapsOut, out byte[] PdCaps, out byte PiccReturnCode)
            {
                PiccReturnCode = 0;
                PcdCapsOut = new byte[6];
                PdCaps = new byte[6];
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_MfpAuthenticate(ref m_DataParams, (byte)Option, KeyNo, KeyV, (ushort)BlockNo, PcdCapsIn, (byte)(PcdCapsIn == null ? 0 : PcdCapsIn.Length), DivInput, (byte)(DivInput == null ? 0 : DivInput.Length), PcdCapsOut, PdCaps, ref PiccReturnCode);
            }
            /// <summary>
            /// Data is a MarshalCopy result; pPiccReturnCode is reported separately from the
            /// status.
            /// </summary>
            public Status_t Cmd_MfpCombinedRead(Buffering_Option Option, byte[] PlainCommand, out byte[] Data, out byte pPiccReturnCode)
            {
                Status_t status;
                IntPtr ppData = IntPtr.Zero;
                ushort wDataLength = 0;
                ushort wOption = (ushort)Option;
                pPiccReturnCode = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_MfpCombinedRead(ref m_DataParams, wOption, PlainCommand, (byte)(PlainCommand == null ? 0 : PlainCommand.Length), ref ppData, ref wDataLength, ref pPiccReturnCode);
                Data = MarshalCopy(status, ppData, wDataLength);
                return status;
            }
            public Status_t Cmd_MfpCombinedWrite(Buffering_Option Option, byte[] Data, out byte PiccReturnCode)
            {
                PiccReturnCode = 0;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_MfpCombinedWrite(ref m_DataParams, wOption, Data, (byte)(Data == null ? 0 : Data.Length), ref PiccReturnCode);
            }
            public Status_t Cmd_MfpChangeKey(byte Cmd, int BlockNo, byte KeyNo, byte KeyV, byte[] DivInput, out byte PiccReturnCode)
            {
                PiccReturnCode = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_MfpChangeKey(ref m_DataParams, Cmd, (ushort)BlockNo, KeyNo, KeyV, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length), ref PiccReturnCode);
            }
            public Status_t Cmd_MfpProximityCheck(MfpProximityCheck_Option Option, byte KeyNo, byte KeyV, byte BlCnt, byte[] DivInput, out byte PiccReturnCode)
            {
                PiccReturnCode = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_MfpProximityCheck(ref m_DataParams, (byte)Option, KeyNo, KeyV, BlCnt, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length), ref PiccReturnCode);
            }
            public Status_t Cmd_MfpVirtualCardSupport(Buffering_Option Option, byte[] Data, byte[] PcdCapabilities, out byte[] SupportedCardInfo, out byte PiccReturnCode)
            {
                Status_t status;
                IntPtr pSupportedCardInfo = IntPtr.Zero;
                ushort wSupportedLength = 0;
                SupportedCardInfo = null;
                PiccReturnCode = 0;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_MfpVirtualCardSupport(ref m_DataParams, wOption, Data, (byte)(Data == null ? 0 : Data.Length), PcdCapabilities, (byte)(PcdCapabilities == null ? 0 : PcdCapabilities.Length), ref pSupportedCardInfo, ref wSupportedLength, ref PiccReturnCode);
                SupportedCardInfo = MarshalCopy(status, pSupportedCardInfo, wSupportedLength);
                return status;
            }
            public Status_t Cmd_MfpSelectVirtualCard(byte KeyNo, byte KeyV, byte[] Iid, byte[] DivInput, out byte PiccReturnCode)
            {
                PiccReturnCode = 0;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_MfpSelectVirtualCard(ref m_DataParams, KeyNo, KeyV, Iid, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length), ref PiccReturnCode);
            }
            /// <summary>
            /// The AuthMode and ISOMode bytes go straight through; DivInput is passed null-safely.
            /// </summary>
            public Status_t Cmd_DESFireAuthenticatePICC(AuthenticatePICC_AuthMode AuthMode, AuthenticatePICC_ISOMode ISOMode, byte DFKeyNo, byte KeyNo, byte KeyV, byte[] DivInput)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_DESFireAuthenticatePICC(ref m_DataParams, (byte)AuthMode, (byte)ISOMode, DFKeyNo, KeyNo, KeyV, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length));
            }
            public Status_t Cmd_DESFireChangeKeyPICC(ChangeKeyPICC_KeyCompMeth KeyCompMeth, DESFireChangeKeyPICC_Cfg Cfg, byte KeyNoCurrent, byte KeyVCurrent, byte KeyNoNew, byte KeyVNew, byte[] DivInput)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_DESFireChangeKeyPICC(ref m_DataParams, (byte)KeyCompMeth, (byte)Cfg, KeyNoCurrent, KeyVCurrent, KeyNoNew, KeyVNew, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length));
            }
            /// <summary>
            /// The Crypto byte from DESFireReadWriteX_Crypto combines the offset and the mode.
            /// </summary>
            public Status_t Cmd_DESFireWriteX(Buffering_Option Option, DESFireReadWriteX_Crypto Crypto, byte[] Data)
            {
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_DESFireWriteX(ref m_DataParams, wOption, (byte)Crypto, Data, (byte)(Data == null ? 0 : Data.Length));
            }
            /// <summary>
            /// ReceiveBuffer is a MarshalCopy result and is null unless the status is a success
            /// code.
            /// </summary>
            public Status_t Cmd_DESFireReadX(Buffering_Option Option, DESFireReadWriteX_Crypto Crypto, byte[] Data, out byte[] ReceiveBuffer)
            {
                Status_t status;
                IntPtr ppRxBuffer = IntPtr.Zero;
                ushort wRxLength = 0;
                ushort wOption = (ushort)Option;
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                status = (Status_t)phhalHw_SamAV2_Cmd_DESFireReadX(ref m_DataParams, wOption, (byte)Crypto, Data, (byte)(Data == null ? 0 : Data.Length), ref ppRxBuffer, ref wRxLength);          
                ReceiveBuffer = MarshalCopy(status, ppRxBuffer, wRxLength);
                return status;
            }
            public Status_t Cmd_ULCAuthenticatePICC(byte KeyNo, byte KeyV, byte[] DivInput)
            {
                ref DataParams_t m_DataParams = ref m_DataParamsInt[0];
                return (Status_t)phhalHw_SamAV2_Cmd_ULCAuthenticatePICC(ref m_DataParams, KeyNo, KeyV, DivInput, (byte)(DivInput == null ? 0 : DivInput.Length));
            }
            /// <summary>
            /// Unlike the other methods, this one passes the base class's m_pDataParams pointer
            /// instead of a ref to the stored block. It copies the reply whenever the pointer is
            /// non-null and the length is positive, whatever the status; otherwise pRxBuffer is
            /// null.
            /// </summary>
            public Status_t Cmd_7816Exchange(int wOption, byte[] pTxBuffer, out byte[] pRxBuffer)
            {
                Status_t status;
                ushort wTxLength = 0, wRxLength = 0;
                IntPtr ppRxBuffer = IntPtr.Zero;

                if (pTxBuffer != null)
                {
                    wTxLength = (ushort)pTxBuffer.Length;
                }
                status = (Status_t)phhalHw_SamAV2_Cmd_7816Exchange(m_pDataParams, (ushort)wOption, pTxBuffer, wTxLength, ref ppRxBuffer, ref wRxLength);
                if ((ppRxBuffer != IntPtr.Zero) && (wRxLength > 0))
                {
                    // if the pRxBuffer had some data, the data has to be marshalled to the byte array from unmanaged memory.
                    pRxBuffer = new byte[wRxLength];
                    Marshal.Copy(ppRxBuffer, pRxBuffer, 0, wRxLength);
                }
                else
                {
                    pRxBuffer = null;
                }
                return status;
            }

            /// <summary>
            /// Creates the one-element parameter array and pins it, storing the handle in the base
            /// class's m_pDataParamsInt; the block stays zero until Init.
            /// </summary>
            public SamAV2()
            {
                m_DataParamsInt = new DataParams_t[1];
                m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
            }
            /// <summary>
            /// Releases each pin still held. The IsAllocated checks skip handles that were never
            /// pinned, such as the receive handle after the first Init overload.
            /// </summary>
            ~SamAV2()
            {
                if (m_pTxBuffer.IsAllocated)
                {
                    m_pTxBuffer.Free();
                }
                if (m_pRxBuffer.IsAllocated)
                {
                    m_pRxBuffer.Free();
                }
                if (m_pDataParamsInt.IsAllocated)
                {
                    m_pDataParamsInt.Free();
                }
            }
            /// <summary>
            /// get returns a copy of the stored block, so changes made to that copy never reach the
            /// native side. set replaces the whole pinned block, including any state the native
            /// calls left in it.
            /// </summary>
            public DataParams_t DataParams
            {
                set {
                    m_DataParamsInt[0] = value;
                }
                get {
                    return m_DataParamsInt[0];
                }
            }
        }
    }

}
