using System;
using System.Runtime.InteropServices;

namespace BraviNor.Hal {
	/// 
	/// This class implements the HAL interface to the SAM.
	/// 
	/// 
	/// This component implements the Secure Access Module (SAM) functionalities.
	///  
	public partial class Sam 
		: Generic
	{
		/// Public interface
        public class ChangeKeyEntry_ProMas
        {
            /// <summary>
            /// Held as an int but converted to and from a single byte, so only bits 0-7 carry
            /// meaning. Each property below owns one bit, from 0x80 down to 0x01.
            /// </summary>
            private Int32 dwProMask;
            /// 
            /// Declares an implicit cast from byte to 
            /// ProMask
            /// 
            public static implicit operator Sam.ChangeKeyEntry_ProMas(Byte bProMas)
            {
                Sam.ChangeKeyEntry_ProMas ProMas = new Sam.ChangeKeyEntry_ProMas();
                ProMas.dwProMask = (int)bProMas;
                return ProMas;
            }
            /// 
            /// Declares an implicit cast from  to byte
            /// 
            public static implicit operator Byte(Sam.ChangeKeyEntry_ProMas oProMas)
            {
                // Truncates to the low byte. Bits set above 0xFF would be lost, but the properties
                // here never set them.
                return (byte)oProMas.dwProMask;
            }
            /// 
            /// Update Key Additional A Allowed or not
            /// 
            public Boolean UpdateKeyVa
            {
                get
                {
                    return ((dwProMask & 0x80) != 0x00);
                }
                set
                {
                    if (value)
                        dwProMask |= 0x80;
                    else
                        dwProMask &= ~0x80;
                }
            }
            /// 
            /// Update Key Additional B Allowed or not
            /// 
            public Boolean UpdateKeyVb
            {
                get
                {
                    return ((dwProMask & 0x40) != 0x00);
                }
                set
                {
                    if (value)
                        dwProMask |= 0x40;
                    else
                        dwProMask &= ~0x40;
                }
            }
             /// 
            /// Update Key Additional C Allowed or not
            /// 
            public Boolean UpdateKeyVc
            {
                get
                {
                    return ((dwProMask & 0x20) != 0x00);
                }
                set
                {
                    if (value)
                        dwProMask |= 0x20;
                    else
                        dwProMask &= ~0x20;
                }
            }
             /// 
            /// Update of DF_AID and DF_KeyNo Allowed or not
            /// 
            public Boolean UpdateDFAid_DFKeyNo
            {
                get
                {
                    return ((dwProMask & 0x10) != 0x00);
                }
                set
                {
                    if (value)
                        dwProMask |= 0x10;
                    else
                        dwProMask &= ~0x10;
                }
            }
             /// 
            /// Update of KeyNoCEK and KeyVCEK Allowed or not
            /// 
            public Boolean UpdateKeyNoCEK_KeyVCEK
            {
                get
                {
                    return ((dwProMask & 0x08) != 0x00);
                }
                set
                {
                    if (value)
                        dwProMask |= 0x08;
                    else
                        dwProMask &= ~0x08;
                }
            }
             /// 
            /// Update of RefNoKUC Allowed or not
            /// 
            public Boolean UpdateRefNoKUC
            {
                get
                {
                    return ((dwProMask & 0x04) != 0x00);
                }
                set
                {
                    if (value)
                        dwProMask |= 0x04;
                    else
                        dwProMask &= ~0x04;
                }
            }
             /// 
            /// Update of SET and ExtSET Allowed or not
            /// 
            public Boolean UpdateSET_ExtSET
            {
                get
                {
                    return ((dwProMask & 0x02) != 0x00);
                }
                set
                {
                    if (value)
                        dwProMask |= 0x02;
                    else
                        dwProMask &= ~0x02;
                }
            }
             /// 
            /// Key Versions Sent Separately or not
            /// 
            public Boolean KeyVersionsSentSeparately
            {
                get
                {
                    return ((dwProMask & 0x01) != 0x00);
                }
                set
                {
                    if (value)
                        dwProMask |= 0x01;
                    else
                        dwProMask &= ~0x01;
                }
            }
        }


		/// 
		/// Key Entry structure.
		/// 
		/// 
		/// Describes the security attributes of a key. See Mantis REQ 5727.
		///  
		public class KeyEntry
		{
			/// 	
			/// SAM key classes
			///  
			public enum KeyClass
			{
				HOST,
				PICC,
				OFFLINE_CHANGE = 2,
				OFFLINE_CRYPTO = 4,
				OFFLINE_UPLOAD = 5,
				OFFLINE_PERSO = 6
			}
			/// 	
			/// SAM key types
			///  
			public enum KeyType
			{
				DESFIRE4 = 0x00,
				ISO_10116 = 0x08,
				TDEA3 = 0x18,
				AES_128 = 0x20,
				AES_192 = 0x28,
				ISO_CRC32 = 0x30,
				AES_256 = 0x38,
				AES128_LRP = 0x40
			}
			/// 	
			/// The SET Structure. Bits description:
			/// <list type="bullet">
			/// <item>AllowDumpSessionKey: Session Key Dump control, see MFD_VCA_032 in VCA Issue 05, Shall be equal to XKeepIV</item>
			/// <item>KeepIV: Initial vector keep control, see MFD_VCA_032 in VCA Issue 05, Shall be the negative of XKeepIV</item>
			/// <item>KeyType: Key type, on of ISO/IEC 7816-4 Key Types as defined in table below With bitmask 0x078, value shall be multiple of 8 from above SAM key type list</item>
			/// <item>PLKey: Proximity or Local Match</item>
			/// <item>AuthKey: Host or PICC Authenication</item>
			/// <item>DisableKeyEntry: Disable entrie</item>
			/// <item>LockKey: Lock Key, see MFD_VCA_032 in VCA Issue 05, Not supported by MFC SAM</item>
			/// <item>DisableChangeKeyPICC: Change Key PICC command control if Key Type is AES 128</item>
			/// <item>DisableDecryption: Decryption control, see MFD_VCA_032 in VCA Issue 05</item>
			/// <item>DisableEncryption: Encryption control, see MFD_VCA_032 in VCA Issue 05</item>
			/// <item>DisableVerifyMac: Verify MAC control, see MFD_VCA_032 in VCA Issue 05</item>
			/// <item>DisableGenerateMac: Generate MAC control, see MFD_VCA_032 in VCA Issue 05</item>
			/// </list>
			///  
		    public class Set
		    {
                /// <summary>
                /// Holds the 16-bit SET word. The implicit conversions copy the whole int, so bits
                /// above 15 are kept until KeyType is set.
                /// </summary>
                Int32 dwSet;
                /// 
                /// 
                /// 
		    	public Set()
		    	{
		    		
		    	}
                /// 
                /// 
                /// 
                /// 
                public Set(Int32 dwSet)
                {
                    this.dwSet = dwSet;
                }
                /// 
                /// Declares an implicit cast from int to 
                /// SET
                /// 
                public static implicit operator Sam.KeyEntry.Set(int dwSet)
                {
                    Sam.KeyEntry.Set oSet = new Sam.KeyEntry.Set();
                    oSet.dwSet = dwSet;
                    return oSet;
                }
                /// 
                /// Declares an implicit cast from  to int
                /// 
                public static implicit operator Int32(Sam.KeyEntry.Set oSet)
                {
                    return oSet.dwSet;
                }
                /// 
                /// Session key dump control
                /// 
                public Boolean AllowDumpSessionKey
                {
                    get
                    {
                        return ((dwSet & 0x1) != 0x00);
                    }
                    set
                    {
                        if (value) dwSet |= 0x1; else dwSet &= ~0x1;
                    }
                }
                /// 
                /// Initial vector keep control
                /// 
                public Boolean KeepIV
                {
                    get
                    {
                        return ((dwSet & 0x4) != 0x00);
                    }
                    set
                    {
                        if (value) dwSet |= 0x4; else dwSet &= ~0x4;
                    }
                }
                /// 
                /// Key type (see ISO_KeyTyp constants)
                /// 
                public Sam.KeyEntry.KeyType KeyType
                {
                    get
                    {
                        // The key type occupies bits 3-6 (mask 0x78), so each type value is a
                        // multiple of 8. A value outside the enumeration is returned as an unnamed
                        // enum value.
                        return (Sam.KeyEntry.KeyType)(dwSet & 0x78);
                    }
                    set
                    {
                        // Clears bits 3-6 and everything above bit 15 before OR-ing in the new
                        // type. For example, 0x0105 with AES_128 (0x20) becomes 0x0125.
                        dwSet &= 0xFF87;
                        dwSet |= (Int32)value;
                    }
                }
                /// 
                /// Proximity or Local Match
                /// 
                public Boolean PLKey
                {
                    get
                    {
                        return ((dwSet & 0x80) != 0x00);
                    }
                    set
                    {
                        if (value) dwSet |= 0x80; else dwSet &= ~0x80;
                    }
                }
                /// 
                /// Host or PICC-Authentication
                /// 
                public Boolean AuthKey
                {
                    get
                    {
                        return ((dwSet & 0x100) != 0x00);
                    }
                    set
                    {
                        if (value) dwSet |= 0x100; else dwSet &= ~0x100;
                    }
                }
                /// 
                /// Disable key entry
                /// 
                public Boolean DisableKeyEntry
                {
                    get
                    {
                        return ((dwSet & 0x200) != 0x00);
                    }
                    set
                    {
                        if (value) dwSet |= 0x200; else dwSet &= ~0x200;
                    }
                }
                /// 
                ///Lock Key
                /// 
                public Boolean LockKey
                {
                    get
                    {
                        return ((dwSet & 0x400) != 0x00);
                    }
                    set
                    {
                        if (value) dwSet |= 0x400; else dwSet &= ~0x400;
                    }
                }
                /// 
                /// ChangeKeyPICC command control
                /// 
                public Boolean DisableChangeKeyPICC
                {
                    get
                    {
                        return ((dwSet & 0x800) != 0x00);
                    }
                    set
                    {
                        if (value) dwSet |= 0x800; else dwSet &= ~0x800;
                    }
                }
                /// 
                /// Decryption disabled
                /// 
                public Boolean DisableDecryption
                {
                    get
                    {
                        return ((dwSet & 0x1000) != 0x00);
                    }
                    set
                    {
                        if (value) dwSet |= 0x1000; else dwSet &= ~0x1000;
                    }
                }
                /// 
                /// Encryption disabled
                /// 
                public Boolean DisableEncryption
                {
                    get
                    {
                        return ((dwSet & 0x2000) != 0x00);
                    }
                    set
                    {
                        if (value) dwSet |= 0x2000; else dwSet &= ~0x2000;
                    }
                }
                /// 
                /// Verify MAC disabled
                /// 
                public Boolean DisableVerifyMac
                {
                    get
                    {
                        return ((dwSet & 0x4000) != 0x00);
                    }
                    set
                    {
                        if (value) dwSet |= 0x4000; else dwSet &= ~0x4000;
                    }
                }
                /// 
                /// Generate MAC disabled
                /// 
                public Boolean DisableGenerateMac
                {
                    get
                    {
                        return ((dwSet & 0x8000) != 0x00);
                    }
                    set
                    {
                        if (value) dwSet |= 0x8000; else dwSet &= ~0x8000;
                    }
                }
		    }
			/// 	
			/// The SET Extension structure, see Mantis REQ 5727, Bits description:
			/// <list type="bullet">
			/// <item>KeyClass: KeyClass, See enumeration SAM_KeyClasses</item>
			/// <item>AllowDumpSecret: Secret key dump control, Shall be Equivalent to XCrypto[0] in VCA Issue 05</item>
			/// <item>DiversifiedRestriction: Diversified key generation, Shall be Equivalent to XCrypto[1] in VCA Issue 05</item>
			/// <item>PersonalizeSAM: Personalize SAM command control if Key Type is AES 128, Shall be XPersoSAM in VCA Issue 05</item>
			/// <item>ForceKeyUsageInternalHost: Force KeyUsage only if internal key has been entered, Shall be XInternalHost in VCA Issue 05</item>
			/// <item>ForceKeyChangeInternalHost: ChangeKey command control, Shall be XInternalHost in VCA Issue 05</item>
			/// <item>ForceSessionKeyUsageInternalHost: Force session key usage by comand only if internal key has been entered, Shall be XInternalHost in VCA Issue 05</item>
			/// <item>AllowDumpSecretKeyInternalHost: DumpSecretKey command control, Shall be XInternalHost in VCA Issue 05</item>
			/// <item>AllowDumpSessionKeyInternalHost: DumpSessionKey command control, Shall be XInternalHost in VCA Issue 05</item>
			/// <item>KeyClass: defines access rights of key</item>
			/// </list> If the bit is set, the associated command is obligatorily enabled only for an already internally entered key.
			/// If the bit is reset, the security enforcement is deactivated.
			///  
			public class ExtSet
			{
                Int32 dwExtSet;
                /// 
                /// Declares an implicit cast from int to 
                /// ExtSET
                /// 
                public static implicit operator Sam.KeyEntry.ExtSet(int dwExtSet)
                {
                    Sam.KeyEntry.ExtSet oExtSet = new Sam.KeyEntry.ExtSet();
                    oExtSet.dwExtSet = dwExtSet;
                    return oExtSet;
                }
                /// 
                /// Declares an implicit cast from  to int
                /// 
                public static implicit operator Int32(Sam.KeyEntry.ExtSet oExtSet)
                {
                    return oExtSet.dwExtSet;
                }
                /// 
                /// Defines the behavior of the key
                /// 
                public Sam.KeyEntry.KeyClass KeyClass
                {
                    get
                    {
                        // The key class is the low 3 bits, so values run from 0 to 7 and not every
                        // value has an enumeration name.
                        return (Sam.KeyEntry.KeyClass)(dwExtSet & 0x7);
                    }
                    set
                    {
                        // Clears the class bits and everything above bit 15. The new value must
                        // fit in 3 bits, or it will set flag bits above them.
                        dwExtSet &= 0xFFF8;
                        dwExtSet |= (int) value;
                    }
                }
                /// 
                /// Secret key dump control, VCA Issue 05
                /// 
                public Boolean AllowDumpSecret
                {
                    get
                    {
                        return ((dwExtSet & 0x8) != 0x00);
                    }
                    set
                    {
                        if (value) dwExtSet |= 0x8; else dwExtSet &= ~0x8;
                    }
                }
                /// 
                /// Diversified key generation, VCA Issue 05
                /// 
                public Boolean DiversifiedRestriction
                {
                    get
                    {
                        return ((dwExtSet & 0x10) != 0x00);
                    }
                    set
                    {
                        if (value) dwExtSet |= 0x10; else dwExtSet &= ~0x10;
                    }
                }
                /// 
                /// PersoSAM Command, VCA Issue 05
                /// 
                public Boolean PersonalizeSAM
                {
                    get
                    {
                        return ((dwExtSet & 0x20) != 0x00);
                    }
                    set
                    {
                        if (value) dwExtSet |= 0x20; else dwExtSet &= ~0x20;
                    }
                }
                /// 
                /// Only internally entered key can be used for the crypto commands, VCA Issue 05
                /// 
                public Boolean ForceKeyUsageInternalHost
                {
                    get
                    {
                        return ((dwExtSet & 0x100) != 0x00);
                    }
                    set
                    {
                        if (value) dwExtSet |= 0x100; else dwExtSet &= ~0x100;
                    }
                }
                /// 
                /// Only internally entered key can be changed, VCA Issue 05
                /// 
                public Boolean ForceKeyChangeInternalHost
                {
                    get
                    {
                        return ((dwExtSet & 0x200) != 0x00);
                    }
                    set
                    {
                        if (value) dwExtSet |= 0x200; else dwExtSet &= ~0x200;
                    }
                }
                /// 
                /// Only internally entered key can be used to establish a session key, VCA Issue 05
                /// 
                public Boolean ForceSessionKeyUsageInternalHost
                {
                    get
                    {
                        return ((dwExtSet & 0x400) != 0x00);
                    }
                    set
                    {
                        if (value) dwExtSet |= 0x400; else dwExtSet &= ~0x400;
                    }
                }
                /// 
                /// Only internally entered key can be used in a DumpSecretKey command, VCA Issue 05
                /// 
                public Boolean AllowDumpSecretKeyInternalHost
                {
                    get
                    {
                        return ((dwExtSet & 0x800) != 0x00);
                    }
                    set
                    {
                        if (value) dwExtSet |= 0x800; else dwExtSet &= ~0x800;
                    }
                }
                /// 
                /// Only internally entered key can be used in a DumpSessionKey command, VCA Issue 05
                /// 
                public Boolean AllowDumpSessionKeyInternalHost
                {
                    get
                    {
                        return ((dwExtSet & 0x1000) != 0x00);
                    }
                    set
                    {
                        if (value) dwExtSet |= 0x1000; else dwExtSet &= ~0x1000;
                    }
                }
			}

			public byte [] KeyA;
			public byte [] KeyB;
			public byte [] KeyC;
            public byte[] DF_AID;
            public byte DF_KeyNo;
            public byte KeyNoCEK;
            public byte KeyVCEK;
            public byte RefNoKUC;
            public Byte VersionA;
            public Byte VersionB;
            public Byte VersionC;
            public Byte KeyNoAEK;
            public Byte KeyVAEK;
            public Sam.KeyEntry.Set SET;
            public Sam.KeyEntry.ExtSet ExtSET;

			/// 
			/// Default constructor
			/// 
			public KeyEntry() 
			{
				// The parameterless constructor allocates no key arrays, so they must be set
				// before ToByteArray is called.
				SET = new Set();
				ExtSET = new ExtSet();
                DF_AID = new byte[3];
                // 0xFF means no KUC is referenced and 0xFE means no key is referenced. Both are
                // also the defaults of the typed constructor.
                RefNoKUC = 0xFF; // = Invalid KUC Reference
                KeyNoCEK = 0xFE; // = Invalid Key Reference
                KeyNoAEK = 0xFE; // = Invalid Key Reference
			}

            /// <summary>
            /// Creates an empty entry sized for the key type. A HOST key class also sets AuthKey in
            /// SET.
            /// </summary>
            public KeyEntry(KeyType eKeyType, KeyClass eKeyClass, Boolean boIsRamKey = false)
            {
                this.SET = new Set();
                this.SET.KeyType = eKeyType;
                this.ExtSET = new ExtSet();
                this.ExtSET.KeyClass = eKeyClass;

                if (eKeyClass.Equals(KeyClass.HOST)) this.SET.AuthKey = true;

                //Standard version handling (first entry result in version 0x0)
                this.VersionA = 0x00;
                // RAM keys start every version at 0. Other keys use 0, 1 and 2 so the three key
                // slots carry distinct versions.
                this.VersionB = (byte)(boIsRamKey ? 0x00 : 0x01);
                this.VersionC = (byte)(boIsRamKey ? 0x00 : 0x02);

                // AES-256 uses one 48-byte key, so only VersionA is meaningful and B and C are
                // forced to 0. AES-192 and 3DES use two 24-byte keys with VersionC forced to 0.
                // All other types use three 16-byte keys.
                if (eKeyType.Equals(KeyType.AES_256)) //AES 256
                {
                    this.KeyA = new byte[48];
                    this.VersionB = 0x00;
                    this.VersionC = 0x00;
                }
                else if (this.SET.KeyType.Equals(KeyType.AES_192) || this.SET.KeyType.Equals(KeyType.TDEA3)) //3DES || AES 192
                {
                    this.KeyA = new byte[24];
                    this.KeyB = new byte[24];
                    this.VersionC = 0x00;
                }
                else //AES 128 || DES
                {
                    this.KeyA = new byte[16];
                    this.KeyB = new byte[16];
                    this.KeyC = new byte[16];
                }

                this.DF_AID = new byte[3];
                this.RefNoKUC = 0xFF; // = Invalid KUC Reference
                this.KeyNoCEK = 0xFE; // = Invalid Key Reference
                this.KeyNoAEK = 0xFE; // = Invalid Key Reference
            }

			/// <summary>
			/// Parses a stored key entry without its key bytes. SET always sits 6 bytes from the
			/// end and ExtSET 4 bytes from the end, both little-endian. For a non-RAM AES-128 entry
			/// of 16 bytes, SET is at offsets 10-11 and ExtSET at 12-13. For a 9-byte RAM entry
			/// they are at 3-4 and 5-6.
			/// </summary>
			public KeyEntry(byte[] aKeyEntry, Boolean boIsRamKey = false)
			{
                byte bOffset = 0;
                this.SET = new Set();
                // SET must be decoded first: its key type decides the key array sizes and whether
                // a VersionC byte is present further down.
                bOffset = (byte)(aKeyEntry.Length - 6);
                this.SET = (Sam.KeyEntry.Set)((aKeyEntry[bOffset + 1] << 8) | aKeyEntry[bOffset]);
				this.ExtSET = new ExtSet();
                bOffset = (byte)(aKeyEntry.Length - 4);
                this.ExtSET = (Sam.KeyEntry.ExtSet)((aKeyEntry[bOffset + 1] << 8) | aKeyEntry[bOffset]);
                this.DF_AID = new byte[3];

                // Key arrays are only allocated with the size for the type, zero-filled. This
                // constructor never copies key material from the input.
                if (this.SET.KeyType.Equals(KeyType.AES_256)) //AES 256
                    this.KeyA = new byte[48];
                else if (this.SET.KeyType.Equals(KeyType.AES_192) || this.SET.KeyType.Equals(KeyType.TDEA3)) //3DES || AES 192
                {
                    this.KeyA = new byte[24];
                    this.KeyB = new byte[24];
                }
                else //AES 128 || DES
                {
                    this.KeyA = new byte[16];
                    this.KeyB = new byte[16];
                    this.KeyC = new byte[16];
                }

                if (!boIsRamKey)
                {
                    // Non-RAM layout: VersionA, VersionB, VersionC (omitted for AES-192, AES-256
                    // and 3DES), DF_AID (3 bytes), DF_KeyNo. A RAM entry has none of these and
                    // starts directly with KeyNoCEK.
                    bOffset = 0;
                    this.VersionA = aKeyEntry[bOffset++];
                    this.VersionB = aKeyEntry[bOffset++];
                    // VersionC is present only for key types that carry three keys. For the other
                    // types it stays 0 and every following field shifts one byte earlier.
                    if (!this.SET.KeyType.Equals(KeyType.AES_256) && !this.SET.KeyType.Equals(KeyType.AES_192) && !this.SET.KeyType.Equals(KeyType.TDEA3))
                        this.VersionC = aKeyEntry[bOffset++];
                    System.Array.Copy(aKeyEntry, bOffset, this.DF_AID, 0, 3);
                    bOffset += 3;
                    this.DF_KeyNo = aKeyEntry[bOffset++];
                }

                if (boIsRamKey)
                    bOffset = 0;
                this.KeyNoCEK = aKeyEntry[bOffset++];
                this.KeyVCEK = aKeyEntry[bOffset++];
                this.RefNoKUC = aKeyEntry[bOffset++];
                // Skips the 4 bytes holding SET and ExtSET, which were already read from the end
                // of the array.
                bOffset += 4;
                this.KeyNoAEK = aKeyEntry[bOffset++];
                this.KeyVAEK = aKeyEntry[bOffset++];
			}

			/// <summary>
			/// Builds the fixed 64-byte layout. Keys fill 0-47, DF_AID 48-50, DF_KeyNo 51, KeyNoCEK
			/// 52, KeyVCEK 53, RefNoKUC 54, SET 55-56, VersionA-C 57-59, ExtSET 60-61, KeyNoAEK 62
			/// and KeyVAEK 63. The order here differs from the one the byte-array constructor
			/// reads.
			/// </summary>
			public byte [] ToByteArray()
			{
                byte bOffset = 0;
                byte[] aKeyEntry = new byte[64];

                // The key arrays needed for the current key type must already hold at least as
                // many bytes as copied here, otherwise Array.Copy throws.
                if (this.SET.KeyType.Equals(KeyType.AES_256)) //AES 256
                    System.Array.Copy(this.KeyA, 0, aKeyEntry, 0, 48);
                else if (this.SET.KeyType.Equals(KeyType.AES_192) || this.SET.KeyType.Equals(KeyType.TDEA3)) //3DES || AES 192
                {
                    System.Array.Copy(this.KeyA, 0, aKeyEntry, 0, 24);
                    System.Array.Copy(this.KeyB, 0, aKeyEntry, 24, 24);
                }
                else //AES 128 || DES
                {
                    System.Array.Copy(this.KeyA, 0, aKeyEntry, 0, 16);
                    System.Array.Copy(this.KeyB, 0, aKeyEntry, 16, 16);
                    System.Array.Copy(this.KeyC, 0, aKeyEntry, 32, 16);
                }

                // Fields after the keys always start at offset 48, however many key bytes the key
                // type uses.
                bOffset = 48;
                System.Array.Copy(this.DF_AID, 0, aKeyEntry, bOffset, 3);
                bOffset += 3;
                aKeyEntry[bOffset++] = this.DF_KeyNo;

                aKeyEntry[bOffset++] = this.KeyNoCEK;
                aKeyEntry[bOffset++] = this.KeyVCEK;
                aKeyEntry[bOffset++] = this.RefNoKUC;

                // SET and ExtSET are written low byte first, and only their lower 16 bits are
                // kept.
                aKeyEntry[bOffset++] = (byte)((int)this.SET);
                aKeyEntry[bOffset++] = (byte)((int)this.SET >> 8);

                aKeyEntry[bOffset++] = this.VersionA;
                aKeyEntry[bOffset++] = this.VersionB;
                aKeyEntry[bOffset++] = this.VersionC;

                aKeyEntry[bOffset++] = (byte)((int) this.ExtSET);
                aKeyEntry[bOffset++] = (byte)((int) this.ExtSET >> 8);

                aKeyEntry[bOffset++] = this.KeyNoAEK;
                aKeyEntry[bOffset++] = this.KeyVAEK;

                return aKeyEntry;
			}
		}
		/// 	
		/// Store KUC Structure, see Mantis REQ 6593
		///  
        public class ChangeKUCEntry_ProMas
        {
            /// <summary>
            /// Only bits 5-7 are used by properties here. The other bits pass through the byte
            /// conversions unchanged.
            /// </summary>
            private Int32 dwProMask;
            /// 
            /// Declares an implicit cast from byte to 
            /// ProMask
            /// 
            public static implicit operator Sam.ChangeKUCEntry_ProMas(Byte bProMask)
            {
                Sam.ChangeKUCEntry_ProMas ProMask = new Sam.ChangeKUCEntry_ProMas();
                ProMask.dwProMask = (int)bProMask;
                return ProMask;
            }
            /// 
            /// Declares an implicit cast from  to byte
            /// 
            public static implicit operator Byte(Sam.ChangeKUCEntry_ProMas oProMask)
            {
                return (byte)oProMask.dwProMask;
            }
            /// 
            /// Update Limit Allow or not
            /// 
            public Boolean UpdateLimit
            {
                get
                {
                    return ((dwProMask & 0x80) != 0x00);
                }
                set
                {
                    if (value)
                        dwProMask |= 0x80;
                    else
                        dwProMask &= ~0x80;
                }
            }
            /// 
            /// Update of KeyNoCKUC Allow or not
            /// 
            public Boolean UpdateKeyNoCKUC
            {
                get
                {
                    return ((dwProMask & 0x40) != 0x00);
                }
                set
                {
                    if (value)
                        dwProMask |= 0x40;
                    else
                        dwProMask &= ~0x40;
                }
            }
            /// 
            /// Update of KeyVCKUC Allow or not
            /// 
            public Boolean UpdateKeyVCKUC
            {
                get
                {
                    return ((dwProMask & 0x20) != 0x00);
                }
                set
                {
                    if (value)
                        dwProMask |= 0x20;
                    else
                        dwProMask &= ~0x20;
                }
            }
        }
		/// 
		/// KUC Entry structure
		///  
		public class KucEntry
		{
			/// Limit value
			public UInt32 Limit;
			/// Key No for KUC
			public Byte KeyNoCKUC;
			/// Key Version for KUC
			public Byte KeyVCKUC;
			/// Current Limit value
			public UInt32 CurrentValue;
			/// Standard constructor with invalid values
			public KucEntry()
			{
                // 0xFFFFFFFF as the limit and 0xFE as the key number mark the entry as unset.
                this.Limit = 0xFFFFFFFF;
                this.KeyNoCKUC = 0xFE;
                this.KeyVCKUC = 0x00;
			}

            /// <summary>
            /// Reads the 10-byte stored form, little-endian: Limit (0-3), KeyNoCKUC (4), KeyVCKUC
            /// (5), CurrentValue (6-9). For example, bytes 00 01 00 00 give a Limit of 256.
            /// </summary>
            public KucEntry(byte[] aKuc)
            {
                // A null or short input leaves every field 0. It does not get the
                // invalid-reference defaults of the parameterless constructor.
                if (aKuc == null) return;
                if (aKuc.Length < 10) return;

                this.Limit = (UInt32)(aKuc[3] << 24 | aKuc[2] << 16 | aKuc[1] << 8 | aKuc[0]);
                this.KeyNoCKUC = aKuc[4];
                this.KeyVCKUC = aKuc[5];
                this.CurrentValue = (UInt32)(aKuc[9] << 24 | aKuc[8] << 16 | aKuc[7] << 8 | aKuc[6]);
            }

            /// <summary>
            /// Produces only the 6 writable bytes. CurrentValue is not included, so a parse
            /// followed by a write does not round-trip the counter.
            /// </summary>
            public byte[] ToByteArray()
            {
                byte[] aKuc = new byte[6];

                aKuc[0] = (byte)this.Limit;
                aKuc[1] = (byte)(this.Limit >> 8);
                aKuc[2] = (byte)(this.Limit >> 16);
                aKuc[3] = (byte)(this.Limit >> 24);
                aKuc[4] = this.KeyNoCKUC;
                aKuc[5] = this.KeyVCKUC;

                return aKuc;
            }
		}
		/// 	
		/// Secret key dump command structure
		/// 
		/// 
		/// Defines the status flags to be used during secret key dump. See Mantis REQ 5721.
		///  
        public class DumpSecretKey_Crypto
        {
            /// <summary>
            /// Bit 0 selects the encrypted dump and bit 1 the diversified dump. Other bits survive
            /// the byte conversions untouched.
            /// </summary>
            private Int32 dwCrypto;
            /// 
            /// Declares an implicit cast from byte to 
            /// Crypto
            /// 
            public static implicit operator Sam.DumpSecretKey_Crypto(Byte bCrypto)
            {
                Sam.DumpSecretKey_Crypto Crypto = new Sam.DumpSecretKey_Crypto();
                Crypto.dwCrypto = (int)bCrypto;
                return Crypto;
            }
            /// 
            /// Declares an implicit cast from  to byte
            /// 
            public static implicit operator Byte(Sam.DumpSecretKey_Crypto oCrypto)
            {
                return (byte)oCrypto.dwCrypto;
            }
            /// 
            /// Data encrypted mode allowed
            /// 
            public Boolean EncryptedDump
            {
                get
                {
                    if ((dwCrypto & 0x1) != 0x00) return true; else return false;
                }
                set
                {
                    if (value) dwCrypto |= 0x1; else dwCrypto &= ~0x1;
                }
            }
            /// 
            /// Diversified mode allowed
            /// 
            public Boolean DiversifiedDump
            {
                get
                {
                    if ((dwCrypto & 0x2) != 0x00) return true; else return false;
                }
                set
                {
                    if (value) dwCrypto |= 0x2; else dwCrypto &= ~0x2;
                }
            }
        }
		/// 	
		/// Verify and Generate MAC structure
		/// 
		/// 
		/// Defines the status flags to be used during verify and generate MAC command. See Mantis REQ 5728.
		///  
        public class VerifyGenerateMAC_Num
        {
            private Int32 dwNum;
            /// 
            /// Declares an implicit cast from byte to 
            /// Num
            /// 
            public static implicit operator Sam.VerifyGenerateMAC_Num(Byte bNum)
            {
                Sam.VerifyGenerateMAC_Num Num = new Sam.VerifyGenerateMAC_Num();
                Num.dwNum = (int)bNum;
                return Num;
            }
            /// 
            /// Declares an implicit cast from  to byte
            /// 
            public static implicit operator Byte(Sam.VerifyGenerateMAC_Num oNum)
            {
                return (byte)oNum.dwNum;
            }
            /// 
            /// Use MFP command set
            /// 
            public Boolean UseMFPTruncation
            {
                get
                {
                    return (0x80 == (dwNum & 0x80));
                }
                set
                {
                    if (value)
                    {
                        dwNum |= 0x80;
                    }
                    else
                    {
                        dwNum &= 0x7F;
                    }
                }
            }
            /// 
            /// Number of MAC Bytes
            /// 
            public byte NumOfMacBytes
            {
                get
                {
                    // The MAC length is held in the low 5 bits, so it ranges from 0 to 31.
                    return (byte)(dwNum & 0x1F);
                }
                set
                {
                    // Keeps bits 5-7 and replaces only the length. Values above 31 are masked, so
                    // 33 is stored as 1.
                    dwNum &= 0xE0;
                    dwNum |= (byte)(value & 0x1F);
                }
            }
        }

        public partial class PKI_RSA_KeyEntry
        {
            /// Length of the RSA modulus
            public UInt16 NLen;
            /// Length of the RSA Public Exponent
            public UInt16 eLen;
            /// RSA modulus
            public byte[] N;
            /// RSA public Exponent
            public byte[] e;
            /// RSA Prime 1 Length
            public UInt16 pLen;
            /// RSA Prime 2 Length
            public UInt16 qLen;
            /// RSA Prime 1
            public byte[] p;
            /// RSA Prime 2
            public byte[] q;
            /// RSA Private Exponent 1
            public byte[] dP;
            /// RSA Private Exponent 2
            public byte[] dQ;
            /// RSA Coefficient
            public byte[] ipq;
            /// Key Number for the Key to be changed
            public Byte KeyNoCEK;
            /// Key Version for CKey
            public Byte KeyVCEK;
            /// Reference to the KUC Entry
            public Byte RefNoKUC;
            /// Blocks the key with separate bits so that different commands can be blocked selectively
            public Sam.PKI_RSA_KeyEntry.Set SET;
            /// Key Number of the key that authenticates
            public Byte KeyNoAEK;
            /// Key Version of the authentication key with which host is authenticated
            public Byte KeyVAEK;
            /// 
            /// Default constructor
            /// 
            public PKI_RSA_KeyEntry()
            {
                // Unlike KeyEntry, key numbers default to 0 here instead of the 0xFE no-key
                // marker. Only the KUC reference is marked unused.
                this.SET = new Sam.PKI_RSA_KeyEntry.Set();
                this.RefNoKUC = 0xFF; // = Invalid KUC Reference
                this.KeyNoCEK = 0x00;
                this.KeyNoAEK = 0x00;
            }
        }

        public Status_t Cmd_X_ISO14443_3_ActivateIdle(Byte bOption, Byte bNumCards, Int32 dwTime, Byte[] aAtqaIn, Byte[] aSakIn, out ActivateIdleParams[] stCardInfo)
        {
            Byte[] aCardInfo = null;
            IntPtr pResponse = IntPtr.Zero;
            UInt16 wRespLen = 0;

            Status_t oStatus = (Status_t)phhalHw_Sam_Cmd_X_ISO14443_3_ActivateIdle(ref this.m_DataParamsInt[0], bOption, bNumCards, (UInt16)dwTime, aAtqaIn, aSakIn, ref pResponse, ref wRespLen);

            // stCardInfo is null whenever the call fails or returns no bytes, even if cards were
            // requested.
            if (wRespLen > 0 && oStatus.Equals(Error_Gen.SUCCESS))
            {
                aCardInfo = new byte[wRespLen];
                Marshal.Copy(pResponse, aCardInfo, 0, wRespLen);

                // With more than one card requested, the response starts with a count byte giving
                // the number of cards found. With one card there is no count byte and the array
                // always has a single element.
                stCardInfo = new ActivateIdleParams[bNumCards > 1 ? aCardInfo[0] : bNumCards];
                
                // Single-card layout: ATQA (2 bytes), SAK (1), UID length (1), then the UID, all
                // starting at offset 0.
                if (bNumCards == 1)
                {
                    stCardInfo[0].aAtqa = new byte[2];
                    Array.Copy(aCardInfo, stCardInfo[0].aAtqa, 2);
                    stCardInfo[0].bSak = aCardInfo[2];
                    stCardInfo[0].aUid = new byte[aCardInfo[3]];
                    Array.Copy(aCardInfo, 4, stCardInfo[0].aUid, 0, aCardInfo[3]);
                }
                else
                {
                    // Multi-card records start after the count byte at offset 1. Each record uses
                    // the single-card layout and its length depends on its own UID length byte.
                    int iPos = 1;
                    for (int i = 0; i < aCardInfo[0]; i++)
                    {
                        stCardInfo[i].aAtqa = new byte[2];
                        Array.Copy(aCardInfo, iPos, stCardInfo[i].aAtqa, 0, 2);
                        stCardInfo[i].bSak = aCardInfo[iPos + 2];
                        stCardInfo[i].aUid = new byte[aCardInfo[iPos + 3]];
                        Array.Copy(aCardInfo, iPos + 4, stCardInfo[i].aUid, 0, aCardInfo[iPos + 3]);

                        // Advance past ATQA, SAK, the length byte and the UID. For example, a
                        // 7-byte UID makes a 4 + 7 = 11-byte record, so the next record starts at
                        // 1 + 11 = 12.
                        iPos = iPos + 4 + stCardInfo[i].aUid.Length;
                    }
                }
            }
            else
                stCardInfo = null;

            return oStatus;
        }

        public Status_t Cmd_X_ISO14443_3_ActivateWakeUp(Byte[] aUid)
        {
            // A null UID is sent with length 0. Lengths are cast to a byte, so the buffer must
            // stay within 255 bytes.
            return (Status_t)phhalHw_Sam_Cmd_X_ISO14443_3_ActivateWakeUp(ref this.m_DataParamsInt[0], aUid, (Byte)(aUid == null ? 0x00 :  aUid.Length));
        }

        public Status_t Cmd_X_ISO14443_3_HaltA()
        {
            return (Status_t)phhalHw_Sam_Cmd_X_ISO14443_3_HaltA(ref this.m_DataParamsInt[0]);
        }

        /// <summary>
        /// Transparently exchanges a frame to the card. No handling is done concerning the request flow.
        /// </summary>
        /// <param name="aTxBuffer">Pointer to a buffer containing the command to send</param>
        /// <param name="bTxBitLen">Transmit bit length</param>
        /// <param name="aRxBuffer">Received data</param>
        /// <param name="bRxBitLen">Number of bits received</param>
        public Status_t Cmd_X_ISO14443_3_TransparentExchange(Byte[] aTxBuffer, Byte bTxBitLen, out Byte[] aRxBuffer, out Byte bRxBitLen)
        {
            UInt16 wRxLen = 0;
            IntPtr pRxBuffer = IntPtr.Zero;
            bRxBitLen = 0;

            // The transmit length is sent in bytes and bTxBitLen separately, so a partial last
            // byte is possible. The received bit count is reported the same way.
            Status_t oStatus = (Status_t)phhalHw_Sam_Cmd_X_ISO14443_3_TransparentExchange(ref this.m_DataParamsInt[0], aTxBuffer, (Byte)(aTxBuffer == null ? 0x00 : aTxBuffer.Length), bTxBitLen, ref pRxBuffer, ref wRxLen, ref bRxBitLen);

            // Receive data is copied out of native memory before returning. aRxBuffer is null when
            // nothing was received or the status is not a success status.
            aRxBuffer = MarshalCopy(oStatus, pRxBuffer, wRxLen);

            return oStatus;
        }

        /// <summary>
        /// Executed RATS and PPS loop to negociate max bitrate
        /// </summary>
        /// <param name="bCidIn">Card identifier to indicate to the card</param>
        /// <param name="bDsiIn">max bitrate from PCD to PICC</param>
        /// <param name="bDriIn">max bitrate from PICC to PCD</param>
        /// <param name="bCidOut">Received CID</param>
        /// <param name="bDsiOut">Received DSI</param>
        /// <param name="bDriOut">Received DRI</param>
        /// <param name="aAts">Received ATS</param>
        public Status_t Cmd_X_ISO14443_4_RATS_PPS(Byte bCidIn, Byte bDsiIn, Byte bDriIn, out Byte bCidOut, out Byte bDsiOut, out Byte bDriOut, out Byte[] aAts)
        {
            bCidOut = 0x00;
            bDsiOut = 0x00;
            bDriOut = 0x00;

            // Pre-sized to 256 bytes because the native call writes into this buffer directly
            // instead of returning a pointer, and a length byte cannot describe more than 255.
            aAts = new byte[256];

            Status_t oStatus = (Status_t)phhalHw_Sam_Cmd_X_ISO14443_4_RATS_PPS(ref this.m_DataParamsInt[0], bCidIn, bDsiIn, bDriIn, ref bCidOut, ref bDsiOut, ref bDriOut, aAts);

            // The first returned byte is taken as the ATS length, so the 256-byte scratch buffer
            // is cut to that many bytes. On failure the caller gets null instead of the scratch
            // buffer.
            if (oStatus.Equals(Error_Gen.SUCCESS))
                Array.Resize<byte>(ref aAts, aAts[0]);
            else
                aAts = null;

            return oStatus;
        }

        public Status_t Cmd_X_ISO14443_4_Init(Byte bCid, Byte bDri, Byte bDsi, Byte bFwi, Byte bFsci)
        {
            return (Status_t)phhalHw_Sam_Cmd_X_ISO14443_4_Init(ref this.m_DataParamsInt[0], bCid, bDri, bDsi, bFwi, bFsci);
        }

        public Status_t Cmd_X_ISO14443_4_Exchange(UInt16 wOption, Byte[] aAppDataIn, out Byte[] aAppDataOut)
        {
            UInt16 wRxlen = 0;
            IntPtr pRxBuffer = IntPtr.Zero;

            // The application data length is cast to a byte, so inputs must stay within 255 bytes.
            Status_t oStatus = (Status_t)phhalHw_Sam_Cmd_X_ISO14443_4_Exchange(ref this.m_DataParamsInt[0], wOption, aAppDataIn, (Byte)(aAppDataIn == null ? 0x00 : aAppDataIn.Length), ref pRxBuffer, ref wRxlen);

            aAppDataOut = MarshalCopy(oStatus, pRxBuffer, wRxlen);

            return oStatus;
        }

        /// <summary>
        /// Presence check command
        /// </summary>
        public Status_t Cmd_X_ISO14443_4_PresenceCheck()
        {
            return (Status_t)phhalHw_Sam_Cmd_X_ISO14443_4_PresenceCheck(ref this.m_DataParamsInt[0]);
        }

        /// <summary>
        /// Deselects the target card
        /// </summary>
        /// <param name="bFreeCid">Action to be done after the deselction</param>
        public Status_t Cmd_X_ISO14443_4_Deselect(Byte bFreeCid)
        {
            return (Status_t)phhalHw_Sam_Cmd_X_ISO14443_4_Deselect(ref this.m_DataParamsInt[0], bFreeCid);
        }

        /// <summary>
        /// Frees the CID from the list of usable CIDs
        /// </summary>
        /// <param name="aCid">Buffer containing the CIDs to be freed</param>
        public Status_t Cmd_X_ISO14443_4_FreeCid(Byte[] aCid)
        {
            return (Status_t)phhalHw_Sam_Cmd_X_ISO14443_4_FreeCid(ref this.m_DataParamsInt[0], aCid, (Byte)(aCid == null ? 0x00 : aCid.Length));
        }

        /// <summary>
        /// Internal authentication command.
        /// </summary>
        /// <param name="bOption">If TRUE, authenticate, otherwise only return random</param>
        /// <param name="aOptsA">Options data</param>
        /// <param name="aRndA">Random</param>
        /// <param name="aResponse">Response buffer</param>
        /// <returns>Success if successful</returns>
        public Status_t Cmd_SAM_ISOInternalAuthenticate(Byte bOption, Byte[] aOptsA, ref Byte[] aRndA, out Byte[] aResponse)
        {
            IntPtr pResponse = IntPtr.Zero;
            UInt16 bRespLen = 0;
            // The current length of aRndA is passed in by reference, so aRndA must not be null
            // here. Unlike the other buffers, it has no null guard.
            Byte bRndALen = (Byte)aRndA.Length;

            Status_t oStatus = (Status_t)phhalHw_Sam_Cmd_SAM_ISOInternalAuthenticate(ref this.m_DataParamsInt[0], bOption, aOptsA, (Byte)(aOptsA == null ? 0x00 : aOptsA.Length), aRndA, ref bRndALen, ref pResponse, ref bRespLen);
            aResponse = MarshalCopy(oStatus, pResponse, bRespLen);

            // When only a random was requested (option 0) and the call did not return a default
            // status, the first byte of aRndA is cleared. The rest of the buffer keeps whatever
            // the native call left in it.
            if (!oStatus.Equals(new Status_t()) && bOption == 0x00)
            {
                // The cleared byte is at index 0 only.
                System.Buffer.SetByte(aRndA, 0, 0x00);
                bRndALen = 0;
            }

            return oStatus;
        }

        /// <summary>
        /// Makes a copy from an IntPtr pointer to a byte array
        /// </summary>
        /// <param name="oStatus">The current status of the operation</param>
        /// <param name="pBuffer">The source pointer</param>
        /// <param name="dwLength">Length of the pointer content</param>
        /// <param name="aPICCErrCode">PICC error code</param>
        /// <param name="wPiccReturnCode">ushort variable, which hold the PICC error code into it</param>
        /// <returns>The pointer content, otherwise null</returns>
        private byte[] MarshalCopy(Status_t oStatus, IntPtr pBuffer, Int32 dwLength, Byte[] aPICCErrCode, out UInt16 wPiccReturnCode)
        {
            // The PICC return code is read from the first two bytes of aPICCErrCode in the
            // platform's byte order. A null buffer reports 0.
            if (aPICCErrCode != null)
                wPiccReturnCode = BitConverter.ToUInt16(aPICCErrCode, 0);
            else
                wPiccReturnCode = 0;

            // Only the success statuses (plain, chaining, PICC chaining active and incomplete
            // byte) with a positive length yield data. Every other status, a zero length or a zero
            // pointer returns null, so callers must check for null and not for an empty array.
            if ((oStatus.Equals(Error_Gen.SUCCESS) || oStatus.Equals(Error_Gen.SUCCESS_CHAINING) || oStatus.Equals(new Status_t(Error_CompCode.HAL, Error.OK_CHAINING_ACTIVE)) || oStatus.Equals(Error_Gen.SUCCESS_INCOMPLETE_BYTE)) && dwLength > 0)
            {

                byte[] aBuffer = null;

                if (pBuffer != IntPtr.Zero)
                {
                    aBuffer = new byte[dwLength];
                    Marshal.Copy(pBuffer, aBuffer, 0, dwLength);
                }

                return aBuffer;
            }
            else
                return null;
        }

        private byte[] MarshalCopy(Status_t oStatus, IntPtr pBuffer, Int32 dwLength)
        {
            // Convenience overload for calls that return no PICC error code. The code it would
            // produce is discarded.
            UInt16 wValue = 0;
            return MarshalCopy(oStatus, pBuffer, dwLength, null, out wValue);
        }
    }
}
