using System;
using System.Runtime.InteropServices;

namespace BraviNor.alMfNtag42XDna
{

   /// <summary>
   ///  SAM specific functionality of the MFNTag42XENC IC application layer component in SAM non-X mode.
   /// </summary>
   public class SamAV3_NonX : Generic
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
         /// void*[Mifare Pal component]
         /// </summary>
         public System.IntPtr pPalMifareDataParams;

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
      // <param name="pPalMifareDataParams">[in]</param>
      // <returns></returns>
      [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfNtag42XDna_SamAV3_NonX_Init")]
      private static extern UInt16 phalMfNtag42XDna_SamAV3_NonX_Init(
         ref DataParams_t m_pDataParams,
         UInt16 wSizeOfDataParams,
         IntPtr pHalSamDataParams,
         IntPtr pPalMifareDataParams
         );

      /// <summary>
      ///  Version: BraviNor-17.1.0-PC-Release-v3.1.1.732.nupkg
      ///  <para>
      ///  This function is used to Initialize the NTag42xENC SAM component.
      ///  </para>
      /// </summary>
      /// <param name="pHalSam">[in]</param>
      /// <param name="pPalMifare">[in]</param>
      /// <returns>[out]</returns>
      public Status_t Init(
         BraviNor.Hal.SamAV3 pHalSam, //* [IN]  HAL component ID */
         BraviNor.palMifare.Generic pPalMifare //* [IN]  Mifare pal component ID */
      )
      {
         m_HalSam = pHalSam;
         // The reference targets pinned element 0, so the native Init fills the same storage the
         // properties read.
         ref DataParams_t p = ref m_DataParamsInt[0];

         // Null components are passed as IntPtr.Zero. The size comes from the Pack = 1 managed
         // layout, which must match the native structure.
         Status_t status = (Status_t)phalMfNtag42XDna_SamAV3_NonX_Init(
            ref p,
            (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
            pHalSam == null ? IntPtr.Zero : pHalSam.m_pDataParams,
            pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams
         );

         // The native code is returned cast to Status_t. A failure does not throw, so callers must
         // check it.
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
      /// <param name="pPalMifare">[in]</param>
      /// <returns>[out]</returns>
      public Status_t Init(
         UInt16 wDataParamSize, //* [IN]  Size of storage structure */
         BraviNor.Hal.SamAV3 pHalSam, //* [IN]  HAL component ID */
         BraviNor.palMifare.Generic pPalMifare //* [IN]  Mifare pal component ID */
      )
      {
         m_HalSam = pHalSam;
         // This uses the same pinned storage as the overload without a size parameter.
         ref DataParams_t p = ref m_DataParamsInt[0];

         // wDataParamSize is forwarded unchecked. Values other than the managed struct size are
         // left to the native Init.
         Status_t status = (Status_t)phalMfNtag42XDna_SamAV3_NonX_Init(
            ref p,
            wDataParamSize,
            pHalSam == null ? IntPtr.Zero : pHalSam.m_pDataParams,
            pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams
         );

         // This returns the native status unchanged.
         return status;
      }

      //More member methods are present in this class. Please refer the API guide.


      /// <summary>
      ///  INTERNAL: Initializes the class and allocates required resources internally
      /// </summary>
      /// <returns></returns>
      public SamAV3_NonX()
      {
         // m_DataParamsInt must be assigned before pinning
         m_DataParamsInt = new DataParams_t[1];

         // The array stays pinned so that the address handed to native code stays valid. It is
         // released only in the finalizer.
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
      ~SamAV3_NonX()
      {
         // The check prevents Free on a handle that is not allocated.
         if (this.m_pDataParamsInt.IsAllocated)
         {
            // After Free the array can move, so native code must not keep a pointer into it.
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
            // The getter returns a copy of the struct. Edits to the copy are not seen by native
            // code.
            return this.m_DataParamsInt[0];
         }

         set
         {
            // The setter replaces the whole element, including the component pointers set by Init.
            this.m_DataParamsInt[0] = value;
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
            // The property reads the pinned element directly, without a copy.
            return this.m_DataParamsInt[0].wId;
         }

         set
         {
            // The ID is written directly into the pinned element.
            this.m_DataParamsInt[0].wId = value;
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
         // Returns the HAL given to Init, or null before Init.
         get
         {
            // Derived classes are set up properly inside the .NET wrapper API(s) as properties.
            // Use the property "new" method for reference.
            return m_HalSam;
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
            // This reads the value the native layer stores in the shared element.
            return this.m_DataParamsInt[0].bAuthMode;
         }

         set
         {
            // This value is written into the shared element that native calls read. It is not
            // validated.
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
            // This writes straight into the pinned element without any range check.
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
            // This key number is stored without validation.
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
            // This reads the value straight from the pinned element.
            return this.m_DataParamsInt[0].wAdditionalInfo;
         }

         set
         {
            // Writing here updates the shared element directly.
            this.m_DataParamsInt[0].wAdditionalInfo = value;
         }
      }

   }
}
