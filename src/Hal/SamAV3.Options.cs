/*
 * Nested types of SamAV3 convert between host-side fields or flags and the raw bytes that SamAV3
 * commands carry. PKI_RSA_KeyEntry parses a key-info buffer in one fixed order: the settings word,
 * then key numbers and versions, then big-endian lengths, then key components. ToByteArray writes
 * the same order back, so leading zero bytes stripped from dP, dQ and ipq on parsing are padded
 * back to pLen or qLen on output. Most other classes wrap one option value: an implicit conversion
 * from byte or int builds the wrapper, properties test, set or clear named Bits flags or small
 * fields, and the implicit conversion back returns the value to send. CombinedReadWriteMfp_Option
 * and MfWrite_Option also keep first/continue/last buffering bools that are merged into Bit_15 and
 * Bit_14 only when the object is converted to int.
 */
using System;
using System.Collections.Generic;

namespace BraviNor.Hal
{
    /// <summary>
    /// <para>Class providing APIs for the usage of the secure access module contained in the SAM AV3.</para>
    /// <para>The SAM AV3 is a highly versatile module for different use cases, for which it is operable</para>
    /// <para>dependent on the SAM Version AV2 or AV3. This class provides APIs that are appropriate</para>
    /// <para>specifically for SAM AV3 only.</para>
    /// </summary>
    public partial class SamAV3 : Hal.Generic
    {
        /// <summary>
        /// Holds one RSA key entry split into settings, key references, component lengths and
        /// components. The parsing constructor and ToByteArray share one layout, so an entry parsed
        /// with a given boAEK_Available value and serialized with the same value reproduces the
        /// parsed bytes, as long as no field is changed in between.
        /// </summary>
        public class PKI_RSA_KeyEntry
        {
            /// <summary>
            /// Component lengths in bytes, each carried as two bytes with the high byte first. pLen
            /// and qLen are read or written only when SET.IncludePrivateKey is true; otherwise they
            /// stay zero in a parsed entry.
            /// </summary>
            public ushort NLen;
            public ushort eLen;
            public ushort pLen;
            public ushort qLen;
            /// <summary>
            /// N and e are copied as raw bytes of NLen and eLen. p and q are filled only for
            /// entries whose settings include the private key, and they stay null otherwise.
            /// </summary>
            public byte[] N;
            public byte[] e;
            public byte[] p;
            public byte[] q;
            /// <summary>
            /// In the buffer, dP takes pLen bytes and dQ and ipq take qLen bytes each. After
            /// parsing, these arrays hold no leading zero bytes, so their Length can be smaller
            /// than pLen or qLen; ToByteArray pads them back.
            /// </summary>
            public byte[] dP;
            public byte[] dQ;
            public byte[] ipq;
            /// <summary>
            /// Key number and version written directly after the two settings bytes and before
            /// RefNoKUC.
            /// </summary>
            public byte KeyNoCEK;
            public byte KeyVCEK;
            public byte RefNoKUC;
            public Set SET;
            /// <summary>
            /// Present in the byte layout only when the caller passes boAEK_Available as true.
            /// Otherwise these two bytes are neither read nor written, and a parsed entry keeps
            /// them at zero.
            /// </summary>
            public byte KeyNoAEK;
            public byte KeyVAEK;

            /// <summary>
            /// Builds an empty entry for the host to fill: settings all clear, lengths zero and no
            /// key arrays allocated. N and e must be assigned before ToByteArray, because
            /// List.AddRange throws on a null array.
            /// </summary>
            public PKI_RSA_KeyEntry()
            {
                SET = new Set();
                RefNoKUC = 0xFF;
                KeyNoCEK = 0;
                KeyNoAEK = 0;
            }

            //constructor based on key entry info obtained from SAM
            public PKI_RSA_KeyEntry(byte[] aKeyInfoBuffer, bool boAEK_Available = false)
            {
                // i is the read cursor into aKeyInfoBuffer. It advances by one for each header
                // byte and by the matching length for each component. The buffer length is not
                // checked first, so a buffer shorter than its own length fields describe makes the
                // indexing or Array.Copy throw.
                ushort i = 0;

                // A zero-valued Set is the base into which the two settings bytes are ORed. Each
                // OR goes through the ushort conversions and yields a new Set object.
                SET = new Set();

                //parse key entry info
                SET = (Set)(ushort)(SET | (ushort)(aKeyInfoBuffer[i++] << 8));
                // The first settings byte was shifted into the high half, and this line ORs in the
                // low half. For example, bytes 0x01 then 0x20 give 0x0100 | 0x20 = 0x0120.
                SET = (Set)(ushort)(SET | aKeyInfoBuffer[i++]);
                // After the settings come the key number, the key version and RefNoKUC, one byte
                // each, in this order.
                KeyNoCEK = aKeyInfoBuffer[i++];
                KeyVCEK = aKeyInfoBuffer[i++];
                RefNoKUC = aKeyInfoBuffer[i++];
                // The AEK number and version exist in the buffer only if the caller says so.
                // Passing the wrong flag shifts every later field by two bytes.
                if (true == boAEK_Available)
                {
                    KeyNoAEK = aKeyInfoBuffer[i++];
                    KeyVAEK = aKeyInfoBuffer[i++];
                }
                // Lengths are 16-bit big-endian values; for example, bytes 0x01, 0x00 give NLen
                // 256.
                NLen = (ushort)(aKeyInfoBuffer[i++] << 8);
                NLen = (ushort)(NLen | aKeyInfoBuffer[i++]);
                eLen = (ushort)(aKeyInfoBuffer[i++] << 8);
                eLen = (ushort)(eLen | aKeyInfoBuffer[i++]);
                // The private lengths follow only if the settings just parsed carry
                // IncludePrivateKey, so the settings word decides the layout of everything after
                // it.
                if (SET.IncludePrivateKey)
                {
                    pLen = (ushort)(aKeyInfoBuffer[i++] << 8);
                    pLen = (ushort)(pLen | aKeyInfoBuffer[i++]);
                    qLen = (ushort)(aKeyInfoBuffer[i++] << 8);
                    qLen = (ushort)(qLen | aKeyInfoBuffer[i++]);
                }

                // Components start after all length fields and come in the same order as their
                // lengths.
                N = new byte[NLen];
                Array.Copy(aKeyInfoBuffer, i, N, 0, NLen);
                i += NLen;

                e = new byte[eLen];
                Array.Copy(aKeyInfoBuffer, i, e, 0, eLen);
                i += eLen;

                // The private part runs p, q, dP, dQ, ipq. dP takes pLen bytes, and dQ and ipq
                // take qLen bytes each. For example, with pLen = qLen = 128 the private part spans
                // 640 bytes after N and e.
                if (SET.IncludePrivateKey)
                {
                    p = new byte[pLen];
                    Array.Copy(aKeyInfoBuffer, i, p, 0, pLen);
                    i += pLen;

                    q = new byte[qLen];
                    Array.Copy(aKeyInfoBuffer, i, q, 0, qLen);
                    i += qLen;

                    dP = new byte[pLen];
                    Array.Copy(aKeyInfoBuffer, i, dP, 0, pLen);
                    i += pLen;

                    dQ = new byte[qLen];
                    Array.Copy(aKeyInfoBuffer, i, dQ, 0, qLen);
                    i += qLen;

                    // ipq is the last field, so the cursor is not advanced again, and any bytes
                    // after it are ignored.
                    ipq = new byte[qLen];
                    Array.Copy(aKeyInfoBuffer, i, ipq, 0, qLen);

                    //CrtParams need to be NvM-aligned, thus MSByte is then 0x00
                    //for export, padding has to be removed
                    RemovePaddingBE(ref dP);
                    RemovePaddingBE(ref dQ);
                    RemovePaddingBE(ref ipq);
                }
            }

            /// <summary>Convert Key Entry into byte array</summary>
            /// <param name="boAEK_Available">True if an AEK is available on the SAM to be used by this keyentry, false if not.</param>
            public byte[] ToByteArray(bool boAEK_Available = false)
            {
                // Writes the fields in the order the parsing constructor reads them. The length
                // headers come from NLen, eLen, pLen and qLen, not from the array lengths, so the
                // caller must keep them in step with N, e, p and q. Example: a public-only entry
                // with no AEK, NLen 256 and eLen 3 gives 2+1+1+1+2+2 = 9 header bytes plus 259
                // component bytes, 268 bytes in all.
                List<byte> lst = new List<byte>();

                // The settings word goes out high byte first, matching how the constructor reads
                // it.
                lst.Add((byte)(((ushort)SET) >> 8));
                lst.Add((byte)((ushort)SET));
                lst.Add(KeyNoCEK);
                lst.Add(KeyVCEK);
                lst.Add(RefNoKUC);
                if (true == boAEK_Available)
                {
                    lst.Add(KeyNoAEK);
                    lst.Add(KeyVAEK);
                }
                lst.Add((byte)(NLen >> 8));
                lst.Add((byte)(NLen));
                lst.Add((byte)(eLen >> 8));
                lst.Add((byte)(eLen));
                // The current IncludePrivateKey flag decides whether pLen, qLen and the private
                // components are written. With the flag set, p, q, dP, dQ and ipq must all be
                // non-null.
                if (SET.IncludePrivateKey)
                {
                    lst.Add((byte)(pLen >> 8));
                    lst.Add((byte)(pLen));
                    lst.Add((byte)(qLen >> 8));
                    lst.Add((byte)(qLen));
                }

                lst.AddRange(N);
                lst.AddRange(e);

                if (SET.IncludePrivateKey)
                {
                    lst.AddRange(p);
                    lst.AddRange(q);
                    // Restores the padding that parsing removed, so each CRT value fills its full
                    // pLen or qLen slot again. For example, a 127-byte dP with pLen 128 gets one
                    // leading zero. An array already at least that long is added unchanged, not
                    // cut.
                    lst.AddRange(Pad2LengthBE(dP, pLen));
                    lst.AddRange(Pad2LengthBE(dQ, qLen));
                    lst.AddRange(Pad2LengthBE(ipq, qLen));
                }

                return lst.Count.Equals(0) ? null : lst.ToArray();
            }

            /// <summary>
            /// Strips leading zero bytes by finding the first nonzero byte, shifting the rest down
            /// and shrinking the array. Example: {00,00,12,34} finds a nonzero byte at i = 2,
            /// copies 2 bytes down and resizes to 2, giving {12,34}. When bytes are stripped,
            /// Array.Resize stores a new, shorter array into the caller's variable through ref. An
            /// array with no nonzero byte, including an empty one, is left as it is.
            /// </summary>
            private static void RemovePaddingBE(ref byte[] aData)
            {
                for (int i = 0; i < aData.Length; i++)
                {
                    if (0x00 != aData[i])
                    {
                        Array.Copy(aData, i, aData, 0, aData.Length - i);
                        Array.Resize(ref aData, aData.Length - i);
                        break;
                    }
                }
            }

            /// <summary>
            /// Left-pads with zeros to dwLength in a new array. Example: {12,34} with dwLength 4 is
            /// copied to offset 2, giving {00,00,12,34}. Input of equal or greater length is
            /// returned as the same instance.
            /// </summary>
            private static byte[] Pad2LengthBE(byte[] aData, int dwLength)
            {
                if (aData.Length < dwLength)
                {
                    Byte[] abtPadded = new byte[dwLength];
                    Array.Copy(aData, 0, abtPadded, dwLength - aData.Length, aData.Length);
                    return abtPadded;
                }
                else
                {
                    return aData;
                }
            }

            /// <summary>
            /// The key entry's settings word. The implicit conversions with ushort let it be built
            /// from, and written as, the two settings bytes. Each bool property maps to one Bits
            /// flag, and its setter changes only that flag.
            /// </summary>
            public class Set
            {
                /// <summary>
                /// Stored as an int; converting back to ushort keeps the low 16 bits.
                /// </summary>
                private int dwSet;

                /// <summary>
                /// Each conversion creates a new Set, so the result of arithmetic on SET is a
                /// separate object, not the one that was changed.
                /// </summary>
                public static implicit operator Set(ushort dwSet)
                {
                    Set o = new Set();
                    o.dwSet = dwSet;
                    return o;
                }
                public static implicit operator ushort(Set oSet)
                {
                    return (ushort)oSet.dwSet;
                }
                /// <summary>
                /// Besides its own bit, this flag decides how the whole entry is parsed and
                /// serialized: when set, pLen, qLen and five private components are expected.
                /// </summary>
                public bool IncludePrivateKey
                {
                    get
                    {
                        return ((this.dwSet & (byte)Bits.Bit_0) != 0) ? true : false;
                    }
                    set
                    {
                        if (value)
                            this.dwSet |= (byte)Bits.Bit_0;
                        else
                            this.dwSet &= ~(byte)Bits.Bit_0;
                    }
                }
                /// <summary>
                /// This flag and those below follow the same pattern: the getter tests one Bits
                /// flag, and the setter ORs it in or ANDs it out.
                /// </summary>
                public bool AllowPrivateKeyExport
                {
                    get
                    {
                        return ((this.dwSet & (byte)Bits.Bit_1) != 0) ? true : false;
                    }
                    set
                    {
                        if (value)
                            this.dwSet |= (byte)Bits.Bit_1;
                        else
                            this.dwSet &= ~(byte)Bits.Bit_1;
                    }
                }
                public bool DisableKeyEntry
                {
                    get
                    {
                        return ((this.dwSet & (byte)Bits.Bit_2) != 0) ? true : false;
                    }
                    set
                    {
                        if (value)
                            this.dwSet |= (byte)Bits.Bit_2;
                        else
                            this.dwSet &= ~(byte)Bits.Bit_2;
                    }
                }
                public bool DisableEncryptionHandling
                {
                    get
                    {
                        return ((this.dwSet & (byte)Bits.Bit_3) != 0) ? true : false;
                    }
                    set
                    {
                        if (value)
                            this.dwSet |= (byte)Bits.Bit_3;
                        else
                            this.dwSet &= ~(byte)Bits.Bit_3;
                    }
                }
                public bool DisableSignatureHandling
                {
                    get
                    {
                        return ((this.dwSet & (byte)Bits.Bit_4) != 0) ? true : false;
                    }
                    set
                    {
                        if (value)
                            this.dwSet |= (byte)Bits.Bit_4;
                        else
                            this.dwSet &= ~(byte)Bits.Bit_4;
                    }
                }
                public bool EnableUpdateKeyEntries
                {
                    get
                    {
                        return ((this.dwSet & (byte)Bits.Bit_5) != 0) ? true : false;
                    }
                    set
                    {
                        if (value)
                            this.dwSet |= (byte)Bits.Bit_5;
                        else
                            this.dwSet &= ~(byte)Bits.Bit_5;
                    }
                }
                public bool PrivateKeyRepresentation
                {
                    get
                    {
                        return ((this.dwSet & (byte)Bits.Bit_6) != 0) ? true : false;
                    }
                    set
                    {
                        if (value)
                            this.dwSet |= (byte)Bits.Bit_6;
                        else
                            this.dwSet &= ~(byte)Bits.Bit_6;
                    }
                }
                public bool EnableEncipherKeyEntries
                {
                    get
                    {
                        return ((this.dwSet & (byte)Bits.Bit_7) != 0) ? true : false;
                    }
                    set
                    {
                        if (value)
                            this.dwSet |= (byte)Bits.Bit_7;
                        else
                            this.dwSet &= ~(byte)Bits.Bit_7;
                    }
                }
                public bool ForceKeyUsageInternalHost
                {
                    get
                    {
                        return ((this.dwSet & (int)Bits.Bit_8) != 0) ? true : false;
                    }
                    set
                    {
                        if (value)
                            this.dwSet |= (int)Bits.Bit_8;
                        else
                            this.dwSet &= ~(int)Bits.Bit_8;
                    }
                }
                public bool ForceKeyChangeInternalHost
                {
                    get
                    {
                        return ((this.dwSet & (int)Bits.Bit_9) != 0) ? true : false;
                    }
                    set
                    {
                        if (value)
                            this.dwSet |= (int)Bits.Bit_9;
                        else
                            this.dwSet &= ~(int)Bits.Bit_9;
                    }
                }
            }
        }

        /// <summary>
        /// Option byte for RSA key-pair generation. Build it through the implicit conversion from
        /// byte, toggle its two flags, then convert it back to get the byte to send.
        /// </summary>
        public class PKI_RSA_GenerateKeyPair_Option
        {
            private int dwOption;
            /// <summary>
            /// Each conversion from byte builds a new wrapper, and later property changes affect
            /// only that wrapper. Convert back after setting flags to get the updated value.
            /// </summary>
            public static implicit operator PKI_RSA_GenerateKeyPair_Option(byte bOption)
            {
                PKI_RSA_GenerateKeyPair_Option o = new PKI_RSA_GenerateKeyPair_Option();
                o.dwOption = bOption;
                return o;
            }
            /// <summary>
            /// Casts the int store to byte, keeping only its low 8 bits.
            /// </summary>
            public static implicit operator byte(PKI_RSA_GenerateKeyPair_Option oOption)
            {
                return (byte)oOption.dwOption;
            }
            public bool IncludeAEK
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_1) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_1;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_1);
                }
            }
            public bool ExponentProvidedByHost
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_0) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_0;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_0);
                }
            }
        }

        /// <summary>
        /// Option byte for RSA key import, using the same wrapper pattern with IncludeAEK on Bit_1
        /// and UpdateKeySettingsOnly on Bit_0.
        /// </summary>
        public class PKI_RSA_ImportKey_Option
        {
            private int dwOption;
            public static implicit operator PKI_RSA_ImportKey_Option(byte bOption)
            {
                PKI_RSA_ImportKey_Option o = new PKI_RSA_ImportKey_Option();
                o.dwOption = bOption;
                return o;
            }
            public static implicit operator byte(PKI_RSA_ImportKey_Option oOption)
            {
                return (byte)oOption.dwOption;
            }
            public bool IncludeAEK
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_1) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_1;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_1);
                }
            }
            public bool UpdateKeySettingsOnly
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_0) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_0;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_0);
                }
            }
        }

        /// <summary>
        /// Option byte for ECC key import; it exposes only UpdateKeySettingsOnly, which reads
        /// Bit_0.
        /// </summary>
        public class PKI_ECC_ImportKey_Option
        {
            private int dwOption;
            public static implicit operator PKI_ECC_ImportKey_Option(byte bOption)
            {
                PKI_ECC_ImportKey_Option o = new PKI_ECC_ImportKey_Option();
                o.dwOption = bOption;
                return o;
            }
            public static implicit operator byte(PKI_ECC_ImportKey_Option oOption)
            {
                return (byte)oOption.dwOption;
            }
            public bool UpdateKeySettingsOnly
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_0) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption = (byte)Bits.Bit_0;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_0);
                }
            }
        }

        /// <summary>
        /// Option byte for ECC curve import, built the same way as PKI_ECC_ImportKey_Option, with
        /// only UpdateKeySettingsOnly on Bit_0.
        /// </summary>
        public class PKI_ECC_ImportCurve_Option
        {
            private int dwOption;
            public static implicit operator PKI_ECC_ImportCurve_Option(byte bOption)
            {
                PKI_ECC_ImportCurve_Option o = new PKI_ECC_ImportCurve_Option();
                o.dwOption = bOption;
                return o;
            }
            public static implicit operator byte(PKI_ECC_ImportCurve_Option oOption)
            {
                return (byte)oOption.dwOption;
            }
            public bool UpdateKeySettingsOnly
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_0) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption = (byte)Bits.Bit_0;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_0);
                }
            }
        }

        /// <summary>
        /// Option byte for VCA select, with flags read from Bit_0 through Bit_3 and one property
        /// that covers Bit_2 and Bit_1 together.
        /// </summary>
        public class VCA_Select_Option
        {
            private int dwOption;
            public static implicit operator VCA_Select_Option(byte bOption)
            {
                VCA_Select_Option o = new VCA_Select_Option();
                o.dwOption = bOption;
                return o;
            }
            public static implicit operator byte(VCA_Select_Option oOption)
            {
                return (byte)oOption.dwOption;
            }
            public bool UseDivInput_ENCKeyDiversification
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_0) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_0;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_0);
                }
            }
            public bool UseDivInput_MACKeyDiversification
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_1) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= ((byte)Bits.Bit_1);
                    else
                        this.dwOption &= ~((byte)Bits.Bit_1);
                }
            }
            public bool UseVCUID_MACKeyDiversification
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_2) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_2;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_2);
                }
            }
            /// <summary>
            /// Covers Bit_2 and Bit_1 together. The getter is true when either bit is set, so it
            /// also reads true when only UseDivInput_MACKeyDiversification or only
            /// UseVCUID_MACKeyDiversification is set. Setting true sets both bits. Setting false
            /// clears Bit_1 and, in both branches, leaves Bit_2 as it was.
            /// </summary>
            public bool UseVCUID_DivInput_MACKeyDiversification
            {
                get
                {
                    return ((this.dwOption & (byte)(Bits.Bit_2 | Bits.Bit_1)) != 0) ? true : false;
                }
                set
                {
                    if (value)
                    {
                        this.dwOption |= (byte)(Bits.Bit_2 | Bits.Bit_1);
                    }
                    else
                    {
                        if (UseVCUID_MACKeyDiversification)
                        {
                            this.dwOption &= ~((byte)(Bits.Bit_1));
                        }
                        else
                        {
                            this.dwOption &= ~((byte)(Bits.Bit_2 | Bits.Bit_1));
                        }
                    }
                }
            }
            public bool Use2PartVariantSupport
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_3) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_3;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_3);
                }
            }
        }

        /// <summary>
        /// Option byte for the VCA proximity check, with three independent flags on Bit_0, Bit_1
        /// and Bit_2.
        /// </summary>
        public class VCA_ProximityCheck_Option
        {
            private int dwOption;
            public static implicit operator VCA_ProximityCheck_Option(byte bOption)
            {
                VCA_ProximityCheck_Option o = new VCA_ProximityCheck_Option();
                o.dwOption = bOption;
                return o;
            }
            public static implicit operator byte(VCA_ProximityCheck_Option oOption)
            {
                return (byte)oOption.dwOption;
            }
            public bool UseKeyDiversification
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_0) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_0;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_0);
                }
            }
            public bool UseRandomProcessing
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_1) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= ((byte)Bits.Bit_1);
                    else
                        this.dwOption &= ~((byte)Bits.Bit_1);
                }
            }
            public bool UseISO7816WrappedFormat
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_2) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_2;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_2);
                }
            }
        }

        /// <summary>
        /// Option byte for DESFire authentication. Bit_2 has no property here, so its state comes
        /// only from the byte converted in and passes through unchanged.
        /// </summary>
        public class DESFire_AuthenticateOption
        {
            private int dwOption;

            public static implicit operator DESFire_AuthenticateOption(byte bOption)
            {
                DESFire_AuthenticateOption o = new DESFire_AuthenticateOption();
                o.dwOption = bOption;
                return o;
            }
            public static implicit operator byte(DESFire_AuthenticateOption oOption)
            {
                return (byte)oOption.dwOption;
            }
            public bool UseDiversification
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_0) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_0;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_0);
                }
            }
            public bool KeySelectionByDesfireKeyNumber
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_1) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= ((byte)Bits.Bit_1);
                    else
                        this.dwOption &= ~((byte)Bits.Bit_1);
                }
            }
            public bool UseKeyDiversificationOneRound
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_3) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= ((byte)Bits.Bit_3);
                    else
                        this.dwOption &= ~((byte)Bits.Bit_3);
                }
            }
            public bool UseAV2KeyDiversification
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_4) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= ((byte)Bits.Bit_4);
                    else
                    {
                        this.dwOption &= ~((byte)Bits.Bit_4);
                    }
                }
            }
            public bool SupressSecureMessaging
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_5) != 0) ? true : false;
                }
                set
                {
                    if (value)
                    {
                        this.dwOption |= ((byte)Bits.Bit_5);
                    }
                    else
                    {
                        this.dwOption &= ~((byte)Bits.Bit_5);
                    }
                }
            }
            /// <summary>
            /// Reads and writes Bit_7 alone.
            /// </summary>
            public bool AuthenticateEV2First
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_7) != 0) ? true : false;
                }
                set
                {
                    if (value)
                    {
                        this.dwOption |= ((byte)Bits.Bit_7);
                    }
                    else
                    {
                        this.dwOption &= ~((byte)Bits.Bit_7);
                    }
                }
            }
            /// <summary>
            /// Uses Bit_7 and Bit_6 together. Setting true sets both, while setting false clears
            /// only Bit_6 and so leaves AuthenticateEV2First as it was. The getter is true when
            /// either bit is set, so an option with only Bit_7 also reads true here.
            /// </summary>
            public bool AuthenticateEV2NonFirst
            {
                get
                {
                    return ((this.dwOption & ((byte)Bits.Bit_7 | (byte)Bits.Bit_6)) != 0) ? true : false;
                }
                set
                {
                    if (value)
                    {
                        this.dwOption |= ((byte)Bits.Bit_7 | (byte)Bits.Bit_6);
                    }
                    else
                    {
                        this.dwOption &= ~((byte)Bits.Bit_6);
                    }
                }
            }
        }

        /// <summary>
        /// Option byte for the DESFire change-key command, with six independent flags on Bit_0
        /// through Bit_5 that choose key sameness and diversification.
        /// </summary>
        public class DESFire_ChangeKeyCompilationOption
        {
            private int dwOption;

            public static implicit operator DESFire_ChangeKeyCompilationOption(byte bOption)
            {
                DESFire_ChangeKeyCompilationOption o = new DESFire_ChangeKeyCompilationOption();
                o.dwOption = bOption;
                return o;
            }
            public static implicit operator byte(DESFire_ChangeKeyCompilationOption oOption)
            {
                return (byte)oOption.dwOption;
            }
            public bool PICCTargetAndAuthKeySame
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_0) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_0;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_0);
                }
            }
            public bool DiversifyNewKey
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_1) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= ((byte)Bits.Bit_1);
                    else
                        this.dwOption &= ~((byte)Bits.Bit_1);
                }
            }
            public bool DiversifyCurrentKey
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_2) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= ((byte)Bits.Bit_2);
                    else
                        this.dwOption &= ~((byte)Bits.Bit_2);
                }
            }
            public bool UseNewKeyDiversificationOneRound
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_3) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= ((byte)Bits.Bit_3);
                    else
                        this.dwOption &= ~((byte)Bits.Bit_3);
                }
            }
            public bool UseCurrentKeyDiversificationOneRound
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_4) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= ((byte)Bits.Bit_4);
                    else
                        this.dwOption &= ~((byte)Bits.Bit_4);
                }
            }
            public bool UseSamAV2Diversification
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_5) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= ((byte)Bits.Bit_5);
                    else
                        this.dwOption &= ~((byte)Bits.Bit_5);
                }
            }
        }

        /// <summary>
        /// Option byte for DESFire change-key configuration: three flags on Bit_4, Bit_5 and Bit_6,
        /// plus a key number in the field masked by _4Bits.
        /// </summary>
        public class DESFire_ChangeKeyConfigurationOption
        {
            private int dwOption;

            public static implicit operator DESFire_ChangeKeyConfigurationOption(byte bOption)
            {
                DESFire_ChangeKeyConfigurationOption o = new DESFire_ChangeKeyConfigurationOption();
                o.dwOption = bOption;
                return o;
            }
            public static implicit operator byte(DESFire_ChangeKeyConfigurationOption oOption)
            {
                return (byte)oOption.dwOption;
            }
            public bool IncludeKeyType
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_4) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_4;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_4);
                }
            }
            public bool ChangeKeyEV2
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_5) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= ((byte)Bits.Bit_5);
                    else
                        this.dwOption &= ~((byte)Bits.Bit_5);
                }
            }
            public bool UseISO7816_4_APDU
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_6) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= ((byte)Bits.Bit_6);
                    else
                        this.dwOption &= ~((byte)Bits.Bit_6);
                }
            }
            /// <summary>
            /// The key number shares the byte with the flags. The getter masks with _4Bits, and the
            /// setter clears that mask before ORing, so the flag bits stay intact. Any bits of
            /// value outside the mask are dropped.
            /// </summary>
            public byte DESFireKeyNo
            {
                get
                {
                    return (byte)(this.dwOption & (byte)Bits._4Bits);
                }
                set
                {
                    this.dwOption &= unchecked((byte)(~Bits._4Bits));
                    this.dwOption |= (byte)(value & (byte)Bits._4Bits);
                }
            }
        }

        /// <summary>
        /// Crypto configuration byte for DESFire read and write commands: flags in Bit_7 and Bit_6,
        /// a communication mode in Bit_5 and Bit_4, and an offset in the _4Bits field.
        /// </summary>
        public class DESFire_ReadWrite_CryptoConfiguration
        {
            private int dwOption;

            public static implicit operator DESFire_ReadWrite_CryptoConfiguration(byte bOption)
            {
                DESFire_ReadWrite_CryptoConfiguration o = new DESFire_ReadWrite_CryptoConfiguration();
                o.dwOption = bOption;
                return o;
            }
            public static implicit operator byte(DESFire_ReadWrite_CryptoConfiguration oOption)
            {
                return (byte)oOption.dwOption;
            }
            public bool ExtendedOffset
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_7) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_7;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_7);
                }

            }
            public bool ISOChaining
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_6) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_6;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_6);
                }

            }
            /// <summary>
            /// CommMode is stored unshifted. The getter returns the masked bits cast to
            /// DF_CryptoConfig, and the setter clears the pair and then ORs the enum value in
            /// directly. The value must therefore already lie within Bit_5 and Bit_4 to read back
            /// the same.
            /// </summary>
            public DF_CryptoConfig CommMode
            {
                get
                {
                    return (DF_CryptoConfig)(byte)(this.dwOption & (byte)(Bits.Bit_5 | Bits.Bit_4));
                }
                set
                {
                    this.dwOption &= ~((byte)(Bits.Bit_5 | Bits.Bit_4));
                    this.dwOption |= (byte)value;
                }

            }
            /// <summary>
            /// Handled like DESFireKeyNo: the setter clears the _4Bits field before ORing, and bits
            /// of value outside the mask are dropped.
            /// </summary>
            public byte Offset
            {
                get
                {
                    return (byte)(this.dwOption & (byte)Bits._4Bits);
                }
                set
                {
                    this.dwOption &= unchecked((byte)(~Bits._4Bits));
                    this.dwOption |= (byte)(value & (byte)Bits._4Bits);
                }
            }
        }

        /// <summary>
        /// Option byte for MFP authentication: two flags on Bit_0 and Bit_1 and a two-bit KDF field
        /// in Bit_3 and Bit_2.
        /// </summary>
        public class AuthenticateMFP_Option
        {
            private int Option;

            public static implicit operator AuthenticateMFP_Option(byte Option)
            {
                AuthenticateMFP_Option m = new AuthenticateMFP_Option();
                m.Option = Option;
                return m;
            }
            public static implicit operator byte(AuthenticateMFP_Option Option)
            {
                return (byte)Option.Option;
            }

            public bool authenticateFirst
            {
                get
                {
                    return ((this.Option & (byte)Bits.Bit_0) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.Option |= (byte)Bits.Bit_0;
                    else
                        this.Option &= ~((byte)Bits.Bit_0);
                }
            }

            public bool mifareEnciphered
            {
                get
                {
                    return ((this.Option & (byte)Bits.Bit_1) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.Option |= (byte)Bits.Bit_1;
                    else
                        this.Option &= ~((byte)Bits.Bit_1);
                }
            }

            /// <summary>
            /// KDF codes as they stand before being shifted into the option byte.
            /// </summary>
            public enum KDF : byte
            {
                NO_KDF = 0,
                SL3_KDF = 3
            }

            /// <summary>
            /// The field is shifted by two. Example: SL3_KDF (3) is written as 3 &lt;&lt; 2 = 12,
            /// and reading masks and then shifts right by 2 to get 3 back. NO_KDF writes zero,
            /// which leaves the field clear.
            /// </summary>
            public KDF kdf
            {
                get
                {
                    return (KDF)(((byte)(this.Option & (byte)(Bits.Bit_3 | Bits.Bit_2))) >> 2);
                }
                set
                {
                    // Clears both field bits first, so a new KDF replaces the old one instead of
                    // being ORed into it.
                    this.Option &= unchecked((byte)~(Bits.Bit_3 | Bits.Bit_2));
                    this.Option |= (byte)((((byte)value) << 2));
                }
            }
        }
        /// <summary>
        /// Option byte for sector-switch authentication, with three diversification flags on Bit_2,
        /// Bit_1 and Bit_0.
        /// </summary>
        public class AuthSectorSwitch_Option
        {
            private int dwOption;
            public static implicit operator AuthSectorSwitch_Option(byte bOption)
            {
                AuthSectorSwitch_Option o = new AuthSectorSwitch_Option();
                o.dwOption = bOption;
                return o;
            }
            public static implicit operator byte(AuthSectorSwitch_Option Option)
            {
                return (byte)Option.dwOption;
            }
            public bool ApplySectorNumberKeyDiversification
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_2) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_2;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_2);
                }
            }
            public bool EnableSectorKeysDiversification
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_1) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_1;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_1);
                }
            }
            public bool EnableSectorSwitchKeysDiversification
            {
                get
                {
                    return ((this.dwOption & (byte)Bits.Bit_0) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.dwOption |= (byte)Bits.Bit_0;
                    else
                        this.dwOption &= ~((byte)Bits.Bit_0);
                }
            }
        }

        /// <summary>
        /// Option word for combined MFP read and write. The command/response selection lives in the
        /// stored int. The buffering stage (first, continue, last) is kept in separate bools and
        /// folded into Bit_15 and Bit_14 when the object is converted to int.
        /// </summary>
        public class CombinedReadWriteMfp_Option
        {
            private int Option;

            /// <summary>
            /// Takes a full int, unlike the byte-based wrappers, because the buffering bits are
            /// merged into this same int value.
            /// </summary>
            public static implicit operator CombinedReadWriteMfp_Option(int Option)
            {
                CombinedReadWriteMfp_Option o = new CombinedReadWriteMfp_Option();
                o.Option = Option;
                return o;
            }
            /// <summary>
            /// Converting rewrites Option in place. Both buffering bits are cleared and then set
            /// from the bools, so any Bit_14 or Bit_15 in the int passed in is replaced, and the
            /// object keeps the merged value afterwards.
            /// </summary>
            public static implicit operator int(CombinedReadWriteMfp_Option Option)
            {
                Option.Option &= ~(int)(Bits.Bit_14);
                Option.Option &= ~(int)(Bits.Bit_15);

                // first sets Bit_15, cont sets both bits, last sets Bit_14, and none leaves both
                // clear. The setters keep at most one of the three bools true, so only one branch
                // can apply.
                if (Option.first)
                    Option.Option |= (int)(Bits.Bit_15);
                else if (Option.cont)
                    Option.Option |= (int)(Bits.Bit_15 | Bits.Bit_14);
                else if (Option.last)
                    Option.Option |= (int)(Bits.Bit_14);
                return Option.Option;
            }

            /// <summary>
            /// Buffering-stage bools. Setting one true clears the other two, and setting one false
            /// changes nothing else, so all three can be false at once.
            /// </summary>
            private bool first = false;
            public bool setBufferFirst
            {
                get
                {
                    return first;
                }
                set
                {
                    first = value;

                    if (value)
                    {
                        this.cont = this.last = false;
                    }
                }
            }

            private bool cont = false;
            public bool setBufferCont
            {
                get
                {
                    return cont;
                }
                set
                {
                    cont = value;

                    if (value)
                    {
                        this.first = this.last = false;
                    }

                }
            }

            private bool last = false;
            public bool setBufferLast
            {
                get
                {
                    return last;
                }
                set
                {
                    last = value;

                    if (value)
                    {
                        this.cont = this.first = false;
                    }
                }
            }

            /// <summary>
            /// Values sit at their bit positions and are not shifted: command is zero, response is
            /// Bit_2 and command_response is Bit_3.
            /// </summary>
            public enum CmdResp : byte
            {
                command = 0x00,
                response = (byte)(Bits.Bit_2),
                command_response = (byte)(Bits.Bit_3)
            }
            /// <summary>
            /// The getter masks Bit_3|Bit_2 and casts without shifting, so it reads back exactly
            /// the CmdResp values as defined.
            /// </summary>
            public CmdResp commandResponse
            {
                get
                {
                    return (CmdResp)(((byte)(this.Option & (byte)(Bits.Bit_3 | Bits.Bit_2))));
                }
                set
                {
                    // Clears both selection bits before ORing, so switching from response to
                    // command_response does not leave Bit_2 set.
                    this.Option &= (int)~(Bits.Bit_3 | Bits.Bit_2);
                    this.Option |= (byte)((((byte)value)));
                }
            }


        }

        /// <summary>
        /// Option byte for reading, with a single multiblock flag on Bit_0.
        /// </summary>
        public class MfRead_Option
        {
            private int option;

            public static implicit operator MfRead_Option(byte option)
            {
                MfRead_Option o = new MfRead_Option();
                o.option = option;
                return o;
            }
            public static implicit operator byte(MfRead_Option option)
            {
                return (byte)option.option;
            }

            public bool multiblockRead
            {
                get
                {
                    return ((this.option & (byte)Bits.Bit_0) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.option |= (byte)Bits.Bit_0;
                    else
                        this.option &= ~((byte)Bits.Bit_0);
                }
            }
        }
        /// <summary>
        /// Option word for writing: two flags on Bit_0 and Bit_1, plus the same first/continue/last
        /// buffering as CombinedReadWriteMfp_Option.
        /// </summary>
        public class MfWrite_Option
        {
            private int option;

            public static implicit operator MfWrite_Option(int option)
            {
                MfWrite_Option o = new MfWrite_Option();
                o.option = option;
                return o;
            }
            /// <summary>
            /// Works the same way as the CombinedReadWriteMfp_Option merge. It clears Bit_14 and
            /// Bit_15, sets them from the active buffering bool (first gives Bit_15, cont gives
            /// both, last gives Bit_14), writes the result back into option and returns it.
            /// </summary>
            public static implicit operator int(MfWrite_Option option)
            {
                option.option &= ~(int)(Bits.Bit_14);
                option.option &= ~(int)(Bits.Bit_15);

                if (option.first)
                    option.option |= (int)(Bits.Bit_15);
                else if (option.cont)
                    option.option |= (int)(Bits.Bit_15 | Bits.Bit_14);
                else if (option.last)
                    option.option |= (int)(Bits.Bit_14);
                return option.option;
            }

            public bool mifareUlWrite
            {
                get
                {
                    return ((this.option & (byte)Bits.Bit_0) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.option |= (byte)Bits.Bit_0;
                    else
                        this.option &= ~((byte)Bits.Bit_0);
                }
            }
            public bool multiblockWrite
            {
                get
                {
                    return ((this.option & (byte)Bits.Bit_1) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.option |= (byte)Bits.Bit_1;
                    else
                        this.option &= ~((byte)Bits.Bit_1);
                }
            }
            /// <summary>
            /// As in CombinedReadWriteMfp_Option, setting one of first, cont or last true clears
            /// the other two.
            /// </summary>
            private bool first = false;
            public bool setBufferFirst
            {
                get
                {
                    return first;
                }
                set
                {
                    first = value;

                    if (value)
                    {
                        this.cont = this.last = false;
                    }
                }
            }

            private bool cont = false;
            public bool setBufferCont
            {
                get
                {
                    return cont;
                }
                set
                {
                    cont = value;

                    if (value)
                    {
                        this.first = this.last = false;
                    }

                }
            }

            private bool last = false;
            public bool setBufferLast
            {
                get
                {
                    return last;
                }
                set
                {
                    last = value;

                    if (value)
                    {
                        this.first = this.cont = false;
                    }
                }
            }
        }

        /// <summary>
        /// Command-settings byte for combined authenticate-and-read/write, with a key-information
        /// flag on Bit_0 and a diversification flag on Bit_1.
        /// </summary>
        public class MfAuthenticateReadWrite_CmdSetting
        {
            private int option;

            public static implicit operator MfAuthenticateReadWrite_CmdSetting(byte option)
            {
                MfAuthenticateReadWrite_CmdSetting o = new MfAuthenticateReadWrite_CmdSetting();
                o.option = option;
                return o;
            }
            public static implicit operator byte(MfAuthenticateReadWrite_CmdSetting option)
            {
                return (byte)option.option;
            }

            /// <summary>
            /// Inverted logic: the getter reads true when Bit_0 is clear. Setting true clears
            /// Bit_0, and setting false sets it. A zero byte therefore reports key information as
            /// provided.
            /// </summary>
            public bool keyInformationProvided
            {
                get
                {
                    return ((this.option & (byte)Bits.Bit_0) == 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.option &= ~((byte)Bits.Bit_0);
                    else
                        this.option |= (byte)Bits.Bit_0;
                }
            }
            public bool useKeyDiversification
            {
                get
                {
                    return ((this.option & (byte)Bits.Bit_1) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.option |= (byte)Bits.Bit_1;
                    else
                        this.option &= ~((byte)Bits.Bit_1);
                }
            }
        }

        /// <summary>
        /// Option byte for authentication, with a single key diversification flag on Bit_0.
        /// </summary>
        public class MfAuthenticate_Option
        {
            private int option;

            public static implicit operator MfAuthenticate_Option(byte option)
            {
                MfAuthenticate_Option o = new MfAuthenticate_Option();
                o.option = option;
                return o;
            }
            public static implicit operator byte(MfAuthenticate_Option option)
            {
                return (byte)option.option;
            }

            public bool useKeyDiversification
            {
                get
                {
                    return ((this.option & (byte)Bits.Bit_0) != 0) ? true : false;
                }
                set
                {
                    if (value)
                        this.option |= (byte)Bits.Bit_0;
                    else
                        this.option &= ~((byte)Bits.Bit_0);
                }
            }
        }

        public partial class MfChangeKey_KeyCompMeth
        {
            /// <summary>
            /// Raw option value, kept as an int like the stores of the other option wrappers.
            /// </summary>
            private int option;
        }
    }
}
