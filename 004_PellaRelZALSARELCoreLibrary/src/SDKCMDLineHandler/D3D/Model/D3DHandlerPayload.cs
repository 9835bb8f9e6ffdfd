using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler.D3D.Model
{
    /// <summary>
    /// This class is used to set the Method name and the arguments that
    /// would require to the handler method.
    /// </summary>
    public class D3DHandlerPayload
    {
        /// <summary>
        /// The method name a D3D request is routed by.
        /// </summary>
        public string MethodName { get; set; }
        /// <summary>
        /// Arguments reach the handler as raw strings.
        /// </summary>
        public List<string> Arguments { get; set; }
    }
}
