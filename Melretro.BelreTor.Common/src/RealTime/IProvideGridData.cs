/*
 * An internal contract that reads typed values by field name. The types are signed and unsigned
 * 32- and 64-bit integers, booleans and strings.
 */
using System;
using Melretro.BelreTor.Common.RealTime.GridData;

namespace Melretro.BelreTor.Common.RealTime
{
    namespace GridData
    {
        interface IProvideGridData
        {
            Int64 GetInt64(String name);
            Int32 GetInt32(String name);
            UInt64 GetUInt64(String name);
            UInt32 GetUInt32(String name);
            bool GetBool(String name);
            String GetString(String name);
        }
    }
}
