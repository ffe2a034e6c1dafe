/*
 * Event data for a web API change. It pairs a WebApiChangedReason with the affected WebApiEntity,
 * both read-only.
 */
using System;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.WebApi;

namespace EvlaTec.Core.Models
{
    public class WebApiChangedEventArgs : EventArgs
    {
        public WebApiChangedReason Reason { get; }
        public WebApiEntity Entity { get; }
        public WebApiChangedEventArgs(WebApiChangedReason Reason, WebApiEntity Entity)
        {
            this.Reason = Reason;
            this.Entity = Entity;
        }
    }
}
