/*
 * Signals a failed web API delete. It carries the WebApiDeleteResult, with the message optional.
 */
using EvlaTec.Core.Common.Enumes;
using System;

namespace EvlaTec.Core.Models.Exceptions
{
    public class WebApiDeleteException : Exception
    {
        public WebApiDeleteResult Result { get; }

        public WebApiDeleteException(WebApiDeleteResult result, string message = null) : base(message)
        {
            this.Result = result;
        }
    }
}
