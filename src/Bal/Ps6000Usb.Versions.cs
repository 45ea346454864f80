/*
 * Eight read-only properties expose version strings held in element 0 of the pinned DataParams_t
 * array. Each getter takes the element's address with fixed, which C# requires for a pointer into
 * a managed array even though the GCHandle already pins it. It then passes the field pointer and
 * GET_UNIT_INFO_BUFFER_SIZE to ByteArrayToString. Because the struct is read in place, each string
 * reflects its current bytes, not a copy taken earlier.
 */
using System;

namespace BraviNor.Bal
{
    public partial class Ps6000Usb
    {
        // Each version string reads its 16-byte field of the pinned struct up to the first zero.

        unsafe public string DriverVersion
        {
            get { fixed (DataParams_t* pInt = &(m_DataParamsInt[0])) { return ByteArrayToString(pInt->pDriverVersion, GET_UNIT_INFO_BUFFER_SIZE); } }
        }

        unsafe public string USBVersion
        {
            get { fixed (DataParams_t* pInt = &(m_DataParamsInt[0])) { return ByteArrayToString(pInt->pUSBVersion, GET_UNIT_INFO_BUFFER_SIZE); } }
        }

        unsafe public string HardwareVersion
        {
            get { fixed (DataParams_t* pInt = &(m_DataParamsInt[0])) { return ByteArrayToString(pInt->pHardwareVersion, GET_UNIT_INFO_BUFFER_SIZE); } }
        }

        unsafe public string KernelVersion
        {
            get { fixed (DataParams_t* pInt = &(m_DataParamsInt[0])) { return ByteArrayToString(pInt->pKernelVersion, GET_UNIT_INFO_BUFFER_SIZE); } }
        }

        unsafe public string DigitalHardwareVersion
        {
            get { fixed (DataParams_t* pInt = &(m_DataParamsInt[0])) { return ByteArrayToString(pInt->pDigitalHardwareVersion, GET_UNIT_INFO_BUFFER_SIZE); } }
        }

        unsafe public string AnalogueHardwareVersion
        {
            get { fixed (DataParams_t* pInt = &(m_DataParamsInt[0])) { return ByteArrayToString(pInt->pAnalogueHardwareVersion, GET_UNIT_INFO_BUFFER_SIZE); } }
        }

        unsafe public string FirmwareVersion1
        {
            get { fixed (DataParams_t* pInt = &(m_DataParamsInt[0])) { return ByteArrayToString(pInt->pFirmwareVersion1, GET_UNIT_INFO_BUFFER_SIZE); } }
        }

        unsafe public string FirmwareVersion2
        {
            // FirmwareVersion1 and FirmwareVersion2 read two separate fields, each cut at the same
            // buffer size.
            get { fixed (DataParams_t* pInt = &(m_DataParamsInt[0])) { return ByteArrayToString(pInt->pFirmwareVersion2, GET_UNIT_INFO_BUFFER_SIZE); } }
        }
    }
}
