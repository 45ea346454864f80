using System;
using System.Runtime.InteropServices;

namespace BraviNor.alMfNtag42XDna
{

   /// <summary>
   ///  Software implementation of MIFARE Ntag 424 DNA IC specific functionality.
   /// </summary>
   [ClassInterface(ClassInterfaceType.AutoDual)]
   public class Sw : Generic
   {
      /// <summary>
      /// The three length constants size fixed buffers in DataParams_t, so they set the struct's
      /// byte layout. The native Init receives that size, so the constants must keep matching the
      /// native structure.
      /// </summary>
      private const byte AID_LENGTH = 3;
      /// <summary>
      /// This sets the size of bIv. Changing it moves every field after bIv and changes the size
      /// reported to the native Init.
      /// </summary>
      private const byte IV_LENGTH = 16;
      /// <summary>
      /// This sets the size of bSessionKey, which sits before bKeyNo. A different value shifts
      /// bKeyNo and every later field.
      /// </summary>
      private const byte SESSION_KEY_LENGTH = 24;

      /// <summary>
      ///  Version: BraviNor-17.1.0-PC-Release-v3.1.1.873.nupkg
      ///  <para>
      ///  Data parameters.
      ///  </para>
      ///  <para>
      ///  StructLayout specified with Pack=1 to suppress the padding.
      ///  </para>
      ///  <para>
      ///  FixedElementField is the required placeholder for the fixed sized array
      ///  </para>
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public unsafe struct DataParams_t
      {
         /// <summary>
         /// UInt16[ID]
         /// </summary>
         public System.UInt16 wId;

         /// <summary>
         /// void*[Pal-Iso14443-3-A Component]
         /// </summary>
         public System.IntPtr pPalMifareDataParams;

         /// <summary>
         /// void*[Key Store Component]
         /// </summary>
         public System.IntPtr pKeyStoreDataParams;

         /// <summary>
         /// void*[Mode of operation Encrypt]
         /// </summary>
         public System.IntPtr pCryptoDataParamsEnc;

         /// <summary>
         /// void*[Random genearion Component]
         /// </summary>
         public System.IntPtr pCryptoRngDataParams;

         /// <summary>
         /// void*[Mode of operation MACing]
         /// </summary>
         public System.IntPtr pCryptoMACDataParams;

         /// <summary>
         /// void*[Hal Component]
         /// </summary>
         public System.IntPtr pHalDataParams;

         /// <summary>
         /// byte[Session key]
         /// </summary>
         public fixed byte bSessionKey[SESSION_KEY_LENGTH];

         /// <summary>
         /// byte[Key number]
         /// </summary>
         public System.Byte bKeyNo;

         /// <summary>
         /// byte[Initialisation Vector]
         /// </summary>
         public fixed byte bIv[IV_LENGTH];

         /// <summary>
         /// byte[To store the authentication mode]
         /// </summary>
         public System.Byte bAuthMode;

         /// <summary>
         /// byte[][To store application id]
         /// </summary>
         public fixed byte aAid[AID_LENGTH];

         /// <summary>
         /// byte[AesAuth or AesChange key native]
         /// </summary>
         public System.Byte bCryptoMethod;

         /// <summary>
         /// byte[Enable or disable usage of wrapped commands]
         /// </summary>
         public System.Byte bWrappedMode;

         /// <summary>
         /// UInt16[CRC]
         /// </summary>
         public System.UInt16 wCrc;

         /// <summary>
         /// UInt32[To store CRC]
         /// </summary>
         public System.UInt32 dwCrc;

         /// <summary>
         /// UInt16[AdditionalInfo]
         /// </summary>
         public System.UInt16 wAdditionalInfo;

         /// <summary>
         /// UInt32[PayLoad]
         /// </summary>
         public System.UInt32 dwPayLoadLen;

         /// <summary>
         /// UInt16[CmdCounter]
         /// </summary>
         public System.UInt16 wCmdCtr;

         /// <summary>
         /// byte[Transaction Identifier ]
         /// </summary>
         public fixed byte bTI[4];

         /// <summary>
         /// byte[Left shifted Key]
         /// </summary>
         public fixed byte bSesAuthMACKey[16];

         /// <summary>
         /// byte[Master session key]
         /// </summary>
         public fixed byte bKeySessionAuthMaster[16];

         /// <summary>
         /// byte[Buffer of MAX 16 bytes size where unprocesd]
         /// </summary>
         public fixed byte pUnprocByteBuff[16];

         /// <summary>
         /// byte[No of unprocessed bytes in the buffer]
         /// </summary>
         public System.Byte bNoUnprocBytes;

         /// <summary>
         /// byte[Buffer to store last block]
         /// </summary>
         public fixed byte bLastBlockBuffer[16];

         /// <summary>
         /// byte[Last block buffer index]
         /// </summary>
         public System.Byte bLastBlockIndex;

         /// <summary>
         /// byte[True for apdu length to be upto 255 bytes]
         /// </summary>
         public System.Byte bShortLenApdu;

         /// <summary>
         /// byte[Key type enum KEY_TYPE_ID]
         /// </summary>
         public System.Byte bKeyType;

      }

      /// <summary>
      ///  DataParams structure store to keep the shared buffer in a single GCHandle.
      /// </summary>
      private DataParams_t[] m_DataParamsInt;

      // <summary>
      // [in]
      // </summary>
      // <param name="m_pDataParams">[in]</param>
      // <param name="wSizeOfDataParams">[in]</param>
      // <param name="pPalMifareDataParams">[in]</param>
      // <param name="pKeyStoreDataParams">[in]</param>
      // <param name="pCryptoDataParamsEnc">[in]</param>
      // <param name="pCryptoDataParamsMac">[in]</param>
      // <param name="pCryptoRngDataParams">[in]</param>
      // <param name="pHalDataParams">[in]</param>
      // <returns></returns>
      [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfNtag42XDna_Sw_Init")]
      private static extern UInt16 phalMfNtag42XDna_Sw_Init(
         ref DataParams_t m_pDataParams,
         UInt16 wSizeOfDataParams,
         IntPtr pPalMifareDataParams,
         IntPtr pKeyStoreDataParams,
         IntPtr pCryptoDataParamsEnc,
         IntPtr pCryptoDataParamsMac,
         IntPtr pCryptoRngDataParams,
         IntPtr pHalDataParams
         );

      /// <summary>
      ///  Version: BraviNor-17.1.0-PC-Release-v3.1.1.873.nupkg
      /// </summary>
      /// <param name="pPalMifare">[in]</param>
      /// <param name="pKeyStore">[in]</param>
      /// <param name="pCryptoEnc">[in]</param>
      /// <param name="pCryptoMAC">[in]</param>
      /// <param name="pCryptoRng">[in]</param>
      /// <param name="pTMIUtils">[in]</param>
      /// <param name="pHalparams">[in]</param>
      /// <returns>[out]</returns>
      [Obsolete("The intialization method has a parameter \"pTMIUtils\" which is not required. Use the another method.", false)]
      public Status_t Init(
         BraviNor.palMifare.Generic pPalMifare,
         BraviNor.KeyStore.Generic pKeyStore,
         BraviNor.CryptoSym.Generic pCryptoEnc,
         BraviNor.CryptoSym.Generic pCryptoMAC,
         BraviNor.CryptoRng.Generic pCryptoRng,
         BraviNor.TMIUtils pTMIUtils, //* [IN] TMI utility parameter */
         BraviNor.Hal.Generic pHalparams //* [IN]  HAl layer parameter */
      )
      {
         // The reference points straight into the pinned one-element array. The native side
         // therefore writes into the same storage that the properties later read.
         ref DataParams_t p = ref m_DataParamsInt[0];

         // A null component is passed as IntPtr.Zero. pTMIUtils is accepted here but never
         // forwarded, so this call matches the non-obsolete overload. The size comes from
         // Marshal.SizeOf, so it follows the managed layout.
         Status_t status = (Status_t)phalMfNtag42XDna_Sw_Init(
            ref p,
            (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
            pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams,
            pKeyStore == null ? IntPtr.Zero : pKeyStore.m_pDataParams,
            pCryptoEnc == null ? IntPtr.Zero : pCryptoEnc.m_pDataParams,
            pCryptoMAC == null ? IntPtr.Zero : pCryptoMAC.m_pDataParams,
            pCryptoRng == null ? IntPtr.Zero : pCryptoRng.m_pDataParams,
            pHalparams == null ? IntPtr.Zero : pHalparams.m_pDataParams
         );

         // The native status code is returned cast to Status_t. It is not turned into an
         // exception, so callers must check it.
         return status;
      }

      /// <summary>
      ///  Version: BraviNor-17.1.0-PC-Release-v3.1.1.873.nupkg
      /// </summary>
      /// <param name="pPalMifare">[in]</param>
      /// <param name="pKeyStore">[in]</param>
      /// <param name="pCryptoEnc">[in]</param>
      /// <param name="pCryptoMAC">[in]</param>
      /// <param name="pCryptoRng">[in]</param>
      /// <param name="pHalparams">[in]</param>
      /// <returns>[out]</returns>
      public Status_t Init(
         BraviNor.palMifare.Generic pPalMifare,
         BraviNor.KeyStore.Generic pKeyStore,
         BraviNor.CryptoSym.Generic pCryptoEnc,
         BraviNor.CryptoSym.Generic pCryptoMAC,
         BraviNor.CryptoRng.Generic pCryptoRng,
         BraviNor.Hal.Generic pHalparams //* [IN]  HAl layer parameter */
      )
      {
         // Init writes into element 0 of the array pinned by the constructor. Calling Init again
         // reuses and overwrites that same storage.
         ref DataParams_t p = ref m_DataParamsInt[0];

         // The size is computed from the managed struct with Pack = 1. The native side gets the
         // byte count that this layout actually occupies.
         Status_t status = (Status_t)phalMfNtag42XDna_Sw_Init(
            ref p,
            (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
            pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams,
            pKeyStore == null ? IntPtr.Zero : pKeyStore.m_pDataParams,
            pCryptoEnc == null ? IntPtr.Zero : pCryptoEnc.m_pDataParams,
            pCryptoMAC == null ? IntPtr.Zero : pCryptoMAC.m_pDataParams,
            pCryptoRng == null ? IntPtr.Zero : pCryptoRng.m_pDataParams,
            pHalparams == null ? IntPtr.Zero : pHalparams.m_pDataParams
         );

         // A failing status is passed back unchanged. Nothing here rolls back the fields the
         // native call may already have written.
         return status;
      }

      /// <summary>
      ///  Version: BraviNor-17.1.0-PC-Release-v3.1.1.873.nupkg
      /// </summary>
      /// <param name="wDataParamSize">[in]</param>
      /// <param name="pPalMifare">[in]</param>
      /// <param name="pKeyStore">[in]</param>
      /// <param name="pCryptoEnc">[in]</param>
      /// <param name="pCryptoMAC">[in]</param>
      /// <param name="pCryptoRng">[in]</param>
      /// <param name="pTMIUtils">[in]</param>
      /// <param name="pHalparams">[in]</param>
      /// <returns>[out]</returns>
      [Obsolete("The intialization method has a parameter \"pTMIUtils\" which is not required. Use the another method.", false)]
      public Status_t Init(
         UInt16 wDataParamSize, //* [IN]  Data Param Structure size */
         BraviNor.palMifare.Generic pPalMifare,
         BraviNor.KeyStore.Generic pKeyStore,
         BraviNor.CryptoSym.Generic pCryptoEnc,
         BraviNor.CryptoSym.Generic pCryptoMAC,
         BraviNor.CryptoRng.Generic pCryptoRng,
         BraviNor.TMIUtils pTMIUtils, //* [IN] TMI utility parameter */
         BraviNor.Hal.Generic pHalparams //* [IN]  HAl layer parameter */
      )
      {
         // pTMIUtils is ignored in this overload as well. Only the caller-supplied size differs
         // from the overload without a size parameter.
         ref DataParams_t p = ref m_DataParamsInt[0];

         // wDataParamsSize is forwarded as given instead of being computed. Any value other than
         // Marshal.SizeOf(typeof(DataParams_t)) is left to the native Init to judge.
         Status_t status = (Status_t)phalMfNtag42XDna_Sw_Init(
            ref p,
            wDataParamSize,
            pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams,
            pKeyStore == null ? IntPtr.Zero : pKeyStore.m_pDataParams,
            pCryptoEnc == null ? IntPtr.Zero : pCryptoEnc.m_pDataParams,
            pCryptoMAC == null ? IntPtr.Zero : pCryptoMAC.m_pDataParams,
            pCryptoRng == null ? IntPtr.Zero : pCryptoRng.m_pDataParams,
            pHalparams == null ? IntPtr.Zero : pHalparams.m_pDataParams
         );

         return status;
      }

      /// <summary>
      ///  Version: BraviNor-17.1.0-PC-Release-v3.1.1.873.nupkg
      /// </summary>
      /// <param name="wDataParamSize">[in]</param>
      /// <param name="pPalMifare">[in]</param>
      /// <param name="pKeyStore">[in]</param>
      /// <param name="pCryptoEnc">[in]</param>
      /// <param name="pCryptoMAC">[in]</param>
      /// <param name="pCryptoRng">[in]</param>
      /// <param name="pHalparams">[in]</param>
      /// <returns>[out]</returns>
      public Status_t Init(
         UInt16 wDataParamSize, //* [IN]  Data Param Structure size */
         BraviNor.palMifare.Generic pPalMifare,
         BraviNor.KeyStore.Generic pKeyStore,
         BraviNor.CryptoSym.Generic pCryptoEnc,
         BraviNor.CryptoSym.Generic pCryptoMAC,
         BraviNor.CryptoRng.Generic pCryptoRng,
         BraviNor.Hal.Generic pHalparams //* [IN]  HAl layer parameter */
      )
      {
         // This writes into the same pinned element 0 as the other Init overloads.
         ref DataParams_t p = ref m_DataParamsInt[0];

         // The caller-supplied size is passed through unchecked. Null components become
         // IntPtr.Zero as in the other overloads.
         Status_t status = (Status_t)phalMfNtag42XDna_Sw_Init(
            ref p,
            wDataParamSize,
            pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams,
            pKeyStore == null ? IntPtr.Zero : pKeyStore.m_pDataParams,
            pCryptoEnc == null ? IntPtr.Zero : pCryptoEnc.m_pDataParams,
            pCryptoMAC == null ? IntPtr.Zero : pCryptoMAC.m_pDataParams,
            pCryptoRng == null ? IntPtr.Zero : pCryptoRng.m_pDataParams,
            pHalparams == null ? IntPtr.Zero : pHalparams.m_pDataParams
         );

         // This returns the native status unchanged.
         return status;
      }


      //More member methods are present in this class. Please refer the API guide.


      /// <summary>
      ///  INTERNAL: Initializes the class and allocates required resources internally
      /// </summary>
      /// <returns></returns>
      public Sw()
      {
         // m_DataParamsInt must be assigned before pinning
         m_DataParamsInt = new DataParams_t[1];

         // The array is pinned so that its address stays fixed while native code holds a pointer
         // into it. The handle stays allocated until the finalizer frees it.
         this.m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
      }


      /// <summary>
      ///  INTERNAL: Deinitializes the class and releases resources
      ///  <para>
      ///  Alows the class to free up resources when it is being destroyed by the
      ///  garbage collector automatically.
      ///  </para>
      /// </summary>
      /// <returns></returns>
      ~Sw()
      {
         // The IsAllocated check keeps Free from being called on a handle that was never allocated
         // or was already released.
         if (this.m_pDataParamsInt.IsAllocated)
         {
            // Freeing unpins the array. Native code must not use a pointer into it after this
            // point.
            this.m_pDataParamsInt.Free();
         }
      }

      /// <summary>
      ///  PROPERTY: DataParams.
      /// </summary>
      /// <value>[in/out]</value>
      /// <returns></returns>
      public DataParams_t DataParams
      {
         get
         {
            // DataParams_t is a struct, so the getter returns a copy. Changing fields on the
            // returned value does not reach the pinned storage.
            return this.m_DataParamsInt[0];
         }

         set
         {
            // The setter overwrites the whole pinned element, including the native pointers and
            // session state, with the caller's struct.
            this.m_DataParamsInt[0] = value;
         }
      }

      /// <summary>
      ///  PROPERTY: wCmdCtr.
      ///  <para>
      ///  UInt16[CmdCounter]
      ///  </para>
      /// </summary>
      /// <value>[in/out]</value>
      /// <returns></returns>
      public System.UInt16 wCmdCtr
      {
         get
         {
            // The array is already pinned by its GCHandle. The fixed statement is still needed
            // because C# requires it to take the address of an element of a managed array.
            unsafe
            {
               // s points into the same element that the native layer reads and updates as session
               // state.
               fixed (DataParams_t* s = &m_DataParamsInt[0])
               {
                  // The value is read straight from the pinned storage, so it reflects the latest
                  // counter the native layer wrote.
                  return (*s).wCmdCtr;
               }
            }

         }

         // Writing the counter here changes the value the native layer uses for its next command.
         // The properties perform no range checks.
         set
         {
            unsafe
            {
               // The counter is written through the pointer into pinned element 0, not into a copy
               // of the struct.
               fixed (DataParams_t* s = &m_DataParamsInt[0])
               {
                  (*s).wCmdCtr = value;
               }
            }

         }
      }

   }
}
