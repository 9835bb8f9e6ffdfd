using System.Collections.Generic;
using PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler.Display.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler.Display.Model
{
    /// <summary>
    /// This class is used to set the Method name and the arguments that
    /// would require to the handler method.
    /// </summary>
    public class DisplayHandlerPayload
    {
        /// <summary>
        /// Expected to hold one of the DisplayHandlerData constant values; nothing here checks
        /// that.
        /// </summary>
        public string MethodName { get; set; }
        /// <summary>
        /// Arguments stay as strings, so each handler method parses them itself.
        /// </summary>
        public List<string> Arguments { get; set; }
    }
}
