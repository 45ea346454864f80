using System;
using System.Runtime.InteropServices;

namespace BraviNor.dlMstAmpOsc;

/// <summary>
///     Mainstream amplifier and oscillator object.
///     The objects lifetime depends from this object. Do not dispose this object as long as the object below are in use.
/// </summary>
public abstract class Generic
{
    /// <summary>
    ///     <see cref="GCHandle" /> Object to store <see cref="m_pDataParams" />
    /// </summary>
    protected GCHandle m_pDataParamsInt;

    /// <summary>
    ///     Get pointer to DataParams in memory
    /// </summary>
    /// <returns>Pointer to DataParams</returns>
    public IntPtr m_pDataParams => m_pDataParamsInt.AddrOfPinnedObject();

    /// <summary>Call external C Function to set config in params</summary>
    /// <param name="wIdentifier"><see cref="Config" /> Identifier</param>
    /// <param name="wValue">Value for Identifier</param>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t SetConfig(ushort wIdentifier, ushort wValue)
    {
        return phdlMstAmpOsc_SetConfig(m_pDataParams, wIdentifier, wValue);
    }

    /// <summary>Call external C function to read Configuration</summary>
    /// <param name="wIdentifier"><see cref="Config" /> to read</param>
    /// <param name="wValue">Value of requested Config</param>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t GetConfig(ushort wIdentifier, out ushort wValue)
    {
        Status_t bRetVal;
        ushort wVal = 0;
        bRetVal = phdlMstAmpOsc_GetConfig(m_pDataParams, wIdentifier, ref wVal);
        wValue = wVal;
        return bRetVal;
    }

    /// <summary>Call external C function to init in And Output</summary>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t InitMstAmpOsc()
    {
        return phdlMstAmpOsc_InitMstAmpOsc(m_pDataParams);
    }

    /// <summary>Call external C function to calibrate Object</summary>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t Cal()
    {
        return phdlMstAmpOsc_Cal(m_pDataParams);
    }

    /// <summary>Call external C function to set field Strenght</summary>
    /// <param name="wFieldStrength">Field Strength</param>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t SetFieldStrength(ushort wFieldStrength)
    {
        return phdlMstAmpOsc_SetFieldStrength(m_pDataParams, wFieldStrength);
    }

    /// <summary>Import external C Function to set config in params</summary>
    /// <param name="pDataParams">Pointer to DataParams</param>
    /// <param name="wIdentifier"><see cref="Config" /> Identifier</param>
    /// <param name="wValue">Value for Identifier</param>
    /// <returns><see cref="Status_t" /></returns>
    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlMstAmpOsc_SetConfig(IntPtr pDataParams, ushort wIdentifier, ushort wValue);


    /// <summary>Import external c Function to read Configuration</summary>
    /// <param name="pDataParams">Pointer to DataParams</param>
    /// <param name="wIdentifier"><see cref="Config" /> to read</param>
    /// <param name="pwValue">Value of configuration</param>
    /// <returns><see cref="Status_t" /></returns>
    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlMstAmpOsc_GetConfig(IntPtr pDataParams, ushort wIdentifier, ref ushort pwValue);

    /// <summary>Import external C Function for InitMstAmpOsc</summary>
    /// <param name="pDataParams">Pointer to DataParams</param>
    /// <returns><see cref="Status_t" /></returns>
    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlMstAmpOsc_InitMstAmpOsc(IntPtr pDataParams);

    /// <summary>Import external C function for Cal</summary>
    /// <param name="pDataParams">Pointer to DataParams</param>
    /// <returns><see cref="Status_t" /></returns>
    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlMstAmpOsc_Cal(IntPtr pDataParams);

    /// <summary>Import external C function for SetFieldStrength</summary>
    /// <param name="pDataParams">Pointer to DataParams</param>
    /// <param name="wFieldStrength">Field Strength</param>
    /// <returns><see cref="Status_t" /></returns>
    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlMstAmpOsc_SetFieldStrength(IntPtr pDataParams, ushort wFieldStrength);
}
