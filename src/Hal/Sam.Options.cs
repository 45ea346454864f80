using System;
using System.Collections.Generic;

namespace BraviNor.Hal {
	/// <summary>
	/// SAM specific definitions.
	/// </summary>
	public partial class Sam : Generic {
		#region Structs

		/// <summary>
		/// Represents the PKI RSA Key Entry structure used within the SAM.
		/// </summary>
		public partial class PKI_RSA_KeyEntry {
			/// <summary>
			/// Creates the key entry from its serialized representation.
			/// </summary>
			public PKI_RSA_KeyEntry(byte[] aKeyEntry, bool boAEK_Available = false) {
				// The entry is parsed strictly in order from the start of the buffer, and every
				// field's position depends on the optional fields before it. A buffer shorter than
				// the lengths it declares makes the byte reads or Array.Copy throw, and no partial
				// object is returned.
				ushort wOffset = 0;

				// This placeholder is replaced at once by the implicit ushort conversion on the
				// next line. SET is a reference, so it must exist before IncludePrivateKey is read
				// below.
				SET = new Set();
				// SET is two bytes, most significant first. For example, bytes 0x00 0x01 give
				// 0x0001, which sets IncludePrivateKey.
				SET = (ushort)((ushort)SET | (aKeyEntry[wOffset++] << 8));
				SET = (ushort)((ushort)SET | aKeyEntry[wOffset++]);

				KeyNoCEK = aKeyEntry[wOffset++];
				KeyVCEK = aKeyEntry[wOffset++];
				RefNoKUC = aKeyEntry[wOffset++];

				// The AEK key number and version are present only when the caller says so. The
				// flag must match the buffer, or every later field is read two bytes off.
				if (boAEK_Available) {
					KeyNoAEK = aKeyEntry[wOffset++];
					KeyVAEK = aKeyEntry[wOffset++];
				}

				// Each length is a big-endian ushort. For example, bytes 0x01 0x00 give NLen =
				// 256, so the modulus takes the next 256 bytes.
				NLen = (ushort)(aKeyEntry[wOffset++] << 8);
				NLen = (ushort)(NLen | aKeyEntry[wOffset++]);
				eLen = (ushort)(aKeyEntry[wOffset++] << 8);
				eLen = (ushort)(eLen | aKeyEntry[wOffset++]);

				// The prime lengths are stored only for entries that carry a private key. Without
				// this flag, pLen and qLen stay 0 and no private parts are read.
				if (SET.IncludePrivateKey) {
					pLen = (ushort)(aKeyEntry[wOffset++] << 8);
					pLen = (ushort)(pLen | aKeyEntry[wOffset++]);
					qLen = (ushort)(aKeyEntry[wOffset++] << 8);
					qLen = (ushort)(qLen | aKeyEntry[wOffset++]);
				}

				// The modulus comes directly after the length header. The offset grows by each
				// part's length so the next part starts right after it.
				N = new byte[NLen];
				Array.Copy(aKeyEntry, wOffset, N, 0, NLen);
				wOffset += NLen;

				e = new byte[eLen];
				Array.Copy(aKeyEntry, wOffset, e, 0, eLen);
				wOffset += eLen;

				// The private CRT parts follow in a fixed order: p, q, dP, dQ, ipq. dP uses the
				// width of p, while dQ and ipq use the width of q.
				if (SET.IncludePrivateKey) {
					p = new byte[pLen];
					Array.Copy(aKeyEntry, wOffset, p, 0, pLen);
					wOffset += pLen;

					q = new byte[qLen];
					Array.Copy(aKeyEntry, wOffset, q, 0, qLen);
					wOffset += qLen;

					dP = new byte[pLen];
					Array.Copy(aKeyEntry, wOffset, dP, 0, pLen);
					wOffset += pLen;

					dQ = new byte[qLen];
					Array.Copy(aKeyEntry, wOffset, dQ, 0, qLen);
					wOffset += qLen;

					// ipq is the last field, so the offset is not advanced after it.
					ipq = new byte[qLen];
					Array.Copy(aKeyEntry, wOffset, ipq, 0, qLen);

					// The CRT exponents and coefficient are stored at full field width with
					// leading zeros. The zeros are removed here so these arrays hold the minimal
					// big-endian value. For example, 00 00 12 34 becomes 12 34. Pad2LengthBE
					// widens them again when the entry is serialized.
					RemovePaddingBE(ref dP);
					RemovePaddingBE(ref dQ);
					RemovePaddingBE(ref ipq);
				}
			}

			/// <summary>
			/// Serializes the key entry. Returns null if there is no data.
			/// </summary>
			public byte[] ToByteArray(bool boAEK_Available = false) {
				// Fields are written in the same big-endian order the constructor reads. The AEK
				// flag passed here decides whether those two bytes are written, just as it does
				// when parsing.
				var aKeyEntry = new List<byte>();

				// High byte first, matching how the constructor rebuilds SET.
				aKeyEntry.Add((byte)((ushort)SET >> 8));
				aKeyEntry.Add((byte)(ushort)SET);
				aKeyEntry.Add(KeyNoCEK);
				aKeyEntry.Add(KeyVCEK);
				aKeyEntry.Add(RefNoKUC);

				if (boAEK_Available) {
					aKeyEntry.Add(KeyNoAEK);
					aKeyEntry.Add(KeyVAEK);
				}

				// The length fields are written from NLen, eLen, pLen and qLen, not from the array
				// lengths. Callers changing N, e, p or q must keep these counts in step.
				aKeyEntry.Add((byte)(NLen >> 8));
				aKeyEntry.Add((byte)NLen);
				aKeyEntry.Add((byte)(eLen >> 8));
				aKeyEntry.Add((byte)eLen);

				// The prime lengths are written only for entries that carry a private key, the
				// same rule the constructor uses.
				if (SET.IncludePrivateKey) {
					aKeyEntry.Add((byte)(pLen >> 8));
					aKeyEntry.Add((byte)pLen);
					aKeyEntry.Add((byte)(qLen >> 8));
					aKeyEntry.Add((byte)qLen);
				}

				aKeyEntry.AddRange(N);
				aKeyEntry.AddRange(e);

				// The private parts follow the public ones in the order p, q, dP, dQ, ipq.
				if (SET.IncludePrivateKey) {
					aKeyEntry.AddRange(p);
					aKeyEntry.AddRange(q);
					// dP, dQ and ipq were trimmed of leading zeros on parsing. They are widened
					// back to their field width here. For example, 12 34 with pLen = 4 becomes 00
					// 00 12 34.
					aKeyEntry.AddRange(Pad2LengthBE(dP, pLen));
					aKeyEntry.AddRange(Pad2LengthBE(dQ, qLen));
					aKeyEntry.AddRange(Pad2LengthBE(ipq, qLen));
				}

				return aKeyEntry.Count == 0 ? null : aKeyEntry.ToArray();
			}

			/// <summary>
			/// Removes the leading zero bytes of a big endian value.
			/// </summary>
			private static void RemovePaddingBE(ref byte[] aData) {
				// The loop scans for the first non-zero byte. If every byte is zero, or the array
				// is empty, the array is left unchanged and keeps its full length.
				for (int dwIndex = 0; dwIndex < aData.Length; dwIndex++) {
					if (aData[dwIndex] != 0) {
						// The copy shifts the value to the front of the same array, and the resize
						// then drops the tail. Array.Copy handles overlapping source and
						// destination within one array. For example, 00 00 AB with dwIndex = 2
						// becomes AB.
						Array.Copy(aData, dwIndex, aData, 0, aData.Length - dwIndex);
						Array.Resize(ref aData, aData.Length - dwIndex);
						return;
					}
				}
			}

			/// <summary>
			/// Pads a big endian value with leading zero bytes up to the given length.
			/// </summary>
			private static byte[] Pad2LengthBE(byte[] aData, int dwLength) {
				// A value already as long as the field, or longer, is returned as the same
				// instance without copying or truncating. A longer value therefore makes the
				// written field longer than its declared length.
				if (aData.Length >= dwLength) {
					return aData;
				}

				// A new array starts all zero, so copying the value to its end leaves the leading
				// bytes as the big-endian padding.
				var aPadded = new byte[dwLength];
				Array.Copy(aData, 0, aPadded, dwLength - aData.Length, aData.Length);
				return aPadded;
			}

			/// <summary>
			/// Set of flags that represent the settings of a RSA key.
			/// </summary>
			public class Set {
				/// <summary>
				/// The flags are held in an int but converted to and from ushort. Only the low 16
				/// bits take part, and bits 0x0001 through 0x0200 are defined below.
				/// </summary>
				private int dwSet;

				/// <summary>
				/// A new Set is made on each conversion. Assigning a ushort to SET replaces the
				/// object rather than changing it in place.
				/// </summary>
				public static implicit operator Set(ushort wSet) {
					var oSet = new Set {
						dwSet = wSet,
					};
					return oSet;
				}

				public static implicit operator ushort(Set oSet) {
					return (ushort)oSet.dwSet;
				}

				/// <summary>
				/// Defines whether the private key is or should part of the RSA keypair or RSA
				/// private key.
				/// </summary>
				public bool IncludePrivateKey {
					// Bit 0x0001 controls whether the prime lengths and the private CRT parts are
					// present in the serialized entry.
					get => (dwSet & 0x0001) != 0;
					set {
						if (value) {
							dwSet |= 0x0001;
						} else {
							dwSet &= ~0x0001;
						}
					}
				}

				/// <summary> Defines whether the private key may be (final) exported. </summary>
				public bool AllowPrivateKeyExport {
					get => (dwSet & 0x0002) != 0;
					set {
						if (value) {
							dwSet |= 0x0002;
						} else {
							dwSet &= ~0x0002;
						}
					}
				}

				/// <summary> Disables the specified key entry/record. </summary>
				public bool DisableKeyEntry {
					get => (dwSet & 0x0004) != 0;
					set {
						if (value) {
							dwSet |= 0x0004;
						} else {
							dwSet &= ~0x0004;
						}
					}
				}

				/// <summary> Disables the use of the RSA key for encipherment operation. </summary>
				public bool DisableEncryptionHandling {
					get => (dwSet & 0x0008) != 0;
					set {
						if (value) {
							dwSet |= 0x0008;
						} else {
							dwSet &= ~0x0008;
						}
					}
				}

				/// <summary> Disables the use of the RSA key for signature operation. </summary>
				public bool DisableSignatureHandling {
					get => (dwSet & 0x0010) != 0;
					set {
						if (value) {
							dwSet |= 0x0010;
						} else {
							dwSet &= ~0x0010;
						}
					}
				}

				/// <summary> Enables the update of existing key entries (in place). </summary>
				public bool EnableUpdateKeyEntries {
					get => (dwSet & 0x0020) != 0;
					set {
						if (value) {
							dwSet |= 0x0020;
						} else {
							dwSet &= ~0x0020;
						}
					}
				}

				/// <summary>
				/// Defines the private key representation as follows:
				/// 0 = RSA CRT information is used as representation of the private key
				/// 1 = Private exponent(d), modul(N) is used as representation of the private key
				/// </summary>
				public bool PrivateKeyRepresentation {
					get => (dwSet & 0x0040) != 0;
					set {
						if (value) {
							dwSet |= 0x0040;
						} else {
							dwSet &= ~0x0040;
						}
					}
				}

				/// <summary> Enables the update of keys by using a KeyEntry with encrypted KeyEntry fields. </summary>
				public bool EnableEncipherKeyEntries {
					get => (dwSet & 0x0080) != 0;
					set {
						if (value) {
							dwSet |= 0x0080;
						} else {
							dwSet &= ~0x0080;
						}
					}
				}

				/// <summary> Forces the import of a key to be only used for internal host key usage (internal decipherment only). </summary>
				public bool ForceKeyUsageInternalHost {
					get => (dwSet & 0x0100) != 0;
					set {
						if (value) {
							dwSet |= 0x0100;
						} else {
							dwSet &= ~0x0100;
						}
					}
				}

				/// <summary> Enables the possibility to update the key KUC internally. </summary>
				public bool ForceKeyChangeInternalHost {
					get => (dwSet & 0x0200) != 0;
					set {
						if (value) {
							dwSet |= 0x0200;
						} else {
							dwSet &= ~0x0200;
						}
					}
				}
			}
		}

		/// <summary>
		/// Bit field that specifies additional properties of the RSA key generation operation.
		/// </summary>
		public class PKI_RSA_GenerateKeyPair_Option {
			/// <summary>
			/// This holds a one-byte option value. The byte conversion drops anything above bit 7.
			/// </summary>
			private int dwOption;

			/// <summary>
			/// Each conversion creates a new option object from the raw byte.
			/// </summary>
			public static implicit operator PKI_RSA_GenerateKeyPair_Option(byte bOption) {
				var oOption = new PKI_RSA_GenerateKeyPair_Option {
					dwOption = bOption,
				};
				return oOption;
			}

			public static implicit operator byte(PKI_RSA_GenerateKeyPair_Option oOption) {
				return (byte)oOption.dwOption;
			}

			/// <summary> Includes the version code of the authentication key for the calculation of the MAC. </summary>
			public bool IncludeAEK {
				get => (dwOption & 0x02) != 0;
				set {
					if (value) {
						dwOption |= 0x02;
					} else {
						dwOption &= ~0x02;
					}
				}
			}

			/// <summary>
			/// Allows the host to provide the exponent for the RSA key pair generation (but not for
			/// the public part of the RSA key).
			/// </summary>
			public bool ExponentProvidedByHost {
				get => (dwOption & 0x01) != 0;
				set {
					if (value) {
						dwOption |= 0x01;
					} else {
						dwOption &= ~0x01;
					}
				}
			}
		}

		/// <summary>
		/// Bit field that specifies additional properties of the RSA key import operation.
		/// </summary>
		public class PKI_RSA_ImportKey_Option {
			private int dwOption;

			public static implicit operator PKI_RSA_ImportKey_Option(byte bOption) {
				var oOption = new PKI_RSA_ImportKey_Option {
					dwOption = bOption,
				};
				return oOption;
			}

			public static implicit operator byte(PKI_RSA_ImportKey_Option oOption) {
				return (byte)oOption.dwOption;
			}

			/// <summary> Includes the version code of the authentication key for the calculation of the MAC. </summary>
			public bool IncludeAEK {
				get => (dwOption & 0x02) != 0;
				set {
					if (value) {
						dwOption |= 0x02;
					} else {
						dwOption &= ~0x02;
					}
				}
			}

			/// <summary>
			/// Specifies whether only the settings of the key entry are to be updated.
			/// </summary>
			public bool UpdateKeySettingsOnly {
				get => (dwOption & 0x01) != 0;
				set {
					if (value) {
						dwOption |= 0x01;
					} else {
						dwOption &= ~0x01;
					}
				}
			}
		}

		/// <summary>
		/// Bit field that defines how the VCA calculates the session keys.
		/// </summary>
		public class VCA_Select_Option {
			private int dwOption;

			/// <summary>
			/// Each conversion creates a new option object. Conversion back to byte keeps only the
			/// low 8 bits.
			/// </summary>
			public static implicit operator VCA_Select_Option(byte bOption) {
				var oOption = new VCA_Select_Option {
					dwOption = bOption,
				};
				return oOption;
			}

			public static implicit operator byte(VCA_Select_Option oOption) {
				return (byte)oOption.dwOption;
			}

			/// <summary> The session key for encipherment is diversified using the KDF. </summary>
			public bool ENCKeyDiversification {
				get => (dwOption & 0x01) != 0;
				set {
					if (value) {
						dwOption |= 0x01;
					} else {
						dwOption &= ~0x01;
					}
				}
			}

			/// <summary>
			/// The session key for MAC calculation uses no standard.
			/// Every nibble of the 24 byte constant string (used for key diversification) can be
			/// replaced by specific values: use placeholders
			/// </summary>
			public bool MACKeyDiversification_DivInput {
				get => (dwOption & 0x02) != 0;
				set {
					if (value) {
						dwOption |= 0x02;
					} else {
						dwOption &= ~0x02;
					}
				}
			}

			/// <summary>
			/// The session key for MAC calculation uses the KDF as used for VCA secure messaging.
			/// The 24 byte constant string (used for the key diversification input) may contain
			/// nibble placeholders.
			/// </summary>
			public bool MACKeyDiversification_VCUID {
				get => (dwOption & 0x04) != 0;
				set {
					if (value) {
						dwOption |= 0x04;
					} else {
						dwOption &= ~0x04;
					}
				}
			}

			/// <summary>
			/// The session key for MAC calculation uses the KDF as used for VCA secure messaging.
			/// The 24 byte constant string (used for the key diversification input) may contain
			/// nibble placeholders.
			/// </summary>
			public bool MACKeyDiversification_VCUID_DivInput {
				// This setting covers both bits 0x02 and 0x04 together. The getter is true if
				// either bit is set, so it overlaps with the two single-bit properties above.
				// Clearing with 0xF9 removes both bits and also drops any bits above 7.
				get => (dwOption & 0x06) != 0;
				set {
					if (value) {
						dwOption |= 0x06;
					} else {
						dwOption &= 0xF9;
					}
				}
			}

			/// <summary>
			/// Specifies whether the MFD or SO-DD VC is to be used:
			/// 0 = MFD
			/// 1 = SO-DD
			/// </summary>
			public bool Use2PartVariantSupport {
				get => (dwOption & 0x08) != 0;
				set {
					if (value) {
						dwOption |= 0x08;
					} else {
						dwOption &= ~0x08;
					}
				}
			}
		}

		/// <summary>
		/// Bit field that specifies additional properties of the VCA proximity check command.
		/// </summary>
		public class VCA_ProximityCheck_Option {
			private int dwOption;

			/// <summary>
			/// Each conversion creates a new option object. Only bits 0x01, 0x02 and 0x04 have
			/// properties here.
			/// </summary>
			public static implicit operator VCA_ProximityCheck_Option(byte bOption) {
				var oOption = new VCA_ProximityCheck_Option {
					dwOption = bOption,
				};
				return oOption;
			}

			public static implicit operator byte(VCA_ProximityCheck_Option oOption) {
				return (byte)oOption.dwOption;
			}

			/// <summary>
			/// Specifies whether key diversification shall be used for response verification or not:
			/// 0 = No key diversification
			/// 1 = Key diversification
			/// </summary>
			public bool UseKeyDiversification {
				get => (dwOption & 0x01) != 0;
				set {
					if (value) {
						dwOption |= 0x01;
					} else {
						dwOption &= ~0x01;
					}
				}
			}

			/// <summary>
			/// Specifies whether randomized proximity check shall be used with a random command
			/// code:
			/// 0 = No randomized proximity check
			/// 1 = Randomized proximity check
			/// </summary>
			public bool UseRandomProcessing {
				get => (dwOption & 0x02) != 0;
				set {
					if (value) {
						dwOption |= 0x02;
					} else {
						dwOption &= ~0x02;
					}
				}
			}

			/// <summary>
			/// Specifies whether the proximity check is wrapped inside a ISO7816-4 APDU:
			/// 0 = No wrapping inside ISO7816-4 APDU
			/// 1 = Wrapping inside ISO7816-4 APDU
			/// </summary>
			public bool UseISO7816WrappedFormat {
				get => (dwOption & 0x04) != 0;
				set {
					if (value) {
						dwOption |= 0x04;
					} else {
						dwOption &= ~0x04;
					}
				}
			}
		}

		/// <summary>
		/// These options are specific for DESFire, AV1/2 and AV2 authentication.
		/// </summary>
		public class DESFire_AuthenticateOption {
			private int dwOption;

			/// <summary>
			/// Each conversion creates a new option object from the raw byte. Bit 0x04 and bit 0x40
			/// on its own have no dedicated property.
			/// </summary>
			public static implicit operator DESFire_AuthenticateOption(byte bOption) {
				var oOption = new DESFire_AuthenticateOption {
					dwOption = bOption,
				};
				return oOption;
			}

			public static implicit operator byte(DESFire_AuthenticateOption oOption) {
				return (byte)oOption.dwOption;
			}

			/// <summary>
			/// Specifies whether diversification shall be used to diversify the secret DES or AES key.
			/// </summary>
			public bool UseDiversification {
				get => (dwOption & 0x01) != 0;
				set {
					if (value) {
						dwOption |= 0x01;
					} else {
						dwOption &= ~0x01;
					}
				}
			}

			/// <summary>
			/// Selects whether the DESFire authentication key is to be selected by the SAM or
			/// is given by the host:
			/// 0 = Key number derived from the key selected by the SAM KeyNoCardKey
			/// 1 = DESFire key number given by host.
			/// </summary>
			public bool DESFireKeyNumber {
				get => (dwOption & 0x02) != 0;
				set {
					if (value) {
						dwOption |= 0x02;
					} else {
						dwOption &= ~0x02;
					}
				}
			}

			/// <summary>
			/// Specifies the number of iterations of the KDF algorithm for key diversification:
			/// 0 = Key diversification with >1 iteration
			/// 1 = Key diversification with 1 iteration
			/// </summary>
			public bool UseKeyDiversification_OneRound {
				get => (dwOption & 0x08) != 0;
				set {
					if (value) {
						dwOption |= 0x08;
					} else {
						dwOption &= ~0x08;
					}
				}
			}

			/// <summary>
			/// The key diversification scheme according to AN10922 v2.4 shall be used.
			/// </summary>
			public bool UseKeyDiversification_AV2 {
				get => (dwOption & 0x10) != 0;
				set {
					if (value) {
						dwOption |= 0x10;
					} else {
						dwOption &= ~0x10;
					}
				}
			}

			/// <summary>
			/// Suppresses (1) diversification of the return value when AES authentication is selected.
			/// </summary>
			public bool SupressSecureMessaging {
				get => (dwOption & 0x20) != 0;
				set {
					if (value) {
						dwOption |= 0x20;
					} else {
						dwOption &= ~0x20;
					}
				}
			}

			/// <summary>
			/// Specifies a first authentication with EV2 on communication layer.
			/// </summary>
			public bool AuthenticateEV2_First {
				get => (dwOption & 0x80) != 0;
				set {
					if (value) {
						dwOption |= 0x80;
					} else {
						dwOption &= ~0x80;
					}
				}
			}

			/// <summary>
			/// Specifies an additional authentication with EV2 on communication layer.
			/// </summary>
			public bool AuthenticateEV2_NonFirst {
				// This property spans bits 0x80 and 0x40. The getter also reports true when only
				// the EV2-first bit 0x80 is set, so the two EV2 properties are not independent.
				get => (dwOption & 0xC0) != 0;
				set {
					if (value) {
						dwOption |= 0xC0;
					} else {
						dwOption &= ~0x40;
					}
				}
			}
		}

		/// <summary>
		/// Specifies the options that can take place during a ChangeKey execution.
		/// </summary>
		public class DESFire_ChangeKeyCompilationOption {
			private int dwOption;

			/// <summary>
			/// Each conversion creates a new option object. Conversion back to byte keeps only the
			/// low 8 bits.
			/// </summary>
			public static implicit operator DESFire_ChangeKeyCompilationOption(byte bOption) {
				var oOption = new DESFire_ChangeKeyCompilationOption {
					dwOption = bOption,
				};
				return oOption;
			}

			public static implicit operator byte(DESFire_ChangeKeyCompilationOption oOption) {
				return (byte)oOption.dwOption;
			}

			/// <summary>
			/// Specifies whether the key to be changed is the one used in the authentication (true)
			/// or an alternate key (false).
			/// </summary>
			public bool PICCTargetAndAuthKeySame {
				get => (dwOption & 0x01) != 0;
				set {
					if (value) {
						dwOption |= 0x01;
					} else {
						dwOption &= ~0x01;
					}
				}
			}

			/// <summary>
			/// Specifies whether the new key should be diversified before changing the key
			/// (ISO AID and systemcode).
			/// </summary>
			public bool DiversifyNewKey {
				get => (dwOption & 0x02) != 0;
				set {
					if (value) {
						dwOption |= 0x02;
					} else {
						dwOption &= ~0x02;
					}
				}
			}

			/// <summary>
			/// Specifies whether the current key (in case of ChangeKey command for DESFire EV1
			/// with target key other than authenticated key, or in case of transaction MAC calculation
			/// for DESFire EV1 or MF PLUS EV1) should be diversified or not.
			/// </summary>
			public bool DiversifyCurrentKey {
				get => (dwOption & 0x04) != 0;
				set {
					if (value) {
						dwOption |= 0x04;
					} else {
						dwOption &= ~0x04;
					}
				}
			}

			/// <summary>
			/// Specifies whether diversification of the new key shall use one iteration of the
			/// diversification algorithm.
			/// </summary>
			public bool UseNewKeyDiversificationOneRound {
				get => (dwOption & 0x08) != 0;
				set {
					if (value) {
						dwOption |= 0x08;
					} else {
						dwOption &= ~0x08;
					}
				}
			}

			/// <summary>
			/// Specifies whether diversification of the current key shall use one iteration of the
			/// diversification algorithm.
			/// </summary>
			public bool UseCurrentKeyDiversificationOneRound {
				get => (dwOption & 0x10) != 0;
				set {
					if (value) {
						dwOption |= 0x10;
					} else {
						dwOption &= ~0x10;
					}
				}
			}

			/// <summary>
			/// Defines whether the AV2 diversification algorithm is applied or not.
			/// </summary>
			public bool UseSamAV2Diversification {
				get => (dwOption & 0x20) != 0;
				set {
					if (value) {
						dwOption |= 0x20;
					} else {
						dwOption &= ~0x20;
					}
				}
			}
		}

		/// <summary>
		/// Specifies the options that take place during a ChangeKey execution.
		/// </summary>
		public class DESFire_ChangeKeyConfigurationOption {
			private int dwOption;

			/// <summary>
			/// Each conversion creates a new option object from the raw byte.
			/// </summary>
			public static implicit operator DESFire_ChangeKeyConfigurationOption(byte bOption) {
				var oOption = new DESFire_ChangeKeyConfigurationOption {
					dwOption = bOption,
				};
				return oOption;
			}

			public static implicit operator byte(DESFire_ChangeKeyConfigurationOption oOption) {
				return (byte)oOption.dwOption;
			}

			/// <summary> Change key entry number for ChangeKey command </summary>
			public byte DESFireKeyNo {
				// The mask depends on the ChangeKeyEV2 bit at the time of access. Without EV2 only
				// the upper nibble is used. With EV2 the whole byte is used, which overlaps the
				// flag bits below.
				get => (byte)(dwOption & (ChangeKeyEV2 ? 0xFF : 0xF0));
				set {
					int dwMask = ChangeKeyEV2 ? 0xFF : 0xF0;
					dwOption &= ~dwMask;
					dwOption |= (byte)(value & dwMask);
				}
			}

			/// <summary> Specifies whether the new key number is to be sent in the Command. </summary>
			public bool IncludeKeyType {
				get => (dwOption & 0x10) != 0;
				set {
					if (value) {
						dwOption |= 0x10;
					} else {
						dwOption &= ~0x10;
					}
				}
			}

			/// <summary> Specifies whether ChangeKeyEV2 is to be used. </summary>
			public bool ChangeKeyEV2 {
				get => (dwOption & 0x20) != 0;
				set {
					if (value) {
						dwOption |= 0x20;
					} else {
						dwOption &= ~0x20;
					}
				}
			}

			/// <summary>
			/// Specifies whether the ISO7816 APDU return code processing for the ChangeKey is to
			/// be used or the DESFire return code processing is to be used.
			/// </summary>
			public bool UseISO7816_4_APDU {
				get => (dwOption & 0x40) != 0;
				set {
					if (value) {
						dwOption |= 0x40;
					} else {
						dwOption &= ~0x40;
					}
				}
			}
		}

		/// <summary>
		/// Specifies the options that take place during a crypto configuration write.
		/// </summary>
		public class DESFire_WriteCryptoConfiguration {
			private int dwOption;

			/// <summary>
			/// Each conversion creates a new option object from the raw byte.
			/// </summary>
			public static implicit operator DESFire_WriteCryptoConfiguration(byte bOption) {
				var oOption = new DESFire_WriteCryptoConfiguration {
					dwOption = bOption,
				};
				return oOption;
			}

			public static implicit operator byte(DESFire_WriteCryptoConfiguration oOption) {
				return (byte)oOption.dwOption;
			}

			/// <summary>
			/// Specifies whether the offset parameter to be written is a one byte offset (0) or a
			/// large offset (1).
			/// </summary>
			public bool ExtendedOffset {
				get => (dwOption & 0x80) != 0;
				set {
					if (value) {
						dwOption |= 0x80;
					} else {
						dwOption &= ~0x80;
					}
				}
			}

			/// <summary>
			/// Specifies whether ISO chaining is to be performed.
			/// 0 = No ISO chaining, all command parameters are sent with the first command
			/// 1 = ISO chaining, ISO chaining is used to split the command parameters over
			/// multiple commands.
			/// </summary>
			public bool ISOChaining {
				get => (dwOption & 0x40) != 0;
				set {
					if (value) {
						dwOption |= 0x40;
					} else {
						dwOption &= ~0x40;
					}
				}
			}

			/// <summary> Specifies which communication mode is to be used. </summary>
			public CommMode CommMode {
				// The communication mode occupies bits 0x30, which matches the CommMode values
				// PLAIN = 0x00, MAC = 0x10 and FULL = 0x30.
				get => (CommMode)(byte)(dwOption & 0x30);
				set {
					// 0xCF clears only the mode bits before the new mode is ORed in. The other
					// flags are kept, although bits above 7 are dropped.
					dwOption &= 0xCF;
					dwOption |= (byte)value;
				}
			}

			/// <summary> Specifies an offset to write the shadow registers. </summary>
			public byte Offset {
				// The offset is limited by SHADOW_COUNT on both read and write. The setter first
				// keeps only the upper nibble.
				get => (byte)(dwOption & SHADOW_COUNT);
				set {
					dwOption &= 0xF0;
					dwOption |= (byte)(value & SHADOW_COUNT);
				}
			}
		}

		/// <summary>
		/// Represents the authentication flags used on MIFARE Plus communication.
		/// </summary>
		public class Plus_AuthenticateOption {
			private int dwOption;

			/// <summary>
			/// Each conversion creates a new option object from the raw byte.
			/// </summary>
			public static implicit operator Plus_AuthenticateOption(byte Option) {
				var oOption = new Plus_AuthenticateOption {
					dwOption = Option,
				};
				return oOption;
			}

			public static implicit operator byte(Plus_AuthenticateOption Option) {
				return (byte)Option.dwOption;
			}

			/// <summary> Represents the several available key derivation functions. </summary>
			public enum KDF : byte {
				NO_KDF = 0x00,
				SL3_KDF = 0x03,
			}

			/// <summary>
			/// Specifies the key derivation function if UseDiversification is set.
			/// Only SL3_KDF is supported.
			/// </summary>
			public KDF KeyDerivation {
				// The KDF sits in bits 2 and 3. For example, SL3_KDF = 0x03 is stored as 0x03 << 2
				// = 0x0C, and reading 0x0C returns 0x03.
				get => (KDF)(byte)((dwOption & 0x0C) >> 2);
				set {
					// 0xF3 clears bits 2 and 3 before the new KDF is inserted. The flags in bits 0
					// and 1 are kept.
					dwOption &= 0xF3;
					dwOption |= (byte)value << 2;
				}
			}

			/// <summary>
			/// Specifies a first authentication with MFP EV1:
			/// 0 = Non first authentication.
			/// 1 = First authentication.
			/// </summary>
			public bool Authenticate_First {
				get => (dwOption & 0x02) != 0;
				set {
					if (value) {
						dwOption |= 0x02;
					} else {
						// Clearing with a byte mask also drops any bits above 7.
						dwOption &= 0xFD;
					}
				}
			}

			/// <summary>
			/// Specifies whether key diversification shall be used as defined by the setting of
			/// KeyDerivation and MIFARE Plus configuration settings:
			/// 0 = No key diversification
			/// 1 = Key diversification.
			/// </summary>
			public bool UseDiversification {
				get => (dwOption & 0x01) != 0;
				set {
					if (value) {
						dwOption |= 0x01;
					} else {
						dwOption &= 0xFE;
					}
				}
			}
		}

		/// <summary>
		/// Represents the sector switch flags used on MIFARE Plus communication.
		/// </summary>
		public class Plus_AuthSectorSwitchOption {
			private int dwOption;

			/// <summary>
			/// Each conversion creates a new option object from the raw byte.
			/// </summary>
			public static implicit operator Plus_AuthSectorSwitchOption(byte bOption) {
				var oOption = new Plus_AuthSectorSwitchOption {
					dwOption = bOption,
				};
				return oOption;
			}

			public static implicit operator byte(Plus_AuthSectorSwitchOption Option) {
				return (byte)Option.dwOption;
			}

			/// <summary>
			/// Specifies whether diversification of the keys Kx shall include the diversification
			/// input with the highest address of the sector to be addressed (LSB third byte of sector
			/// number only):
			/// 0 = No application of sector number in key diversification input here .
			/// 1 = Application of sector number in key diversification input here.
			/// </summary>
			public bool ApplySectorNumberKeyDiversification {
				get => (dwOption & 0x04) != 0;
				set {
					if (value) {
						dwOption |= 0x04;
					} else {
						dwOption &= ~0x04;
					}
				}
			}

			/// <summary>
			/// Specifies whether diversification of the keys Kx shall include the diversification
			/// input with the lowest address of the sector to be addressed (LSB only):
			/// 0 = No application of sector number in key diversification input.
			/// 1 = Application of sector number in key diversification input.
			/// </summary>
			public bool EnableSectorKeysDiversification {
				get => (dwOption & 0x02) != 0;
				set {
					if (value) {
						dwOption |= 0x02;
					} else {
						dwOption &= ~0x02;
					}
				}
			}

			/// <summary>
			/// Specifies whether diversification of the MAC and encipherment key shall include the
			/// diversification input with all three bytes of the address of the original sector of the
			/// command (only valid for Plus_AuthSectorSwitch_AES command):
			/// 0 = No application of sector number in key diversification.
			/// 1 = Application of sector number in key diversification.
			/// </summary>
			public bool EnableSectorSwitchKeysDiversification {
				get => (dwOption & 0x01) != 0;
				set {
					if (value) {
						dwOption |= 0x01;
					} else {
						dwOption &= ~0x01;
					}
				}
			}
		}

		/// <summary>
		/// Represents the several available flags for the combined read.
		/// </summary>
		public class Plus_CombinedReadOption {
			/// <summary>
			/// The chain position is kept in three booleans rather than in dwOption. It is merged
			/// into bits 14 and 15 only when the object is converted to int.
			/// </summary>
			private int dwOption;
			private bool boFirst;
			private bool boCont;
			private bool boLast;

			/// <summary>
			/// A new object starts with all three chain flags false. The chain bits already present
			/// in the given int are replaced on the next conversion to int.
			/// </summary>
			public static implicit operator Plus_CombinedReadOption(int dwOption) {
				var oOption = new Plus_CombinedReadOption {
					dwOption = dwOption,
				};
				return oOption;
			}

			/// <summary>
			/// This conversion changes the object itself. Bits 14 and 15 are cleared, and then the
			/// first true flag in the order first, cont, last sets them: first = 0x8000, cont =
			/// 0xC000, last = 0x4000. If no flag is set, both bits stay 0.
			/// </summary>
			public static implicit operator int(Plus_CombinedReadOption oOption) {
				oOption.dwOption &= ~0x4000;
				oOption.dwOption &= ~0x8000;
				if (oOption.boFirst) {
					oOption.dwOption |= 0x8000;
				} else if (oOption.boCont) {
					oOption.dwOption |= 0xC000;
				} else if (oOption.boLast) {
					oOption.dwOption |= 0x4000;
				}
				return oOption.dwOption;
			}

			/// <summary>
			/// Specifies whether a read command is the first command of the following command chain
			/// with MF Plus commands on capability layer.
			/// </summary>
			public bool SetBufferFirst {
				// Setting this true clears cont and last. Setting it false sets both of them true,
				// and then cont takes priority on conversion.
				get => boFirst;
				set {
					boFirst = value;
					boCont = boLast = !value;
				}
			}

			/// <summary>
			/// Specifies whether a read command is an interjacent command of the following command chain
			/// with MF Plus commands on capability layer.
			/// </summary>
			public bool SetBufferCont {
				// Setting this true clears first and last. Setting it false sets both true, and
				// then first takes priority on conversion.
				get => boCont;
				set {
					boCont = value;
					boFirst = boLast = !value;
				}
			}

			/// <summary>
			/// Specifies whether a read command is the last command of the following command chain
			/// with MF Plus commands on capability layer.
			/// </summary>
			public bool SetBufferLast {
				// Setting this true clears first and cont. Setting it false sets both true, and
				// then first takes priority on conversion.
				get => boLast;
				set {
					boLast = value;
					boFirst = boCont = !value;
				}
			}

			/// <summary>
			/// Represents the available command types supported by the MIFARE Plus read command.
			/// </summary>
			public MFP_PayloadType CommandType {
				// The payload type is kept in the low two bits.
				get => (MFP_PayloadType)(byte)(dwOption & 0x03);
				set {
					// 0xFFFC clears the type bits and also any bits above 15. The chain bits 14
					// and 15 are rebuilt anyway when the object is converted to int.
					dwOption &= 0xFFFC;
					dwOption |= (byte)value;
				}
			}
		}

		/// <summary>
		/// Represents the several available flags for the combined write.
		/// </summary>
		public class Plus_CombinedWriteOption {
			private int dwOption;
			private bool boFirst;
			private bool boCont;
			private bool boLast;

			/// <summary>
			/// A new object starts with all three chain flags false. Bits 14 and 15 of the given
			/// int are replaced on the next conversion to int.
			/// </summary>
			public static implicit operator Plus_CombinedWriteOption(int dwOption) {
				var oOption = new Plus_CombinedWriteOption {
					dwOption = dwOption,
				};
				return oOption;
			}

			/// <summary>
			/// This conversion changes the object itself. Bits 14 and 15 are cleared, and then the
			/// first true flag in the order first, cont, last sets them: first = 0x8000, cont =
			/// 0xC000, last = 0x4000. If no flag is set, both bits stay 0.
			/// </summary>
			public static implicit operator int(Plus_CombinedWriteOption oOption) {
				oOption.dwOption &= ~0x4000;
				oOption.dwOption &= ~0x8000;
				if (oOption.boFirst) {
					oOption.dwOption |= 0x8000;
				} else if (oOption.boCont) {
					oOption.dwOption |= 0xC000;
				} else if (oOption.boLast) {
					oOption.dwOption |= 0x4000;
				}
				return oOption.dwOption;
			}

			/// <summary>
			/// Specifies whether a write command is the first command of the following command chain
			/// with MF Plus commands on capability layer.
			/// </summary>
			public bool SetBufferFirst {
				// Setting this true clears cont and last. Setting it false sets both of them true,
				// and then cont takes priority on conversion.
				get => boFirst;
				set {
					boFirst = value;
					boCont = boLast = !value;
				}
			}

			/// <summary>
			/// Specifies whether a write command is an interjacent command of the following command chain
			/// with MF Plus commands on capability layer.
			/// </summary>
			public bool SetBufferCont {
				// Setting this true clears first and last. Setting it false sets both true, and
				// then first takes priority on conversion.
				get => boCont;
				set {
					boCont = value;
					boFirst = boLast = !value;
				}
			}

			/// <summary>
			/// Specifies whether a write command is the last command of the following command chain
			/// with MF Plus commands on capability layer.
			/// </summary>
			public bool SetBufferLast {
				// Setting this true clears first and cont. Setting it false sets both true, and
				// then first takes priority on conversion.
				get => boLast;
				set {
					boLast = value;
					boFirst = boCont = !value;
				}
			}

			/// <summary>
			/// Specifies wether Mifare Plus write command is supposed to be wrapped inside a TARGET command.
			/// 0 = No Wrapping with TARGET, suitable for S2V operation mode.
			/// 1 = Wrapping with TARGET, suitable for S2S operation mode.
			/// </summary>
			public MFP_PayloadType CommandType {
				get => (MFP_PayloadType)(byte)(dwOption & 0x01);
				set {
					dwOption &= 0xFFFE;
					dwOption |= (byte)value;
				}
			}
		}

		/// <summary>
		/// Represents the Options used upon an AES MIFARE Plus command execution.
		/// </summary>
		public class Plus_ChangeKeyOption {
			private int dwOption;

			/// <summary>
			/// Each conversion creates a new option object from the raw byte.
			/// </summary>
			public static implicit operator Plus_ChangeKeyOption(byte Option) {
				var oOption = new Plus_ChangeKeyOption {
					dwOption = Option,
				};
				return oOption;
			}

			public static implicit operator byte(Plus_ChangeKeyOption Option) {
				return (byte)Option.dwOption;
			}

			/// <summary>
			/// Specifies whether the new key is diversified using data to be written to
			/// PICC (PCD calculated D2):
			/// 0 = No key diversification of the new key.
			/// 1 = Key diversification.
			/// </summary>
			public bool UseDiversification {
				get => (dwOption & 0x02) != 0;
				set {
					if (value) {
						dwOption |= 0x02;
					} else {
						dwOption &= 0xFD;
					}
				}
			}

			/// <summary>
			/// Specifies wether Mifare Plus write command is supposed to be wrapped inside a TARGET command.
			/// 0 = No Wrapping with TARGET, suitable for S2V operation mode.
			/// 1 = Wrapping with TARGET, suitable for S2S operation mode.
			/// </summary>
			public MFP_PayloadType CommandType {
				get => (MFP_PayloadType)(byte)(dwOption & 0x01);
				set {
					dwOption &= 0xFFFE;
					dwOption |= (byte)value;
				}
			}
		}

		/// <summary>
		/// Represents the several available flags for the MIFARE Ultralight authentication.
		/// </summary>
		public class MFUL_AuthenticateOption {
			private int dwOption;

			/// <summary>
			/// Each conversion creates a new option object from the raw byte.
			/// </summary>
			public static implicit operator MFUL_AuthenticateOption(byte bOption) {
				var oOption = new MFUL_AuthenticateOption {
					dwOption = bOption,
				};
				return oOption;
			}

			public static implicit operator byte(MFUL_AuthenticateOption oOption) {
				return (byte)oOption.dwOption;
			}

			/// <summary>
			/// Specifies whether a key diversification as defined in AN10922 or a turning
			/// of both key bytes shall be performed.
			/// </summary>
			public bool UseKeyDiversification {
				get => (dwOption & 0x01) != 0;
				set {
					if (value) {
						dwOption |= 0x01;
					} else {
						dwOption &= 0xFE;
					}
				}
			}

			/// <summary>
			/// Specifies whether 2 bytes LE are to be added for response calculation (required for MF
			/// UL EV1, not allowed for other UL).
			/// </summary>
			public bool IncludeLE {
				get => (dwOption & 0x02) != 0;
				set {
					if (value) {
						dwOption |= 0x02;
					} else {
						dwOption &= 0xFD;
					}
				}
			}
		}

		/// <summary>
		/// Bitfield that specifies which bytes in target frame should be replaced.
		/// </summary>
		public enum ActivateIdle : byte {
			/// <summary>
			/// No bytes are replaced.
			/// </summary>
			DEFAULT = 0x00,

			/// <summary> Apply ATQA. </summary>
			APPLY_ATQA = 0x01,

			/// <summary> Apply SAK. </summary>
			APPLY_SAK = 0x02,

			/// <summary>
			///  Send a SAK frame upon the next answer to REQA / WUPA. Only applicable in virtual card mode.
			/// </summary>
			APPLY_TIME = 0x04,
		}

		/// <summary>
		/// Parameters that are applied to the target frame upon activation.
		/// </summary>
		public struct ActivateIdleParams {
			/// <summary> The ATQA to be applied. </summary>
			public byte[] aAtqa;

			/// <summary> The SAK to be applied. </summary>
			public byte bSak;

			/// <summary> The UID to be applied. </summary>
			public byte[] aUid;
		}

		/// <summary>
		/// Specifies the control byte preceding the cascade level in a Collision Resolution Loop.
		/// </summary>
		public enum CascadeLevel : byte {
			/// <summary>
			/// The associated parameters belong to cascade level 1.
			/// </summary>
			LEVEL_1 = 0x93,

			/// <summary> The associated parameters belong to cascade level 2. </summary>
			LEVEL_2 = 0x95,

			/// <summary> The associated parameters belong to cascade level 3. </summary>
			LEVEL_3 = 0x97,
		}

		/// <summary>
		/// The REQA command is a standard frame sent by the PCD to start a communication protocol. The WUPA
		/// command is similar to REQA but is capable of seting also PICCs that are already in ACTIVE or HALT,
		/// therefore it is used to wakeup all PICCs that are idle or stopped. These are the first commands of the
		/// PICC activation loop.
		/// </summary>
		public enum CmdCode : byte {
			/// <summary>
			/// The value of the REQA Command.
			/// </summary>
			REQA = 0x26,

			/// <summary>
			/// The value of the WUPA Command
			/// </summary>
			WUPA = 0x52,
		}

		/// <summary>
		/// Defines the mode in which subsequent the communication protocol is to be used.
		/// </summary>
		public enum CommMode : byte {
			/// <summary>
			/// Neither a CMAC is to be calculated nor encryption is to be performed.
			/// </summary>
			PLAIN = 0x0,

			/// <summary> A CMAC is to be calculated over command parameter and return data. </summary>
			MAC = 0x10,

			/// <summary> A CMAC is to be calculated over command parameters and return data and encryption is to be performed.</summary>
			FULL = 0x30,
		}

		/// <summary>
		/// Configurations that are specific only for the SAM.
		/// </summary>
		public enum Config {
			/// <summary>
			/// Chip is set to SAM operation mode. Done during initialization.
			/// </summary>
			HOSTMODE = 0xE000,

			/// <summary>
			/// Enable MIFARE classic non-transparent communication. Non-transparent mode is
			/// required to support MIFARE Plus SL1 mode communication, MIFARE 4KB parts or
			/// totally unordered MIFARE Classic 1KB or secure DAM communication.
			/// </summary>
			DISABLE_NONX_CFG_MAPPING = 0xE001,

			/// <summary> Get last classic error code from sam if LAST_CRYPTO_STATUS is set to error status. </summary>
			GET_SAM_ERROR_CODE = 0xE002,

			COMMUNICATION_TYPE = 0x60,
			I2C_SLAVE_ADDRESS = 0x61,
			I2C_BITRATE = 0x62,
			I2C_TIMEOUT_MS = 0x63,
		}

		/// <summary>
		/// Specifies the algorithm used during certificate verification.
		/// Only ECC is allowed as value for this field.
		/// </summary>
		public enum CertificateFormat {
			/// <summary>
			/// ECC certificate as defined in DUOX default.
			/// </summary>
			X509 = 0x0,

			/// <summary>
			///  EV Charging.
			/// </summary>
			EV_CHARGING = 0x01
		}

		/// <summary>
		/// Values that configure, which bits (lower nibble in CmdCode byte) will be replaced by CryptoStatus bit.
		/// </summary>
		public enum CustomExchangeBit {
			/// <summary> Replace lower nibble bit 4 (0x08) in CMDCODE byte with INTCRYPTOSTATUS bit. No encipher. </summary>
			NO_ENCIPHERING_BIT = 0x10,

			/// <summary> Replace lower nibble bit 5 (0x10) in CMDCODE byte with INTCRYPTOSTATUS bit. No decipherment. </summary>
			NO_DECIPHERING_BIT = 0x20
		}

		/// <summary>
		/// Bitfield that specifies the signing/encryption scheme as well as external authentication.
		/// </summary>
		public enum DUOX_AuthMethod {
			/// <summary>
			/// RD authentication with DUOX value.
			/// Host passes the DUOX value towards the DUOX and verifies the complete message flow
			/// using the static certificate inside the DUOX plus AEK version in one key entry.
			///
			/// DUOX authentication with certificate
			/// Host passes the DUOX value towards the DUOX and verifies the complete message flow
			/// using the static certificate outside the DUOX plus AEK version as well as the response
			/// of the VDE command, auth command code and certificateMetaA bytes in three separate key entries.
			/// </summary>
			READER_UNILATERAL_AUTH_CERT = 0x40,

			/// <summary>
			/// RD authentication without DUOX value and no AEK.
			/// Determines whether DUOX value has to be passed towards the DUOX and verifies the complete
			/// message flow using the static certificate inside the DUOX without AEK version in one key entry.
			///
			/// DUOX authentication - no certificate, no AEK version
			/// Determines whether DUOX value has to be passed towards the DUOX and verifies the complete
			/// message flow using the static certificate outside the DUOX without AEK version as well
			/// as the response of the VDE command, auth command code and certificateMetaA bytes in
			/// three separate key entries.
			/// </summary>
			READER_UNILATERAL_AUTH_NO_CERT = 0x60,

			/// <summary>
			/// DUOX - RD mutual authentication with DUOX value.
			/// Host passes the DUOX value towards the DUOX and the DUOX value towards the RD (if
			/// required) and verifies the complete message flow using the static certificate inside the
			/// DUOX plus AEK version in one key entry.
			///
			///  DUOX - RD mutual authentication with certificate
			/// Host passes the DUOX value towards the DUOX and the DUOX value towards the RD (if
			/// required) and verifies the complete message flow using the static certificate outside
			/// the DUOX plus AEK version as well as the response of the VDE command, auth command
			/// code and certificateMetaA bytes in three separate key entries.
			/// </summary>
			MUTUAL_AUTH_CERT = 0x0080,

			/// <summary>
			/// Determines whether DUOX value has to be passed towards the DUOX and verifies the complete
			/// message flow using the static certificate inside the DUOX and third party can verify the
			/// complete message flow using the static certificate of the DUOX, its certificate and
			/// the static certificate of the RD plus AEK_N version as third party authentication.
			///
			///  DUOX - RD mutual authentication - no certificate, no AEK version
			/// Determines whether DUOX value has to be passed towards the DUOX and verifies the complete
			/// message flow using the static certificate outside the DUOX without AEK version as
			/// well as the response of the VDE command, auth command code and certificateMetaA bytes
			/// in three separate key entries and the DUOX can verify the complete message flow using
			/// its certificate in addition third party can verify the complete message flow using the
			/// static certificate of the DUOX, its certificate and the static certificate of the RD plus
			/// AEK_N version as third party authentication.
			/// </summary>
			MUTUAL_AUTH_NO_CERT = 0x00A0
		}

		/// <summary>
		/// Bitfield that specifies the format of the returned certificate B.
		/// </summary>
		public enum DUOX_CertBOption {
			/// <summary>
			/// MSB_B is returned in plain.
			///
			/// Useful for all commands. Certificate B is to be encrypted at all times, the length
			/// of plain data is determined by the Lc value sent. Currently only lengths of 14 and
			/// 15 bytes are supported in combination with CBC mode. 16 bytes of data will disable the
			/// MSB_B_PLAIN flag,since it is only supported inECB mode.
			/// </summary>
			MSB_B_PLAIN = 0x00,

			/// <summary>
			/// No data returned.
			///
			/// Useful for all commands. MSB_B is ignored, only the length of MSB_B has to be known
			/// by the caller, if ISO_INTERNAL_AUTH is going to be combined with GENERAL_AUTHENTICATE.
			/// </summary>
			NO_DATA = 0x01,

			/// <summary>
			/// TBS_CERT_B is returned in case of issuer certificate.
			///
			/// Only valid for ISO INTERNAL AUTH when signing the issuer certificate. ISO setting ISO
			/// INTERNAL AUTH P1 will be invalid, since VDE length can be used to determine the content
			/// of the certificate.
			/// </summary>
			TBS_CERTB = 0x01
		}

		/// <summary>
		/// Bitfield that specifies the authentication/signing flow.
		/// </summary>
		public enum DUOX_FlowOption {
			/// <summary>
			/// Specifies the non-final ISO general authentication part of the authentication process according to DUOXSPEC-16.
			/// ISO general authentication can be used with a maximum length of 127 bytes.
			/// </summary>
			ISO_GENERAL_AUTH = 0x00,

			/// <summary>
			/// Specified the final ISO general authentication part of the authentication process according to document DUOXSPEC-16 with a length of 128 bytes.
			/// ISO general authentication can be used with a maximum length of 124 bytes.
			/// </summary>
			ISO_GENERAL_AUTH_FINAL = 0x01
		}

		/// <summary>
		/// Bitfield that specifies the signing/encryption algorithm.
		/// </summary>
		public enum DUOX_ProtocolOption {
			/// <summary> Specifies the ISO internal authentication part of the authentication process according to document DUOXSPEC-16. </summary>
			ISO_INTERNAL_AUTH = 0x00,

			/// <summary> Specifies the VDE ECDSA part of the authentication process according to document DUOXSPEC-16. </summary>
			VDE_ECDSA_SIGN = 0x01
		}

		#endregion
	}
}
