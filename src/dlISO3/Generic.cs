/*
 * Base for wrappers that keep their data container in a pinned handle and expose its address.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.dlISO3
{
    public abstract class Generic
    {
        protected System.Runtime.InteropServices.GCHandle m_pDataParamsInt;

        public IntPtr m_pDataParams 
        {
            get 
            {
                return m_pDataParamsInt.AddrOfPinnedObject();
            }
        }
    }
}
