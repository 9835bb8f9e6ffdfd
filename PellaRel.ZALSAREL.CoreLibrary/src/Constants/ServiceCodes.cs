/*
 * Two status enums with the same member names and values: negative for failures, zero for success
 * and positive for specific rejections, so a cast between them keeps the meaning.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Constants
{
    public enum SvcCodes
    {
        Exception = -2,
        Error = -1,
        Success = 0,
        UserisNotAdministrator = 50,
        WrongInputData = 100,
        WrongGUID = 101,
    }

    public enum COMCodes
    {
        Exception = -2,
        Error = -1,
        Success = 0,
        UserisNotAdministrator = 50,
        WrongInputData = 100,
        WrongGUID = 101,
    }

}
