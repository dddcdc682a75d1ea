/*
 * Declares P/Invoke entry points to the crypt32 encode and decode functions, along with two
 * sequential-layout structs for marshalling public-key data. Each function has two overloads that
 * differ only in whether a buffer is a byte array or a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace EvbeDex.ZallaLio.DomainKeys
{
    /// <summary>
    /// The fields flatten the nested algorithm identifier and bit blob of the native structure into
    /// one sequence, so their order and types must stay as they are.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_PUBLIC_KEY_INFO
    {
        public IntPtr SubjPKIAlgpszObjId;
        public Int32 SubjPKIAlgParameterscbData;
        public IntPtr SubjPKIAlgParameterspbData;
        public Int32 PublicKeycbData;
        public IntPtr PublicKeypbData;
        public Int32 PublicKeycUnusedBits;
    }

    #region PUBKEYBLOBHEADERS_structure
    /// <summary>
    /// With sequential layout, the fields map onto consecutive bytes in declaration order, so their
    /// order and sizes must stay as they are.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PUBKEYBLOBHEADERS
    {
        public Byte bType;
        public Byte bVersion;
        public Int16 reserved;
        public UInt32 aiKeyAlg;
        public UInt32 magic;
        public UInt32 bitlen;
        public UInt32 pubexp;
    }
    #endregion

    public class Win32
    {
        //CryptDecodeObject
        [DllImport("crypt32.dll")]
        public static extern bool CryptDecodeObject(UInt32 CertEncodingType, UInt32 lpszStructType, Byte[] pbEncoded, UInt32 cbEncoded, UInt32 flags, [In, Out] Byte[] pvStructInfo, ref UInt32 cbStructInfo);

        /// <summary>
        /// Taking an IntPtr for the output lets a caller pass IntPtr.Zero, and the native call then
        /// reports the needed size in cbStructInfo.
        /// </summary>
        [DllImport("crypt32.dll")]
        public static extern bool CryptDecodeObject(UInt32 CertEncodingType, UInt32 lpszStructType, Byte[] pbEncoded, UInt32 cbEncoded, UInt32 flags, IntPtr pvStructInfo, ref UInt32 cbStructInfo);

        //CryptEncodeObject
        [DllImport("Crypt32.dll", SetLastError = true)]
        public static extern bool CryptEncodeObject(Int32 dwCertEncodingType, Int32 lpszStructType, ref CERT_PUBLIC_KEY_INFO pvStructInfo, Byte[] pbEncoded, ref Int32 pcbEncoded);

        /// <summary>
        /// SetLastError lets a caller read the failure code through Marshal.GetLastWin32Error after
        /// a false return.
        /// </summary>
        [DllImport("Crypt32.dll", SetLastError = true)]
        public static extern bool CryptEncodeObject(Int32 dwCertEncodingType, Int32 lpszStructType, Byte[] pvStructInfo, IntPtr pbEncoded, ref Int32 pcbEncoded);

    }
}
