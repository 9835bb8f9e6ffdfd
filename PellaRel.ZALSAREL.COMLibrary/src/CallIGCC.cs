/*
 * Exposes a COM class whose methods hand an int or string back unchanged and build a small object
 * with fixed field values. COM clients reach it only through ICallIGCC, because no class interface
 * is generated.
 */
using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.COMLibrary
{   
    [ComVisible(true)]
    [Guid("156a523c-506e-4155-bd57-bd14e72ec8ad")]
    [ProgId("CallIGCC_FirstCall")]
    [ClassInterface(ClassInterfaceType.None)]	
    [ComDefaultInterface(typeof(ICallIGCC))]
    public class CallIGCC : ICallIGCC
    {
        public int PingInt(int iValue)
        {
            return iValue;
        }

        public string PingString(string sValue)
        {
            return sValue;
        }

        public Object CallObjectFunction()
        {
            CallObject coObject = new CallObject();

            // The fixed values 100 and "SValue" give the caller a known result to compare with
            // what it reads back.
            coObject.IValue = 100;
            coObject.SValue = "SValue";
            return coObject;
        }

        public class CallObject
        {
            public int IValue;
            public string SValue;
        }
    }
}
