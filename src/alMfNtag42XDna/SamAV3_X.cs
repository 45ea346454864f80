using System;
using System.Runtime.InteropServices;

namespace BraviNor.alMfNtag42XDna
{

   /// <summary>
   ///  SAM specific functionality of the MFNTag42XENC IC application layer component in SAM X mode.
   /// </summary>
   public class SamAV3_X : Generic
   {

      /// <summary>
      ///  Version: BraviNor-17.1.0-PC-Release-v3.1.1.732.nupkg
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public unsafe struct DataParams_t
      {
         /// <summary>
         /// UInt16[ID]
         /// </summary>
         public System.UInt16 wId;

         /// <summary>
         /// void*[Hal Sam component]
         /// </summary>
         public System.IntPtr pHalSamDataParams;

         /// <summary>
         /// byte[AuthMode]
         /// </summary>
         public System.Byte bAuthMode;

         /// <summary>
         /// byte[AuthType]
         /// </summary>
         public System.Byte bAuthType;

         /// <summary>
         /// byte[KeyNo]
         /// </summary>
         public System.Byte bKeyNo;

         /// <summary>
         /// byte[][To store application id]
         /// </summary>
         public fixed byte aAid[3];

         /// <summary>
         /// UInt16[AdditionalInfo]
         /// </summary>
         /// <remarks>
         /// Currently not in use
         /// </remarks>
         public System.UInt16 wAdditionalInfo;

         /// <summary>
         /// byte[Key Type.]
         /// </summary>
         public System.Byte bKeyType;

      }

      /// <summary>
      ///  DataParams structure store to keep the shared buffer in a single GCHandle.
      /// </summary>
      private DataParams_t[] m_DataParamsInt;
      private BraviNor.Hal.SamAV3 m_HalSam;

      // <summary>
      // [in]
      // </summary>
      // <param name="m_pDataParams">[in]</param>
      // <param name="wSizeOfDataParams">[in]</param>
      // <param name="pHalSamDataParams">[in]</param>
      // <returns></returns>
      [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfNtag42XDna_SamAV3_X_Init")]
      private static extern UInt16 phalMfNtag42XDna_SamAV3_X_Init(
         ref DataParams_t m_pDataParams,
         UInt16 wSizeOfDataParams,
         IntPtr pHalSamDataParams
         );

      /// <summary>
      ///  Version: BraviNor-17.1.0-PC-Release-v3.1.1.732.nupkg
      ///  <para>
      ///  This function is used to Initialize the NTag42xENC SAM component.
      ///  </para>
      /// </summary>
      /// <param name="pHalSam">[in]</param>
      /// <returns>[out]</returns>
      public Status_t Init(
         BraviNor.Hal.SamAV3 pHalSam //* [IN]  HAL component ID */
      )
      {
         m_HalSam = pHalSam;
         // The reference targets pinned element 0. This variant passes only the SAM HAL pointer to
         // the native Init.
         ref DataParams_t p = ref m_DataParamsInt[0];

         // A null pHalSam becomes IntPtr.Zero. The size is taken from the Pack = 1 managed struct,
         // which lacks the MIFARE PAL pointer that the non-X variant has.
         UInt16 wStatus = phalMfNtag42XDna_SamAV3_X_Init(
            ref p,
            (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
            pHalSam == null ? IntPtr.Zero : pHalSam.m_pDataParams
         );

         // The raw native code is cast without checking. A failure does not throw.
         Status_t status = (Status_t)wStatus;

         // This returns the status for the caller to check.
         return status;
      }

      /// <summary>
      ///  Version: BraviNor-17.1.0-PC-Release-v3.1.1.732.nupkg
      ///  <para>
      ///  This function is used to Initialize the NTag42xENC SAM component.
      ///  </para>
      /// </summary>
      /// <param name="wDataParamSize">[in]</param>
      /// <param name="pHalSam">[in]</param>
      /// <returns>[out]</returns>
      public Status_t Init(
         UInt16 wDataParamSize, //* [IN]  Size of storage structure */
         BraviNor.Hal.SamAV3 pHalSam //* [IN]  HAL component ID */
      )
      {
         m_HalSam = pHalSam;
         // This writes into the same pinned storage as the other Init overload.
         ref DataParams_t p = ref m_DataParamsInt[0];

         // The caller's size is forwarded unchecked to the native Init.
         Status_t status = (Status_t)phalMfNtag42XDna_SamAV3_X_Init(
            ref p,
            wDataParamSize,
            pHalSam == null ? IntPtr.Zero : pHalSam.m_pDataParams
         );

         // This returns the native status unchanged.
         return status;
      }

      //More member methods are present in this class. Please refer the API guide.


      /// <summary>
      ///  INTERNAL: Initializes the class and allocates required resources internally
      /// </summary>
      /// <returns></returns>
      public SamAV3_X()
      {
         // m_DataParamsInt must be assigned before pinning
         m_DataParamsInt = new DataParams_t[1];

         // The array stays pinned, so the pointer given to native code stays fixed until the
         // finalizer runs.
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
      ~SamAV3_X()
      {
         // The check ensures the handle is freed only if it is still allocated.
         if (this.m_pDataParamsInt.IsAllocated)
         {
            // Freeing unpins the array, so native pointers into it stop being usable.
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
            // The getter returns a struct copy. Changes made to the copy are not seen by native
            // code.
            return this.m_DataParamsInt[0];
         }

         set
         {
            // The setter overwrites the whole element, including pHalSamDataParams.
            this.m_DataParamsInt[0] = value;
         }
      }

      /// <summary>
      ///  PROPERTY: HalSamDataParams.
      ///  <para>
      ///  void*[Hal Sam component]
      ///  </para>
      /// </summary>
      /// <value>[in/out]</value>
      /// <returns></returns>
      public BraviNor.Hal.Generic HalSamDataParams
      {
         // This property is read-only, so the HAL changes only through Init.
         get
         {
            // Derived classes are set up properly inside the .NET wrapper API(s) as properties.
            // Use the property "new" method for reference.
            return m_HalSam;
         }
      }

      /// <summary>
      ///  PROPERTY: ID.
      ///  <para>
      ///  UInt16[ID]
      ///  </para>
      /// </summary>
      /// <value>[in/out]</value>
      /// <returns></returns>
      public System.UInt16 ID
      {
         get
         {
            // The value is read straight from the pinned element.
            return this.m_DataParamsInt[0].wId;
         }

         set
         {
            // The value is written directly into the shared element without validation.
            this.m_DataParamsInt[0].wId = value;
         }
      }

      /// <summary>
      ///  PROPERTY: bAuthMode.
      ///  <para>
      ///  byte[AuthMode]
      ///  </para>
      /// </summary>
      /// <value>[in/out]</value>
      /// <returns></returns>
      public System.Byte AuthMode
      {
         get
         {
            return this.m_DataParamsInt[0].bAuthMode;
         }

         set
         {
            // This stores the value for the native layer to read, with no range check.
            this.m_DataParamsInt[0].bAuthMode = value;
         }
      }

      /// <summary>
      ///  PROPERTY: bAuthType.
      ///  <para>
      ///  byte[AuthType]
      ///  </para>
      /// </summary>
      /// <value>[in/out]</value>
      /// <returns></returns>
      public System.Byte AuthType
      {
         get
         {
            return this.m_DataParamsInt[0].bAuthType;
         }

         set
         {
            // This writes into the pinned element with no validation.
            this.m_DataParamsInt[0].bAuthType = value;
         }
      }

      /// <summary>
      ///  PROPERTY: bKeyNo.
      ///  <para>
      ///  byte[KeyNo]
      ///  </para>
      /// </summary>
      /// <value>[in/out]</value>
      /// <returns></returns>
      public System.Byte KeyNo
      {
         get
         {
            return this.m_DataParamsInt[0].bKeyNo;
         }

         set
         {
            // The key number is stored as given.
            this.m_DataParamsInt[0].bKeyNo = value;
         }
      }

      /// <summary>
      ///  PROPERTY: wAdditionalInfo.
      ///  <para>
      ///  UInt16[AdditionalInfo]
      ///  </para>
      ///  <para>
      ///  Currently not in use
      ///  </para>
      /// </summary>
      /// <value>[in/out]</value>
      /// <returns></returns>
      public System.UInt16 AdditionalInfo
      {
         get
         {
            return this.m_DataParamsInt[0].wAdditionalInfo;
         }

         set
         {
            // This writes directly into the shared pinned element.
            this.m_DataParamsInt[0].wAdditionalInfo = value;
         }
      }

   }
}
