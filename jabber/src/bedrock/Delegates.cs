using System;

namespace bedrock
{
    public delegate void ObjectHandler(object sender);
    public delegate void ExceptionHandler(object sender, Exception ex);
    /// <summary>
    /// The XML text that a stream reads or writes, for a debugger.
    /// </summary>
    public delegate void TextHandler(object sender, string text);
}
