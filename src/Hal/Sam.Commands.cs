using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace BraviNor
{
    namespace Hal
    {
        /// <summary>
        /// MIFARE SAM iface
        /// </summary>
        public partial class Sam : Generic
        {
            /// <summary>
            /// constructor
            /// </summary>
            public Sam() : base()
            {
                // The parameters sit in a one-element array so the element has a fixed address
                // once pinned. The native layer keeps this address and writes into it on every
                // command.
                m_DataParamsInt    = new DataParams_t[1];
                // The pin lasts for the object's lifetime and is released only in the destructor.
                // Moving or reallocating m_DataParamsInt would leave the native side pointing at
                // stale memory.
                m_pDataParamsInt   = GCHandle.Alloc( m_DataParamsInt, GCHandleType.Pinned );
            }

            /// <summary>
            /// Releases the pins taken in Init and the constructor so the garbage collector can
            /// move or collect the arrays. Each handle is checked first, because Init may never
            /// have run.
            /// </summary>
            ~Sam()                                              /// destructor
            {
                if( m_pTxBuffer.IsAllocated )
                    m_pTxBuffer.Free();

                if( m_pRxBuffer.IsAllocated )
                    m_pRxBuffer.Free();

                if( m_pPLUploadBuffer.IsAllocated )
                    m_pPLUploadBuffer.Free();

                if( m_pDataParamsInt.IsAllocated )
                    m_pDataParamsInt.Free();
            }

            /// <summary>
            /// internally used Data Parameters of the class
            /// </summary>
            public DataParams_t DataParams                      /// settor/gettor
            {                                                   /// BEGIN gettor/settor
                // DataParams_t is a struct, so the getter hands back a copy. Changes to that copy
                // do not reach the native side unless they are written back through the setter.
                get { return m_DataParamsInt[0]; }
                // The setter overwrites the pinned element in place. The address the native layer
                // holds stays valid.
                set { m_DataParamsInt[0] = value; }             /// this takes DataParam_t of the inherited classes - sets the internal DataParam structure
            }                                                   /// END gettor/settor

            /// <summary>
            /// initializes the class
            /// </summary>
            /// <param name="oBal">Bus Abstraction Layer</param>
            /// <param name="oReaderHal">interface to an initializes MFRC Hal interface</param>
            /// <param name="oKeyStore">interface to a KeyStore</param>
            /// <param name="oENCCrypto">interface to a Crypto iface used for SAM ENC Commands</param>
            /// <param name="oMACCrypto">interface to a Crypto iface used for SAM MAC Commands</param>
            /// <param name="oCryptoRng">interface to a Random iface - NOT USED --> NO FUNCTION</param>
            /// <param name="oPLUpload_ENCCrypto">NULL-Pointer, only available for future extension</param>
            /// <param name="oPLUpload_MACCrypto">NULL-Pointer, only available for future extension</param>
            /// <param name="eMode">SAM Operation Mode - choose SAM_OPMODE_REQ_PRESENTED if in doubt</param>
            /// <param name="eLc">Logical Channel of the SAM to use for all the single SAM commands - see the documentation of the SAM-AV2 for this</param>
            /// <param name="aTxBuffer">H-ALs internal Tx-Buffer</param>
            /// <param name="aRxBuffer">H-ALs internal Rx-Buffer</param>
            /// <param name="aPLUploadBuf">is not used at the moment - otherwise buffer given to upload function is used</param>
            /// <param name="aCmdBuf">H-ALs internal Command Buffer for building APDU Commands</param>
            public Status_t Init( Bal.Generic oBal, 
                                  Generic oReaderHal, 
                                  KeyStore.Generic oKeyStore, 
                                  CryptoSym.Generic oENCCrypto, 
                                  CryptoSym.Generic oMACCrypto, 
                                  CryptoRng.Generic oCryptoRng,
                                  CryptoSym.Generic oPLUpload_ENCCrypto,
                                  CryptoSym.Generic oPLUpload_MACCrypto,
                                  OpMode eMode, 
                                  LogicalChannel eLc,
                                  byte[] aTxBuffer, 
                                  byte[] aRxBuffer, 
                                  byte[] aPLUploadBuf,
                                  byte[] aCmdBuf )
            {
                IntPtr pBal                  = IntPtr.Zero;
                IntPtr pReaderHal            = IntPtr.Zero;
                IntPtr pKeyStore             = IntPtr.Zero;
                IntPtr pENCCrypto            = IntPtr.Zero;
                IntPtr pMACCrypto            = IntPtr.Zero;
                IntPtr pCryptoRng            = IntPtr.Zero;
                IntPtr pPLUploadENCCrypto    = IntPtr.Zero;
                IntPtr pPLUploadMACCrypto    = IntPtr.Zero;
                IntPtr pReserved             = IntPtr.Zero;
                // The managed size of the structure is passed so the native init works on the same
                // layout. It must equal the marshalled size of DataParams_t.
                UInt16 wDataParamsSize       = Convert.ToUInt16( Marshal.SizeOf( typeof( DataParams_t ) ) );

                // Any component left null is passed as IntPtr.Zero.
                if( oBal != null )
                {
                    pBal = oBal.m_pDataParams;
                }
                if( oReaderHal != null )
                {
                    pReaderHal = oReaderHal.m_pDataParams;
                }
                if( oKeyStore != null )
                {
                    pKeyStore = oKeyStore.m_pDataParams;
                }
                if( oENCCrypto != null )
                {
                    pENCCrypto = oENCCrypto.m_pDataParams;
                }
                if( oMACCrypto != null )
                {
                    pMACCrypto = oMACCrypto.m_pDataParams;
                }
                if( oCryptoRng != null )
                {
                    pCryptoRng = oCryptoRng.m_pDataParams;
                }
                if( oPLUpload_ENCCrypto != null )
                {
                    pPLUploadENCCrypto = oPLUpload_ENCCrypto.m_pDataParams;
                }
                if( oPLUpload_MACCrypto != null )
                {
                    pPLUploadMACCrypto = oPLUpload_MACCrypto.m_pDataParams;
                }

                // Existing pins are released before new ones are taken. Without this, calling Init
                // again would leave the earlier arrays pinned for good.
                if( m_CmdBuffer.IsAllocated )
                    m_CmdBuffer.Free();

                if( m_pTxBuffer.IsAllocated )
                    m_pTxBuffer.Free();

                if( m_pRxBuffer.IsAllocated )
                    m_pRxBuffer.Free();

                if( m_pPLUploadBuffer.IsAllocated )
                    m_pPLUploadBuffer.Free();

                // The caller's arrays are pinned and their addresses handed to the native layer.
                // The caller must not swap or resize these arrays while the HAL is in use.
                m_pTxBuffer         = GCHandle.Alloc( aTxBuffer, GCHandleType.Pinned );
                m_pRxBuffer         = GCHandle.Alloc( aRxBuffer, GCHandleType.Pinned );
                m_pPLUploadBuffer   = GCHandle.Alloc( aPLUploadBuf, GCHandleType.Pinned );
                m_CmdBuffer         = GCHandle.Alloc( aCmdBuf, GCHandleType.Pinned );

                // Buffer lengths go through Convert.ToUInt16, so an array longer than 65535 bytes
                // throws OverflowException before the native call. The enum values go through
                // Convert.ToByte and must fit in 0..255.
                return ( Status_t ) phhalHw_Sam_Init( ref m_DataParamsInt[0],
                                                      wDataParamsSize,
                                                      pBal,
                                                      pReaderHal,
                                                      pKeyStore,
                                                      pENCCrypto,
                                                      pMACCrypto,
                                                      pCryptoRng, 
                                                      pPLUploadENCCrypto,
                                                      pPLUploadMACCrypto,
                                                      Convert.ToByte( eMode ),
                                                      Convert.ToByte( eLc ),
                                                      m_pTxBuffer.AddrOfPinnedObject(),
                                                      Convert.ToUInt16( aTxBuffer.Length ),
                                                      m_pRxBuffer.AddrOfPinnedObject(),
                                                      Convert.ToUInt16( aRxBuffer.Length ),
                                                      m_pPLUploadBuffer.AddrOfPinnedObject(),
                                                      m_CmdBuffer.AddrOfPinnedObject(),
                                                      Convert.ToUInt16( aCmdBuf.Length ) );
            }

            /// <summary>
            /// initializes the class
            /// </summary>
            /// <param name="oBal">Bus Abstraction Layer</param>
            /// <param name="oReaderHal">interface to an initializes MFRC Hal interface</param>
            /// <param name="oKeyStore">interface to a KeyStore</param>
            /// <param name="oENCCrypto">interface to a Crypto iface used for SAM ENC Commands</param>
            /// <param name="oMACCrypto">interface to a Crypto iface used for SAM MAC Commands</param>
            /// <param name="oCryptoRng">interface to a Random iface - NOT USED --> NO FUNCTION</param>
            /// <param name="oPLUpload_ENCCrypto">NULL-Pointer, only available for future extension</param>
            /// <param name="oPLUpload_MACCrypto">NULL-Pointer, only available for future extension</param>
            /// <param name="eMode">SAM Operation Mode - choose SAM_OPMODE_REQ_PRESENTED if in doubt</param>
            /// <param name="eLc">Logical Channel of the SAM to use for all the single SAM commands - see the documentation of the SAM-AV2 for this</param>
            /// <param name="aPLUploadBuf">is not used at the moment - otherwise buffer given to upload function is used</param>
            /// <param name="aCmdBuf">H-ALs internal Command Buffer for building APDU Commands</param>
            public Status_t Init( Bal.Generic oBal, 
                                  Generic oReaderHal, 
                                  KeyStore.Generic oKeyStore, 
                                  CryptoSym.Generic oENCCrypto, 
                                  CryptoSym.Generic oMACCrypto, 
                                  CryptoRng.Generic oCryptoRng,
                                  CryptoSym.Generic oPLUpload_ENCCrypto,
                                  CryptoSym.Generic oPLUpload_MACCrypto,
                                  OpMode eMode, 
                                  LogicalChannel eLc,
                                  byte[] aPLUploadBuf,
                                  byte[] aCmdBuf )
            {
                IntPtr pBal                  = IntPtr.Zero;
                IntPtr pReaderHal            = IntPtr.Zero;
                IntPtr pKeyStore             = IntPtr.Zero;
                IntPtr pENCCrypto            = IntPtr.Zero;
                IntPtr pMACCrypto            = IntPtr.Zero;
                IntPtr pCryptoRng            = IntPtr.Zero;
                IntPtr pPLUploadENCCrypto    = IntPtr.Zero;
                IntPtr pPLUploadMACCrypto    = IntPtr.Zero;
                IntPtr pReserved             = IntPtr.Zero;
                // Same size rule as the first overload: the native init receives the marshalled
                // size of DataParams_t.
                UInt16 wDataParamsSize       = Convert.ToUInt16( Marshal.SizeOf( typeof( DataParams_t ) ) );

                // Null components become IntPtr.Zero, as in the other overloads.
                if( oBal != null )
                {
                    pBal = oBal.m_pDataParams;
                }
                if( oReaderHal != null )
                {
                    pReaderHal = oReaderHal.m_pDataParams;
                }
                if( oKeyStore != null )
                {
                    pKeyStore = oKeyStore.m_pDataParams;
                }
                if( oENCCrypto != null )
                {
                    pENCCrypto = oENCCrypto.m_pDataParams;
                }
                if( oMACCrypto != null )
                {
                    pMACCrypto = oMACCrypto.m_pDataParams;
                }
                if( oCryptoRng != null )
                {
                    pCryptoRng = oCryptoRng.m_pDataParams;
                }
                if( oPLUpload_ENCCrypto != null )
                {
                    pPLUploadENCCrypto = oPLUpload_ENCCrypto.m_pDataParams;
                }
                if( oPLUpload_MACCrypto != null )
                {
                    pPLUploadMACCrypto = oPLUpload_MACCrypto.m_pDataParams;
                }

                // Existing pins are released first so repeated Init calls do not keep old arrays
                // pinned.
                if( m_pTxBuffer.IsAllocated )
                    m_pTxBuffer.Free();

                if( m_pRxBuffer.IsAllocated )
                    m_pRxBuffer.Free();

                if( m_pPLUploadBuffer.IsAllocated )
                    m_pPLUploadBuffer.Free();

                if( m_CmdBuffer.IsAllocated )
                    m_CmdBuffer.Free();

                // A single 261-byte array is created here. Both the Tx and Rx handles below pin
                // this same array, so Tx and Rx share the same memory.
                m_bHalBuffer        = new byte[ 261 ];

                m_pTxBuffer         = GCHandle.Alloc( m_bHalBuffer, GCHandleType.Pinned );
                m_pRxBuffer         = GCHandle.Alloc( m_bHalBuffer, GCHandleType.Pinned );
                // The upload and command buffers are still the caller's arrays. Only Tx and Rx use
                // the internal 261-byte array.
                m_pPLUploadBuffer   = GCHandle.Alloc( aPLUploadBuf, GCHandleType.Pinned );
                m_CmdBuffer         = GCHandle.Alloc( aCmdBuf, GCHandleType.Pinned );

                return ( Status_t ) phhalHw_Sam_Init( ref m_DataParamsInt[0],
                                                      wDataParamsSize,
                                                      pBal,
                                                      pReaderHal,
                                                      pKeyStore,
                                                      pENCCrypto,
                                                      pMACCrypto,
                                                      pCryptoRng, 
                                                      pPLUploadENCCrypto,
                                                      pPLUploadMACCrypto,
                                                      Convert.ToByte( eMode ),
                                                      Convert.ToByte( eLc ),
                                                      m_pTxBuffer.AddrOfPinnedObject(),
                                                      261,
                                                      m_pRxBuffer.AddrOfPinnedObject(),
                                                      261,
                                                      m_pPLUploadBuffer.AddrOfPinnedObject(),
                                                      m_CmdBuffer.AddrOfPinnedObject(),
                                                      Convert.ToUInt16( aCmdBuf.Length ) );
            }

            /// <summary>
            /// initializes the class
            /// </summary>
            /// <param name="oBal">Bus Abstraction Layer</param>
            /// <param name="oReaderHal">interface to an initializes MFRC Hal interface</param>
            /// <param name="oKeyStore">interface to a KeyStore</param>
            /// <param name="oENCCrypto">interface to a Crypto iface used for SAM ENC Commands</param>
            /// <param name="oMACCrypto">interface to a Crypto iface used for SAM MAC Commands</param>
            /// <param name="oCryptoRng">interface to a Random iface - NOT USED --> NO FUNCTION</param>
            /// <param name="eMode">SAM Operation Mode - choose SAM_OPMODE_REQ_PRESENTED if in doubt</param>
            /// <param name="eLc">Logical Channel of the SAM to use for all the single SAM commands - see the documentation of the SAM-AV2 for this</param>
            /// <param name="aTxBuffer">H-ALs internal Tx-Buffer</param>
            /// <param name="aRxBuffer">H-ALs internal Rx-Buffer</param>
            public Status_t Init( Bal.Generic oBal, 
                                  Generic oReaderHal, 
                                  KeyStore.Generic oKeyStore, 
                                  CryptoSym.Generic oENCCrypto, 
                                  CryptoSym.Generic oMACCrypto,
                                  CryptoRng.Generic oCryptoRng,
                                  OpMode eMode,
                                  LogicalChannel eLc,
                                  byte[] aTxBuffer,
                                  byte[] aRxBuffer )
            {
                // A fresh 261-byte command buffer is made on every call and stored in the field.
                // An empty array is used as the upload buffer, and both upload crypto components
                // are null.
                aCmdBuffer = new byte[ 261 ];

                return Init( oBal,
                             oReaderHal,
                             oKeyStore,
                             oENCCrypto,
                             oMACCrypto, 
                             oCryptoRng,
                             null,
                             null,
                             eMode,
                             eLc,
                             aTxBuffer,
                             aRxBuffer,
                             new byte[ 0 ],
                             aCmdBuffer );
            }

            /// <summary>
            /// initializes the class
            /// </summary>
            /// <param name="oBal">Bus Abstraction Layer</param>
            /// <param name="oReaderHal">interface to an initializes MFRC Hal interface</param>
            /// <param name="oKeyStore">interface to a KeyStore</param>
            /// <param name="oENCCrypto">interface to a Crypto iface used for SAM ENC Commands</param>
            /// <param name="oMACCrypto">interface to a Crypto iface used for SAM MAC Commands</param>
            /// <param name="oCryptoRng">interface to a Random iface - NOT USED --> NO FUNCTION</param>
            /// <param name="eMode">SAM Operation Mode - choose SAM_OPMODE_REQ_PRESENTED if in doubt</param>
            /// <param name="eLc">Logical Channel of the SAM to use for all the single SAM commands - see the documentation of the SAM-AV2 for this</param>
            public Status_t Init( Bal.Generic oBal, 
                                  Generic oReaderHal, 
                                  KeyStore.Generic oKeyStore, 
                                  CryptoSym.Generic oENCCrypto, 
                                  CryptoSym.Generic oMACCrypto,
                                  CryptoRng.Generic oCryptoRng,
                                  OpMode eMode,
                                  LogicalChannel eLc )
            {
                // Same defaults as above: a 261-byte command buffer, an empty upload buffer and no
                // upload crypto. Tx and Rx come from the overload that allocates the shared
                // 261-byte buffer.
                aCmdBuffer = new byte[ 261 ];

                return Init( oBal,
                             oReaderHal,
                             oKeyStore,
                             oENCCrypto,
                             oMACCrypto,
                             oCryptoRng,
                             null, 
                             null, 
                             eMode, 
                             eLc, 
                             new byte[ 0 ],
                             aCmdBuffer );
            }

            /// <summary>
            /// initializes the class
            /// </summary>
            /// <param name="wDataParamSize">size of own dataparams structure</param>
            /// <param name="oBal">Bus Abstraction Layer</param>
            /// <param name="oReaderHal">interface to an initializes MFRC Hal interface</param>
            /// <param name="oKeyStore">interface to a KeyStore</param>
            /// <param name="oENCCrypto">interface to a Crypto iface used for SAM ENC Commands</param>
            /// <param name="oMACCrypto">interface to a Crypto iface used for SAM MAC Commands</param>
            /// <param name="oCryptoRng">interface to a Random iface - NOT USED --> NO FUNCTION</param>
            /// <param name="oPLUpload_ENCCrypto">NULL-Pointer, only available for future extension</param>
            /// <param name="oPLUpload_MACCrypto">NULL-Pointer, only available for future extension</param>
            /// <param name="eMode">SAM Operation Mode - choose SAM_OPMODE_REQ_PRESENTED if in doubt</param>
            /// <param name="eLc">Logical Channel of the SAM to use for all the single SAM commands - see the documentation of the SAM-AV2 for this</param>
            /// <param name="wTxBufferSize">length of H-ALs internal Tx-Buffer</param>
            /// <param name="aTxBuffer">H-ALs internal Tx-Buffer</param>
            /// <param name="wRxBufferSize">length of H-ALs internal Rx-Buffer</param>
            /// <param name="aRxBuffer">H-ALs internal Rx-Buffer</param>
            /// <param name="aPLUploadBuf">is not used at the moment - otherwise buffer given to upload function is used</param>
            /// <param name="aCmdBuf">H-ALs internal Command Buffer for building APDU Commands</param>
            public Status_t Init( int wDataParamSize,
                                  Bal.Generic oBal, 
                                  Generic oReaderHal, 
                                  KeyStore.Generic oKeyStore, 
                                  CryptoSym.Generic oENCCrypto, 
                                  CryptoSym.Generic oMACCrypto, 
                                  CryptoRng.Generic oCryptoRng,
                                  CryptoSym.Generic oPLUpload_ENCCrypto,
                                  CryptoSym.Generic oPLUpload_MACCrypto,
                                  OpMode eMode, 
                                  LogicalChannel eLc,
                                  int wTxBufferSize,
                                  byte[] aTxBuffer, 
                                  int wRxBufferSize,
                                  byte[] aRxBuffer, 
                                  byte[] aPLUploadBuf,
                                  byte[] aCmdBuf )
            {
                // Unlike the other overloads, the data-params size here comes from the caller. It
                // must fit in 16 bits or Convert.ToUInt16 throws.
                IntPtr pBal                  = IntPtr.Zero;
                IntPtr pReaderHal            = IntPtr.Zero;
                IntPtr pKeyStore             = IntPtr.Zero;
                IntPtr pENCCrypto            = IntPtr.Zero;
                IntPtr pMACCrypto            = IntPtr.Zero;
                IntPtr pCryptoRng            = IntPtr.Zero;
                IntPtr pPLUploadENCCrypto    = IntPtr.Zero;
                IntPtr pPLUploadMACCrypto    = IntPtr.Zero;
                IntPtr pReserved             = IntPtr.Zero;

                if( oBal != null )
                {
                    pBal = oBal.m_pDataParams;
                }
                if( oReaderHal != null )
                {
                    pReaderHal = oReaderHal.m_pDataParams;
                }
                if( oKeyStore != null )
                {
                    pKeyStore = oKeyStore.m_pDataParams;
                }
                if( oENCCrypto != null )
                {
                    pENCCrypto = oENCCrypto.m_pDataParams;
                }
                if( oMACCrypto != null )
                {
                    pMACCrypto = oMACCrypto.m_pDataParams;
                }
                if( oCryptoRng != null )
                {
                    pCryptoRng = oCryptoRng.m_pDataParams;
                }
                if( oPLUpload_ENCCrypto != null )
                {
                    pPLUploadENCCrypto = oPLUpload_ENCCrypto.m_pDataParams;
                }
                if( oPLUpload_MACCrypto != null )
                {
                    pPLUploadMACCrypto = oPLUpload_MACCrypto.m_pDataParams;
                }

                // Old pins are released before new ones are taken.
                if( m_pTxBuffer.IsAllocated )
                    m_pTxBuffer.Free();

                if( m_pRxBuffer.IsAllocated )
                    m_pRxBuffer.Free();

                if( m_pPLUploadBuffer.IsAllocated )
                    m_pPLUploadBuffer.Free();

                if( m_CmdBuffer.IsAllocated )
                    m_CmdBuffer.Free();

                m_pTxBuffer         = GCHandle.Alloc( aTxBuffer, GCHandleType.Pinned );
                m_pRxBuffer         = GCHandle.Alloc( aRxBuffer, GCHandleType.Pinned );
                m_pPLUploadBuffer   = GCHandle.Alloc( aPLUploadBuf, GCHandleType.Pinned );
                m_CmdBuffer         = GCHandle.Alloc( aCmdBuf, GCHandleType.Pinned );

                // The Tx and Rx sizes are the caller's values, not the array lengths. Each must
                // not exceed the length of its array, or the native layer would be told about
                // memory beyond the array.
                return ( Status_t ) phhalHw_Sam_Init( ref m_DataParamsInt[0],
                                                      Convert.ToUInt16( wDataParamSize ),
                                                      pBal,
                                                      pReaderHal,
                                                      pKeyStore,
                                                      pENCCrypto,
                                                      pMACCrypto,
                                                      pCryptoRng, 
                                                      pPLUploadENCCrypto,
                                                      pPLUploadMACCrypto,
                                                      Convert.ToByte( eMode ),
                                                      Convert.ToByte( eLc ),
                                                      m_pTxBuffer.AddrOfPinnedObject(),
                                                      Convert.ToUInt16( wTxBufferSize ),
                                                      m_pRxBuffer.AddrOfPinnedObject(),
                                                      Convert.ToUInt16( wRxBufferSize ),
                                                      m_pPLUploadBuffer.AddrOfPinnedObject(),
                                                      m_CmdBuffer.AddrOfPinnedObject(),
                                                      Convert.ToUInt16( aCmdBuf.Length ) );
            }

            /// <summary>
            /// initializes the class
            /// </summary>
            /// <param name="wDataParamSize">size of own dataparams structure</param>
            /// <param name="oBal">Bus Abstraction Layer</param>
            /// <param name="oReaderHal">interface to an initializes MFRC Hal interface</param>
            /// <param name="oKeyStore">interface to a KeyStore</param>
            /// <param name="oENCCrypto">interface to a Crypto iface used for SAM ENC Commands</param>
            /// <param name="oMACCrypto">interface to a Crypto iface used for SAM MAC Commands</param>
            /// <param name="oCryptoRng">interface to a Random iface - NOT USED --> NO FUNCTION</param>
            /// <param name="eMode">SAM Operation Mode - choose SAM_OPMODE_REQ_PRESENTED if in doubt</param>
            /// <param name="eLc">Logical Channel of the SAM to use for all the single SAM commands - see the documentation of the SAM-AV2 for this</param>
            /// <param name="wTxBufferSize">length of H-ALs internal Tx-Buffer</param>
            /// <param name="aTxBuffer">H-ALs internal Tx-Buffer</param>
            /// <param name="wRxBufferSize">length of H-ALs internal Rx-Buffer</param>
            /// <param name="aRxBuffer">H-ALs internal Rx-Buffer</param>
            public Status_t Init( int wDataParamSize,
                                  Bal.Generic oBal, 
                                  Generic oReaderHal, 
                                  KeyStore.Generic oKeyStore, 
                                  CryptoSym.Generic oENCCrypto, 
                                  CryptoSym.Generic oMACCrypto, 
                                  CryptoRng.Generic oCryptoRng,
                                  OpMode eMode,
                                  LogicalChannel eLc,
                                  int wTxBufferSize,
                                  byte[] aTxBuffer,
                                  int wRxBufferSize,
                                  byte[] aRxBuffer )
            {
                // Same defaults as the other short overloads: a new 261-byte command buffer, an
                // empty upload buffer and null upload crypto.
                aCmdBuffer = new byte[ 261 ];

                return Init( wDataParamSize,
                             oBal,
                             oReaderHal,
                             oKeyStore,
                             oENCCrypto,
                             oMACCrypto, 
                             oCryptoRng,
                             null,
                             null,
                             eMode,
                             eLc,
                             wTxBufferSize,
                             aTxBuffer,
                             wRxBufferSize,
                             aRxBuffer,
                             new byte[ 0 ],
                             aCmdBuffer );
            }

            /// <summary>
            /// autodetects the mode of the SAM using the MFRC with the FW using the Standalone SAM Commands
            /// </summary>
            public Status_t DetectMode()
            {
                return ( Status_t ) phhalHw_Sam_DetectMode( ref m_DataParamsInt[0] );
            }

            /// <summary>
            /// ISO7816 command to control the functionality of the LC
            /// </summary>
            /// <param name="wOption">selects the logical channel and the commands delivery mode.</param>
            /// <param name="aData">data of the command - see the SAM-AV2 documentation for this</param>
            /// <param name="aResponse">response of the SAM</param>
            public Status_t Cmd_SAM_7816Exchange( int wOption,
                                                  byte[] aData,
                                                  out byte[] aResponse )
            {
                IntPtr pData          = IntPtr.Zero;
                UInt16 wRespLen       = 0;
                // A null aData is sent with length 0. A length above 65535 makes Convert.ToUInt16
                // throw before anything is sent.
                Status_t wStatus      = ( Status_t) phhalHw_Sam_Cmd_7816Exchange( m_pDataParams,
                                                                                  Convert.ToUInt16( wOption ),
                                                                                  aData,
                                                                                  Convert.ToUInt16( aData == null ? 0 : aData.Length ),
                                                                                  ref pData,
                                                                                  ref wRespLen );

                // The native call only sets a pointer and a length. The bytes are copied into a
                // managed array so the caller does not hold native memory.
                aResponse = MarshalCopy( wStatus, pData, Convert.ToInt32( wRespLen ) );

                return wStatus;
            }

            /// <summary>
            /// Internal SAM ISO7816 wrapper command
            /// </summary>
            public Status_t Sam_Utils_UpdateLc()
            {
                return ( Status_t ) phhalHw_Sam_Utils_UpdateLc( m_pDataParams );
            }

            /// <summary>
            /// sets configuration
            /// </summary>
            /// <param name="eConfig">configuration option</param>
            /// <param name="wValue">param to configure</param>
            /// <returns>status information</returns>
            public Status_t SetConfig( Config eConfig, int wValue )
            {
                // The Sam-specific config enum is cast to the base Hal config, so the numeric
                // values must line up with the base enum.
                return base.SetConfig( (BraviNor.Hal.Config) eConfig, wValue );
            }

            /// <summary>
            /// retrieves a configured value
            /// </summary>
            /// <param name="eConfig">config param to retrieve value</param>
            /// <param name="wValue">variabel where to store retrieved value</param>
            /// <returns>status information</returns>
            public Status_t GetConfig( Config eConfig, out int wValue )
            {
                // Uses the same cast as SetConfig. The value is returned through the base
                // implementation.
                return base.GetConfig( (BraviNor.Hal.Config) eConfig, out wValue );
            }

            /// <summary>
            /// standalone command to lock or unlock a SAM
            /// </summary>
            /// <param name="bLockType">Option if LC should be locked or unlocked - see SAM documentation for values</param>
            /// <param name="wRdKeyNo">Cardreader Key No.</param>
            /// <param name="wRdKeyVer">Cardreader Key Version</param>
            /// <param name="bSamKeyNo">SAM-lock Key No.</param>
            /// <param name="bSamKeyVer">SAM-lock Key Version</param>
            /// <param name="bUnlockKeyNo">SAM-unlock Key No.</param>
            /// <param name="bUnlockKeyVer">SAM-unlock Key Version</param>
            /// <param name="dwMaxChainBlocks">Reserved for future extensions</param>
            public Status_t Cmd_SAM_LockUnlock( byte bLockType,
                                                UInt16 wRdKeyNo,
                                                UInt16 wRdKeyVer,
                                                byte bSamKeyNo,
                                                byte bSamKeyVer,
                                                byte bUnlockKeyNo,
                                                byte bUnlockKeyVer,
                                                UInt32 dwMaxChainBlocks )
            {
                // All values are passed through unchanged. dwMaxChainBlocks is not checked here.
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_LockUnlock( ref m_DataParamsInt[0],
                                                                    bLockType,
                                                                    wRdKeyNo,
                                                                    wRdKeyVer,
                                                                    bSamKeyNo,
                                                                    bSamKeyVer,
                                                                    bUnlockKeyNo,
                                                                    bUnlockKeyVer,
                                                                    dwMaxChainBlocks );
            }

            /// <summary>
            /// standalone command to perform an authentication with the SAM
            /// </summary>
            /// <param name="bHostMode">Runmode of the Hostauthentication - see SAM documentation for more details</param>
            /// <param name="wRdKeyNo">Cardreader Key No. used in the unlock process</param>
            /// <param name="wRdKeyVer">Cardreader Key Version used in the unlock process</param>
            /// <param name="bSamKeyNo">SAM Key No. to be used for authentication - see SAM documentation for valid Keynos</param>
            /// <param name="bSamKeyVer">SAM Key Version to be used for authentication</param>
            public Status_t Cmd_SAM_AuthenticateHost( byte bHostMode,
                                                      UInt16 wRdKeyNo,
                                                      UInt16 wRdKeyVer,                                                      
                                                      byte bSamKeyNo,
                                                      byte bSamKeyVer )
            {
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_AuthenticateHost( ref m_DataParamsInt[0],
                                                                          bHostMode,
                                                                          wRdKeyNo,
                                                                          wRdKeyVer,
                                                                          bSamKeyNo,
                                                                          bSamKeyVer );
            }

            /// <summary>
            /// This command gets the version and other informations of the used SAM
            /// </summary>
            /// <param name="aVersion">The following data structure is returned - see SAM documentation for more infos</param>
            public Status_t Cmd_SAM_GetVersion( out byte[] aVersion )
            {
                aVersion = new byte[ 31 ];
                byte bVersionLen = 0;

                Status_t wStatus =  ( Status_t ) phhalHw_Sam_Cmd_SAM_GetVersion( ref m_DataParamsInt[0],
                                                                                 aVersion,
                                                                                 ref bVersionLen );

                // Up to 31 bytes are reserved for the native call. The array is then cut to the
                // length the SAM actually reported. If bVersionLen stays 0, the caller gets an
                // empty array.
                Array.Resize( ref aVersion, Convert.ToInt32( bVersionLen ) );

                return wStatus;
            }

            /// <summary>
            /// ESAM command to enable/disable secure messaging
            /// </summary>
            /// <param name="wProMas">Process Mask - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_DisableCrypto( UInt16 wProMas )
            {
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_DisableCrypto( ref m_DataParamsInt[0],
                                                                       wProMas );
            }

            /// <summary>
            /// ESAM command to activate a certain key for SAM Mode 3 and SAM Mode 4 purposes
            /// </summary>
            /// <param name="bOption">Option - see SAM documentation for more details</param>
            /// <param name="bKeyNo">Key No of the key to activate - see SAM documentation for more details</param>
            /// <param name="bKeyVer">Key Version of the key to activate - see SAM documentation for more details</param>
            /// <param name="aDivInput">diversification input - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_ActivateOfflineKey( byte bOption,
                                                        byte bKeyNo,
                                                        byte bKeyVer,
                                                        byte[] aDivInput )
            {
                // This is a ref local, not a copy, so anything the native side writes lands in the
                // pinned element itself.
                ref DataParams_t pDataParams = ref m_DataParamsInt[0]; 
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_ActivateOfflineKey( ref pDataParams,
                                                                            bOption,
                                                                            bKeyNo,
                                                                            bKeyVer,
                                                                            aDivInput,
                                                                            Convert.ToByte( aDivInput == null ? 0 : aDivInput.Length ) );
            }

            /// <summary>
            /// ESAM command to load an IV for the following ENC/MAC calculation by the ESAM
            /// </summary>
            /// <param name="bOption">Option - see SAM documentation for more details</param>
            /// <param name="aData">data of the command - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_LoadInitVector( byte bOption,
                                                    byte[] aData )
            {
                ref DataParams_t pDataParams = ref m_DataParamsInt[0]; 
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_LoadInitVector( ref pDataParams,
                                                                        bOption,
                                                                        aData,
                                                                        Convert.ToByte( aData == null ? 0 : aData.Length ) );
            }

            /// <summary>
            /// ESAM command to remove/invalidate the last authentication
            /// </summary>
            /// <param name="bOption">Option - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_KillAuthentication( byte bOption )
            {
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_KillAuthentication( ref m_DataParamsInt[0],
                                                                            bOption );
            }

            /// <summary>
            /// ESAM standalone command to select an application
            /// </summary>
            /// <param name="aDF_Aid">DF_AIS or DF_AID of the application to select (DF_ names are the same as LtransAID)</param>
            public Status_t Cmd_SAM_SelectApplication( byte[] aDF_Aid )
            {
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_SelectApplication( ref m_DataParamsInt[0],
                                                                           aDF_Aid );
            }

            /// <summary>
            /// ESAM standalone command to retrieve random number from the ESAM
            /// </summary>
            /// <param name="bExpLen">length of the random number</param>
            /// <param name="aRnd">random number</param>
            public Status_t Cmd_SAM_GetRandom( byte bExpLen, out byte[] aRnd )
            {
                // The buffer is sized exactly bExpLen, so a request of 0 gives an empty array on
                // success.
                aRnd = new byte[ bExpLen ];

                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_GetRandom( ref m_DataParamsInt[0],
                                                                               bExpLen,
                                                                               aRnd );

                // Any status other than the default (all-zero) Status_t counts as a failure, and
                // the random bytes are discarded. The caller gets null rather than a partly filled
                // buffer.
                if( ! wStatus.Equals( new Status_t() ) )
                    aRnd = null;

                return wStatus;
            }

            /// <summary>
            /// ESAM standalone command to put the ESAM in sleep mode
            /// </summary>
            public Status_t Cmd_SAM_Sleep()
            {
                return ( Status_t )  phhalHw_Sam_Cmd_SAM_Sleep( ref m_DataParamsInt[0] );
            }

            /// <summary>
            /// ESAM level 1 command to set configuration of the ESAM
            /// </summary>
            /// <param name="bOption">option - see SAM documentation for more details</param>
            /// <param name="aData">data of the command - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_SetConfiguration( byte bOption,
                                                      byte[] aData )
            {
                ref DataParams_t pDataParams    = ref m_DataParamsInt[0];
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_SetConfiguration( ref pDataParams,
                                                                          bOption,
                                                                          aData,
                                                                          Convert.ToByte( aData == null ? 0 : aData.Length ) );
            }

            /// <summary>
            /// ESAM Level 2 command to change a key entry in the SAM
            /// </summary>
            /// <param name="bKeyNo">Key No of the key to be changed - see SAM documentation for more details</param>
            /// <param name="bProMas">Process Mask - see SAM documentation for more details</param>
            /// <param name="aKeyData">Key data - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_ChangeKeyEntry( byte bKeyNo,
                                                    byte bProMas,
                                                    byte[] aKeyData )
            {
                ref DataParams_t pDataParams = ref m_DataParamsInt[0]; 
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_ChangeKeyEntry( ref pDataParams,
                                                                        bKeyNo,
                                                                        bProMas,
                                                                        aKeyData,
                                                                        Convert.ToByte( aKeyData == null ? 0 : aKeyData.Length ) );
            }

            /// <summary>
            /// ESAM Level 2 command to change a key entry offline in the SAM
            /// </summary>
            /// <param name="bKeyNo">Key No of the key to be changed - see SAM documentation for more details</param>
            /// <param name="bProMas">Process Mask - see SAM documentation for more details</param>
            /// <param name="wChangeCtr">Change Counter</param>
            /// <param name="aOfflineCrypto">key entry encrypted with a PersoDivMaster key</param>
            /// <param name="bEnableOfflineAck">Acknowledgement enable - see SAM documentation for more details</param>
            /// <param name="aOfflineAck">Acknowledgement from SAM - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_ChangeKeyEntryOffline( byte bKeyNo,
                                                           byte bProMas,
                                                           UInt16 wChangeCtr,
                                                           byte[] aOfflineCrypto,
                                                           byte bEnableOfflineAck,
                                                           out byte[] aOfflineAck )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;
                ref DataParams_t pDataParams = ref m_DataParamsInt[0];
                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_ChangeKeyEntryOffline( ref pDataParams,
                                                                                           bKeyNo,
                                                                                           bProMas,
                                                                                           wChangeCtr,
                                                                                           aOfflineCrypto,
                                                                                           Convert.ToByte( aOfflineCrypto == null ? 0 : aOfflineCrypto.Length ),
                                                                                           bEnableOfflineAck,
                                                                                           ref pData,
                                                                                           ref wLen );

                aOfflineAck = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                // The acknowledgement is copied first and then dropped when bEnableOfflineAck is
                // 0. The caller therefore gets null in that mode, whatever the SAM returned.
                if( bEnableOfflineAck.Equals( Convert.ToByte( 0 ) ) )
                    aOfflineAck = null;

                return wStatus;
            }

            /// <summary>
            /// ESAM Level 2 command to change a key usage counter in the SAM
            /// </summary>
            /// <param name="bKucNo">KUCENumber/KUCNumber - see SAM documentation for more details</param>
            /// <param name="bProMas">Process Mask - see SAM documentation for more details</param>
            /// <param name="aKucData">KUC Data - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_ChangeKUCEntry( byte bKucNo,
                                                    byte bProMas,
                                                    byte[] aKucData )
            {
                ref DataParams_t pDataParams = ref m_DataParamsInt[0];
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_ChangeKUCEntry( ref pDataParams,
                                                                        bKucNo,
                                                                        bProMas,
                                                                        aKucData,
                                                                        Convert.ToByte( aKucData == null ? 0 : aKucData.Length ) );
            }

            /// <summary>
            /// ESAM Level 2 command to change a key usage counter offline in the SAM
            /// </summary>
            /// <param name="bKucNo">KUCENumber/KUCNumber - see SAM documentation for more details</param>
            /// <param name="bProMas">Process Mask - see SAM documentation for more details</param>
            /// <param name="wChangeCtr">Change counter for KUC</param>
            /// <param name="aOfflineCrypto">KUC entry encrypted with a PersoDivMaster key.</param>
            /// <param name="bEnableOfflineAck">Acknowledgement enable - see SAM documentation for more details</param>
            /// <param name="aOfflineAck">Acknowledgement from SAM - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_ChangeKUCEntryOffline( byte bKucNo,
                                                           byte bProMas,
                                                           UInt16 wChangeCtr,
                                                           byte[] aOfflineCrypto,
                                                           byte bEnableOfflineAck,
                                                           out byte[] aOfflineAck )
            {
                IntPtr pData     = IntPtr.Zero;
                UInt16 wLen      = 0;
                ref DataParams_t pDataParams = ref m_DataParamsInt[0];

                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_ChangeKUCEntryOffline( ref pDataParams,
                                                                                           bKucNo,
                                                                                           bProMas,
                                                                                           wChangeCtr,
                                                                                           aOfflineCrypto,
                                                                                           Convert.ToByte( aOfflineCrypto == null ? 0 : aOfflineCrypto.Length ),
                                                                                           bEnableOfflineAck,
                                                                                           ref pData,
                                                                                           ref wLen );

                aOfflineAck = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                // Same rule as for key entries: if bEnableOfflineAck is 0, aOfflineAck is always
                // null.
                if( bEnableOfflineAck.Equals( Convert.ToByte( 0 ) ) )
                    aOfflineAck = null;

                return wStatus;
            }

            /// <summary>
            /// ESAM Level 2 command to disable a key entry in the SAM
            /// </summary>
            /// <param name="bKeyNo">Key No of the key to be disabled - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_DisableKeyEntry( byte bKeyNo )
            {
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_DisableKeyEntry( ref m_DataParamsInt[0],
                                                                         bKeyNo );
            }

            /// <summary>
            /// ESAM Level 2 command to disable a key entry offline in the SAM
            /// </summary>
            /// <param name="bKeyNo">Key No of the key to be disabled - see SAM documentation for more details</param>
            /// <param name="wChangeCtr">Change Counter</param>
            /// <param name="aOfflineCrypto">key entry encrypted with a PersoDivMaster key</param>
            /// <param name="bEnableOfflineAck">Acknowledgement enable - see SAM documentation for more details</param>
            /// <param name="aOfflineAck">Acknowledgement from SAM - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_DisableKeyEntryOffline( byte bKeyNo,
                                                            UInt16 wChangeCtr,
                                                            byte[] aOfflineCrypto,
                                                            byte bEnableOfflineAck,
                                                            out byte[] aOfflineAck )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;
                ref DataParams_t pDataParams = ref m_DataParamsInt[0];
                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_DisableKeyEntryOffline( ref pDataParams,
                                                                                            bKeyNo,
                                                                                            wChangeCtr,
                                                                                            aOfflineCrypto,
                                                                                            Convert.ToByte( aOfflineCrypto == null ? 0 : aOfflineCrypto.Length ),
                                                                                            bEnableOfflineAck,
                                                                                            ref pData,
                                                                                            ref wLen );
                aOfflineAck = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                // If bEnableOfflineAck is 0, the copied acknowledgement is replaced by null.
                if( bEnableOfflineAck.Equals( Convert.ToByte( 0 ) ) )
                    aOfflineAck = null;

                return wStatus;
            }

            /// <summary>
            /// ESAM Level 2 command to encipher a key of a used SAM for later offline usage by another SAM
            /// </summary>
            /// <param name="bPersoKeyNo">PersoDivMaster key number</param>
            /// <param name="bKeyNo">Key no of the key to be enciphered</param>
            /// <param name="bOption">Option - see SAM documentation for more details</param>
            /// <param name="wPersoCtr">PersoCtr used for key diversification. Set to 0x0000 if not used</param>
            /// <param name="aDivInput">diversification input - see SAM documentation for more details</param>
            /// <param name="aOfflineCrypto">key entry encipherd with the PersoDivMaster Key</param>
            public Status_t Cmd_SAM_EncipherKeyEntry( byte bPersoKeyNo,
                                                      byte bKeyNo,
                                                      byte bOption,
                                                      UInt16 wPersoCtr,
                                                      byte[] aDivInput,
                                                      out byte[] aOfflineCrypto )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;
                ref DataParams_t pDataParams = ref m_DataParamsInt[0];
                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_EncipherKeyEntry( ref pDataParams,
                                                                                      bPersoKeyNo,
                                                                                      bKeyNo,
                                                                                      bOption,
                                                                                      wPersoCtr,
                                                                                      aDivInput,
                                                                                      Convert.ToByte( aDivInput == null ? 0 : aDivInput.Length ),
                                                                                      ref pData,
                                                                                      ref wLen );

                // The enciphered entry is copied into a managed array. Its length is whatever the
                // SAM returned.
                aOfflineCrypto = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                return wStatus;
            }

            /// <summary>
            /// ESAM Level 2 command to get the information about a key of a used SAM - see ESAM documentation for more details
            /// </summary>
            /// <param name="bKeyNo">Key No of the key the information should be retrieved from</param>
            /// <param name="bMode">Get Mode - see SAM documentation for more details</param>
            /// <param name="aKeyEntry">The following data structure is returned - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_GetKeyEntry( byte bKeyNo,
                                                 byte bMode,
                                                 out byte[] aKeyEntry )
            {
                IntPtr pData  = IntPtr.Zero;
                UInt16 wLen   = 0;
                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_GetKeyEntry( ref m_DataParamsInt[0],
                                                                                 bKeyNo,
                                                                                 bMode,
                                                                                 ref pData,
                                                                                 ref wLen );
                // The key entry is copied out using the length the SAM reported.
                aKeyEntry = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                return wStatus;
            }

            /// <summary>
            /// ESAM Level 2 command to get the information about a KUC from the ESAM - see ESAM documentation for more details
            /// </summary>
            /// <param name="bKucNo">KUCENumber/KUCNumber for which the information should be retrieved</param>
            /// <param name="aKucEntry">The following data structure is returned - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_GetKUCEntry( byte bKucNo,
                                                   out byte[] aKucEntry )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;

                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_GetKUCEntry( ref m_DataParamsInt[0],
                                                                                 bKucNo,
                                                                                 ref pData,
                                                                                 ref wLen );
                // The KUC entry is copied out using the reported length.
                aKucEntry = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                return wStatus;
            }

            /// <summary>
            /// ESAM Level 2 command to retrieve the key used for authentication with a card
            /// </summary>
            /// <param name="bDumpMode">Mode - see SAM documentation for more details</param>
            /// <param name="aSessionKey">key retrieved from the SAM - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_DumpSessionKey( byte bDumpMode,
                                                    out byte[] aSessionKey )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;

                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_DumpSessionKey( ref m_DataParamsInt[0],
                                                                                     bDumpMode,
                                                                                     ref pData,
                                                                                     ref wLen );

                // The session key bytes are copied into a managed array. The caller owns that
                // copy.
                aSessionKey = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                return wStatus;
            }

            /// <summary>
            /// Level 2 ESAM command to retrieve a SAM key
            /// </summary>
            /// <param name="bDumpMode">Mode - see SAM documentation for more details</param>
            /// <param name="bKeyNo">Key No of the key to be dumped - see SAM documentation for more details</param>
            /// <param name="bKeyVer">Key Version of the key to be dumped - see SAM documentation for more details</param>
            /// <param name="aDivInput">diversification input - see SAM documentation for more details</param>
            /// <param name="aSecretKey">key retrieved from the SAM - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_DumpSecretKey( byte bDumpMode,
                                                   byte bKeyNo,
                                                   byte bKeyVer,
                                                   byte[] aDivInput,
                                                   out byte[] aSecretKey )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;
                ref DataParams_t pDataParams = ref m_DataParamsInt[0];
                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_DumpSecretKey( ref pDataParams,
                                                                                   bDumpMode,
                                                                                   bKeyNo,
                                                                                   bKeyVer,
                                                                                   aDivInput,
                                                                                   Convert.ToByte( aDivInput == null ? 0 : aDivInput.Length ),
                                                                                   ref pData,
                                                                                   ref wLen );

                // The secret key bytes are copied into a managed array of the reported length.
                aSecretKey = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                return wStatus;
            }

            /// <summary>
            /// ESAM Level 2 command to derive a key
            /// </summary>
            /// <param name="bSrcKeyNo">Key No of the key to be used for derivation - see SAM documentation for more details</param>
            /// <param name="bSrcKeyVer">Key Version of the key to be used for derivation - see SAM documentation for more details</param>
            /// <param name="bDstKeyNo">target key number</param>
            /// <param name="aDeriveIn">input data for the derivation - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_DeriveKey( byte bSrcKeyNo,
                                               byte bSrcKeyVer,
                                               byte bDstKeyNo,
                                               byte[] aDeriveIn )
            {
                ref DataParams_t pDataParams = ref m_DataParamsInt[0];

                return ( Status_t ) phhalHw_Sam_Cmd_SAM_DeriveKey( ref pDataParams,
                                                                   bSrcKeyNo,
                                                                   bSrcKeyVer,
                                                                   bDstKeyNo,
                                                                   aDeriveIn,
                                                                   Convert.ToByte( aDeriveIn == null ? 0 : aDeriveIn.Length ) );
            }

            /// <summary>
            /// ESAM Level 2 command to create a file
            /// </summary>
            /// <param name="bFileNo">File No of the file to be created - see SAM documentation for more details</param>
            /// <param name="bFileType">File Type - see SAM documentation for more details</param>
            /// <param name="bKeyNoAEK_Read">Key No used for Read operations - see SAM documentation for more details</param>
            /// <param name="bKeyVAEK_Read">Key Version used for Read operations - see SAM documentation for more details</param>
            /// <param name="bKeyNoAEK_Write">Key No used for Write operations - see SAM documentation for more details</param>
            /// <param name="bKeyVAEK_Write">Key Version used for Write operations - see SAM documentation for more details</param>
            /// <param name="aFileSize">size of the file in bytes</param>
            /// <param name="bCRLOptions">Option for coherency mechanism - see SAM documentation for more details</param>
            /// <param name="bCSNSize">CSN Size - see SAM documentation for more details</param>
            /// <param name="bCSNSigKey">signtaure keyno for hashfile</param>
            public Status_t Cmd_SAM_CreateFile( byte bFileNo,
                                                byte bFileType,
                                                byte bKeyNoAEK_Read,
                                                byte bKeyVAEK_Read,
                                                byte bKeyNoAEK_Write,
                                                byte bKeyVAEK_Write,
                                                byte[] aFileSize,
                                                byte bCRLOptions,
                                                byte bCSNSize,
                                                byte bCSNSigKey )
            {
                // aFileSize is passed as given. Its byte count and byte order are not checked
                // here.
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_CreateFile( ref m_DataParamsInt[0],
                                                                    bFileNo,
                                                                    bFileType,
                                                                    bKeyNoAEK_Read,
                                                                    bKeyVAEK_Read,
                                                                    bKeyNoAEK_Write,
                                                                    bKeyVAEK_Write,
                                                                    aFileSize,
                                                                    bCRLOptions,
                                                                    bCSNSize,
                                                                    bCSNSigKey );
            }

            /// <summary>
            /// ESAM Level 2 command to read from a certain file
            /// </summary>
            /// <param name="bOption">Option - see SAM documentation for more details</param>
            /// <param name="bFileNo">File No to be read - see SAM documentation for more details</param>
            /// <param name="aOffset">Offset where in the file the reading should start - see SAM documentation for more details</param>
            /// <param name="aLength">byte Nos to be read from the file - see SAM documentation for more details</param>
            /// <param name="aResponse">Data retrieved from the file - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_ReadFile( byte bOption,
                                              byte bFileNo,
                                              byte[] aOffset,
                                              byte[] aLength,
                                              out byte[] aResponse )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;

                // aOffset and aLength are passed as given, with no length prefix. Their sizes are
                // not checked here.
                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_ReadFile( ref m_DataParamsInt[0],
                                                                              bOption,
                                                                              bFileNo,
                                                                              aOffset,
                                                                              aLength,
                                                                              ref pData,
                                                                              ref wLen );

                aResponse = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                return wStatus;
            }

            /// <summary>
            /// ESAM Level 2 command to write to a file in the ESAM
            /// </summary>
            /// <param name="bOption">Option - see SAM documentation for more details</param>
            /// <param name="bFileNo">File No to be written to - see SAM documentation for more details</param>
            /// <param name="wCRLVer">CRL Version - see SAM documentation for more details</param>
            /// <param name="aOffset">Offset - position where to start writing to the file - see SAM documentation for more details</param>
            /// <param name="aData">data to be stored to the file</param>
            public Status_t Cmd_SAM_WriteFile( byte bOption,
                                               byte bFileNo,
                                               UInt16 wCRLVer,
                                               byte[] aOffset,
                                               byte[] aData )
            {
                byte[] aLength;

                // BitConverter gives the four bytes of the int in machine byte order. On a
                // little-endian host, 300 gives 2C 01 00 00.
                aLength = BitConverter.GetBytes( aData == null ? 0 : aData.Length );

                // Shrinking to three bytes keeps the first three bytes, which are the low 24 bits
                // on a little-endian host. For example, 300 becomes 2C 01 00, and any length of
                // 0x1000000 or more loses its top byte. A null aData sends a length of 00 00 00.
                Array.Resize( ref aLength, 3 );

                // The length array built above is sent together with aOffset and aData.
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_WriteFile( ref m_DataParamsInt[0],
                                                                   bOption,
                                                                   bFileNo,
                                                                   wCRLVer,
                                                                   aOffset,
                                                                   aData,
                                                                   aLength );

            }

            /// <summary>
            /// ESAM Level 2 command to write offline prepared data to a file in the ESAM
            /// </summary>
            /// <param name="bFileNo">File No to be written to - see SAM documentation for more details</param>
            /// <param name="wChangeCtr">CRL Version - see SAM documentation for more details</param>
            /// <param name="aOfflineCrypto">encrypted write command (and maybe MAC) that was created offline or otherwise and should be written to the file - see SAM documentation for more details</param>
            /// <param name="bEnableOfflineAck">Acknowledgement enable - see SAM documentation for more details</param>
            /// <param name="aOfflineAck">Acknowledgement from SAM - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_WriteFileOffline( byte bFileNo,
                                                      UInt16 wChangeCtr,
                                                      byte[] aOfflineCrypto,
                                                      byte bEnableOfflineAck,
                                                      out byte[] aOfflineAck )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;
                ref DataParams_t pDataParams = ref m_DataParamsInt[0];
                Status_t wStatus =  ( Status_t ) phhalHw_Sam_Cmd_SAM_WriteFileOffline( ref pDataParams,
                                                                                       bFileNo,
                                                                                       wChangeCtr,
                                                                                       aOfflineCrypto,
                                                                                       Convert.ToByte( aOfflineCrypto == null ? 0 : aOfflineCrypto.Length ),
                                                                                       bEnableOfflineAck,
                                                                                       ref pData,
                                                                                       ref wLen );

                aOfflineAck = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                // If bEnableOfflineAck is 0, aOfflineAck is null, even when the call succeeded.
                if( bEnableOfflineAck.Equals( Convert.ToByte( 0 ) ) )
                    aOfflineAck = null;

                return wStatus;
            }

            /// <summary>
            /// ESAM Level 2 command to get the file settings of a file
            /// </summary>
            /// <param name="bFileNo">File No of the file where the information should be retrieved from</param>
            /// <param name="aResponse">The following data structure is returned - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_GetFileSettings( byte bFileNo,
                                                     out byte[] aResponse )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;

                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_GetFileSettings( ref m_DataParamsInt[0],
                                                                                     bFileNo,
                                                                                     ref pData,
                                                                                     ref wLen );
                // The file settings are copied out using the length the SAM reported.
                aResponse = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                return wStatus;
            }

            /// <summary>
            /// ESAM Level 2 command to format the ESAM
            /// </summary>
            public Status_t Cmd_SAM_Format()
            {
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_Format( ref m_DataParamsInt[0] );
            }

            /// <summary>
            /// ESAM Level 3 command to apply secure messaging functionality
            /// </summary>
            /// <param name="wOption">selects the logical channel and the commands delivery mode - see SAM documentation for more details</param>
            /// <param name="bCommMode">communication mode - indicates which operation should be applied - see SAM documentation for more details</param>
            /// <param name="bOffset">Offset - position where to start writing to the file - see SAM documentation for more details</param>
            /// <param name="bCmdCtrIncr">flags to increment CmdCtr - see SAM documentation for more details</param>
            /// <param name="aData">data of the command - see SAM documentation for more details</param>
            /// <param name="aResponse">The following data structure is returned - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_ApplySM( ushort wOption,
                                             byte bCommMode,
                                             byte bOffset,
                                             byte bCmdCtrIncr,
                                             byte[] aData,
                                             out byte[] aResponse )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;
                ref DataParams_t pDataParams = ref m_DataParamsInt[0];
                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_ApplySM( ref pDataParams,
                                                                             wOption,
                                                                             bCommMode,
                                                                             bOffset,
                                                                             bCmdCtrIncr,
                                                                             aData,
                                                                             Convert.ToByte( aData == null ? 0 : aData.Length ),
                                                                             ref pData,
                                                                             ref wLen );

                aResponse = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                return wStatus;
            }

            /// <summary>
            /// Level 3 ESAM command to remove secure messaging functionality
            /// </summary>
            /// <param name="wOption">selects the logical channel and the commands delivery mode - see ESAM documentation for more details</param>
            /// <param name="bCommMode">communication mode - indicates which operation should be applied - see SAM documentation for more details</param>
            /// <param name="aData">data of the command - see SAM documentation for more details</param>
            /// <param name="aResponse">The following data structure is returned - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_RemoveSM( ushort wOption,
                                              byte bCommMode,
                                              byte[] aData,
                                              out byte[] aResponse )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;
                ref DataParams_t pDataParams = ref m_DataParamsInt[0];
                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_RemoveSM( ref pDataParams,
                                                                              wOption,
                                                                              bCommMode,
                                                                              aData,
                                                                              Convert.ToByte( aData == null ? 0 : aData.Length ),
                                                                              ref pData,
                                                                              ref wLen );

                aResponse = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                return wStatus;
            }   

            /// <summary>
            /// ESAM Level 3 command to verify a MAC from the ESAM
            /// </summary>
            /// <param name="wOption">selects the logical channel and the commands delivery mode - see ESAM documentation for more details</param>
            /// <param name="bNum">config of the MACing engine - see SAM documentation for more details</param>
            /// <param name="aData">data of the command - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_VerifyMAC( ushort wOption,
                                               byte bNum,
                                               byte[] aData )
            {
                ref DataParams_t pDataParams = ref m_DataParamsInt[0];
                return ( Status_t ) phhalHw_Sam_Cmd_SAM_VerifyMAC( ref pDataParams,
                                                                wOption,
                                                                bNum,
                                                                aData,
                                                                Convert.ToByte( aData == null ? 0 : aData.Length ) );
            }

            /// <summary>
            /// ESAM Level 3 command to calculate a MAC from the ESAM
            /// </summary>
            /// <param name="wOption">selects the logical channel and the commands delivery mode - see ESAM documentation for more details</param>
            /// <param name="bNum">config of the MACing engine should be done with the next possible ENC or MAC or ENCMAC command - see SAM documentation for more details</param>
            /// <param name="aData">data of the command - see SAM documentation for more details</param>
            /// <param name="aResponse">The following data structure is returned - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_GenerateMAC( ushort wOption,
                                                 byte bNum,
                                                 byte[] aData,
                                                 out byte[] aResponse )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;
                ref DataParams_t pDataParams = ref m_DataParamsInt[0];
                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_GenerateMAC( ref pDataParams,
                                                                                 wOption,
                                                                                 bNum,
                                                                                 aData,
                                                                                 Convert.ToByte( aData == null ? 0 : aData.Length ),
                                                                                 ref pData,
                                                                                 ref wLen );

                aResponse = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                return wStatus;
            }

            /// <summary>
            /// ESAM Level 3 command to decipher data from SAM
            /// </summary>
            /// <param name="wOption">selects the logical channel and the commands delivery mode - see ESAM documentation for more details</param>
            /// <param name="aEncData">data of the command - see SAM documentation for more details</param>
            /// <param name="dwLength">byte No to be taken by the enciphering from aPlainData as input - see SAM documentation for more details</param>
            /// <param name="aPlainData">The following data structure is returned - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_DecipherData( ushort wOption,
                                                  byte[] aEncData,
                                                  int dwLength,
                                                  out byte[] aPlainData )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;
                byte[] aLength  = new byte[ 3 ];

                // The length goes out as three bytes, lowest byte first. For example, dwLength
                // 0x012345 becomes 45 23 01. Bits above the 24th are dropped, so lengths of
                // 0x1000000 or more wrap.
                aLength[ 0 ] = ( byte ) ( dwLength );
                aLength[ 1 ] = ( byte ) ( dwLength >> 8);
                aLength[ 2 ] = ( byte ) ( dwLength >> 16);

                ref DataParams_t pDataParams = ref m_DataParamsInt[0];
                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_DecipherData( ref pDataParams,
                                                                                  wOption,
                                                                                  aEncData,
                                                                                  Convert.ToByte( aEncData == null ? 0 : aEncData.Length ),
                                                                                  aLength,
                                                                                  ref pData,
                                                                                  ref wLen );
                
                aPlainData = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                return wStatus;
            }

            /// <summary>
            /// Level 3 ESAM command to encipher data to SAM
            /// </summary>
            /// <param name="wOption">selects the logical channel and the commands delivery mode - see ESAM documentation for more details</param>
            /// <param name="aPlainData">data of the command - see ESAM documentation for more details</param>
            /// <param name="bOffset">Offset to start enciphering the data from aPlainData - see SAM documentation for more details</param>
            /// <param name="aEncData">The following data structure is returned - see SAM documentation for more details</param>
            public Status_t Cmd_SAM_EncipherData( ushort wOption,
                                                  byte[] aPlainData,
                                                  byte bOffset,
                                                  out byte[] aEncData )
            {
                IntPtr pData = IntPtr.Zero;
                UInt16 wLen  = 0;
                ref DataParams_t pDataParams = ref m_DataParamsInt[0];
                Status_t wStatus = ( Status_t ) phhalHw_Sam_Cmd_SAM_EncipherData( ref pDataParams,
                                                                                  wOption,
                                                                                  aPlainData,
                                                                                  Convert.ToByte( aPlainData == null ? 0 : aPlainData.Length ),
                                                                                  bOffset,
                                                                                  ref pData,
                                                                                  ref wLen );
                // The enciphered bytes are copied using the length the SAM returned, which may
                // differ from the input length.
                aEncData = MarshalCopy( wStatus, pData, Convert.ToInt32( wLen ) );

                return wStatus;
            }
        }
    }
}
