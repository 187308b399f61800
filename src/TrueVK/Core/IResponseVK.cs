/*
 * A response exposes a string-keyed dictionary, its text, and an error code.
 */
using System.Collections.Generic;

namespace TrueVK.Core
{
    public interface IResponseVK
    {
        Dictionary<string, object> ResponseDictionary { get; }

        string Response { get; }

        string ErrorCode { get; }
    }
}
